/*
 * Names a selected link in a coaching session and carries a deleteFullVariation flag, tagged
 * DELETE_COACH_MOVE.
 */
namespace Messages
{
    public class DeleteCoachMove : BaseMessage
    {
		public long coachingID { get; set; }

		public string selectedLink { get; set; }
		public bool deleteFullVariation { get; set; }

        public DeleteCoachMove() : base(-1, 1, "", MessageType.DELETE_COACH_MOVE)
        {
        }

    }
}
