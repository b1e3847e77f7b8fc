/*
 * Holds a sub-variation code and two lists of longs, one of durations and one of increments. Both
 * lists are null until assigned.
 */
using System.Collections.Generic;

namespace Messages
{
	public class GameTime : BaseMessage
	{
		public GameTime()
			: base(-1, 1, "", 1100015)
		{
		}

		public int gameSubVariation { get; set; }

		public List<long> durationList { get; set; }

		public List<long> incrementList { get; set; }
	}
}
