/*
 * Identifies the player whose profile is wanted, by a long id.
 */
namespace Messages
{
	public class ProfileInfoRequest : BaseMessage
	{
		public ProfileInfoRequest()
			: base(-1, 1, "", 1100020)
		{
		}

		public long selectedPlayerId { get; set; }
	}
}
