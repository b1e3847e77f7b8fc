/*
 * Returns an int status, the three int ratings that MyProfile also holds, and a playerName string.
 */
namespace Messages
{
	public class UpdateProfileResponse : BaseMessage
	{
		public UpdateProfileResponse()
			: base(-1, 1, "", 1100026)
		{
		}

		public int status { get; set; }

		public int fideRating { get; set; }

		public int rapidRating { get; set; }

		public int blitzRating { get; set; }

		public string playerName { get; set; }
	}
}
