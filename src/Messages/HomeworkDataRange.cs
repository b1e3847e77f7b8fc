/*
 * Groups HomeworkStatisticsItem entries for a span of days. The span is given twice: as start and
 * end date strings, and as int day differences.
 */
using System.Collections.Generic;

namespace Messages
{
	public class HomeworkDataRange : BaseMessage
	{
		public HomeworkDataRange()
			: base(-1, 1, "", 1100058)
		{
		}

		public List<HomeworkStatisticsItem> dataList { get; set; }

		public string startDate { get; set; }

		public string endDate { get; set; }

		public int startDateDiff { get; set; }

		public int endDateDiff { get; set; }
	}
}
