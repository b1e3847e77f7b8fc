/*
 * Carries a bestMove string and an isValid flag for the task and coaching IDs, tagged
 * TRYING_TASK_ANSWER_RESPONSE; ValidatePuzzleMoveResponse has the same pair.
 */
namespace Messages
{
    public class TryingTaskAnswerResponse : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public string bestMove { get; set; }
        public bool isValid { get; set; }


        public TryingTaskAnswerResponse() : base(-1, 1, "", MessageType.TRYING_TASK_ANSWER_RESPONSE)
        {
        }
    }
}
