/*
 * Carries tID, a deletedBy string and a success flag, tagged DELETE_TOURNAMENT_RESPONSE.
 */
namespace Messages
{
    public class DeleteTournamentResponse : BaseMessage
    {
        public long tID { get; set; }
		public string deletedBy { get; set; }
		public bool success { get; set; }

		public DeleteTournamentResponse() : base(-1,1,"", MessageType.DELETE_TOURNAMENT_RESPONSE)
        {
        }
    }
}
