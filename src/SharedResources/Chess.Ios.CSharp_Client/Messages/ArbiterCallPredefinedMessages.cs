/*
 * Holds tID, a list of predefined player questions, a list of arbiter message strings, and three
 * int settings for time change, mute time and minimum reduction, tagged
 * ARBITER_CALL_PREDEFINED_MESSAGES; both lists start null.
 */
using System;
using System.Collections.Generic;

namespace Messages
{
    public class ArbiterCallPredefinedMessages : BaseMessage
    {
        public long tID { get; set; }

        public List<PredefinedArbiterQuestion> playerMessageList { get; set; }
        public List<String> arbiterMessageList { get; set; }
        public int timeChangeValue { get; set; }
        public int playerMuteTime { get; set; }
        public int minimumTimeToReduce { get; set; }
        public ArbiterCallPredefinedMessages() : base(-1,1,"", MessageType.ARBITER_CALL_PREDEFINED_MESSAGES)
        {
        }
    }
}
