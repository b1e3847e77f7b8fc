/*
 * Two-choice popup that stores an opt-out callback and a suggest-resign callback and runs the
 * matching one after the click sound. Neither handler hides the popup, and when a callback is
 * unset the click only plays the sound.
 */
using CommonLib;
using UnityEngine;

public class ToLobbyConfirmationPopup: BasePopup
{
    private CommonUtils.GenericCallback optMeOutCallback;
    private CommonUtils.GenericCallback suggestResignCallback;

    public void SetCallback(CommonUtils.GenericCallback optMeOutCallback, CommonUtils.GenericCallback suggestResignCallback)
    {
        this.optMeOutCallback = optMeOutCallback;
        this.suggestResignCallback = suggestResignCallback;
    }    

    public void OnOptMeOutClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if(optMeOutCallback!=null)
        {
            optMeOutCallback();
        }
    }

    public void OnSuggestResignClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (suggestResignCallback!=null)
        {
            suggestResignCallback();
        }
    }
}
