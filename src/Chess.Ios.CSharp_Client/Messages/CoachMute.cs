/*
 * Carries a coaching ID, a coach ID and a mute flag, with COACH_MUTE passed to the base
 * constructor.
 */
namespace Messages
{
    public class CoachMute : BaseMessage
    {
		public long coachingID { get; set; }
		public long coachID { get; set; }
        public bool mute { get; set; }

        public CoachMute() : base(-1, 1, "", MessageType.COACH_MUTE)
        {
        }
    }
}
