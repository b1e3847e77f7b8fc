/*
 * Carries one regKey string, which is null until set.
 */
namespace Messages
{
	public class RegKey : BaseMessage
	{
		public RegKey()
			: base(-1, 1, "", 1100010)
		{
		}

		public string regKey { get; set; }
	}
}
