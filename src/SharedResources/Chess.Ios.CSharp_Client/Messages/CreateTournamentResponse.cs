/*
 * Carries a tID and a success flag, tagged CREATE_TOURNAMENT_RESPONSE for the base message.
 */
namespace Messages
{
    public class CreateTournamentResponse : BaseMessage
    {
        public long tID { get; set; }
        public bool success { get; set; }
        public CreateTournamentResponse() : base(-1,1,"", MessageType.CREATE_TOURNAMENT_RESPONSE)
        {
        }
    }
}
