/*
 * Names the player whose statistics are wanted, by a long id.
 */
namespace Messages
{
	public class PlayerStatisticsRequest : BaseMessage
	{
		public PlayerStatisticsRequest()
			: base(-1, 1, "", 1100028)
		{
		}

		public long selectedPlayerId { get; set; }
	}
}
