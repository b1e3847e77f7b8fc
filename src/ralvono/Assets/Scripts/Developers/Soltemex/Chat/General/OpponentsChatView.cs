/*
 * Chat bubble for other players' messages. SingleChat and GameChat overloads feed one setter,
 * which fills the sender name, message and time. It then sets the bubble height to the message's
 * preferred height plus a fixed 55.
 */
using Mosframe;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Messages;

public class OpponentsChatView : MonoBehaviour
{
    private const int WINDOW_HEIGHT = 55;
    [SerializeField] private Text senderNameText;
    [SerializeField] private Text sentTimeText;
    [SerializeField] private Text messageText;
    [SerializeField] private Transform bubbleDimension;

    public void SetData(SingleChat chat)
    {
        setData(chat.message, chat.sentTime, chat.chatOwner);
    }

    public void SetData(GameChat chat)
    {
        setData(chat.chatMessage, chat.sentTime, chat.chatOwner);
    }

    private void setData(string chatMessage, long sentTime, BasePlayer chatOwner)
    {
        senderNameText.text = chatOwner.name;
        messageText.text = chatMessage;
        sentTimeText.text = Utilities.GetDateFormat(sentTime);
        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);
    }
}
