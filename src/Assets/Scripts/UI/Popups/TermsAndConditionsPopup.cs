/*
 * Terms and conditions prompt. SetData stores the accept and reject callbacks, fills the rich-text
 * message, shows the reject button and places the accept button at x = 95. Accepting sends an
 * AcceptedTermsAndConditions message before invoking its callback. Both buttons then close the
 * popup, and a null callback is skipped.
 */
using CommonLib;
using TMPro;
using UnityEngine;

public class TermsAndConditionsPopup : BasePopup
{
    [SerializeField]
    private TextMeshProUGUI messageText;
    [SerializeField]
    private RectTransform acceptButton;
    [SerializeField]
    private GameObject rejectButton;

    private CommonUtils.GenericCallback acceptClickCallback;
    private CommonUtils.GenericCallback rejectClickCallback;
    
    private const int ACCEPT_X_POS = 95;

    public void SetData(CommonUtils.GenericCallback acceptClickCallback, CommonUtils.GenericCallback rejectClickCallback)
    {
        this.acceptClickCallback = acceptClickCallback;
        this.rejectClickCallback = rejectClickCallback;
        // The rich-text tags make the "Terms & Conditions" words bold, larger and coloured;
        // OnTermsAndConditionsClick opens that page.
        messageText.text = "I have read and understood the\n<b><size=35><color=#9FD1E8>Terms & Conditions</color></size></b>";
        rejectButton.SetActive(true);
        ViewUtils.SetXPos(acceptButton, ACCEPT_X_POS);
    }
       

    public void OnTermsAndConditionsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Application.OpenURL("http://www.boardapp.example/privacypolicy.html");
    }

    public void OnAcceptClick()
    {
        AudioObject.Instance.PlayButtonClick();
        //Store the terms and conditions accepted
        Messages.AcceptedTermsAndConditions acceptedTNC = new Messages.AcceptedTermsAndConditions();
        Messages.MessageHandler.Instance.SendMessage(acceptedTNC);

        acceptClickCallback?.Invoke();
        hidePopup();
    }

    public void OnRejectClick()
    {
        AudioObject.Instance.PlayButtonClick();
        //If rejected then we have to close the game
        rejectClickCallback?.Invoke();
        hidePopup();
    }
}
