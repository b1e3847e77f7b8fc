/*
 * Keeps the rows behind a dynamic scroll view that lists either the current institution's
 * multi-user chat groups or the coaching players. The full list lives in dynamicScrollViewList,
 * and only the rows matching the search text are pushed to the view. RefreshView and
 * RefreshCoachingPlayers rebuild the list, while HandleChatGroup and OnChatGroupIconChange change
 * single rows in place. RefreshView, RefreshCoachingPlayers and HandleChatGroup each finish in
 * OnSearchInput, which sizes the shown rows before handing them over. Selection lives on the row
 * objects, so the getters read it from the full list, including rows the search hides.
 */
using CommonLib;
using Messages;
using UnityEngine;

public class BatchesScrollList : MonoBehaviour {
    
    [SerializeField] Mosframe.DynamicScrollView dynamicScrolLView;
    [SerializeField] GameObject gamePrototype;
    /// <summary>
    /// These three settings are remembered from the last RefreshView, so HandleChatGroup can add
    /// new group rows with the same options.
    /// </summary>
    bool showCoachesInTheList;
    GroupSelectionRow.OnlineCheckboxDisplay rowSelectionType;
    CommonUtils.GenericCallbackWithData groupClickCallback;
    /// <summary>
    /// The unfiltered rows and the single source of selection state; the view only ever receives a
    /// filtered copy.
    /// </summary>
    System.Collections.Generic.List<GroupSelectionRowData> dynamicScrollViewList = new System.Collections.Generic.List<GroupSelectionRowData>();

    public void Initialize() {
        dynamicScrolLView.Initialize();
    }

