/*
 * Requests the players of one institution by its int id.
 */
namespace Messages {
	public class PlayerListRequest : BaseMessage {
		public PlayerListRequest()
				: base(-1, 1, "", 1100043) {
		}

		public int institutionId { get; set; }
	}
}
