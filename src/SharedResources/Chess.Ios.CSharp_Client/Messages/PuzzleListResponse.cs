/*
 * Holds a list of PuzzleLink entries, tagged PUZZLE_LIST_RESPONSE; the list is null until set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PuzzleListResponse : BaseMessage
    {
        public List<PuzzleLink> puzzleList { get; set; }

        public PuzzleListResponse() : base(-1, 1, "", MessageType.PUZZLE_LIST_RESPONSE)
        {
        }

    }
}
