/*
 * Reports one player's running task: an int task ID, the coaching and player IDs, a long timeTaken
 * and a saved TaskAnswerVariation list, tagged RUNNING_TASK_OF_A_PLAYER; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class RunningTaskOfAPlayer : BaseMessage
    {
        public int taskID { get; set; }
        public long coachingID { get; set; }
        public long playingPlayer { get; set; }
        public long timeTaken { get; set; }
        public List<TaskAnswerVariation> savedTaskList { get; set; }

        public RunningTaskOfAPlayer() : base(-1, 1, "", MessageType.RUNNING_TASK_OF_A_PLAYER)
        {
        }
    }
}
