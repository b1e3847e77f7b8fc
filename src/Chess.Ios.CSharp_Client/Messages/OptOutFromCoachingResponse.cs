/*
 * Holds the same single coaching ID field as its request, tagged OPT_OUT_FROM_COACHING_RESPONSE
 * for the base message.
 */
namespace Messages
{
    public class OptOutFromCoachingResponse : BaseMessage
    {
		public long coachingID { get; set; }

        public OptOutFromCoachingResponse() : base(-1, 1, "", MessageType.OPT_OUT_FROM_COACHING_RESPONSE)
        {
        }
    }
}
