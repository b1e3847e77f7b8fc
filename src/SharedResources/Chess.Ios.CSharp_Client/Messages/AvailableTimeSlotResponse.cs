/*
 * Holds tID with an int startTime, tagged AVAILABLE_TIME_SLOT_RESPONSE; nothing here sets the
 * time's unit.
 */
namespace Messages
{
    public class AvailableTimeSlotResponse : BaseMessage
    {
        public long tID { get; set; }
        public int startTime { get; set; }

        public AvailableTimeSlotResponse() : base(-1, 1, "", MessageType.AVAILABLE_TIME_SLOT_RESPONSE)
        {
        }
    }
}
