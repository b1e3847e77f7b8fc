/*
 * Reports one player's online flag by a long id. The flag is false when unset.
 */
namespace Messages {
	public class OnlineStatusChange : BaseMessage {
		public OnlineStatusChange()
				: base(-1, 1, "", 1100067) {
		}

		public long changedPlayerID {get; set;}

		public bool status {get; set;}
	}
}
