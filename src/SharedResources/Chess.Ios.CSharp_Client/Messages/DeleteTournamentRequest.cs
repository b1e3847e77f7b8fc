/*
 * Carries only tID, passing DELETE_TOURNAMENT_REQUEST to the base constructor.
 */
namespace Messages
{
    public class DeleteTournamentRequest : BaseMessage
    {
        public long tID { get; set; }

        public DeleteTournamentRequest() : base(-1,1,"", MessageType.DELETE_TOURNAMENT_REQUEST)
        {
        }
    }
}
