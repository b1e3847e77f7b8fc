/*
 * Links one Puzzle to an int status, long elapsed, expiry, completed and created times, and total
 * and solving participant counts, tagged PUZZLE_LINK.
 */
namespace Messages
{
    public class PuzzleLink : BaseMessage
    {
        public Puzzle puzzle { get; set; }
        public int status { get; set; }
        public long timeElapsed { get; set; }
        public long expiryTime { get; set; }
        public long completedTime { get; set; }
        public int totalParticipants { get; set; }
        public int solvingParticipants { get; set; }
        public long createdDate { get; set; }

        public PuzzleLink() : base(-1, 1, "", MessageType.PUZZLE_LINK)
        {
        }
    }
}
