/*
 * Shows one row in an arbiter message list, filled either with a predefined question, whose tap
 * reports that question, or with plain text, whose tap reports the row itself. Each SetData
 * activates the row and clears the other mode's callback, so a tap invokes only the callback from
 * the latest SetData. Clear hides the row and its selection highlight.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArbiterPredefinedMessage : MonoBehaviour {
    #region Private Serialized Variables
    [SerializeField]
    private GameObject selectedBG;
    [SerializeField]
    private TextMeshProUGUI predefinedMessageText;
    [SerializeField]
    private TextMeshProUGUI shadowText;
    #endregion

    #region Private Variables
    private Messages.PredefinedArbiterQuestion predefinedData = null;
    private OnPredefinedHelpClick onHelpClickCallback = null;
    private OnPredefinedMessageClick onMessageClickCallback = null;
    #endregion

    #region Public Delegates
    public delegate void OnPredefinedHelpClick (Messages.PredefinedArbiterQuestion arbiterQuestion);
    public delegate void OnPredefinedMessageClick (ArbiterPredefinedMessage predefinedMessage);
    #endregion

    #region Public Functions
    public void SetData(Messages.PredefinedArbiterQuestion predefinedData, OnPredefinedHelpClick onClickCallback) {
        gameObject.SetActive(true);
        onMessageClickCallback = null;
        this.predefinedData = predefinedData;
        onHelpClickCallback = onClickCallback;
        // Both labels get the same text, so the shadow matches the visible message.
        predefinedMessageText.text = shadowText.text = this.predefinedData.question;
    }

    public void SetData(string predefinedMessage, OnPredefinedMessageClick onClickCallback) {
        gameObject.SetActive(true);
        this.predefinedData = null;
        onHelpClickCallback = null;
        onMessageClickCallback = onClickCallback;
        predefinedMessageText.text = shadowText.text = predefinedMessage;
    }

    public void OnRowClick() {
        AudioObject.Instance.PlayButtonClick();
        // Only one of these two callbacks is non-null at a time, so one call fires.
        onHelpClickCallback?.Invoke(predefinedData);
        onMessageClickCallback?.Invoke(this);
    }

    #region Public Properties
    /// <summary>
    /// The selection state is the highlight object's active flag; with no highlight assigned, the
    /// row reports unselected and ignores setting.
    /// </summary>
    public bool IsSelected {
        get { return (selectedBG != null && selectedBG.activeSelf); }
        set { if (selectedBG != null) selectedBG.SetActive(value); }
    }

    public string MessageText {
        get { return predefinedMessageText.text; }
    }
    #endregion

    public void Clear() {
        if (selectedBG != null) {
            selectedBG.SetActive(false);
        }
        gameObject.SetActive(false);
    }
    #endregion
}
