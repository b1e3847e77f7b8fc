/*
 * Carries one long, latestStoredPuzzleId, passing PUZZLE_LIST_REQUEST to the base constructor.
 */
namespace Messages
{
    public class PuzzleListRequest : BaseMessage
    {
        public long latestStoredPuzzleId { get; set; }

        public PuzzleListRequest() : base(-1, 1, "", MessageType.PUZZLE_LIST_REQUEST)
        {
        }
    }
}
