/*
 * Shows the date range for a selected player's practice games and lists the games the server
 * returns for that range. The range starts as the last seven days. Each date label opens a shared
 * date picker. A confirmed change to either end keeps the range ordered and asks studentWarPopup
 * to request data again for the stored player. SendPracticeGameRequest builds the request from the
 * current range and player id. The reply then arrives through OnPracticeGameResponse, which fills
 * completedGamesList.
 */
using CommonLib;
using Messages;
using System;
using TMPro;
using UnityEngine;
public class StudentPracticeGames : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI practiceFromDateText;
    [SerializeField]
    private TextMeshProUGUI practiceToDateText;
    [SerializeField]
    private WarsScrollPanel completedGamesList;
    [SerializeField]
    private StudentWarPopup studentWarPopup;
    /// <summary>
    /// Both range ends keep their time of day from DateTime.Now or from the picker. Only their
    /// calendar date is compared when deciding whether to send a new request.
    /// </summary>
    private DateTime fromDateTime;
    private DateTime toDateTime;
    private const string PRACTICE_GAME_DATE_FORMAT = "dd MMM, yyyy";
    private long currentSelectedPlayer;
	private void Awake() {
        // The list is set up for another player's completed games, with its arrow hidden, before
        // any data arrives.
        completedGamesList.SetPanelType(MessageDataConstants.WarsListType.OthersCompletedWars);
        completedGamesList.DisableArrow = true;

        toDateTime = DateTime.Now;
        fromDateTime = toDateTime.AddDays(-7);
        resetToAndFromDate();
    }
    public void OnPracticeGameResponse(PracticeGameResponse practiceGameResponse) {
        // The suffix is built from the labels rather than the DateTime fields, so it matches the
        // text on screen, for example " between 01 Mar, 2024 and 08 Mar, 2024".
        string dateRangeText = " between " + practiceFromDateText.text + " and " + practiceToDateText.text;
        completedGamesList.SetWarsList(practiceGameResponse.practiceGameList, "", dateRangeText);
    }
    public void SendPracticeGameRequest() {
        PracticeGameRequest practiceGameRequest = new PracticeGameRequest();
        // SetSelectedPlayerId must have been called first, or the player id is the default 0.
        practiceGameRequest.selectedPlayerID = currentSelectedPlayer;
        practiceGameRequest.startDate = Utilities.ConvertDateToJavaDate(fromDateTime);
        practiceGameRequest.endDate = Utilities.ConvertDateToJavaDate(toDateTime);
        MessageHandler.Instance.SendMessage(practiceGameRequest, true, 1f);
    }

    /// <summary>
    /// Rewrites both labels together. It is used wherever either end has moved the other.
    /// </summary>
    private void resetToAndFromDate() {
        practiceToDateText.text = toDateTime.ToString(PRACTICE_GAME_DATE_FORMAT);
        practiceFromDateText.text = fromDateTime.ToString(PRACTICE_GAME_DATE_FORMAT);
    }

    public void SetSelectedPlayerId(long playerId) {
        currentSelectedPlayer = playerId;
    }
    public void OnClickFrom() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.showPopup(0f);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        dateSelection.SetYearRange(DateTime.Now.Year - 5, DateTime.Now.Year);
        // The confirm callback only closes the picker when the date is accepted. A date later than
        // now shows an error popup and leaves the picker open with the old range untouched.
        dateSelection.SetMiscellaneousData("Select practice game Range start year", "Okay", () => {
            if (dateSelection.GetSelectedInDateTime > DateTime.Now) {
                InformationPopup tempPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                tempPopup.SetMessage("Error", "You cannot set later date", "Okay");
                tempPopup.showPopup(0f);
            }
            else {
                DateTime selectedDate = dateSelection.GetSelectedInDateTime;
                // Only day, month and year are compared, so confirming the same calendar date
                // sends no request.
                bool hasDateChanged = fromDateTime.Day != selectedDate.Day || fromDateTime.Month != selectedDate.Month || fromDateTime.Year != selectedDate.Year;
                fromDateTime = selectedDate;
                // Keeps from no later than to. For example, choosing 10 Mar when to is 5 Mar moves
                // to to 10 Mar as well, so both labels are refreshed.
                if (fromDateTime > toDateTime) {
                    toDateTime = fromDateTime;
                    resetToAndFromDate();
                }
                else {
                    practiceFromDateText.text = fromDateTime.ToString(PRACTICE_GAME_DATE_FORMAT);
                }
                dateSelection.hidePopup();
                if (hasDateChanged) {
                    studentWarPopup.SendRequestForPlayerId(currentSelectedPlayer);
                }
            }
        }, "", null);
        // The picker is preloaded with the current start date after the callback is set.
        dateSelection.SetDateData1(fromDateTime.ToString("dd"), fromDateTime.ToString("MMM"), fromDateTime.ToString("yyyy"));
    }

    public void OnClickTo() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.showPopup(0f);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        dateSelection.SetYearRange(DateTime.Now.Year - 5, DateTime.Now.Year);
        dateSelection.SetMiscellaneousData("Select practice game Range start year", "Okay", () => {
            if (dateSelection.GetSelectedInDateTime > DateTime.Now) {
                InformationPopup tempPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                tempPopup.SetMessage("Error", "You cannot set later date", "Okay");
                tempPopup.showPopup(0f);
            }
            else {
                DateTime selectedDate = dateSelection.GetSelectedInDateTime;
                bool hasDateChanged = toDateTime.Day != selectedDate.Day || toDateTime.Month != selectedDate.Month || toDateTime.Year != selectedDate.Year;
                toDateTime = selectedDate;
                // Mirror of OnClickFrom: an end date before the start pulls the start back to it,
                // so the range never inverts.
                if (toDateTime < fromDateTime) {
                    fromDateTime = toDateTime;
                    resetToAndFromDate();
                }
                else {
                    practiceToDateText.text = toDateTime.ToString(PRACTICE_GAME_DATE_FORMAT);
                }
                dateSelection.hidePopup();
                if (hasDateChanged) {
                    studentWarPopup.SendRequestForPlayerId(currentSelectedPlayer);
                }
            }
        }, "", null);
        dateSelection.SetDateData1(toDateTime.ToString("dd"), toDateTime.ToString("MMM"), toDateTime.ToString("yyyy"));
    }
}
