/*
 * Has no fields of its own and only passes fixed arguments to its base constructor.
 */
namespace Messages {
	public class AppRatingUpdateResponse : BaseMessage {
		public AppRatingUpdateResponse()
				: base(-1, 1, "", 1100074) {
		}
	}
}
