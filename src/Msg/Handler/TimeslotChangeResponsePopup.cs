/*
 * Shows another player's request to move a shared game to one of several time slots, and sends
 * back the local player's answer. SetData finds the pairing the request is about and fills the
 * labels. It fills one TimeSlotView per requested slot, disables slots that clash with the
 * player's other pending games, highlights the first free one and sizes the popup. Accepting sends
 * a TimeSlotChangeResponse at once. Rejecting first asks the lobby for reasons, and the reply
 * comes back through OnRejectReasonResponse, whose reason popup sends the rejection. Each response
 * then refreshes the round's pairings and hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TimeslotChangeResponsePopup : BasePopup
{
    [SerializeField] private Text categoryValueText = null;
    [SerializeField] private Text opponentHeaderText = null;
    [SerializeField] private Text opponentValueText = null;
    [SerializeField] private Text reasonValueText = null;
    [SerializeField] private Text currentTimeSlotText = null;
    [SerializeField] private Text acceptNewTimeSlotText = null;
    [SerializeField] private Text keepCurrentTimeSlotText = null;

    [SerializeField] private List<TimeSlotView> timeSlotList = null;

    [SerializeField] private GameObject counterTimeButton = null;

    private CommonUtils.GenericCallback onSelectCallback;
    private Messages.TimeSlotChangeRequest slotChangeRequest;
    private Messages.PairingItem myPairingItem;
    private int selectedSlot;

    private const int BASE_HEIGHT = 775;
    private const int INCREMENT_HEIGHT = 100;

    public bool SetData(Messages.TimeSlotChangeRequest slotChangeRequest, Messages.TournamentItem tournamentItem, 
        Messages.TournamentInfo tournamentInfo, List<Messages.PairingItem> myAllPairings, CommonUtils.GenericCallback callback)
    {
        this.slotChangeRequest = slotChangeRequest;
        onSelectCallback = callback;
        // The first pairing whose category matches the request becomes myPairingItem, which later
        // code reads for the category, the current slot and the opponents.
        int allPairingLength = myAllPairings.Count;
        for (int i = 0; i < allPairingLength; ++i)
        {
            if (slotChangeRequest.categoryID == myAllPairings[i].categoryID)
            {
                myPairingItem = myAllPairings[i];
                break;
            }
        }

        int length = tournamentInfo.categoryList.Count;
        string categoryName = "";
        for (int i = 0; i < length; ++i)
        {
            if (tournamentInfo.categoryList[i].categoryID == myPairingItem.categoryID)
            {
                categoryName = tournamentInfo.categoryList[i].categoryName;
                break;
            }
        }

        HeaderText = "Time Change Request";
        // Both labels show the slot the game holds now, the one kept if the request is turned
        // down.
        currentTimeSlotText.text = keepCurrentTimeSlotText.text =
            TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mmtt");

        string tempOpponentName = getOpponentsName();
        categoryValueText.text = categoryName;
        // A comma in the joined name list means more than one opponent, so the header becomes
        // plural.
        opponentHeaderText.text = "Opponent" + ((tempOpponentName.Contains(',')) ? "s" : "") + " :";
        opponentValueText.text = tempOpponentName;
        reasonValueText.text = slotChangeRequest.requestReason;

        hideAll();
        DateTime startTime = TournamentLobbyController.Instance.StartTime;
        // This gives the gap in minutes a slot must keep from other games: duration in ms divided
        // by 60000, times 4 with an increment or 2 without. A 600000 ms game gives 20, or 40 with
        // an increment.
        int gameTimeThreshold = (int)(tournamentItem.template.duration / 60000)
            * ((tournamentItem.template.incrementTime > 0) ? 4 : 2);
        int showCount = slotChangeRequest.requestedSlotList.Count, inactiveCount = timeSlotList.Count;
        // The views already in the list take the first maxCount slots, and any further slots get
        // new views in the next loop.
        int maxCount = showCount < inactiveCount ? showCount : inactiveCount;

        TimeSlotView selectTimeSlot = null;
        for (int i = 0; i < maxCount; ++i)
        {
            bool canChoose = canChooseValue(slotChangeRequest.requestedSlotList[i], myAllPairings, gameTimeThreshold);
            timeSlotList[i].SetTimeSlot(slotChangeRequest.requestedSlotList[i], canChoose, false, onTimeSlotSelect);

            if((selectTimeSlot == null) && canChoose)
            {
                selectTimeSlot = timeSlotList[i];
            }
        }

        for (int i = inactiveCount; i < showCount; ++i)
        {
            bool canChoose = canChooseValue(slotChangeRequest.requestedSlotList[i], myAllPairings, gameTimeThreshold);
            // Extra views are cloned from the first view into the same parent and appended to the
            // list, so hideAll and onTimeSlotSelect reach them on later calls. This needs at least
            // one view in the serialized list.
            TimeSlotView slot = Instantiate(timeSlotList[0]);
            slot.transform.SetParent(timeSlotList[0].transform.parent, false);
            slot.SetTimeSlot(slotChangeRequest.requestedSlotList[i], canChoose, false, onTimeSlotSelect);
            timeSlotList.Add(slot);

            if ((selectTimeSlot == null) && canChoose)
            {
                selectTimeSlot = slot;
            }
        }

        // Slots sit two per row, so integer math adds one increment per row past the first. Five
        // slots give (6/2 - 1) * 100 + 775 = 975, and one or two slots give 775.
        float popupHeight = BASE_HEIGHT + ((showCount + 1) / 2 - 1) * INCREMENT_HEIGHT;
        popupSize.y = popupHeight;
        updateView();
        // With no choosable slot nothing is highlighted, and the rejection flow starts at once.
        // The method then returns false.
        if(selectTimeSlot != null)
        {
            onTimeSlotSelect(selectTimeSlot);
        }
        else
        {
            sendSlotChangeResponse(false);
        }

        DateTime curDate = DateTime.Now;
        long curTick = curDate.Ticks;
        // Ticks are 100 ns, so dividing by 10000 gives the milliseconds since the pairing arrived.
        // The cutoff minutes are also taken off. With 600000 to start, 60000 elapsed and a
        // 5-minute cutoff, 240000 remains, so the counter-offer button shows because more than 10
        // s are left.
        long timeDiffMilli = (curTick - TournamentLobbyController.Instance.PairingReceivedTime) / 10000;
        long countDownValue = myPairingItem.gameStartsIn - timeDiffMilli - (tournamentInfo.timeSlotChangeBefore * 60000L);
        counterTimeButton.SetActive(countDownValue > 10000);
        return (selectTimeSlot != null);
    }

    /// <summary>
    /// A slot clashes when it lies strictly within the threshold of another pending pairing
    /// (gameStatus 0), either its chosen slot or any slot it has requested. The pairing being
    /// answered is skipped. With threshold 20 and another game at 60, slots 41 to 79 are blocked,
    /// and 40 and 80 are allowed.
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

    private void hideAll()
    {
        // All views are hidden, clones from earlier calls too, and only those SetTimeSlot fills
        // are shown again.
        int showCount = timeSlotList.Count;
        for (int i = 0; i < showCount; ++i)
        {
            timeSlotList[i].gameObject.SetActive(false);
        }
    }

    private void onTimeSlotSelect(object selected)
    {
        TimeSlotView clickSel = (TimeSlotView)selected;
        int showCount = timeSlotList.Count;
        for (int i = 0; i < showCount; ++i)
        {
            // Clearing every highlight first leaves one selected view. Disabled views keep their
            // marker state.
            timeSlotList[i].Deselect();
        }

        clickSel.Select();
        acceptNewTimeSlotText.text = clickSel.TimeSlotText;
        selectedSlot = clickSel.TimeSlotValue;
    }

    public void OnAcceptTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        sendSlotChangeResponse(true);
    }

    public void OnRejectTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        sendSlotChangeResponse(false);
    }

    public void OnCounterTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.RequestAvailableSlotList();
    }

    public PairingItem CurrentPairingItem
    {
        get => myPairingItem;
    }

    private void sendSlotChangeResponse(bool accept)
    {
        if (accept)
        {
            // Accepting runs the caller's callback before the response goes out. Rejecting sends
            // nothing here, because it has to wait for the reason list.
            onSelectCallback?.Invoke();
            sendSlotChangeResponse(true, "");
        }
        else
        {
            TournamentLobbyController.Instance.SendGetTimeSlotChangeRequestReasons(true);
        }
    }

    public void OnRejectReasonResponse(TimeslotChangeRequestReasonList reasonList)
    {
        TimeslotChangeReasonPopup reasonPopup = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeReasonPopup>(PopupLayer.Instance.Layer2, true);
        // The reason popup shows the slot being kept. The chosen reason's ToString becomes the
        // reject text, or an empty string when no reason is chosen.
        reasonPopup.SetData(reasonList, keepCurrentTimeSlotText.text, (selectedReason) =>
        {
            sendSlotChangeResponse(false, selectedReason?.ToString() ?? "");
        });
        reasonPopup.showPopup();
    }

    private void sendSlotChangeResponse(bool accept, string reasonMessage)
    {
        TimeSlotChangeResponse response = new TimeSlotChangeResponse();
        response.tID = slotChangeRequest.tID;
        response.tableNumber = slotChangeRequest.tableNumber;
        response.boardNumber = slotChangeRequest.boardNumber;
        response.currentRound = slotChangeRequest.currentRound;
        // selectedSlot is the last highlighted slot, so a rejection carries it too.
        response.selectedSlot = selectedSlot;
        response.accept = accept;
        response.respondedPlayerID = PlayerInfo.Instance.playerId;
        response.categoryID = myPairingItem.categoryID;
        response.rejectReason = reasonMessage;
        MessageHandler.Instance.SendMessage(response, true, 1);

        // The pairings are requested again so that the lobby shows the outcome.
        TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
        hidePopup();
    }

    public string getOpponentsName()
    {
        if (myPairingItem != null)
        {
            // Names of the team that doesn't hold the local player are joined with ", ", and the
            // last separator is trimmed, so "A, B, " becomes "A, B". If the player is in neither
            // team, or there is no pairing, the result is empty.
            string ret = "";
            int length = myPairingItem.teamAPlayers.Count;
            for (int i = 0; i < length; ++i)
            {
                if (myPairingItem.teamAPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    int opponentLength = myPairingItem.teamBPlayers.Count;
                    for (int j = 0; j < opponentLength; ++j)
                    {
                        ret += myPairingItem.teamBPlayers[j].name + ", ";
                    }
                    return ret.Substring(0, ret.Length - 2);
                }
            }

            length = myPairingItem.teamBPlayers.Count;
            for (int i = 0; i < length; ++i)
            {
                if (myPairingItem.teamBPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    int opponentLength = myPairingItem.teamAPlayers.Count;
                    for (int j = 0; j < opponentLength; ++j)
                    {
                        ret += myPairingItem.teamAPlayers[j].name + ", ";
                    }
                    return ret.Substring(0, ret.Length - 2);
                }
            }
        }
        return "";
    }
}
