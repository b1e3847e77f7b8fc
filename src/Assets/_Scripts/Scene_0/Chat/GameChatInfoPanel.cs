/*
 * Shows a vacation or "available again" notice with the sender, the message and the matching icon,
 * sized to fit the message.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class GameChatInfoPanel : MonoBehaviour {

    [SerializeField]
    private Text senderName, message;

    [SerializeField]
    private Image vacationIcon, iAmbackIcon;

    private GameChat infoChat;

    private const int BARE_PANEL_HEIGHT = 45;
    
    public void SetData(GameChat gameChat) {
        infoChat = gameChat;
        senderName.text = infoChat.chatOwner.name;
        message.text = infoChat.chatMessage;
        vacationIcon.enabled = infoChat.chatType == (int)MessageDataConstants.GameChatType.OnVacation;
        iAmbackIcon.enabled = infoChat.chatType == (int)MessageDataConstants.GameChatType.Available;

        RectTransform rt = (RectTransform)transform;
        Vector2 size = rt.sizeDelta;
        // Height is the message text height plus 45 units for the name and icon area. For example,
        // text 20 high gives a panel 65 high.
        size.y = message.preferredHeight + BARE_PANEL_HEIGHT;
        rt.sizeDelta = size;
    }
}
