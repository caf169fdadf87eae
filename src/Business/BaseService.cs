using System.Linq.Dynamic.Core;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseService.Business
{
    /// <summary>
    /// The reads and writes that the services share. Each is scoped to the application id it is given.
    /// </summary>
    public abstract class BaseService<T> where T : BaseEntity
    {
        protected readonly BaseServiceDbContext _context;

        protected BaseService(BaseServiceDbContext context)
        {
            _context = context;
        }

        protected IQueryable<T> Query(Guid applicationId)
        {
            return _context.Set<T>().Where(x => x.ApplicationId == applicationId);
        }

        public Task<T> GetAsync(Guid applicationId, Guid id)
        {
            return Query(applicationId).FirstOrDefaultAsync(x => x.Id == id);
        }

        /// <summary>
        /// Inserts a new entity (with a new Id when it has none) or updates a loaded one, and
        /// records who saved it and when.
        /// </summary>
        public async Task<T> SaveAsync(Guid userId, Guid applicationId, T entity)
        {
            Track(userId, applicationId, entity);
            await _context.SaveChangesAsync();
            return entity;
        }

        public async Task<T> DeleteAsync(Guid applicationId, Guid id)
        {
            var entity = await GetAsync(applicationId, id);
            _context.Remove(entity);
            await _context.SaveChangesAsync();
            return entity;
        }

        public async Task<bool> DeleteManyAsync(Guid applicationId, Guid[] ids)
        {
            _context.RemoveRange(await Query(applicationId).Where(x => ids.Contains(x.Id)).ToListAsync());
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Adds the entity when the context does not hold it yet, else marks who changed it.
        /// Returns whether it is new.
        /// </summary>
        protected bool Track(Guid userId, Guid applicationId, T entity)
        {
            if (_context.Entry(entity).State != EntityState.Detached)
            {
                entity.LastModifiedByUserId = userId;
                entity.LastModifiedOnDate = DateTime.UtcNow;
                return false;
            }
            if (entity.Id == Guid.Empty)
            {
                entity.Id = Guid.NewGuid();
            }
            entity.ApplicationId = applicationId;
            entity.CreatedByUserId = userId;
            entity.CreatedOnDate = DateTime.UtcNow;
            _context.Add(entity);
            return true;
        }

        /// <summary>
        /// Orders the rows by sort (Dynamic LINQ syntax, such as "Name desc") when it is given, and
        /// takes the 1-based page.
        /// </summary>
        protected static async Task<Pagination<T>> ToPaginationAsync(IQueryable<T> rows, string sort, int currentPage, int pageSize)
        {
            if (!string.IsNullOrEmpty(sort))
            {
                rows = rows.OrderBy(sort);
            }
            return new Pagination<T>
            {
                TotalCount = await rows.CountAsync(),
                Items = await rows.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync(),
                CurrentPage = currentPage,
                PageSize = pageSize
            };
        }
    }
}
