/*
 * Returns a whole SocialLogin object as loginData, which is null until set.
 */
namespace Messages {
	public class SocialRegistrationConfirmResponse : BaseMessage {
		public SocialRegistrationConfirmResponse()
				: base(-1, 1, "", 1100052) {
		}

		public SocialLogin loginData { get; set; }
	}
}
