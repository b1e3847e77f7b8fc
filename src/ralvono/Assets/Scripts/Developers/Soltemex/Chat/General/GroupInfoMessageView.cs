/*
 * Shows a group info line in the chat. SetData stores the message, writes its text, and sets the
 * bubble height to the text's preferred height plus 30.
 */
using Mosframe;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GroupInfoMessageView : MonoBehaviour {
	[SerializeField] private Text messageText;
    [SerializeField] private Transform bubbleDimension;
    private const int WINDOW_HEIGHT = 30;

    private SingleChat chatData;

    public void SetData(SingleChat chat) {
        chatData = chat;
        messageText.text = chatData.message;
        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);
    }
}
