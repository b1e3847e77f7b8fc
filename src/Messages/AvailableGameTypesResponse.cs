/*
 * Returns a version number with two lists, one of GameTime entries and one of GameTypeData
 * entries. Both lists are null until assigned.
 */
using System.Collections.Generic;

namespace Messages
{
	public class AvailableGameTypesResponse : BaseMessage
	{
		public AvailableGameTypesResponse()
			: base(-1, 1, "", 1100014)
		{
		}

		public int currentVersion { get; set; }

		public List<GameTime> availableGameTime { get; set; }

		public List<GameTypeData> availableGameTypeData { get; set; }
	}
}
