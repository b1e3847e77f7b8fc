/*
 * Shows the player's requested time changes for one pairing: the current slot, the reason, and
 * each requested slot in a pool of TimeSlotView rows. SetData sizes the popup to the slot count
 * and shows a counter-time button only while the change window is open. The button handlers either
 * ask the lobby controller for available slots, or, after confirmation, cancel the requests and
 * reload the current round's pairings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class RequestedTimeSlotDisplayPopup : BasePopup
{
    [SerializeField] private Text currentTimeSlotText = null;
    [SerializeField] private Text requestReasonText = null;
    [SerializeField] private List<TimeSlotView> timeSlotList = null;
    [SerializeField] private GameObject counterTimeButton = null;

    private PairingItem myPairingItem;

    const int BASE_HEIGHT = 620;
    const int INCREMENT_HEIGHT = 100;

    public void SetData(TournamentInfo tournamentInfo, PairingItem myPairingItem)
    {
        this.myPairingItem = myPairingItem;
        int categoryCount = tournamentInfo.categoryList.Count;
        for (int i = 0; i < categoryCount; ++i)
        {
            if (tournamentInfo.categoryList[i].categoryID == this.myPairingItem.categoryID)
            {
                HeaderText = tournamentInfo.categoryList[i].categoryName + " - Requested Time";
                break;
            }
        }

        // Slot values are minute offsets from the tournament start time.
        currentTimeSlotText.text = TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mmtt");
        requestReasonText.text = "Reason : <color=#F9DE77>" + myPairingItem.requestReason + "</color>";

        hideAll();
        DateTime tournamentStartTime = TournamentLobbyController.Instance.StartTime;
        int timeSlotCount = myPairingItem.requestedTimeSlotList.Count;
        int holderCount = timeSlotList.Count;
        int count = timeSlotCount <= holderCount ? timeSlotCount : holderCount;
        for (int i = 0; i < count; ++i)
        {
            timeSlotList[i].SetTimeSlot(myPairingItem.requestedTimeSlotList[i], true);
        }

        // Extra slots clone the first view into the same parent, so the serialized list must hold
        // at least one view.
        for (int i = holderCount; i < timeSlotCount; ++i)
        {
            TimeSlotView newRow = Instantiate<TimeSlotView>(timeSlotList[0]);
            newRow.transform.SetParent(timeSlotList[0].transform.parent, false);
            newRow.SetTimeSlot(myPairingItem.requestedTimeSlotList[i], true);
            timeSlotList.Add(newRow);
        }

        // Slots sit two per row. Five slots give 620 + 2 × 100 = 820, one or two give 620, and
        // zero give 520.
        int height = BASE_HEIGHT + ((timeSlotCount + 1) / 2 - 1) * INCREMENT_HEIGHT;
        popupSize.y = height;
        updateView();

        DateTime currTime = System.DateTime.Now;
        // Ticks are 100 ns, so dividing by 10000 gives the milliseconds elapsed since the pairing
        // arrived. Example: gameStartsIn 1,800,000, 300,000 elapsed and timeSlotChangeBefore 15
        // leave 1,800,000 - 300,000 - 900,000 = 600,000. That is above the 10-second threshold, so
        // the button shows.
        long currTimeMilliseconds = (currTime.Ticks - TournamentLobbyController.Instance.PairingReceivedTime) / 10000;
        long roundStartsInTime = myPairingItem.gameStartsIn - currTimeMilliseconds - tournamentInfo.timeSlotChangeBefore * 60 * 1000;
        counterTimeButton.SetActive(roundStartsInTime > 10000);
    }

    private void hideAll()
    {
        int i = 0;
        int count = timeSlotList.Count;
        for (; i < count; ++i)
        {
            timeSlotList[i].gameObject.SetActive(false);
        }
    }

    public void OnChangeTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.RequestAvailableSlotList();
    }

    public void OnCancelTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetMessage("Are you sure?", "Do you want to cancel your Time Change Requests?");
        popup.SetCallback(() =>
        {
            TournamentLobbyController.Instance.SendCancelTimeSlotRequests();
            popup.hidePopup();
            hidePopup();
            TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
        }, popup.hidePopup);
        popup.showPopup();
    }
}
