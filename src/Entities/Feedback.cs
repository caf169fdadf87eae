/*
 * A feedback item of one application. FeedbackService filters lists on FeedbackType, Category,
 * ObjectId, Status and creation date and reads no other member. Status is not nullable, so it is 0
 * when not set.
 */
namespace GALREVAN.BaseService.Entities
{
    public class Feedback : BaseEntity
    {
        public string FeedbackName { get; set; }
        public string FeedbackType { get; set; }
        public string ObjectId { get; set; }
        public string ObjectCode { get; set; }
        public string ObjectIds { get; set; }
        public string Category { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public int Status { get; set; }
        public string Metadata { get; set; }
        public string Username { get; set; }
        public string UserFullname { get; set; }
    }
}
