/*
 * Pairs a coaching ID with a fen string, passing SETUP_FEN to the base constructor.
 */
namespace Messages
{
    public class SetupFen : BaseMessage
    {
		public long coachingID { get; set; }
        public string fen { get; set; }

        public SetupFen() : base(-1, 1, "", MessageType.SETUP_FEN)
        {
        }

    }
}
