/*
 * Returns the institution id together with BasicPlayerProfile entries, so a reply can be tied to
 * its id.
 */
using System.Collections.Generic;

namespace Messages {
	public class PlayerListResponse : BaseMessage {
		public PlayerListResponse()
				: base(-1, 1, "", 1100044) {
		}

		public int institutionId { get; set; }

		public List<BasicPlayerProfile> playerList { get; set; }
	}
}
