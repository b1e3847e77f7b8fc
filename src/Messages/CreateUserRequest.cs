/*
 * Wraps one SinglePlayerProfile, which is null until set. CreateUserResponse has the same shape.
 */
namespace Messages {
	public class CreateUserRequest : BaseMessage {
		public CreateUserRequest()
				: base(-1, 1, "", 1100045) {
		}

		public SinglePlayerProfile playerProfile { get; set; }
	}
}
