/*
 * Carries only a long puzzle ID, tagged NEW_PUZZLE_SUBMISSION for the base message.
 */
namespace Messages
{
    public class NewPuzzleSubmission : BaseMessage
    {
        public long puzzleId { get; set; }

        public NewPuzzleSubmission() : base(-1,1,"",MessageType.NEW_PUZZLE_SUBMISSION)
        {

        }

    }
}
