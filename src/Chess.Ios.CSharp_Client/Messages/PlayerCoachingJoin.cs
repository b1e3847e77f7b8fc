/*
 * Holds one coaching ID, tagged PLAYER_COACHING_JOIN; unlike JoinSession, it names no player.
 */
namespace Messages
{
    public class PlayerCoachingJoin : BaseMessage
    {
        public long coachingID { get; set; }
        public PlayerCoachingJoin() : base(-1, 1, "", MessageType.PLAYER_COACHING_JOIN)
        {
        }

    }
}
