/*
 * Wraps one OnlineScheduleListItem, tagged UPDATE_COACHING_REQUEST; the response type has the
 * identical shape.
 */
namespace Messages
{
    public class UpdateCoachingRequest : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }

        public UpdateCoachingRequest() : base(-1, 1, "", MessageType.UPDATE_COACHING_REQUEST)
        {
        }
    }
}
