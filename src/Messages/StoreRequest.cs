/*
 * Carries no fields. Only fixed base-constructor values are set.
 */
namespace Messages
{
	public class StoreRequest : BaseMessage
	{
		public StoreRequest()
			: base(-1, 1, "", 1100035)
		{
		}
	}
}
