/*
 * Carries one int userType, which reads 0 when unset. AllUserDetailsToSendMessage holds a list of
 * such details.
 */
namespace Messages {
	public class GetAllUserDetailsToSendMessage : BaseMessage {
		public GetAllUserDetailsToSendMessage()
				: base(-1, 1, "", 1100076) {
		}

		public int userType { get; set; }

	}
}
