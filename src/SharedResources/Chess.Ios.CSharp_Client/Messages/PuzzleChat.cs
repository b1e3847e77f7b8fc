/*
 * Extends BaseDiscussionChat with its PlayerPuzzle owner and one PuzzleVariation, tagged
 * PUZZLE_CHAT.
 */
namespace Messages
{
    public class PuzzleChat : BaseDiscussionChat
    {
        public PlayerPuzzle chatOwner { get; set; }
        public PuzzleVariation variation { get; set; }

        public PuzzleChat() : base(-1,1,"",MessageType.PUZZLE_CHAT)
        {

        }
    }
}
