/*
 * Carries annotation text for a selected link in a coaching session, plus an isBeforeMove flag,
 * tagged MOVE_ANNOTATION.
 */
namespace Messages
{
    public class MoveAnnotation : BaseMessage
    {
		public long coachingID { get; set; }

		public string selectedLink { get; set; }
		public string text { get; set; }

		public bool isBeforeMove { get; set; }

        public MoveAnnotation() : base(-1, 1, "", MessageType.MOVE_ANNOTATION)
        {
        }
    }
}
