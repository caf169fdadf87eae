/*
 * Keeps organisation units as a tree: each row stores its ParentId plus IdPath (ids joined by
 * "/"), Path (names joined by "/"), Level (1 at a root) and a HasChild flag. SaveAsync derives
 * these from the parent's stored values. When a unit changes parent, SaveAsync rewrites its
 * descendants by matching IdPath prefixes. Every list goes through Filter and then
 * ToPaginationAsync.
 */
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseService.Business
{
    public interface IOrganizationService
    {
        Task<Pagination<Organization>> GetFilterAsync(Guid applicationId, OrganizationQueryModel query);
        Task<Pagination<Organization>> GetAllAsync(Guid applicationId, OrganizationQueryModel query);
        Task<Pagination<Organization>> GetAllByUserAsync(Guid applicationId, Guid userId, OrganizationQueryModel query);
        Task<Organization> GetAsync(Guid applicationId, Guid id);
        Task<Organization> GetByCodeAsync(Guid applicationId, string code);
        Task<Organization> SaveAsync(Guid userId, Guid applicationId, Organization entity, Guid? oldParent);
        Task<Organization> DeleteAsync(Guid applicationId, Guid id);
        Task<bool> DeleteManyAsync(Guid applicationId, Guid[] ids);
    }

    public class OrganizationService : BaseService<Organization>, IOrganizationService
    {
        public OrganizationService(BaseServiceDbContext context) : base(context)
        {
        }

        public Task<Pagination<Organization>> GetFilterAsync(Guid applicationId, OrganizationQueryModel query)
        {
            return GetAllAsync(applicationId, query);
        }

        public Task<Pagination<Organization>> GetAllAsync(Guid applicationId, OrganizationQueryModel query)
        {
            return ToPaginationAsync(Filter(applicationId, Query(applicationId), query), query.Sort, query.CurrentPage, query.PageSize);
        }

        public Task<Pagination<Organization>> GetAllByUserAsync(Guid applicationId, Guid userId, OrganizationQueryModel query)
        {
            // Only units this user created are kept. Filter still looks up parentCode across the
            // whole application, so a parent created by another user can be named.
            var units = Query(applicationId).Where(x => x.CreatedByUserId == userId);
            return ToPaginationAsync(Filter(applicationId, units, query), query.Sort, query.CurrentPage, query.PageSize);
        }

        public Task<Organization> GetByCodeAsync(Guid applicationId, string code)
        {
            return Query(applicationId).FirstOrDefaultAsync(x => x.Code == code);
        }

        /// <summary>
        /// Saves the unit with its IdPath, Path and Level under its parent. When its parent is not
        /// oldParent, the units below it follow it and the old parent's HasChild is set anew.
        /// </summary>
        public async Task<Organization> SaveAsync(Guid userId, Guid applicationId, Organization entity, Guid? oldParent)
        {
            // Track must run first: for a new unit it assigns the Id that IdPath uses. An update
            // is recognised only when the entity is already tracked by this context, for example
            // loaded with GetAsync. The OriginalValue reads then give the stored IdPath, Path and
            // Level from before the caller's changes, which the subtree rewrite needs.
            var isNew = Track(userId, applicationId, entity);
            var entry = _context.Entry(entity);
            var oldIdPath = entry.Property(x => x.IdPath).OriginalValue;
            var oldPath = entry.Property(x => x.Path).OriginalValue;
            var oldLevel = entry.Property(x => x.Level).OriginalValue;

            // The parent is looked up in the same application. An id not found there is treated as
            // no parent: the unit gets Level 1 and paths of its own, while ParentId stays as sent.
            var parent = entity.ParentId.HasValue ? await GetAsync(applicationId, entity.ParentId.Value) : null;
            // Example: a parent with IdPath "p", Path "Head" and Level 1, and a unit with Id "u"
            // named "Branch", give IdPath "p/u", Path "Head/Branch" and Level 2.
            entity.IdPath = (parent == null ? "" : parent.IdPath + "/") + entity.Id;
            entity.Path = (parent == null ? "" : parent.Path + "/") + entity.Name;
            entity.Level = parent == null ? 1 : parent.Level + 1;
            if (parent != null)
            {
                parent.HasChild = true;
            }

            // oldParent comes from the caller, not from the entry. Descendants are rewritten only
            // when it differs from the new ParentId.
            if (!isNew && oldParent != entity.ParentId)
            {
                // Nothing is saved yet, so stored rows still hold the old paths. The trailing
                // slash matches descendants at any depth but not the unit itself. Example: moving
                // r from under a to under b turns "a/r/t" into "b/r/t", and Level shifts by 2 - 2
                // = 0. Moving r to the root shifts Level by 1 - 2 = -1.
                foreach (var unit in await Query(applicationId).Where(x => x.IdPath.StartsWith(oldIdPath + "/")).ToListAsync())
                {
                    unit.IdPath = entity.IdPath + unit.IdPath.Substring(oldIdPath.Length);
                    unit.Path = entity.Path + unit.Path.Substring(oldPath.Length);
                    unit.Level += entity.Level - oldLevel;
                }
                var oldParentUnit = oldParent.HasValue ? await GetAsync(applicationId, oldParent.Value) : null;
                if (oldParentUnit != null)
                {
                    // Until the save, this unit's stored row still names oldParent as its parent,
                    // so it is excluded. The flag turns false when it was the only child.
                    oldParentUnit.HasChild = await Query(applicationId).AnyAsync(x => x.ParentId == oldParent && x.Id != entity.Id);
                }
            }

            // One save commits the unit, both parents' flags and the rewritten descendants
            // together.
            await _context.SaveChangesAsync();
            return entity;
        }

        /// <summary>
        /// parentCode keeps the children of the unit with that code, and type the units of that
        /// Type; each only when given.
        /// </summary>
        private IQueryable<Organization> Filter(Guid applicationId, IQueryable<Organization> units, OrganizationQueryModel query)
        {
            // The parent ids stay a query composed into the same SQL. Every unit with that code
            // counts as a parent, and a code matching none gives an empty list.
            if (!string.IsNullOrEmpty(query.ParentCode))
            {
                var parentIds = Query(applicationId).Where(x => x.Code == query.ParentCode).Select(x => (Guid?)x.Id);
                units = units.Where(x => parentIds.Contains(x.ParentId));
            }
            if (!string.IsNullOrEmpty(query.Type))
            {
                units = units.Where(x => x.Type == query.Type);
            }
            return units;
        }
    }
}
