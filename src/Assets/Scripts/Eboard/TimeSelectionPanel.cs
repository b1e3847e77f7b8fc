/*
 * Lets the player pick a time control in three categories (daily, live and custom), each in its
 * own SnapScroller panel. The panels are stacked vertically and slid by a fourth scroller that
 * picks the category. Awake creates the scrollers and sets the layout, and Start wires the
 * category scroller; SetData must then be given the game type and time lists to build the display
 * strings for the other scrollers. Every selection change goes through onTimeSelectionChange,
 * which maps the visible text back to milliseconds and a sub-variation, stores them for the public
 * properties and reports the display text through the callback passed to SetData.
 */
using Messages;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Time selection panel.
/// </summary>
public class TimeSelectionPanel : MonoBehaviour
{
    #region Unity Inspector Variables

    [SerializeField]
    private RectTransform timeTypeScrollParent;
    [SerializeField]
    private RectTransform liveChessScrollParent;
    [SerializeField]
    private RectTransform dailyChessScrollParent;
    [SerializeField]
    private RectTransform customChessScrollParent;
    [SerializeField]
    private RectTransform liveChessPanel;
    [SerializeField]
    private RectTransform dailyChessPanel;
    [SerializeField]
    private RectTransform customChessPanel;
    [SerializeField]
    private Transform timeTypeScrollHolder;
    [SerializeField]
    private Transform timeValueScrollHolder;

    #endregion

    #region Private & Protected Variables

    private SnapScroller timeTypeScroller;

    private SnapScroller liveChessScroller;

    private SnapScroller dailyChessScroller;

    private SnapScroller customDurationScroller;

    private SnapScroller customIncrementScroller;

    /// <summary>
    /// Order matters: onTimeSelectionChange treats index 0 as daily, 1 as live and 2 as custom, and
    /// the panel offsets set in Awake put daily at scroll position 0.
    /// </summary>
    private List<string> timeTypeList = new List<string>() { "Daily Chess", "Live Chess", "Custom Time" };

    private List<string> liveTimeList = new List<string>();

    private List<string> dailyTimeList = new List<string>();

    private List<string> customDurationList = new List<string>();

    private List<string> customIncrementList = new List<string>();

    private float timePanelHeight;

    /// <summary>
    /// Resting Y offsets of the three panels before the scroll offset from Start is added; Awake
    /// sets daily to +height, live to 0 and custom to -height so they stack in list order.
    /// </summary>
    private float liveChessYPos = 0;

    private float dailyChessYPos = 0;

    private float customChessYPos = 0;

    private string seletedTimeType = "";

    private const string MIN = " min";

    private const string SEC = " sec";

    private GameTypeData gameTypeData;

    private List<GameTime> gameTimeList;

    /// <summary>
    /// Index into timeTypeList of the chosen category; it stays 0 (daily) until the category
    /// scroller reports a selection.
    /// </summary>
    private int selectedTimeTypeIndex;

    /// <summary>
    /// Milliseconds, taken from GameTime.durationList or derived from the custom minute text.
    /// </summary>
    private long selectedDuration;

    /// <summary>
    /// Milliseconds, taken from GameTime.incrementList or derived from the custom second text.
    /// </summary>
    private long selectedIncrement;

    private int selectedSubVariation;

    private CommonUtils.GenericCallbackWithData onTimeChangeCallback;

    #endregion

    #region Public Properties

    public long SelectedDuration
    {
        get
        {
            return selectedDuration;
        }
    }

    public long SelectedIncrement
    {
        get
        {
            return selectedIncrement;
        }
    }

    public int SelectedSubVariation
    {
        get
        {
            return selectedSubVariation;
        }
    }

    #endregion

    #region Unity Callback Methods
    
