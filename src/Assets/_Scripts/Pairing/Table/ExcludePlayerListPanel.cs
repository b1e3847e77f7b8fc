/*
 * Shows a searchable, scrollable list of tournament players, and clicking a row opens a
 * single-player exclude popup. SetData prepares the scroll view and the empty message. RefreshList
 * rebuilds the full row list, and OnSearchInput narrows it into the filtered list the scroll view
 * displays. Both lists are reused across calls rather than replaced.
 */
using Mosframe;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static CommonLib.CommonUtils;
using static CommonLib.GameEnums;

public class ExcludePlayerListPanel: MonoBehaviour
{
    [SerializeField] private TMP_Text emptyListText;
    [SerializeField] private DynamicScrollView dynamicScroll;
    /// <summary>
    /// Every row built from the last player list, unfiltered; TotalPlayers counts this list.
    /// </summary>
    List<TournamentPlayerData> rowDataList = new List<TournamentPlayerData>();
    /// <summary>
    /// The same list instance is cleared, refilled on each search and handed to the scroll view as
    /// its data.
    /// </summary>
    List<DynamicScrollViewData> filteredRowDataList = new List<DynamicScrollViewData>();

    //------------------------------------------
    public void SetData(List<Messages.TournamentPlayer> playerList, string emptyListText, string searchString)
    //------------------------------------------
    {
        dynamicScroll.Initialize();
        this.emptyListText.text = emptyListText;
        RefreshList(playerList, searchString);
    }

    //------------------------------------------
    public void RefreshList(List<Messages.TournamentPlayer> playerList, string searchString)
    //------------------------------------------
    {
        rowDataList.Clear();
        foreach (Messages.TournamentPlayer item in playerList)
        {
            rowDataList.Add(getPlayerData(item));
        }
        OnSearchInput(searchString);
        // The empty message depends on the unfiltered count, so a search that matches nobody
        // leaves it hidden over an empty scroll area.
        emptyListText.gameObject.SetActive(rowDataList.Count <= 0);
    }

    //------------------
    public void OnSearchInput(string searchString)
    //------------------
    {
        // Trimmed and lowercased before matching, so "  Ann " and "ann" filter the same; a null
        // string throws here.
        searchString = searchString.Trim().ToLower();
        filteredRowDataList.Clear();
        foreach (TournamentPlayerData item in rowDataList)
        {
            if (item.HasSearchDataInTournamentPlayer(searchString))
            {
                filteredRowDataList.Add(item);
            }
        }
        dynamicScroll.DataList = filteredRowDataList;
    }

    private void onPlayerClick(object data)
    {
        TournamentPlayerData playerData = (TournamentPlayerData)data;
        SinglePlayerExcludePopup popup = PrefabHandler.Instance.getSingleTonPrefabs<SinglePlayerExcludePopup>(PopupLayer.Instance.Layer2);
        popup.SetData(playerData.playerData, () =>
        {
            // Reassigns the current filtered list without re-running the search, so the filter in
            // place when the row was clicked stays applied.
            dynamicScroll.DataList = filteredRowDataList;
        });
        popup.showPopup();
    }

    //-----------------------------------------
    private TournamentPlayerData getPlayerData(Messages.TournamentPlayer player)
    //-----------------------------------------
    {
        TournamentPlayerData dataObj = new TournamentPlayerData()
        {
            playerData = player,
            showExcludeRounds = true,
            clickCallback = onPlayerClick
        };
        dataObj.SetItemSize();
        return dataObj;
    }

    //--------------------
    public int TotalPlayers
	{
        get { return rowDataList.Count; }
    }
}
