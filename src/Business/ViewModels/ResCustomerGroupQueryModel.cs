/*
 * Sort and page values for customer group lists. A null ParentId lists every group.
 */
using System;

namespace GALREVAN.BaseService.Business.ViewModels
{
    public class ResCustomerGroupQueryModel
    {
        public Guid? ParentId { get; set; }
        public string Sort { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
