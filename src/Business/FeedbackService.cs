/*
 * Lists the feedback of one application, narrowed by whichever filters the query model carries,
 * then sorted and paged by ToPaginationAsync. Reading one item, saving and deleting come unchanged
 * from BaseService, whose public methods already match IFeedbackService.
 */
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;

namespace GALREVAN.BaseService.Business
{
    public interface IFeedbackService
    {
        Task<Feedback> GetAsync(Guid applicationId, Guid id);
        Task<Pagination<Feedback>> GetAllAsync(Guid applicationId, FeedbackQueryModel query);
        Task<Feedback> SaveAsync(Guid userId, Guid applicationId, Feedback entity);
        Task<Feedback> DeleteAsync(Guid applicationId, Guid id);
        Task<bool> DeleteManyAsync(Guid applicationId, Guid[] ids);
    }

    public class FeedbackService : BaseService<Feedback>, IFeedbackService
    {
        public FeedbackService(BaseServiceDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Each given filter adds another Where, so filters combine with AND and run in the
        /// database. A null or empty string, or a null Status, FromDate or ToDate, leaves that
        /// filter out.
        /// </summary>
        public Task<Pagination<Feedback>> GetAllAsync(Guid applicationId, FeedbackQueryModel query)
        {
            var items = Query(applicationId);
            if (!string.IsNullOrEmpty(query.FeedbackType))
            {
                items = items.Where(x => x.FeedbackType == query.FeedbackType);
            }
            if (!string.IsNullOrEmpty(query.Category))
            {
                items = items.Where(x => x.Category == query.Category);
            }
            if (!string.IsNullOrEmpty(query.ObjectId))
            {
                items = items.Where(x => x.ObjectId == query.ObjectId);
            }
            if (query.Status.HasValue)
            {
                items = items.Where(x => x.Status == query.Status);
            }
            // Both bounds are inclusive and are compared with CreatedOnDate, which Track sets from
            // DateTime.UtcNow, so bounds are read as UTC. With FromDate alone the range is open
            // above.
            if (query.FromDate.HasValue)
            {
                items = items.Where(x => x.CreatedOnDate >= query.FromDate);
            }
            if (query.ToDate.HasValue)
            {
                items = items.Where(x => x.CreatedOnDate <= query.ToDate);
            }
            return ToPaginationAsync(items, query.Sort, query.CurrentPage, query.PageSize);
        }
    }
}
