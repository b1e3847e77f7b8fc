/*
 * Carries coachindID and an isLive flag, tagged GO_LIVE; TakeControl uses the same property name.
 */
namespace Messages
{
    public class GoLive : BaseMessage
    {
		public long coachindID { get; set; }
		public bool isLive { get; set; }

		public GoLive() : base(-1, 1, "", MessageType.GO_LIVE)
		{
		}

	}
}
