/*
 * Returns the long userId together with a success flag, so a reply can be matched to its id.
 */
namespace Messages {
	public class DeleteUserResponse : BaseMessage {
		public DeleteUserResponse()
				: base(-1, 1, "", 1100048) {
		}

		public long userId {get; set;}

		public bool success {get; set;}
	}
}
