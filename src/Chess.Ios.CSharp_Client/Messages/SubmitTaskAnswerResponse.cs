/*
 * Repeats the request's task ID, coaching ID and submitType fields and adds a success flag, tagged
 * SUBMIT_TASK_ANSWER_RESPONSE.
 */
namespace Messages
{
    public class SubmitTaskAnswerResponse : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public int submitType { get; set; }
        public bool success { get; set; }

        public SubmitTaskAnswerResponse() : base(-1, 1, "", MessageType.SUBMIT_TASK_ANSWER_RESPONSE)
        {
        }
    }
}
