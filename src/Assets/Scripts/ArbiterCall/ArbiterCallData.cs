/*
 * Holds a single shared copy of the client's arbiter-call state. Open requests are keyed by call
 * ID, ongoing calls and completed per-board history are keyed by board ID, and a per-player mute
 * list sits beside them. OnCurrentArbiterCallState replaces everything from a full snapshot, while
 * the Update and Remove methods apply incremental changes. A call moves from open request to
 * ongoing, where UpdateOnGoingArbiterCall drops the open request, and then to history, where
 * UpdateCallHistory drops the ongoing entry. Adding an open request can wait for the predefined
 * messages, so callers pass a callback that runs after the list changes. Adding or removing open
 * requests is followed by UpdateArbiterCallIconNotification.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class ArbiterCallData
{
    private static readonly ArbiterCallData instance = new ArbiterCallData();

    public static ArbiterCallData Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// One ongoing call per board; Dictionary.Add throws if a snapshot holds two entries for the
    /// same board.
    /// </summary>
    private Dictionary<long, OnGoingArbiterCall> onGoingArbiterCallList = new Dictionary<long, OnGoingArbiterCall>();
    private Dictionary<int, ArbiterCallResponse> openArbiterCallRequestList = new Dictionary<int, ArbiterCallResponse>();
    /// <summary>
    /// One history record per board, holding that board's white, black and arbiter call counts.
    /// </summary>
    private Dictionary<long, ArbiterCallBoardHistory> arbiterCallHistoryList = new Dictionary<long, ArbiterCallBoardHistory>();

    /// <summary>
    /// UpdateArbiterMute keeps at most one entry per playerId.
    /// </summary>
    public List<ArbiterMute> ArbiterMuteList { get; } = new List<ArbiterMute>();
    
    private ArbiterCallData()
    {
    }

    public CompletedCallIDList CompletedCallIDs { get; set; }
    
    /// <summary>
    /// True if any open, ongoing or completed entry belongs to the tournament; the mute list is not
    /// checked.
    /// </summary>
    public bool HasData(long tournamentID)
    {
        foreach (ArbiterCallResponse arbiterCallResponse in openArbiterCallRequestList.Values)
        {
            if (arbiterCallResponse.tID == tournamentID)
            {
                return true;
            }
        }

        foreach (OnGoingArbiterCall onGoingArbiterCall in onGoingArbiterCallList.Values)
        {
            if (onGoingArbiterCall.callResponse.tID == tournamentID)
            {
                return true;
            }
        }

        foreach (ArbiterCallBoardHistory arbiterCallBoardHistory in arbiterCallHistoryList.Values)
        {
            if (arbiterCallBoardHistory.tID == tournamentID)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Everything is cleared first. Ongoing and completed calls are filled straight away, but
    /// pending requests are added only inside the predefined-messages callback, so OpenCallCount
    /// can read 0 until that callback has run.
    /// </summary>
    public void OnCurrentArbiterCallState(CurrentArbiterCallState callState, CommonUtils.GenericCallback processCompleteCallback)
    {
        ClearData();
        
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate(ArbiterCallPredefinedMessages arbiterCallMessages) {
            bool canIRespondToQueries = Utilities.CanIRespondToUserQueries(BaseController.Instance.GetTournamentItem());
            
            foreach (ArbiterCallResponse response in callState.pendingRequests)
            {
                if (canIRespondToQueries)
                {
                    openArbiterCallRequestList.Add(response.callID, response);
                }
                else
                {
                    // Users who cannot respond keep a request only if the part of its message's
                    // autoReply before the first ':' equals "Yes", ignoring case. For example,
                    // "yes:..." is kept and "No:..." is dropped; the message is looked up by
                    // callType.
                    if (arbiterCallMessages.playerMessageList[response.callType].autoReply.Split(':')[0].Equals("Yes", System.StringComparison.OrdinalIgnoreCase))
                    {
                        openArbiterCallRequestList.Add(response.callID, response);
                    }
                }
            }
            
            BaseController.Instance.UpdateArbiterCallIconNotification();
            processCompleteCallback?.Invoke();
        });

        foreach (OnGoingArbiterCall onGoingCall in callState.onGoingCalls)
        {
            onGoingArbiterCallList.Add(onGoingCall.callResponse.boardId, onGoingCall);
        }

        foreach (ArbiterCallBoardHistory arbiterCallHistory in callState.completedCalls)
        {
            arbiterCallHistoryList.Add(arbiterCallHistory.boardId, arbiterCallHistory);
        }
    }
    
    public int OpenCallCount
    {
        get
        {
            return openArbiterCallRequestList.Count;
        }
    }
    
    public int OnGoingCallCount
    {
        get
        {
            return onGoingArbiterCallList.Count;
        }
    }
    
    /// <summary>
    /// Counts calls rather than boards. For example, boards with counts (1,2,0) and (0,0,3) give 6.
    /// </summary>
    public int CompletedCallCount
    {
        get
        {
            int completedCalls = 0;

            foreach (ArbiterCallBoardHistory history in arbiterCallHistoryList.Values)
            {
                completedCalls += (history.arbiterCallCount + history.whiteCallCount + history.blackCallCount);
            }

            return completedCalls;
        }
    }

    /// <summary>
    /// Returns the first open request from that caller in dictionary order, or null if there is
    /// none.
    /// </summary>
    public ArbiterCallResponse GetArbiterCallBasedOnCallingPlayer(long playerID)
    {
        foreach (ArbiterCallResponse arbiterCallResponse in openArbiterCallRequestList.Values)
        {
            if (playerID == arbiterCallResponse.callingPerson)
            {
                return arbiterCallResponse;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Can return several requests for one board; it returns an empty list rather than null when
    /// none match.
    /// </summary>
    public List<ArbiterCallResponse> GetCurrentCall(long boardId)
    {
        List<ArbiterCallResponse> arbiterCallResponses = new List<ArbiterCallResponse>();
        foreach (ArbiterCallResponse arbiterCallResponse in openArbiterCallRequestList.Values)
        {
            if (boardId == arbiterCallResponse.boardId)
            {
                arbiterCallResponses.Add(arbiterCallResponse);
            }
        }

        return arbiterCallResponses;
    }
    
    public OnGoingArbiterCall GetOnGoingCall(long boardId)
    {
        if (onGoingArbiterCallList.ContainsKey(boardId))
        {
            return onGoingArbiterCallList[boardId];
        }
        
        return null;
    }

    public ArbiterCallBoardHistory GetCallHistory(long boardId)
    {
        if (arbiterCallHistoryList.ContainsKey(boardId))
        {
            return arbiterCallHistoryList[boardId];
        }
        
        return null;
    }
    
    /// <summary>
    /// A known call ID is updated in place, so references held elsewhere see the change; boardId
    /// and tID are not copied. The callback runs at once on this path but only after the predefined
    /// messages arrive on the add path.
    /// </summary>
    public void UpdateArbiterCallResponse(ArbiterCallResponse callResponse, CommonUtils.GenericCallback processCompleteCallback)
    {
        if (openArbiterCallRequestList.ContainsKey(callResponse.callID))
        {
            ArbiterCallResponse savedResponse = openArbiterCallRequestList[callResponse.callID];
            savedResponse.callID = callResponse.callID;
            savedResponse.callType = callResponse.callType;
            savedResponse.moveNumber = callResponse.moveNumber;
            savedResponse.callingPerson = callResponse.callingPerson;
            savedResponse.whiteTimeRemaining = callResponse.whiteTimeRemaining;
            savedResponse.blackTimeRemaining = callResponse.blackTimeRemaining;
            
            processCompleteCallback?.Invoke();
        }
        else
        {
            BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate(ArbiterCallPredefinedMessages arbiterCallMessages) {
                // Added outright for a non-spectator at the game table or for someone who can
                // respond; everyone else gets the autoReply "Yes" rule used for snapshots.
                if (((BaseController.Instance is GameTableController) && (!GameTableController.Instance.IsSpectator))
                    || Utilities.CanIRespondToUserQueries(BaseController.Instance.GetTournamentItem()))
                {
                    openArbiterCallRequestList.Add(callResponse.callID, callResponse);
                }
                else
                {
                    if (arbiterCallMessages.playerMessageList[callResponse.callType].autoReply.Split(':')[0].Equals("Yes", System.StringComparison.OrdinalIgnoreCase))
                    {
                        openArbiterCallRequestList.Add(callResponse.callID, callResponse);
                    }
                }

                BaseController.Instance.UpdateArbiterCallIconNotification();
                processCompleteCallback?.Invoke();
            });
        }
    }
    
    /// <summary>
    /// Updates the board's ongoing call in place if there is one. Otherwise it adds it and removes
    /// the open request with the same call ID, refreshing the notification only when something was
    /// removed.
    /// </summary>
    public void UpdateOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        long boardID = onGoingCall.callResponse.boardId;
        if (onGoingArbiterCallList.ContainsKey(boardID))
        {
            OnGoingArbiterCall savedCall = onGoingArbiterCallList[boardID];
            savedCall.callResponse = onGoingCall.callResponse;
            savedCall.timeTakenInSecs = onGoingCall.timeTakenInSecs;
            savedCall.attendingArbiters = onGoingCall.attendingArbiters;
            savedCall.callingArbiterList = onGoingCall.callingArbiterList;
            savedCall.controllingArbiter = onGoingCall.controllingArbiter;
        }
        else
        {
            onGoingArbiterCallList.Add(boardID, onGoingCall);

            if (openArbiterCallRequestList.ContainsKey(onGoingCall.callResponse.callID))
            {
                openArbiterCallRequestList.Remove(onGoingCall.callResponse.callID);
                BaseController.Instance.UpdateArbiterCallIconNotification();
            }
        }
    }
    
    /// <summary>
    /// Counts are replaced in place, and any ongoing call on the board is removed because it is now
    /// in the history.
    /// </summary>
    public void UpdateCallHistory(ArbiterCallBoardHistory callHistory)
    {
        long boardID = callHistory.boardId;
        if (arbiterCallHistoryList.ContainsKey(boardID))
        {
            ArbiterCallBoardHistory savedHistory = arbiterCallHistoryList[boardID];
            savedHistory.whiteCallCount = callHistory.whiteCallCount;
            savedHistory.blackCallCount = callHistory.blackCallCount;
            savedHistory.arbiterCallCount = callHistory.arbiterCallCount;
        }
        else
        {
            arbiterCallHistoryList.Add(callHistory.boardId, callHistory);
        }

        if (onGoingArbiterCallList.ContainsKey(boardID))
        {
            onGoingArbiterCallList.Remove(boardID);
        }
    }
    
    /// <summary>
    /// Does nothing when the ID is unknown, and then the notification is not refreshed.
    /// </summary>
    public void RemoveArbiterCallResponse(int callID)
    {
        if (openArbiterCallRequestList.ContainsKey(callID))
        {
            openArbiterCallRequestList.Remove(callID);
            BaseController.Instance.UpdateArbiterCallIconNotification();
        }
    }
    
    public void RemoveOnGoingCall(long boardID)
    {
        if (onGoingArbiterCallList.ContainsKey(boardID))
        {
            onGoingArbiterCallList.Remove(boardID);
        }
    }
    
    /// <summary>
    /// Finds the entry by a linear search on playerId and copies both flags; a new player is added
    /// as-is.
    /// </summary>
    public void UpdateArbiterMute(ArbiterMute arbiterMute)
    {
        foreach (var savedMute in ArbiterMuteList)
        {
            if (savedMute.playerId == arbiterMute.playerId)
            {
                savedMute.isMute = arbiterMute.isMute;
                savedMute.isVideoOff = arbiterMute.isVideoOff;
                return;
            }
        }
        
        ArbiterMuteList.Add(arbiterMute);
    }

    public void ClearAllArbiterMute()
    {
        ArbiterMuteList.Clear();
    }
    
    /// <summary>
    /// Also clears the mute list and refreshes the notification icon.
    /// </summary>
    public void ClearData()
    {
        openArbiterCallRequestList.Clear();
        onGoingArbiterCallList.Clear();
        arbiterCallHistoryList.Clear();
        ClearAllArbiterMute();
        BaseController.Instance.UpdateArbiterCallIconNotification();
    }
}
