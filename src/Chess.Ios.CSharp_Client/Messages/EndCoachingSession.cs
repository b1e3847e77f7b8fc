/*
 * Carries a coaching ID and a coach ID, tagged END_COACHING_SESSION for the base message.
 */
namespace Messages
{
    public class EndCoachingSession : BaseMessage
    {
        public long coachingID { get; set; }
        public long coachID { get; set; }
        public EndCoachingSession() : base(-1, 1, "", MessageType.END_COACHING_SESSION)
        {

        }
    }
}
