/*
 * Adds no members to BasePuzzleVariation; only its PUZZLE_VARIATION type sets it apart from
 * TaskAnswerVariation.
 */
namespace Messages
{
    public class PuzzleVariation : BasePuzzleVariation
    {
        public PuzzleVariation() : base(-1, 1, "", MessageType.PUZZLE_VARIATION)
        {
        }
    }
}
