/*
 * Returns the user's int rating and a urlToRate string.
 */
namespace Messages
{
	public class MyRatingResponse : BaseMessage
	{
		public MyRatingResponse()
			: base(-1, 1, "", 1100072)
		{
		}

		public int myRating { get; set; }

		public string urlToRate { get; set; }
	}
}
