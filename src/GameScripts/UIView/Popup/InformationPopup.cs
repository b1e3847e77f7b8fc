/*
 * Shows a one-button message popup with optional callbacks for the button click and for removal.
 * SetMessage resets the popup before filling it, so SetCallback and SetPopupHeight must come after
 * SetMessage or their effect is lost. Removal runs the close callback and resets again, leaving
 * the instance ready for reuse.
 */
using Messages;
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CommonLib.Async.AsyncOperations;
using DG.Tweening;
using Mosframe;

public class InformationPopup : BasePopup
{
    [SerializeField] protected Text messageText;
    [SerializeField] private Text buttonText;
    [SerializeField] private Transform buttonSize;

    private const int MIN_TEXT_WIDTH = 140;
    private const int TEXT_GAP = 60;

    private CommonUtils.GenericCallback buttonClickCallback;
    private CommonUtils.GenericCallback closeCallback;

    public void SetPopupHeight(float height)
    {
        popupSize.y = height;
        updateView();
    }

    public void SetCallback(CommonUtils.GenericCallback buttonClickCallback, CommonUtils.GenericCallback closeCallback = null)
    {
        this.buttonClickCallback = buttonClickCallback;
        this.closeCallback = closeCallback;
    }

    public virtual void SetMessage(string header, string message, string buttonText = "Okay")
    {
        clearAll();

        HeaderText = header;
        messageText.text = message;
        this.buttonText.text = buttonText;

        // Button width is the larger of the label's preferred width and 140, plus 60. A label 90
        // wide gives 200; one 180 wide gives 240.
        float width = MIN_TEXT_WIDTH;
        if (this.buttonText.preferredWidth > MIN_TEXT_WIDTH)
        {
            width = this.buttonText.preferredWidth;
        }
        
        ViewUtils.SetWidth(buttonSize, width + TEXT_GAP);
    }

    public virtual void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A button callback replaces the default hide, so the callback must close the popup itself
        // if the popup should close.
        if (buttonClickCallback != null)
        {
            buttonClickCallback();
        }
        else
        {
            hidePopup();    
        }
    }

    protected override void removePopup()
    {
        base.removePopup();

        // Runs after the base removal and before clearAll. clearAll drops both callbacks, so each
        // callback fires for one showing only.
        if (closeCallback != null)
        {
            closeCallback();
        }
        
        clearAll();
    }
    
    private void clearAll()
    {
        closeCallback = null;
        buttonClickCallback = null;
        
        ShowCloseButton = true;
        CloseWithBackButton = true;
        CloseWithOutsideClick = true;
        
        popupSize.y = 400;
        updateView();
    }
}
