/*
 * Builds the text of a tournament rules popup with three panels: general info and round schedule,
 * dos and don'ts, and fair play. The text comes from a tournament item, its info and an optional
 * selected category. SetData must run first: it fills every text field, records tournamentID and
 * decides whether the popup can be closed freely. A player who has joined but has not yet accepted
 * the terms must tick a mark and press accept, which stores a per-tournament flag locally. Both
 * the resize callback set in Awake and the end of SetData re-enable the list holders after a
 * delay, so layout runs again once widths or text have changed.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRulesPopup : BasePopup {
    [SerializeField]
    private TextMeshProUGUI infoText;
    [SerializeField]
    private TextMeshProUGUI roundsPoint, roundsExample;
    [SerializeField]
    private TextMeshProUGUI dosAndDontsText;
    [SerializeField]
    private TextMeshProUGUI fairPlayText;

    [SerializeField]
    private RectTransform infoPanel;
    [SerializeField]
    private RectTransform dosAndDontsPanel;
    [SerializeField]
    private RectTransform fairPlayPanel;

    [SerializeField]
    private RectTransform infoListHolder;
    [SerializeField]
    private RectTransform dosAndDontsListHolder;
    [SerializeField]
    private RectTransform fairPlayListHolder;
    [SerializeField]
    private BottomBarButtonsLayout buttonsLayout;

    //accept button
    [SerializeField]
    private Button acceptButton;
    [SerializeField]
    private GameObject acceptRightMark;
    [SerializeField]
    private TextMeshProUGUI termsAndConditionsText;

    [SerializeField]
    private RectTransform rulesPanel;
    [SerializeField]
    private RectTransform acceptPanel;

    /// <summary>
    /// Set only by SetData and used as the suffix of the local storage key for the accepted terms
    /// flag, so it must be set before OnAcceptButtonClick runs.
    /// </summary>
    private long tournamentID;

    protected override void Awake() {
        base.Awake();
        // Runs whenever the bottom tab bar reports a size change; each text block is resized to
        // its own holder's current width.
        buttonsLayout.SizeChangeCallback = () => {
            // The widths are read 0.1 seconds after the callback fires, not at the moment of the
            // size change.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                // Each text is made 30 units narrower than its holder, e.g. a 600 wide holder
                // gives a 570 wide text.
                int padding = 30;
                ViewUtils.SetWidth(infoText.transform, infoListHolder.rect.width - padding);
                ViewUtils.SetWidth(roundsPoint.transform, infoListHolder.rect.width - padding);
                ViewUtils.SetWidth(roundsExample.transform, infoListHolder.rect.width - padding);

                ViewUtils.SetWidth(dosAndDontsText.transform, dosAndDontsListHolder.rect.width - padding);

                ViewUtils.SetWidth(fairPlayText.transform, fairPlayListHolder.rect.width - padding);
                disableAndEnableListHolder();
            });
        };
    }

    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, TournamentCategory selectedCategory, bool selectFairPlay) {
        HeaderText = tournamentItem.name;
        tournamentID = tournamentItem.tID;
        // A walkover time of 1000 or less counts as unset and is replaced by the template's game
        // duration before any text that shows it is built.
        if (tournamentInfo.walkoverTime <= 1000) { // if not set the default walkover time
            tournamentInfo.walkoverTime = tournamentItem.template.duration;
        }
        string dateFormat = "MMMM d";
        // Opens on the last tab (fair play) when requested, otherwise on the first tab.
        if (selectFairPlay) {
            buttonsLayout.PreselectLastButton();
        }
        else {
            buttonsLayout.PreselectFirstButton();
        }
        // endtime is on next day
        bool endTimeNextDay = tournamentInfo.endTime < tournamentInfo.startTime;

        // Closing is allowed when the player has not joined, or has already accepted this
        // tournament's terms; a joined player without the stored flag can't dismiss the popup by
        // close button, back button or outside click.
        bool reopenPopup = !tournamentItem.joined || LocalStorageUtils.getBooleanValue("TournamentTermsAndConditions" + tournamentID);
        ShowCloseButton = reopenPopup;   // only show close button if accepted terms and conditions or not joined
        CloseWithBackButton = reopenPopup;
        CloseWithOutsideClick = reopenPopup;
        int totalRounds = 0;
        int currentRound = 0;
        // With no selected category both round counters stay 0, which makes the rounds-per-day
        // test below pick the flexible slot branch.
        if (selectedCategory != null) {
            totalRounds = selectedCategory.totalRounds;
            currentRound = selectedCategory.currentRound;
        }
        #region [accept button]
        // Joined players see the accept panel, and the rules panel's bottom edge is lifted to
        // clear it.
        if (tournamentItem.joined) {
            acceptPanel.gameObject.SetActive(true);

            // Already accepted: a short 60 high panel with the mark shown and no accept button.
            if (reopenPopup) { // activated when reopens this popup 
                acceptButton.gameObject.SetActive(false);
                ViewUtils.SetHeight(acceptPanel, 60);
                termsAndConditionsText.text = "I have Accepted the <b><color=#9FD1E8>Terms & Conditions</color></b>";
                acceptRightMark.SetActive(true);
                rulesPanel.offsetMin = new Vector2(rulesPanel.offsetMin.x, 70);
            }
            else {
                // Not yet accepted: a 160 high panel whose accept button starts disabled until
                // OnAcceptRightMarkClick turns the mark on.
                acceptButton.gameObject.SetActive(true);
                ViewUtils.SetHeight(acceptPanel, 160);
                termsAndConditionsText.text = "I have Read the <b><color=#9FD1E8>Terms & Conditions</color></b>";
                acceptRightMark.SetActive(false);
                acceptButton.interactable = false;
                rulesPanel.offsetMin = new Vector2(rulesPanel.offsetMin.x, 180);
            }
        }
        else {
            // Players who have not joined get no accept panel, so the rules panel reaches the
            // bottom.
            acceptPanel.gameObject.SetActive(false);
            rulesPanel.offsetMin = new Vector2(rulesPanel.offsetMin.x, 0);

        }
        #endregion
        // The content panels' bottom edges are raised above the tab buttons, by 110 in landscape
        // and 130 in portrait.
        int tabButton = GlobalData.Instance.IsLandscape ? 110 : 130;
        infoPanel.offsetMin = new Vector2(infoPanel.offsetMin.x, tabButton);
        dosAndDontsPanel.offsetMin = new Vector2(dosAndDontsPanel.offsetMin.x, tabButton);
        fairPlayPanel.offsetMin = new Vector2(fairPlayPanel.offsetMin.x, tabButton);
        DateTime startDate = Utilities.ConvertJavaDateToDateTime(tournamentItem.startDate);
        DateTime endDate = Utilities.ConvertJavaDateToDateTime(tournamentItem.endDate);
        DateTime resultDate = Utilities.ConvertJavaDateToDateTime(tournamentInfo.resultDate);

        // The HHMM integer is split into hours and minutes on a fixed date, so only the time of
        // day matters, e.g. 1430 becomes 14:30. An hour above 23 or a minute above 59 makes the
        // DateTime constructor throw.
        DateTime startTime = new DateTime(1986, 2, 15, tournamentInfo.startTime / 100, tournamentInfo.startTime % 100, 0);
        DateTime endTime = new DateTime(1986, 2, 15, tournamentInfo.endTime / 100, tournamentInfo.endTime % 100, 0);
        //calculated
        long totalTimeSpan = (long)(endDate - startDate).TotalMilliseconds;
        long drs = totalTimeSpan % Utilities.MILLISECONDS_IN_A_DAY;

        int totalTournamentDays = (int)(totalTimeSpan / Utilities.MILLISECONDS_IN_A_DAY);
        if (drs / (float)Utilities.MILLISECONDS_IN_A_DAY > 0.5f) {
            totalTournamentDays ++;
        }

        // The leading separator lets this list follow "Non Rated" directly, e.g. ", Under 10 and
        // Under 12".
        string categorieslist = getCategoryNameList(tournamentInfo.categoryList, true); // starts with , [s]
        // Lists every category except one named exactly "Open", with no leading separator; it is
        // empty when only an Open category exists.
        string opencategorielist = getCategoryNameList(tournamentInfo.categoryList, false, "Open");
        infoText.text = ">  The tournament is a Non Rated" + categorieslist + ".\n";

        if (opencategorielist.Length > 0) {
            infoText.text += ">  " + opencategorielist + " are requested to submit either their birth certificate or FIDE ID or AICF ID or State ID.\n";
        }
        // Before round 1 the text announces a trial round on the day before the start date and
        // adds "actual" to the start line.
        if (currentRound < 1) {
            infoText.text += ">  There will be a Trial Round on " + startDate.AddDays(-1).ToString(dateFormat) + " at your default game scheduled time: to have a feel of the Online Tournament.\n";
        }

        if (totalTournamentDays > 1) {
            infoText.text += ">  The " + (currentRound < 1 ? "actual " : "") + "tournament starts on " + startDate.ToString(dateFormat) + " and ends on " + endDate.ToString(dateFormat) + ".\n";
        }
        else {
            infoText.text += ">  The " + (currentRound < 1 ? "actual " : "") + "tournament is on " + startDate.ToString(dateFormat) + ".\n";
        }
        // "hh:mmtt" gives a 12-hour time with AM/PM.
        infoText.text += "> Results will be announced on " + resultDate.ToString(dateFormat) + " @" + resultDate.ToString("hh:mmtt") + ".\n";
        string gameTime = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, false);
        // Holds each category's default start, the start time shifted by its own offset; it is
        // only shown in the flexible slot branch.
        string catDefaultMatchTime = getCategoryDefaultTimeList(tournamentInfo.categoryList, startTime, false);

        // Slot change limits are stored in minutes and converted to milliseconds for display.
        string displayTimeChangeBefore = Utilities.GetTimeDisplay(tournamentInfo.timeSlotChangeBefore * Utilities.MILLISECONDS_IN_A_MINUTE, false, true, true);
        string displayTimeChangeAcceptBefore = Utilities.GetTimeDisplay(tournamentInfo.timeSlotChangeAcceptBefore * Utilities.MILLISECONDS_IN_A_MINUTE, false, true, true);

        roundsPoint.text = ">  Duration : " + gameTime + ".\n";
        roundsPoint.text += ">  Walkover Time : " + Utilities.GetTimeDisplay(tournamentInfo.walkoverTime, false, true, true) + "\n";
        if (tournamentInfo.tieBreaks != null && tournamentInfo.tieBreaks.Count > 0) {
            roundsPoint.text += ">  Tie Break:\n";
            int TBCount = 1;
            // The post-increment inside the concatenation numbers the tie breaks 1, 2, 3 in list
            // order.
            foreach (string tb in tournamentInfo.tieBreaks) {
                roundsPoint.text += "   " + TBCount ++ + ". " + tb + "\n";
            }
            roundsPoint.text += "\n";
        }

        // Cleared to a single newline, which stays when rounds exceed days and no example is
        // written.
        roundsExample.text = "\n";
        if (totalTournamentDays > 1) {
            roundsPoint.text += ">  " + totalRounds.ToString() + " rounds spread over " + totalTournamentDays + " days.\n";
        }
        else {
            roundsPoint.text += ">  Total Rounds : " + totalRounds.ToString() + "\n";
        }
        // The example is built on the selected category's start time, or the plain start time when
        // no category is selected.
        DateTime catStartTime = startTime.AddMinutes(selectedCategory != null ? selectedCategory.defaultStartTime : 0);
        string catStartTimeDisplay = catStartTime.ToString("hh:mmtt");
        // At most one round per day uses flexible time slots with change requests; more rounds
        // than days uses a fixed schedule with pairing 30 minutes before the start.
        if (totalRounds <= totalTournamentDays) {
            // In this branch pairing is announced two hours before the start time.
            roundsPoint.text += ">  Pairing will be announced @" + startTime.AddHours(-2).ToString("hh:mmtt") + " and by default matches start:" + catDefaultMatchTime + "\n";
            showRoundTiming(totalTournamentDays, tournamentInfo);
            roundsPoint.text += ">  Flexible time slots available between " + startTime.ToString("hh:mmtt") + " to " + endTime.ToString("hh:mmtt") + (endTimeNextDay ? " the next day" : "") + ".\n" +
            ">  If you want to change the time slot, then click on your time, which gives you an option to select "
              + tournamentInfo.numOfSelTimeSlot + " different time slots to request from.\n" +
             ">  You should raise the request at least " +
             displayTimeChangeBefore + " before your scheduled match time.\n>  You can raise the request for a particular time slot at least " + displayTimeChangeBefore + " before the start of that time slot.\n>  Your opponent will receive an SMS, an Email and an app notification regarding the same.\n>  Your opponent should accept it before " + displayTimeChangeAcceptBefore + " of either the newly requested time or the scheduled time.\n>  If your opponent fails to accept your request, or rejects it, then the game would be played as per the previous schedule.\n>  Your opponent has an option to counter your time slots with their own; in that case you will get a request for the same. The " + displayTimeChangeBefore + " rule apply here as well.\n>  For Example:\n";

            // Worked example with a 10:00AM category start, a 60 minute change limit and a 30
            // minute accept limit: karl 09:00AM, karl2 09:30AM, newTime 11:30AM, newTime2 08:30AM,
            // karl3 07:30AM, karl4 08:00AM.
            string karl   = catStartTime.AddMinutes(-tournamentInfo.timeSlotChangeBefore).ToString("hh:mmtt");
            string karl2  = catStartTime.AddMinutes(-tournamentInfo.timeSlotChangeAcceptBefore).ToString("hh:mmtt");
            string newTime = catStartTime.AddMinutes(90).ToString("hh:mmtt");
            string newTime2 = catStartTime.AddMinutes(-90).ToString("hh:mmtt");
            // Deadlines for the earlier slot count back from the new slot, 90 minutes before the
            // schedule, and not from the current schedule.
            string karl3  = catStartTime.AddMinutes(-(90 + tournamentInfo.timeSlotChangeBefore)).ToString("hh:mmtt");
            string karl4  = catStartTime.AddMinutes(-(90 + tournamentInfo.timeSlotChangeAcceptBefore)).ToString("hh:mmtt");

            roundsExample.text = "  •  Say, your current schedule is " +
              catStartTimeDisplay + ".\n" +
              "  •  Now, if you want to change it to " + newTime +
              ", then you should request for a change at least before " + karl +
              ", which is " + displayTimeChangeBefore + " before the schedule time, " + catStartTimeDisplay + ".\n" +
              "  •  Your opponent should accept the change at least before " + karl2 +
              " which is " + displayTimeChangeAcceptBefore + " before the scheduled time, " + catStartTimeDisplay + ".\n" +
              "  •  Now, if you want to change it to " + newTime2 +
              ", then you should raise the request before " + karl3 +
              ", which is " + displayTimeChangeBefore + " before the new time slot, " + newTime2 + ".\n" +
              "  •  And your opponent should accept it before " + karl4 +
              " which is " + displayTimeChangeAcceptBefore + " before the new time slot, " + newTime2 + ".\n" +
              "  •  If you opponent wants to counter your request with another set of time slots, then for " + newTime2 +
              " time slot, he/she should counter it before " + karl3 + ", and that for " + newTime +
              " time slot, he/she should counter it before " + karl +
              " as the present round starts at " + catStartTimeDisplay + ".\n";
        }
        else {
            roundsPoint.text += ">   Pairing will be announced @" +
              startTime.AddMinutes(-30).ToString("hh:mmtt") + " and matches start @" +
              startTime.ToString("hh:mmtt") + ".\n";
            showRoundTiming(totalTournamentDays, tournamentInfo);
        }

        // The walkover time shown here is the one that may have been replaced by the template
        // duration above.
        dosAndDontsText.text = ">  The match starts exactly at the scheduled time.\n" +
        ">  Be online before 2 mins of your match to avoid any loss of time.\n" +
        ">  You will lose the match if you don't turn up before the walkover time (" + Utilities.GetTimeDisplay(tournamentInfo.walkoverTime, false, true, true) + ").\n" +
        ">  Chess Era is not responsible for any kind of internet issues or other personal errands.\n";

        // The reschedule advice uses the same at-most-one-round-per-day test as the flexible slot
        // text.
        if (totalRounds <= totalTournamentDays) {
            dosAndDontsText.text += ">  In case one is unable to cope up with the scheduled time, raise the time change request an hour before which gives the opponent enough time to plan.\n" +
            ">  However, if one could not play due to any other genuine unforeseen circumstance, then Chess Era would try to reschedule the match based on the opponent's concent.\n";
        }
        // Video rules are added only when the tournament has video enabled; the fair play tab
        // checks the same flag.
        if (tournamentInfo.videoEnabled) {
            dosAndDontsText.text += ">  To avoid ambiguity, please make sure that the video camera is focused properly.\n" +
            ">  There is an option to reduce the opponent's volume by clicking on their profile. However, one can neither mute themselves, nor switch off the video.\n" +
            ">  Avoid talking to anyone until the match is completely over. Better lock yourself in a room till you finish the match.\n" +
            ">  Do not use headphones while playing.\n" +
            ">  Avoid playing in an environment where there is lots of noise (with TV, with friends/family or others)\n" +
            ">  If you are playing on a real board, then please keep the camera in such a way that it focuses both you and the board.\n";
        }

        dosAndDontsText.text += ">  Last but not the least, Play a Fair Game which lasts long.\n";

        #region [fair play]
        // Reset first because every line below is appended with +=.
        fairPlayText.text = "";
        if (tournamentInfo.videoEnabled) {
            fairPlayText.text += ">  There is a live video integrated in the tournament where everyone could see their opponent and play.\n" +
            ">  Any discussion verbally or orally with respect to chess would be considered as cheating and the person would lose the match irrespective of the actual match result.\n";
        }
        fairPlayText.text += ">  If you feel that your opponent is not playing a fair game, then you can raise a complaint by contacting Chess Era directly.\n" +
        ">  If the complaint turns out to be genuine, you will get a win.\n" +
        ">  However, the opponent is given another chance to play if he/she accepts the mistake.\n" +
        ">  If anyone is found suspicious, Chess Era keeps it's rights to remove the player from the tournament without any further explanation.\n" +
        ">  Chess Era has rights to disqualify / reject / ban any participant at any point of time without any prior notice.\n" +
        ">  However, if one feels that the decision is not appropriate, then they may go for the appeal committee by paying the appeal fees of INR " + Utilities.GetRupeeDisplay(tournamentInfo.appealFees, false) + "/-.\n" +
        ">  Since the evaluation criteria is the game strength (not the game results), the appellant will be made to play a few matches against anonymous people from Chess Era's team.\n" +
        ">  If the appellant turns out to be genuine, the appeal amount would be refunded.\n" +
        ">  The decision of the Chess Era will be final.\n";
        #endregion
        // Runs a layout pass once the new text is in place, as the resize callback does.
        disableAndEnableListHolder();
    }

    /// <summary>
    /// On the next CallAfterDelay(0) tick each holder is switched off and on again, which re-runs
    /// OnEnable on the holders and their components, such as layout groups, after their text has
    /// changed.
    /// </summary>
    private void disableAndEnableListHolder() {
        Scene0Controller.Instance.CallAfterDelay(0, () => {
            infoListHolder.gameObject.SetActive(false);
            infoListHolder.gameObject.SetActive(true);
            fairPlayListHolder.gameObject.SetActive(false);
            fairPlayListHolder.gameObject.SetActive(true);
            dosAndDontsListHolder.gameObject.SetActive(false);
            dosAndDontsListHolder.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Appends every category's round list to roundsPoint, not just the selected one. A one-day
    /// tournament shows only times, three to a line; a longer one shows date and time, one per
    /// line.
    /// </summary>
    private void showRoundTiming(int totalTournamentDays, TournamentInfo tournamentInfo) {
        string roundTimeFormat = "hh:mmtt";
        int n = 3;
        if (totalTournamentDays > 1) {
            roundTimeFormat = "dd MMM, yyyy, @hh:mmtt";
            n = 1;
        }
        foreach (TournamentCategory tournamentCategory in tournamentInfo.categoryList) {
            roundsPoint.text += ">  Rounds of " + tournamentCategory.categoryName + ":\n";
            int roundCount = 1;
            // Each round time is the scheduled value converted by Utilities.GetDateTime plus the
            // category's default start offset in minutes.
            foreach (long roundScheduleTime in tournamentCategory.roundsTime) {
                DateTime roundTime = Utilities.GetDateTime(roundScheduleTime).AddMinutes(tournamentCategory.defaultStartTime);
                roundsPoint.text += "   " + (roundCount).ToString() + ". " + roundTime.ToString(roundTimeFormat);
                // A line ends after every n-th round and after the last one, e.g. five rounds with
                // n = 3 break after rounds 3 and 5.
                if (roundCount % n == 0 || roundCount == tournamentCategory.roundsTime.Count) {
                    roundsPoint.text += "\n";
                }
                roundCount ++;
            }
            roundsPoint.text += "\n";
        }
    }

    /// <summary>
    /// Gets the cat defaultstarttime list. [,08:40, 08:50, 08:00] example
    /// </summary>
    /// <returns>The category list.</returns>
    /// <param name="roundStart">Round start.</param>
    private string getCategoryDefaultTimeList(List<TournamentCategory> categoryList, DateTime roundStart,
                                               bool initialComma, string excludeCategory = "") {
        // Several categories start the text with a newline and put each category on its own
        // labelled line; a single category gives just "   @time" with no label or newline.
        int tournamentCategoryCount = categoryList.Count;
        string s = (initialComma ? ", " : "") + (tournamentCategoryCount > 1 ? "\n" : "");
        for (int i = 0; i < tournamentCategoryCount; i++) {
            // A category is skipped only when its name exactly equals excludeCategory; the default
            // empty string excludes nothing unless a category has an empty name.
            if (!excludeCategory.Equals(categoryList[i].categoryName)) {
                s += "   @" + roundStart.AddMinutes(categoryList[i].defaultStartTime).ToString("hh:mmtt");
                if (tournamentCategoryCount > 1) {
                    s += " (for " + categoryList[i].categoryName + ")\n";
                }
            }
        }
        return s;
    }

    /// <summary>
    /// Gets the name of the category list. [, Under 10 A, Under 10 B, Under 10 C] example
    /// </summary>
    /// <returns>The category list.</returns>
    private string getCategoryNameList(List<TournamentCategory> categoryList, bool initialComma, string excludeCategory = "") {
        // A separator goes before a name when initialComma is set or a name is already in the
        // result. " and " is used only when the name is last in the full list; e.g. A, B, C gives
        // "A, B and C". If the last entry is excluded no " and " appears, so A, B, Open without
        // Open gives "A, B".
        string s = "";
        int n = categoryList.Count;
        for (int i = 0; i < n; i++) {
            if (!excludeCategory.Equals(categoryList[i].categoryName)) {
                if (initialComma || s.Length > 0) {
                    if (i == (n - 1)) {
                        s += " and ";
                    }
                    else {
                        s += ", ";
                    }
                }
                s += categoryList[i].categoryName;
            }
        }
        return s;
    }

    #region accept button Functions
    /// <summary>
    /// The mark toggles only while the accept button is visible, which is the joined but not yet
    /// accepted state, and the button is enabled only while the mark is on.
    /// </summary>
    public void OnAcceptRightMarkClick() {
        if (acceptButton.gameObject.activeSelf) {
            // has marked for accept sequence
            AudioObject.Instance.PlayButtonClick();
            acceptRightMark.SetActive(!acceptRightMark.activeSelf);
            acceptButton.interactable = acceptRightMark.activeSelf;
        }
    }

    /// <summary>
    /// Acceptance is stored under the tournament's key and the popup hides; the next SetData for
    /// this tournament then finds the flag, so the popup closes freely and shows the accepted
    /// state.
    /// </summary>
    public void OnAcceptButtonClick() {
        if (acceptRightMark.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            LocalStorageUtils.storeLocally("TournamentTermsAndConditions" + tournamentID, true);
            hidePopup();
        }
    }
    #endregion
}
