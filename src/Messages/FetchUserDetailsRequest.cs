/*
 * Carries an email string and a mobile string. Either one is null when not assigned.
 */
namespace Messages {
	public class FetchUserDetailsRequest : BaseMessage {
		public FetchUserDetailsRequest()
				: base(-1, 1, "", 1100041) {
		}

		public string email { get; set; }
		
		public string mobile {get; set;}
	}
}
