/*
 * Builds a reschedule request for the player's own pairing. Candidate slots go in a left column
 * and chosen slots in a right column, and clicking a slot moves it across. A reason comes from a
 * predefined row or from typed text, the two clearing each other. Views in both columns and in the
 * reason list are pooled: hidden entries are reused before new ones are cloned from entry 0.
 * SetData must run before any click handler, because it stores the tournament, pairing and reason
 * data they read. A countdown closes the popup when the change window runs out.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TimeslotChangeRequestPopup : BasePopup
{
    [SerializeField] private Text category = null;
    [SerializeField] private Text currentTimeslot = null;

    [SerializeField] private CountDownTimer changeWithin = null;

    [SerializeField] private List<TimeSlotView> leftTimeSlot = null;
    [SerializeField] private List<TimeSlotView> rightTimeSlot = null;

    [SerializeField] private List<ArbiterPredefinedMessage> predefinedMessageList;
    [SerializeField] private TMPro.TMP_InputField customMessageInput = null;

    private Messages.AvailableTimeSlotResponse timeSlotResponse;
    private Messages.TournamentItem tournamentItem;
    private Messages.TournamentInfo tournamentInfo;
    private Messages.PairingItem myPairingItem;
    private Messages.TimeslotChangeRequestReasonList reasonList;

    /// <summary>
    /// The fields are assigned first because setTimeSlotData and canChooseValue read
    /// tournamentItem, tournamentInfo and myPairingItem, and setReasonList reads reasonList.
    /// </summary>
    public void SetData(Messages.AvailableTimeSlotResponse timeSlotResponse, Messages.TimeslotChangeRequestReasonList reasonList, Messages.TournamentItem tournamentItem, Messages.TournamentInfo tournamentInfo, 
        Messages.PairingItem myPairingItem, List<Messages.PairingItem> categoryPairingList)
    {
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        this.myPairingItem = myPairingItem;
        this.reasonList = reasonList;
        setTimeSlotData(timeSlotResponse, categoryPairingList);
        setReasonList();

        int length = this.tournamentInfo.categoryList.Count;
        for (int i = 0; i < length; ++i)
        {
            if (this.tournamentInfo.categoryList[i].categoryID == this.myPairingItem.categoryID)
            {
                category.text = this.tournamentInfo.categoryList[i].categoryName;
                break;
            }
        }

        HeaderText = "Request for Reschedule";
        // The current slot is stored as minutes after the lobby start time and shown in 12-hour
        // form with an AM/PM designator.
        currentTimeslot.text = TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mmtt");

        long curTick = DateTime.Now.Ticks;
        // Tick differences divided by 10000 give milliseconds. Example: gameStartsIn 3,600,000,
        // 300,000 ms since the pairing arrived and timeSlotChangeBefore 15 give 3,600,000 -
        // 300,000 - 900,000 = 2,400,000 ms (40 minutes) left to request a change.
        long timeDiffMilli = (curTick - TournamentLobbyController.Instance.PairingReceivedTime) / 10000;
        long countDownValue = myPairingItem.gameStartsIn - timeDiffMilli - (tournamentInfo.timeSlotChangeBefore * 60000L);
        changeWithin.CountdownTimeInMilli = countDownValue;
        changeWithin.SetCallback(() =>
        {
            hidePopup();
        });
        changeWithin.StartCountdown();
    }

    private void setTimeSlotData(Messages.AvailableTimeSlotResponse receivedTimeSlots, List<Messages.PairingItem> categoryPairingList)
    {
        hideAllTimeSlots();
        timeSlotResponse = receivedTimeSlots;
        // The whole-minute game duration is doubled, or quadrupled when the template has an
        // increment. For example, 600,000 ms with an increment gives 10 * 4 = 40 minutes of
        // spacing required around other games.
        int gameTimeThreshold = (int)(tournamentItem.template.duration / 60000)
            * ((tournamentItem.template.incrementTime > 0) ? 4 : 2);
        DateTime startTime = TournamentLobbyController.Instance.StartTime;
        DateTime endTime = TournamentLobbyController.Instance.EndTime;
        // The response start time is read as HHMM on the lobby start date, so 1430 becomes 14:30.
        DateTime argStart = new DateTime(startTime.Year, startTime.Month, startTime.Day, timeSlotResponse.startTime / 100, timeSlotResponse.startTime % 100, 0);

        // One slot per slotDifference across the lobby span, both ends included. From 10:00 to
        // 12:00 with slotDifference 30, 120 / 30 + 1 = 5 slots at offsets 0, 30, 60, 90 and 120
        // minutes.
        int showCount = (int)(((endTime.Ticks - startTime.Ticks) / 10000) / (tournamentInfo.slotDifference * 60000L)) + 1, existingCount = leftTimeSlot.Count;
        int maxCount = showCount < existingCount ? showCount : existingCount;

        for (int i = 0; i < maxCount; ++i)
        {
            int addMin = i * tournamentInfo.slotDifference;
            // Slots before the earliest available time, and the player's current slot, are left
            // hidden by hideAllTimeSlots. The hidden view keeps its position and can later be
            // reused by onRightTimeSlotSelect.
            if (((startTime.AddMinutes(addMin)) >= argStart) && (addMin != myPairingItem.selectedTimeSlot))
            {
                bool canChoose = canChooseValue(addMin, categoryPairingList, gameTimeThreshold);
                leftTimeSlot[i].SetTimeSlot(addMin, canChoose, false, onLeftTimeSlotSelect);
            }
        }

        // Extra slots are cloned from entry 0, which must exist, and are added only when they pass
        // the same filter. Later list positions therefore stop matching i.
        for (int i = existingCount; i < showCount; ++i)
        {
            int addMin = i * tournamentInfo.slotDifference;
            if (((startTime.AddMinutes(addMin)) >= argStart) && (addMin != myPairingItem.selectedTimeSlot))
            {
                bool canChoose = canChooseValue(addMin, categoryPairingList, gameTimeThreshold);
                TimeSlotView slot = Instantiate(leftTimeSlot[0]);
                slot.transform.SetParent(leftTimeSlot[0].transform.parent, false);
                slot.SetTimeSlot(addMin, canChoose, false, onLeftTimeSlotSelect);
                leftTimeSlot.Add(slot);
            }
        }
    }

    private void setReasonList()
    {
        int showCount = reasonList.reasonList.Count, existingCount = predefinedMessageList.Count;
        int maxCount = showCount < existingCount ? showCount : existingCount;

        for (int i = 0; i < maxCount; ++i)
        {
            predefinedMessageList[i].gameObject.SetActive(true);
            predefinedMessageList[i].SetData(reasonList.reasonList[i], onPredefinedReasonClick);
            predefinedMessageList[i].IsSelected = false;
        }

        for (int i = existingCount; i < showCount; ++i)
        {
            ArbiterPredefinedMessage predefinedReason = Instantiate(predefinedMessageList[0], predefinedMessageList[0].transform.parent, false);
            predefinedReason.SetData(reasonList.reasonList[i], onPredefinedReasonClick);
            predefinedReason.IsSelected = false;
            predefinedMessageList.Add(predefinedReason);
        }

        for (int i = showCount; i < existingCount; ++i)
        {
            predefinedMessageList[i].IsSelected = false;
            predefinedMessageList[i].gameObject.SetActive(false);
        }
    }

    private void onPredefinedReasonClick(ArbiterPredefinedMessage selectedOption)
    {
        customMessageInput.text = "";
        foreach (ArbiterPredefinedMessage option in predefinedMessageList)
        {
            option.IsSelected = selectedOption.Equals(option);
        }
    }

    /// <summary>
    /// Entering non-blank text clears every predefined selection. Together with
    /// onPredefinedReasonClick, this keeps the reason coming from one source at a time.
    /// </summary>
    public void OnCustomMessageEnter(string message)
    {
        if (!string.IsNullOrWhiteSpace(message))
        {
            foreach (ArbiterPredefinedMessage option in predefinedMessageList)
            {
                option.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// A slot is rejected if it lies strictly within the threshold of the selected slot, or of any
    /// requested slot, of another pairing whose gameStatus is 0. With threshold 40 and another
    /// selected slot at 60, offsets 21 through 99 are rejected, while 20 and 100 are allowed.
    /// </summary>
    private bool canChooseValue(int timeSlotAddMins, List<Messages.PairingItem> categoryPairingList, int gameTimeThreshold)
    {
        int length = categoryPairingList.Count;
        for (int i = 0; i < length; ++i)
        {
            if (!categoryPairingList[i].Equals(myPairingItem) && (0 == categoryPairingList[i].gameStatus))
            {
                if ((timeSlotAddMins > (categoryPairingList[i].selectedTimeSlot - gameTimeThreshold))
                && (timeSlotAddMins < (categoryPairingList[i].selectedTimeSlot + gameTimeThreshold)))
                {
                    return false;
                }

                int reqTimeSlotListLength = categoryPairingList[i].requestedTimeSlotList.Count;
                for (int j = 0; j < reqTimeSlotListLength; ++j)
                {
                    if ((timeSlotAddMins > (categoryPairingList[i].requestedTimeSlotList[j] - gameTimeThreshold))
                    && (timeSlotAddMins < (categoryPairingList[i].requestedTimeSlotList[j] + gameTimeThreshold)))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    private void onLeftTimeSlotSelect(object data)
    {
        TimeSlotView selectedTimeSlot = (TimeSlotView)data;

        int showCount = rightTimeSlot.Count, selectedCount = 0;
        for (int i = 0; i < showCount; ++i)
        {
            if (rightTimeSlot[i].gameObject.activeSelf)
            {
                ++selectedCount;
            }
        }

        // Only active right-column views count as selections, so hidden pooled views do not use up
        // the numOfSelTimeSlot limit.
        if (selectedCount >= tournamentInfo.numOfSelTimeSlot)
        {
            Toast.Instance.ShowToast("Maximum " + tournamentInfo.numOfSelTimeSlot + " can be selected.", 2, Toast.DisplayPosition.Middle);
            return;
        }

        TimeSlotView rightSlot = null;
        for (int i = 0; i < showCount; ++i)
        {
            if (!rightTimeSlot[i].gameObject.activeSelf)
            {
                rightSlot = rightTimeSlot[i];
                break;
            }
        }

        if (rightSlot == null)
        {
            rightSlot = Instantiate(rightTimeSlot[0]);
            rightSlot.transform.SetParent(rightTimeSlot[0].transform.parent, false);
            rightTimeSlot.Add(rightSlot);
        }

        rightSlot.SetTimeSlot(selectedTimeSlot.TimeSlotValue, true, true, onRightTimeSlotSelect);
        // Sorting the list and then resetting sibling indices makes the on-screen order follow
        // ascending slot minutes. SelectedTimeSlots relies on the list order.
        rightTimeSlot.Sort(sortTimeSlot);
        showCount = rightTimeSlot.Count;
        for (int i = 0; i < showCount; ++i)
        {
            rightTimeSlot[i].transform.SetSiblingIndex(i);
        }

        // The left view is hidden rather than removed, so onRightTimeSlotSelect can find it again
        // by value.
        selectedTimeSlot.gameObject.SetActive(false);
    }

    private void onRightTimeSlotSelect(object data)
    {
        TimeSlotView selectedTimeSlot = (TimeSlotView)data;

        int showCount = leftTimeSlot.Count;
        TimeSlotView leftSlot = null;
        for (int i = 0; i < showCount; ++i)
        {
            // The search matches by value whether or not the view is active, so a slot moved right
            // normally returns to its own left view. A new left view is placed only if none
            // matches.
            if (leftTimeSlot[i].TimeSlotValue == selectedTimeSlot.TimeSlotValue)
            {
                leftSlot = leftTimeSlot[i];
                break;
            }
        }

        if (leftSlot == null)
        {
            for (int i = 0; i < showCount; ++i)
            {
                if (!leftTimeSlot[i].gameObject.activeSelf)
                {
                    leftSlot = leftTimeSlot[i];
                    break;
                }
            }

            if (leftSlot == null)
            {
                leftSlot = Instantiate(leftTimeSlot[0]);
                leftSlot.transform.SetParent(leftTimeSlot[0].transform.parent, false);
                leftTimeSlot.Add(leftSlot);
            }

            leftSlot.SetTimeSlot(selectedTimeSlot.TimeSlotValue, true, false, onLeftTimeSlotSelect);
            leftTimeSlot.Sort(sortTimeSlot);
            showCount = leftTimeSlot.Count;
            for (int i = 0; i < showCount; ++i)
            {
                leftTimeSlot[i].transform.SetSiblingIndex(i);
            }
        }

        leftSlot.SetTimeSlot(selectedTimeSlot.TimeSlotValue, true, false, onLeftTimeSlotSelect);
        selectedTimeSlot.gameObject.SetActive(false);
    }

    private int sortTimeSlot(TimeSlotView timeSlot1, TimeSlotView timeSlot2)
    {
        return timeSlot1.TimeSlotValue.CompareTo(timeSlot2.TimeSlotValue);
    }

    /// <summary>
    /// Both columns are cleared before being refilled, so neither candidates nor choices from an
    /// earlier SetData stay visible.
    /// </summary>
    private void hideAllTimeSlots()
    {
        int showCount = leftTimeSlot.Count;
        for (int i = 0; i < showCount; ++i)
        {
            leftTimeSlot[i].gameObject.SetActive(false);
        }

        showCount = rightTimeSlot.Count;
        for (int i = 0; i < showCount; ++i)
        {
            rightTimeSlot[i].gameObject.SetActive(false);
        }
    }

    public void OnRequestOpponentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<int> selRequestedSlot = SelectedTimeSlots;
        if (selRequestedSlot.Count > 0)
        {
            string reasonMessage = "";
            foreach (ArbiterPredefinedMessage option in predefinedMessageList)
            {
                if (option.IsSelected)
                {
                    reasonMessage = option.MessageText;
                    break;
                }
            }

            if (string.IsNullOrEmpty(reasonMessage))
            {
                if (string.IsNullOrWhiteSpace(customMessageInput.text))
                {
                    Toast.Instance.ShowToast("Please select a reason for reschedule.", 3, Toast.DisplayPosition.Bottom);
                    return;
                }
                reasonMessage = customMessageInput.text.Trim();
            }

            // The round is read at the same index as the matching category, which assumes
            // categoryList and currentCategoryRound run in parallel. It stays 0 if no category
            // matches.
            int currentRound = 0;
            int length = tournamentInfo.categoryList.Count;
            for (int i = 0; i < length; ++i)
            {
                if (tournamentInfo.categoryList[i].categoryID == myPairingItem.categoryID)
                {
                    currentRound = tournamentItem.currentCategoryRound[i];
                    break;
                }
            }

            TimeSlotChangeRequest request = new TimeSlotChangeRequest();
            request.tID = tournamentItem.tID;
            request.tableNumber = myPairingItem.tableNumber;
            request.boardNumber = myPairingItem.boardNumber;
            request.currentRound = currentRound;
            request.requestedSlotList = selRequestedSlot;
            request.requestedPlayerID = PlayerInfo.Instance.playerId;
            request.categoryID = myPairingItem.categoryID;
            request.requestReason = reasonMessage;
            MessageHandler.Instance.SendMessage(request, true, 1);

            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            infoPopup.SetMessage("Request Success", "Please wait for your opponent to accept.", "Okay");
            infoPopup.showPopup();

            // After sending, the pairing list is requested again, and any open response or
            // requested-slot popups are closed so they don't show outdated request state.
            TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
            if (PrefabHandler.Instance.HasInstantiatedPrefab<TimeslotChangeResponsePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(null, true).hidePopup();
            }

            if (PrefabHandler.Instance.HasInstantiatedPrefab<RequestedTimeSlotDisplayPopup>())
            {
                if (PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>(null, true).IsOpen)
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>(null, true).hidePopup();
                }
            }

            hidePopup();
        }
        else
        {
            Toast.Instance.ShowToast("Please select time slots to request.", 3, Toast.DisplayPosition.Bottom);
        }
    }

    /// <summary>
    /// Values of the active right-column views, in ascending order kept by the sort in
    /// onLeftTimeSlotSelect. Hiding a view does not disturb the order of the rest.
    /// </summary>
    private List<int> SelectedTimeSlots
    {
        get
        {
            int showCount = rightTimeSlot.Count;
            List<int> ret = new List<int>();
            for (int i = 0; i < showCount; ++i)
            {
                if (rightTimeSlot[i].gameObject.activeSelf)
                {
                    ret.Add(rightTimeSlot[i].TimeSlotValue);
                }
            }
            return ret;
        }
    }
}
