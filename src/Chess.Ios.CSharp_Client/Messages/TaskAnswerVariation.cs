/*
 * Adds no members to BasePuzzleVariation; only its TASK_ANSWER_VARIATION type sets it apart from
 * PuzzleVariation.
 */
namespace Messages
{
    public class TaskAnswerVariation : BasePuzzleVariation
    {
        public TaskAnswerVariation() : base(-1, 1, "", MessageType.TASK_ANSWER_VARIATION)
        {
        }
    }
}
