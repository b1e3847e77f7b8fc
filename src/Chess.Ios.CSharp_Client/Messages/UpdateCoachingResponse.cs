/*
 * Wraps one OnlineScheduleListItem and differs from UpdateCoachingRequest only in its
 * UPDATE_COACHING_RESPONSE message type.
 */
namespace Messages
{
    public class UpdateCoachingResponse : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }

        public UpdateCoachingResponse() : base(-1, 1, "", MessageType.UPDATE_COACHING_RESPONSE)
        {
        }
    }
}
