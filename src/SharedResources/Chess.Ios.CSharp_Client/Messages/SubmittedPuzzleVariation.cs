/*
 * Pairs one PuzzleVariation with the IDs of the players who submitted it, mirroring
 * SubmittedTaskAnswer, tagged SUBMITTED_PUZZLE_VARIATION.
 */
using System.Collections.Generic;

namespace Messages
{
    public class SubmittedPuzzleVariation : BaseMessage
    {
        public PuzzleVariation variation { get; set; }
        public List<long> submittedPlayers { get; set; }

        public SubmittedPuzzleVariation() : base(-1,1,"",MessageType.SUBMITTED_PUZZLE_VARIATION)
        {

        }

    }
}
