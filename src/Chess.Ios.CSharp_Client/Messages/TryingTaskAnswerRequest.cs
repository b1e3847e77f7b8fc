/*
 * Carries one trial TaskAnswerVariation from a playing player, for an int task ID and a coaching
 * ID, tagged TRYING_TASK_ANSWER_REQUEST.
 */
namespace Messages
{
    public class TryingTaskAnswerRequest : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public long playingPlayer { get; set; }
        public TaskAnswerVariation tryingAnswer { get; set; }

        public TryingTaskAnswerRequest() : base(-1, 1, "", MessageType.TRYING_TASK_ANSWER_REQUEST)
        {
        }
    }
}
