/*
 * A BaseGameLink that adds no fields, only the CHATGAMELINK message id.
 */
namespace Messages
{
	public class ChatGameLink:BaseGameLink{
		public ChatGameLink() : base(-1L, 1, "", MessageIDConstants.CHATGAMELINK) {}
	}
}
