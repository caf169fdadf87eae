/*
 * Holds the input for a customer group: its parent, name, active flag and company.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.BaseService.Apis.Models
{
    public class ResCustomerGroupRequestModel
    {
        public Guid? ParentId { get; set; }
        [MaxLength(1024)]
        public string Name { get; set; }
        public bool Active { get; set; }
        public Guid? CompanyId { get; set; }
    }
}
