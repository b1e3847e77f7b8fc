/*
 * A popup for choosing dates and times through typed day, month, year, hour and minute fields. The
 * caller first calls SetSelectionType, which resets the layout and fills everything with the
 * current time. It can then narrow the layout with Set24HourFormat, SetMonthYearFormat and
 * SetYearRange, and wire the buttons with SetMiscellaneousData. Results are parsed from the fields
 * on every read and clamped into a valid DateTime, so no typed text can make a read throw.
 */
using System;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class DateSelectionPanel : BasePopup
{
    /// <summary>
    /// OnlyDate shows date 1; OnlyTime shows the time alone; DateAndTime shows date 1 and the time;
    /// TwoDates shows date 1 and date 2 and no time.
    /// </summary>
    public enum SelectionType
    {
        OnlyDate,
        OnlyTime,
        DateAndTime,
        TwoDates
    }

    [SerializeField] private GameObject date1Holder, date2Holder, timeHolder;
    [SerializeField] private InputField day1Input, month1Input, year1Input;
    [SerializeField] private InputField day2Input, month2Input, year2Input;
    [SerializeField] private InputField hourInput, minuteInput;
    [SerializeField] private Toggle pmToggle;
    [SerializeField] private Text selectButtonText, secondButtonText;
    [SerializeField] private GameObject secondButton;

    private SelectionType selectionType = SelectionType.OnlyDate;
    private bool is24HourFormat;
    /// <summary>
    /// A minYear of 0 means no year range is applied; see getDate.
    /// </summary>
    private int minYear, maxYear;
    /// <summary>
    /// The date that OnlyTime results are added onto.
    /// </summary>
    private DateTime timeDate = DateTime.Today;
    private CommonUtils.GenericCallback selectCallback, secondCallback;

    /// <summary>
    /// This resets the 12-hour format, the day inputs and the PM toggle, so call it before
    /// Set24HourFormat or SetMonthYearFormat, which it would otherwise undo.
    /// </summary>
    public void SetSelectionType(SelectionType selectionType)
    {
        this.selectionType = selectionType;
        is24HourFormat = false;
        date1Holder.SetActive(selectionType != SelectionType.OnlyTime);
        date2Holder.SetActive(selectionType == SelectionType.TwoDates);
        timeHolder.SetActive(selectionType == SelectionType.OnlyTime || selectionType == SelectionType.DateAndTime);
        day1Input.gameObject.SetActive(true);
        day2Input.gameObject.SetActive(true);
        pmToggle.gameObject.SetActive(true);
        DateTime now = DateTime.Now;
        // Seconds are dropped, so the fields and results hold whole minutes.
        SelectDateTime(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0));
        setDateInputs(now, day2Input, month2Input, year2Input);
    }

    public void SetYearRange(int fromYear, int toYear)
    {
        // Swapped arguments are accepted: SetYearRange(2030, 2000) gives 2000 to 2030.
        minYear = Math.Min(fromYear, toYear);
        maxYear = Math.Max(fromYear, toYear);
    }

    public void Set24HourFormat()
    {
        // The time is read before the flag flips, so it is parsed under the 12-hour rule and
        // rewritten in 24-hour form: "03" with PM on becomes "15".
        DateTime selected = GetSelectedInDateTime;
        is24HourFormat = true;
        pmToggle.gameObject.SetActive(false);
        setTimeInputs(selected);
    }

    public void SetMonthYearFormat()
    {
        // The day fields are only hidden; getDate still reads whatever text they hold.
        day1Input.gameObject.SetActive(false);
        day2Input.gameObject.SetActive(false);
    }

    public void SetMiscellaneousData(string header, string buttonText, CommonUtils.GenericCallback selectCallback, string secondButtonText = "", CommonUtils.GenericCallback secondCallback = null)
    {
        HeaderText = header;
        selectButtonText.text = buttonText;
        this.selectCallback = selectCallback;
        this.secondButtonText.text = secondButtonText;
        this.secondCallback = secondCallback;
        // The second button appears only when its text is non-empty.
        secondButton.SetActive(secondButtonText != null && secondButtonText.Length > 0);
    }

    public void SelectDateTime(DateTime dateTime)
    {
        // Only the date part is kept as the base for OnlyTime, while the time goes into the hour
        // and minute fields.
        timeDate = dateTime.Date;
        setDateInputs(dateTime, day1Input, month1Input, year1Input);
        setTimeInputs(dateTime);
    }

    public void SelectDateTime(string javaDate)
    {
        // Null or empty input falls back to the current time, with seconds dropped.
        if (javaDate == null || javaDate.Length == 0)
        {
            DateTime now = DateTime.Now;
            SelectDateTime(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0));
        }
        else
        {
            SelectDateTime(Utilities.ConvertJavaDateToDateTime(javaDate));
        }
    }

    public void SetDateData1(string day, string month, string year)
    {
        day1Input.text = day;
        month1Input.text = month;
        year1Input.text = year;
    }

    public void SetDateData2(string day, string month, string year)
    {
        day2Input.text = day;
        month2Input.text = month;
        year2Input.text = year;
    }

    /// <summary>
    /// GetDay1, GetMonth1 and GetYear1 come from the clamped selection, not the raw text: a typed
    /// "31" in February yields "28" or "29".
    /// </summary>
    public string GetDay1
    {
        get { return GetSelectedInDateTime.Day.ToString("00"); }
    }

    public string GetMonth1
    {
        // MONTH_LIST is indexed from 0, so January is entry 0.
        get { return ValueConstants.MONTH_LIST[GetSelectedInDateTime.Month - 1]; }
    }

    public string GetYear1
    {
        get { return GetSelectedInDateTime.Year.ToString(); }
    }

    public DateTime GetSelectedInDateTime
    {
        get
        {
            int hour = 0, minute = 0;
            if (selectionType == SelectionType.OnlyTime || selectionType == SelectionType.DateAndTime)
            {
                // Unparsable text counts as 0, and the value is clamped to 0 to 23 or to 0 to 12.
                hour = Mathf.Clamp(parseNumber(hourInput.text, 0), 0, is24HourFormat ? 23 : 12);
                if (!is24HourFormat)
                {
                    // In 12-hour form, 12 AM gives 0, 12 PM gives 12 and 7 PM gives 19.
                    hour = hour % 12 + (pmToggle.isOn ? 12 : 0);
                }
                minute = Mathf.Clamp(parseNumber(minuteInput.text, 0), 0, 59);
            }
            // OnlyTime adds the time to timeDate; every other type uses date 1, and OnlyDate and
            // TwoDates add 0 hours and 0 minutes.
            if (selectionType == SelectionType.OnlyTime)
            {
                return timeDate.AddHours(hour).AddMinutes(minute);
            }
            return getDate(day1Input, month1Input, year1Input).AddHours(hour).AddMinutes(minute);
        }
    }

    public DateTime GetSelected2InDateTime
    {
        // The second date never has a time part.
        get { return getDate(day2Input, month2Input, year2Input); }
    }

    public string GetSelectedInString
    {
        get { return Utilities.ConvertDateToJavaDate(GetSelectedInDateTime); }
    }

    public void OnSelectClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectCallback?.Invoke();
    }

    public void OnSecondButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        secondCallback?.Invoke();
    }

    private DateTime getDate(InputField dayInput, InputField monthInput, InputField yearInput)
    {
        DateTime now = DateTime.Now;
        // Unparsable text gives the current year. The year is clamped to the configured range when
        // one is set, and then to 1 to 9999 so that DateTime accepts it.
        int year = parseNumber(yearInput.text, now.Year);
        if (minYear > 0)
        {
            year = Mathf.Clamp(year, minYear, maxYear);
        }
        year = Mathf.Clamp(year, 1, 9999);
        // The month is the first MONTH_LIST entry that the trimmed text starts with, ignoring
        // case. FindIndex's -1 becomes 0, which falls through to numeric parsing, where "3" gives
        // 3, values outside 1 to 12 are clamped, and unparsable text gives the current month.
        int month = ValueConstants.MONTH_LIST.FindIndex(name => monthInput.text.Trim().StartsWith(name, StringComparison.OrdinalIgnoreCase)) + 1;
        if (month <= 0)
        {
            month = Mathf.Clamp(parseNumber(monthInput.text, now.Month), 1, 12);
        }
        // Unparsable text gives day 1, and the day is clamped to the month's length: "31" in a
        // 30-day month gives 30.
        int day = Mathf.Clamp(parseNumber(dayInput.text, 1), 1, DateTime.DaysInMonth(year, month));
        return new DateTime(year, month, day);
    }

    private int parseNumber(string text, int defaultValue)
    {
        int value;
        // Surrounding spaces are trimmed before parsing; anything TryParse rejects yields the
        // default.
        return int.TryParse(text.Trim(), out value) ? value : defaultValue;
    }

    private void setDateInputs(DateTime dateTime, InputField dayInput, InputField monthInput, InputField yearInput)
    {
        dayInput.text = dateTime.Day.ToString("00");
        // The month is written as a MONTH_LIST name, which getDate's name match reads back.
        monthInput.text = ValueConstants.MONTH_LIST[dateTime.Month - 1];
        yearInput.text = dateTime.Year.ToString();
    }

    private void setTimeInputs(DateTime dateTime)
    {
        if (is24HourFormat)
        {
            hourInput.text = dateTime.Hour.ToString("00");
        }
        else
        {
            // The 12-hour display shows hour 0 as "12" with PM off, and hour 13 as "01" with PM
            // on.
            int hour = dateTime.Hour % 12;
            hourInput.text = (hour == 0 ? 12 : hour).ToString("00");
            pmToggle.isOn = dateTime.Hour >= 12;
        }
        minuteInput.text = dateTime.Minute.ToString("00");
    }
}
