/*
 * A selectable time-slot cell. SetTimeSlot shows it, keeps its offset in minutes, prints that
 * offset as a clock time from the lobby start, and sets the selected and disabled markers. A click
 * goes to OnTimeSlotSelect, which warns if the cell is disabled or else hands the cell to its
 * callback. Select and Deselect leave a disabled cell's marker alone, and Clear hides the cell for
 * reuse.
 */
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSlotView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI timeSlotText = null;

    [SerializeField] private GameObject selected = null;

    [SerializeField] private GameObject disabled = null;

    private CommonUtils.GenericCallbackWithData selectCallback;
    private int timeSlotValue;

    public void SetTimeSlot(int timeSlotValue, bool canChoose, bool select = false, CommonUtils.GenericCallbackWithData selectCallback = null)
    {
        gameObject.SetActive(true);
        this.timeSlotValue = timeSlotValue;
        // The value is minutes after the tournament start, shown in 12-hour form, so 90 added to a
        // 09:00 start reads 10:30 followed by the culture's AM/PM designator.
        timeSlotText.text = TournamentLobbyController.Instance.StartTime.AddMinutes(this.timeSlotValue).ToString("hh:mmtt");
        this.selectCallback = selectCallback;
        selected.SetActive(select);
        disabled.SetActive(!canChoose);
    }

    public void OnTimeSlotSelect()
    {
        // A cell with no callback, such as one after Clear, ignores clicks.
        if (selectCallback != null)
        {
            if(disabled.activeSelf)
            {
                Toast.Instance.ShowToast(timeSlotText.text + " overlaps with your other category game.", 4, Toast.DisplayPosition.Middle);
            }
            else
            {
                AudioObject.Instance.PlayButtonClick();
                selectCallback(this);
            }
        }
    }

    public bool Selection
    {
        set
        {
            if (value)
                Select();
            else
                Deselect();
        }
    }

    public void Select()
    {
        if (!disabled.activeSelf)
        {
            selected.SetActive(true);
        }
    }

    public void Deselect()
    {
        if (!disabled.activeSelf)
            selected.SetActive(false);
    }

    public int TimeSlotValue
    {
        get => timeSlotValue;
    }

    public string TimeSlotText
    {
        get => timeSlotText.text;
    }

    public void Clear()
    {
        timeSlotText.text = "";
        selectCallback = null;
        disabled.SetActive(false);
        selected.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
