/*
 * Shows a player's homework statistics over a chosen span of past days as three charts that slide
 * in one at a time: time spent, rating progress and play count. Picking a player or a span writes
 * the span into the from/to day texts, as days before today, and sends a
 * HomeworkStatisticsRequest. SetData takes a list of date ranges, fills gaps with zeroed ranges
 * and hands the result to the charts. In collective mode the time-spent and play-count charts get
 * one range summing everything, while the rating chart always gets the ranges one by one. A first
 * graph click switches to per-range mode, and a later click narrows the request to the clicked
 * range.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressViewPopup : BasePopup
{
    [SerializeField] private Text lastDaysText, fromDaysText, toDaysText;
    [SerializeField] private GameObject reloadButton;
    [SerializeField] private Button timeSpentButton, ratingProgressButton, playCountButton;
    [SerializeField] private Image timeSpentSelectedImage, ratingProgressSelectedImage, playCountSelectedImage;
    [SerializeField] private Transform chartListHolder;
    private List<string> lastDaysList = new List<string>();
    /// <summary>
    /// Days per bucket, indexed by dataDiffType, so dataDiffType must stay within 0..4;
    /// insertMissingDateValue uses it to count how many empty ranges fit a gap.
    /// </summary>
    private readonly int[] DATA_DIFF = new int[] { 1, 7, 31, 92, 365 };
    private int dataDiffType = 0;
    private ChartsScrollPanel timeSpentChart, ratingProgressChart, playCountChart;
    /// <summary>
    /// Per-range copy of the last list given to SetData; it survives the collective merge and feeds
    /// the rating chart and the switch to per-range mode.
    /// </summary>
    private List<HomeworkDataRange> receivedHomeworkData = new List<HomeworkDataRange>();

    /// <summary>
    /// Chart transforms in the order time spent, rating, play count, passed to
    /// ViewUtils.SlidePanels so one chart can be shown and the others slid away.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();
    /// <summary>
    /// Homework item details keyed by the item type's ToString, looked up by the charts.
    /// </summary>
    private Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails = new Dictionary<string, HomeworkStatisticsItemDetails>();
    /// <summary>
    /// True shows the span as one summed range; onGraphClick turns it off and selectedLastDays
    /// turns it back on.
    /// </summary>
    private bool showCollectiveData = true;
    /// <summary>
    /// Set only while createLastDaysList preselects the time-spent chart, so that selection plays
    /// no click sound and slides without animation.
    /// </summary>
    private bool isPreselecting;
    private long playerID;
    private int academyID;


    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each homework item type in ABFeatures must be
    /// unique. The charts are created here, before any SetData can reach them.
    /// </summary>
    protected override void Awake()
    {
        reloadButton.SetActive(false);
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int dataLength = abFeatures.homeworkItemList.Count;
        for (int i = 0; i < dataLength; i++)
        {
            statisticsItemDetails.Add(abFeatures.homeworkItemList[i].type.ToString(), abFeatures.homeworkItemList[i]);
        }
        createChartsScrollPanel();
        base.Awake();
    }

    public void SelectedPlayer(long playerID)
    {
        // Re-selecting the same player does nothing, so the current span and chart stay as they
        // are.
        if (this.playerID != playerID)
        {
            this.playerID = playerID;
            // The academy id is sent only for players in the current institution; other players
            // are requested with academy 0.
            academyID = SQLConnection.Instance.IsPlayerPartOfMyAcademy(playerID) ? GlobalData.Instance.CurrentInstitutionID : 0;
            createLastDaysList();
            // selectedLastDays looks the label up with IndexOf, so the day range must contain 7 to
            // produce "7 Days". Otherwise the index is -1 and the list access throws.
            selectedLastDays("7 Days");
        }
    }

    private void createChartsScrollPanel()
    {
        timeSpentChart = PrefabHandler.Instance.getNewPrefab<ChartsScrollPanel>(chartListHolder.transform);
        ratingProgressChart = PrefabHandler.Instance.getNewPrefab<ChartsScrollPanel>(chartListHolder.transform);
        playCountChart = PrefabHandler.Instance.getNewPrefab<ChartsScrollPanel>(chartListHolder.transform);
        timeSpentChart.CurrentGraphType = ChartsScrollPanel.GraphType.TimeTaken;
        ratingProgressChart.CurrentGraphType = ChartsScrollPanel.GraphType.RatingProgress;
        playCountChart.CurrentGraphType = ChartsScrollPanel.GraphType.PlayCount;

        panelList.Add(timeSpentChart.transform);
        panelList.Add(ratingProgressChart.transform);
        panelList.Add(playCountChart.transform);
    }

    /// <summary>
    /// Builds the span labels shown by the range picker, one for each day count in ABFeatures.
    /// Their order matches homeworkStatisticsDayRange, so a label's index maps back to its day
    /// count.
    /// </summary>
    private void createLastDaysList()
    {
        isPreselecting = true;
        lastDaysList.Clear();
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int dataLength = abFeatures.homeworkStatisticsDayRange.Count;
        for (int i = 0; i < dataLength; i++)
        {
            int dayInt = abFeatures.homeworkStatisticsDayRange[i];
            string dayText = "";
            // Under 28 days the count is shown as days, from 28 to 364 as whole 28-day months, and
            // from 365 as whole years. For example, 1 gives "1 Day", 7 gives "7 Days", 31 gives "1
            // Month", 92 gives 3 and "3 Months", and 365 gives "1 Year".
            if (dayInt < 28)
            {
                dayText = dayInt + " Day";
            }
            else if (dayInt < 365)
            {
                dayInt = dayInt / 28;
                dayText = dayInt + " Month";
            }
            else
            {
                dayInt = dayInt / 365;
                dayText = dayInt + " Year";
            }
            // Plural is decided on the divided value, so 31 days becomes "1 Month" without an s.
            if (dayInt > 1)
            {
                dayText += "s";
            }
            lastDaysList.Add(dayText);
        }
        // Preselects the time-spent chart with isPreselecting set, so no sound plays and no slide
        // animation runs.
        SelectedTimeSpent();
        isPreselecting = false;
    }

    /// <summary>
    /// dataDiffType indexes DATA_DIFF and is also cast to HomeworkDataDiffType when gaps are
    /// filled. checkForMissingData is false only when the list already came through gap filling.
    /// </summary>
    public void SetData(List<HomeworkDataRange> homeworkDataRangeList, int dataDiffType, bool checkForMissingData = true)
    {
        // The reload button appears only in per-range mode and offers a way back to the summed
        // view.
        reloadButton.SetActive(!showCollectiveData);
        this.dataDiffType = dataDiffType;
        if (checkForMissingData)
        {
            // Gap filling reads the from/to day texts, so they must already hold the span this
            // data belongs to.
            homeworkDataRangeList = addMissingData(homeworkDataRangeList);
        }

        int dataLength = homeworkDataRangeList.Count;
        // The copy is kept because the merge below clears homeworkDataRangeList.
        receivedHomeworkData.Clear();
        for (int i = 0; i < dataLength; i++)
        {
            receivedHomeworkData.Add(homeworkDataRangeList[i]);
        }

        // Merging needs at least one range. Each range's dataList must list the items in the same
        // order and be at least as long as the first, because items are summed by index.
        if (showCollectiveData)
        {
            int havenDataLength = homeworkDataRangeList.Count;
            HomeworkDataRange tempHomeworkDataRange = new HomeworkDataRange();
            tempHomeworkDataRange.startDate = homeworkDataRangeList[0].startDate;
            tempHomeworkDataRange.startDateDiff = homeworkDataRangeList[0].startDateDiff;
            tempHomeworkDataRange.endDate = homeworkDataRangeList[havenDataLength - 1].endDate;
            tempHomeworkDataRange.endDateDiff = homeworkDataRangeList[havenDataLength - 1].endDateDiff;
            tempHomeworkDataRange.dataList = new List<HomeworkStatisticsItem>();
            int dataItemLength = homeworkDataRangeList[0].dataList.Count;
            for (int i = 0; i < dataItemLength; i++)
            {
                // The first range's items are copied into new objects so the sums below do not
                // change the items still held in receivedHomeworkData.
                HomeworkStatisticsItem holdItem = homeworkDataRangeList[0].dataList[i];
                HomeworkStatisticsItem newItem = new HomeworkStatisticsItem();
                newItem.type = holdItem.type;
                newItem.timeSpent = holdItem.timeSpent;
                newItem.rating = holdItem.rating;
                newItem.count = holdItem.count;
                tempHomeworkDataRange.dataList.Add(newItem);
            }
            // Adds every later range into the copy item by item. For example, time spent of 10, 0
            // and 5 over three ranges gives 15 in a single range from the first start to the last
            // end.
            for (int i = 1; i < havenDataLength; i++)
            {
                for (int j = 0; j < dataItemLength; j++)
                {
                    HomeworkStatisticsItem newItem = homeworkDataRangeList[i].dataList[j];
                    tempHomeworkDataRange.dataList[j].timeSpent += newItem.timeSpent;
                    tempHomeworkDataRange.dataList[j].rating += newItem.rating;
                    tempHomeworkDataRange.dataList[j].count += newItem.count;
                }
            }
            homeworkDataRangeList.Clear();
            homeworkDataRangeList.Add(tempHomeworkDataRange);
        }
       

        timeSpentChart.SetChart(homeworkDataRangeList, statisticsItemDetails, onGraphClick);
        // The rating chart always receives the per-range list, even in collective mode.
        ratingProgressChart.SetChart(receivedHomeworkData, statisticsItemDetails, onGraphClick);
        playCountChart.SetChart(homeworkDataRangeList, statisticsItemDetails, onGraphClick);
    }

    /// <summary>
    /// Returns the ranges with zeroed ranges inserted wherever the days before today jump by more
    /// than one. Input ranges must run from oldest (largest day diff) to newest, and each diff
    /// counts days back from today.
    /// </summary>
    private List<HomeworkDataRange> addMissingData(List<HomeworkDataRange> homeworkDataRangeList)
    {
        int havenDataLength = homeworkDataRangeList.Count;
        List<HomeworkDataRange> newHaveStatisticsList = new List<HomeworkDataRange>();
        int fromDay = int.Parse(fromDaysText.text);
        int toDay = int.Parse(toDaysText.text);
        // Starts one day before the span, so a first range starting exactly at fromDay leaves no
        // gap. For example, fromDay 7 and a first startDateDiff of 5 give 8 - 5 = 3 > 1, so days 7
        // down to 5 are handed to insertMissingDateValue.
        int cdiff = (fromDay + 1);
        for (int i = 0; i < havenDataLength; i++)
        {
            if (cdiff - homeworkDataRangeList[i].startDateDiff > 1)
            {
                insertMissingDateValue(cdiff - 1, homeworkDataRangeList[i].startDateDiff, newHaveStatisticsList);
            }
            cdiff = homeworkDataRangeList[i].endDateDiff;
            newHaveStatisticsList.Add(homeworkDataRangeList[i]);
        }
        // Fills the tail between the last range's end and toDay. For daily buckets the target
        // moves one day further toward today.
        if (cdiff - toDay > 1)
        {
            int toDayDiffCompensation = (dataDiffType == (int)MessageDataConstants.HomeworkDataDiffType.Daily) ? 1 : 0;
            insertMissingDateValue(cdiff - 1, toDay - toDayDiffCompensation, newHaveStatisticsList);
        }
        return newHaveStatisticsList;
    }

    /// <summary>
    /// Appends empty ranges covering fromDay down to toDay, both as days before today, using one
    /// bucket of DATA_DIFF[dataDiffType] days each.
    /// </summary>
    private void insertMissingDateValue(int fromDay, int toDay, List<HomeworkDataRange> homeworkDataRangeList)
    {
        int diff = DATA_DIFF[dataDiffType];
        int dayDiff = fromDay - toDay;
        // A leftover of one day adds no bucket, and a leftover of two or more adds one. For
        // example, weekly with dayDiff 30 gives 30 / 7 = 4, remainder 2, so 5 buckets; dayDiff 29
        // gives 4.
        int length = dayDiff / diff + ((dayDiff % diff) > 1 ? 1 : 0);
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int statisticsTypeLength = abFeatures.homeworkItemList.Count;
        System.DateTime today = System.DateTime.Today;
        System.DateTime cdate = today.Subtract(System.TimeSpan.FromDays(fromDay));

        for (int i = 0; i < length; i++)
        {
            System.DateTime ndate;
            MessageDataConstants.HomeworkDataDiffType type = (MessageDataConstants.HomeworkDataDiffType)dataDiffType;
            switch (type)
            {
                case MessageDataConstants.HomeworkDataDiffType.Daily:
                    ndate = cdate.AddDays(1);
                    break;
                case MessageDataConstants.HomeworkDataDiffType.Weekly:
                    ndate = cdate.AddDays(7);
                    break;
                case MessageDataConstants.HomeworkDataDiffType.Monthly:
                    ndate = cdate.AddMonths(1);
                    break;
                case MessageDataConstants.HomeworkDataDiffType.Quarterly:
                    ndate = cdate.AddMonths(3);
                    break;
                case MessageDataConstants.HomeworkDataDiffType.Yearly:
                    ndate = cdate.AddYears(1);
                    break;
                default:
                    ndate = cdate; break;
            }         
            // A bucket that would run past toDay is cut to end toDay days before today.
            if (today.Subtract(ndate).TotalDays < toDay)
            {
                ndate = today.AddDays(-toDay);
            }

            // Each filler range gets one zeroed item per homework type, in ABFeatures order,
            // matching the order that SetData sums by index.
            List<HomeworkStatisticsItem> listOfStatistics = new List<HomeworkStatisticsItem>();
            for (int j = 0; j < statisticsTypeLength; j++)
            {
                HomeworkStatisticsItem newHomeworkStatisticsItem = new HomeworkStatisticsItem();
                newHomeworkStatisticsItem.type = abFeatures.homeworkItemList[j].type;
                newHomeworkStatisticsItem.remarks = "";
                newHomeworkStatisticsItem.timeSpent = 0;
                newHomeworkStatisticsItem.rating = 0;
                newHomeworkStatisticsItem.count = 0;
                listOfStatistics.Add(newHomeworkStatisticsItem);
            }

            // The end is moved back one day so each range is inclusive and the next one starts the
            // day after. Tracing daily, fromDay 7 and toDay 5 gives ranges 7..7 and 6..6, leaving
            // day 5 to the existing range.
            ndate = ndate.AddDays(-1);
            HomeworkDataRange newHomeworkStatisticsRange = new HomeworkDataRange();
            newHomeworkStatisticsRange.startDate = Utilities.ConvertDateToJavaDate(cdate);
            newHomeworkStatisticsRange.startDateDiff = (int)today.Subtract(cdate).TotalDays;
            newHomeworkStatisticsRange.endDate = Utilities.ConvertDateToJavaDate(ndate);
            newHomeworkStatisticsRange.endDateDiff = (int)today.Subtract(ndate).TotalDays;
            newHomeworkStatisticsRange.dataList = listOfStatistics;
            homeworkDataRangeList.Add(newHomeworkStatisticsRange);
            cdate = ndate.AddDays(1);
        }
    }

    /// <summary>
    /// graphRange must be a HomeworkDataRange in per-range mode, since it is cast directly.
    /// </summary>
    private void onGraphClick(object graphRange)
    {
        if (showCollectiveData)
        {
            showCollectiveData = false;
            int dataLength = receivedHomeworkData.Count;
            // A copy is passed because SetData clears receivedHomeworkData before refilling it
            // from its argument. Passing the field itself would empty it.
            List<HomeworkDataRange> tempHomeworkDataRangeList = new List<HomeworkDataRange>();
            for (int i = 0; i < dataLength; i++)
            {
                tempHomeworkDataRangeList.Add(receivedHomeworkData[i]);
            }
            // Gap filling is skipped here because the stored ranges already went through it.
            SetData(tempHomeworkDataRangeList, dataDiffType, false);
        }
        else
        {
            showCollectiveData = false;
            HomeworkDataRange homeworkDataRange = (HomeworkDataRange)graphRange;
            // The clicked range becomes the new span, so later gap filling and the reload button
            // work against it.
            fromDaysText.text = homeworkDataRange.startDateDiff + "";
            toDaysText.text = homeworkDataRange.endDateDiff + "";
            makeDataRequest();
        }
    }

    public void OnLastDaysClick()
    {
        AudioObject.Instance.PlayButtonClick();
        RangeSelectionPopup rangePopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        // The picker receives the current label and the label list; only the chosen label is used
        // by the callback.
        rangePopup.SetData("Game Season", lastDaysText.text, lastDaysList, delegate (string selectedItem, int selectedIndex)
        {
            selectedLastDays(selectedItem);
        });
        rangePopup.showPopup();
    }

    /// <summary>
    /// Returns to collective mode and requests the whole span up to yesterday-side day 1. The label
    /// must be one from lastDaysList.
    /// </summary>
    private void selectedLastDays(string selectedItem)
    {
        showCollectiveData = true;
        lastDaysText.text = selectedItem;
        fromDaysText.text = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().homeworkStatisticsDayRange[lastDaysList.IndexOf(selectedItem)] + "";
        toDaysText.text = "1";
        makeDataRequest();
    }


    public void OnFromDaysClick()
    {

    }

    public void OnToDaysClick()
    {

    }

    /// <summary>
    /// Re-requests the currently labelled span, which also restores collective mode.
    /// </summary>
    public void OnReloadClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectedLastDays(lastDaysText.text);
    }

    private void makeDataRequest()
    {
        HomeworkStatisticsRequest homeworkStatisticsRequest = new HomeworkStatisticsRequest();
        homeworkStatisticsRequest.academyId = this.academyID;
        homeworkStatisticsRequest.selectedPlayerId = this.playerID;
        // Both day texts must hold plain integers, or int.Parse throws.
        homeworkStatisticsRequest.dayStart = int.Parse(fromDaysText.text);
        homeworkStatisticsRequest.dayEnd = int.Parse(toDaysText.text);
        MessageHandler.Instance.SendMessage(homeworkStatisticsRequest);
    }

    public void SelectedTimeSpent()
    {
        selectButton(timeSpentSelectedImage, timeSpentChart, timeSpentButton);
    }

    public void SelectedRatingProgress()
    {
        selectButton(ratingProgressSelectedImage, ratingProgressChart, ratingProgressButton);
    }

    public void SelectedPlayCount()
    {
        selectButton(playCountSelectedImage, playCountChart, playCountButton);
    }

    /// <summary>
    /// Does nothing if this chart is already selected. Otherwise it clears the other markers,
    /// slides the chart in and moves its button to the last sibling so it draws on top of the other
    /// buttons.
    /// </summary>
    private void selectButton(Image selectedImage, ChartsScrollPanel currentPanel, Button selectedButton)
    {
        if (!selectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            ViewUtils.SlidePanels(panelList, currentPanel.transform, !isPreselecting, false, true);
            selectedImage.gameObject.SetActive(true);
            selectedButton.transform.SetAsLastSibling();
        }
    }

    private void clearAllSelection()
    {
        timeSpentSelectedImage.gameObject.SetActive(false);
        ratingProgressSelectedImage.gameObject.SetActive(false);
        playCountSelectedImage.gameObject.SetActive(false);
    }
}
