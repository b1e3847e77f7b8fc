/*
 * Fills a scrolling selection list with either chat groups or player profiles, chosen by a
 * PanelListType, and reports the chosen entry to a callback supplied by the caller. SetData resets
 * the panel and loads rows from SQLConnection. It can instead build ten computer levels, or stop
 * and wait for OnAllInstitutionsResponse to supply other academies. The rows go to
 * setChatGroupData or setPlayerListData, which sort them, pick an initial selection and push them
 * to the DynamicScrollView. Both kinds of row share rowDataList and selectedGroup, and
 * isSinglePlayerList decides whether search, the online refresh and the callback read a row's
 * chatGroup or its basePlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mosframe;

public class TeamSelectionPanel : MonoBehaviour
{

    #region Unity Inspector Variables

    [SerializeField]
    private Transform listHolder;
    [SerializeField]
    private Text comingSoonText;
    [SerializeField]
    private GameObject itemPrototype;
    [SerializeField]
    private DynamicScrollView teamSelectionPanelDynamicScroll;

    #endregion

    #region Private & Protected Variables

    /// <summary>
    /// Kept after SetData so that OnAllInstitutionsResponse, which arrives later, can preselect the
    /// same group ID.
    /// </summary>
    private long initialSelectGroupID;

    /// <summary>
    /// Every row of the current list in sorted order; the rows are the same objects handed to the
    /// scroll view, so flag changes made here show up on those entries.
    /// </summary>
    private List<GroupSelectionRowData> rowDataList = new List<GroupSelectionRowData>();

    /// <summary>
    /// Rows matching the last search; rebuilt from rowDataList on each OnSearch call.
    /// </summary>
    private List<GroupSelectionRowData> filteredRowDataList = new List<GroupSelectionRowData>();

    /// <summary>
    /// Current selection; set by ID match, by the default-selection fallback or by a row's
    /// callback, and read by sendSelectionCallback.
    /// </summary>
    private GroupSelectionRowData selectedGroup;

    private PanelListType listType = PanelListType.AllGroupsAndFriends;

    /// <summary>
    /// Receives the selected ChatGroup or BasePlayer; nothing is sent while it is null.
    /// </summary>
    private SelectionChangeCallback selectionChange;

    /// <summary>
    /// True only while SetData or the wait for OnAllInstitutionsResponse is in progress, so
    /// selections made during list setup reach the callback with isFromShowingView set to true.
    /// </summary>
    private bool isFromSetData = false;

    /// <summary>
    /// Set by the player-list cases in SetData and reset by clearAll; it decides which row field is
    /// matched, searched and sent.
    /// </summary>
    private bool isSinglePlayerList = false;

    #endregion

    #region Public Types

    /// <summary>
    /// This enum defines all the possible types of list data for the team selection panel
    /// </summary>
    public enum PanelListType
    {
        OnlyAcademyGroups,
        OnlyGlobalGroups,
        AllGroups,
        OnlyAcademyFriends,
        OnlyGlobalFriends,
        AllFriends,
        AcademyGroupsAndFriends,
        GlobalGroupsAndFriends,
        AllGroupsAndFriends,
        OnlyCoaches,
        ComputerLevel,
        OtherAcademyList,
    }

    /// <summary>
    /// In the shown code isSingleOpponent is always passed as false.
    /// </summary>
    public delegate void SelectionChangeCallback(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent);

    #endregion

    #region Unity Callback Methods

    /// <summary>
    /// Sets the data according to the selected type
    /// </summary>
    /// <param name="listType">selected type of the list</param>
    /// <param name="selectionCallback">Selection callback callback.</param>
    /// <param name="selectedGroupID">initial selected IS/GroupID</param>
    /// <param name="myProfileGroup">My profile group.</param>
    /// <param name="emptyListText">Empty list text.</param>
    public void SetData(PanelListType listType, SelectionChangeCallback selectionCallback, long selectedGroupID, Messages.ChatGroup myProfileGroup = null, string emptyListText = "Coming Soon")
    {
        // The item prototype is given to the scroll view on every SetData call, before any
        // DataList is assigned.
        teamSelectionPanelDynamicScroll.Initialize((RectTransform)itemPrototype.transform);
        comingSoonText.text = emptyListText;
        initialSelectGroupID = selectedGroupID;
        this.listType = listType;
        isFromSetData = true;
        selectionChange = selectionCallback;
        // Must run after listType and the callback are stored, because it only resets the row
        // lists, the selection and isSinglePlayerList.
        clearAll();

        List<Messages.ChatGroup> chatGroupList = new List<Messages.ChatGroup>();
        List<Messages.BasePlayer> basePlayerList = new List<Messages.BasePlayer>();

        // Passed as the limit argument to every GetChatGroupList call below.
        int groupDataLimit = 4;

        // AcademyGroupsAndFriends and GlobalGroupsAndFriends have no case, so both lists stay
        // empty and the empty-list text is shown through setPlayerListData.
        switch (this.listType)
        {
            case PanelListType.OnlyAcademyGroups:
                chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, groupDataLimit, true);
                break;
            case PanelListType.OnlyGlobalGroups:
                chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, 0, groupDataLimit, true);
                break;
            case PanelListType.AllGroups:
                chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, -1, groupDataLimit, true);
                break;
            case PanelListType.OnlyAcademyFriends:
                basePlayerList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.OnlyGlobalFriends:
                basePlayerList = SQLConnection.Instance.GetUserProfilesList(0, true, true, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.AllFriends:
                basePlayerList = SQLConnection.Instance.GetUserProfilesList(-1, true, false, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.AllGroupsAndFriends:
                chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.AllGroups, -1, groupDataLimit, true);
                break;
            case PanelListType.OnlyCoaches:
                basePlayerList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, false, true, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.ComputerLevel:

                for (int levels = 1; levels <= 10; levels++)
                {
                    Messages.ChatGroup chatGroup = new Messages.ChatGroup();
                    chatGroup.groupName = "Level - " + levels.ToString();
                    // Negative IDs from -1 to -10 mark the ten computer levels; for example "Level
                    // - 3" gets groupId -3.
                    chatGroup.groupId = -levels;
                    chatGroup.institutionId = GlobalData.Instance.CurrentInstitutionID;
                    chatGroupList.Add(chatGroup);
                }
                break;
            case PanelListType.OtherAcademyList:
                // Returns with isFromSetData still true; OnAllInstitutionsResponse later fills the
                // rows and clears the flag.
                return;
        }

        if (myProfileGroup != null)
        {
            // Inserted first, but the sort in setChatGroupData decides its final place; a non-null
            // group also sends a friends list down the group path below.
            chatGroupList.Insert(0, myProfileGroup);
        }

        // Groups win whenever any exist; only an empty group list shows players, and an empty
        // player list then shows the empty-list text.
        if (chatGroupList.Count > 0)
        {
            setChatGroupData(chatGroupList, initialSelectGroupID);
        }
        else
        {
            setPlayerListData(basePlayerList, initialSelectGroupID);
        }

        // From here on, row selections report isFromShowingView as false.
        isFromSetData = false;
    }

    /// <summary>
    /// Raises the all institutions response event.
    /// </summary>
    /// <param name="allInstitution">All institution data response.</param>
    public void OnAllInstitutionsResponse(Messages.AllInstitutionResponse allInstitution)
    {
        List<Messages.ChatGroup> chatGroupList = new List<Messages.ChatGroup>();
        for (int i = 0, count = allInstitution.institutionList.Count; i < count; i++)
        {
            Messages.Institution institution = allInstitution.institutionList[i];
            // The user's own institution is left out, so only other academies are listed.
            if (institution.institutionId != GlobalData.Instance.CurrentInstitutionID)
            {
                Messages.ChatGroup chatGroup = new Messages.ChatGroup();
                chatGroup.isSingleUser = false;
                // Each academy is represented by its default group, so selecting it matches
                // against initialSelectGroupID by that ID.
                chatGroup.groupId = institution.defaultGroupId;
                chatGroup.groupName = institution.institutionName;
                chatGroupList.Add(chatGroup);
            }
        }

        // An empty response adds no rows and leaves the empty-list text as it was.
        if (chatGroupList.Count > 0)
        {
            setChatGroupData(chatGroupList, initialSelectGroupID);
        }

        // Records the selection again without invoking the callback.
        if (selectedGroup != null)
            onGroupSelection(selectedGroup, false);

        isFromSetData = false;
    }

    public void OnSearch(string searchString)
    {
        // Matching is case-insensitive because both sides are lowercased; an empty string matches
        // every row.
        searchString = searchString.ToLower();

        filteredRowDataList.Clear();

        if (rowDataList != null)
        {
            if (!isSinglePlayerList)
            {
                foreach (GroupSelectionRowData rowData in rowDataList)
                {
                    // Group lists match on groupName and player lists on the player's name,
                    // following isSinglePlayerList.
                    if (rowData.chatGroup != null && rowData.chatGroup.groupName.ToLower().Contains(searchString))
                    {
                        filteredRowDataList.Add(rowData);
                    }
                }
            }
            else
            {
                foreach (GroupSelectionRowData rowData in rowDataList)
                {
                    if (rowData.basePlayer != null && rowData.basePlayer.name.ToLower().Contains(searchString))
                    {
                        filteredRowDataList.Add(rowData);
                    }
                }
            }
        }

        // Only the view changes; rowDataList and selectedGroup stay as they were.
        teamSelectionPanelDynamicScroll.DataList = getDataList(filteredRowDataList);
    }

    /// <summary>
    /// Sets the player list data and spawn player group prefabs
    /// </summary>
    /// <param name="playerList">Player list.</param>
    /// <param name="SelectedPlayerID">Selected player I.</param>
    private void setPlayerListData(List<Messages.BasePlayer> playerList, long SelectedPlayerID)
    {
        // The empty-list text is visible only when there are no players.
        comingSoonText.gameObject.SetActive(playerList.Count <= 0);

        for (int i = 0; i < playerList.Count; i++)
        {
            GroupSelectionRowData selectionRowData = new GroupSelectionRowData();
            selectionRowData.basePlayer = playerList[i];
            selectionRowData.selectionCallback = onGroupSelection;
            selectionRowData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.ONLINE;

            // If several players share the ID, the last one wins.
            if (playerList[i].playerId == SelectedPlayerID)
                selectedGroup = selectionRowData;

            rowDataList.Add(selectionRowData);
        }

        // Sorted once here by name, and again by online status inside refestOnlineUsers.
        if (listType != PanelListType.ComputerLevel)
        {
            rowDataList.Sort(sortPlayerRowList);
        }

        // GetOnlineUsers returns the current list at once and takes a callback for later results;
        // both go through refestOnlineUsers, and a null result marks everyone offline.
        refestOnlineUsers(GlobalData.Instance.GetOnlineUsers(
            (userListObject) =>
            {
                refestOnlineUsers((Messages.OnlineUserList)userListObject);
            }));

        // Without a match, the first sorted row is selected and its sound flag is cleared.
        if (selectedGroup == null && rowDataList != null && rowDataList.Count > 0)
        {
            selectedGroup = rowDataList[0];
            rowDataList[0].iSoundRequiredForPlayer = false;
        }

        teamSelectionPanelDynamicScroll.DataList = getDataList(rowDataList);
    }

    private void setChatGroupData(List<Messages.ChatGroup> chatGroups, long selectedGroupID)
    {
        // Callers only pass a non-empty list, so rowDataList[0] below always exists.
        comingSoonText.gameObject.SetActive(chatGroups.Count <= 0);

        for (int i = 0; i < chatGroups.Count; i++)
        {
            GroupSelectionRowData selectionRowData = new GroupSelectionRowData();
            selectionRowData.chatGroup = chatGroups[i];
            selectionRowData.selectionCallback = onGroupSelection;
            selectionRowData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.NONE;

            // If several groups share the ID, the last one wins.
            if (chatGroups[i].groupId == selectedGroupID)
                selectedGroup = selectionRowData;

            rowDataList.Add(selectionRowData);
        }

        if (listType != PanelListType.ComputerLevel)
        {
            rowDataList.Sort(sortChatGroupRowList);
        }

        if (selectedGroup == null)
        {
            Messages.ChatGroup defaultChatGroup = SQLConnection.Instance.GetDefaultChatGroup();
            // If the stored default group is missing or not in this list, the first sorted row is
            // selected with its sound flag cleared; otherwise the row with the default group's
            // groupId is selected.
            if (defaultChatGroup == null || !chatGroups.Contains(defaultChatGroup))
            {
                selectedGroup = rowDataList[0];
                rowDataList[0].isSoundRequired = false;
            }
            else
            {
                foreach (GroupSelectionRowData rowData in rowDataList)
                {
                    if (rowData.chatGroup.groupId == defaultChatGroup.groupId)
                    {
                        selectedGroup = rowData;
                        break;
                    }
                }
            }
        }

        teamSelectionPanelDynamicScroll.DataList = getDataList(rowDataList);
    }

    /// <summary>
    /// Orders rows as follows: the group named "Fight Individually" first, then the group with
    /// DefaultChatGroupID, then the rest by name. For example, "beta" as the default, "Alpha" and
    /// "Fight Individually" sort to Fight Individually, beta, Alpha.
    /// </summary>
    private int sortChatGroupRowList(GroupSelectionRowData row1, GroupSelectionRowData row2)
    {
        if (row1.chatGroup.groupName.Equals("Fight Individually", System.StringComparison.OrdinalIgnoreCase))
            return -1;
        else if (row2.chatGroup.groupName.Equals("Fight Individually", System.StringComparison.OrdinalIgnoreCase))
            return 1;
        else
        {
            // A DefaultChatGroupID of zero or less skips the default-group rule.
            if (GlobalData.Instance.DefaultChatGroupID > 0)
            {
                if (row1.chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID)
                    return -1;
                else if (row2.chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID)
                    return 1;
            }

            // Name order ignores case and uses the current culture.
            return string.Compare(row1.chatGroup.groupName, row2.chatGroup.groupName, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Refestes the online users and resorts them according to the online status, and player name
    /// </summary>
    /// <param name="onlineUserList">Online user IDs.</param>
    private void refestOnlineUsers(Messages.OnlineUserList onlineUserList)
    {
        // A null list is treated as nobody online.
        List<long> onlineUserIds = onlineUserList != null ? onlineUserList.onlineUserList : new List<long>();

        for (int i = 0; i < rowDataList.Count; i++)
        {
            // Reads basePlayer on every row, so it expects a player list.
            rowDataList[i].isOnline = onlineUserIds.Contains(rowDataList[i].basePlayer.playerId);
        }

        if (listType != PanelListType.ComputerLevel)
        {
            rowDataList.Sort(sortPlayerRowList);
        }
    }

    /// <summary>
    /// Sorts the player rows on the bases of the online status and then player name
    /// </summary>
    /// <returns>The player rows.</returns>
    /// <param name="row1">Row1.</param>
    /// <param name="row2">Row2.</param>
    private int sortPlayerRowList(GroupSelectionRowData row1, GroupSelectionRowData row2)
    {
        // Rows without a player sort ahead of player rows.
        if (row1.basePlayer == null)
            return -1;
        else if (row2.basePlayer == null)
            return 1;
        else
        {
            // The reversed comparison puts online players first: with row1 online and row2
            // offline, false.CompareTo(true) gives -1, so row1 comes first.
            if (row1.isOnline != row2.isOnline)
                return row2.isOnline.CompareTo(row1.isOnline);
            else
                return string.Compare(row1.basePlayer.name, row2.basePlayer.name, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// On selection of item on the list
    /// </summary>
    /// <param name="selectObject">Select object.</param>
    private void onGroupSelection(object selectObject)
    {
        // Used as each row's selectionCallback; the callback fires and carries the isFromSetData
        // flag as isFromShowingView.
        onGroupSelection(selectObject, true);
    }

    private void onGroupSelection(object selectObject, bool sendCallback)
    {
        // The object must be a GroupSelectionRowData, since the cast throws for any other type.
        selectedGroup = (GroupSelectionRowData)selectObject;
        if (sendCallback)
            sendSelectionCallback(isFromSetData);
    }


    public void SelectAcademy()
    {
    }

    public void SelectGlobal()
    {
    }

    public void SelectBoth()
    {
    }

    public void ShowingView()
    {
        // Resends the current selection with isFromShowingView set to true, for when the panel is
        // shown again.
        sendSelectionCallback(true);
    }

    /// <summary>
    /// Sends the selection callback no going back via internal view
    /// </summary>
    /// <param name="isFromShowingView">is From Showing View</param>
    private void sendSelectionCallback(bool isFromShowingView)
    {
        if (selectedGroup != null && selectionChange != null)
        {
            object selctedObject;

            // Player lists send the BasePlayer and group lists send the ChatGroup.
            if (isSinglePlayerList)
                selctedObject = selectedGroup.basePlayer;
            else
                selctedObject = selectedGroup.chatGroup;

            selectionChange(selctedObject, isFromShowingView, isSinglePlayerList, false);
        }
    }

    /// <summary>
    /// Keeps listType, the callback and initialSelectGroupID, which SetData sets before calling
    /// this.
    /// </summary>
    private void clearAll()
    {
        isSinglePlayerList = false;
        rowDataList.Clear();
        filteredRowDataList.Clear();
        selectedGroup = null;
    }

    void OnDestroy()
    {
        // Calls GetOnlineUsers again with a null callback, in place of the lambda passed from
        // setPlayerListData that refers to this panel's rows.
        GlobalData.Instance.GetOnlineUsers(null);
    }

    #endregion

    #region Private Callback Methods

    /// <summary>
    /// Gets the list of Mosframe.DynamicScrollViewData to fill the DynamicScrollView.
    /// </summary>
    /// <returns>The data list.</returns>
    /// <param name="chatGrouprowList">Row list.</param>
    private List<DynamicScrollViewData> getDataList(List<GroupSelectionRowData> chatGrouprowList)
    {
        // Builds a new list on each call, but it holds the same row objects.
        List<DynamicScrollViewData> dynamicDataList = new List<DynamicScrollViewData>();

        if (chatGrouprowList != null)
        {
            foreach (GroupSelectionRowData gameInfo in chatGrouprowList)
            {
                // The item size is set on each row before it is handed to the scroll view; a null
                // input gives an empty list.
                gameInfo.SetItemSize();
                dynamicDataList.Add(gameInfo);
            }
        }

        return dynamicDataList;
    }

    #endregion
}
