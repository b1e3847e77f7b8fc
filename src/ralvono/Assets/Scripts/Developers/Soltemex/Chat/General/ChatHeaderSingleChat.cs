/*
 * Fills the header of an open chat from a ChatGroup. For a group it shows the name, a short
 * comma-separated member list and the group icon. For a one-to-one chat it hides the member line
 * and loads the other player's profile picture. LoadingChatWindow must run before
 * UpdateNewChatGroupIcon, which reads the stored group, while the click handlers use
 * ChatController's current group instead.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ChatHeaderSingleChat : MonoBehaviour
{
    [SerializeField] private GameObject backButton;
    [SerializeField] private GameObject infoPanel;
    [SerializeField] private Text groupNameText;
    [SerializeField] private Text groupMembersText;
    [SerializeField] private Image groupImage;

    private ChatGroup chatGroup;

    private void Awake()
    {
        // In landscape the back button is hidden and the info panel's left offset is set to 20.
        if (GlobalData.Instance.IsLandscape)
        {
            backButton.SetActive(false);
            ((RectTransform)infoPanel.transform).offsetMin = new Vector2(20, 0);
        }
    }

    public void LoadingChatWindow(ChatGroup chatGroup)
    {
        this.chatGroup = chatGroup;
        groupNameText.text = chatGroup.groupName;
        int memberCount = chatGroup.membersList.Count;
        if (!chatGroup.isSingleUser)
        {
            // The group name is raised to 15 to make room for the member line under it.
            ViewUtils.SetYPos(groupNameText.transform, 15);
            groupMembersText.gameObject.SetActive(true);

            // adding members
            int membersToDisplay = GlobalData.Instance.IsLandscape ? 10 : 4;
            membersToDisplay = memberCount > membersToDisplay ? membersToDisplay : memberCount;

            bool isMyIdAvailable = false;
            string membersString = "";
            // The local player is skipped. If more members remain beyond the cap, the cap grows by
            // one so another name fills the slot; otherwise "You" is added at the end. Example,
            // portrait with 6 members and me at index 1: the cap of 4 becomes 5, giving four other
            // names. With 3 members including me, the cap stays 3 and the text reads "A, B, You".
            for (int i = 0; i < membersToDisplay; i++)
            {
                if (chatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    membersString += chatGroup.membersList[i].name + ", ";
                }
                else if (membersToDisplay < memberCount)
                {
                    membersToDisplay++;
                }
                else
                {
                    isMyIdAvailable = true;
                }
            }
            if (isMyIdAvailable)
            {
                membersString += "You";
            }
            else
            {
                // Without "You", the trailing ", " left after the last name is trimmed.
                membersString = membersString.Substring(0, membersString.Length - 2);
            }
            groupMembersText.text = membersString;

            UpdateNewChatGroupIcon(this.chatGroup.groupId);
        }
        else
        {
            ViewUtils.SetYPos(groupNameText.transform, 0);
            groupMembersText.gameObject.SetActive(false);
            // A one-to-one chat shows the first member who isn't the local player.
            for (int i = 0; i < memberCount; i++)
            {
                PlayerChat player = chatGroup.membersList[i];
                if (player.playerId != PlayerInfo.Instance.playerId)
                {
                    ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, groupImage, false, true);
                    break;
                }
            }
        }
    }

    public void UpdateNewChatGroupIcon(long groupId)
    {
        // Ids of other groups are ignored, so any updated group id can be passed. The default
        // group sprite is set first, and DownloadGroupPics is then given the same image.
        if (chatGroup.groupId == groupId)
        {
            groupImage.sprite = CommonSprites.Instance.GroupProfilePic;
            ImageHandler.Instance.DownloadGroupPics(chatGroup.groupId, groupImage, null);
        }
    }

    public void OnGroupInfoClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        if (!ChatController.Instance.CurrentChatGroup.isSingleUser)
        {
            ChatController.Instance.ChangeScreenToGroupInfo(true);
        }
        else
        {
            // id stays 0 when no other member is found, and in that case the profile request is
            // skipped.
            long id = 0;
            int count = ChatController.Instance.CurrentChatGroup.membersList.Count;
            for (int i = 0; i < count; i++)
            {
                if (ChatController.Instance.CurrentChatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    id = ChatController.Instance.CurrentChatGroup.membersList[i].playerId;
                    break;
                }
            }
            if (id > 0)
            {
                BaseController.Instance.SendViewProfileRequest(id, false);
            }
        }
    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        ChatController.Instance.OnBackButtonClicked();
    }
}
