/*
 * Holds a PuzzleLink, its list of SubmittedPuzzleVariation entries and its PlayerPuzzle
 * participants, tagged DISCUSS_PUZZLE_RESPONSE; both lists start null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class DiscussPuzzleResponse : BaseMessage
    {
        public PuzzleLink puzzleLink { get; set; }
        public List<SubmittedPuzzleVariation> submittedVariations { get; set; }
        public List<PlayerPuzzle> participants { get; set; }

        public DiscussPuzzleResponse() : base(-1,1,"",MessageType.DISCUSS_PUZZLE_RESPONSE)
        {
        }
    }
}
