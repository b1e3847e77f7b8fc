/*
 * Carries no data beyond the fixed values its constructor hands to BaseMessage.
 */
namespace Messages
{
	public class AvailableGameTypesRequest : BaseMessage
	{
		public AvailableGameTypesRequest()
			: base(-1, 1, "", 1100013)
		{
		}
	}
}
