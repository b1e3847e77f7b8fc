/*
 * Drives the on-screen panel for an arbiter call on one board, showing both players, the attending
 * arbiters, result buttons, clock adjustments and a conclusion message. SetData fills the static
 * parts once, then calls OnResolutionChange, setCallCountPanel and RefreshPanel, and later server
 * updates can call RefreshPanel and OnArbiterMute again. Every result, time or message handler
 * edits one shared ArbiterResolutionSelection held in GlobalData, which getResolutionSelection
 * creates on first use. sendResolutionChangeMessage sends each edit, but only when the local
 * player is the controlling arbiter. Ending the call sends ArbiterEndCall and discards the stored
 * selection, so the next call starts with nothing chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Messages;
using CommonLib;
using System.Linq;

public class OnGoingArbiterCallPanel : MonoBehaviour
{

    /// <summary>
    /// Blocker over the arbiter list, raised by RefreshPanel for spectators who do not hold
    /// control; the other two blockers follow the same rule.
    /// </summary>
    [SerializeField] GameObject arbiterPanelBlocker;
    /// <summary>
    /// Pool of arbiter views. The first entry is the template that getArbiterView clones, and
    /// RefreshPanel never destroys the last remaining entry, so the list always keeps at least one
    /// view.
    /// </summary>
    [SerializeField] List<CoachingPlayerView> arbiterViewList;
    [SerializeField] RectTransform arbiterListTransform;
    [SerializeField] GameObject addArbiterButton;

    [SerializeField] GameObject playersPanelBlocker;
    [SerializeField] RectTransform playersPanelTransform;
    [SerializeField] TextMeshProUGUI tableNoText, tableNoTextShadow;
    [SerializeField] CoachingPlayerView whitePlayerView;
    [SerializeField] TextMeshProUGUI whiteTeamName, whiteTeamNameShadow;
    [SerializeField] CoachingPlayerView blackPlayerView;
    [SerializeField] TextMeshProUGUI blackTeamName, blackTeamNameShadow;
    [SerializeField] GameObject handRaiseIcon;

    [SerializeField] TextMeshProUGUI whiteWinText;
    [SerializeField] GameObject whiteWinSelectedBG;
    [SerializeField] GameObject drawHalfIcon, drawOneIcon;
    [SerializeField] GameObject drawSelectedBG;
    [SerializeField] TextMeshProUGUI blackWinText;
    [SerializeField] GameObject blackWinSelectedBG;

    [SerializeField] GameObject blackForfeitSelectedBG;
    [SerializeField] GameObject bothForfeitSelectedBG;
    [SerializeField] GameObject whiteForfeitSelectedBG;

    [SerializeField] RectTransform whiteTimerPanelTransform;
    [SerializeField] Timer whiteTimer;
    [SerializeField] TextMeshProUGUI whiteTimeIncrementValue, whiteTimeIncrementValueShadow;
    [SerializeField] TextMeshProUGUI whiteTimeDecrementValue, whiteTimeDecrementValueShadow;
    [SerializeField] TextMeshProUGUI whiteTimeChangeValue, whiteTimeChangeValueShadow;

    [SerializeField] Timer blackTimer;
    [SerializeField] TextMeshProUGUI blackTimeIncrementValue, blackTimeIncrementValueShadow;
    [SerializeField] TextMeshProUGUI blackTimeDecrementValue, blackTimeDecrementValueShadow;
    [SerializeField] TextMeshProUGUI blackTimeChangeValue, blackTimeChangeValueShadow;

    [SerializeField] GameObject callTimesPanel;
    [SerializeField] TextMeshProUGUI whiteCallCountText;
    [SerializeField] TextMeshProUGUI whiteCallCountPlayerNameText;
    [SerializeField] TextMeshProUGUI blackCallCountText;
    [SerializeField] TextMeshProUGUI blackCallCountPlayerNameText;
    [SerializeField] TextMeshProUGUI arbiterCallCountText;
    [SerializeField] InputField callConclusionInput;
    [SerializeField] GameObject callConclusionBlocker;

    [SerializeField] GameObject buttonLayer;
    [SerializeField] GameObject endCallButton, takeControlButton, leaveCallButton;

    /// <summary>
    /// Set by SetData and read only by sendEndCallMessage; every other lookup uses
    /// GameTableController.Instance.BoardID instead.
    /// </summary>
    long boardID;

    /// <summary>
    /// Expects ArbiterCallData to already hold an ongoing call for boardID, because its
    /// callResponse supplies the calling person and both clock values.
    /// </summary>
    public void SetData(BasePlayer whitePlayerData, BasePlayer blackPlayerData, TournamentItem tournamentItem, TournamentInfo tournamentInfo, int tableNo, int boardNo, long boardID, ArbiterCallHistoryResponse historyResponse)
    {
        this.boardID = boardID;

        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(boardID);
        // A tournament type of 1 is treated as a team event, which switches the players panel to
        // the taller layout with team names.
        bool isTeamEvent = tournamentItem.tType == 1;

        tableNoText.text = "Table No. : " + tableNo.ToString();
        // The board number is appended only when it is positive, and the shadow copies the
        // finished text afterwards.
        if (boardNo > 0)
            tableNoText.text += "                    Board No. : " + boardNo.ToString();
        tableNoTextShadow.text = tableNoText.text;

        whitePlayerView.SetPlayerData(whitePlayerData, "");
        blackPlayerView.SetPlayerData(blackPlayerData, "");
        whitePlayerView.AlwaysShowVolumeHolder = true;
        blackPlayerView.AlwaysShowVolumeHolder = true;
        whitePlayerView.StretchVideo = true;
        blackPlayerView.StretchVideo = true;

        // Reuses the icon's designed x distance as a magnitude: a white caller gets the negative x
        // and a black caller the positive x. A caller who is neither (for example an arbiter) gets
        // 0, which also hides the icon. With a designed x of 120, a white caller puts the icon at
        // -120.
        float handRaiseXPos = Mathf.Abs(handRaiseIcon.transform.localPosition.x);
        long handRaisePlayerID = onGoingCall.callResponse.callingPerson;
        int handRaiseIconPos = handRaisePlayerID == whitePlayerView.PlayerID ? -(int)handRaiseXPos : handRaisePlayerID == blackPlayerView.PlayerID ? (int)handRaiseXPos : 0;
        handRaiseIcon.SetActive(handRaiseIconPos != 0);
        ViewUtils.SetXPos(handRaiseIcon.transform, handRaiseIconPos);

        // Team names arrive in an asynchronous callback. Because of the else-if, a team that
        // contains the white player is never also checked for the black player.
        if (isTeamEvent)
        {
            // 450 leaves room for the team-name labels; the individual layout below uses 400 and
            // blanks them.
            ViewUtils.SetHeight(playersPanelTransform, 450);
            BaseController.Instance.RequestTournamentTeams(tournamentItem.tID, delegate (TournamentTeamList teamList)
            {
                foreach (TournamentTeam team in teamList.teamList)
                {
                    if (team.players.Contains(whitePlayerData.playerId))
                    {
                        whiteTeamName.text = whiteTeamNameShadow.text = team.teamName;
                    }
                    else if (team.players.Contains(blackPlayerData.playerId))
                    {
                        blackTeamName.text = blackTeamNameShadow.text = team.teamName;
                    }
                }
            });
        }
        else
        {
            ViewUtils.SetHeight(playersPanelTransform, 400);
            whiteTeamName.text = whiteTeamNameShadow.text = "";
            blackTeamName.text = blackTeamNameShadow.text = "";
        }

        // The score labels follow the tournament scoring: STANDARD shows 1-0, BLITZ shows 2-0, and
        // any other value shows 3-0. The half-point draw icon appears only for STANDARD.
        whiteWinText.text = tournamentInfo.resultScoreType == (int)TournamentResult.STANDARD ? "1 - 0" : (tournamentInfo.resultScoreType == (int)TournamentResult.BLITZ ? "2 - 0" : "3 - 0");
        blackWinText.text = tournamentInfo.resultScoreType == (int)TournamentResult.STANDARD ? "0 - 1" : (tournamentInfo.resultScoreType == (int)TournamentResult.BLITZ ? "0 - 2" : "0 - 3");
        drawHalfIcon.SetActive(tournamentInfo.resultScoreType == (int)TournamentResult.STANDARD);
        drawOneIcon.SetActive(tournamentInfo.resultScoreType != (int)TournamentResult.STANDARD);

        // The same remaining-time fields are divided by 1000 in the decrement checks, where they
        // are treated as milliseconds.
        whiteTimer.SetTime(onGoingCall.callResponse.whiteTimeRemaining);
        blackTimer.SetTime(onGoingCall.callResponse.blackTimeRemaining);

        // Step labels come from the server-supplied timeChangeValue; a value of 30 renders as
        // "-\n30\nsec" on the three-line buttons.
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate (ArbiterCallPredefinedMessages predefinedMessages)
        {
            whiteTimeDecrementValue.text = whiteTimeDecrementValueShadow.text = "-\n" + predefinedMessages.timeChangeValue.ToString() + "\nsec";
            whiteTimeIncrementValue.text = whiteTimeIncrementValueShadow.text = "+\n" + predefinedMessages.timeChangeValue.ToString() + "\nsec";
            blackTimeDecrementValue.text = blackTimeDecrementValueShadow.text = "-\n" + predefinedMessages.timeChangeValue.ToString() + "\nsec";
            blackTimeIncrementValue.text = blackTimeIncrementValueShadow.text = "+\n" + predefinedMessages.timeChangeValue.ToString() + "\nsec";
        });

        // Restores any stored selection into the UI first. setCallCountPanel must run after
        // SetPlayerData, because it compares caller ids against the views' PlayerID.
        OnResolutionChange();
        setCallCountPanel(historyResponse.completedCalls);
        RefreshPanel(onGoingCall);
    }

    /// <summary>
    /// Reconciles the arbiter views with the call's attendingArbiters, then sets the buttons and
    /// blockers for the local role and re-applies stored mute states.
    /// </summary>
    public void RefreshPanel(OnGoingArbiterCall onGoingCall)
    {
        TournamentItem tournamentItem = BaseController.Instance.GetTournamentItem(onGoingCall.callResponse.tID);

        // Adds a view for each tournament arbiter who is attending but not already shown, reusing
        // an inactive or empty view before cloning a new one.
        foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
        {
            bool arbiterFound = false;
            foreach (CoachingPlayerView player in arbiterViewList)
            {
                if (player.PlayerID == arbiter.playerId)
                {
                    arbiterFound = true;
                    break;
                }
            }
            if (!arbiterFound && onGoingCall.attendingArbiters.Contains(arbiter.playerId))
            {
                CoachingPlayerView arbiterView = getArbiterView();
                arbiterView.AlwaysShowVolumeHolder = true;
                arbiterView.SetPlayerData(arbiter, "");
                arbiterView.StretchVideo = true;
                arbiterView.gameObject.SetActive(true);
            }
        }

        // The index and cached count are stepped back after each removal, because List.Remove
        // shifts later items down. Example: with views [A,B,C] and only B attending, A is
        // destroyed, i returns to 0 and B is kept; C is then destroyed, leaving [B]. If only one
        // view is left, it is cleared and hidden instead of destroyed.
        int arbiterViewListCount = arbiterViewList.Count;
        for (int i = 0; i < arbiterViewListCount; ++i)
        {
            CoachingPlayerView arbiterView = arbiterViewList[i];
            if (!onGoingCall.attendingArbiters.Contains(arbiterView.PlayerID))
            {
                arbiterView.ClearPlayer();
                if (arbiterViewList.Count > 1)
                {
                    Destroy(arbiterView.gameObject);
                    arbiterViewList.Remove(arbiterView);
                    i--;
                    arbiterViewListCount--;
                }
                else
                {
                    arbiterView.gameObject.SetActive(false);
                }
            }
        }
        // Only views that still hold a player id (above 0) get their volume set back to full.
        foreach (var player in arbiterViewList)
        {
            if (player.PlayerID > 0)
            {
                player.SetVolume(1);
            }
        }

        // The add button appears for spectators only while fewer arbiters attend than the
        // tournament lists. The list's right offset grows to 70 to make room for the button, and
        // falls back to 5 otherwise.
        addArbiterButton.SetActive(GameTableController.Instance.IsSpectator && onGoingCall.attendingArbiters.Count < tournamentItem.arbiters.Count);
        arbiterListTransform.offsetMax = new Vector2(addArbiterButton.activeSelf ? 70 : 5, arbiterListTransform.offsetMax.y);

        // Among spectators, the controlling arbiter gets End Call and no blockers. Everyone else
        // gets Leave and Take Control, and the blockers stop them editing. Non-spectators see no
        // buttons and no blockers.
        if (GameTableController.Instance.IsSpectator)
        {
            buttonLayer.SetActive(true);
            bool arbiter = PlayerInfo.Instance.playerId == onGoingCall.controllingArbiter;
            endCallButton.SetActive(arbiter);
            leaveCallButton.SetActive(!arbiter);
            takeControlButton.SetActive(!arbiter);
            arbiterPanelBlocker.SetActive(!arbiter);
            playersPanelBlocker.SetActive(!arbiter);
            callConclusionBlocker.SetActive(!arbiter);
        }
        else
        {
            buttonLayer.SetActive(false);
            arbiterPanelBlocker.SetActive(false);
            playersPanelBlocker.SetActive(false);
            callConclusionBlocker.SetActive(false);
        }

        // Mute states are replayed after the view changes above, because newly added views start
        // without them.
        List<ArbiterMute> arbiterMuteList = ArbiterCallData.Instance.ArbiterMuteList;
        if (arbiterMuteList != null)
        {
            foreach (var arbiterMute in arbiterMuteList)
            {
                OnArbiterMute(arbiterMute);
            }
        }
    }

    /// <summary>
    /// Returns the first view that is hidden or has no player (id 0 or below). Otherwise it clones
    /// the first view under the same parent and appends the clone, so it relies on the list never
    /// being empty.
    /// </summary>
    CoachingPlayerView getArbiterView()
    {
        foreach (CoachingPlayerView player in arbiterViewList)
        {
            if (!player.gameObject.activeSelf || player.PlayerID <= 0)
                return player;
        }
        CoachingPlayerView tempPlayer = Instantiate(arbiterViewList[0], arbiterViewList[0].transform.parent, false);
        arbiterViewList.Add(tempPlayer);
        return tempPlayer;
    }

    /// <summary>
    /// Redraws the highlights, time-change labels and conclusion text from the shared stored
    /// selection rather than from arguments. A winType of -1 leaves every result highlight off.
    /// </summary>
    public void OnResolutionChange()
    {
        ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
        drawSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.DRAW);
        whiteWinSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.WHITE_WIN);
        blackWinSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.BLACK_WIN);
        whiteForfeitSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.WHITE_FORFEIT);
        blackForfeitSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.BLACK_FORFEIT);
        bothForfeitSelectedBG.SetActive(resolutionSelection.winType == (int)ArbiterResult.BOTH_FORFEIT);
        setTimeValueChangeText(whiteTimeChangeValue, whiteTimeChangeValueShadow, resolutionSelection.whiteTimeChangeInSecs);
        setTimeValueChangeText(blackTimeChangeValue, blackTimeChangeValueShadow, resolutionSelection.blackTimeChangeInSecs);
        callConclusionInput.text = resolutionSelection.conclusionMessage;
    }

    /// <summary>
    /// Arbiter views are checked first and get both the audio mute and the video-off state. Player
    /// views are the fallback and get only the audio mute. The first match ends the search.
    /// </summary>
    public void OnArbiterMute(ArbiterMute arbiterMute)
    {
        foreach (CoachingPlayerView player in arbiterViewList)
        {
            if (player.PlayerID == arbiterMute.arbiterID)
            {
                player.MutePlayer(arbiterMute.isMute);
                player.OnCoachVideoOff(arbiterMute.isVideoOff);
                return;
            }
        }
        if (whitePlayerView.PlayerID == arbiterMute.arbiterID)
        {
            whitePlayerView.MutePlayer(arbiterMute.isMute);
            return;
        }
        if (blackPlayerView.PlayerID == arbiterMute.arbiterID)
        {
            blackPlayerView.MutePlayer(arbiterMute.isMute);
            return;
        }
    }
    
    /// <summary>
    /// Counts past calls by who raised them. Any caller other than the white or black player is
    /// counted as an arbiter call. The panel is shown only to non-spectators.
    /// </summary>
    void setCallCountPanel(List<ArbiterCallHistory> historyList)
    {
        if (!GameTableController.Instance.IsSpectator)
        {
            callTimesPanel.SetActive(true);
            int whiteCallCount = 0;
            int blackCallCount = 0;
            int arbiterCallCount = 0;
            foreach (ArbiterCallHistory history in historyList)
            {
                if (history.callResponse.callingPerson == whitePlayerView.PlayerID)
                    whiteCallCount += 1;
                else if (history.callResponse.callingPerson == blackPlayerView.PlayerID)
                    blackCallCount += 1;
                else
                    arbiterCallCount += 1;
            }
            // A count adds "s" only above 1, so 0 gives "0 Time", 1 gives "1 Time" and 2 gives "2
            // Times".
            whiteCallCountText.text = whiteCallCount.ToString() + " Time" + (whiteCallCount > 1 ? "s" : "");
            blackCallCountText.text = blackCallCount.ToString() + " Time" + (blackCallCount > 1 ? "s" : "");
            arbiterCallCountText.text = arbiterCallCount.ToString() + " Time" + (arbiterCallCount > 1 ? "s" : "");
            whiteCallCountPlayerNameText.text = whitePlayerView.PlayerName;
            blackCallCountPlayerNameText.text = blackPlayerView.PlayerName;
        }
        else
        {
            callTimesPanel.SetActive(false);
        }
    }

    public void OnAddArbiterClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The popup is a single shared instance on the second popup layer, fed with the ongoing
        // call for the current board.
        ArbiterListPopup arbiterList = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterListPopup>(PopupLayer.Instance.Layer2);
        arbiterList.SetData(ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID));
        arbiterList.showPopup();
    }

    public void OnResultSelect(int resultType)
    {
        AudioObject.Instance.PlayButtonClick();
        // Pressing the result that is already highlighted clears the choice to -1. For example,
        // with White Wins lit, pressing WHITE_WIN turns every highlight off and sends winType -1.
        // The highlight objects serve as the record of the current choice.
        if (((resultType == (int)ArbiterResult.DRAW && drawSelectedBG.activeSelf) ||
            (resultType == (int)ArbiterResult.WHITE_WIN && whiteWinSelectedBG.activeSelf) ||
            (resultType == (int)ArbiterResult.BLACK_WIN && blackWinSelectedBG.activeSelf) ||
            (resultType == (int)ArbiterResult.WHITE_FORFEIT && whiteForfeitSelectedBG.activeSelf) ||
            (resultType == (int)ArbiterResult.BLACK_FORFEIT && blackForfeitSelectedBG.activeSelf) ||
            (resultType == (int)ArbiterResult.BOTH_FORFEIT && bothForfeitSelectedBG.activeSelf)))
        {
            resultType = -1;
        }
        ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
        resolutionSelection.winType = resultType;

        drawSelectedBG.SetActive(resultType == (int)ArbiterResult.DRAW);
        whiteWinSelectedBG.SetActive(resultType == (int)ArbiterResult.WHITE_WIN);
        blackWinSelectedBG.SetActive(resultType == (int)ArbiterResult.BLACK_WIN);
        whiteForfeitSelectedBG.SetActive(resultType == (int)ArbiterResult.WHITE_FORFEIT);
        blackForfeitSelectedBG.SetActive(resultType == (int)ArbiterResult.BLACK_FORFEIT);
        bothForfeitSelectedBG.SetActive(resultType == (int)ArbiterResult.BOTH_FORFEIT);

        sendResolutionChangeMessage(resolutionSelection);
    }

    public void OnWhiteTimerDecrementClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate (ArbiterCallPredefinedMessages predefinedMessages)
        {
            ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
            // Allows a decrease only if the remaining seconds plus the pending change minus one
            // step stays strictly above the minimum. Example: 90000 ms gives 90 s; with a step of
            // 30, a minimum of 20 and a pending change of -30, the check is 90-30-30=30, so it
            // passes. From a pending change of -60, the check is 0, so the toast is shown instead.
            if ((int)(ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID).callResponse.whiteTimeRemaining / 1000
                    + resolutionSelection.whiteTimeChangeInSecs - predefinedMessages.timeChangeValue) > predefinedMessages.minimumTimeToReduce)
            {
                resolutionSelection.whiteTimeChangeInSecs -= predefinedMessages.timeChangeValue;
                setTimeValueChangeText(whiteTimeChangeValue, whiteTimeChangeValueShadow, resolutionSelection.whiteTimeChangeInSecs);
                sendResolutionChangeMessage(resolutionSelection);
            }
            else
            {
                Toast.Instance.ShowToast("You cannot reduce the time to go below " + predefinedMessages.minimumTimeToReduce.ToString() + " seconds.", 4f, Toast.DisplayPosition.Bottom);
            }
        });
    }

    public void OnWhiteTimerIncrementClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate (ArbiterCallPredefinedMessages predefinedMessages)
        {
            ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
            // Increases have no upper bound; each click adds one server-defined step.
            resolutionSelection.whiteTimeChangeInSecs += predefinedMessages.timeChangeValue;
            setTimeValueChangeText(whiteTimeChangeValue, whiteTimeChangeValueShadow, resolutionSelection.whiteTimeChangeInSecs);
            sendResolutionChangeMessage(resolutionSelection);
        });
    }

    public void OnBlackTimerDecrementClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate (ArbiterCallPredefinedMessages predefinedMessages)
        {
            ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
            // Same strict lower bound as the white decrement, applied to the black clock and the
            // pending black change.
            if ((int)(ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID).callResponse.blackTimeRemaining / 1000
                    + resolutionSelection.blackTimeChangeInSecs - predefinedMessages.timeChangeValue) > predefinedMessages.minimumTimeToReduce)
            {
                resolutionSelection.blackTimeChangeInSecs -= predefinedMessages.timeChangeValue;
                setTimeValueChangeText(blackTimeChangeValue, blackTimeChangeValueShadow, resolutionSelection.blackTimeChangeInSecs);
                sendResolutionChangeMessage(resolutionSelection);
            }
            else
            {
                Toast.Instance.ShowToast("You cannot reduce the time to go below " + predefinedMessages.minimumTimeToReduce.ToString() + " seconds.", 4f, Toast.DisplayPosition.Bottom);
            }
        });
    }

    public void OnBlackTimerIncrementClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestArbiterCallPredefinedMessages(delegate (ArbiterCallPredefinedMessages predefinedMessages)
        {
            ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
            resolutionSelection.blackTimeChangeInSecs += predefinedMessages.timeChangeValue;
            setTimeValueChangeText(blackTimeChangeValue, blackTimeChangeValueShadow, resolutionSelection.blackTimeChangeInSecs);
            sendResolutionChangeMessage(resolutionSelection);
        });
    }

    /// <summary>
    /// Stores every keystroke locally, but sends only when (length+6) is divisible by 5, which
    /// means lengths 4, 9, 14 and so on. OnConclusionMessageEnd and OnEndCallClick send the full
    /// text later.
    /// </summary>
    public void OnConclusionMessageChange(String message)
    {
        ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
        resolutionSelection.conclusionMessage = message;
        if ((message.Length + 6) % 5 == 0)
            sendResolutionChangeMessage(resolutionSelection);
    }

    public void OnConclusionMessageEnd(String message)
    {
        ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
        resolutionSelection.conclusionMessage = message;
        sendResolutionChangeMessage(resolutionSelection);
    }

    public void OnTakeControlClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Looks up the current controlling arbiter's name for the prompt. If that arbiter is not
        // in the tournament list, no popup is shown and nothing is sent.
        TournamentItem tournamentItem = GameTableController.Instance.GetTournamentItem(0);
        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
        foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
        {
            if (arbiter.playerId == onGoingCall.controllingArbiter)
            {
                ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
                confirmation.SetMessage("Take Control?", "Are you sure you want to the take control from <b>" + arbiter.name + "</b>?");
                confirmation.SetCallback(
                    delegate ()
                    {
                        // The take-control request carries the board, call and tournament ids
                        // taken from the ongoing call's response.
                        MessageHandler.Instance.SendMessage(new ArbiterTakeControl()
                        {
                            boardId = onGoingCall.callResponse.boardId,
                            callID = onGoingCall.callResponse.callID,
                            tID = onGoingCall.callResponse.tID
                        });
                        confirmation.hidePopup();
                    },
                    confirmation.hidePopup
                    );
                confirmation.showPopup();
                break;
            }
        }
    }

    public void OnLeaveCallClick()
    {
        AudioObject.Instance.PlayButtonClick();
        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
        // Leaving is handled entirely by GameTableController, which receives the current board's
        // ongoing call.
        GameTableController.Instance.OnArbiterLeaveCall(onGoingCall);
    }

    public void OnEndCallClick()
    {
        AudioObject.Instance.PlayButtonClick();
        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
        ArbiterResolutionSelection resolutionSelection = getResolutionSelection();
        // Copies the input text and sends the selection first, so the server has the final state
        // before the end request.
        resolutionSelection.conclusionMessage = callConclusionInput.text;
        sendResolutionChangeMessage(resolutionSelection);
        // With no result and no time change chosen, the call ends at once without a confirmation
        // popup.
        if (resolutionSelection.whiteTimeChangeInSecs == 0 && resolutionSelection.blackTimeChangeInSecs == 0 && resolutionSelection.winType < 0)
        {
            sendEndCallMessage();
            return;
        }
        string message = "";
        // A chosen result takes over the prompt, so any pending time changes are not mentioned
        // when winType is set.
        if (resolutionSelection.winType >= 0)
        {
            string resultMsg = "";
            switch (resolutionSelection.winType)
            {
                case (int)ArbiterResult.DRAW:
                    resultMsg = "a Draw";
                    break;
                case (int)ArbiterResult.WHITE_WIN:
                    resultMsg = "White Wins";
                    break;
                case (int)ArbiterResult.BLACK_WIN:
                    resultMsg = "Black Wins";
                    break;
                case (int)ArbiterResult.WHITE_FORFEIT:
                    resultMsg = "White Lose by Forfeit";
                    break;
                case (int)ArbiterResult.BLACK_FORFEIT:
                    resultMsg = "Black Lose by Forfeit";
                    break;
                case (int)ArbiterResult.BOTH_FORFEIT:
                    resultMsg = "Both Lose by Forfeit";
                    break;
            }
            message += "Declare the Game as\n" + resultMsg + "?";
        }
        else
        {
            if (resolutionSelection.whiteTimeChangeInSecs != 0)
            {
                // Substring(2) drops the sign and the padding space from the label, turning "-
                // 1:30m" into "1:30m".
                message += (resolutionSelection.whiteTimeChangeInSecs > 0 ? "Increase" : "Decrease") + " White's Time by " + whiteTimeChangeValue.text.Substring(2);
                if (resolutionSelection.blackTimeChangeInSecs != 0)
                    message += "\n&\n";
            }
            if (resolutionSelection.blackTimeChangeInSecs != 0)
            {
                message += (resolutionSelection.blackTimeChangeInSecs > 0 ? "Increase" : "Decrease") + " Black's Time by " + blackTimeChangeValue.text.Substring(2);
            }
            message += "?";
        }
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmation.SetMessage("End the Call?", message);
        confirmation.SetCallback(
            delegate ()
            {
                sendEndCallMessage();
                confirmation.hidePopup();
            },
            confirmation.hidePopup
            );
        confirmation.showPopup();
    }

    /// <summary>
    /// Uses the boardID field stored in SetData. It also removes the stored selection, so a later
    /// call starts fresh with winType -1 and zero changes.
    /// </summary>
    void sendEndCallMessage()
    {
        ArbiterEndCall callEnd = new ArbiterEndCall()
        {
            boardId = boardID,
            resolutionSelection = getResolutionSelection()
        };
        MessageHandler.Instance.SendMessage(callEnd);
        GlobalData.Instance.RemoveStoredSocketMessage<ArbiterResolutionSelection>();
    }

    public void OnBlockerClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast("Take Control to set conclusion for this call.", 5, Toast.DisplayPosition.Middle);
    }

    /// <summary>
    /// Zero blanks both labels. Otherwise the text is a sign, a space pad when the minutes are 9 or
    /// fewer, then either seconds with "s" or minutes:seconds with "m". Example: 30 gives "+ 30s"
    /// and -120 gives "- 2:00m". Gains are green on a black shadow; losses are white on a red
    /// shadow.
    /// </summary>
    private void setTimeValueChangeText(TextMeshProUGUI timeValueChangeText, TextMeshProUGUI timeValueChangeTextShadow, int changeValue)
    {
        if (changeValue == 0)
            timeValueChangeText.text = timeValueChangeTextShadow.text = "";
        else
        {
            int changeMin = (int)Mathf.Abs(changeValue) / 60;
            int changeSec = (int)Mathf.Abs(changeValue) % 60;
            string timeString = (changeMin > 9 ? "" : " ") + (changeMin > 0 ? changeMin.ToString() + ":" + changeSec.ToString() + (changeSec > 0 ? "" : "0") + "m" : changeSec.ToString() + "s");
            if (changeValue > 0)
            {
                timeValueChangeText.text = timeValueChangeTextShadow.text = "+" + timeString;
                timeValueChangeText.color = new Color(0.324f, 0.895f, 0.34f);
                timeValueChangeTextShadow.color = Color.black;
            }
            else
            {
                timeValueChangeText.text = timeValueChangeTextShadow.text = "-" + timeString;
                timeValueChangeText.color = Color.white;
                timeValueChangeTextShadow.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Returns the selection stored in GlobalData, or creates an empty one from the current board's
    /// ongoing call and stores it. Because of this, every handler shares and mutates the same
    /// object.
    /// </summary>
    ArbiterResolutionSelection getResolutionSelection()
    {
        ArbiterResolutionSelection resolutionSelection = GlobalData.Instance.GetStoredSocketMessage<ArbiterResolutionSelection>();
        if (resolutionSelection == null)
        {
            OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
            resolutionSelection = new ArbiterResolutionSelection()
            {
                tID = onGoingCall.callResponse.tID,
                callID = onGoingCall.callResponse.callID,
                boardId = onGoingCall.callResponse.boardId,
                winType = -1,
                whiteTimeChangeInSecs = 0,
                blackTimeChangeInSecs = 0,
                conclusionMessage = ""
            };
            GlobalData.Instance.StoreSocketMessage(resolutionSelection);
        }
        return resolutionSelection;
    }

    void sendResolutionChangeMessage(ArbiterResolutionSelection resolutionSelection)
    {
        // The null-conditional makes the comparison false when no call exists, so only the
        // controlling arbiter broadcasts edits. Others only change their local copy.
        if (ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID)?.controllingArbiter == PlayerInfo.Instance.playerId)
        {
            MessageHandler.Instance.SendMessage(resolutionSelection, false);
        }
    }

    /// <summary>
    /// Returns only arbiter views that hold a player, skipping the hidden template kept in the
    /// pool.
    /// </summary>
    public List<BasePlayerView> GetArbiterViews()
    {
        List<BasePlayerView> viewList = new List<BasePlayerView>();
        foreach (CoachingPlayerView arbiter in arbiterViewList)
        {
            if (arbiter.PlayerID > 0)
                viewList.Add(arbiter);
        }
        return viewList;
    }

    /// <summary>
    /// Returns the two player views, always white first and black second.
    /// </summary>
    public List<BasePlayerView> GetPlayersView()
    {
        return new List<BasePlayerView>() { whitePlayerView, blackPlayerView };
    }
}
