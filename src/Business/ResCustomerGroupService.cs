/*
 * Lists the customer groups of one application, optionally only the direct children of one group,
 * sorted and paged by ToPaginationAsync. Reads, deletes and saving come from BaseService.
 */
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseService.Business
{
    public interface IResCustomerGroupService
    {
        Task<ResCustomerGroup> GetAsync(Guid applicationId, Guid id);
        Task<Pagination<ResCustomerGroup>> GetAllAsync(Guid applicationId, ResCustomerGroupQueryModel query);
        Task<ResCustomerGroup> SaveAsync(Guid applicationId, ResCustomerGroup entity, Guid userId);
        Task<ResCustomerGroup> DeleteAsync(Guid applicationId, Guid id);
        Task<bool> DeleteManyAsync(Guid applicationId, Guid[] ids);
    }

    public class ResCustomerGroupService : BaseService<ResCustomerGroup>, IResCustomerGroupService
    {
        public ResCustomerGroupService(BaseServiceDbContext context) : base(context)
        {
        }

        public Task<Pagination<ResCustomerGroup>> GetAllAsync(Guid applicationId, ResCustomerGroupQueryModel query)
        {
            var groups = Query(applicationId);
            // A null ParentId drops the filter rather than asking for groups without a parent, so
            // groups of every level are listed.
            if (query.ParentId.HasValue)
            {
                groups = groups.Where(x => x.ParentId == query.ParentId);
            }
            return ToPaginationAsync(groups, query.Sort, query.CurrentPage, query.PageSize);
        }

        /// <summary>
        /// These arguments are in BaseService order (Guid, Guid, entity), which only the base
        /// method accepts, so this call reaches BaseService.SaveAsync and does not call itself.
        /// </summary>
        public Task<ResCustomerGroup> SaveAsync(Guid applicationId, ResCustomerGroup entity, Guid userId)
        {
            return SaveAsync(userId, applicationId, entity);
        }
    }
}
