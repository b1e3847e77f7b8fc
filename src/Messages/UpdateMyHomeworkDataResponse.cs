/*
 * Returns an int status together with a date string.
 */
namespace Messages
{
	public class UpdateMyHomeworkDataResponse : BaseMessage
	{
		public UpdateMyHomeworkDataResponse()
				: base(-1, 1, "", 1100061) {
		}

		public int status { get; set; }

		public string date { get; set; }
	}
}
