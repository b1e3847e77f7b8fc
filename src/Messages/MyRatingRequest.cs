/*
 * Carries no fields beyond the fixed base-constructor values.
 */
namespace Messages
{
	public class MyRatingRequest : BaseMessage
	{
		public MyRatingRequest()
			: base(-1, 1, "", 1100071)
		{
		}
	}
}
