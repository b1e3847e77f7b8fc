/*
 * Lets the user opt one tournament category into the next round's pairing and choose when its
 * games start. SetData works out which round is being paired, takes the default start from the
 * category schedule and turns the check on. The date picker only accepts times that are not in the
 * past. FillDoPairingData adds this category's round, id and minute offset to lists owned by the
 * caller, but only while the check is on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using Messages;
using CommonLib;

public class PairingTimePanel : MonoBehaviour {

    [SerializeField]
    private GameObject doPairingHolder, doPairingCheckMark;
    [SerializeField]
    private TMP_Text doPairingText;
    [SerializeField]
    private RectTransform gameTimeHolder;
    [SerializeField]
    private TMP_Text gameTimeText;
    [SerializeField]
    private GameObject timeBlocker;

    private DateTime gameDateTime;
    TournamentCategory category;
    private bool isFirstRoundPairing;

    public void SetData(TournamentCategory category, bool showDoPairingButton, bool isFirstRoundPairing) {
        this.category = category;
        this.isFirstRoundPairing = isFirstRoundPairing;
        float heightToCut = 0;
        if (!showDoPairingButton) {
            doPairingHolder.SetActive(false);
            // With the button hidden, the time holder moves to x 0 to fill its place.
            ViewUtils.SetXPos(gameTimeHolder, 0);
        }
        // Round numbers start at 1. For example, currentRound 2 gives round 3, the label "Do 3rd
        // Round Pairing", and roundsTime[2].
        int roundNo = isFirstRoundPairing ? 1 : category.currentRound + 1;
        doPairingText.text = "Do " + getRoundNumberString(roundNo) + " Round\nPairing";
        // defaultStartTime is in minutes and is converted to milliseconds (×60000) before being
        // added to the round's millisecond timestamp.
        gameDateTime = Utilities.GetDateTime(category.roundsTime[roundNo - 1] + category.defaultStartTime * 60000L);
        // If the scheduled time has already passed, it is replaced with a value from
        // Utilities.GetNearestDateTime.
        if (gameDateTime < DateTime.Now) {
            gameDateTime = Utilities.GetNearestDateTime(5, 3);
        }
        gameTimeText.text = gameDateTime.ToString("dd-MMM-yyyy hh:mm tt");
        ViewUtils.SetHeight(transform, ((RectTransform)transform).rect.height - heightToCut);
        doPairingCheckMark.SetActive(true);
        timeBlocker.SetActive(false);
    }

    /// <summary>
    /// Numbers from 10 to 19 keep "th". For example, 11 gives "11th", and 22 has tens digit 2 and
    /// last digit 2, so it gives "22nd".
    /// </summary>
    private string getRoundNumberString(int roundNo) {
        int lastDigit = roundNo % 10;
        int tenDigit = roundNo / 10;
        string suffix = "th";
        if(tenDigit != 1) {
            if (lastDigit == 1) {
                suffix = "st";
            } else if (lastDigit == 2) {
                suffix = "nd";
            } else if (lastDigit == 3) {
                suffix = "rd";
            }
        }
        return roundNo + suffix;
    }

    public void OnDoPairingCheckClick() {
        AudioObject.Instance.PlayButtonClick();
        doPairingCheckMark.SetActive(!doPairingCheckMark.activeSelf);
        // The blocker covers the time control while pairing is unchecked.
        timeBlocker.SetActive(!doPairingCheckMark.activeSelf);
    }

    public void OnGameTimeClick() {
        AudioObject.Instance.PlayButtonClick();
        string title = "Select the Game Start Time";
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        dateSelection.SetYearRange(DateTime.Now.Year, DateTime.Now.Year + 1);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        dateSelection.SetMiscellaneousData(title, "Select", () => {
            // A past selection shows a toast and keeps the picker open.
            if (dateSelection.GetSelectedInDateTime < DateTime.Now) {
                Toast.Instance.ShowToast("You cannot select past time to start the games.", 5.0f, Toast.DisplayPosition.Middle);
                return;
            }
            gameDateTime = dateSelection.GetSelectedInDateTime;
            gameTimeText.text = gameDateTime.ToString("dd-MMM-yyyy hh:mm tt");
            dateSelection.hidePopup();
        }, "");
        dateSelection.SelectDateTime(gameDateTime);
        dateSelection.showPopup();
    }

    public void FillDoPairingData(List<int> categoryCurrentRound, List<int> categoryIdList, List<int> timeInMinsList) {
        if (doPairingCheckMark.activeSelf) {
            // This is a zero-based index into roundsTime for the round being paired, matching
            // roundNo - 1 in SetData.
            int currentRound = isFirstRoundPairing ? 0 : category.currentRound;
            categoryCurrentRound.Add(isFirstRoundPairing ? 1 : category.currentRound + 1);
            categoryIdList.Add(this.category.categoryID);
            DateTime roundDate = Utilities.GetDateTime(this.category.roundsTime[currentRound]);
            // The offset is measured from the round's scheduled time without defaultStartTime, and
            // the cast drops any fraction. For example, a round at 10:00 with a chosen start of
            // 10:30 gives 30.
            int startTime = (int)((this.gameDateTime - roundDate).TotalMinutes);
            timeInMinsList.Add(startTime);
        }
    }
}
