/*
 * Returns a flat GameFormatStatistics list and a nested list of lists. Any inner list can be null.
 */
using System.Collections.Generic;

namespace Messages
{
	public class PlayerStatisticsResponse : BaseMessage
	{
		public PlayerStatisticsResponse()
			: base(-1, 1, "", 1100029)
		{
		}

		public long selectedPlayerId { get; set; }

		public List<GameFormatStatistics> gameStatisticsList { get; set; }

		public List<List<GameFormatStatistics>> monthWiseStatistics { get; set; }
	}
}
