/*
 * Carries a puzzle ID, the chat message text and a replyChatId, tagged SEND_PUZZLE_CHAT.
 */
namespace Messages
{
    public class SendPuzzleChat:BaseMessage
    {
        public long puzzleId { get; set; }
        public string chatMessage { get; set; }
        public long replyChatId { get; set; }

        public SendPuzzleChat() : base(-1,1,"",MessageType.SEND_PUZZLE_CHAT)
        {

        }
    }
}
