/*
 * Carries a bestMove string and an isValid flag for a puzzle ID, tagged
 * VALIDATE_PUZZLE_MOVE_RESPONSE; TryingTaskAnswerResponse has the same pair.
 */
namespace Messages
{   
    public class ValidatePuzzleMoveResponse : BaseMessage
    {
        public long puzzleId { get; set; }
        public string bestMove { get; set; }
        public bool isValid { get; set; }

        public ValidatePuzzleMoveResponse() : base(-1, 1, "", MessageType.VALIDATE_PUZZLE_MOVE_RESPONSE)
        {
        }
    }
}
