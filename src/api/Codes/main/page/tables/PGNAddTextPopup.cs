/*
 * Edits text placed before or after a move. SetData picks the header, shows the move and preloads
 * the text. EnteredText returns the input trimmed. Done only closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PGNAddTextPopup : BasePopup
{
    [SerializeField] private Text moveText;
    [SerializeField] private InputField textInput;

    public void SetData(string text, bool isLeftText, string moveNotation)
    {
        HeaderText = isLeftText ? "Text Before the Move" : "Text After the Move";
        moveText.text = moveNotation;
        textInput.text = text;
    }

    public string EnteredText
    {
        get { return textInput.text.Trim(); }
    }

    public void OnDoneClick()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
    }
}
