/*
 * Lists the player's online coaching sessions for a date range in two tabbed panels: running,
 * which holds every status other than completed, and completed. Awake lays the popup out by
 * orientation and user type, then preselects the running tab. SetData splits and sorts the
 * sessions and fills each panel's pool of CoachingItem rows in a coroutine, reusing rows, cloning
 * the first one, or clearing the extras. Create, update and delete responses patch the running
 * pool in place. The session count and total time are recomputed from the active rows of the
 * selected tab after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;
using CommonLib;

public class CoachingListPopup : BasePopup
{
    [SerializeField] private InputField searchInputField;
    [SerializeField] private TextMeshProUGUI selectedDurationText;
    /// <summary>
    /// A pool of rows, some of which may be hidden. Element 0 is the template for clones, so each
    /// list needs at least one row.
    /// </summary>
    [SerializeField] private List<CoachingItem> runningCoachingItemList;
    [SerializeField] private List<CoachingItem> completedCoachingItemList;
    [SerializeField] private Image runningArrow;
    [SerializeField] private Text emptyRunningMessage;
    [SerializeField] private GameObject emptyRunningListHolder;
    [SerializeField] private Image completedArrow;
    [SerializeField] private Text emptyCompletedMessage;
    [SerializeField] private GameObject emptyCompletedListHolder;
    [SerializeField] private Text createSessionText;
    [SerializeField] private RectTransform createSessionButton;
    [SerializeField] private RectTransform inputFieldTransform;
    [SerializeField] private RectTransform durationTextHolder;
    [SerializeField] private RectTransform middlePanelHolder;
    [SerializeField] private RectTransform listHolderTransform;
    [SerializeField] private Button runningSession;
    [SerializeField] private Button completedSession;
    [SerializeField] private TextMeshProUGUI totalSessions;
    [SerializeField] private TextMeshProUGUI totalTimeTaken;
    [SerializeField] private List<Transform> courseListPanels;
    [SerializeField] private GameObject runningSessionSelectedImage;
    [SerializeField] private GameObject completedSessionSelectedImage;
    /// <summary>
    /// Kept as a field, while the completed list is local to SetData. Both are handed to the
    /// list-building coroutines.
    /// </summary>
    private List<OnlineScheduleListItem> runningCoachingSession = new List<OnlineScheduleListItem>();
    private void setBottomBarAlignment()
    {
        // Splits the parent panel into two equal halves. For a width of 800, each button is 400
        // wide, with x = (400 - 800) * 0.5 = -200 for the running button and -200 + 400 = 200 for
        // the completed button.
        float panelWidth = ((RectTransform)runningSession.transform.parent).rect.width;
        float buttonWidth = panelWidth / 2.0f;
        float xPos = (buttonWidth - panelWidth) * 0.5f;
        ViewUtils.SetWidth(runningSession.transform, buttonWidth);
        ViewUtils.SetXPos(runningSession.transform, xPos);
        xPos += buttonWidth;
        ViewUtils.SetWidth(completedSession.transform, buttonWidth);
        ViewUtils.SetXPos(completedSession.transform, xPos);
    }
    protected override void Awake()
    {
        base.Awake();
        emptyRunningListHolder.SetActive(false);

        float inputXPos;
        float inputLeftMargin;
        float inputRightMargin;
        float createButtonWidth;
        float middlePanelTopMargin;
        int createSessionFontSize;

        // Orientation picks the input field offset, its side margins, the middle panel's top
        // margin, and the create button's width and font size.
        if (GlobalData.Instance.IsLandscape)
        {
            createButtonWidth = 350;
            inputXPos = -45;
            inputLeftMargin = 360;
            inputRightMargin = 420;
            middlePanelTopMargin = 80;
            createSessionFontSize = 35;
        }
        else
        {
            createButtonWidth = 220;
            inputXPos = -115;
            inputLeftMargin = 0;
            inputRightMargin = 0;
            middlePanelTopMargin = 150;
            createSessionFontSize = 30;
        }
        // Plain players cannot create sessions. The button is hidden, the list holder's offsetMax
        // is zeroed and the input loses its left margin.
        if(PlayerInfo.Instance.userType == (int)(PlayerInfo.Privilege.Player))
        {
            createSessionButton.gameObject.SetActive(false);
            listHolderTransform.offsetMax = new Vector2(0, 0);
            inputLeftMargin = 0;
        }

        // Despite its name, inputXPos is written to the y component of the anchored position.
        inputFieldTransform.anchoredPosition = new Vector2(inputFieldTransform.anchoredPosition.x, inputXPos);
        inputFieldTransform.offsetMin = new Vector2(inputLeftMargin, inputFieldTransform.offsetMin.y);
        // The right margin is negated because offsetMax is measured from the right edge inward.
        inputFieldTransform.offsetMax = new Vector2(-inputRightMargin, inputFieldTransform.offsetMax.y);
        middlePanelHolder.offsetMax = new Vector2(middlePanelHolder.offsetMax.x, -middlePanelTopMargin);
        ViewUtils.SetWidth(createSessionButton, createButtonWidth);
        createSessionText.fontSize = createSessionFontSize;
        setBottomBarAlignment();
        SelectedRunningSession(true);
    }

    public void SelectedRunningSession(bool isPreselect)
    {
        if(!isPreselect)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // The selection image doubles as the tab state. Tapping the tab that is already selected
        // only plays the click sound.
        if (!runningSessionSelectedImage.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(courseListPanels, courseListPanels[0], !isPreselect, true, true);
            runningSessionSelectedImage.SetActive(true);
            // Moves the selected tab button to the end of the sibling order, so it draws above the
            // other tab.
            runningSession.transform.SetAsLastSibling();
            setTotalDataValues();
        }
    }

    public void SelectedCompletedSession(bool isPreselect)
    {
        if (!isPreselect)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!completedSessionSelectedImage.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(courseListPanels, courseListPanels[1], !isPreselect, true, true);
            completedSessionSelectedImage.SetActive(true);
            completedSession.transform.SetAsLastSibling();
            setTotalDataValues();
        }
    }

    private void clearAllSelection()
    {
        runningSessionSelectedImage.SetActive(false);
        completedSessionSelectedImage.SetActive(false);
    }

    public void OnChangeDurationClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The label always has the form "dd MMM yyyy to dd MMM yyyy", so tokens 0-2 are the start
        // date, token 3 is "to", and tokens 4-6 are the end date. Indexes 0-2 and 4-6 below rely
        // on that form.
        string[] selectedDuration = selectedDurationText.text.Split(ValueConstants.SPACE_SPLIT_OPTION,
                                                    StringSplitOptions.RemoveEmptyEntries);

        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.TwoDates);
        // Offers years from the current year back to five years before it.
        dateSelection.SetYearRange(System.DateTime.Now.Year, System.DateTime.Now.Year - 5);
        dateSelection.SetMiscellaneousData("Select History From and To Dates", "Get Data",
        () =>
        {
            System.DateTime fromDate = dateSelection.GetSelectedInDateTime;
            System.DateTime toDate = dateSelection.GetSelected2InDateTime;
            // A start date after the present is rejected, as is a start date after the end date.
            // The picker then stays open.
            if (fromDate > System.DateTime.Now)
            {
                Toast.Instance.ShowToast("You cannot select the from date which is beyond today.", 5.0f, Toast.DisplayPosition.Middle);
                return;
            }
            if (fromDate > toDate)
            {
                Toast.Instance.ShowToast("You cannot select the End Date smaller than the Start Date.", 5.0f, Toast.DisplayPosition.Middle);
                return;
            }
            setSelectedDurationText(fromDate, toDate);
            // The end is pushed to one second before the next day, so the whole end day is
            // requested. A to-date at 00:00 becomes 23:59:59 of that same day.
            BaseController.Instance.RequestMyOnlineCoachingList(Utilities.ConvertDateToJavaDate(fromDate), Utilities.ConvertDateToJavaDate(toDate.AddDays(1).AddSeconds(-1)));
            dateSelection.hidePopup();
        }
        );
        dateSelection.SetDateData1(selectedDuration[0], selectedDuration[1], selectedDuration[2]);
        dateSelection.SetDateData2(selectedDuration[4], selectedDuration[5], selectedDuration[6]);
        dateSelection.showPopup(0);
    }

    /// <summary>
    /// Runs when a list arrives. The label is rewritten from the given range first, because the
    /// empty-list messages and the next date picker read it.
    /// </summary>
    public void SetData(List<OnlineScheduleListItem> scheduleList, string startDate, string endDate)
    {
        setSelectedDurationText(Utilities.ConvertJavaDateToDateTime(startDate), Utilities.ConvertJavaDateToDateTime(endDate));
        List<OnlineScheduleListItem> completedCoachingSession = new List<OnlineScheduleListItem>();
        runningCoachingSession.Clear();
        if (scheduleList != null)
        {
            foreach (OnlineScheduleListItem scheduleItem in scheduleList)
            {
                if (scheduleItem.status == (int)(OnlineScheduleListItem.Status.Completed))
                {
                    completedCoachingSession.Add(scheduleItem);
                }
                else
                {
                    runningCoachingSession.Add(scheduleItem);
                }
            }
        }
        // The running tab is chosen when it has sessions or when both lists are empty. The
        // completed tab is chosen only when running is empty and completed is not. Because
        // preselection skips an already selected tab, a tab the user picked earlier can stay
        // selected.
        if(runningCoachingSession.Count > 0 || completedCoachingSession.Count <= 0)
        {
            SelectedRunningSession(true);
        }
        else
        {
            SelectedCompletedSession(true);
        }
        completedCoachingSession.Sort(sortCoachingList);
        runningCoachingSession.Sort(sortCoachingList);
        StartCoroutine(createCoachingList(runningCoachingSession, runningCoachingItemList));
        StartCoroutine(createCoachingList(completedCoachingSession, completedCoachingItemList));
    }

    private void setSelectedDurationText(DateTime startDate, DateTime endDate)
    {
        selectedDurationText.text = startDate.ToString("dd MMM yyyy") + " to " + endDate.ToString("dd MMM yyyy");
    }

    /// <summary>
    /// Compares item2 to item1, so sorting puts the largest timeInMilli first.
    /// </summary>
    private int sortCoachingList(OnlineScheduleListItem item1, OnlineScheduleListItem item2)
    {
        return (item2.timeInMilli).CompareTo(item1.timeInMilli);
    }

    public void OnCreateCoachingSessionResponse(CreateCoachingSessionResponse response)
    {
        CoachingItem newCoachingItem = null;
        if (runningCoachingItemList != null)
        {
            foreach (CoachingItem coachingItem in runningCoachingItemList)
            {
                // Only a hidden row with no data counts as free. Rows hidden by the search filter
                // still hold data, so they are not taken.
                if (!coachingItem.gameObject.activeSelf && coachingItem.CoachingData == null)
                {
                    newCoachingItem = coachingItem;
                    break;
                }
            }
        }
        if (newCoachingItem == null)
        {
            // When no free row is found, the first row is cloned under the same parent and added
            // to the pool. A newly created session always goes into the running panel.
            newCoachingItem = Instantiate(runningCoachingItemList[0], runningCoachingItemList[0].transform.parent, false);
            runningCoachingItemList.Add(newCoachingItem);
        }
        newCoachingItem.SetData(response.coachingItem, searchInputField.text);
        checkEmptyMessage();
        setTotalDataValues();
    }

    public void OnUpdateCoachingResponse(UpdateCoachingResponse response)
    {
        if(runningCoachingItemList != null)
        {
            foreach (CoachingItem coachingItem in runningCoachingItemList)
            {
                // Only active rows are matched, so a session whose row is currently hidden by the
                // search is not refreshed.
                if (coachingItem.gameObject.activeSelf && coachingItem.CoachingData.coachingID == response.coachingItem.coachingID)
                {
                    coachingItem.SetData(response.coachingItem, searchInputField.text);
                    break;
                }
            }
            setTotalDataValues();
        }
    }

    public void OnDeleteCoachingResponse(DeleteCoachingResponse delete)
    {
        if (runningCoachingItemList != null)
        {
            foreach (CoachingItem coachingItem in runningCoachingItemList)
            {
                if (coachingItem.gameObject.activeSelf && coachingItem.CoachingData.coachingID == delete.coachingID)
                {
                    // ClearData hides the row and nulls its data, which makes it available to
                    // OnCreateCoachingSessionResponse.
                    coachingItem.ClearData();
                    checkEmptyMessage();
                    break;
                }
            }
        }
    }

    private IEnumerator createCoachingList(List<OnlineScheduleListItem> scheduleListItems, List<CoachingItem> coachingItemList)
    {
        // Busy cursor id 1001 is shown here and hidden at the end. Each row is set after a yield,
        // so the work is spread over frames.
        PopupLayer.Instance.ShowBusyCursor(1.0f, 1001);
        yield return null;
        int totalData = scheduleListItems.Count;

        int totalViews = coachingItemList.Count;
        // min is the number of rows that can be reused directly. With 3 sessions and 5 rows, rows
        // 0-2 are filled and rows 3-4 cleared. With 7 sessions and 5 rows, all 5 rows are filled
        // and rows 5 and 6 are cloned from row 0.
        int min = totalData < totalViews ? totalData : totalViews;

        for (int i = 0; i < min; i++)
        {
            yield return null;
            coachingItemList[i].SetData(scheduleListItems[i], searchInputField.text);
        }

        for (int i = totalViews; i < totalData; i++)
        {
            yield return null;
            CoachingItem newCoachingItem = Instantiate(coachingItemList[0], coachingItemList[0].transform.parent, false);
            newCoachingItem.SetData(scheduleListItems[i], searchInputField.text);
            coachingItemList.Add(newCoachingItem);
        }
        for (int i = totalData; i < totalViews; i++)
        {
            coachingItemList[i].ClearData();
        }
        checkEmptyMessage();
        PopupLayer.Instance.HideBusyCursor(1001);
        setTotalDataValues();
    }

    /// <summary>
    /// A panel counts as empty when none of its rows is active, whatever the reason a row is
    /// hidden.
    /// </summary>
    private void checkEmptyMessage()
    {
        bool isRunCoachingSessionExist = false;
        bool isComCoachingSessionExist = false;
        if (runningCoachingItemList != null)
        {
            foreach (CoachingItem coachingItem in runningCoachingItemList)
            {
                if(coachingItem.gameObject.activeSelf)
                {
                    isRunCoachingSessionExist = true;
                    break;
                }
            }
        }
        if (completedCoachingItemList != null)
        {
            foreach (CoachingItem coachingItem in completedCoachingItemList)
            {
                if (coachingItem.gameObject.activeSelf)
                {
                    isComCoachingSessionExist = true;
                    break;
                }
            }
        }

        if (isRunCoachingSessionExist)
        {
            emptyRunningListHolder.SetActive(false);
        }
        else
        {
            emptyRunningListHolder.SetActive(true);
            // Users ranked above a plain player get the arrow and a prompt to create a session.
            // Players get a message without the arrow.
            if(PlayerInfo.Instance.userType > (int)(PlayerInfo.Privilege.Player))
            {
                runningArrow.gameObject.SetActive(true);
                // The "<0>" placeholder is replaced with the current date range label.
                emptyRunningMessage.text = "You have not created any Online Coaching Session between the dates from <0>.\n\nCreate a session.".Replace("<0>", selectedDurationText.text);
            }
            else
            {
                runningArrow.gameObject.SetActive(false);
                emptyRunningMessage.text = "You are not part of any scheduled Online Coaching Session between the dates from <0>.".Replace("<0>", selectedDurationText.text);
            }
        }
        if (isComCoachingSessionExist)
        {
            emptyCompletedListHolder.SetActive(false);
        }
        else
        {
            emptyCompletedListHolder.SetActive(true);
            if (PlayerInfo.Instance.userType > (int)(PlayerInfo.Privilege.Player))
            {
                completedArrow.gameObject.SetActive(true);
                emptyCompletedMessage.text = "You have not Completed any Online Coaching Session between the dates from <0>.\n\nCreate a session.".Replace("<0>", selectedDurationText.text);
            }
            else
            {
                completedArrow.gameObject.SetActive(false);
                emptyCompletedMessage.text = "You are not part of any Online Coaching Session between the dates from <0>.".Replace("<0>", selectedDurationText.text);
            }
        }
    }

    public void OnCreateCoachingClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OpenCreateCoachingSessionPopup(null, ValueConstants.PopupState.Create);
    }

    public void OnSearchInput(string searchString)
    {
        searchString = searchString.ToLower();
        // Each row filters itself. Totals are then recomputed so the summary reflects only rows
        // that stay visible.
        foreach(CoachingItem coachingItem in runningCoachingItemList)
        {
            coachingItem.OnSearchInput(searchString);
        }
        foreach (CoachingItem coachingItem in completedCoachingItemList)
        {
            coachingItem.OnSearchInput(searchString);
        }
        setTotalDataValues();
    }

    /// <summary>
    /// When neither selection image is active, the summary text is left unchanged.
    /// </summary>
    private void setTotalDataValues()
    {
        if(runningSessionSelectedImage.activeSelf)
        {
            calculateTotalHoursAndTotalSessions(runningCoachingItemList);
        }
        else if (completedSessionSelectedImage.activeSelf)
        {
            calculateTotalHoursAndTotalSessions(completedCoachingItemList);
        }
    }

    /// <summary>
    /// Counts only rows that are active and hold data, and sums their timeTaken. With two visible
    /// rows the label reads "2 Sessions"; one or zero rows give the singular, for example "0
    /// Session".
    /// </summary>
    private void calculateTotalHoursAndTotalSessions(List<CoachingItem> currentViewList)
    {
        int totalSessionFound = 0;
        long timeTaken = 0;
        foreach (CoachingItem coachingItem in currentViewList)
        {
            if (coachingItem.gameObject.activeSelf && coachingItem.CoachingData != null)
            {
                totalSessionFound++;
                timeTaken += coachingItem.CoachingData.timeTaken;
            }
        }
        totalSessions.text = totalSessionFound.ToString() + " Session" + (totalSessionFound > 1 ? "s" : "");
        totalTimeTaken.text = Utilities.GetTimeDisplayInHoursAndMins(timeTaken);
    }
}
