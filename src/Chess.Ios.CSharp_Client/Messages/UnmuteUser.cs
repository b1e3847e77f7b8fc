/*
 * Carries a coaching ID, a selected player's ID and a mute flag, tagged UNMUTE_USER.
 */
namespace Messages
{
    public class UnmuteUser : BaseMessage
    {
		public long coachingID { get; set; }
        public long selectedPlayerId { get; set; }
		public bool mute { get; set; }

        public UnmuteUser() : base(-1, 1, "", MessageType.UNMUTE_USER)
        {
        }
    }
}
