/*
 * Holds the same single puzzle ID field as the request, tagged END_DISCUSSION_RESPONSE.
 */
namespace Messages
{
    public class EndDiscussionResponse : BaseMessage
    {
        public long puzzleId { get; set; }

        public EndDiscussionResponse() : base(-1,1,"",MessageType.END_DISCUSSION_RESPONSE)
        {
        }
    }
}
