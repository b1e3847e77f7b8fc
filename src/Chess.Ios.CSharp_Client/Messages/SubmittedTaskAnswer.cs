/*
 * Pairs one TaskAnswerVariation with the IDs of the players who submitted it, tagged
 * SUBMITTED_TASK_ANSWER; TaskDiscussion holds a list of these.
 */
using System.Collections.Generic;

namespace Messages
{
    public class SubmittedTaskAnswer : BaseMessage
    {
        public TaskAnswerVariation answer { get; set; }
        public List<long> submittedPlayers { get; set; }

        public SubmittedTaskAnswer() : base(-1, 1, "", MessageType.SUBMITTED_TASK_ANSWER)
        {
        }
    }
}
