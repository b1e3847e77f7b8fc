/*
 * Displays one row of a scrolling chat-group list, bound to a ChatGroupListWindowData object, and
 * opens that group's chat when the row is clicked. The scroll view binds the data through
 * onUpdateItem. After that, Update checks the data's dataChanged and groupIconChanged flags every
 * frame, clears them, and redraws either the whole row or only the icon. Other code can therefore
 * change the shared data and raise a flag instead of touching the row directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mosframe;
using Messages;
using CommonLib;

public class ChatGroupRow : UIBehaviour, IDynamicScrollViewItem {
    [SerializeField] private Image groupIcon;
    [SerializeField] private Text groupNameText;
    [SerializeField] private Text latestChatText;
    [SerializeField] private Text latestChatTimeText;
    [SerializeField] private GameObject unreadHolder;
    [SerializeField] private Text unreadCountText;
    [SerializeField] private GameObject selectedBG;

    /// <summary>
    /// This is the same object the list holds, not a copy, so flags cleared here are cleared for
    /// the list too. It is null until onUpdateItem first runs, which is why Update checks for null.
    /// </summary>
    private ChatGroupListWindowData rowData;

    public void onUpdateItem(int index, DynamicScrollViewData data) {
        // The cast throws if the scroll view passes any other DynamicScrollViewData type.
        rowData = (ChatGroupListWindowData)data;
        setData();
    }

    private void Update() {
        if (rowData != null && rowData.dataChanged) {
            rowData.dataChanged = false;
            setData();
        }
        if (rowData != null && rowData.groupIconChanged) {
            rowData.groupIconChanged = false;
            setGroupIcon();
        }
    }

    private void setData() {
        ChatGroup chatGroup = rowData.chatGroup;
        groupNameText.text = chatGroup.groupName;
        SingleChat latestChat = rowData.latestChat;
        if (latestChat == null) {
            latestChatText.text = "";
            latestChatTimeText.text = "";
        }
        else {
            string message = latestChat.message;
            if (latestChat.chatType == (int)MessageDataConstants.SingleChatType.GameLink || latestChat.chatType == (int)MessageDataConstants.SingleChatType.GameLinkStatusChange) {
                message = "Game Link";
            }
            // Game links are replaced first and get no sender prefix, because only SimpleChat is
            // prefixed. For example, your own "hi" shows as "You: hi", while another player's
            // shows as "Name: hi".
            if (latestChat.chatType == (int)MessageDataConstants.SingleChatType.SimpleChat && latestChat.chatOwner != null) {
                message = (latestChat.chatOwner.playerId == PlayerInfo.Instance.playerId ? "You" : latestChat.chatOwner.name) + ": " + message;
            }
            latestChatText.text = message;
            latestChatTimeText.text = Utilities.GetDateFormat(latestChat.sentTime);
        }
        unreadHolder.SetActive(rowData.unreadCount > 0);
        // The count is written even when it is zero, because the holder is hidden in that case.
        unreadCountText.text = rowData.unreadCount.ToString();
        selectedBG.SetActive(rowData.isSelected);
        setGroupIcon();
    }

    private void setGroupIcon() {
        ChatGroup chatGroup = rowData.chatGroup;
        // For a one-to-one group, the icon is the profile picture of the first member who is not
        // the local player.
        if (chatGroup.isSingleUser && chatGroup.membersList != null) {
            foreach (PlayerChat member in chatGroup.membersList) {
                if (member.playerId != PlayerInfo.Instance.playerId) {
                    ImageHandler.Instance.DownloadProfilePic(member.playerId, member.fbId, member.profilePicType, groupIcon, false, true);
                    break;
                }
            }
        }
        else {
            // The generic group picture is set before the download call, so it stays unless
            // DownloadGroupPics replaces it.
            groupIcon.sprite = CommonSprites.Instance.GroupProfilePic;
            ImageHandler.Instance.DownloadGroupPics(chatGroup.groupId, groupIcon);
        }
    }

    public void OnRowClick() {
        AudioObject.Instance.PlayButtonClick();
        PopupLayer.Instance.ShowBusyCursor();
        ChatController.Instance.ChangeScreenToChatPanel(rowData.chatGroup);
    }
}
