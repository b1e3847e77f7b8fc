/*
 * Wraps one OnlineCoachingChat with its coaching ID and int task ID, tagged
 * ONLINE_COACHING_TASK_CHAT_DATA for the base message.
 */
namespace Messages
{
    public class OnlineCoachingTaskChat : BaseMessage
    {
        public OnlineCoachingChat chat { get; set; }
        public long coachingID { get; set; }
        public int taskID { get; set; }

        public OnlineCoachingTaskChat() : base(-1, 1, "", MessageType.ONLINE_COACHING_TASK_CHAT_DATA)
        {
        }
    }
}
