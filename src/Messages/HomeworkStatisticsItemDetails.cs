/*
 * Describes how one item type is shown: its label, a color string, a text-color flag and four
 * flags for rating, count and enablement.
 */
namespace Messages
{
	public class HomeworkStatisticsItemDetails : BaseMessage
	{
		public HomeworkStatisticsItemDetails()
			: base(-1, 1, "", 1100056)
		{
		}

		public int type { get; set; }

		public string label { get; set; }

		public string color { get; set; }

		public bool isTextWhite { get; set; }

		/// <summary>
		/// All five bools start false. An unset instance therefore reports no rating, no count and
		/// not enabled.
		/// </summary>
		public bool hasRating { get; set; }

		public bool hasCount { get; set; }

		public bool isEnabled { get; set; }

		public bool canDisable { get; set; }
	}
}
