// Stand-in for GALREVAN.Framework's response types: the body of every answer.
using GALREVAN.Framework.Common;

namespace GALREVAN.Framework.ApiUtils.Responses
{
    public class ResponseObject<T>
    {
        public ResponseObject(int code, string message, T data)
        {
            Code = code;
            Message = message;
            Data = data;
        }

        public int Code { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    public class ResponsePagination<T> : ResponseObject<Pagination<T>>
    {
        public ResponsePagination(int code, string message, Pagination<T> data) : base(code, message, data)
        {
        }
    }
}
