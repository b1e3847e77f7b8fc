/*
 * Holds a coaching board's state: the controlling coach, fen, topic, coach and student pgn
 * strings, selected link, arrows, orientation flag and selected squares, tagged
 * PRESENT_BOARD_STATE.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PresentBoardState : BaseMessage
    {
		public long coachingID { get; set; }
		public long controllingCoachID { get; set; }
		public string fen { get; set; }
		public string topic { get; set; }
		public string coachPgnSoFar { get; set; }
		public string studentPgnSoFar { get; set; }
        public string selectedLink { get; set; }
        /// <summary>
        /// Starts null until set; StartOnlineCoaching and OnCoachingReconnection both embed this
        /// whole object.
        /// </summary>
        public List<CoachingArrow> arrowsList { get; set; }
        public bool isWhiteAtTheBottom { get; set; }
		public CoachingSelectedSquares selectedSquare { get; set; }

        public PresentBoardState() : base(-1, 1, "", MessageType.PRESENT_BOARD_STATE)
        {
        }
    }
}
