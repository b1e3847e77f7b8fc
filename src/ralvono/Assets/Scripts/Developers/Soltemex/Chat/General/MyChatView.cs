/*
 * Chat bubble for the local player's messages. Both SetData overloads map a SingleChat or GameChat
 * into one setter. That setter fills the text and formatted time, names the sender when a label
 * exists, and grows the bubble to fit.
 */
using Mosframe;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Messages;
using CommonLib;


public class MyChatView : MonoBehaviour
{
    /// <summary>
    /// Serialized, so each prefab can set its own padding; 45 is only the default.
    /// </summary>
    [SerializeField] private int WINDOW_HEIGHT=45;
	[SerializeField] private Text sentTimeText;
    [SerializeField] private Text senderNameText;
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
        messageText.text = chatMessage;
        sentTimeText.text = Utilities.GetDateFormat(sentTime);
        // The sender label is optional, and the local player's own id shows "You".
        if (senderNameText != null)
        {
            senderNameText.text = (chatOwner.playerId == PlayerInfo.Instance.playerId ? "You" : chatOwner.name);
        }
        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);
    }
}
