/*
 * Names a season by a long seasonId, which is 0 when unset.
 */
namespace Messages {
	public class SeasonEndRequest : BaseMessage {
		public SeasonEndRequest()
				: base(-1, 1, "", 1100053) {
		}

		public long seasonId { get; set; }
	}
}
