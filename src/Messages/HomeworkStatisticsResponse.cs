/*
 * Returns a list of HomeworkDataRange entries and an int daysDiffType code. The list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
	public class HomeworkStatisticsResponse : BaseMessage
	{
		public HomeworkStatisticsResponse()
			: base(-1, 1, "", 1100065)
		{
		}

		public List<HomeworkDataRange> dataList { get; set; }

		public int daysDiffType { get; set; }
	}
}
