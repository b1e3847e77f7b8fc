/*
 * Carries only tID, tagged AVAILABLE_TIME_SLOT_REQUEST for the base message.
 */
namespace Messages
{
    public class AvailableTimeSlotRequest : BaseMessage
    {
        public long tID { get; set; }
        public AvailableTimeSlotRequest() : base(-1, 1, "", MessageType.AVAILABLE_TIME_SLOT_REQUEST)
        {

        }
    }
}
