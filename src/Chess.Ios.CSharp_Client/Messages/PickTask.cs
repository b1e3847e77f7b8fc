/*
 * Names an int task ID, a coaching ID and the picked player's ID, tagged PICK_TASK.
 */
namespace Messages
{
    public class PickTask : BaseMessage
    {
		public int taskID { get; set; }
		public long coachingID { get; set; }
		public long pickedPlayer { get; set; }
        public PickTask() : base(-1, 1, "", MessageType.PICK_TASK)
        {

        }

	}
}
