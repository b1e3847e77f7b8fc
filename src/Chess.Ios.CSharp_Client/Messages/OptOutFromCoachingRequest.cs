/*
 * Carries only a coaching ID, tagged OPT_OUT_FROM_COACHING_REQUEST for the base message.
 */
namespace Messages
{
    public class OptOutFromCoachingRequest : BaseMessage
    {
		public long coachingID { get; set; }

        public OptOutFromCoachingRequest() : base(-1, 1, "", MessageType.OPT_OUT_FROM_COACHING_REQUEST)
        {
        }

    }
}
