/*
 * Carries a start date and an end date as plain strings, tagged MY_ONLINE_COACHING_REQUEST;
 * nothing here fixes their format.
 */
namespace Messages
{
    public class MyOnlineCoachingRequest : BaseMessage
    {
		public string startDate { get; set; }
		public string endDate { get; set; }

        public MyOnlineCoachingRequest() : base(-1,1, "", MessageType.MY_ONLINE_COACHING_REQUEST)
        {
        }
    }
}
