/*
 * Carries a list of user details. The list is null, not empty, until it is assigned.
 */
using System.Collections.Generic;

namespace Messages {
	public class AllUserDetailsToSendMessage : BaseMessage {
		public AllUserDetailsToSendMessage()
				: base(-1, 1, "", 1100077) {
		}

		public List<UserDetailToSendMessage> userDetailsList { get; set; }

	}
}