    private void Awake()
    {
        // The layout depends on whether daily games are enabled in the stored ABFeatures message;
        // only the X positions of the two holders change.
        if (GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>().dailyGameEnabled)
        {
            ViewUtils.SetXPos(timeTypeScrollHolder, -175);
            ViewUtils.SetXPos(timeValueScrollHolder, 125);
        }
        else
        {
            ViewUtils.SetXPos(timeTypeScrollHolder, -500);
            ViewUtils.SetXPos(timeValueScrollHolder, 0);
        }

        // The live panel's height is used as the spacing for all three panels.
        timePanelHeight = liveChessPanel.sizeDelta.y;
        dailyChessYPos = timePanelHeight;
        liveChessYPos = 0;
        customChessYPos = -timePanelHeight;

        timeTypeScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(timeTypeScrollParent, true);
        liveChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(liveChessScrollParent, true);
        dailyChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(dailyChessScrollParent, true);
        // Both custom scrollers share one parent; SetData later moves them apart to X -70 and +70.
        customDurationScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent, true);
        customIncrementScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent, true);
    }

    // Use this for initialization
    private void Start()
    {
        // The item callback fires on a category change. The index is looked up from the text, so
        // the text must match a timeTypeList entry exactly.
        timeTypeScroller.SetData(timeTypeList, (selectedItem, selectedIndex) =>
        {
            seletedTimeType = selectedItem;
            selectedTimeTypeIndex = timeTypeList.IndexOf(seletedTimeType);
            onTimeSelectionChange();
        },
            (scrollPosition) =>
            {

                // Values within 0.03 of either end snap to 0 or 1 so that a panel settles exactly
                // at its rest position.
                float scrollYPos = (float)scrollPosition;

                if (scrollYPos < 0.03f)
                {
                    scrollYPos = 0;
                }
                else if (scrollYPos > 0.97f)
                {
                    scrollYPos = 1;
                }

                // Maps 0..1 to -height..+height. With a height of 200, position 0 gives -200,
                // which puts daily at 0, live at -200 and custom at -400. Position 0.5 gives 0, so
                // live sits at 0, and position 1 gives +200, so custom sits at 0.
                scrollYPos = ((scrollYPos * 2) - 1) * timePanelHeight;


                float liveChessPos = liveChessYPos + scrollYPos;
                float dailyChessPos = dailyChessYPos + scrollYPos;
                float customChessPos = customChessYPos + scrollYPos;

                ViewUtils.SetYPos(liveChessPanel, liveChessPos);
                ViewUtils.SetYPos(dailyChessPanel, dailyChessPos);
                ViewUtils.SetYPos(customChessPanel, customChessPos);

                // A panel stays active only while it is within 95% of one height from the center.
                // In the example above only the panel at 0 stays active, since -200 is not greater
                // than -190.
                float num = timePanelHeight * 0.95f;

                liveChessPanel.gameObject.SetActive(liveChessPos > -num && liveChessPos < num);
                dailyChessPanel.gameObject.SetActive(dailyChessPos > -num && dailyChessPos < num);
                customChessPanel.gameObject.SetActive(customChessPos > -num && customChessPos < num);
            }, timeTypeScrollParent.sizeDelta.x);

    }

    /// <summary>
    /// Sets the data for the GameType and time
    /// </summary>
    /// <param name="gameTypeData">Game type data.</param>
    /// <param name="gameTimeList">Game time list.</param>
    /// <param name="timeChangeCallback">Time change callback.</param>
    public void SetData(GameTypeData gameTypeData, List<GameTime> gameTimeList, CommonUtils.GenericCallbackWithData timeChangeCallback)
    {
        // Rebuilds every list from scratch, so calling it again for another game type replaces the
        // old entries. It walks sub-variations in gameSubVariationList order and, within each,
        // every matching GameTime entry in list order. handleTimeSelection repeats this exact walk
        // to turn a list index back into an entry, so both walks must keep the same ordering.
        // Requires Awake to have created the scrollers.
        this.gameTypeData = gameTypeData;
        this.gameTimeList = gameTimeList;
        this.onTimeChangeCallback = timeChangeCallback;

        List<int> subVariationList = this.gameTypeData.gameSubVariationList;
        int varianceCount = subVariationList.Count;
        int gameTimeCount = this.gameTimeList.Count;

        liveTimeList.Clear();
        dailyTimeList.Clear();
        customDurationList.Clear();
        customIncrementList.Clear();

        for (int i = 0; i < varianceCount; i++)
        {
            int varianceID = subVariationList[i];
            for (int j = 0; j < gameTimeCount; j++)
            {
                GameTime gameTime = this.gameTimeList[j];
                if (gameTime.gameSubVariation == varianceID)
                {
                    for (int dataIndex = 0, dataCount = gameTime.durationList.Count; dataIndex < dataCount; dataIndex++)
                    {
                        long duration = gameTime.durationList[dataIndex];
                        // Each durationList index is read together with the same incrementList
                        // index.
                        long increment = gameTime.incrementList[dataIndex];
                        string timeText = "";

                        // Days entries go to the daily list as whole days: 172800000 ms / 1000 /
                        // 86400 = 2 gives "2 Days"; integer division drops any remainder.
                        if (varianceID == (int)CommonData.GameSubVariation.Days)
                        {
                            duration = (duration / 1000 / (60 * 60 * 24));
                            timeText = duration.ToString() + " Day" + (duration > 1 ? "s" : "");
                            dailyTimeList.Add(timeText);
                        }
                        else
                        {
                            // All other entries go to the live list in minutes. For example,
                            // 300000 ms with a 3000 ms increment gives "5 mins | 3 sec", while a
                            // zero increment leaves only "5 mins".
                            duration = (duration / 1000 / 60);
                            timeText = duration.ToString() + MIN + (duration > 1 ? "s" : "");
                            if (increment > 0)
                            {
                                timeText += " | " + ((increment / 1000).ToString()) + SEC;
                            }
                            liveTimeList.Add(timeText);
                        }
                    }
                }
            }

        }

        // Instantaneous games get one pair of ranges and every other game type gets the other.
        int customIncrementEndingLimit, customIncrementStartingLimit, customeDurationEndingLimit, customeDurationStartingLimit;
        //Instantaneous
        if(this.gameTypeData.gameType == (int)CommonData.GameType.Instantaneous)
        {
            customeDurationStartingLimit = 0;
            customeDurationEndingLimit = 60;
            customIncrementStartingLimit = 1;
            customIncrementEndingLimit = 60;
        }
        else //Live
        {
            customeDurationStartingLimit = 10;
            customeDurationEndingLimit = 120;
            customIncrementStartingLimit = 15;
            customIncrementEndingLimit = 120;
        }

        // The duration list takes its bounds from the customIncrement pair: 1 to 60 min for
        // Instantaneous and 15 to 120 otherwise. The "s" is added only above 1, giving "1 min" and
        // "2 mins".
        for (int i = customIncrementStartingLimit; i <= customIncrementEndingLimit; i++)
        {
            customDurationList.Add(i.ToString() + MIN + (i > 1 ? "s" : ""));
        }

        // The increment list takes its bounds from the customeDuration pair: 0 to 60 sec for
        // Instantaneous and 10 to 120 otherwise.
        for (int i = customeDurationStartingLimit; i <= customeDurationEndingLimit; i++)
        {
            customIncrementList.Add(i.ToString() + SEC + (i > 1 ? "s" : ""));
        }


        // Every scroller reports through onTimeSelectionChange, which re-reads all current
        // selections rather than using the item passed in.
        liveChessScroller.SetData(liveTimeList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, liveChessScrollParent.sizeDelta.x);

        dailyChessScroller.SetData(dailyTimeList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, dailyChessScrollParent.sizeDelta.x);

        customDurationScroller.SetData(customDurationList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, 150f);

        customIncrementScroller.SetData(customIncrementList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, 150f);

        ViewUtils.SetXPos(customDurationScroller.transform, -70);
        ViewUtils.SetXPos(customIncrementScroller.transform, 70);
    }

    /// <summary>
    /// Re-sends the current selection when the view is shown, so the owner receives values even if
    /// the user changes nothing.
    /// </summary>
    public void ShowingView()
    {
        onTimeSelectionChange();
    }

    #endregion

    #region Private Callback Methods

    /// <summary>
    /// Dispatches on the category: daily and live first turn their selected text into a list index,
    /// while custom parses its text directly.
    /// </summary>
    private void onTimeSelectionChange()
    {
        switch (selectedTimeTypeIndex)
        {
            case 0:
                handleTimeSelection(dailyTimeList.IndexOf(dailyChessScroller.SelectedItem), dailyChessScroller.SelectedItem, true);
                break;
            case 1:
                handleTimeSelection(liveTimeList.IndexOf(liveChessScroller.SelectedItem), liveChessScroller.SelectedItem);
                break;
            case 2:
                handleCustomTimeSelection();
                break;
        }
    }

    /// <summary>
    /// Returns without setting anything or calling back when the text was not found (index -1) or
    /// the index is past the last entry. IndexOf returns the first match, so two identical display
    /// texts both resolve to the earlier entry.
    /// </summary>
    private void handleTimeSelection(int selectedTimeIndex, string selectedTimeText, bool isDailyChess = false)
    {

        int index = 0;
        List<int> subVariationList = gameTypeData.gameSubVariationList;
        int varianceCount = subVariationList.Count;
        int gameTimeCount = gameTimeList.Count;

        // Skipping the other category keeps the index counting only the entries that SetData put
        // into the matching list.
        for (int i = 0; i < varianceCount; i++)
        {
            int varianceID = subVariationList[i];

            //Daily Chess
            if (isDailyChess && varianceID != (int)CommonData.GameSubVariation.Days)
                continue;
            //Live Chess
            else if (!isDailyChess && varianceID == (int)CommonData.GameSubVariation.Days)
                continue;

            for (int j = 0; j < gameTimeCount; j++)
            {
                GameTime gameTime = gameTimeList[j];
                if (gameTime.gameSubVariation == varianceID)
                {
                    for (int dataIndex = 0, dataCount = gameTime.durationList.Count; dataIndex < dataCount; dataIndex++)
                    {
                        if (index == selectedTimeIndex)
                        {
                            selectedDuration = gameTime.durationList[dataIndex];
                            selectedIncrement = gameTime.incrementList[dataIndex];
                            selectedSubVariation = varianceID;

                            if (onTimeChangeCallback != null)
                                onTimeChangeCallback(selectedTimeText);

                            return;
                        }
                        else
                        {
                            index++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the number before " min" and " sec" in the selected texts, so "15 mins" and "10 secs"
    /// give 900000 ms and 10000 ms. A text without the suffix makes IndexOf return -1, and
    /// Substring then throws.
    /// </summary>
    private void handleCustomTimeSelection()
    {
        string slectedCustomTimeDuraionText = customDurationScroller.SelectedItem;
        string selectedCustomTimeIncrementText = customIncrementScroller.SelectedItem;

        int durationTextIndex = slectedCustomTimeDuraionText.IndexOf(MIN);
        int incrementTextIndex = selectedCustomTimeIncrementText.IndexOf(SEC);

        selectedDuration = (int.Parse(slectedCustomTimeDuraionText.Substring(0, durationTextIndex))) * 60 * 1000;
        selectedIncrement = (int.Parse(selectedCustomTimeIncrementText.Substring(0, incrementTextIndex))) * 1000;

        // The sub-variation comes from the duration alone: up to 5 min is Blitz, up to 10 min is
        // Rapid, under 60 min is Standard, under 24 hours is Custom, and anything longer is Days.
        // The 15 min example lands on Standard.
        if (selectedDuration <= 5 * 60 * 1000)
        {
            selectedSubVariation = (int)CommonData.GameSubVariation.Blitz;
        }
        else if (selectedDuration <= 10 * 60 * 1000)
        {
            selectedSubVariation = (int)CommonData.GameSubVariation.Rapid;
        }
        else if (selectedDuration < 60 * 60 * 1000)
        {
            selectedSubVariation = (int)CommonData.GameSubVariation.Standard;
        }
        else if (selectedDuration < 24 * 60 * 60 * 1000)
        {
            selectedSubVariation = (int)CommonData.GameSubVariation.Custom;
        }
        else
        {
            selectedSubVariation = (int)CommonData.GameSubVariation.Days;
        }

        // The display text is the duration text, with " | " and the increment text appended only
        // when the increment is above zero, e.g. "15 mins | 10 secs".
        if (onTimeChangeCallback != null)
        {
            string displayTime = slectedCustomTimeDuraionText;
            if (selectedIncrement > 0)
            {
                displayTime += " | " + selectedCustomTimeIncrementText;
            }
            onTimeChangeCallback(displayTime);
        }
    }

    #endregion
}