    /// <summary>
    /// A group starts selected only if its groupId is in selectedGroupList; a null list leaves
    /// every group unselected. The list is cleared first, so rows from earlier calls, and their
    /// selection, are dropped.
    /// </summary>
    public void RefreshView(System.Collections.Generic.List<long> selectedGroupList, bool showCoachesInTheList, GroupSelectionRow.OnlineCheckboxDisplay rowSelectionType, string searchString, CommonUtils.GenericCallbackWithData groupClickCallback) {
        this.showCoachesInTheList = showCoachesInTheList;
        this.rowSelectionType = rowSelectionType;
        this.groupClickCallback = groupClickCallback;

        dynamicScrollViewList.Clear();
        foreach (ChatGroup chatGrp in SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, -1)) {
            GroupSelectionRowData data = new GroupSelectionRowData();
            data.chatGroup = chatGrp;
            data.selectionCallback = this.groupClickCallback;
            data.ShowCoachesInTheList = this.showCoachesInTheList;
            data.displayType = this.rowSelectionType;
            if (selectedGroupList != null && selectedGroupList.Contains(data.chatGroup.groupId)) {
                data.IsSelected = true;
            }
            dynamicScrollViewList.Add(data);
        }
        OnSearchInput(searchString);
    }

    /// <summary>
    /// Player rows always use checkbox display and all start selected. The stored group options are
    /// left as they were.
    /// </summary>
    public void RefreshCoachingPlayers(string searchString, CommonUtils.GenericCallbackWithData playerClickCallback) {
        dynamicScrollViewList.Clear();
        foreach (BasePlayer basePlayer in GameTableController.Instance.CoachingMembersList) {
            GroupSelectionRowData playerData = new GroupSelectionRowData();
            playerData.basePlayer = basePlayer;
            playerData.selectionCallback = playerClickCallback;
            playerData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX;
            dynamicScrollViewList.Add(playerData);
        }
        SelectPlayers(true);
        OnSearchInput(searchString);
    }

    public void SelectPlayers(bool selectAll) {
        foreach (GroupSelectionRowData playerData in dynamicScrollViewList) {
            playerData.IsSelected = selectAll;
        }
    }

    /// <summary>
    /// Walks the full list, so players hidden by the current search still count if they are
    /// selected.
    /// </summary>
    public System.Collections.Generic.List<long> GetSelectedPlayers {
        get {
            System.Collections.Generic.List<long> selectedPlayers = new System.Collections.Generic.List<long>();
            foreach (GroupSelectionRowData playerData in dynamicScrollViewList) {
                if (playerData.IsSelected) {
                    selectedPlayers.Add(playerData.basePlayer.playerId);
                }
            }
            return selectedPlayers;
        }
    }

    public System.Collections.Generic.List<GroupSelectionRowData> GetSelectedRowList {
        get {
            System.Collections.Generic.List<GroupSelectionRowData> selectedRows = new System.Collections.Generic.List<GroupSelectionRowData>();
            foreach (GroupSelectionRowData playerData in dynamicScrollViewList) {
                if (playerData.IsSelected) {
                    selectedRows.Add(playerData);
                }
            }
            return selectedRows;
        }
    }

    /// <summary>
    /// Returns a new list holding the same row objects, so callers can reorder it without affecting
    /// this view, but changes to a row are shared.
    /// </summary>
    public System.Collections.Generic.List<GroupSelectionRowData> GetAllRowsList {
        get {
            System.Collections.Generic.List<GroupSelectionRowData> allRows = new System.Collections.Generic.List<GroupSelectionRowData>();
            foreach (GroupSelectionRowData playerData in dynamicScrollViewList) {
                allRows.Add(playerData);
            }
            return allRows;
        }
    }

    public void OnSearchInput(string searchString) {
        System.Collections.Generic.List<GroupSelectionRowData> searchList = new System.Collections.Generic.List<GroupSelectionRowData>();
        // A null or whitespace-only search shows every row, so "  " lists everything.
        if (searchString == null || searchString.Trim().Length == 0) {
            foreach (GroupSelectionRowData data in dynamicScrollViewList) {
                searchList.Add(data);
            }
        } else {
            foreach (GroupSelectionRowData data in dynamicScrollViewList) {
                if (data.HasSearchString(searchString)) {
                    searchList.Add(data);
                }
            }
        }
        dynamicScrolLView.DataList = getDataList(searchList);
    }

    /// <summary>
    /// Flags only the first row with the matching id. No match leaves the list unchanged, and the
    /// view is not re-filtered here.
    /// </summary>
    public void OnChatGroupIconChange(long groupID) {
        foreach (GroupSelectionRowData data in dynamicScrollViewList) {
            if (data.chatGroup != null && data.chatGroup.groupId == groupID) {
                data.GroupIconChange = true;
                return;
            }
        }
    }

    /// <summary>
    /// An open BatchInfoPopup is refreshed first. A known group's row gets the new ChatGroup in
    /// place and keeps its selection. An unknown group is appended at the end, unselected, using
    /// the remembered options.
    /// </summary>
    public void HandleChatGroup(ChatGroup chatGroup, string searchString) {
        if (PrefabHandler.Instance.IsOpen<BatchInfoPopup>()) {
            PrefabHandler.Instance.getSingleTonPrefabs<BatchInfoPopup>().SetData(chatGroup);
        }
        bool groupPresent = false;
        foreach (GroupSelectionRowData data in dynamicScrollViewList) {
            if (data.chatGroup != null && data.chatGroup.groupId == chatGroup.groupId) {
                data.chatGroup = chatGroup;
                data.ChatGroupDataChanged = true;
                groupPresent = true;
                break;
            }
        }

        if (!groupPresent) {
            GroupSelectionRowData groupData = new GroupSelectionRowData();
            groupData.chatGroup = chatGroup;
            groupData.selectionCallback = groupClickCallback;
            groupData.ShowCoachesInTheList = showCoachesInTheList;
            groupData.displayType = rowSelectionType;
            dynamicScrollViewList.Add(groupData);
        }
        OnSearchInput(searchString);
    }
    
    /// <summary>
    /// The parameter hides the field of the same name and holds the filtered rows. SetItemSize runs
    /// on each row before it reaches the view.
    /// </summary>
    System.Collections.Generic.List<Mosframe.DynamicScrollViewData> getDataList(System.Collections.Generic.List<GroupSelectionRowData> dynamicScrollViewList) {
        System.Collections.Generic.List<Mosframe.DynamicScrollViewData> list = new System.Collections.Generic.List<Mosframe.DynamicScrollViewData>();
        foreach (GroupSelectionRowData data in dynamicScrollViewList) {
            data.SetItemSize();
            list.Add(data);
        }
        return list;
    }
}
