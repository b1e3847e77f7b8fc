/*
 * Names the user to delete by a long userId, which is 0 when unset.
 */
namespace Messages {
	public class DeleteUserRequest : BaseMessage {
		public DeleteUserRequest()
				: base(-1, 1, "", 1100047) {
		}

		public long userId {get; set;}
	}
}
