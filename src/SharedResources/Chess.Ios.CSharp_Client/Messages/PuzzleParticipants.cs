/*
 * Carries a list of PlayerPuzzle participants, tagged PUZZLE_PARTICIPANTS; the list starts null
 * until assigned.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PuzzleParticipants : BaseMessage
    {
        public List<PlayerPuzzle> participants { get; set; }

        public PuzzleParticipants() : base(-1,1,"",MessageType.PUZZLE_PARTICIPANTS)
        {
        }

    }
}
