/*
 * Describes a puzzle: its IDs, int difficulty, result and move count, side to move, description,
 * fen, owning PlayerPuzzle, solution variations and a positionScore string, tagged PUZZLE.
 */
using System.Collections.Generic;

namespace Messages
{
    public class Puzzle : BaseMessage
    {
        public long puzzleId { get; set; }
        public int institutionId { get; set; }
        public int difficulty { get; set; }
        public bool isWhiteToPlay { get; set; }
        public int result { get; set; }
        public int moveCount { get; set; }
        public string description { get; set; }
        public string fen { get; set; }
        public PlayerPuzzle owner { get; set; }
        /// <summary>
        /// Null until assigned; PuzzleLink and PostPuzzle embed the whole Puzzle, so this list goes
        /// with them.
        /// </summary>
        public List<PuzzleVariation> actualSolutions { get; set; }
        public string positionScore { get; set; }

        public Puzzle() : base(-1, 1, "", MessageType.PUZZLE)
        {
        }
    }
}
