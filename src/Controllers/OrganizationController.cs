/*
 * Exposes HTTP endpoints for organization units: paged and sorted listing with filters, lookup by
 * id or by code, create, update, single delete and batch delete. Each action runs its work inside
 * ExecuteFunction from the base controller, which passes in the calling user and an optional
 * application id. Every service call uses that application id, or the user's own when it is null.
 * List actions build an OrganizationQueryModel from a JSON query string and then overwrite its
 * paging and sort fields with separate query parameters. Writes map the request model onto an
 * Organization entity and pass it, with the user id, to SaveAsync.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using GALREVAN.BaseService.Apis.Models;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Responses;
using GALREVAN.Framework.Common;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.ApiUtils.Controllers;

namespace GALREVAN.BaseService.Apis.Controllers
{
    /// <summary>
    /// Routes sit under a version segment, for example v1.0/organization/bycode/ABC. In routing,
    /// literal segments such as filter and bypermission take precedence over the {id} template.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("v{api-version:apiVersion}/organization")]
    [ApiController]
    public class OrganizationController : ApiControllerBase
    {
        /// <summary>
        /// The service does all storage and lookup; the controller only shapes the input and checks
        /// that records exist.
        /// </summary>
        private readonly IOrganizationService _organizationService;

        public OrganizationController(IOrganizationService organizationService
           , IHttpRequestHelper httpRequestHelper
            , ILogger<OrganizationController> logger
            ) : base(httpRequestHelper, logger)
        {
            _organizationService = organizationService;
        }

        /// <summary>
        /// Get list
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     GET Organizations
        ///     {
        ///         "id": 1,
        ///         "name": "Item #1"
        ///     }
        /// 
        /// </remarks>
        /// <returns>List Organizations</returns>
        [HttpGet("filter")]
        [Obsolete("Use api without filter instead.")]
        [ProducesResponseType(typeof(ResponsePagination<Organization>), 200)]
        public async Task<IActionResult> GetFilterAsync(
            [FromQuery] int currentPage = 1,
            [FromQuery] int pageSize = 20,
            [FromQuery] string sort = "",
            [FromQuery] string queryString = "{ }"
        )
        {
            // Unlike GetAll, this action sets neither ParentCode nor Type from query parameters,
            // so those values can only come from the JSON in queryString.
            return await ExecuteFunction(async (user, applicationId) =>
            {
                // queryString must be a JSON object whose keys match the OrganizationQueryModel
                // property names in case, because System.Text.Json is case-sensitive by default.
                // The default "{ }" gives a model with every property at its default.
                var query = JsonSerializer.Deserialize<OrganizationQueryModel>(queryString);
                // The separate parameters are assigned after deserializing, so they override the
                // JSON. For example, with queryString {"Sort":"Name"} and no sort parameter, Sort
                // ends up as the empty default.
                query.Sort = sort;
                query.PageSize = pageSize;
                query.CurrentPage = currentPage;

                // A null applicationId from ExecuteFunction falls back to the application of the
                // signed-in user.
                return await _organizationService.GetFilterAsync(applicationId ?? user.ApplicationId, query);
            });
        }

        /// <summary>
        /// Get list
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     GET Organizations
        ///     {
        ///         "id": 1,
        ///         "name": "Item #1"
        ///     }
        /// 
        /// </remarks>
        /// <returns>List Organizations</returns>
        [HttpGet]
        [ProducesResponseType(typeof(ResponsePagination<Organization>), 200)]
        public async Task<IActionResult> GetAll(
            [FromQuery] string parentCode,
            [FromQuery] int currentPage = 1,
            [FromQuery] int pageSize = 20,
            [FromQuery] string type = "",
            [FromQuery] string sort = "",
            [FromQuery] string queryString = "{ }"
        )
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var query = JsonSerializer.Deserialize<OrganizationQueryModel>(queryString);
                // ParentCode and Type are always overwritten, even when the request leaves them
                // out. A null or empty value here therefore replaces any value given in
                // queryString.
                query.ParentCode = parentCode;
                query.Sort = sort;
                query.PageSize = pageSize;
                query.CurrentPage = currentPage;
                query.Type = type;
                return await _organizationService.GetAllAsync(applicationId ?? user.ApplicationId, query);
            });
        }

        /// <summary>
        /// Get list
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     GET Organizations
        ///     {
        ///         "id": 1,
        ///         "name": "Item #1"
        ///     }
        /// 
        /// </remarks>
        /// <returns>List Organizations</returns>
        [HttpGet("bypermission")]
        [ProducesResponseType(typeof(ResponsePagination<Organization>), 200)]
        public async Task<IActionResult> GetAllByPermission(
            [FromQuery] string parentCode,
            [FromQuery] int currentPage = 1,
            [FromQuery] int pageSize = 20,
            [FromQuery] string sort = "",
            [FromQuery] string queryString = "{ }"
        )
        {
            // The query has the same shape as in GetAll but without Type, and the service also
            // receives the caller's UserId next to the application id.
            return await ExecuteFunction(async (user, applicationId) =>
            {
                var query = JsonSerializer.Deserialize<OrganizationQueryModel>(queryString);
                query.ParentCode = parentCode;
                query.Sort = sort;
                query.CurrentPage = currentPage;
                query.PageSize = pageSize;
                return await _organizationService.GetAllByUserAsync(applicationId ?? user.ApplicationId, user.UserId, query);
            });
        }

        /// <summary>
        /// Get Organization by Id
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     GET Organizations/{id}
        ///     {
        ///         "id": 1,
        ///         "name": "Item #1"
        ///     }
        /// 
        /// </remarks>
        /// <returns>Organization</returns>
        [HttpGet("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Organization>), 200)]
        public async Task<IActionResult> Get(Guid id)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                return await _organizationService.GetAsync(applicationId ?? user.ApplicationId, id);
            });
        }

        /// <summary>
        /// Get Organization by Code
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     GET Organizations/bycode/{code}
        ///     {
        ///         "code": "Item #1",
        ///     }
        /// 
        /// </remarks>
        /// <returns>Organization</returns>
        [HttpGet("bycode/{code}")]
        [ProducesResponseType(typeof(ResponseObject<Organization>), 200)]
        public async Task<IActionResult> Get(string code)
        {
            // The code lookup lives under bycode/ so it cannot collide with the single-segment id
            // route.
            return await ExecuteFunction(async (user, applicationId) =>
            {
                return await _organizationService.GetByCodeAsync(applicationId ?? user.ApplicationId, code);
            });
        }

        /// <summary>
        /// Create new Organization
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     POST Organization
        ///     {
        ///        "name": "Organization A",
        ///     }
        /// 
        /// </remarks>
        /// <param name="model"></param>
        /// <returns>A newly created Organization</returns>
        [HttpPost]
        [ProducesResponseType(typeof(ResponseObject<Organization>), 200)]
        public async Task<IActionResult> Create([FromBody] OrganizationRequestModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                // Properties are copied from the request model onto a new Organization. The
                // previous parent passed to SaveAsync is null because a new unit has no earlier
                // parent.
                var mapper = AutoMapperUtils.GetIgnoreNullMapper<OrganizationRequestModel, Organization>();
                var entity = mapper.Map<Organization>(model);

                return await _organizationService.SaveAsync(user.UserId, applicationId ?? user.ApplicationId, entity, null);
            });
        }

        /// <summary>
        /// Update Organization
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     PUT Organization
        ///     {
        ///        "name": "Organization B",
        ///     }
        /// 
        /// </remarks>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns>An updated Organization</returns>
        [HttpPut("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Organization>), 200)]
        public async Task<IActionResult> Update(Guid id, [FromBody] OrganizationRequestModel model)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                // Loading the stored record first means fields the mapper leaves untouched keep
                // their saved values. A missing id fails here with OrganizationNotFound instead of
                // reaching SaveAsync.
                var entityToUpdate = await _organizationService.GetAsync(applicationId ?? user.ApplicationId, id);
                if (entityToUpdate == null)
                {
                    throw new ArgumentException("OrganizationNotFound");
                }
                // The stored parent is read before anything changes it, so SaveAsync receives both
                // the old and the new parent. Moving this line after the mapping would lose the
                // old value.
                var oldParent = entityToUpdate.ParentId;
                // ParentId is assigned directly before mapping, so a null ParentId in the body (a
                // unit with no parent) still replaces the stored one, whatever the mapper does
                // with nulls.
                entityToUpdate.ParentId = model.ParentId;

                var mapper = AutoMapperUtils.GetIgnoreNullMapper<OrganizationRequestModel, Organization>();
                entityToUpdate = mapper.Map<OrganizationRequestModel, Organization>(model, entityToUpdate);
                // The body's Id is mapped too (empty when left out); the unit keeps the id of the route.
                entityToUpdate.Id = id;

                return await _organizationService.SaveAsync(user.UserId, applicationId ?? user.ApplicationId, entityToUpdate, oldParent);
            });
        }

        /// <summary>
        /// Delete Organization
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     DELETE Organizations/{id}
        ///     {
        ///         "id": 1,
        ///         "name": "Item #1"
        ///     }
        /// 
        /// </remarks>
        /// <param name="id"></param>
        /// <returns>A deleted Organization</returns>
        [HttpDelete("{id}")]
        [ProducesResponseType(typeof(ResponseObject<Organization>), 200)]
        public async Task<IActionResult> Delete(Guid id)
        {
            return await ExecuteFunction(async (user, applicationId) =>
            {
                // Existence is checked first, so a missing id throws ArgumentException before
                // DeleteAsync runs.
                var entity = await _organizationService.GetAsync(applicationId ?? user.ApplicationId, id);
                if (entity == null)
                {
                    throw new ArgumentException("OrganizationNotFound");
                }
                return await _organizationService.DeleteAsync(applicationId ?? user.ApplicationId, id);
            });
        }


        /// <summary>
        /// Delete many Organizations
        /// </summary>
        /// <remarks>
        /// Sample request:
        /// 
        ///     POST Organizations/delete/many
        ///     [
        ///         "3fa85f64-5717-4562-b3fc-2c963f66afa6"
        ///     ]
        /// 
        /// </remarks>
        /// <param name="deleteIds"></param>
        /// <returns>Whether the Organizations were deleted</returns>
        [HttpPost("delete/many")]
        [ProducesResponseType(typeof(ResponseObject<bool>), 200)]
        public async Task<IActionResult> DeleteMany([FromBody] Guid[] deleteIds)
        {
            // The ids go straight to the service with no per-id existence check, unlike Delete. An
            // empty array still reaches the service.
            return await ExecuteFunction(async (user, applicationId) =>
            {
                return await _organizationService.DeleteManyAsync(applicationId ?? user.ApplicationId, deleteIds);
            });
        }
    }
}
