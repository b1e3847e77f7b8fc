/*
 * Lets a user pick players from a checkbox list, in one of two modes. In the id-list mode, the
 * picked ids go to a callback. In the chat-group mode, the list holds the institution's players
 * who are not yet members, and one AddUserToGroup request is sent per pick. Both SetData overloads
 * end in setData, which sorts the players, rebuilds the rows and clears the search. The search
 * only filters what is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mosframe;
using Messages;
using CommonLib;

public class AddParticipantsPopup : BasePopup {
    [SerializeField] private DynamicScrollView dynamicScrollView;
    [SerializeField] private GroupSelectionRow rowPrototype;
    [SerializeField] private InputField searchInput;
    [SerializeField] private Text addButtonText;

    private List<GroupSelectionRowData> rowDataList = new List<GroupSelectionRowData>();
    private ChatGroup chatGroup;
    private CommonUtils.GenericCallbackWithData addCallback;
    private bool isSingleSelection;

    /// <summary>
    /// Ids not found by SQLConnection are dropped silently. Clearing chatGroup makes OnAddClick use
    /// the callback.
    /// </summary>
    public void SetData(List<long> playerIdList, CommonUtils.GenericCallbackWithData addCallback, bool isSingleSelection, string buttonText, string header) {
        List<BasePlayer> players = new List<BasePlayer>();
        foreach (long playerId in playerIdList) {
            BasePlayer player = SQLConnection.Instance.GetPlayer(playerId);
            if (player != null) {
                players.Add(player);
            }
        }
        chatGroup = null;
        setData(players, addCallback, isSingleSelection, buttonText, header);
    }

    public void SetData(ChatGroup chatGroup, bool isSingleSelection, string buttonText, string header) {
        List<long> memberIds = new List<long>();
        if (chatGroup.membersList != null) {
            foreach (PlayerChat member in chatGroup.membersList) {
                memberIds.Add(member.playerId);
            }
        }
        List<BasePlayer> players = new List<BasePlayer>();
        // Profiles come from the group's institution, or -1 when its id is not positive. Anyone
        // already in membersList is excluded.
        foreach (BasePlayer player in SQLConnection.Instance.GetUserProfilesList(chatGroup.institutionId > 0 ? chatGroup.institutionId : -1, true, true, false)) {
            if (!memberIds.Contains(player.playerId)) {
                players.Add(player);
            }
        }
        // The callback is null here, so in this mode OnAddClick sends requests instead of calling
        // back.
        setData(players, null, isSingleSelection, buttonText, header);
        this.chatGroup = chatGroup;
    }

    private void setData(List<BasePlayer> players, CommonUtils.GenericCallbackWithData addCallback, bool isSingleSelection, string buttonText, string header) {
        this.addCallback = addCallback;
        this.isSingleSelection = isSingleSelection;
        HeaderText = header;
        addButtonText.text = buttonText;
        searchInput.text = "";
        // The sort is a case-insensitive name order. List.Sort is unstable, so equal names have no
        // fixed order.
        players.Sort((player1, player2) => string.Compare(player1.name, player2.name, System.StringComparison.OrdinalIgnoreCase));
        // Rows are rebuilt from scratch, so earlier ticks are lost on every SetData.
        rowDataList.Clear();
        foreach (BasePlayer player in players) {
            GroupSelectionRowData rowData = new GroupSelectionRowData();
            rowData.basePlayer = player;
            rowData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX;
            rowData.selectionCallback = onPlayerSelection;
            rowDataList.Add(rowData);
        }
        dynamicScrollView.Initialize((RectTransform)rowPrototype.transform);
        // An empty search shows every row and sets the item sizes.
        OnSearchInput("");
    }

    private void onPlayerSelection(object selectedRow) {
        GroupSelectionRowData selectedData = (GroupSelectionRowData)selectedRow;
        // In single-selection mode, ticking a row unticks every other ticked row. For example,
        // ticking B while A is ticked leaves only B. Unticking changes nothing else.
        if (isSingleSelection && selectedData.IsSelected) {
            foreach (GroupSelectionRowData rowData in rowDataList) {
                if (rowData != selectedData && rowData.IsSelected) {
                    rowData.IsSelected = false;
                }
            }
        }
    }

    public void OnSearchInput(string searchString) {
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        foreach (GroupSelectionRowData rowData in rowDataList) {
            // A null or whitespace-only search shows all rows. Otherwise, the trimmed text decides
            // the match.
            if (searchString == null || searchString.Trim().Length == 0 || rowData.HasSearchString(searchString.Trim())) {
                rowData.SetItemSize();
                dataList.Add(rowData);
            }
        }
        dynamicScrollView.DataList = dataList;
    }

    /// <summary>
    /// The whole rowDataList is read, so ticked rows hidden by the current search still count.
    /// </summary>
    private List<long> getSelectedPlayers() {
        List<long> selectedPlayers = new List<long>();
        foreach (GroupSelectionRowData rowData in rowDataList) {
            if (rowData.IsSelected) {
                selectedPlayers.Add(rowData.basePlayer.playerId);
            }
        }
        return selectedPlayers;
    }

    public void OnAddClick() {
        AudioObject.Instance.PlayButtonClick();
        List<long> selectedPlayers = getSelectedPlayers();
        // Group mode wins. With neither a group nor a callback, the selection is discarded and the
        // popup just closes.
        if (chatGroup != null) {
            foreach (long playerId in selectedPlayers) {
                AddUserToGroup request = new AddUserToGroup();
                request.groupId = chatGroup.groupId;
                request.userId = playerId;
                MessageHandler.Instance.SendMessage(request, true, 1f);
            }
        }
        else if (addCallback != null) {
            addCallback(selectedPlayers);
        }
        hidePopup();
    }
}
