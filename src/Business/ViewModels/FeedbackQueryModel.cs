/*
 * Filter, sort and page values read by FeedbackService.GetAllAsync. Null or empty members apply no
 * filter, and CurrentPage counts from 1.
 */
using System;

namespace GALREVAN.BaseService.Business.ViewModels
{
    public class FeedbackQueryModel
    {
        public string FeedbackType { get; set; }
        public string Category { get; set; }
        public string ObjectId { get; set; }
        public int? Status { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Sort { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
