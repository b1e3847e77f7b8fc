/*
 * Reports one success flag, which is false unless set to true.
 */
namespace Messages
{
	public class UpdatePasswordResponse : BaseMessage
	{
		public UpdatePasswordResponse()
			: base(-1, 1, "", 1100009)
		{
		}

		public bool success { get; set; }
	}
}
