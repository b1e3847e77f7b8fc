/*
 * Shows one round's time, or a result time, and lets the user change it through the shared date
 * picker. A change is reported by passing this holder to a callback, which can then read RoundNo,
 * RoundTime or JavaRoundTime. Loading a value through SetData, UpdateRoundTime or SetResultData
 * never fires the callback; only a selection in the picker does.
 */
using UnityEngine;
using System;
using TMPro;
using CommonLib;

public class RoundTimingHolder : MonoBehaviour {

    [SerializeField]
    private TMP_Text roundNoText;
    [SerializeField]
    private TMP_Text roundDateValue;
    [SerializeField]
    private GameObject blocker;

    private DateTime roundDateTime;
    private CommonUtils.GenericCallbackWithData changeCallback;

    public void SetData(int roundNo, long roundTime, CommonUtils.GenericCallbackWithData dateTimeChangeCallback) {
        this.changeCallback = dateTimeChangeCallback;
        roundNoText.text = roundNo + "";
        setRoundTime(Utilities.GetDateTime(roundTime), false);
    }

    public void UpdateRoundTime(long roundTime) {
        setRoundTime(Utilities.GetDateTime(roundTime), false);
    }

    /// <summary>
    /// The result overloads replace the callback but leave the label unchanged.
    /// </summary>
    public void SetResultData(string javaResultDate, CommonUtils.GenericCallbackWithData resultTimeChangeCallback) {
        this.changeCallback = resultTimeChangeCallback;
        setRoundTime(Utilities.ConvertJavaDateToDateTime(javaResultDate), false);
    }

    public void SetResultData(long resultTime, CommonUtils.GenericCallbackWithData resultTimeChangeCallback) {
        this.changeCallback = resultTimeChangeCallback;
        setRoundTime(Utilities.GetDateTime(resultTime), false);
    }

    /// <summary>
    /// The setter is write-only, and the blocker object is optional.
    /// </summary>
    public bool BlockRoundTimingChange {
        set {
            if (blocker != null) {
                blocker.SetActive(value);
            }
        }
    }

    public void OnBlockerClick() {
        Toast.Instance.ShowToast("Disable immediate round start to change the round timings.", 3.0f, Toast.DisplayPosition.Bottom);
    }

    public void OnRoundDateClick() {
        AudioObject.Instance.PlayButtonClick();
        // A label containing "Result" switches the title to the result wording.
        string title = roundNoText.text.Contains("Result") ? "Select the Result Time" : "Select Round " + roundNoText.text + " Time";
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        dateSelection.SetYearRange(DateTime.Now.Year, DateTime.Now.Year + 1);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        dateSelection.SetMiscellaneousData(title, "Select", () => {
            setRoundTime(dateSelection.GetSelectedInDateTime, true);
            dateSelection.hidePopup();
        }, "");
        dateSelection.SelectDateTime(roundDateTime);
        // The picker is anchored to the date text's object.
        dateSelection.OpenClosePoint = roundDateValue.gameObject;
        dateSelection.showPopup();
    }

    public int RoundNo {
        get {
            // Parses the label, so it only works when the label holds a plain number, as SetData
            // writes.
            return int.Parse(roundNoText.text);
        }
    }

    public long RoundTime {
        get {
            // DateTimeOffset treats a local or unspecified DateTime as local time when converting
            // to Unix milliseconds.
            return new DateTimeOffset(roundDateTime).ToUnixTimeMilliseconds();
        }
    }

    public string JavaRoundTime {
        get {
            return Utilities.ConvertDateToJavaDate(roundDateTime);
        }
    }

    private void setRoundTime(DateTime roundTime, bool sendCallback) {
        roundDateTime = roundTime;
        roundDateValue.text = roundDateTime.ToString("dd-MMM-yyyy hh:mm tt");
        // Only the picker path passes true, so loading a value stays silent.
        if (sendCallback && changeCallback != null) {
            changeCallback(this);
        }
    }
}
