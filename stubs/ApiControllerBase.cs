// Stand-in for GALREVAN.Framework's ApiControllerBase: the library is not served by any registry.
using System;
using System.Threading.Tasks;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace GALREVAN.Framework.ApiUtils.Controllers
{
    public abstract class ApiControllerBase : ControllerBase
    {
        private readonly IHttpRequestHelper _httpRequestHelper;
        private readonly ILogger _logger;

        protected ApiControllerBase(IHttpRequestHelper httpRequestHelper, ILogger logger)
        {
            _httpRequestHelper = httpRequestHelper;
            _logger = logger;
        }

        /// <summary>
        /// Runs the function for the caller and the X-Application-Id header (null when absent) and
        /// answers its result: 200, 400 for an ArgumentException, 500 for anything else.
        /// </summary>
        protected async Task<IActionResult> ExecuteFunction<T>(Func<RequestUser, Guid?, Task<T>> function)
        {
            var user = _httpRequestHelper.GetRequestUser(Request);
            Guid? applicationId = Guid.TryParse(Request.Headers["X-Application-Id"], out var id) ? id : null;
            try
            {
                return Ok(new ResponseObject<T>(200, "Success", await function(user, applicationId)));
            }
            catch (ArgumentException e)
            {
                return BadRequest(new ResponseObject<T>(400, e.Message, default));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Request failed");
                return StatusCode(500, new ResponseObject<T>(500, "InternalServerError", default));
            }
        }
    }
}
