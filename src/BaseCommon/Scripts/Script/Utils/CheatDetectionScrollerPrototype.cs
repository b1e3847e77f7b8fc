/*
 * Fills one scroll item by passing its record to the row component for that record kind. The first
 * non-null field wins, checked in the order tournament, player round, player game detail; anything
 * else goes to cheatDetailedDataRow as remote app data, whether or not that field is null.
 */
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;

public class CheatDetectionScrollerPrototype : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private FullTournamentCheatDetectionDataRow fullTournamentCheatDetectionDataRow = null;
    [SerializeField] private RoundCheatDetectionDataRow roundCheatDetectionDataRow = null;
    [SerializeField] private PlayerGameDetailedCheatDataRow playerGameDetailedCheatDataRow = null;
    [SerializeField] private CheatDetailedDataRow cheatDetailedDataRow = null;

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        // The as cast gives null for any other type, so the item data must be a
        // CheatDetectionScrollerData.
        CheatDetectionScrollerData scrollerData = data as CheatDetectionScrollerData;
        if(scrollerData.tournameentCheatDetection != null)
        {
            fullTournamentCheatDetectionDataRow.SetData(scrollerData.tournameentCheatDetection);
        }

        else if(scrollerData.playerRoundCheatDetection != null)
        {
            roundCheatDetectionDataRow.SetData(scrollerData.playerRoundCheatDetection);
        }

        else if(scrollerData.playerGameDetailedCheat != null)
        {
            playerGameDetailedCheatDataRow.SetData(scrollerData.playerGameDetailedCheat);
        }

        else
        {
            cheatDetailedDataRow.SetData(scrollerData.remoteAppData);
        }
    }
}
