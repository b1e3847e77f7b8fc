/*
 * Pairs the highest and current int ratings with a nested WinRatioStatistics object, which starts
 * null.
 */
namespace Messages
{
	public class GameFormatStatistics : BaseMessage
	{
		public GameFormatStatistics()
			: base(-1, 1, "", 1100027)
		{
		}

		public int highestRating { get; set; }

		public int currentRating { get; set; }

		public WinRatioStatistics winRatio { get; set; }
	}
}
