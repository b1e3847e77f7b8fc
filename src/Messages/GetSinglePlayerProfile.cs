/*
 * Identifies a player by a long selectedPlayerId, which reads 0 until set.
 */
namespace Messages {
	public class GetSinglePlayerProfile : BaseMessage {
		public GetSinglePlayerProfile()
				: base(-1, 1, "", 1100039) {
		}

		public long selectedPlayerId { get; set; }
	}
}
