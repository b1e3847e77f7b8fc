/*
 * Names a coaching ID and the leaving player's ID, tagged LEAVE_SESSION for the base message.
 */
namespace Messages
{
    public class LeaveSession : BaseMessage
    {
        public long coachingID { get; set; }
        public long leavingPlayer { get; set; }
        public LeaveSession() : base(-1, 1, "", MessageType.LEAVE_SESSION)
        {
        }
    }
}
