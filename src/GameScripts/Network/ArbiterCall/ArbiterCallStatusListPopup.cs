/*
 * Arbiter dashboard with three tabs: pending call requests, ongoing calls and boards with call
 * history. SetData walks every pairing in the tournament and places copies of it into the three
 * lists using the ArbiterCallData store, then sorts them and passes them to the TournamentPairing
 * views together with the team list. Afterwards the On... handlers apply live updates to single
 * rows, looking the board up in the stored pairingList, so SetData must have run first. Tab badges
 * are refreshed from ArbiterCallData after each update, and hidePopup clears the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;
using UnityEngine.UI;

public class ArbiterCallStatusListPopup : BasePopup
{
    [SerializeField]
    private InputField searchInputField;
    [SerializeField]
    private BottomBarButtonsLayout bottomBar;
    [SerializeField]
    private TournamentPairing callRequestList;
    [SerializeField]
    private TournamentPairing onGoingCallsList;
    [SerializeField]
    private TournamentPairing completedCallsList;
    [SerializeField]
    private ArbiterCallBoardHistoryView detailedHistoryView;

    [SerializeField]
    private List<Transform> historyPanelList;

    protected override void Awake()
    {
        // In portrait layout the side padding is reduced to 5 before the base Awake is called.
        if(!GlobalData.Instance.IsLandscape)
        {
            paddingLeft = 5;
            paddingRight = 5;
        }

        base.Awake();
    }

    private TournamentItem tournamentItem;
    private TournamentInfo tournamentInfo;
    private PairingListResponse pairingList;
    
    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, PairingListResponse pairingList)
    {        
        this.pairingList = pairingList;
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        completedCallsList.SetSizeAndPosition(0, 0, 1, true, 690f, false);

        BaseController.Instance.RequestTournamentTeams(tournamentItem.tID, (TournamentTeamList teamList)=> {
            // Always returns to the summary panel, in case the detailed history panel was left
            // open.
            ViewUtils.SlidePanels(historyPanelList, historyPanelList[0], false, false, true);

            List<PairingItem> callRequestedPairingList = new List<PairingItem>();
            List<PairingItem> onGoingCallPairingList = new List<PairingItem>();
            List<PairingItem> callCompletedPairingList = new List<PairingItem>();

            int totalCallCount = 0;
            foreach(TournamentPairingCategory category in pairingList.categoryList)
            {
                foreach(PairingItem pairing in category.pairingList)
                {
                    List<ArbiterCallResponse> callResponseList = ArbiterCallData.Instance.GetCurrentCall(pairing.boardId);
                    // A board with pending requests adds one row per request, each carrying that
                    // request's call ID. The board is checked for an ongoing call only when it has
                    // no pending requests.
                    if(callResponseList != null && callResponseList.Count>0)
                    {
                        foreach(ArbiterCallResponse arbiterCall in callResponseList)
                        {
                            // The JSON round trip makes a separate copy, so setting callID does
                            // not change the shared pairing and one board can appear in several
                            // rows.
                            var newPairing = pairing.toJSON().GetMessage<PairingItem>();                            
                            newPairing.callID = arbiterCall.callID;
                            callRequestedPairingList.Add(newPairing);
                        }
                    }
                    else
                    {
                        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(pairing.boardId);
                        if( onGoingCall != null)
                        {
                            var newPairing = pairing.toJSON().GetMessage<PairingItem>();
                            newPairing.callID = onGoingCall.callResponse.callID;
                            onGoingCallPairingList.Add(newPairing);
                        }
                    }

                    // History is checked independently of the other two lists, so a board can be
                    // both pending and in the completed tab.
                    ArbiterCallBoardHistory arbiterCallHistory = ArbiterCallData.Instance.GetCallHistory(pairing.boardId);
                    if(arbiterCallHistory!=null)
                    {
                        int totalCalls = arbiterCallHistory.whiteCallCount +  arbiterCallHistory.blackCallCount + arbiterCallHistory.arbiterCallCount;
                        var newPairing = pairing.toJSON().GetMessage<PairingItem>();
                        // Here callID holds the board's total call count instead of an ID. For
                        // example, 2 white, 1 black and 0 arbiter calls give 3, which is the value
                        // the completed tab sorts by.
                        newPairing.callID = totalCalls;
                        
                        callCompletedPairingList.Add(newPairing);

                        totalCallCount += totalCalls;
                    }
                }
            }

            bottomBar.KeepPanelsActive = true;
            bottomBar.PreselectFirstButton(true);
            bottomBar.SetNotification(0, callRequestedPairingList.Count);
            bottomBar.SetNotification(1, onGoingCallPairingList.Count);
            // The third badge shows the number of calls summed across all boards, not the number
            // of boards.
            bottomBar.SetNotification(2, totalCallCount);

            callRequestList.EmptyListMessage = "No Pending Arbiter Calls.";
            onGoingCallsList.EmptyListMessage = "No Running Arbiter Calls.";
            completedCallsList.EmptyListMessage = "No Arbiter Calls made by any so far.";

            callRequestedPairingList.Sort(sortAscending);
            onGoingCallPairingList.Sort(sortAscending);
            // Pending and ongoing rows are ordered by call ID, while history rows put the board
            // with the most calls first.
            callCompletedPairingList.Sort(sortDescending);

            callRequestList.SetWatchAllList(pairingList.messageId, tournamentItem, tournamentInfo, callRequestedPairingList, teamList.teamList, tournamentInfo.videoEnabled, 0.55f, 1, MessageDataConstants.ArbiterCallType.CallRequest);
            onGoingCallsList.SetWatchAllList(pairingList.messageId, tournamentItem, tournamentInfo, onGoingCallPairingList, teamList.teamList, false, 0, 10, MessageDataConstants.ArbiterCallType.OnGoingCall);
            completedCallsList.SetArbiterCallHistoryList(callCompletedPairingList, tournamentItem, tournamentInfo, teamList.teamList, onDetailedHistoryClick);
        });
    }

    private int sortAscending(PairingItem pairing1, PairingItem pairing2)
    {
        return pairing1.callID.CompareTo(pairing2.callID);
    }
    private int sortDescending(PairingItem pairing1, PairingItem pairing2)
    {
        return pairing2.callID.CompareTo(pairing1.callID);
    }

    private void onDetailedHistoryClick(object pairingObject)
    {
        // The click sender must be a PairingLink; the detail view is built from the first player
        // of each team.
        PairingItem pairing = ((PairingLink)pairingObject).PairingData;
        detailedHistoryView.SetData(pairing.teamAPlayers[0], pairing.teamBPlayers[0], tournamentItem, tournamentInfo,
            pairing.tableNumber, pairing.boardNumber, pairing.boardId, null);

        ViewUtils.SlidePanels(historyPanelList, historyPanelList[1], true, false, true);
    }

    /// <summary>
    /// The same search string filters all three tabs.
    /// </summary>
    public void OnSearchInput(string searchString)
    {
        callRequestList.OnSearchInput(searchString, -1);
        onGoingCallsList.OnSearchInput(searchString, -1);
        completedCallsList.OnSearchInput(searchString, -1);
    }

    public void OnHistoryDetailedBackClick()
    {
        AudioObject.Instance.PlayButtonClick();

        ViewUtils.SlidePanels(historyPanelList, historyPanelList[0], true, false, true);
    }

    public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        // Only the pending list uses the completed call IDs.
        callRequestList.OnCompletedArbiterCallIDList(completedList);
    }

    /// <summary>
    /// Adds a pending row for the first pairing on the call's board; the flag breaks out of both
    /// loops. If no pairing matches, nothing is added, but the badges are still refreshed.
    /// </summary>
    public void OnArbiterCallResponse(ArbiterCallResponse callResponse)
    {
        //Set Request list panel
        bool found = false;
        foreach(TournamentPairingCategory category in pairingList.categoryList)
        {
            foreach(PairingItem pairing in category.pairingList)
            {
                if(pairing.boardId == callResponse.boardId)
                {
                    found = true;
                    PairingItem newPairing = pairing.toJSON().GetMessage<PairingItem>();
                    newPairing.callID = callResponse.callID;
                    callRequestList.SetNewArbiterCallPairing(newPairing, false, true, searchInputField.text);
                    break;
                }
            }
            if(found)
                break;
        }

        setNotifications();
    }

    /// <summary>
    /// A call that has started moves from the pending tab to the ongoing tab under the same call
    /// ID.
    /// </summary>
    public void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        //Set ongoing call panel
        bool found = false;
        foreach(TournamentPairingCategory category in pairingList.categoryList)
        {
            foreach(PairingItem pairing in category.pairingList)
            {
                if(pairing.boardId == onGoingCall.callResponse.boardId)
                {
                    found = true;
                    PairingItem newPairing = pairing.toJSON().GetMessage<PairingItem>();
                    newPairing.callID = onGoingCall.callResponse.callID;
                    onGoingCallsList.SetNewArbiterCallPairing(newPairing, true, true, searchInputField.text);
                    callRequestList.RemoveArbiterCallPairing(newPairing.callID);
                    break;
                }
            }
            if(found)
                break;
        }

        setNotifications();
    }

    public void OnArbiterCallBoardHistory(ArbiterCallBoardHistory history)
    {
        //Set completed list panel
        bool found = false;
        foreach(TournamentPairingCategory category in pairingList.categoryList)
        {
            foreach(PairingItem pairing in category.pairingList)
            {
                if(pairing.boardId == history.boardId)
                {
                    found = true;
                    PairingItem newPairing = pairing.toJSON().GetMessage<PairingItem>();
                    // As in SetData, callID stores the total call count for the board.
                    newPairing.callID = history.arbiterCallCount + history.whiteCallCount + history.blackCallCount;
                    
                    completedCallsList.SetNewArbiterCallPairing(newPairing, true, false, searchInputField.text);
                    
                    break;
                }
            }
            if(found)
                break;
        }

        setNotifications();
    }

    public void OnArbiterCallEnd(ArbiterEndCall endCall)
    {        
        // An ended call is removed from both live tabs by its call ID; the history tab waits for
        // its own update.
        callRequestList.RemoveArbiterCallPairing(endCall.resolutionSelection.callID);
        onGoingCallsList.RemoveArbiterCallPairing(endCall.resolutionSelection.callID);

        setNotifications();
    }

    /// <summary>
    /// Badge counts come from the shared ArbiterCallData counters, not from the rows held in this
    /// popup.
    /// </summary>
    private void setNotifications()
    {
        bottomBar.SetNotification(0, ArbiterCallData.Instance.OpenCallCount);
        bottomBar.SetNotification(1, ArbiterCallData.Instance.OnGoingCallCount);
        bottomBar.SetNotification(2, ArbiterCallData.Instance.CompletedCallCount);
    }

    public override void hidePopup()
    {
        base.hidePopup();

        // Only after SetData has stored the tournament are all three lists reset to empty with
        // zeroed arguments, using a freshly fetched team list.
        if(tournamentItem != null && tournamentInfo != null)
        {
            BaseController.Instance.RequestTournamentTeams(tournamentItem.tID, (TournamentTeamList teamList)=>{
                callRequestList.SetWatchAllList(0, tournamentItem, tournamentInfo, new List<PairingItem>(), teamList.teamList, 
                                                    tournamentInfo.videoEnabled, 0, 0, MessageDataConstants.ArbiterCallType.CallRequest);
                onGoingCallsList.SetWatchAllList(0, tournamentItem, tournamentInfo, new List<PairingItem>(), teamList.teamList, 
                                                    false, 0, 0, MessageDataConstants.ArbiterCallType.OnGoingCall);
                completedCallsList.SetArbiterCallHistoryList(new List<PairingItem>(), tournamentItem, tournamentInfo, teamList.teamList, onDetailedHistoryClick);
            });
        }
    }
}
