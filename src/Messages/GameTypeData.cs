/*
 * Describes one game type by an int code, two int lists of variations and a list of opponent type
 * strings.
 */
using System.Collections.Generic;

namespace Messages
{
	public class GameTypeData : BaseMessage
	{
		public GameTypeData()
			: base(-1, 1, "", 1100016)
		{
		}

		public int gameType { get; set; }

		public List<int> gameVariationList { get; set; }

		public List<int> gameSubVariationList { get; set; }

		public List<string> opponentsType { get; set; }
	}
}
