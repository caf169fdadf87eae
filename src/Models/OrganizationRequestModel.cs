/*
 * Carries the JSON body for creating or updating an organization unit; the controller maps it onto
 * the Organization entity.
 */
using System;

namespace GALREVAN.BaseService.Apis.Models
{
    public class OrganizationRequestModel
    {
        /// <summary>
        /// Id is not nullable, so an omitted Id arrives as Guid.Empty.
        /// </summary>
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Nullable fields may be left out of the body; null means no value was sent.
        /// </summary>
        public int? Order { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public int? Loai { get; set; }
        public string IdPath { get; set; }
        public string Path { get; set; }
        public int? Level { get; set; }
        public bool? HasChild { get; set; }
        public int? Active { get; set; }
    }
}
