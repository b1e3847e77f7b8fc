/*
 * Holds a list of PuzzleLink entries, tagged COMPLETED_PUZZLE_LIST_RESPONSE; the list is null
 * until set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class CompletedPuzzleListResponse : BaseMessage
    {
        public List<PuzzleLink> puzzleList { get; set; }

        public CompletedPuzzleListResponse() : base(-1,1,"",MessageType.COMPLETED_PUZZLE_LIST_RESPONSE)
        {

        }
    }
}
