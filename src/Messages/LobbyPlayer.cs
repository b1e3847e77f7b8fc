/*
 * Extends BasePlayer, not BaseMessage, and adds two int rating lists: one all-time and one for the
 * current season.
 */
using System.Collections.Generic;

namespace Messages
{
	public class LobbyPlayer : BasePlayer
	{
		public LobbyPlayer()
			: base(-1, 1, "", 1100030)
		{
		}

		public List<int> allTimeRatingList { get; set; }

		public List<int> currentSeasonRatingList { get; set; }
	}
}
