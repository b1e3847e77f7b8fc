/*
 * Names a coaching ID and the joining player's ID, tagged JOIN_SESSION for the base message.
 */
namespace Messages
{
    public class JoinSession : BaseMessage
    {
		public long coachingID { get; set; }
        public long joiningPlayer { get; set; }
        public JoinSession() : base(-1, 1, "", MessageType.JOIN_SESSION)
        {
        }
    }
}
