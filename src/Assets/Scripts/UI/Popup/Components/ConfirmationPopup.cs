/*
 * A yes/no confirmation popup built on BasePopup. Callers set the header and message, optional
 * callbacks and optional custom button labels, and all of these return to their defaults once the
 * popup finishes closing. A click with no matching callback just hides the popup, so an
 * informational dialog needs no callbacks.
 */
using UnityEngine;

public class ConfirmationPopup : BasePopup {

    public delegate void YesCallback();
    public delegate void NoCallback();

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text messageText = null;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text yesButtonText = null;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text noButtonText = null;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image yesButtonImage = null;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image noButtonImage = null;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text customYesText = null;
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text customNoText = null;

    private YesCallback yesCallback = null;
    private NoCallback noCallback = null;

    /// <summary>
    /// Changes only the height, then calls updateView, the same step ClearAll takes after restoring
    /// the height to 400.
    /// </summary>
    public void SetPopupHeight(float height) {
        popupSize.y = height;
        updateView();
    }

    //only hace sense when buttons are active
    public void SetCallback(YesCallback yesCallback, NoCallback noCallback = null) {
        this.yesCallback = yesCallback;
        this.noCallback = noCallback;
    }

    public void SetMessage(string header, string message) {
        HeaderText = header;
        messageText.text = message;
    }

    /// <summary>
    /// Switches both buttons to custom labels: the default texts and images are hidden, and the
    /// custom texts get the given strings and font size (default 40). Only ClearAll brings the
    /// defaults back.
    /// </summary>
    public void SetYesNoButtonText(string yesButtonText, string noButtonText, int fontSize=40) {
        this.yesButtonText.gameObject.SetActive(false);
        this.noButtonText.gameObject.SetActive(false);
        yesButtonImage.gameObject.SetActive(false);
        noButtonImage.gameObject.SetActive(false);
        customYesText.text = yesButtonText;
        customNoText.text = noButtonText;
        customYesText.fontSize = fontSize;
        customNoText.fontSize = fontSize;
    }

    public void OnYesClick() {
        AudioObject.Instance.PlayButtonClick();
        // When a callback is set, this method does not hide the popup itself.
        if (yesCallback == null) {
            hidePopup();
        } else {
            yesCallback();
        }
    }

    public void OnNoClick() {
        AudioObject.Instance.PlayButtonClick();
        if (noCallback == null) {
            hidePopup();
        } else {
            noCallback();
        }
    }

    /// <summary>
    /// The reset runs after the base close handling, so the next use starts from defaults: no
    /// callbacks, default buttons, close button shown, back-button and outside-click closing on,
    /// and height 400.
    /// </summary>
    protected override void onCloseComplete() {
        base.onCloseComplete();
        ClearAll();
    }

    public void ClearAll() {
        yesCallback = null;
        noCallback = null;
        yesButtonText.gameObject.SetActive(true);
        noButtonText.gameObject.SetActive(true);
        yesButtonImage.gameObject.SetActive(true);
        noButtonImage.gameObject.SetActive(true);
        customYesText.text = "";
        customNoText.text = "";
        ShowCloseButton = true;
        CloseWithBackButton = true;
        CloseWithOutsideClick = true;
        popupSize.y = 400;
        updateView();
    }
}
