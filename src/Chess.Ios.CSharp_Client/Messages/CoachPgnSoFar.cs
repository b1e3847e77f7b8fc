/*
 * Holds a coaching ID and a pgn string, tagged COACH_PGN_SO_FAR for the base message.
 */
namespace Messages
{
    public class CoachPgnSoFar : BaseMessage
    {
		public long coachingID { get; set; }
		public string pgn { get; set; }

        public CoachPgnSoFar() : base(-1, 1, "", MessageType.COACH_PGN_SO_FAR)
        {
        }
    }
}
