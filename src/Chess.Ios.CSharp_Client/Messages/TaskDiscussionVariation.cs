/*
 * Wraps one DiscussionVariation with its int task ID and coaching ID, tagged
 * TASK_DISCUSSION_VARIATION for the base message.
 */
namespace Messages
{
    public class TaskDiscussionVariation : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public DiscussionVariation variation { get; set; }

        public TaskDiscussionVariation() : base(-1, 1, "", MessageType.TASK_DISCUSSION_VARIATION)
        {
        }
    }
}
