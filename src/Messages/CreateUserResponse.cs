/*
 * Returns one SinglePlayerProfile, the same shape as CreateUserRequest.
 */
namespace Messages {
	public class CreateUserResponse : BaseMessage {
		public CreateUserResponse()
				: base(-1, 1, "", 1100046) {
		}

		public SinglePlayerProfile playerProfile { get; set; }
	}
}
