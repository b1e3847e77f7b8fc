/*
 * Requests one player's homework statistics within an academy, over a day range given by two ints.
 */
namespace Messages
{
	public class HomeworkStatisticsRequest : BaseMessage
	{
		public HomeworkStatisticsRequest()
			: base(-1, 1, "", 1100064)
		{
		}

		public long selectedPlayerId { get; set; }

		public int academyId { get; set; }

		public int dayStart { get; set; }

		public int dayEnd { get; set; }
	}
}
