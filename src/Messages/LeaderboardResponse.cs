/*
 * Returns the same player and institution id fields as the request, plus LobbyPlayer entries and a
 * long previousSeasonId.
 */
using System.Collections.Generic;

namespace Messages
{
	public class LeaderboardResponse : BaseMessage
	{
		public LeaderboardResponse()
			: base(-1, 1, "", 1100032)
		{
		}

		public long selectedPlayerId { get; set; }

		public int institutionId { get; set; }

		public List<LobbyPlayer> playerList { get; set; }

		public long previousSeasonId { get; set; }
	}
}
