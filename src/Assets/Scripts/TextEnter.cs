/*
 * The chat input bar of the game table. It sends the trimmed text through GameTableController,
 * either to the player's team or, in opponents' mode, with team 0. It also shows the
 * unread-message badge and offers setup calls that change the placeholder, width, arrow and send
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextEnter : MonoBehaviour
{
    [SerializeField] private InputField chatInput;
    [SerializeField] private GameObject sendButton;
    [SerializeField] private GameObject arrowButton;
    [SerializeField] private GameObject chatNotifIcon;
    [SerializeField] private Text chatNotifText;

    /// <summary>
    /// When true, messages go out with team id 0; otherwise they go out with the player's MyTeamID.
    /// </summary>
    public bool IsOpponentsChat { get; set; }

    public void SetPlaceHolder(string placeHolder)
    {
        // The input's placeholder must carry a Text component, or GetComponent returns null here.
        chatInput.placeholder.GetComponent<Text>().text = placeHolder;
    }

    public void SetRightEdgeValue(float rightEdge)
    {
        ViewUtils.SetWidth(chatInput.transform, rightEdge);
    }

    public void RemoveArrowButton()
    {
        arrowButton.SetActive(false);
    }

    public void DisableChat()
    {
        // Turning off interactable blocks typing, and hiding the send button removes the only send
        // path in this class.
        chatInput.interactable = false;
        sendButton.SetActive(false);
    }

    public void UpdateGameChatNotification()
    {
        int unreadMessages = GameTableController.Instance.TotalUnreadMessages;
        // The icon is hidden at zero, while the text is always updated.
        chatNotifIcon.SetActive(unreadMessages > 0);
        chatNotifText.text = unreadMessages.ToString();
    }

    public void OnSendClick()
    {
        string message = chatInput.text.Trim();
        // Input that is empty or only whitespace sends nothing, plays no sound, and is left in the
        // field.
        if (message.Length > 0)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.OnSendGameChat(message, IsOpponentsChat ? 0 : GameTableController.Instance.MyTeamID);
            // The field is cleared only after a send, so a rejected blank entry keeps its spaces.
            chatInput.text = "";
        }
    }

    public void OnOpponentsChatClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowOpponentsChatWindow();
    }
}
