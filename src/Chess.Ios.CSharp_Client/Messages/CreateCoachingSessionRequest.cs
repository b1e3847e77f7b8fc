/*
 * Gathers a topic, a scheduled time string, lists of invited player and coach IDs, and a long
 * duration, tagged CREATE_COACHING_SESSION_REQUEST; both lists stay null until a caller assigns
 * them.
 */
using System.Collections.Generic;

namespace Messages
{
    public class CreateCoachingSessionRequest : BaseMessage
    {
		public string topic { get; set; }
		public string scheduledTime { get; set; }
		public List<long> invitedPlayers { get; set; }
        public List<long> coachList { get; set; }
        public long timeDuration { get; set; }

        public CreateCoachingSessionRequest() : base(-1,1,"", MessageType.CREATE_COACHING_SESSION_REQUEST)
        {
        }

    }
}
