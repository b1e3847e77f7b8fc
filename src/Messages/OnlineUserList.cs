/*
 * Lists online users as long ids. The list is null until assigned.
 */
using System.Collections.Generic;

namespace Messages {
	public class OnlineUserList : BaseMessage {
		public OnlineUserList()
				: base(-1, 1, "", 1100066) {
		}

		public List<long> onlineUserList {get; set;}
	}
}
