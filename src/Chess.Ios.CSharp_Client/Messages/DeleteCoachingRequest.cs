/*
 * Carries only a coaching ID, with DELETE_COACHING_REQUEST passed to the base constructor.
 */
namespace Messages
{
    public class DeleteCoachingRequest : BaseMessage
    {
        public long coachingID { get; set; }
        public DeleteCoachingRequest() : base(-1, 1, "", MessageType.DELETE_COACHING_REQUEST)
        {

        }
    }
}
