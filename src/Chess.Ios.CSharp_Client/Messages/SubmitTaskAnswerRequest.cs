/*
 * Carries a list of TaskAnswerVariation answers for an int task ID and a coaching ID, with an int
 * submitType, tagged SUBMIT_TASK_ANSWER_REQUEST; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class SubmitTaskAnswerRequest : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public int submitType { get; set; }
        public List<TaskAnswerVariation> answer { get; set; }

        public SubmitTaskAnswerRequest() : base(-1, 1, "", MessageType.SUBMIT_TASK_ANSWER_REQUEST)
        {
        }
    }
}
