/*
 * Carries a coaching ID, the ID of the user whose hand changed, and a raiseStatus flag, tagged
 * RAISE_HAND.
 */
namespace Messages
{
    public class RaiseHand : BaseMessage
    {
		public long coachingID { get; set; }
		public long raisedHandUser { get; set; }
		public bool raiseStatus { get; set; }

        public RaiseHand() : base(-1, 1, "", MessageType.RAISE_HAND)
        {
        }
    }
}
