/*
 * Extends BaseDiscussionChat with the OnlineCoachingPlayer that owns the chat, tagged
 * ONLINE_COACHING_CHAT.
 */
namespace Messages
{
    public class OnlineCoachingChat : BaseDiscussionChat
    {
		public OnlineCoachingPlayer chatOwner { get; set; }

        public OnlineCoachingChat() : base(-1, 1, "", MessageType.ONLINE_COACHING_CHAT)
        {
        }
    }
}
