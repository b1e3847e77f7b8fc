/*
 * Builds a pick list of chat groups and players and hands the chosen rows to a caller-supplied
 * callback. SetData loads the data, then refreshPlayers wraps each group and player in a row that
 * reports clicks to onRowSelection, which keeps a running selection. OnPostPuzzleClick passes that
 * selection to the stored callback and closes the popup. SetData must run first, since it supplies
 * both the callback and the scroll view's data.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using Mosframe;
using UnityEngine;

public class PuzzleParticipantsSelectionPopup : BasePopup
{
    [SerializeField] private Transform groupHolder = null;
    [SerializeField] private DynamicScrollView dynamicScrollView = null;
    [SerializeField] private GameObject itemPrototype = null;
    /// <summary>
    /// Row data shown in the scroll view, rebuilt in full on each refresh, with groups first and
    /// then players.
    /// </summary>
    public List<GroupSelectionRowData> dynmaicScrollViewList = new List<GroupSelectionRowData>();

    private List<GroupSelectionRow> groupsList = new List<GroupSelectionRow>();
    /// <summary>
    /// Rows the user has toggled on; this same list instance is what the callback receives.
    /// </summary>
    private List<GroupSelectionRowData> selectedGroupList = new List<GroupSelectionRowData>();
    private CommonUtils.GenericCallbackWithData selectionCallback;

    public void SetData(CommonUtils.GenericCallbackWithData selectionCallback)
    {
        this.selectionCallback = selectionCallback;

        // Groups are limited to non-single-user groups of the current institution.
        List<ChatGroup> groupDataList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup,
            GlobalData.Instance.CurrentInstitutionID, -1, true);
        List<BasePlayer> playerDataList = new List<BasePlayer>();
        // With a positive institution ID, players come from the default chat group's members, each
        // cast to BasePlayer; otherwise they come from the user profile list.
        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            ChatGroup chatGroup = SQLConnection.Instance.GetDefaultChatGroup();
            int playerCount = chatGroup.membersList.Count;
            for (int i = 0; i < playerCount; i++)
            {
                playerDataList.Add((BasePlayer)chatGroup.membersList[i]);
            }
        }
        else
        {
            playerDataList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true, false);
        }

        // The prototype must be set on the scroll view before refreshPlayers assigns its DataList.
        dynamicScrollView.Initialize((RectTransform)itemPrototype.transform);
        refreshPlayers(groupDataList, playerDataList);
    }

    private void refreshPlayers(List<ChatGroup> groupDataList, List<BasePlayer> playerDataList)
    {
        dynmaicScrollViewList.Clear();
        for (int i = 0; i < groupDataList.Count; i++)
        {
            GroupSelectionRowData rowdata = new GroupSelectionRowData();
            rowdata.chatGroup = groupDataList[i];
            // Every row shares onRowSelection, so any click ends up in one shared selection list.
            rowdata.selectionCallback = onRowSelection;
            dynmaicScrollViewList.Add(rowdata);
        }

        // Adding players in the group
        for (int i = 0; i < playerDataList.Count; i++)
        {
            GroupSelectionRowData rowdata = new GroupSelectionRowData();
            rowdata.basePlayer = playerDataList[i];
            rowdata.selectionCallback = onRowSelection;
            dynmaicScrollViewList.Add(rowdata);
        }

        // getDataList sets each row's size before the view receives the data.
        dynamicScrollView.DataList = getDataList(dynmaicScrollViewList);
    }

    /// <summary>
    /// this method will be invoke when user select any group or player from the scroll list
    /// </summary>
    /// <param name="selectedPlayer"></param>
    private void onRowSelection(object selectedPlayer)
    {
        // Players and groups are handled the same way: a row already in the selection is removed,
        // otherwise it is added, so a second click undoes the first.
        GroupSelectionRowData groupData = (GroupSelectionRowData)selectedPlayer;
        if (groupData.basePlayer != null)
        {
            if (selectedGroupList.Contains(groupData))
            {
                selectedGroupList.Remove(groupData);
            }
            else
            {
                selectedGroupList.Add(groupData);
            }
        }
        else
        {
            //grp selected
            if (selectedGroupList.Contains(groupData))
            {
                selectedGroupList.Remove(groupData);
            }
            else
            {
                selectedGroupList.Add(groupData);
            }
        }
    }

    public void OnPostPuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // With nothing selected, an error popup is shown and this popup stays open.
        if (selectedGroupList.Count == 0)
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.SetMessage("Error", "Please select at least one group.", "Okay");
            infoPopup.showPopup(0f);
            return;
        }

        if (selectionCallback != null)
        {
            // The live selection list is passed, not a copy.
            selectionCallback(selectedGroupList);
        }
        hidePopup();
    }

    private List<DynamicScrollViewData> getDataList(List<GroupSelectionRowData> dynmaicScrollViewList)
    {
        List<DynamicScrollViewData> result = new List<DynamicScrollViewData>();
        foreach (GroupSelectionRowData item in dynmaicScrollViewList)
        {
            // The size is computed before the row is handed to the scroll view.
            item.SetItemSize();
            result.Add(item);
        }

        return result;
    }
}
