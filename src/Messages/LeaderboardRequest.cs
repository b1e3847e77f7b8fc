/*
 * Requests a leaderboard by a long player id and an int institution id.
 */
namespace Messages
{
	public class LeaderboardRequest : BaseMessage
	{
		public LeaderboardRequest()
			: base(-1, 1, "", 1100031)
		{
		}

		public long selectedPlayerId { get; set; }

		public int institutionId { get; set; }
	}
}
