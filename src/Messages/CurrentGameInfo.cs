/*
 * Holds two long identifiers and one int identifier, each reading 0 until assigned.
 */
namespace Messages
{
	public class CurrentGameInfo : BaseMessage
	{
		public CurrentGameInfo()
			: base(-1, 1, "", 1100011)
		{
		}

		public long boardId { get; set; }

		public long coachingID { get; set; }

		public int callID { get; set; }
	}
}
