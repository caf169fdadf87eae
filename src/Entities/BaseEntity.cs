using System;

namespace GALREVAN.BaseService.Entities
{
    /// <summary>
    /// What every stored row has: its id, the application it belongs to, and who saved it when.
    /// </summary>
    public abstract class BaseEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public Guid? LastModifiedByUserId { get; set; }
        public DateTime? LastModifiedOnDate { get; set; }
    }
}
