/*
 * Describes a state by its name, id and association id, all held as strings.
 */
namespace Messages {
	public class StateDetails : BaseMessage {
		public StateDetails()
				: base(-1, 1, "", 1100068) {
		}

		public string stateName { get; set; }

		public string stateID { get; set; }

		public string stateAssociationID { get; set; }
	}
}
