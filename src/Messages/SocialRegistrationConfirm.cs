/*
 * Carries an email string and a mobile string, with the same names as fields on SocialLogin.
 */
namespace Messages {
	public class SocialRegistrationConfirm : BaseMessage {
		public SocialRegistrationConfirm()
				: base(-1, 1, "", 1100051) {
		}

		public string email { get; set; }

		public string mobile { get; set; }
	}
}
