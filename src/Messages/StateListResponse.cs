/*
 * Returns StateDetails entries together with a countryID string matching the request's field.
 */
using System.Collections.Generic;

namespace Messages {
	public class StateListResponse : BaseMessage {
		public StateListResponse()
				: base(-1, 1, "", 1100070) {
		}

		public List<StateDetails> stateDetailsList { get; set; }

		public string countryID { get; set; }
	}
}
