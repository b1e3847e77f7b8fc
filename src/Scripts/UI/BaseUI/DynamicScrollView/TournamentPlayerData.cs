/*
 * Holds one tournament player row for a dynamic scroll view: display data, click callback, search
 * test and row height.
 */
using Messages;
using CommonLib;

namespace Mosframe
{
	public class TournamentPlayerData : DynamicScrollViewData
	{
		public TournamentPlayer playerData;
		public LobbyPlayer lobbyPlayer;
		public int format;
		public bool isCurrentSeason;
		public int rank;
		public bool showExcludeRounds;
		public CommonUtils.GenericCallbackWithData clickCallback;

		/// <summary>
		/// Callers should pass a lower-cased searchString, since only the name is lower-cased:
		/// "ann" matches "Ann", "Ann" does not.
		/// </summary>
		public bool HasSearchDataInTournamentPlayer(string searchString)
		{
			if (playerData.name.ToLower().Contains(searchString) ||
				(playerData.points.ToString() ?? "").Contains(searchString) ||
				(playerData.currentStanding.ToString() ?? "").Contains(searchString))
			{
				return true;
			}
			return false;
		}

		public override void SetItemSize()
		{
			// Lobby rows are 70 tall, others 80.
			itemSize = (lobbyPlayer != null) ? 70 : 80;
		}

	}
}
