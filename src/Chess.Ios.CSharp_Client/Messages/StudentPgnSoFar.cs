/*
 * Carries a coaching ID, a student pgn string and a broadcast flag, tagged STUDENT_PGN_SO_FAR.
 */
namespace Messages
{
    public class StudentPgnSoFar : BaseMessage
    {
		public long coachingID { get; set; }
        public string pgn { get; set; }
		public bool broadcast { get; set; }

        public StudentPgnSoFar() : base(-1, 1, "", MessageType.STUDENT_PGN_SO_FAR)
        {
        }
    }
}
