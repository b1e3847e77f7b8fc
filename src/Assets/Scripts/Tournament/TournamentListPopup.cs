/*
 * Drives the tournament list popup: three tabs (running, upcoming, completed), each holding two
 * list views, where index 0 holds private tournaments shown as My Academy and index 1 holds public
 * ones shown as Global. Awake lays out the tab buttons and panels for portrait or landscape.
 * SetData splits the received tournaments into these lists and sorts them by start date. It then
 * preselects the tab and view that hold a joined tournament, falling back through an ordered
 * preference, and does so under isPreselecting so no click sound plays. The tab and top-button
 * handlers slide panels into view, and the date picker stores a new month range, relabels it and
 * sends a TournamentListRequest.
 */
using System;
using System.Collections.Generic;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentListPopup : BasePopup
{
    [SerializeField]
    private RectTransform listContent;

    /// <summary>
    /// Tab content panels in the order running, upcoming, completed; Awake and the Selected methods
    /// index them 0, 1 and 2.
    /// </summary>
    [SerializeField]
    private List<Transform> mainPanelList = new List<Transform>();

    [SerializeField]
    private GameObject topRightButton;

    [SerializeField]
    private TextMeshProUGUI leftButtonText;

    [SerializeField]
    private TextMeshProUGUI dateChooseText;

    [SerializeField]
    private GameObject createTournamentButton;

    // running tournament nodes
    [SerializeField]
    private Button runningButton;

    [SerializeField]
    private GameObject runningSelectedImage;

    [SerializeField]
    private GameObject runningNotifIcon;

    [SerializeField]
    private Text runningNotifText;

    [SerializeField]
    private Image runningLogo;

    [SerializeField]
    private TextMeshProUGUI runningButtonName;

    // upcoming tournament nodes
    [SerializeField]
    private Button upcomingButton;

    [SerializeField]
    private GameObject upcomingSelectedImage;

    [SerializeField]
    private GameObject upcomingNotifIcon;

    [SerializeField]
    private Text upcomingNotifText;

    [SerializeField]
    private Image upcomingLogo;

    [SerializeField]
    private TextMeshProUGUI upcomingButtonName;

    // completed tournament nodes
    [SerializeField]
    private Button completedButton;

    [SerializeField]
    private GameObject completedSelectedImage;

    [SerializeField]
    private GameObject completedNotifIcon;

    [SerializeField]
    private Text completedNotifText;

    [SerializeField]
    private Image completedLogo;

    [SerializeField]
    private TextMeshProUGUI completedButtonName;

    // tournament list nodes
    [SerializeField]
    private List<TournamentItemListView> runningTournamentList;

    [SerializeField]
    private List<TournamentItemListView> upcomingTournamentList;

    [SerializeField]
    private List<TournamentItemListView> completedTournamentList;

    /// <summary>
    /// Panels of each tab's two list views, indexed like the view lists and slid by
    /// selectTopButton.
    /// </summary>
    [SerializeField]
    private List<Transform> runningTournamentTransformList;

    [SerializeField]
    private List<Transform> upcomingTournamentTransformList;

    [SerializeField]
    private List<Transform> completedTournamentTransformList;

    /// <summary>
    /// True only while SetData applies its initial selection. During that time the Selected methods
    /// skip the click sound, and they pass false where user clicks pass true to SlidePanels.
    /// </summary>
    private bool isPreselecting = false;

    /// <summary>
    /// These strings serve both as button labels and as switch keys in selectTopButton, so a label
    /// passed in must match one of them exactly.
    /// </summary>
    private const string GLOBAL = "Global";
    private const string MY_ACADEMY = "My Academy";

    /// <summary>
    /// Month range shown in dateChooseText and sent with each TournamentListRequest.
    /// </summary>
    DateTime tournamentFromDateTime;
    DateTime tournamentToDateTime;

    protected override void Awake()
    {
        base.Awake();

        // set default values for landscape view
        int topTabContainerLimit = 70;
        int logoMaxWidth = 220;

        if (GlobalData.Instance.IsLandscape)
        {
            logoMaxWidth = 250;
            topTabContainerLimit = (int)(runningButton.transform as RectTransform).rect.height - 10;
        }

        int totalButtons = 3;
        // The top-right button appears only for a positive CurrentInstitutionID.
        topRightButton.SetActive(GlobalData.Instance.CurrentInstitutionID > 0);

        // initial to set the buttons 
        float notifWidth = (runningButton.transform.parent.transform as RectTransform).rect.width;
        float singleButtonWidth = notifWidth / totalButtons;
        // Splits the parent's width into three equal tabs. For a center-anchored parent 900 wide,
        // each tab is 300 and the centers land at -300, 0 and 300, with each content panel aligned
        // under its button.
        float xPosition = (singleButtonWidth - notifWidth) * 0.5f; // applies for parent anchored to center

        ViewUtils.SetWidth(runningButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(runningButton.transform, xPosition);
        ViewUtils.SetXPos(mainPanelList[0], xPosition);

        xPosition += singleButtonWidth;
        ViewUtils.SetWidth(upcomingButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(upcomingButton.transform, xPosition);
        ViewUtils.SetXPos(mainPanelList[1], xPosition);

        xPosition += singleButtonWidth;
        ViewUtils.SetWidth(completedButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(completedButton.transform, xPosition);
        ViewUtils.SetXPos(mainPanelList[2], xPosition);

        // landscape view related stuffs
        if (GlobalData.Instance.IsLandscape)
        {
            // In landscape, handleLandscapeView both scales the panels and sets their heights; in
            // portrait, each panel simply takes listContent's height.
            handleLandscapeView(singleButtonWidth, logoMaxWidth, topTabContainerLimit);
        }
        else
        {
            float panelHeight = listContent.rect.height;
            if (mainPanelList != null)
            {
                foreach(var panel in mainPanelList)
                {
                    ViewUtils.SetHeight(panel, panelHeight);
                }
            }
            
        }

        // Only users with a userType above 1 see the create button.
        if (CommonLib.PlayerInfo.Instance.userType > 1)
        {
            createTournamentButton.SetActive(true);
        }
        else
        {
            createTournamentButton.SetActive(false);
        }
    }

    private void handleLandscapeView(float singleButtonWidth, int logoMaxWidth, int logoMaxHeight)
    {
        // subtract title height
        listContent.offsetMin = new Vector2(listContent.offsetMin.x, 110f);

        // calculate the left panel scale
        float initialSize = (mainPanelList[0] as RectTransform).sizeDelta.x;
        // With an institution, the panels shrink to one tab's width: a 300-wide button over a
        // 400-wide panel gives 0.75. Without an institution they stay at full scale.
        float scaleFactor = GlobalData.Instance.CurrentInstitutionID > 0 ? singleButtonWidth / initialSize : 1;

        // scale content panel to fit single button size
        float contentHeight = listContent.rect.height / scaleFactor;

        // set the left panel scale
        if (mainPanelList != null)
        {
            foreach (var panel in mainPanelList)
            {
                panel.localScale = new Vector3(scaleFactor, scaleFactor);
                ViewUtils.SetHeight(panel, contentHeight);
            }
        }

        // divide the width to accomodate the image as well for the three divisions
        singleButtonWidth -= logoMaxWidth;

        // get the best size for the button
        float runningTextSize = runningButtonName.preferredWidth < singleButtonWidth ? runningButtonName.preferredWidth : singleButtonWidth;
        float upcomingTextSize = upcomingButtonName.preferredWidth < singleButtonWidth ? upcomingButtonName.preferredWidth : singleButtonWidth;
        float completedTextSize = completedButtonName.preferredWidth < singleButtonWidth ? completedButtonName.preferredWidth : singleButtonWidth;

        // set the text sizes
        ViewUtils.SetSize(runningButtonName.transform, runningTextSize, logoMaxHeight);
        ViewUtils.SetSize(upcomingButtonName.transform, upcomingTextSize, logoMaxHeight);
        ViewUtils.SetSize(completedButtonName.transform, completedTextSize, logoMaxHeight);

        // set the icon logo size
        ViewUtils.SetNativeSize(runningLogo, logoMaxWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(upcomingLogo, logoMaxWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(completedLogo, logoMaxWidth, logoMaxHeight);

        // fix the position of the image and text based on the size of both and make it as center
        float requiredWidth = runningLogo.rectTransform.rect.width * 1.1f + runningTextSize;
        // Centers the logo and label together by moving the logo left by half of the amount the
        // combined width exceeds the logo's own. For a 200-wide logo and a 150-wide label, the
        // required width is 370 and the logo's x is (200 - 370) / 2 = -85; the label sits at 0.6
        // of the logo width, 120.
        float xPosition = (runningLogo.rectTransform.sizeDelta.x - requiredWidth) * 0.5f; // applies for full width UI
        ViewUtils.SetPosition(runningLogo.transform, xPosition, 0f);

        xPosition = runningLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(runningButtonName.transform, xPosition, 0f);

        requiredWidth = upcomingLogo.rectTransform.rect.width * 1.1f + upcomingTextSize;
        xPosition = (upcomingLogo.rectTransform.sizeDelta.x - requiredWidth) * 0.5f; // applies for full width UI
        ViewUtils.SetPosition(upcomingLogo.transform, xPosition, 0f);

        xPosition = upcomingLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(upcomingButtonName.transform, xPosition, 0f);

        // The completed tab reserves twice its logo width rather than 1.1 times, so for the same
        // sizes its logo shifts further left.
        requiredWidth = completedLogo.rectTransform.rect.width * 2f + completedTextSize;
        xPosition = (completedLogo.rectTransform.sizeDelta.x - requiredWidth) * 0.5f; // applies for full width UI
        ViewUtils.SetPosition(completedLogo.transform, xPosition, 0f);

        xPosition = completedLogo.rectTransform.sizeDelta.x * 0.6f;
        ViewUtils.SetPosition(completedButtonName.transform, xPosition, 0f);
    }

    public void SetData(TournamentListResponse tournamentList, TournamentItem showExcept)
    {
        HeaderText = "Tournaments";

        // Each tab gets one list per list view, counted from runningTournamentList. The upcoming
        // and completed view lists therefore need the same count, and at least two, for
        // addTournamentItem and the loop below.
        List<List<TournamentItem>> runningTournaments = new List<List<TournamentItem>>();
        List<List<TournamentItem>> upcomingTournaments = new List<List<TournamentItem>>();
        List<List<TournamentItem>> completedTournaments = new List<List<TournamentItem>>();
        for (int i = 0; i < runningTournamentList.Count; i++)
        {
            runningTournaments.Add(new List<TournamentItem>());
            upcomingTournaments.Add(new List<TournamentItem>());
            completedTournaments.Add(new List<TournamentItem>());
        }

        // Each priority records the best kind of tournament found for its tab (see
        // addTournamentItem); 0 means the tab got none.
        int runningTabPriority = 0;
        int upcomingTabPriority = 0;
        int completedTabPriority = 0;

        if (tournamentList != null && tournamentList.itemList != null)
        {
            // The range runs from the first day of fromMonth to the last day of toMonth. Only the
            // label is refreshed here, and no new request is sent.
            tournamentFromDateTime = new DateTime(tournamentList.fromYear, tournamentList.fromMonth, 1);
            tournamentToDateTime = new DateTime(tournamentList.toYear, tournamentList.toMonth, Utilities.GetDaysInMonth(tournamentList.toMonth, tournamentList.toYear));
            resetTournamentToAndFromDate(false);

            // add tournament in list view 
            foreach (var tournamentItem in tournamentList.itemList)
            {
                // The tournament in showExcept is left out of every tab.
                if (showExcept != null && tournamentItem.tID == showExcept.tID)
                {
                    // don't add tournament to avoid duplicate
                    continue;
                }

                // isCompleted takes precedence over startsIn. An unfinished tournament with
                // startsIn above 1000 counts as upcoming, and any other, including one with zero
                // or negative startsIn, counts as running.
                if (tournamentItem.isCompleted)
                {
                    // completed tournaments
                    completedTabPriority = addTournamentItem(completedTournaments, tournamentItem, completedTabPriority);
                }
                else if (tournamentItem.startsIn > 1000L)
                {
                    // upcoming tournaments
                    upcomingTabPriority = addTournamentItem(upcomingTournaments, tournamentItem, upcomingTabPriority);
                }
                else
                {
                    // running tournaments
                    runningTabPriority = addTournamentItem(runningTournaments, tournamentItem, runningTabPriority);
                }
            }
        }
        else
        {
            // Without a list, the range defaults to one month back from now, and a request for
            // that range is sent.
            tournamentToDateTime = DateTime.Now;
            tournamentFromDateTime = tournamentToDateTime.AddMonths(-1);
            resetTournamentToAndFromDate(true);
        }

        // left right view sorting
        for (int i = 0; i < runningTournamentList.Count; i++)
        {
            // Completed lists end up with the newest start first and the other two tabs with the
            // oldest first (see sortTournamentInReverse).
            runningTournaments[i].Sort(sortTournamentInReverse);
            upcomingTournaments[i].Sort(sortTournamentInReverse);
            completedTournaments[i].Sort(sortTournamentInReverse);

            runningTournamentList[i].SetData(runningTournaments[i]);
            upcomingTournamentList[i].SetData(upcomingTournaments[i]);
            completedTournamentList[i].SetData(completedTournaments[i]);
        }

        isPreselecting = true;

        // initialize tabs selection depending on tournament
        string selectTopButtonName = GLOBAL;
        // Preference order is a joined tournament in running, then a joined one in upcoming, then
        // any unjoined upcoming, then unjoined running, and otherwise completed. Priorities 6 and
        // 3 (private) open My Academy and 5 and 2 open Global. For example, running 2 with
        // upcoming 3 selects the upcoming tab on My Academy.
        if (runningTabPriority == 6)
        {
            SelectedRunning();
            selectTopButtonName = MY_ACADEMY;
        }
        else if (runningTabPriority == 5)
        {
            SelectedRunning();
            selectTopButtonName = GLOBAL;
        }
        else if (upcomingTabPriority == 6)
        {
            SelectedUpcoming();
            selectTopButtonName = MY_ACADEMY;
        }
        else if (upcomingTabPriority == 5)
        {
            SelectedUpcoming();
            selectTopButtonName = GLOBAL;
        }
        else if (upcomingTabPriority == 3)
        {
            SelectedUpcoming();
            selectTopButtonName = MY_ACADEMY;
        }
        else if (upcomingTabPriority == 2)
        {
            SelectedUpcoming();
            selectTopButtonName = GLOBAL;
        }
        else if (runningTabPriority == 3)
        {
            SelectedRunning();
            selectTopButtonName = MY_ACADEMY;
        }
        else if (runningTabPriority == 2)
        {
            SelectedRunning();
            selectTopButtonName = GLOBAL;
        }
        else // show completed by default
        {
            // Completed is shown when no running or upcoming tournament was found; with a
            // completed priority of 0 the view stays Global.
            SelectedCompleted();
            if (completedTabPriority == 6)
            {
                selectTopButtonName = MY_ACADEMY;
            }
            else if (completedTabPriority == 5)
            {
                selectTopButtonName = GLOBAL;
            }
            else if (completedTabPriority == 3)
            {
                selectTopButtonName = MY_ACADEMY;
            }
            else if (completedTabPriority == 2)
            {
                selectTopButtonName = GLOBAL;
            }
        }

        selectTopButton(selectTopButtonName);
        isPreselecting = false;
    }

    /// <summary>
    /// Adds the tournament item to the specific list based on tournament type and joined. The function also calculate the tab priority in return
    /// </summary>
    private int addTournamentItem(List<List<TournamentItem>> tournamentList, TournamentItem tournamentItem, int tournamentPriority)
    {
        // Private tournaments go to list 0 and public ones to list 1. A joined tournament always
        // overwrites the priority, with 6 for private and 5 for public, so the last joined one
        // seen decides. An unjoined one only raises the priority to 3 or 2 and never lowers it:
        // private joined followed by public joined ends at 5, while public unjoined after private
        // unjoined stays at 3.
        if (tournamentItem.isPrivate)
        {
            tournamentList[0].Add(tournamentItem);
            tournamentPriority = tournamentItem.joined ? 6 : tournamentPriority < 3 ? 3 : tournamentPriority;
        }
        else
        {
            tournamentList[1].Add(tournamentItem);
            tournamentPriority = tournamentItem.joined ? 5 : tournamentPriority < 2 ? 2 : tournamentPriority;
        }

        return tournamentPriority;
    }

    // in reverse order as the index requirement is for botton up
    private int sortTournamentInReverse(TournamentItem tournament1, TournamentItem tournament2)
    {
        // Compares by startDate. When both tournaments are completed the order is flipped so later
        // starts come first; otherwise earlier starts come first. SetData sorts each tab's lists
        // separately, so completed lists are always descending and the others ascending.
        var endDate1 = Utilities.ConvertJavaDateToDateTime(tournament1.startDate);
        var endDate2 = Utilities.ConvertJavaDateToDateTime(tournament2.startDate);
        if (tournament1.isCompleted && tournament2.isCompleted)
        {
            return endDate2.CompareTo(endDate1);
        }

        return endDate1.CompareTo(endDate2);
    }

    /// <summary>
    /// create button clicked
    /// </summary>
    public void OnClickCreate()
    {
        // Only plays the click sound and sends a GetInitialTournamentSetup message; this popup
        // does nothing further with it.
        AudioObject.Instance.PlayButtonClick();
        MessageHandler.Instance.SendMessage(new GetInitialTournamentSetup(), true, 1f);
    }

    /// <summary>
    /// Acts only in portrait; in landscape it does nothing. If the selection marker is already
    /// active, a repeat tap only plays the sound. Otherwise all markers are cleared and the running
    /// panel slides in. The button is then moved last among its siblings, so it draws above the
    /// other tabs.
    /// </summary>
    public void SelectedRunning()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!runningSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[0], !isPreselecting, false, true);
                runningSelectedImage.SetActive(true);
                runningButton.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Follows the same steps as SelectedRunning, for the upcoming panel at index 1.
    /// </summary>
    public void SelectedUpcoming()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!upcomingSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[1], !isPreselecting, false, true);
                upcomingSelectedImage.SetActive(true);
                upcomingButton.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Follows the same steps for the completed panel at index 2, the tab SetData falls back to
    /// when nothing else is preferred.
    /// </summary>
    public void SelectedCompleted()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!completedSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[2], !isPreselecting, false, true);
                completedSelectedImage.SetActive(true);
                completedButton.transform.SetAsLastSibling();
            }
        }
    }

    private void clearAllSelection()
    {
        // Only resets the markers; the panels themselves are moved by SlidePanels.
        runningSelectedImage.SetActive(false);
        upcomingSelectedImage.SetActive(false);
        completedSelectedImage.SetActive(false);
    }

    public void SelectedTopLeftButton(TextMeshProUGUI buttonText)
    {
        AudioObject.Instance.PlayButtonClick();
        // The button's text names the other view, because selectTopButton sets it that way, so
        // passing that text switches to that view.
        selectTopButton(buttonText.text);
    }

    public void ClickedOnDateChange()
    {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        // Opens the shared date picker in two-date month/year mode, with years from 2019 to the
        // current year.
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.TwoDates);
        dateSelection.SetMonthYearFormat();
        dateSelection.SetYearRange(2019, DateTime.Now.Year);
        dateSelection.SetMiscellaneousData("Select Tournament Date Range", "Okay", () =>
        {
            var selectedDate1 = dateSelection.GetSelectedInDateTime;
            var selectedDate2 = dateSelection.GetSelected2InDateTime;
            // Dates picked in reverse order are swapped, so the range runs forward. The new range
            // is labelled and requested before the picker closes.
            if (selectedDate2 < selectedDate1)
            {
                var temp = selectedDate1;
                selectedDate1 = selectedDate2;
                selectedDate2 = temp;
            }

            tournamentFromDateTime = selectedDate1;
            tournamentToDateTime = selectedDate2;
            resetTournamentToAndFromDate(true);
            dateSelection.hidePopup();
        }, "", null);

        // Prefills the picker with the current range: day 01 of the start month and the last day
        // of the end month.
        dateSelection.SetDateData1("01", tournamentFromDateTime.ToString("MMM"), tournamentFromDateTime.ToString("yyyy"));
        dateSelection.SetDateData2(Utilities.GetDaysInMonth(tournamentToDateTime.Month, tournamentToDateTime.Year).ToString() ?? "", tournamentToDateTime.ToString("MMM"), tournamentToDateTime.ToString("yyyy"));
        dateSelection.showPopup(0f);
    }

    private void resetTournamentToAndFromDate(bool sendRequest)
    {
        // Only the month and year reach the label and the request; the days are dropped.
        dateChooseText.text = tournamentFromDateTime.ToString("MMM, yyyy") + " to\n" + tournamentToDateTime.ToString("MMM, yyyy");
        if (sendRequest)
        {
            // send update request
            MessageHandler.Instance.SendMessage(new TournamentListRequest()
            {
                fromMonth = tournamentFromDateTime.Month,
                fromYear = tournamentFromDateTime.Year,
                toMonth = tournamentToDateTime.Month,
                toYear = tournamentToDateTime.Year
            }, true, 0.1f);
        }
    }

    private void selectTopButton(string selectedButtonName)
    {
        // Any name other than the two constants keeps panel 1 and leaves the left button's label
        // unchanged.
        int panelIndex = 1;
        switch (selectedButtonName)
        {
            case MY_ACADEMY:
                // The left button always shows the view that is not currently selected.
                leftButtonText.text = GLOBAL;
                panelIndex = 0;
                break;
            case GLOBAL:
                leftButtonText.text = MY_ACADEMY;
                panelIndex = 1;
                break;
        }

        HeaderText = selectedButtonName + " Tournaments";
        // All three tabs switch to the same view, so changing tabs keeps the chosen My Academy or
        // Global view.
        ViewUtils.SlidePanels(runningTournamentTransformList, runningTournamentTransformList[panelIndex], !isPreselecting, false, true);
        ViewUtils.SlidePanels(upcomingTournamentTransformList, upcomingTournamentTransformList[panelIndex], !isPreselecting, false, true);
        ViewUtils.SlidePanels(completedTournamentTransformList, completedTournamentTransformList[panelIndex], !isPreselecting, false, true);
    }
}
