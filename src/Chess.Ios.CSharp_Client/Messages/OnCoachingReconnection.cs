/*
 * Bundles a session's schedule item and PresentBoardState with its live, member mute and member
 * video flags, several player ID lists, its chats, and its unsolved and completed tasks, tagged
 * ON_COACHING_RECONNECTION.
 */
using System.Collections.Generic;

namespace Messages
{
    public class OnCoachingReconnection : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }
        public PresentBoardState boardState { get; set; }
        public bool isLive { get; set; }
        public bool muteMembers { get; set; }
        public bool switchOffMembersVideo { get; set; }
        /// <summary>
        /// Every List property here stays null until assigned, so code that reads them should check
        /// for null before iterating.
        /// </summary>
        public List<long> unmutedPlayers { get; set; }
        public List<long> mutedCoaches { get; set; }
        public List<long> videoOffCoaches { get; set; }
		public List<long> raisedHandList { get; set; }
        public List<OnlineCoachingChat> chatList { get; set; }
		public List<CoachingTaskMessage> unsolvedTaskList { get; set; }
		public List<TaskDiscussion> completedTaskList { get; set; }
        public int currentlyActiveTask { get; set; }
        public OnCoachingReconnection() : base(-1,1, "", MessageType.ON_COACHING_RECONNECTION)
        {
        }

    }
}
