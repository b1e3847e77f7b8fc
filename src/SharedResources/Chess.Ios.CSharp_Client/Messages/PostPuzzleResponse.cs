/*
 * Holds a PuzzleLink and an errorMessage string, tagged POST_PUZZLE_RESPONSE.
 */
namespace Messages
{
    public class PostPuzzleResponse : BaseMessage
    {
        public PuzzleLink puzzleLink { get; set; }
        public string errorMessage { get; set; }

        public PostPuzzleResponse() : base(-1,1,"",MessageType.POST_PUZZLE_RESPONSE)
        {

        }
    }
}
