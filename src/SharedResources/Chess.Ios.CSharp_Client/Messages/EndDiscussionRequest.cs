/*
 * Carries one long puzzle ID, passing END_DISCUSSION_REQUEST to the base constructor.
 */
namespace Messages
{
    public class EndDiscussionRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public EndDiscussionRequest() : base(-1,1,"",MessageType.END_DISCUSSION_REQUEST)
        {

        }
    }
}
