/*
 * Wraps one record of any of the four kinds for the scroll view; the non-null field marks the kind
 * and decides itemSize.
 */
using Messages;
using Mosframe;
using UnityEngine;

public class CheatDetectionScrollerData : DynamicScrollViewData
{
    public TournamentCheatDetection tournameentCheatDetection;
    public PlayerRoundCheatDetection playerRoundCheatDetection;
    public PlayerGameDetailedCheatData playerGameDetailedCheat;
    public RemoteAppData remoteAppData;

    public override void SetItemSize()
    {
        if (tournameentCheatDetection != null)
        {
            itemSize = 150;
        }
        else if (playerRoundCheatDetection != null)
        {
            // Follows the height formula of RoundCheatDetectionDataRow with 80 as each row's
            // height: three entries outside the single-player layout give 115 + 240 + 10 = 365.
            int roundCount = playerRoundCheatDetection.roundCheatDetection != null ? playerRoundCheatDetection.roundCheatDetection.Count : 0;
            itemSize = (playerRoundCheatDetection.isSinglePlayerList ? 65 : 115)
                         + (roundCount * 80) + ((roundCount - 1) * 5);
        }
        else if (playerGameDetailedCheat != null)
        {
            itemSize = 190;
        }
        else
        {
            itemSize = 105;
        }
    }
}
