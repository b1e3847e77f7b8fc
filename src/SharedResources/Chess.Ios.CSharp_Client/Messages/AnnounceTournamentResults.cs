/*
 * Carries a single long tID, passing ANNOUNCE_TOURNAMENT_RESULTS to the base constructor.
 */
namespace Messages
{
    public class AnnounceTournamentResults : BaseMessage
    {
        public long tID { get; set; }

        public AnnounceTournamentResults() : base(-1,1,"", MessageType.ANNOUNCE_TOURNAMENT_RESULTS)
        {
        }
    }
}
