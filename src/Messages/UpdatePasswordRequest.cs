/*
 * Carries the current password and the new password as two separate strings.
 */
namespace Messages
{
	public class UpdatePasswordRequest : BaseMessage
	{
		public UpdatePasswordRequest()
			: base(-1, 1, "", 1100008)
		{
		}

		public string currPassword { get; set; } 
		
		public string newPassword { get; set; }
	}
}
