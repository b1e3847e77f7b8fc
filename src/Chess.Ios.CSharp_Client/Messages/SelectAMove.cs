/*
 * Carries a selected link for a coaching ID, plus broadcast and selectForStudents flags, tagged
 * SELECT_A_MOVE for the base message.
 */
namespace Messages
{
    public class SelectAMove : BaseMessage
    {
		public long coachingID { get; set; }

		public string selectedLink { get; set; }
		public bool broadcast { get; set; }

        public bool selectForStudents { get; set; }

        public SelectAMove() : base(-1, 1, "", MessageType.SELECT_A_MOVE)
        {
        }
    }
}
