/*
 * Sends one date's offline and in-app HomeworkStatisticsItem lists with a date string. These are
 * the same fields MyHomeworkDetailsResponse carries.
 */
using System.Collections.Generic;

namespace Messages
{
	public class UpdateMyHomeworkData : BaseMessage
	{
		public UpdateMyHomeworkData()
				: base(-1, 1, "", 1100060) {
		}

		public List<HomeworkStatisticsItem> offlineItemList { get; set; }

		public List<HomeworkStatisticsItem> appItemList { get; set; }

		public string date { get; set; }
	}
}
