/*
 * Header of a chat's group-info view. It shows the group name. On Back, it plays the click sound,
 * then closes the group-info panel in landscape or goes back through the controller in portrait.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class ChatHeaderGroupInfo : MonoBehaviour
{
    [SerializeField] private Text groupNameText;

    public void LoadingChatGroupInfoView(ChatGroup chatGroup)
    {
        groupNameText.text = chatGroup.groupName;
    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        if (GlobalData.Instance.IsLandscape)
        {
            ChatController.Instance.CloseGroupInfoPanel();
        }
        else
        {
            ChatController.Instance.OnBackButtonClicked();
        }
    }
}
