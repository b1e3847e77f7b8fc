/*
 * Sends a list of HomeworkStatisticsItemDetails, each describing how one item type is shown and
 * its flags.
 */
using System.Collections.Generic;

namespace Messages
{
	public class UpdateHomeworkStatisticsItems : BaseMessage
	{
		public UpdateHomeworkStatisticsItems()
			: base(-1, 1, "", 1100059)
		{
		}

		public List<HomeworkStatisticsItemDetails> itemList { get; set; }
	}
}
