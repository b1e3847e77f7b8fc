/*
 * Holds a puzzle ID with a list of PuzzleVariation entries, tagged SOLVE_PUZZLE_RESPONSE; the list
 * is null until set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class SolvePuzzleResponse : BaseMessage
    {
        public long puzzleId { get; set; }
        public List<PuzzleVariation> variations { get; set; }

        public SolvePuzzleResponse() : base(-1,1,"",MessageType.SOLVE_PUZZLE_RESPONSE)
        {

        }
    }
}
