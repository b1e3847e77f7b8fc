/*
 * Carries one long puzzle ID, tagged START_PUZZLE_DISCUSSION_REQUEST for the base message.
 */
namespace Messages
{
    public class StartPuzzleDiscussionRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public StartPuzzleDiscussionRequest() : base(-1,1,"",MessageType.START_PUZZLE_DISCUSSION_REQUEST)
        {
        }
    }
}
