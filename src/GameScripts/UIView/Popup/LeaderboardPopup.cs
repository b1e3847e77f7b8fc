/*
 * Shows the leaderboard. The player list from a leaderboard or season-end response is sorted by
 * rating, filtered to members of the selected chat group, and numbered 1, 2, 3 in that order. The
 * result goes to the dynamic scroll view as TournamentPlayerData items. Three selector buttons
 * open a RangeSelectionPopup for group, season span and game format, and each choice reruns
 * rearrangeLeaderboard on the stored playerList. The season countdown is shown only for the
 * current season. Awake must run before either response setter, since it loads the default group
 * and the ABFeatures message that rearrangeLeaderboard reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Messages;
using CommonLib;
using Mosframe;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPopup : BasePopup
{
    [SerializeField] private Button groupButton;
    [SerializeField] private Button durationButton;
    [SerializeField] private Button formatButton;
    [SerializeField] private CountDownTimer seasonEndsText;
    public DynamicScrollView dynamicScrollView;
    
    [SerializeField] private GameObject itemPrototype;
   
    [SerializeField] private RankRow rank123;
    [SerializeField] private RankRow myRank123;
    [SerializeField] private RankRow otherRanks;
    [SerializeField] private RankRow myOtherRank;
    private List<TournamentPlayerData> playerDataList = new List<TournamentPlayerData>();
    
    /// <summary>
    /// Pools of row views. topRankList gets exactly three entries in Awake. otherRankList starts
    /// with the otherRanks template and grows on demand in addOtherPlayerView.
    /// </summary>
    private List<RankRow> topRankList = new List<RankRow>();
    private List<RankRow> otherRankList = new List<RankRow>();
    private List<RankRow> sortedPlayerList = new List<RankRow>();
    private bool isCurrentSeason = true;
    private const int TOP_RANK_COUNT = 3;
    /// <summary>
    /// Sorted in place on every rearrange, so its order changes whenever the season or format
    /// changes.
    /// </summary>
    private List<LobbyPlayer> playerList;
    private ChatGroup selectedChatGroup;
    /// <summary>
    /// Index into aBFeatures.gameFormatList and into each player's rating lists; 0 selects the
    /// first format.
    /// </summary>
    private int currentFormat = 0;

    private ABFeatures aBFeatures;
    
    protected override void Awake ()
    {
        base.Awake();
        topRankList.Add(rank123);
        otherRankList.Add(otherRanks);

        // Two clones plus the template make TOP_RANK_COUNT rows, which addTopPlayerView and
        // hideAll index from 0 to 2.
        for (int i = 0; i < 2; i++)
        {
            RankRow row = Instantiate(rank123);
            row.transform.SetParent(rank123.transform.parent, false);
            row.ClearData();
            topRankList.Add(row);
        }
        
        // ABFeatures must already be stored in GlobalData, because its gameFormatList supplies the
        // format names and the bound for currentFormat.
        aBFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        
        selectedChatGroup = SQLConnection.Instance.GetDefaultChatGroup();
        currentFormat = 0;

        seasonEndsText.Prefix = "Ends in ";
    }

    private void setSeasonEndsText()
    {
        // Restarts the countdown from GlobalData.SeasonLeftTime each time the current season is
        // shown; otherwise the timer is killed and hidden.
        if (isCurrentSeason)
        {
            seasonEndsText.gameObject.SetActive(true);
            seasonEndsText.CountdownTimeInMilli = GlobalData.Instance.SeasonLeftTime;
            seasonEndsText.StartCountdown();
        }
        else
        {
            seasonEndsText.KillTimer(false);
            seasonEndsText.gameObject.SetActive(false);
        }
    }

    public void SetLeaderboardResponse(LeaderboardResponse leaderboardResponse)
    {
        // The scroll view is initialised with the item prototype before rearrangeLeaderboard
        // assigns any data.
        dynamicScrollView.Initialize((RectTransform) itemPrototype.transform);
        playerList = leaderboardResponse.playerList;

        HeaderText = "Leaderboard";
        durationButton.enabled = true;
        durationButton.interactable = true;
        
        // setSeasonEndsText runs before rearrangeLeaderboard, and both read isCurrentSeason.
        setSeasonEndsText();
        rearrangeLeaderboard();
    }

    public void SetSeasonEndResponse(SeasonEndResponse seasonEndResponse)
    {
        playerList = seasonEndResponse.playerList;
        
        // rearrangeLeaderboard writes "Current Season" or "All Time" on the duration button. The
        // "Previous Season" label must therefore be set after it, and the disabled button keeps
        // that label.
        rearrangeLeaderboard();

        HeaderText = "Season Details";
        durationButton.enabled = false;
        durationButton.interactable = false;
        durationButton.GetComponentInChildren<Text>().text = "Previous Season";
        seasonEndsText.KillTimer(false);
        seasonEndsText.gameObject.SetActive(false);
    }

    public void OnGroupButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        List<ChatGroup> chatGroups = 
            SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup,
                GlobalData.Instance.CurrentInstitutionID, -1, true);

        List<string> nameList = new List<string>();

        for (int i = 0; i < chatGroups.Count; i++)
        {
            nameList.Add(chatGroups[i].groupName);
        }
        
        RangeSelectionPopup popup =
            PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        // The callback indexes the chatGroups list captured here. nameList is built from that same
        // list in the same order, so selectedIndex lines up with it.
        popup.SetData("My Groups", groupButton.GetComponentInChildren<Text>().text,nameList, (selectedItem, selectedIndex) =>
        {
            selectedChatGroup = chatGroups[selectedIndex];
            rearrangeLeaderboard();
        });
        popup.showPopup();
    }

    public void OnDurationButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        
        RangeSelectionPopup popup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData("Game Season", durationButton.GetComponentInChildren<Text>().text,
            NameConstants.STATISTICS_DURATION_LIST, (selectedItem, selectedIndex) =>
            {
                // Only a real change triggers work, and any item other than "Current Season"
                // switches to all-time ratings.
                if (isCurrentSeason != selectedItem.Equals("Current Season"))
                {
                    isCurrentSeason = selectedItem.Equals("Current Season");
                    
                    setSeasonEndsText();

                    rearrangeLeaderboard();
                }
            });
        popup.showPopup();
    }

    public void OnFormatButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        RangeSelectionPopup popup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData("Game Type", aBFeatures.gameFormatList[currentFormat],aBFeatures.gameFormatList, (selectedItem, selectedIndex) =>
        {
            // Reselecting the format already shown does nothing.
            if (currentFormat != selectedIndex)
            {
                currentFormat = selectedIndex;
                rearrangeLeaderboard();
            }
        });
        popup.showPopup();
    }

    /// <summary>
    /// Sorts the list, labels the three buttons, then keeps only group members in sorted order and
    /// numbers them from 1. Example: sorted ratings 1500, 1400, 1300, with the first and third
    /// players in the group, give ranks 1 and 2. A player listed twice in membersList is added
    /// twice with consecutive ranks. The rebuilt list replaces the scroll view data.
    /// </summary>
    private void rearrangeLeaderboard()
    {
        playerList.Sort(sortPlayerList);
        playerDataList.Clear();
        groupButton.GetComponentInChildren<Text>().text = selectedChatGroup.groupName;
        durationButton.GetComponentInChildren<Text>().text = isCurrentSeason ? "Current Season" : "All Time";
        formatButton.GetComponentInChildren<Text>().text = aBFeatures.gameFormatList[currentFormat];

        int rank = 0;
        int listCount = playerList.Count;
        int groupCount = selectedChatGroup.membersList.Count;
        for (int i = 0; i < listCount; i++)
        {
            for (int j = 0; j < groupCount; j++)
            {
                if (playerList[i].playerId == selectedChatGroup.membersList[j].playerId)
                {
                     rank++;
                     TournamentPlayerData playerData = new TournamentPlayerData();
                     playerData.lobbyPlayer = playerList[i];
                     playerData.format = currentFormat;
                     playerData.isCurrentSeason = isCurrentSeason;
                     playerData.rank = rank;
                     playerDataList.Add(playerData);
                }
            }
        }
        dynamicScrollView.DataList = getDataList(playerDataList);
    }
    
    /// <summary>
    /// Shows the local player in myRank123. Anyone else goes into the first inactive top row; if
    /// all three rows are active, the player is not placed.
    /// </summary>
    private void addTopPlayerView(LobbyPlayer player, int rank)
    {
        if (player.playerId == PlayerInfo.Instance.playerId)
        {
            myRank123.SetData(player, currentFormat, isCurrentSeason, rank);
        }
        else
        {
            for (int i = 0; i < TOP_RANK_COUNT; i++)
            {
                if (!topRankList[i].gameObject.activeSelf)
                {
                    topRankList[i].SetData(player, currentFormat, isCurrentSeason, rank);
                    break;
                }
            }    
        }
    }
    
    /// <summary>
    /// Works like addTopPlayerView, but when no row is free it clones otherRanks under the same
    /// parent, clears the clone and adds it to the pool, so the pool only grows.
    /// </summary>
    private void addOtherPlayerView(LobbyPlayer player, int rank)
    {
        if (player.playerId == PlayerInfo.Instance.playerId)
        {
            myOtherRank.SetData(player, currentFormat, isCurrentSeason, rank);
        }
        else
        {
            int count = otherRankList.Count;
            for (int i = 0; i < count; i++)
            {
                if (!otherRankList[i].gameObject.activeSelf)
                {
                    otherRankList[i].SetData(player, currentFormat, isCurrentSeason, rank);
                    return;
                }
            }

            RankRow row = Instantiate(otherRanks);
            row.transform.SetParent(otherRanks.transform.parent, false);
            row.ClearData();
            otherRankList.Add(row);
            row.SetData(player, currentFormat, isCurrentSeason, rank);
        }
    }

    /// <summary>
    /// Comparing player2 to player1 sorts by rating in descending order, highest first, using the
    /// season or all-time list at currentFormat. Ties get no guaranteed order, since List.Sort is
    /// unstable.
    /// </summary>
    private int sortPlayerList(LobbyPlayer player1, LobbyPlayer player2)
    {
        if (isCurrentSeason)
        {
            return player2.currentSeasonRatingList[currentFormat].CompareTo(player1.currentSeasonRatingList[currentFormat]);
        }
        else
        {
            return player2.allTimeRatingList[currentFormat]
                .CompareTo(player1.allTimeRatingList[currentFormat]);
        }
    }

    /// <summary>
    /// Calls ClearData on the three top rows, every pooled other row and both own-rank rows, then
    /// empties sortedPlayerList.
    /// </summary>
    private void hideAll()
    {
        for (int i = 0; i < TOP_RANK_COUNT; i++)
        {
            topRankList[i].ClearData();
        }

        int count = otherRankList.Count;
        for (int i = 0; i < count; i++)
        {
            otherRankList[i].ClearData();
        }

        myRank123.ClearData();
        myOtherRank.ClearData();
        
        sortedPlayerList.Clear();
    }
    
    public override void hidePopup()
    {
        base.hidePopup();
    }

    /// <summary>
    /// Calls SetItemSize on each entry before handing it to the scroll view as
    /// DynamicScrollViewData.
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<TournamentPlayerData> playerDataList)
    {
        List<DynamicScrollViewData> list = new List<DynamicScrollViewData>();
        foreach (var player in this.playerDataList)
        {
            player.SetItemSize();
            list.Add(player);
        }

        return list;
    }
}
