/*
 * Names an int task ID, a long coaching ID and a long playing player ID, tagged
 * CURRENTLY_ACTIVE_TASK.
 */
namespace Messages
{
    public class CurrentlyActiveTask : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public long playingPlayer { get; set; }

        public CurrentlyActiveTask() : base(-1, 1, "", MessageType.CURRENTLY_ACTIVE_TASK)
        {
        }
    }
}
