/*
 * Exposes the shared board instance, typed as a coaching board.
 */
using UnityEngine;

public class CoachingBoard : Board
{
    public static new CoachingBoard Instance { get { return (CoachingBoard)Board.instance; } }
}
