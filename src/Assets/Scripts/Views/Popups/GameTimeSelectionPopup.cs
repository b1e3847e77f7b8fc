/*
 * Lets the user pick a duration on three snap scrollers: hours 0–5, minutes 0–59 and seconds 0–59.
 * The duration is read and written in milliseconds. Awake fills the scrollers with number strings.
 * A caller sets the header text, writes SelectedTimeInMilli to preset the wheels and registers a
 * callback. It then reads SelectedTimeInMilli back inside that callback when the select button is
 * pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using static CommonLib.CommonUtils;
using TMPro;

public class GameTimeSelectionPopup : BasePopup
{
    [SerializeField] private TextMeshProUGUI panelHeaderText = null;
    [SerializeField] private SnapScroller hoursScroller;
    [SerializeField] private SnapScroller minutesScroller;
    [SerializeField] private SnapScroller secondsScroller;
    [SerializeField] private TextMeshProUGUI selectButtonText = null;
        
    private CommonLib.CommonUtils.GenericCallback selectCallback = null;

    protected override void Awake()
    {
        base.Awake();
        // Hours run from 0 to 5 inclusive, which is six entries, so there is no item for a
        // duration of 6 hours or more.
        var hours = new List<string>();
        for (int i = 0; i <= 5; ++i)
        {
            hours.Add(i + "");
        }
        
        var minutes = new List<string>();
        for (int i = 0; i < 60; ++i)
        {
            minutes.Add(i + "");
        }
        
        var seconds = new List<string>();
        for (int i = 0; i < 60; ++i)
        {
            seconds.Add(i + "");
        }
        
        hoursScroller.SetData(hours);
        minutesScroller.SetData(minutes);
        secondsScroller.SetData(seconds);
    }

    public void SetHeaderAndButtonText(string headerText, string buttonText = "Select Time")
    {
        panelHeaderText.text = headerText;
        selectButtonText.text = buttonText;
    }

    public void SetSelectCallback(CommonLib.CommonUtils.GenericCallback callback)
    {
        selectCallback = callback;
    }
    
    public long SelectedTimeInMilli
    {
        get
        {
            // Items are plain integer strings, so int.Parse reads them back and the values widen
            // to long before multiplying. Example: 1, 30 and 15 give (3600 + 1800 + 15) * 1000 =
            // 5,415,000 ms.
            long hour = int.Parse(hoursScroller.SelectedItem);
            long minutes = int.Parse(minutesScroller.SelectedItem);
            long seconds = int.Parse(secondsScroller.SelectedItem);

            long SelectTimeInMili = (hour * 3600 + minutes * 60 + seconds) * 1000;
            return SelectTimeInMili;
        }
        set
        {
            long time = value;
            // Each unit is the whole-unit quotient of the milliseconds, with minutes and seconds
            // wrapped at 60. Example: 5,415,000 gives 1 hour, 30 minutes and 15 seconds.
            long hourInMili = time / 3600000 % 86400;
            long minutesInMili = time / 60000 % 60;
            long secondsInMili = time / 1000 % 60;
            
            hoursScroller.SelectValue(hourInMili + "");
            minutesScroller.SelectValue(minutesInMili + "");
            secondsScroller.SelectValue(secondsInMili + "");
        }    
    }
    
    /// <summary>
    /// Plays the click sound and then runs the registered callback if one is set. Nothing here
    /// hides the popup, so the callback has to do that.
    /// </summary>
    public void OnSelectButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectCallback?.Invoke();
    }
}
