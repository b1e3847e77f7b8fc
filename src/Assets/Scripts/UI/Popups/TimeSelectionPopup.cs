/*
 * Time picker built from two snap scrollers, filled in Awake with zero-padded strings: 00 to 24
 * for hours and 00 to 60 for minutes. Each scroller's selection callback stores the chosen string,
 * which Hour and Minutes return. SetData uses the scrollers, so it must come after Awake; it
 * preselects the values and sets the texts and the callback. The button runs the callback if one
 * is set and otherwise hides the popup, so a callback has to close the popup itself.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeSelectionPopup : BasePopup
{
    [SerializeField]
    private RectTransform hourSelectionParent;
    [SerializeField]
    private RectTransform minsSelectionParent;
    [SerializeField]
    private Text panelHeader;
    [SerializeField]
    private Text buttonText;

    private List<string> hourList = new List<string>();
    private List<string> minsList = new List<string>();

    private SnapScroller hourScroller;
    private SnapScroller minsScroller;

    /// <summary>
    /// Stays empty until a scroller reports a selection.
    /// </summary>
    private string selectedHour = "";
    private string selectedMins = "";

    private CommonUtils.GenericCallback buttonClickCallback;

    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i <= 24; i++)
        {
            // For example, 7 becomes "07" and 12 stays "12".
            hourList.Add((i < 10 ? "0" : "")+i.ToString());
        }
        for (int i = 0; i <= 60; i++)
        {
            minsList.Add((i < 10 ? "0" : "") + i.ToString());
        }

        hourScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(hourSelectionParent);
        hourScroller.SetData(hourList, delegate (string selectedItem, int selectedIndex)
        {
            selectedHour = selectedItem;
        });

        minsScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(minsSelectionParent);
        minsScroller.SetData(minsList, delegate (string selectedItem, int selectedIndex)
        {
            selectedMins = selectedItem;
        });
    }

    public string Hour
    {
        get { return selectedHour; }
    }

    public string Minutes
    {
        get { return selectedMins; }
    }

    public void SetData(string preselectHour, string preselectMins, string headerText = "Select Time Spent", string buttonText = "Okay", CommonUtils.GenericCallback buttonClickCallback = null)
    {
        hourScroller.SelectValue(preselectHour);
        minsScroller.SelectValue(preselectMins);
        panelHeader.text = headerText;
        this.buttonText.text = buttonText;
        this.buttonClickCallback = buttonClickCallback;
    }


    public void OnOkayClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if(buttonClickCallback!=null)
        {
            buttonClickCallback();
        }
        else
        {
            hidePopup();
        }
    }

}
