/*
 * Combines a player's MyProfile, MyStorePackage, academy and global GameFormatStatistics lists,
 * and two rating lists.
 */
using System.Collections.Generic;

namespace Messages
{
	public class ProfileInfoResponse : BaseMessage
	{
		public ProfileInfoResponse()
			: base(-1, 1, "", 1100021)
		{
		}

		public long selectedPlayerId { get; set; }

		public MyProfile myProfile { get; set; }

		public MyStorePackage myStorePackage { get; set; }

		public List<GameFormatStatistics> academyStatistics { get; set; }

		public List<GameFormatStatistics> globalStatistics { get; set; }

		/// <summary>
		/// These two rating lists have the same names and types as the lists on LobbyPlayer.
		/// </summary>
		public List<int> allTimeRatingList { get; set; }

		public List<int> currentSeasonRatingList { get; set; }
	}
}
