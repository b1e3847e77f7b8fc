/*
 * Holds a user's details for tournaments: contacts, birth date, city, fideId and aicfId, gender
 * and state.
 */
namespace Messages {
	public class UserDetailToUpdateTournament : BaseMessage {
		public UserDetailToUpdateTournament()
				: base(-1, 1, "", 1100078) {
		}

		public string name { get; set; }

		public string email { get; set; }

		public string mobile1 { get; set; }

		public string mobile2 { get; set; }

		public string dob { get; set; }

		public string city { get; set; }

		public long fideId { get; set; }

		public string aicfId { get; set; }

		/// <summary>
		/// The state appears twice, as a stateId string and as a StateDetails object. Nothing here
		/// keeps the two in step.
		/// </summary>
		public string stateId { get; set; }

		public StateDetails stateDetails { get; set; }

		public string gender { get; set; }

	}
}
