/*
 * Returns one date's homework as two HomeworkStatisticsItem lists, offline and in-app, with the
 * date string and an int dateDiff.
 */
using System.Collections.Generic;

namespace Messages {
	public class MyHomeworkDetailsResponse : BaseMessage {
		public MyHomeworkDetailsResponse()
				: base(-1, 1, "", 1100063) {
		}

		/// <summary>
		/// These are the same two list fields that UpdateMyHomeworkData sends.
		/// </summary>
		public List<HomeworkStatisticsItem> offlineItemList { get; set; }

		public List<HomeworkStatisticsItem> appItemList { get; set; }

		public string date { get; set; }

		public int dateDiff { get; set; }
	}
}
