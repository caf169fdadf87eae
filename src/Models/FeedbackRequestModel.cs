/*
 * Request body for creating and updating feedback, whose MaxLength attributes are enforced by
 * model validation on the ApiController.
 */
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.BaseService.Apis.Models
{
    public class FeedbackRequestModel
    {
        [MaxLength(50)]
        public virtual string FeedbackName { get; set; }

        [MaxLength(10)]
        public virtual string FeedbackType { get; set; }

        public virtual string ObjectId { get; set; }

        public virtual string ObjectCode { get; set; }

        public virtual string ObjectIds { get; set; }

        [MaxLength(50)]
        public virtual string Category { get; set; }

        public virtual string Subject { get; set; }

        public virtual string Content { get; set; }

        /// <summary>
        /// Non-nullable, so a body that omits it binds as 0.
        /// </summary>
        public virtual int Status { get; set; }

        public virtual string Metadata { get; set; }
    }
}
