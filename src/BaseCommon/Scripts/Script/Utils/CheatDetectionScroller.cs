/*
 * Shows one of four kinds of cheat-detection records in a DynamicScrollView and filters them by a
 * search string. Each SetData overload wraps its records in CheatDetectionScrollerData,
 * initializes the view with that kind's row template, records the kind in listType and applies the
 * given search straight away. OnSearchInput later turns null into an empty string, lowercases the
 * text and sends it to the filter for the stored kind. Every filter rebuilds the filtered list
 * from the full one and replaces DataList through getDataList, which sets each item's size first.
 */
using Messages;
using Mosframe;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CheatDetectionScroller : MonoBehaviour
{
    [SerializeField] private DynamicScrollView dynamicScrollView = null;
    [SerializeField] private TextMeshProUGUI emptyListText = null;
    [SerializeField] private GameObject playerRoundReference = null;
    [SerializeField] private GameObject playerDetailedReference = null;
    [SerializeField] private GameObject fullTournamentRowReference = null;
    [SerializeField] private GameObject remoteAccessRowReference = null;

    private enum ListType
    {
        FullTournamentList,
        IndividualRoundList,
        PlayerDetailedList,
        RemoteAppList
    }

    /// <summary>
    /// Every record from the last SetData call, unfiltered; the filters read from it and never
    /// change it.
    /// </summary>
    public List<CheatDetectionScrollerData> dynamicScrollViewCheatDataList = new List<CheatDetectionScrollerData>();
    /// <summary>
    /// The subset of the full list that matched the last search; this is what the view is given.
    /// </summary>
    public List<CheatDetectionScrollerData> filtereddynamicScrollViewCheatDataList = new List<CheatDetectionScrollerData>();

    /// <summary>
    /// Set by the SetData overloads and read by OnSearchInput to choose the filter.
    /// </summary>
    private ListType listType;

    private void Awake()
    {
        // The four row objects serve only as templates for Initialize, so the originals are
        // hidden.
        playerRoundReference.SetActive(false);
        playerDetailedReference.SetActive(false);
        fullTournamentRowReference.SetActive(false);
        remoteAccessRowReference.SetActive(false);
    }

    public void SetData(List<TournamentCheatDetection> cheatDetectionList, string emptyListMessage, string searchString)
    {
        dynamicScrollViewCheatDataList.Clear();
        // Each kind has its own row template, so the view is re-initialized before DataList is set
        // for the new records.
        dynamicScrollView.Initialize(fullTournamentRowReference.transform as RectTransform);

        listType = ListType.FullTournamentList;
        foreach (TournamentCheatDetection cheatData in cheatDetectionList)
        {
            CheatDetectionScrollerData data = new CheatDetectionScrollerData();
            data.tournameentCheatDetection = cheatData;
            dynamicScrollViewCheatDataList.Add(data);
        }

        emptyListText.text = emptyListMessage;
        // The message depends on the unfiltered count, so a search with no matches shows an empty
        // view without it.
        emptyListText.gameObject.SetActive(dynamicScrollViewCheatDataList.Count == 0);
        dynamicScrollView.DataList = getDataList(dynamicScrollViewCheatDataList);
        // The search text is used as given, without the null check and lowercasing of
        // OnSearchInput, so it must be non-null and lowercase to match the lowercased names.
        onFullTournamentSearch(searchString);
    }

    public void SetData(List<PlayerRoundCheatDetection> playerRoundCheatList, string emptyListMessage, string searchString)
    {
        dynamicScrollViewCheatDataList.Clear();
        dynamicScrollView.Initialize(playerRoundReference.transform as RectTransform);

        listType = ListType.IndividualRoundList;
        foreach (PlayerRoundCheatDetection playerRoundCheat in playerRoundCheatList)
        {
            CheatDetectionScrollerData data = new CheatDetectionScrollerData();
            data.playerRoundCheatDetection = playerRoundCheat;
            dynamicScrollViewCheatDataList.Add(data);
        }

        emptyListText.text = emptyListMessage;
        emptyListText.gameObject.SetActive(dynamicScrollViewCheatDataList.Count == 0);
        dynamicScrollView.DataList = getDataList(dynamicScrollViewCheatDataList);
        onIndividualRoundSearch(searchString);
    }

    public void SetData(List<PlayerGameDetailedCheatData> playerGameCheatDetectionList, string emptyListMessage, string searchString)
    {
        dynamicScrollViewCheatDataList.Clear();
        dynamicScrollView.Initialize(playerDetailedReference.transform as RectTransform);

        foreach(PlayerGameDetailedCheatData cheatDetection in playerGameCheatDetectionList)
        {
            CheatDetectionScrollerData data = new CheatDetectionScrollerData();
            data.playerGameDetailedCheat = cheatDetection;
            dynamicScrollViewCheatDataList.Add(data);
            listType = ListType.PlayerDetailedList;
        }

        emptyListText.text = emptyListMessage;
        emptyListText.gameObject.SetActive(dynamicScrollViewCheatDataList.Count == 0);
        dynamicScrollView.DataList = getDataList(dynamicScrollViewCheatDataList);
        onPlayerDetailedSearch(searchString);
    }

    public void SetData(List<RemoteAppData> remoteAppDataList, string emptyListMessage, string searchString)
    {
        dynamicScrollViewCheatDataList.Clear();
        dynamicScrollView.Initialize(remoteAccessRowReference.transform as RectTransform);

        listType = ListType.RemoteAppList;
        foreach (RemoteAppData remoteApp in remoteAppDataList)
        {
            CheatDetectionScrollerData data = new CheatDetectionScrollerData();
            data.remoteAppData = remoteApp;
            dynamicScrollViewCheatDataList.Add(data);
        }

        emptyListText.text = emptyListMessage;
        emptyListText.gameObject.SetActive(dynamicScrollViewCheatDataList.Count == 0);
        dynamicScrollView.DataList = getDataList(dynamicScrollViewCheatDataList);
        onRemoteAppSearch(searchString);
    }

    /// <summary>
    /// Entry point for search edits; the filter chosen depends on which SetData overload ran last.
    /// </summary>
    public void OnSearchInput(string searchString)
    {
        if (searchString == null)
        {
            // An empty string is contained in every string, so clearing the search brings back
            // every record.
            searchString = "";
        }
        else
        {
            // Names and app names are lowercased before comparison, so lowering the query makes
            // those matches case-insensitive; numbers and time strings are compared as they are.
            searchString = searchString.ToLower();
        }

        switch(listType)
        {
            case ListType.FullTournamentList:
                onFullTournamentSearch(searchString);
                break;

            case ListType.IndividualRoundList:
                onIndividualRoundSearch(searchString);
                break;

            case ListType.PlayerDetailedList:
                onPlayerDetailedSearch(searchString);
                break;

            case ListType.RemoteAppList:
                onRemoteAppSearch(searchString);
                break;
        }
    }

    private void onFullTournamentSearch(string searchString)
    {
        // Rebuilt from the full list on each call, so widening a search restores rows that an
        // earlier, narrower search removed.
        filtereddynamicScrollViewCheatDataList.Clear();
        if (dynamicScrollView != null)
        {
            foreach (var cheatData in dynamicScrollViewCheatDataList)
            {
                // A tournament row matches on the player name or on any opened app.
                if (cheatData.tournameentCheatDetection.name.ToLower().Contains(searchString) || isInOpenedApps(cheatData.tournameentCheatDetection.openedApps, searchString))
                {
                    filtereddynamicScrollViewCheatDataList.Add(cheatData);
                }
            }
            dynamicScrollView.DataList = getDataList(filtereddynamicScrollViewCheatDataList);
        }
    }

    private void onIndividualRoundSearch(string searchString)
    {
        filtereddynamicScrollViewCheatDataList.Clear();
        if (dynamicScrollView != null)
        {
            foreach (var playerRoundData in dynamicScrollViewCheatDataList)
            {
                // Round numbers match by substring: round 12 matches the searches "1", "2" and
                // "12". The continue keeps the round-entry loop below from adding the same entry a
                // second time.
                if (playerRoundData.playerRoundCheatDetection.name.ToLower().Contains(searchString) || playerRoundData.playerRoundCheatDetection.roundNo.ToString().Contains(searchString))
                {
                    filtereddynamicScrollViewCheatDataList.Add(playerRoundData);
                    continue;
                }
                // Otherwise each round entry is checked on category, table, board and opened apps;
                // break adds the player once, however many entries match.
                foreach (RoundCheatDetection roundData in playerRoundData.playerRoundCheatDetection.roundCheatDetection)
                {
                    if(roundData.category.ToLower().Contains(searchString) || roundData.tableNo.ToString().Contains(searchString) || roundData.boardNo.ToString().Contains(searchString)
                        || isInOpenedApps(roundData.openedApps, searchString))
                    {
                        filtereddynamicScrollViewCheatDataList.Add(playerRoundData);
                        break;
                    }
                }
            }
            dynamicScrollView.DataList = getDataList(filtereddynamicScrollViewCheatDataList);
        }
    }

    private void onPlayerDetailedSearch(string searchString)
    {
        filtereddynamicScrollViewCheatDataList.Clear();
        foreach (var cheatData in dynamicScrollViewCheatDataList)
        {
            // An entry matches when either its pause record or its resume record matches.
            if (isInAppSwitchData(cheatData.playerGameDetailedCheat.pauseData, searchString) || isInAppSwitchData(cheatData.playerGameDetailedCheat.resumeData, searchString))
            {
                filtereddynamicScrollViewCheatDataList.Add(cheatData);
            }
        }
        dynamicScrollView.DataList = getDataList(filtereddynamicScrollViewCheatDataList);
    }

    private void onRemoteAppSearch(string searchString)
    {
        filtereddynamicScrollViewCheatDataList.Clear();
        foreach (var cheatData in dynamicScrollViewCheatDataList)
        {
            // Time strings are compared without lowercasing, so any letters in them match only in
            // exact case.
            if (isInOpenedApps(cheatData.remoteAppData.openedApps, searchString) || cheatData.remoteAppData.moveNumber.ToString().Contains(searchString) || cheatData.remoteAppData.myTimeString.Contains(searchString))
            {
                filtereddynamicScrollViewCheatDataList.Add(cheatData);
            }
        }
        dynamicScrollView.DataList = getDataList(filtereddynamicScrollViewCheatDataList);
    }

    private bool isInAppSwitchData(AppSwitchData switchData, string searchString)
    {
        // A null record never matches. The queries "y" and "n" must equal the whole search text
        // and select records by isMyMove; "y" matches any record with isMyMove true, as well as
        // any whose time string or app names contain "y".
        if (switchData != null && ((switchData.isMyMove && searchString.Equals("y")) || (!switchData.isMyMove && searchString.Equals("n")) || switchData.moveNumber.ToString().Contains(searchString) || switchData.myTimeString.Contains(searchString) || isInOpenedApps(switchData.openedApps, searchString)))
        {
            return true;
        }
        return false;
    }

    private bool isInOpenedApps(List<string> openedApps, string searchString)
    {
        // Case-insensitive substring test over the app names; an empty list returns false, even
        // for an empty query.
        foreach(var app in openedApps)
        {
            if(app.ToLower().Contains(searchString))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new list on each call, holding the same item objects as the source list.
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<CheatDetectionScrollerData> dynamicScrollViewCheatDataList)
    {
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();

        foreach (CheatDetectionScrollerData data in dynamicScrollViewCheatDataList)
        {
            // Item heights depend on the record kind and, for round lists, on the entry count, so
            // sizes are set just before the view receives the items.
            data.SetItemSize();
            dataList.Add(data as DynamicScrollViewData);
        }

        return dataList;
    }
}
