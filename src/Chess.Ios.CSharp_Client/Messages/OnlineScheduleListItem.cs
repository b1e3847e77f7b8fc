/*
 * Describes one scheduled coaching session: its ID, topic, time as both a string and milliseconds,
 * an int status, player and coach ID lists, time taken, duration and institution, tagged
 * ONLINE_SCHEDULE_LIST_ITEM.
 */
using System.Collections.Generic;

namespace Messages
{
    public class OnlineScheduleListItem : BaseMessage
    {
		public long coachingID { get; set; }
		public string topic { get; set; }
		public string scheduledTime { get; set; }
        public long timeInMilli { get; set; }
        public int status { get; set; }
        public List<long> invitedPlayers { get; set; }
        public List<long> optOutPlayers { get; set; }
        public List<long> coachList { get; set; }
        public long timeTaken { get; set; }
        public long timeDuration { get; set; }
        public int institutionID { get; set; }
        /// <summary>
        /// Ongoing is fixed at 1, while Completed copies OnlineSheduleStatus.COMPLETED; status
        /// stays an int, so compare it to these values through a cast.
        /// </summary>
        public enum Status { Ongoing = 1, Completed = (int)OnlineSheduleStatus.COMPLETED }
		public OnlineScheduleListItem() : base(-1, 1, "", MessageType.ONLINE_SCHEDULE_LIST_ITEM)
        {
		}

    }
}
