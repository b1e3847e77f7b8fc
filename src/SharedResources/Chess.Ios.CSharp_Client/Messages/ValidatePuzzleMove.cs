/*
 * Carries a puzzle ID and one PuzzleVariation, tagged VALIDATE_PUZZLE_MOVE for the base message.
 */
namespace Messages
{
    public class ValidatePuzzleMove : BaseMessage
    {
        public long puzzleId { get; set; }
        public PuzzleVariation puzzleVariation { get; set; }

        public ValidatePuzzleMove() : base(-1,1,"",MessageType.VALIDATE_PUZZLE_MOVE)
        {

        }
    }
}
