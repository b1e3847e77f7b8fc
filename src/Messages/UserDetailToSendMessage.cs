/*
 * Holds one user's name, two mobiles, email and int status, plus four bools: academy membership,
 * tournament play, coach role and recTmntUpdates.
 */
namespace Messages {
	public class UserDetailToSendMessage : BaseMessage {
		public UserDetailToSendMessage()
				: base(-1, 1, "", 1100075) {
		}

		public string name { get; set; }

		public string mobile1 { get; set; }

		public string mobile2 { get; set; }

		public string email { get; set; }

		public int status { get; set; }

		public bool isPartOfAcademy { get; set; }

		public bool hasPlayedTournament { get; set; }
		
		public bool isCoach { get; set; }

		public bool recTmntUpdates { get; set; }

	}
}
