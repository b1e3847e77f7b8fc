/*
 * Holds a list of UserDetailToUpdateTournament entries. The list is null until assigned.
 */
using System.Collections.Generic;

namespace Messages {
	public class TournamentUpdateUserDetailsList : BaseMessage {
		public TournamentUpdateUserDetailsList()
				: base(-1, 1, "", 1100080) {
		}

		public List<UserDetailToUpdateTournament> userDetailsList { get; set; }

	}
}
