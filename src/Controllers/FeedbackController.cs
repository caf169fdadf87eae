/*
 * Exposes HTTP endpoints to read, list, create, update and delete feedback records, each scoped to
 * one application. Every action hands a lambda to the inherited ExecuteFunction, which supplies
 * the calling RequestUser and an optional application id. The lambda uses that id when present and
 * otherwise the user's own ApplicationId. Requests are turned into Feedback entities or
 * FeedbackQueryModel filters here, and all storage work goes through the injected
 * IFeedbackService. Update and Delete first load the record in the same scope and throw
 * ArgumentException with "FeedbackNotFound" when it is absent.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using GALREVAN.BaseService.Apis.Models;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Controllers;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using System;
using System.Threading.Tasks;

namespace GALREVAN.BaseService.Apis.Controllers
{
    /// <summary>
    /// Danh sách phản hồi
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/feedback")]
    [ApiController]

    public class FeedbackController : ApiControllerBase
    {
        private readonly IFeedbackService _feedbackService;

        public FeedbackController(
            IFeedbackService feedbackService,
            IHttpRequestHelper httpRequestHelper,
            ILogger<FeedbackController> logger)
            : base(httpRequestHelper, logger)
        {
            _feedbackService = feedbackService;
        }

        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Feedback>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                // With no explicit application id, the lookup is passed user.ApplicationId
                // together with the route id.
                return await _feedbackService.GetAsync(applicationId ?? user.ApplicationId, id);
            });
        }

        [HttpGet]
        [ProducesResponseType(typeof(ResponsePagination<Feedback>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll(
            [FromQuery] string feedbackType,
            [FromQuery] string category,
            [FromQuery] string objectId,
            [FromQuery] int? status,
            [FromQuery] DateTime? fromDate,
            [FromQuery] DateTime? toDate,
            [FromQuery] int page = 1,
            [FromQuery] int size = 20,
            [FromQuery] string sort = "",
            [FromQuery] string queryString = "{ }",
            [FromQuery] string filter = ""
        )
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                // The default queryString "{ }" deserializes to a model with default members, so
                // there is a starting object even when the caller sends no JSON.
                var queryModel = System.Text.Json.JsonSerializer.Deserialize<FeedbackQueryModel>(queryString);

                if (!String.IsNullOrWhiteSpace(filter))
                {
                    // A non-blank filter replaces the model built from queryString entirely rather
                    // than merging with it.
                    queryModel = System.Text.Json.JsonSerializer.Deserialize<FeedbackQueryModel>(filter);
                }

                // These query parameters are assigned unconditionally, so they override matching
                // values from the JSON, with null when a parameter is omitted.
                queryModel.FeedbackType = feedbackType;
                queryModel.Category = category;
                queryModel.ObjectId = objectId;
                queryModel.Status = status;
                queryModel.FromDate = fromDate;
                queryModel.ToDate = toDate;

                // Paging example: ?page=3&size=10 sets CurrentPage 3 and PageSize 10; when omitted
                // they default to 1 and 20, and sort to an empty string.
                queryModel.Sort = sort;
                queryModel.PageSize = size;
                queryModel.CurrentPage = page;

                return await _feedbackService.GetAllAsync(applicationId ?? user.ApplicationId, queryModel);
            });
        }

        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<Feedback>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] FeedbackRequestModel model)
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                var mapper = AutoMapperUtils.GetIgnoreNullMapper<FeedbackRequestModel, Feedback>();
                var entity = mapper.Map<FeedbackRequestModel, Feedback>(model);

                // The author fields are set after mapping and come from the authenticated user, so
                // they reflect the caller whatever the body holds.
                entity.Username = user.UserName;
                entity.UserFullname = user.FullName;

                return await _feedbackService.SaveAsync(user.UserId, applicationId ?? user.ApplicationId, entity);
            });
        }

        [HttpPut("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Feedback>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Update(Guid id, [FromBody] FeedbackRequestModel model)
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                // Loads the stored record so the request is applied on top of it; a null result
                // stops the update with FeedbackNotFound before anything is saved.
                var entity = await _feedbackService.GetAsync(applicationId ?? user.ApplicationId, id);
                if (entity == null)
                {
                    throw new ArgumentException("FeedbackNotFound");
                }

                var mapper = AutoMapperUtils.GetIgnoreNullMapper<FeedbackRequestModel, Feedback>();
                // Mapping into the loaded instance keeps its identity and any member the mapper
                // does not overwrite; Status is an int, so it always carries a value to copy.
                entity = mapper.Map<FeedbackRequestModel, Feedback>(model, entity);

                return await _feedbackService.SaveAsync(user.UserId, applicationId ?? user.ApplicationId, entity);
            });
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Feedback>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Delete(Guid id)
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                // The existence check makes a missing id fail with FeedbackNotFound instead of
                // reaching DeleteAsync.
                var entity = await _feedbackService.GetAsync(applicationId ?? user.ApplicationId, id);
                if (entity == null)
                {
                    throw new ArgumentException("FeedbackNotFound");
                }

                return await _feedbackService.DeleteAsync(applicationId ?? user.ApplicationId, id);
            });
        }

        [HttpPost("delete/many")]
        [ProducesResponseType(typeof(ResponseObject<bool>), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeleteMany([FromBody] Guid[] deleteIds)
        {
            return await ExecuteFunction(async (RequestUser user, Guid? applicationId) =>
            {
                // There is no per-id existence check here; the whole array goes to the service in
                // one call, and the response is documented as a bool.
                return await _feedbackService.DeleteManyAsync(applicationId ?? user.ApplicationId, deleteIds);
            });
        }
    }
}
