/*
 * Pairs the sending player's ID with one TaskAnswerVariation, tagged DISCUSSION_VARIATION;
 * TaskDiscussion and TaskDiscussionVariation embed it.
 */
namespace Messages
{
    public class DiscussionVariation : BaseMessage
    {
        public long sendingPlayer { get; set; }
        public TaskAnswerVariation variation { get; set; }

        public DiscussionVariation() : base(-1, 1, "", MessageType.DISCUSSION_VARIATION)
        {
        }

    }
}
