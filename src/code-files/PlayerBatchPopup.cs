/*
 * Edits which batches, meaning non-single-user chat groups, one player belongs to. SetData
 * snapshots the player's current batch ids and lists every such group of the current institution
 * from SQLConnection. Rows for joined groups are pre-ticked. OnSaveClick compares the ticks with
 * the snapshot and sends one UpdateUserBatches request carrying only the differences. SetData must
 * run before OnSaveClick, because the save reads playerProfile and both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using Mosframe;

public class PlayerBatchPopup : BasePopup
{
    [SerializeField] private DynamicScrollView dynamicScrollView;
    [SerializeField] private GroupSelectionRow rowPrototype;
    [SerializeField] private Text playerNameText;

    private BasicPlayerProfile playerProfile;
    /// <summary>
    /// This is the membership at SetData time and is the baseline for the diff in OnSaveClick.
    /// </summary>
    private List<long> joinedBatchIds = new List<long>();
    private List<GroupSelectionRowData> rowDataList = new List<GroupSelectionRowData>();

    public void SetData(BasicPlayerProfile playerProfile, List<ChatGroup> joinedBatches)
    {
        this.playerProfile = playerProfile;
        playerNameText.text = playerProfile.name;
        joinedBatchIds.Clear();
        // A null list counts as no memberships, so every ticked row becomes an addition.
        if (joinedBatches != null)
        {
            foreach (ChatGroup batch in joinedBatches)
            {
                joinedBatchIds.Add(batch.groupId);
            }
        }

        rowDataList.Clear();
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        foreach (ChatGroup batch in SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, -1, false))
        {
            GroupSelectionRowData rowData = new GroupSelectionRowData();
            rowData.chatGroup = batch;
            rowData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX;
            rowData.IsSelected = joinedBatchIds.Contains(batch.groupId);
            rowData.SetItemSize();
            rowDataList.Add(rowData);
            dataList.Add(rowData);
        }
        // The scroll view is re-initialized on each SetData before its data is replaced.
        dynamicScrollView.Initialize((RectTransform)rowPrototype.transform);
        dynamicScrollView.DataList = dataList;
    }

    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        UpdateUserBatches request = new UpdateUserBatches();
        request.selectedPlayerId = playerProfile.playerId;
        request.addGroupsTo = new List<long>();
        request.removeGroupsFrom = new List<long>();
        foreach (GroupSelectionRowData rowData in rowDataList)
        {
            // Example: joined {1,2} and ticked {2,3} gives addGroupsTo [3] and removeGroupsFrom
            // [1]. Group 2 is unchanged and is not sent.
            bool isJoined = joinedBatchIds.Contains(rowData.chatGroup.groupId);
            if (rowData.IsSelected && !isJoined)
            {
                request.addGroupsTo.Add(rowData.chatGroup.groupId);
            }
            else if (!rowData.IsSelected && isJoined)
            {
                request.removeGroupsFrom.Add(rowData.chatGroup.groupId);
            }
        }
        // With no change, nothing is sent, but the popup still closes.
        if (request.addGroupsTo.Count > 0 || request.removeGroupsFrom.Count > 0)
        {
            MessageHandler.Instance.SendMessage(request, true);
        }
        hidePopup();
    }
}
