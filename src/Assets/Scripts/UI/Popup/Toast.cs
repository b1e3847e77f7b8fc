/*
 * A single persistent toast label. ShowToast sets the text and vertical anchor, shows the label,
 * and schedules hideToast after the duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public enum DisplayPosition
    {
        Bottom,
        Middle
    }

    [SerializeField]
    private Text messageText;

    private static Toast instance;

    public static Toast Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The most recent Awake takes the instance, and OnDestroy clears it, so Instance is null
        // after destruction.
        instance = this;
        DontDestroyOnLoad(this);
        // The label starts hidden until the first ShowToast.
        messageText.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void ShowToast(string message, float duration = 2f, DisplayPosition position = DisplayPosition.Bottom)
    {
        messageText.text = message;
        // Middle anchors at half the parent's height and Bottom at 15 percent, while the x anchors
        // stay as they are.
        float anchorY = position == DisplayPosition.Middle ? 0.5f : 0.15f;
        messageText.rectTransform.anchorMin = new Vector2(messageText.rectTransform.anchorMin.x, anchorY);
        messageText.rectTransform.anchorMax = new Vector2(messageText.rectTransform.anchorMax.x, anchorY);
        messageText.gameObject.SetActive(true);

        // Cancelling the pending hide gives each new toast its full time: a 2 s toast at t=0
        // followed by another at t=1.5 hides at 3.5, not at 2.
        CancelInvoke("hideToast");
        Invoke("hideToast", duration);
    }

    private void hideToast()
    {
        messageText.gameObject.SetActive(false);
    }
}
