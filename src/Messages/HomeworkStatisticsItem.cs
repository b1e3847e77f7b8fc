/*
 * Records one homework entry: an int type, remarks, a long timeSpent, a count and a rating. The
 * numbers default to 0.
 */
namespace Messages
{
	public class HomeworkStatisticsItem : BaseMessage
	{
		public HomeworkStatisticsItem()
			: base(-1, 1, "", 1100057)
		{
		}

		public int type { get; set; }

		public string remarks { get; set; }

		public long timeSpent { get; set; }

		public int count { get; set; }

		public int rating { get; set; }
	}
}
