/*
 * Bundles a TournamentSetup with a list of TournamentArbiter entries, tagged
 * CREATE_TOURNAMENT_REQUEST; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class CreateTournamentRequest : BaseMessage
    {
        public TournamentSetup setup { get; set; }
        public List<TournamentArbiter> arbiterList { get; set; }

        public CreateTournamentRequest() : base(-1,1,"", MessageType.CREATE_TOURNAMENT_REQUEST)
        {
        }
    }
}
