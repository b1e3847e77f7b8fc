/*
 * Like SendPuzzleChat, but carries a PuzzleVariation instead of text, along with the puzzle ID and
 * replyChatId, tagged SEND_PUZZLE_CHAT_VARIATION.
 */
namespace Messages
{
    public class SendPuzzleChatVariation : BaseMessage
    {
        public long puzzleId { get; set; }
        public PuzzleVariation variation { get; set; }
        public long replyChatId { get; set; }

        public SendPuzzleChatVariation() : base(-1,1,"",MessageType.SEND_PUZZLE_CHAT_VARIATION)
        {

        }
    }
}
