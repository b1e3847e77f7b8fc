/*
 * Carries coachindID, spelled as in GoLive, and the controlling coach's ID, tagged TAKE_CONTROL.
 */
namespace Messages
{
    public class TakeControl : BaseMessage
    {
		public long coachindID { get; set; }
		public long controllingCoachID { get; set; }

        public TakeControl() : base(-1, 1, "", MessageType.TAKE_CONTROL)
        {
        }
    }
}
