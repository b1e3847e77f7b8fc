/*
 * Carries a puzzle ID, a list of PuzzleVariation solutions and an int submitType, tagged
 * PUZZLE_VARIATION_SUBMIT_REQUEST; the list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
  public class PuzzleVariationSubmitRequest : BaseMessage
    {
        public long puzzleId { get; set; }
        public List<PuzzleVariation> solutions { get; set; }
        public int submitType { get; set; }

        public PuzzleVariationSubmitRequest() : base(-1,1,"",MessageType.PUZZLE_VARIATION_SUBMIT_REQUEST)
        {
        
        }
    }
}
