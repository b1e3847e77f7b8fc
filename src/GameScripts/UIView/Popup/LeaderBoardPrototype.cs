/*
 * Renders one leaderboard entry inside a dynamic scroll view. Each update hides all four row
 * variants, then fills the one that matches the entry's rank and whether the entry is the local
 * player.
 */
using CommonLib;
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LeaderBoardPrototype : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private RankRow rank123;
    [SerializeField] private RankRow myRank123;
    [SerializeField] private RankRow otherRanks;
    [SerializeField] private RankRow myOtherRank;

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        // onUpdateItem can run again on the same item for another index. Hiding every variant
        // first stops the item from keeping the row it showed for its previous entry.
        clearAll();
        TournamentPlayerData playerData = (TournamentPlayerData) data;
        
        // Any rank of 3 or less, including 0, takes the top-three rows and returns early.
        if (playerData.rank <= 3)
        {
            if (playerData.lobbyPlayer.playerId == PlayerInfo.Instance.playerId)
            {
                myRank123.SetData(playerData.lobbyPlayer, playerData.format, playerData.isCurrentSeason, playerData.rank);
            }
            else
            {
                rank123.SetData(playerData.lobbyPlayer, playerData.format, playerData.isCurrentSeason, playerData.rank);
            }
            return;
        }
        
        if (playerData.lobbyPlayer.playerId == PlayerInfo.Instance.playerId)
        {
            myOtherRank.SetData(playerData.lobbyPlayer, playerData.format, playerData.isCurrentSeason, playerData.rank);
        }
        else
        {
            otherRanks.SetData(playerData.lobbyPlayer,  playerData.format, playerData.isCurrentSeason, playerData.rank);
        }
    }

    private void clearAll()
    {
        rank123.gameObject.SetActive(false);
        myRank123.gameObject.SetActive(false);
        otherRanks.gameObject.SetActive(false);
        myOtherRank.gameObject.SetActive(false);
    }
}
