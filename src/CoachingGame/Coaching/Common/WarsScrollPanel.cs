/*
 * A scrolling list of wars or PGN questions backed by a DynamicScrollView; WarZonePopup creates
 * one per tab. The panel runs in one of two modes, chosen by its data source. SetWarsList keeps
 * game links that pass canShowLink for the panel's WarsListType, SetUploadedGameData wraps PGN
 * data, and isPgn records which mode is active. Every data change ends in OnSearchInput, which
 * filters the current mode's list by the search text and hands the matches to the scroll view as
 * DynamicScrollViewData items. SetPanelType needs to run before loading, because the empty message
 * and the filters read the panel type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using Mosframe;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class WarsScrollPanel : MonoBehaviour
{
    [SerializeField]
    private DynamicScrollView dynamicScrollPanel;
    [SerializeField]
    private Text emptyMessage;
    [SerializeField]
    private GameObject emptyListHolder;
    [SerializeField]
    private RectTransform arrowHolder;
    [SerializeField]
    private Image arrow;
    [SerializeField]
    private RectTransform pgnLinkPrefabReference, gameLinkPrefabReference;

    /// <summary>
    /// This holds the game links that canShowLink accepted from the last SetWarsList; filterWarList
    /// holds the subset that matches the search.
    /// </summary>
    private List<BaseGameLink> warList = new List<BaseGameLink>();
    private List<BaseGameLink> filterWarList = new List<BaseGameLink>();
    /// <summary>
    /// This holds the PGN items from SetUploadedGameData; filterPGNWarList holds the subset that
    /// matches the search.
    /// </summary>
    private List<PGNScrollLinkData> pgnWarList = new List<PGNScrollLinkData>();
    private List<PGNScrollLinkData> filterPGNWarList = new List<PGNScrollLinkData>();
    /// <summary>
    /// isPgn picks which pair of lists OnSearchInput filters. disableArrow is kept so that
    /// SendWarRequest keeps the arrow in the chosen state.
    /// </summary>
    private bool isPgn, disableArrow;
    private MessageDataConstants.WarsListType warsListType;

    void Awake()
    {
        // Both references are item templates passed to dynamicScrollPanel.Initialize, and they are
        // hidden here so the templates themselves stay off screen.
        pgnLinkPrefabReference.gameObject.SetActive(false);
        gameLinkPrefabReference.gameObject.SetActive(false);
    }

    public void SetPanelType(MessageDataConstants.WarsListType warType)
    {
        this.warsListType = warType;

        setEmptyMessage("");
    }

    private void setEmptyMessage(string emptyMessageReplacer)
    {
        // In a coaching task every panel type gets the same message, the arrow is disabled, and
        // the type switch is skipped.
        if (BaseController.Instance is GameTableController && ((GameTableController)BaseController.Instance).IsCoachingTask)
        {
            emptyMessage.text = "There are no questions to Assign.\nPlease select other file.".Replace("$1", emptyMessageReplacer);

            DisableArrow = true;

            return;
        }

        switch (warsListType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars: emptyMessage.text = "No Running Wars.\nTry creating a war.".Replace("$1", emptyMessageReplacer);
            break;

            case MessageDataConstants.WarsListType.MyWarsHistory: emptyMessage.text = "You did not complete any wars.\nTry creating a war.".Replace("$1", emptyMessageReplacer);
            break;

            case MessageDataConstants.WarsListType.OtherRunningWars: emptyMessage.text = "No wars running in your group.\nTry creating a war.".Replace("$1", emptyMessageReplacer);
            break;

            case MessageDataConstants.WarsListType.WarRequests: emptyMessage.text = "You do not have any war requests.\nTry creating a war.".Replace("$1", emptyMessageReplacer);
            break;

            case MessageDataConstants.WarsListType.UploadedWars: emptyMessage.text = "You have not uploaded any wars.\nTry uploading from PGN.".Replace("$1", emptyMessageReplacer);
            break;

            // Only this text contains "$1". For example, a replacer of " yet" gives "The selected
            // user has not played any war yet.", and an empty replacer just drops the marker.
            case MessageDataConstants.WarsListType.OthersCompletedWars: emptyMessage.text = @"The selected user has not played any war$1.".Replace("$1", emptyMessageReplacer);
            break;
        }
    }

    public void SendWarRequest(string searchString)
    {
        // The stored DisableArrow choice is applied again each time data is requested.
        arrow.gameObject.SetActive(!disableArrow);
        switch (warsListType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars:
                {
                    // My running wars come from the server, so searchString is not used here;
                    // WarZonePopup.ReceivedMyWarsList passes the reply on to SetWarsList with the
                    // search text.
                    MyWarsRequest myWarsRequest = new MyWarsRequest();
                    MessageHandler.Instance.SendMessage(myWarsRequest);
                }
                break;

            // The other three types load at once from SQLConnection; types with no case here
            // request nothing.
            case MessageDataConstants.WarsListType.MyWarsHistory:
                {
                    SetWarsList(SQLConnection.Instance.GetCompletedGames(), searchString);
                }
                break;

            case MessageDataConstants.WarsListType.OtherRunningWars:
                {
                    List<BaseGameLink> runningWarList = SQLConnection.Instance.GetRunningWars();

                    SetWarsList(runningWarList, searchString);
                }
                break;

            case MessageDataConstants.WarsListType.WarRequests:
                {
                    SetWarsList(SQLConnection.Instance.GetGameRequests(), searchString);
                }
                break;
        }
    }

    public void RefreshListView(bool isCourseList, string searchString)
    {
        // This updates the course flag on every item, not just the filtered ones, then rebuilds
        // the view; OnSearchInput then narrows the shown list to the matches.
        if (pgnWarList != null)
        {
            foreach (PGNScrollLinkData data in pgnWarList)
            {
                data.isCourseList = isCourseList;
            }
        }

        dynamicScrollPanel.DataList = getDataList(pgnWarList);

        OnSearchInput(searchString);
    }
    public void FlipArrow()
    {
        // This flips the arrow upside down; nothing in this class sets the scale back.
        arrowHolder.localScale = new Vector3(1, -1, 1);
    }

    public void SetUploadedGameData(List<PGNLinkData> gameDataList, CommonUtils.GenericCallback selectCallback, bool showEmptyListHolder, bool isCourseQuestionList, CommonUtils.GenericCallbackWithData assignClickCallback, string searchString)
    {
        // This switches the panel to PGN mode, so OnSearchInput filters pgnWarList.
        isPgn = true;

        emptyListHolder.gameObject.SetActive(showEmptyListHolder && gameDataList.Count == 0);

        pgnWarList.Clear();

        // The scroll view is initialized with the PGN template before any DataList is set, just as
        // SetWarsList does with the game template.
        dynamicScrollPanel.Initialize(pgnLinkPrefabReference);

        // Each entry is wrapped together with the shared callbacks and the course flag.
        foreach (PGNLinkData pgnLinkData in gameDataList)
        {
            PGNScrollLinkData pgnScrollLinkData = new PGNScrollLinkData();
            pgnScrollLinkData.pgnLinkData = pgnLinkData;
            pgnScrollLinkData.selectCallback = selectCallback;
            pgnScrollLinkData.isCourseList = isCourseQuestionList;
            pgnScrollLinkData.assignClickCallback = assignClickCallback;
            pgnWarList.Add(pgnScrollLinkData);
        }
        dynamicScrollPanel.DataList = getDataList(pgnWarList);

        OnSearchInput(searchString);
    }

    public void SelectAll(bool select, string searchString)
    {
        // IsSelected is set on every PGN item, including items hidden by the current search, and
        // then the view is rebuilt and refiltered.
        int pgnListCount = pgnWarList.Count;
        if (select)
        {
            for (int pgnForIndex = 0; pgnForIndex < pgnListCount; pgnForIndex++)
            {
                pgnWarList[pgnForIndex].pgnLinkData.IsSelected = true;
            }
        }
        else
        {
            for (int pgnForIndex = 0; pgnForIndex < pgnListCount; pgnForIndex++)
            {
                pgnWarList[pgnForIndex].pgnLinkData.IsSelected = false;
            }
        }
        dynamicScrollPanel.DataList = getDataList(pgnWarList);

        OnSearchInput(searchString);
    }

    public bool UpdatePresentGameLink(BaseGameLink gameLink, string searchString)
    {
        bool canShow = canShowLink(gameLink);
        bool alreadyExists = false;

        // Links are matched by gameLinkId. The count is cached when the loop starts, so the break
        // after RemoveAt stops the loop from reading past the shortened list.
        for (int warListCount = warList.Count, i = 0; i < warListCount; i++)
        {
            if (warList[i].gameLinkId == gameLink.gameLinkId)
            {
                alreadyExists = true;
                if (!canShow)
                {
                    warList.RemoveAt(i);
                    break;
                }
            }
        }

        // The view is refiltered only when the list held the link, so a removal shows up; a link
        // already present and still showable stays as the existing entry.
        if (alreadyExists)
        {
            OnSearchInput(searchString);
        }

        // This is true only for a link this panel lacks and would accept; the link is not added
        // here.
        return !alreadyExists && canShow;
    }

    public void SetWarsList(List<GameLink> warDataList, string searchString, string emptyMessageReplacer = "")
    {
        List<BaseGameLink> baseWarDataList = new List<BaseGameLink>();
        // A List<GameLink> cannot be passed as a List<BaseGameLink> because List<T> is not
        // covariant, so the items are copied into a new list.
        for (int wdListCount = warDataList.Count, wdForIndex = 0; wdForIndex < wdListCount; wdForIndex++)
        {
            baseWarDataList.Add(warDataList[wdForIndex]);
        }

        SetWarsList(baseWarDataList, searchString, emptyMessageReplacer);
    }

    public void SetWarsList(List<BaseGameLink> warDataList, string searchString, string emptyMessageReplacer = "")
    {
        // The busy cursor is hidden and the panel switches to game-link mode.
        PopupLayer.Instance.HideBusyCursor();
        isPgn = false;

        // Reverse works in place, so the caller's list is reordered too, and the items show in
        // reverse of the input order.
        warDataList.Reverse();
        warList.Clear();
        dynamicScrollPanel.Initialize(gameLinkPrefabReference);

        foreach (BaseGameLink warData in warDataList)
        {
            // Only links that canShowLink accepts for this panel's type are kept. For example, a
            // MyWarsHistory panel keeps only the player's own links with status 5.
            if(canShowLink(warData))
            {
                warList.Add(warData);
            }
        }

        // This unfiltered list is shown only until OnSearchInput replaces it with the matching
        // entries from warList.
        dynamicScrollPanel.DataList = getDataList(warDataList);

        OnSearchInput(searchString);

        // The empty message is rebuilt only for a non-empty replacer; otherwise the message set by
        // SetPanelType stays.
        if (emptyMessageReplacer != null && emptyMessageReplacer.Length > 0)
        {
            setEmptyMessage(emptyMessageReplacer);
        }
    }

    public void OnSearchInput(string searchString)
    {
        // A null search becomes "", which every Contains call matches, so all items pass.
        if (searchString == null)
        {
            searchString = "";
        }
        else
        {
            searchString = searchString.ToLower();
        }

        // isListEmpty becomes true as soon as the source list has any item. The holder at the end
        // is therefore shown only when the source list is empty, not when the search finds no
        // match.
        bool isListEmpty = false;
        if (isPgn)
        {
            filterPGNWarList.Clear();
            if (pgnWarList != null)
            {
                foreach (PGNScrollLinkData pgnWarData in pgnWarList)
                {
                    isListEmpty = true;

                    PGNLinkData pgnLinkData = pgnWarData.pgnLinkData;
                    // Text fields and enum names are checked first. A match adds the item and
                    // skips the group and player checks.
                    if (pgnLinkData.QuestionTitle.ToLower().Contains(searchString) ||
                        pgnLinkData.QuestionType.ToString().ToLower().Contains(searchString) ||
                        pgnLinkData.DifficultyText.ToLower().Contains(searchString) ||
                        pgnLinkData.GameLearnType.ToString().ToLower().Contains(searchString) ||
                        pgnLinkData.FEN.ToLower().Contains(searchString) ||
                        pgnLinkData.EventName.ToLower().Contains(searchString) ||
                        pgnLinkData.Date.ToLower().Contains(searchString) ||
                        pgnLinkData.EventDate.ToLower().Contains(searchString))
                    {
                        filterPGNWarList.Add(pgnWarData);
                        continue;
                    }

                    bool isAddData = false;
                    // Next come the names of shared chat groups from SQLConnection, skipping
                    // unknown ids, then the white and black player names. isAddData stops an item
                    // from being added twice.
                    foreach (long groupId in pgnLinkData.SharedGroups)
                    {
                        ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup(groupId);
                        if (chatGroup != null && chatGroup.groupName.ToLower().Contains(searchString))
                        {
                            isAddData = true;
                            filterPGNWarList.Add(pgnWarData);
                            break;
                        }
                    }
                    if (!isAddData)
                    {
                        foreach (PlayerGameLobby player in pgnLinkData.WhiteTeamPlayers)
                        {
                            if (player.name.ToLower().Contains(searchString))
                            {
                                isAddData = true;
                                filterPGNWarList.Add(pgnWarData);
                                break;
                            }
                        }
                        if (!isAddData)
                        {
                            foreach (PlayerGameLobby player in pgnLinkData.BlackTeamPlayers)
                            {
                                if (player.name.ToLower().Contains(searchString))
                                {
                                    isAddData = true;
                                    filterPGNWarList.Add(pgnWarData);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            dynamicScrollPanel.DataList = getDataList(filterPGNWarList);
        }
        else
        {
            filterWarList.Clear();
            if (warList != null)
            {
                foreach (BaseGameLink warData in warList)
                {
                    isListEmpty = true;
                    // A match on any field keeps the link: its JSON text, enum names, time
                    // display, completion date or link status. "rated" matches rated links only on
                    // equality, while any part of "non-rated" matches unrated ones, so typing
                    // "rated" matches both. Any part of "computer", such as "comp", matches links
                    // with a computer level above 0.
                    if (warData.toJSON().ToLower().Contains(searchString) || 
                        ((MessageDataConstants.WinType)warData.winType).ToString().ToLower().Contains(searchString) ||
                        ((MessageDataConstants.GameVariation)warData.gameTemplate.gameVariation).ToString().ToLower().Contains(searchString) ||
                        ((MessageDataConstants.GameType)warData.gameTemplate.gameType).ToString().ToLower().Contains(searchString) ||
                        ((MessageDataConstants.GameSubVariation)warData.gameTemplate.gameSubVariation).ToString().ToLower().Contains(searchString) ||
                        Utilities.GetGameTimeDisplay(warData.gameTemplate.duration, warData.gameTemplate.incrementTime, warData.gameTemplate.gameSubVariation, true).ToLower().Contains(searchString) ||
                        ("rated".Equals(searchString) && warData.isRated) ||
                        ("non-rated".Contains(searchString) && !warData.isRated) ||
                        (Utilities.GetDateFormat(warData.completedTime).ToLower().Contains(searchString)) ||
                        ("computer".Contains(searchString) && warData.computerLevel > 0) ||
                        (((MessageDataConstants.GameLinkStatus)warData.linkStatus).ToString().ToLower().Contains(searchString)))
                    {
                        filterWarList.Add(warData);
                    }
                }
                dynamicScrollPanel.DataList = getDataList(filterWarList);
            }
        }

        emptyListHolder.gameObject.SetActive(!isListEmpty);
    }

    public bool DisableEmptyListHolder
    {
        set
        {
            // Only true has an effect; false leaves the holder as it is.
            if(value)
            {
                emptyListHolder.gameObject.SetActive(false);
            }
        }
    }

    public bool DisableArrow
    {
        set
        {
            // The value is stored so that later SendWarRequest calls keep the arrow in this state.
            disableArrow = value;
            arrow.gameObject.SetActive(!value);
        }
    }

    public void ShowAllWars()
    {
    }

    public void ShowOnlyGlobalWars()
    {
    }

    public void ShowOnlyAcademyWars() 
    {
    }

    private bool canShowLink(BaseGameLink gameLink)
    {
        // Links with a status above 5 are rejected for every panel type.
        if (gameLink.linkStatus > 5)
        {
            return false;
        }

        bool canShow = false;
        bool isMyWar = false;
        // A link is the player's own when their playerId is on team A or team B.
        for (int tapLen = gameLink.teamAPlayers.Count, tapForIndex = 0; tapForIndex < tapLen; tapForIndex++)
        {
            if (gameLink.teamAPlayers[tapForIndex].playerId == PlayerInfo.Instance.playerId)
            {
                isMyWar = true;
                break;
            }
        }

        if (!isMyWar)
        {
            for (int tbpLen = gameLink.teamBPlayers.Count, tbpForIndex = 0; tbpForIndex < tbpLen; tbpForIndex++)
            {
                if (gameLink.teamBPlayers[tbpForIndex].playerId == PlayerInfo.Instance.playerId)
                {
                    isMyWar = true;
                    break;
                }
            }
        }

        // For example, a status-4 link with the player on team B shows under MyRunningWars but not
        // under OtherRunningWars. It also does not show under WarRequests, which takes any status
        // below 4 regardless of who owns the link.
        switch (warsListType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars:
                canShow = isMyWar && (gameLink.linkStatus == 3 || gameLink.linkStatus == 4);
                break;

            case MessageDataConstants.WarsListType.MyWarsHistory:
                canShow = isMyWar && gameLink.linkStatus == 5;
                break;

            case MessageDataConstants.WarsListType.OtherRunningWars:
                canShow = !isMyWar && (gameLink.linkStatus == 3 || gameLink.linkStatus == 4);
                break;

            case MessageDataConstants.WarsListType.WarRequests:
                canShow = gameLink.linkStatus < 4;
                break;
            // Uploaded wars and other users' completed wars accept every status up to 5.
            case MessageDataConstants.WarsListType.UploadedWars:
                canShow = true;
                break;
            case MessageDataConstants.WarsListType.OthersCompletedWars:
                canShow = true;
                break;

        }
        return canShow;
    }

    private List<DynamicScrollViewData> getDataList(List<PGNScrollLinkData> pgnWarList)
    {
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        if (pgnWarList != null)
        {
            foreach (PGNScrollLinkData pgnScrollLinkData in pgnWarList)
            {
                // Each item's size is set before it joins the list handed to the scroll view; a
                // null list gives an empty result.
                pgnScrollLinkData.SetItemSize();
                dataList.Add(pgnScrollLinkData);
            }
        }
        return dataList;
    }

    private List<DynamicScrollViewData> getDataList(List<BaseGameLink> gameLinkList)
    {
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        if (pgnWarList != null)
        {
            foreach (BaseGameLink gameLink in gameLinkList)
            {
                // Each link is wrapped in a new BaseGameLinkData item, which is sized before it is
                // added.
                BaseGameLinkData gameLinkData = new BaseGameLinkData();
                gameLinkData.gameLinkData = gameLink;
                gameLinkData.SetItemSize();
                dataList.Add(gameLinkData);
            }
        }
        return dataList;
    }
}
