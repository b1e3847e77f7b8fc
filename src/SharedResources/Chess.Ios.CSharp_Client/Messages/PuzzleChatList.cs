/*
 * Carries a list of PuzzleChat entries, tagged PUZZLE_CHAT_LIST; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PuzzleChatList : BaseMessage
    {
        public List<PuzzleChat> chatList { get; set; }

        public PuzzleChatList() : base(-1,1,"",MessageType.PUZZLE_CHAT_LIST)
        {

        }
    }
}
