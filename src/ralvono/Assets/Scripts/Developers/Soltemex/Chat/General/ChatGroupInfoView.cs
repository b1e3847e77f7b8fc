/*
 * Shows one chat group's details: name, participant count, icon and a member list. Awake prepares
 * the scroll view once. SetData fills everything and shows the edit buttons according to admin
 * rights, whether the group is the institution default, and whether it is single-user. A member
 * click opens a user menu, dissolving asks for confirmation before sending a request, and the
 * other buttons hand off to BaseController. The handlers read chatGroup, so SetData must run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mosframe;
using Messages;
using CommonLib;

public class ChatGroupInfoView : MonoBehaviour
{
    [SerializeField] private Image groupIcon;
    [SerializeField] private Text groupNameText;
    [SerializeField] private Text membersCountText;
    [SerializeField] private DynamicScrollView membersScrollView;
    [SerializeField] private GroupSelectionRow memberRowPrototype;
    [SerializeField] private GameObject addParticipantsButton;
    [SerializeField] private GameObject changeIconButton;
    [SerializeField] private GameObject dissolveGroupButton;
    [SerializeField] private GameObject exitGroupButton;

    private ChatGroup chatGroup;

    private void Awake()
    {
        // Initialization happens once here. SetData only replaces DataList.
        membersScrollView.Initialize((RectTransform)memberRowPrototype.transform);
    }

    public void SetData(ChatGroup chatGroup)
    {
        this.chatGroup = chatGroup;
        groupNameText.text = chatGroup.groupName;
        int memberCount = chatGroup.membersList != null ? chatGroup.membersList.Count : 0;
        // The singular is used only for exactly one, e.g. "1 Participant", "0 Participants", "3
        // Participants".
        membersCountText.text = memberCount + (memberCount == 1 ? " Participant" : " Participants");
        // The default group picture is set first, then the same Image is passed to
        // DownloadGroupPics.
        groupIcon.sprite = CommonSprites.Instance.GroupProfilePic;
        ImageHandler.Instance.DownloadGroupPics(chatGroup.groupId, groupIcon);

        // A null adminList means not admin.
        bool amIAdmin = chatGroup.adminList != null && chatGroup.adminList.Contains(PlayerInfo.Instance.playerId);
        bool isDefaultGroup = GlobalData.Instance.CurrentInstitution != null && GlobalData.Instance.CurrentInstitution.defaultGroupId == chatGroup.groupId;
        // Add, change-icon and dissolve show only for an admin of a multi-user group that is not
        // the default. Exit shows for anyone unless the group is the default or single-user.
        bool canEdit = amIAdmin && !isDefaultGroup && !chatGroup.isSingleUser;
        addParticipantsButton.SetActive(canEdit);
        changeIconButton.SetActive(canEdit);
        dissolveGroupButton.SetActive(canEdit);
        exitGroupButton.SetActive(!isDefaultGroup && !chatGroup.isSingleUser);

        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        for (int i = 0; i < memberCount; i++)
        {
            GroupSelectionRowData rowData = new GroupSelectionRowData();
            // Members are stored as basePlayer. onMemberClick casts them back to PlayerChat.
            rowData.basePlayer = chatGroup.membersList[i];
            rowData.displayType = GroupSelectionRow.OnlineCheckboxDisplay.NONE;
            rowData.selectionCallback = onMemberClick;
            rowData.SetItemSize();
            dataList.Add(rowData);
        }
        membersScrollView.DataList = dataList;
    }

    private void onMemberClick(object selectedRow)
    {
        GroupSelectionRowData rowData = (GroupSelectionRowData)selectedRow;
        // The tick is cleared at once, so member rows act as buttons rather than staying selected.
        rowData.IsSelected = false;
        PlayerChat player = (PlayerChat)rowData.basePlayer;
        bool isPlayerAdmin = chatGroup.adminList != null && chatGroup.adminList.Contains(player.playerId);
        // The menu is fetched from PrefabHandler onto PopupLayer's Layer2 and given the group and
        // the member's admin status.
        ChatUserMenuPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetSelectedPlayer(chatGroup, player, isPlayerAdmin);
        popup.showPopup();
    }

    public void OnAddParticipantsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnAddParticipantsToChat(chatGroup);
    }

    public void OnChangeIconClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Copying the id means the upload callback refreshes the group that was shown at click
        // time, even if SetData runs again.
        long groupId = chatGroup.groupId;
        // The uploaded image is not used. The icon is reset to the default and downloaded again.
        BaseController.Instance.OnChangeChatGroupIconClick(groupId, uploadedImage =>
        {
            groupIcon.sprite = CommonSprites.Instance.GroupProfilePic;
            ImageHandler.Instance.DownloadGroupPics(groupId, groupIcon);
        });
    }

    public void OnDissolveGroupClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The confirm callback uses this captured id, not the field.
        long groupId = chatGroup.groupId;
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        // "<0>" is replaced with the group name, so "Team" gives "Dissolve 'Team'?".
        confirmation.SetMessage("Confirm?", "Dissolve '<0>'?".Replace("<0>", chatGroup.groupName));
        confirmation.SetCallback(() =>
        {
            DissolveChatGroupReq request = new DissolveChatGroupReq();
            request.groupId = groupId;
            MessageHandler.Instance.SendMessage(request, true, 1f);
            confirmation.hidePopup();
        }, confirmation.hidePopup);
        confirmation.showPopup();
    }

    public void OnExitGroupClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnExitChatGroupSelect(chatGroup);
    }
}
