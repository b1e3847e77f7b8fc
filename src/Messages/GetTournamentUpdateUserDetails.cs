/*
 * Carries two string lists, one of mobiles and one of emails. List is fully qualified because the
 * file has no using directive.
 */
namespace Messages {
	public class GetTournamentUpdateUserDetails : BaseMessage {
		public GetTournamentUpdateUserDetails()
				: base(-1, 1, "", 1100079) {
		}

		public System.Collections.Generic.List<string> mobileList { get; set; }

		public System.Collections.Generic.List<string> emailList { get; set; }

	}
}
