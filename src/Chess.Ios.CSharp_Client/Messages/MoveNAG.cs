/*
 * Carries a notationAnnotation string for a selected link in a coaching session, tagged MOVE_NAG
 * for the base message.
 */
namespace Messages
{
    public class MoveNAG : BaseMessage
    {
		public long coachingID { get; set; }

		public string selectedLink { get; set; }
        public string notationAnnotation { get; set; }

        public MoveNAG() : base(-1, 1, "", MessageType.MOVE_NAG)
        {
        }

    }
}
