/*
 * Joins one OnlineScheduleListItem and one PresentBoardState, tagged START_ONLINE_COACHING; the
 * constructor creates neither of them.
 */
namespace Messages
{
    public class StartOnlineCoaching : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }
        public PresentBoardState boardState { get; set; }

        public StartOnlineCoaching() : base(-1, 1, "", MessageType.START_ONLINE_COACHING)
        {
        }
    }
}
