/*
 * Requests the states of one country by a string countryID.
 */
namespace Messages {
	public class StateListRequest : BaseMessage {
		public StateListRequest()
				: base(-1, 1, "", 1100069) {
		}

		public string countryID { get; set; }
	}
}
