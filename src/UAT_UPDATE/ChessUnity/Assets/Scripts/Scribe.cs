/*
 * Each log entry holds a white string and a black string. The output joins the move pieces with
 * single spaces.
 */
using System.Collections.Generic;

namespace ChessUnity.Scripts.PGNDoc
{
    /// <summary>
    /// Writes the PGN move text ("1. e4 e5 2. Nf3") of a list of recorded moves.
    /// </summary>
    public static class Scribe
    {
        public static string WriteFromLogs(List<string[]> logs)
        {
            List<string> moveText = new List<string>();
            foreach (string[] log in logs)
            {
                // "..." in the white slot means the white move is absent for that entry.
                if (log[0] != null && !"...".Equals(log[0]))
                {
                    string[] whiteMove = log[0].Split(' ');
                    // The string must split into at least seven space-separated fields. Index 5 is
                    // written as the move number and index 6 as the move.
                    moveText.Add(whiteMove[5] + ". " + whiteMove[6]);
                }
                if (log[1] != null)
                {
                    string[] blackMove = log[1].Split(' ');
                    // After an absent white move, the black move gets its number and "... ", as in
                    // "12... Nf6". Otherwise the bare move follows the white move.
                    moveText.Add(("...".Equals(log[0]) ? blackMove[5] + "... " : "") + blackMove[6]);
                }
            }
            return string.Join(" ", moveText);
        }
    }
}
