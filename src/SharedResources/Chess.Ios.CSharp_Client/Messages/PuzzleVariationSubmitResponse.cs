/*
 * Carries an int submitType and one PuzzleLink, passing PUZZLE_VARIATION_SUBMIT_RESPONSE to the
 * base constructor.
 */
namespace Messages
{
    public class PuzzleVariationSubmitResponse : BaseMessage
    {
        public int submitType { get; set; }
        public PuzzleLink puzzleLink { get; set; }

        public PuzzleVariationSubmitResponse() : base(-1,1,"",MessageType.PUZZLE_VARIATION_SUBMIT_RESPONSE)
        {

        }
    }
}
