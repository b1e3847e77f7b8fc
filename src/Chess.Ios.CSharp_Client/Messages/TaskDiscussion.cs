/*
 * Gathers one CoachingTaskMessage with its submitted answers, participants, chats and discussion
 * variations, tagged TASK_DISCUSSION; EndTaskResponse and TaskHistoryResponse carry lists of it,
 * and each list here starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class TaskDiscussion : BaseMessage
    {
        public CoachingTaskMessage task { get; set; }
        public List<SubmittedTaskAnswer> submittedAnswers { get; set; }
        public List<OnlineCoachingPlayer> participants { get; set; }
        public List<OnlineCoachingChat> chatList { get; set; }
        public List<DiscussionVariation> variationList{ get; set; }

        public TaskDiscussion() : base(-1, 1, "", MessageType.TASK_DISCUSSION)
        {
        }
    }
}
