/*
 * Shows one chat row with the sender's name and message, growing its height to fit the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class ChatText : MonoBehaviour {

    [SerializeField]
    private Text senderName, message;

    public void SetChat(BasePlayer chatOwner, string chatMessage) {
        gameObject.SetActive(true);
        senderName.text = chatOwner.name;
        message.text = chatMessage;
        message.rectTransform.sizeDelta = new Vector2(message.rectTransform.sizeDelta.x, message.preferredHeight);
        // Row height is the message's depth from the top plus its text height plus 10. For
        // example, y -30 and text height 40 give 80.
        ViewUtils.SetHeight(transform, -message.transform.localPosition.y + message.preferredHeight + 10f);
    }
}
