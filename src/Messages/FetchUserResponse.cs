/*
 * Returns one SinglePlayerProfile, which is null if never set.
 */
namespace Messages {
	public class FetchUserResponse : BaseMessage {
		public FetchUserResponse()
				: base(-1, 1, "", 1100042) {
		}

		public SinglePlayerProfile playerProfile {get; set;}
	}
}
