/*
 * Attaches one CoachingArrow object to a coaching ID, with DRAW_ARROW as its base message type.
 */
namespace Messages
{
    public class DrawArrow : BaseMessage
    {
        public long coachingID { get; set; }
        public CoachingArrow arrow { get; set; }

        public DrawArrow() : base(-1, 1, "", MessageType.DRAW_ARROW)
        {
        }
    }
}
