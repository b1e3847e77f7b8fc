/*
 * Carries a coaching ID and an isVideoOff flag, tagged SWITCH_OFF_ALL_STUDENTS_VIDEO for the base
 * message.
 */
namespace Messages
{
    public class SwitchOffAllStudentsVideo : BaseMessage
    {
        public long coachingID { get; set; }
        public bool isVideoOff { get; set; }

        public SwitchOffAllStudentsVideo() : base(-1, 1, "", MessageType.SWITCH_OFF_ALL_STUDENTS_VIDEO)
        {
        }
    }
}
