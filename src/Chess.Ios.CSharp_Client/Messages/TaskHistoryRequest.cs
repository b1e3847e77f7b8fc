/*
 * Carries only a coaching ID, passing TASK_HISTORY_REQUEST to the base constructor.
 */
namespace Messages
{
    public class TaskHistoryRequest : BaseMessage
    {
        public long coachingID { get; set; }

        public TaskHistoryRequest() : base(-1, 1, "", MessageType.TASK_HISTORY_REQUEST)
        {
        }
    }
}
