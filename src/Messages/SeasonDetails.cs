/*
 * Describes a season by a long id, a long end time and a display name.
 */
namespace Messages
{
	public class SeasonDetails : BaseMessage
	{
		public SeasonDetails()
			: base(-1, 1, "", 1100023)
		{
		}

		public long seasonId { get; set; }

		public long seasonEndTime { get; set; }

		public string seasonName { get; set; }
	}
}
