/*
 * Extends BaseSolvePlayer with lists of wrong-attempt and submitted PuzzleVariation entries,
 * mirroring OnlineCoachingPlayer, tagged PLAYER_PUZZLE.
 */
using System.Collections.Generic;

namespace Messages
{
    public class PlayerPuzzle : BaseSolvePlayer
    {
      public List<PuzzleVariation> wrongAttempts { get; set; }
      public List<PuzzleVariation> submittedVariations { get; set; }

      public PlayerPuzzle() : base(-1,1,"",MessageType.PLAYER_PUZZLE)
      {

      }

    }
}
