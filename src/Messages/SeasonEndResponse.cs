/*
 * Returns the season id with a LobbyPlayer list, the same player type that LeaderboardResponse
 * uses.
 */
using System.Collections.Generic;

namespace Messages {
	public class SeasonEndResponse : BaseMessage {
		public SeasonEndResponse()
				: base(-1, 1, "", 1100054) {
		}

		public long seasonId { get; set; }

		public List<LobbyPlayer> playerList { get; set; }
	}
}
