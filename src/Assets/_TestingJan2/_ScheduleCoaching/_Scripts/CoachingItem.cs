/*
 * Shows one scheduled coaching session as a list row and routes taps on it. SetData stops the
 * row's timers and fills in the title and date, then picks a layout from the status. An ongoing
 * session counts up from its time taken, a completed one shows a fixed time taken, and any other
 * status counts down to the start and shows the planned duration. Coach and student lines are
 * built by matching the default chat group's members against the session's id lists. OnSearchInput
 * shows or hides the row, and the click handlers send a history or join request or open the
 * session popup, depending on the status.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;
using CommonLib;

public class CoachingItem : MonoBehaviour
{
    /// <summary>
    /// A null value marks the row as free for reuse. ClearData sets it to null, and the owning list
    /// looks for such rows before cloning a new one.
    /// </summary>
    public OnlineScheduleListItem CoachingData { get; private set; }
    [SerializeField] private GameObject completedBG;
    [SerializeField] private Text title;
    [SerializeField] private Text startDate;
    [SerializeField] private Text duration;
    [SerializeField] private RectTransform startDateBG;
    [SerializeField] private CountDownTimer durationCounter;
    [SerializeField] private TextMeshProUGUI coachesList;
    [SerializeField] private TextMeshProUGUI studentsList;
    [SerializeField] private CountDownTimer timeLeftToStart;

    public void SetData(OnlineScheduleListItem listItem, string searchString)
    {
        gameObject.SetActive(true);
        if (durationCounter != null)
        {
            // Rows are reused for different sessions, so any timer started for the previous data
            // is stopped before the new data is applied.
            durationCounter.KillTimer(false);
        }
        if (timeLeftToStart != null)
        {
            timeLeftToStart.KillTimer(false);
        }
        CoachingData = listItem;
        title.text = CoachingData.topic;
        // Formatted as two-digit day, short month name and year, then 12-hour time with AM/PM.
        startDate.text = Utilities.ConvertJavaDateToDateTime(CoachingData.scheduledTime).ToString("dd MMM, yyyy  hh:mm tt");

        if (CoachingData.status == (int)OnlineScheduleListItem.Status.Ongoing)
        {
            completedBG.SetActive(true);
            // In the ongoing and completed layouts the date background is 310 wide with the
            // countdown hidden. The upcoming layout widens it to 465 and shows the countdown.
            ViewUtils.SetWidth(startDateBG, 310);
            timeLeftToStart.gameObject.SetActive(false);
            durationCounter.CountUpTimeInMilli = CoachingData.timeTaken;
            durationCounter.StartCountdown();
        }
        else if (CoachingData.status == (int)OnlineScheduleListItem.Status.Completed)
        {
            completedBG.SetActive(true);
            ViewUtils.SetWidth(startDateBG, 310);
            timeLeftToStart.gameObject.SetActive(false);
            duration.text = Utilities.GetTimeDisplayInHoursAndMins(CoachingData.timeTaken);
        }
        else
        {
            completedBG.SetActive(false);
            ViewUtils.SetWidth(startDateBG, 465);
            timeLeftToStart.gameObject.SetActive(true);
            timeLeftToStart.CountdownTimeInMilli = CoachingData.timeInMilli;
            timeLeftToStart.StartCountdown();
            duration.text = Utilities.GetTimeDisplayInHoursAndMins(CoachingData.timeDuration);
        }

        string coachesListString = "";
        string InvitedListString = "";
        ChatGroup group = SQLConnection.Instance.GetDefaultChatGroup();
        int coachCount = 0;
        int studentCount = 0;
        // Only members of the default chat group can be named here. A member found in both id
        // lists is counted as a coach only, because the coach check runs first.
        foreach (PlayerChat chat in group.membersList)
        {
            if (CoachingData.coachList.Contains(chat.playerId))
            {
                coachCount++;
                coachesListString += (chat.name + ", ");
            }
            else if (CoachingData.invitedPlayers.Contains(chat.playerId))
            {
                studentCount++;
                InvitedListString += (chat.name + ", ");
            }
        }
        // Cuts the trailing ", ". For example "A, B, " with coachCount 2 becomes "Coaches : A, B",
        // and a single coach gives "Coach : A".
        if (coachesListString.Length > 0)
        {
            coachesListString = "Coach" + (coachCount > 1 ? "es" : "") + " : " + coachesListString.Substring(0, coachesListString.Length - 2);
        }
        else
        {
            coachesListString = "No Coaches are Assigned to this Session.";
        }
        if (InvitedListString.Length > 0)
        {
            InvitedListString = "Student" + (studentCount > 1 ? "s" : "") + " : " + InvitedListString.Substring(0, InvitedListString.Length - 2);
        }
        else
        {
            InvitedListString = "No Students are Assigned to this Session.";
        }
        coachesList.text = coachesListString;
        studentsList.text = InvitedListString;
        // Reapplies the current filter, so a row refreshed while a search is active may be hidden
        // again at once.
        OnSearchInput(searchString);
    }

    public void OnSearchInput(string searchString)
    {
        // The labels are searched with their prefixes, so text such as "coach" matches every row.
        // An empty search matches everything, since Contains("") is true. Rows without data are
        // always hidden.
        searchString = searchString.ToLower();
        bool showInList = false;
        if (CoachingData != null)
        {
            showInList = (coachesList.text.ToLower().Contains(searchString) ||
                            studentsList.text.ToLower().Contains(searchString) ||
                            title.text.ToLower().Contains(searchString));
        }
        gameObject.SetActive(showInList);
    }

    public void ClearData()
    {
        CoachingData = null;
        gameObject.SetActive(false);
    }

    public void OnCoachClick()
    {
        // A font size below fontSizeMax means TextMeshPro auto-sizing has shrunk the text to fit.
        // In that case the full list is shown in a 10-second toast; otherwise the tap is handled
        // as a tap on the row.
        if (coachesList.fontSize < coachesList.fontSizeMax)
        {
            AudioObject.Instance.PlayButtonClick();
            Toast.Instance.ShowToast(coachesList.text, 10.0f, Toast.DisplayPosition.Middle);
        }
        else
        {
            OnClick();
        }
    }

    public void OnStudentsClick()
    {
        if (studentsList.fontSize < studentsList.fontSizeMax)
        {
            AudioObject.Instance.PlayButtonClick();
            Toast.Instance.ShowToast(studentsList.text, 10.0f, Toast.DisplayPosition.Middle);
        }
        else
        {
            OnClick();
        }
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (CoachingData.status == (int)OnlineScheduleListItem.Status.Completed)
        {   //  if the session is completed, viewing the history of the session.
            MessageHandler.Instance.SendMessage(new CoachingHistoryViewRequest() { coachingID = CoachingData.coachingID }, true, 1.0f);
        }
        else if (CoachingData.status == (int)OnlineScheduleListItem.Status.Ongoing)
        {   //  if the session is running, joining the session.
            MessageHandler.Instance.SendMessage(new JoinSession() { coachingID = CoachingData.coachingID,
                                                                     joiningPlayer = PlayerInfo.Instance.playerId }, true, 1.0f);
        }
        else
        {   //  opening the create session popup for edit or view
            ValueConstants.PopupState popupState = ValueConstants.PopupState.EditSession;
            // Only a player listed as a coach of the session can edit it; everyone else gets the
            // view-only popup.
            if (!CoachingData.coachList.Contains(PlayerInfo.Instance.playerId))
            {
                popupState = ValueConstants.PopupState.OnlyView;
            }
            BaseController.Instance.OpenCreateCoachingSessionPopup(CoachingData, popupState);
        }
    }
}
