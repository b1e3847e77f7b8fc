/*
 * Carries a coaching ID and a single mute flag, tagged MUTE_ALL_USERS for the base message.
 */
namespace Messages
{
    public class MuteAllUsers : BaseMessage
    {
		public long coachingID { get; set; }
		public bool mute { get; set; }

        public MuteAllUsers() : base(-1, 1, "", MessageType.MUTE_ALL_USERS)
        {
        }
    }
}
