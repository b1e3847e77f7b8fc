/*
 * Identifies a slot by tID, table number, current round, category and board number, tagged
 * CANCEL_TIME_SLOT_REQUEST.
 */
namespace Messages
{
    public class CancelTimeSlotRequest : BaseMessage
    {
        public long tID { get; set; }
        public int tableNumber { get; set; }
        public int currentRound { get; set; }
        public int categoryID { get; set; }
        public int boardNumber { get; set; }
        public CancelTimeSlotRequest() : base(-1, 1, "", MessageType.CANCEL_TIME_SLOT_REQUEST)
        {
        }
    }
}
