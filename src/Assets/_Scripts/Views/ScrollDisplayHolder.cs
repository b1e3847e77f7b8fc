/*
 * Shows one text entry in a scrolling list and reports when it is selected. SetDisplayText stores
 * the text and callback. OnItemSelect plays a click sound and passes the displayed text to that
 * callback, doing nothing if the callback is null. The other members expose the text and its width
 * and fade it.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

/// <summary>
/// This is the prefab used to render Scroll view items in scroll animation. 
/// </summary>

public class ScrollDisplayHolder : MonoBehaviour
{
    [SerializeField]
    private Text displayText;

    CommonUtils.GenericCallbackWithData callbackWithData;

    public void SetDisplayText(string text, CommonUtils.GenericCallbackWithData callbackWithData)
    {
        this.displayText.text = text;
        this.callbackWithData = callbackWithData;
    }

    public void OnItemSelect()
    {
        if (callbackWithData != null)
        {
            AudioObject.Instance.PlayButtonClick();
            callbackWithData(this.displayText.text);
        }
    }

    public void SetAlpha(float alpha)
    {
        ViewUtils.SetAlpha(this.displayText, alpha);
    }

    public string Text { get { return displayText.text; } }

    public float PreferredWidth { get { return displayText.preferredWidth; } }
}
