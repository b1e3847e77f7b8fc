/*
 * Holds a list of OnlineScheduleListItem entries plus start and end date strings that mirror
 * MyOnlineCoachingRequest, tagged MY_ONLINE_COACHING_RESPONSE; the list is null unless set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class MyOnlineCoachingResponse : BaseMessage
    {
        public List<OnlineScheduleListItem> itemList { get; set; }
		public string startDate { get; set; }
		public string endDate { get; set; }

        public MyOnlineCoachingResponse() : base(-1,1, "", MessageType.MY_ONLINE_COACHING_RESPONSE)
        {
        }
    }
}
