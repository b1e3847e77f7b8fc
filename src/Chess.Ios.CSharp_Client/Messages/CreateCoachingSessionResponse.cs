/*
 * Wraps one OnlineScheduleListItem as the whole payload, tagged CREATE_COACHING_SESSION_RESPONSE
 * for the base message.
 */
namespace Messages
{
    public class CreateCoachingSessionResponse : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }

        public CreateCoachingSessionResponse() : base(-1, 1, "", MessageType.CREATE_COACHING_SESSION_RESPONSE)
        {
        }
    }
}
