/*
 * Carries a selected TournamentPlayer with profile strings (dob, description, country, state,
 * city), a list of TournamentRoundPairing games and a temporaryPassword string, tagged
 * ALL_MY_ROUNDS_RESPONSE; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class AllMyRoundsResponse : BaseMessage
    {
        public string dob { get; set; }
        public string description { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public TournamentPlayer selectedPlayer { get; set; }
        public List<TournamentRoundPairing> gameList { get; set; }
        public string temporaryPassword { get; set; }
        public AllMyRoundsResponse() : base(-1,1,"", MessageType.ALL_MY_ROUNDS_RESPONSE)
        {
        }
    }
}
