/*
 * Carries tID and a selected player's ID, both long, tagged ALL_MY_ROUNDS_REQUEST.
 */
namespace Messages
{
    public class AllMyRoundsRequest : BaseMessage
    {
        public long tID {get;set;}
        public long selectedPlayerID { get; set; }
        public AllMyRoundsRequest() : base(-1,1,"", MessageType.ALL_MY_ROUNDS_REQUEST)
        {
        }
    }
}
