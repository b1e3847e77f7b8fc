/*
 * Carries a coaching ID, a coach ID and an isVideoOff flag, tagged COACH_VIDEO_OFF for the base
 * message.
 */
namespace Messages
{
    public class CoachVideoOff : BaseMessage
    {
		public long coachingID { get; set; }
        public long coachID { get; set; }
        public bool isVideoOff { get; set; }

        public CoachVideoOff() : base(-1, 1, "", MessageType.COACH_VIDEO_OFF)
        {
        }
    }
}
