/*
 * Carries one notification flag, which reads false unless set.
 */
namespace Messages
{
	public class UserPreferences : BaseMessage
	{
		public UserPreferences()
			: base(-1, 1, "", 1100018)
		{
		}

		public bool notification { get; set; }
	}
}
