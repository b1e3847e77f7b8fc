/*
 * Carries a coaching ID and a flag for white at the bottom, tagged FLIP_BOARD.
 */
namespace Messages
{
    public class FlipBoard : BaseMessage
    {
		public long coachingID { get; set; }
		public bool whiteAtTheBottom { get; set; }

        public FlipBoard() : base(-1, 1, "", MessageType.FLIP_BOARD)
        {
        }
    }
}
