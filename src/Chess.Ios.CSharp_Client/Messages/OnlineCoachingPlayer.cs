/*
 * Extends BaseSolvePlayer with a coaching ID, lists of wrong-attempt and submitted
 * TaskAnswerVariation entries, and a long receivedTime, tagged ONLINE_COACHING_PLAYER; both lists
 * start null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class OnlineCoachingPlayer : BaseSolvePlayer
    {
        public long coachingID { get; set; }
        public List<TaskAnswerVariation> wrongAttempts { get; set; }
        public List<TaskAnswerVariation> submittedVariations { get; set; }
        public long receivedTime { get; set;}
            
        public OnlineCoachingPlayer() : base(-1,1, "", MessageType.ONLINE_COACHING_PLAYER)
        {
        }
    }
}
