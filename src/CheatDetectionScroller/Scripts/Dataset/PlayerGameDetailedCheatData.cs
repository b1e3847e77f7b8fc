/*
 * Holds the pause and resume app-switch records for one game.
 */
using Messages;
using UnityEngine;

public class PlayerGameDetailedCheatData : MonoBehaviour
{
    public AppSwitchData pauseData { get; set; }
    public AppSwitchData resumeData { get; set; }
}
