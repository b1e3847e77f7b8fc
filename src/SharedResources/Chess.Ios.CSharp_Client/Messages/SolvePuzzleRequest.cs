/*
 * Carries only a long puzzle ID, tagged SOLVE_PUZZLE_REQUEST for the base message.
 */
namespace Messages
{
    public class SolvePuzzleRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public SolvePuzzleRequest() : base(-1,1,"",MessageType.SOLVE_PUZZLE_REQUEST)
        {

        }
    }
}
