/*
 * Exposes REST endpoints to read, list, create, update and delete customer groups, delegating all
 * data work to IResCustomerGroupService. Each action runs its logic inside the base class's
 * ExecuteFunction, which hands the lambda the requesting user and an optional application id.
 * Every service call scopes data to that application id, falling back to the user's own
 * ApplicationId when it is null. Update and Delete first load the entity and throw
 * ArgumentException("ResCustomerGroupNotFound") if it does not exist. The filter route simply
 * forwards to GetAll.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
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
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseService.Apis.Controllers
{
    /// <summary>
    /// Customer Group API
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/res-customer-group")]
    [ApiController]
    public class ResCustomerGroupController : ApiControllerBase
    {
        /// <summary>
        /// Injected service that performs every lookup, save and delete for this controller.
        /// </summary>
        private readonly IResCustomerGroupService _resCustomerGroupService;

        /// <summary>
        /// The request helper and logger go to ApiControllerBase; only the service is kept here.
        /// </summary>
        public ResCustomerGroupController(IResCustomerGroupService resCustomerGroupService,
                                  IHttpRequestHelper httpRequestHelper,
                                  ILogger<ResCustomerGroupController> logger) : base(httpRequestHelper, logger)
        {
            _resCustomerGroupService = resCustomerGroupService;
        }

        /// <summary>
        /// Get Filter Objects .
        /// </summary>
        [Obsolete("Use get all instead.")]
        [HttpGet("filter")]
        [ProducesResponseType(typeof(ResponsePagination<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetFilterAsync([FromQuery] Guid? parentId,
             [FromQuery] int page = 1,
             [FromQuery] int size = 20,
             [FromQuery] string sort = "",
             [FromQuery] string filter = "{ }")
        {
            // Calls GetAll directly with the same arguments, so both routes return identical
            // results for the same query.
            return await GetAll(parentId, page, size, sort, filter);
        }

        /// <summary>
        /// Get Detail Objects
        /// </summary>
        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Get(Guid id)
        {
            // The generic type given to ExecuteFunction matches the lambda's return type, here a
            // single group looked up by id within the resolved application.
            return await this.ExecuteFunction<ResCustomerGroup>(async (RequestUser user, Guid? applicationId) =>
            {
                return await _resCustomerGroupService.GetAsync(applicationId ?? user.ApplicationId, id);
            });
        }

        /// <summary>
        /// Get All Objects
        /// </summary>
        [HttpGet]
        [ProducesResponseType(typeof(ResponsePagination<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAll([FromQuery] Guid? parentId,
            [FromQuery] int page = 1,
            [FromQuery] int size = 20,
            [FromQuery] string sort = "",
            [FromQuery] string filter = "{ }")
        {
            return await this.ExecuteFunction<Pagination<ResCustomerGroup>>(async (RequestUser user, Guid? applicationId) =>
            {
                // The filter query string is JSON text parsed into the query model; the default "{
                // }" yields a model with its default values, and malformed JSON makes
                // JsonSerializer throw.
                var query = JsonSerializer.Deserialize<ResCustomerGroupQueryModel>(filter);
                // The query-string values are written after deserialization, so they replace any
                // matching values in the filter JSON; for example, filter {"PageSize":50} with
                // size=20 ends up with PageSize 20.
                query.ParentId = parentId;
                query.Sort = sort;
                query.PageSize = size;
                query.CurrentPage = page;
                return await _resCustomerGroupService.GetAllAsync(applicationId ?? user.ApplicationId, query);
            });
        }

        /// <summary>
        /// Create Objects. 
        /// applicationId field can be null, if it is not rest api or webssocket
        /// </summary>
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Create([FromBody] ResCustomerGroupRequestModel model)
        {
            return await this.ExecuteFunction<ResCustomerGroup>(async (RequestUser user, Guid? applicationId) =>
            {
                // Builds a fresh entity from the request model; SaveAsync then receives it
                // together with the caller's user id.
                var mapper = AutoMapperUtils.GetIgnoreNullMapper<ResCustomerGroupRequestModel, ResCustomerGroup>();
                var entity = mapper.Map<ResCustomerGroupRequestModel, ResCustomerGroup>(model);
                return await _resCustomerGroupService.SaveAsync(applicationId ?? user.ApplicationId, entity, user.UserId);
            });
        }

        /// <summary>
        /// Update Objects. 
        /// applicationId field can be null, if it is not rest api or webssocket
        /// </summary>
        [HttpPut("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Update(Guid id, [FromBody] ResCustomerGroupRequestModel model)
        {
            return await this.ExecuteFunction<ResCustomerGroup>(async (RequestUser user, Guid? applicationId) =>
            {
                // Loads the stored entity first so the request is applied on top of existing data
                // rather than replacing the whole record.
                var entity = await _resCustomerGroupService.GetAsync(applicationId ?? user.ApplicationId, id);

                if (entity == null)
                {
                    throw new ArgumentException("ResCustomerGroupNotFound");
                }

                // ParentId is assigned directly before mapping, so the request's value, including
                // null, reaches the entity whether or not the mapper copies it.
                entity.ParentId = model.ParentId;
                var mapper = AutoMapperUtils.GetIgnoreNullMapper<ResCustomerGroupRequestModel, ResCustomerGroup>();
                // Mapping into the loaded entity keeps stored values for any fields the mapper
                // does not write.
                entity = mapper.Map<ResCustomerGroupRequestModel, ResCustomerGroup>(model, entity);
                return await _resCustomerGroupService.SaveAsync(applicationId ?? user.ApplicationId, entity, user.UserId);
            });
        }

        /// <summary>
        /// Delete Objects. 
        /// applicationId field can be null, if it is not rest api or webssocket
        /// </summary>
        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(ResponseObject<ResCustomerGroup>), StatusCodes.Status200OK)]
        public async Task<IActionResult> Delete(Guid id)
        {
            return await this.ExecuteFunction<ResCustomerGroup>(async (RequestUser user, Guid? applicationId) =>
            {

                // The existence check makes a missing id fail with "ResCustomerGroupNotFound"
                // before DeleteAsync is called.
                var entity = await _resCustomerGroupService.GetAsync(applicationId ?? user.ApplicationId, id);

                if (entity == null)
                {
                    throw new ArgumentException("ResCustomerGroupNotFound");
                }

                // The response is typed as a single group, so whatever DeleteAsync returns is sent
                // back to the client.
                return await _resCustomerGroupService.DeleteAsync(applicationId ?? user.ApplicationId, id);
            });
        }

        /// <summary>
        /// Deletes
        /// </summary>
        [HttpPost("delete/many")]
        [ProducesResponseType(typeof(ResponseObject<bool>), StatusCodes.Status200OK)]
        public async Task<IActionResult> DeleteMany([FromBody] Guid[] deleteIds)
        {
            return await this.ExecuteFunction<bool>(async (RequestUser user, Guid? applicationId) =>
            {
                // Unlike Delete, the ids go straight to the service without a prior lookup per id;
                // the response carries the service's bool result.
                return await _resCustomerGroupService.DeleteManyAsync(applicationId ?? user.ApplicationId, deleteIds);
            });
        }
    }
}
