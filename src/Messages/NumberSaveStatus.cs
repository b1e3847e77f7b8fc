/*
 * Holds one int status. UpdateNumberSaveStatus carries a list of these.
 */
namespace Messages
{
	public class NumberSaveStatus : BaseMessage
	{
		public NumberSaveStatus()
				: base(-1, 1, "", 1100081) {
		}

		public int status { get; set; }
	}
}
