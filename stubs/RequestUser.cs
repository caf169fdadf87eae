// Stand-in for GALREVAN.Framework's RequestUser: the caller of a request.
using System;

namespace GALREVAN.Framework.ApiUtils.Authentication
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public Guid ApplicationId { get; set; }
    }
}
