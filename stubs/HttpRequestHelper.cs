// Stand-in for GALREVAN.Framework's request helper and for sign-in, which is not rebuilt: the caller
// is taken as the headers X-User-Id, X-User-Name and X-Full-Name name it, in the empty application.
using System;
using GALREVAN.Framework.ApiUtils.Authentication;
using Microsoft.AspNetCore.Http;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public interface IHttpRequestHelper
    {
        RequestUser GetRequestUser(HttpRequest request);
    }

    public class HttpRequestHelper : IHttpRequestHelper
    {
        public RequestUser GetRequestUser(HttpRequest request)
        {
            Guid.TryParse(request.Headers["X-User-Id"], out var userId);
            return new RequestUser
            {
                UserId = userId,
                UserName = request.Headers["X-User-Name"],
                FullName = request.Headers["X-Full-Name"],
                ApplicationId = Guid.Empty
            };
        }
    }
}
