/*
 * A customer group. ParentId links groups into a tree, and group lists can filter on it.
 */
using System;

namespace GALREVAN.BaseService.Entities
{
    public class ResCustomerGroup : BaseEntity
    {
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public Guid? CompanyId { get; set; }
    }
}
