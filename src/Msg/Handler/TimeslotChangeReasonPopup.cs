/*
 * Lets the user pick a reason for rescheduling one timeslot and passes the chosen text back
 * through a callback. SetData fills a reused pool of predefined-reason rows and sizes the popup.
 * The row click handler keeps a single selection and clears the typed text. OnSelectReasonClick
 * then resolves the reason and closes the popup.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeslotChangeReasonPopup : BasePopup
{
    [SerializeField] private List<ArbiterPredefinedMessage> predefinedMessageList;
    [SerializeField] private TMP_InputField customMessageInput = null;
    [SerializeField] private Text timeslotText;

    private CommonUtils.GenericCallbackWithData chooseCallback;

    private const int BASE_HEIGHT = 440;
    private const int ADDITIONAL_ROW_HEIGHT = 95;

    /// <summary>
    /// Existing rows are reused for the first reasons, row 0 is cloned for any extra reasons, and
    /// surplus rows are hidden. The list must therefore hold at least one row whenever more reasons
    /// arrive than rows exist. Clones copy row 0, which the first loop has already activated.
    /// </summary>
    public void SetData(TimeslotChangeRequestReasonList reasonList, string timeslotText, CommonUtils.GenericCallbackWithData chooseCallback)
    {
        this.timeslotText.text = timeslotText;
        this.chooseCallback = chooseCallback;

        int showCount = reasonList.reasonList.Count, existingCount = predefinedMessageList.Count;
        int maxCount = showCount < existingCount ? showCount : existingCount;

        for (int i = 0; i < maxCount; ++i)
        {
            predefinedMessageList[i].SetData(reasonList.reasonList[i], onPredefinedReasonClick);
            predefinedMessageList[i].IsSelected = false;
            predefinedMessageList[i].gameObject.SetActive(true);
        }

        for (int i = existingCount; i < showCount; ++i)
        {
            ArbiterPredefinedMessage predefinedReason = Instantiate(predefinedMessageList[0], predefinedMessageList[0].transform.parent, false);
            predefinedReason.SetData(reasonList.reasonList[i], onPredefinedReasonClick);
            predefinedReason.IsSelected = false;
            predefinedMessageList.Add(predefinedReason);
        }

        for (int i = showCount; i < existingCount; ++i)
        {
            // Surplus rows are deselected as well as hidden, so OnSelectReasonClick cannot pick up
            // a stale selection from an earlier call.
            predefinedMessageList[i].IsSelected = false;
            predefinedMessageList[i].gameObject.SetActive(false);
        }

        // Two reasons share a row, so each further pair adds one row: 5 reasons give 440 + (4 / 2)
        // * 95 = 630. Integer division gives 440 for both 0 and 1 reasons, and the cap applies
        // from 19 reasons on (440 + 9 * 95 = 1295).
        float popupHeight = BASE_HEIGHT + ((showCount - 1) / 2) * ADDITIONAL_ROW_HEIGHT;
        if (popupHeight > 1230)
        {
            popupHeight = 1230;
        }
        popupSize.y = popupHeight;
        updateView();
    }

    private void onPredefinedReasonClick(ArbiterPredefinedMessage selectedOption)
    {
        customMessageInput.text = "";
        foreach (ArbiterPredefinedMessage option in predefinedMessageList)
        {
            option.IsSelected = selectedOption.Equals(option);
        }
    }

    public void OnSelectReasonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string reasonMessage = "";
        foreach (ArbiterPredefinedMessage option in predefinedMessageList)
        {
            if(option.IsSelected)
            {
                reasonMessage = option.MessageText;
                break;
            }
        }

        // A selected predefined reason wins over typed text. Typed text is used, trimmed, only
        // when it has non-whitespace characters; otherwise a toast is shown and the popup stays
        // open.
        if (string.IsNullOrEmpty(reasonMessage))
        {
            if (string.IsNullOrWhiteSpace(customMessageInput.text))
            {
                Toast.Instance.ShowToast("Please select a reason for reschedule.", 3, Toast.DisplayPosition.Bottom);
                return;
            }
            reasonMessage = customMessageInput.text.Trim();
        }

        chooseCallback?.Invoke(reasonMessage);
        hidePopup();
    }
}
