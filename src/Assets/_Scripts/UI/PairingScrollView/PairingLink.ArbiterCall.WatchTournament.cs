/*
 * Shows and updates a pairing row's arbiter-call state when the server reports events for a
 * watched tournament board. A queued call request (OnArbiterCallResponse), an ongoing call
 * (OnOnGoingArbiterCall), call history (OnArbiterCallBoardHistory) and a call end
 * (OnArbiterCallEnd) each reset the shared call fields first. Those fields are callRequest,
 * onGoingCall and PairingData.callID, and each handler then switches the row's buttons, timers and
 * texts to match. The reply handlers in the sibling partial read callRequest, so it stays set only
 * while a request is queued. PairingData.callID is what lets OnArbiterCallEnd ignore end messages
 * meant for other boards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Messages;
using TMPro;
using CommonLib;

public partial class PairingLink 
{
	public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
	{
		// The queue position is shown only while a request is queued; during an ongoing call,
		// callRequest is null and the text is left alone.
		if (callRequest != null)
		{
			int callRank = callRequest.callID;
			if (completedList != null && completedList.completedCallIDs.Count > 0)
			{
				// The position is this call's ID minus the first completed ID plus the count minus
				// one. For example, callID 12 with completed [5, 6, 7] gives 12 - (5 + 2) = 5,
				// shown as "Queue : 5".
				callRank -= (completedList.completedCallIDs[0] + (completedList.completedCallIDs.Count - 1));
			}
			joinCallButton.SetActive(true);
			watchButtonInsideJoinCall.SetActive(true);
			joinCallButtonTopText.text = "Queue : " + callRank;
		}
	}

	public void OnArbiterCallResponse(ArbiterCallResponse callRequest)
	{
		// The predefined messages arrive through a callback, so all state changes wait until the
		// message set is available.
		BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
		{
			ClearArbiterCallOptions();
			onGoingCall = null;
			this.callRequest = callRequest;
			PairingData.callID = callRequest.callID;
			setupArbiterCallView(this.callRequest, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
			
			// Call type 0 is a plain call with no player question, so the volume and message
			// buttons and the question panel stay hidden.
			bool showCallOptions = callRequest.callType > 0;
			leftVolumeButton.SetActive(showCallOptions);
			rightVolumeButton.SetActive(showCallOptions);
			leftMessageButton.SetActive(showCallOptions);
			rightMessageButton.SetActive(showCallOptions);
			OnCompletedArbiterCallIDList(ArbiterCallData.Instance.CompletedCallIDs);

			joinCallButtonBottomText.text = "";
			joinCallButton.SetActive(true);
			timeSlot.gameObject.SetActive(false);
			watchButton.gameObject.SetActive(false);
			watchButtonInsideJoinCall.SetActive(true);
			currentTimeSlotText.gameObject.SetActive(false);
			
			if (this.callRequest.callType != 0)
			{
				PredefinedArbiterQuestion predefinedMessage = arbiterCallMessages.playerMessageList[this.callRequest.callType];
				playerQuestionPanel.SetActive(true);
				playerQuestionText.text = predefinedMessage.question;
				// Only the part of autoReply before ':' decides the reply mode: "Yes" (any case)
				// shows Yes/No buttons. Otherwise, that part must be an integer for int.Parse.
				string replyType = predefinedMessage.autoReply.Split(':')[0];
				if(replyType.Equals("Yes",System.StringComparison.OrdinalIgnoreCase))
				{
					playerQuestionYesNoButton.SetActive(true);
				}
				else if(!Utilities.CanIRespondToUserQueries(BaseController.Instance.GetTournamentItem()))
				{
					playerQuestionPanel.SetActive(false);
				}
				else 
				{
					playerQuestionTextReplyPanel.SetActive(true);
					// A negative index uses the first player message's autoReply as the default
					// text. Otherwise the arbiter message at that index is used, with $NAME
					// replaced by the opponent's name.
					int defaultIndex = int.Parse(replyType);
					if (defaultIndex < 0)
					{
						playerReplyInputField.text = arbiterCallMessages.playerMessageList[0].autoReply;
					}
					else
					{
						playerReplyInputField.text = arbiterCallMessages.arbiterMessageList[defaultIndex].Replace("$NAME", opponent.PlayerName);
					}
				}
			}
		});
	}

	public void OnOnGoingArbiterCall (OnGoingArbiterCall onGoingCall)
	{
		ClearArbiterCallOptions();
		callRequest = null;
		this.onGoingCall = onGoingCall;
		PairingData.callID = onGoingCall.callResponse.callID;
		setupArbiterCallView(this.onGoingCall.callResponse, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
		leftVolumeButton.SetActive(false);
		rightVolumeButton.SetActive(false);
		leftMessageButton.SetActive(false);
		rightMessageButton.SetActive(false);

		// An ongoing call can have arbiters who are invited but have not joined yet; the label
		// changes depending on whether there are any.
		bool anyInviting = this.onGoingCall.callingArbiterList != null && this.onGoingCall.callingArbiterList.Count > 0;

		string attendingMessage = "";
		// The inviting part starts with " is calling " and adds "You, " when the local player is
		// among those called; other called arbiters' names are appended in the loop below.
		string invitingMessage = anyInviting ? " is calling "+ (this.onGoingCall.callingArbiterList.Contains(PlayerInfo.Instance.playerId) ? "You, " : "") : "";
		foreach (var arbiter in tournamentItem.arbiters)
		{
			if (this.onGoingCall.attendingArbiters.Contains(arbiter.playerId))
			{
				// When arbiters are being invited, only the first attending arbiter is named. For
				// example, attending A and B with C called gives "A is calling C".
				if(!anyInviting || attendingMessage.Length == 0)
				{
					attendingMessage += arbiter.name + ", ";
				}
			}
			if (this.onGoingCall.callingArbiterList != null && this.onGoingCall.callingArbiterList.Contains(arbiter.playerId))
			{
				if(arbiter.playerId != PlayerInfo.Instance.playerId)
				{
					invitingMessage += arbiter.name + ", ";
				}
			}
		}
		// Both strings end with ", " from the loop, so the last two characters are cut off.
		attendingMessage = attendingMessage.Substring(0 , attendingMessage.Length - 2);
		if(anyInviting)
		{
			invitingMessage = invitingMessage.Substring(0 , invitingMessage.Length - 2);
		}
		joinCallButton.SetActive(true);
		watchButtonInsideJoinCall.SetActive(false);
		// The join image shows for the local player if they are one of the first two listed
		// tournament arbiters or are among those being called.
		joinCallButtonImage.SetActive(tournamentItem.arbiters[0].playerId == PlayerInfo.Instance.playerId || tournamentItem.arbiters[1].playerId == PlayerInfo.Instance.playerId || (this.onGoingCall.callingArbiterList != null && this.onGoingCall.callingArbiterList.Contains(PlayerInfo.Instance.playerId)));
		joinCallButtonTopText.text = attendingMessage + invitingMessage;
		joinCallButtonBottomText.text = "Move : " + this.onGoingCall.callResponse.moveNumber;
		timeSlot.gameObject.SetActive(false);
		watchButton.gameObject.SetActive(false);
		currentTimeSlotText.gameObject.SetActive(false);
	}

	public void OnArbiterCallBoardHistory(ArbiterCallBoardHistory callBoardHistory)
	{
		ClearArbiterCallOptions();
		onGoingCall = null;
		leftVolumeButton.SetActive(showPlayerMessageButtons);
		rightVolumeButton.SetActive(showPlayerMessageButtons);
		leftMessageButton.SetActive(showPlayerMessageButtons);
		rightMessageButton.SetActive(showPlayerMessageButtons);
		// A history callback marks a row that shows call history; without one, the row drops its
		// call ID and falls back to the watch/join view.
		if(OnHistoryClickCallback != null)
		{
			timeSlot.gameObject.SetActive(false);
			watchButton.gameObject.SetActive(false);
			currentTimeSlotText.gameObject.SetActive(false);
			historyCallButton.SetActive(true);
			joinCallButtonInsideHistory.SetActive(Utilities.CanIJoinTheCall(BaseController.Instance.GetTournamentItem()));
			int leftIconCalCount;
			int rightIconCallCount;
			// A white king placed left of centre means white is drawn on the left, so the white
			// count goes to the left label.
			if(whiteKing.localPosition.x < 0)
			{
				leftIconCalCount = callBoardHistory.whiteCallCount;
				rightIconCallCount = callBoardHistory.blackCallCount;
			}
			else
			{
				leftIconCalCount = callBoardHistory.blackCallCount;
				rightIconCallCount = callBoardHistory.whiteCallCount;
			}
			leftArbiterCallTimesText.gameObject.SetActive(true);
			rightArbiterCallTimesText.gameObject.SetActive(true);
			// "s" is added only for counts above 1, so 2 gives "2 Calls" and 1 gives "1 Call".
			leftArbiterCallTimesText.text = leftIconCalCount +" Call"+(leftIconCalCount > 1 ? "s" : "");
			rightArbiterCallTimesText.text = rightIconCallCount +" Call"+(rightIconCallCount > 1 ? "s" : "");
			arbiterCallTimesText.text = "Arbiter Called\n" + callBoardHistory.arbiterCallCount +" Time"+(callBoardHistory.arbiterCallCount > 1 ? "s" : "");
			// A status above 1 removes the join button and the grey overlay, and moves the result
			// icons to a different set of positions and scale.
			if(PairingData.gameStatus > 1)
			{
				joinCallButtonInsideHistory.SetActive(false);
				historyCallButtonGreyout.color = new Color(0,0,0,0);
				ViewUtils.SetYPos(drawIcon.transform, -7);
				ViewUtils.SetYPos(draw1Icon.transform, -7);
				ViewUtils.SetYPos(draw0Icon.transform, -7);
				ViewUtils.SetYPos(winIcon.transform, 0);
				ViewUtils.SetYPos(resultText.transform, -5);
				winIcon.transform.localScale = new Vector3(0.3f,0.3f);
			}
			else
			{
				joinCallButtonInsideHistory.SetActive(Utilities.CanIJoinTheCall(BaseController.Instance.GetTournamentItem()));
				historyCallButtonGreyout.color = new Color(0,0,0,0.3f);
				ViewUtils.SetYPos(drawIcon.transform, -55);
				ViewUtils.SetYPos(draw1Icon.transform, -55);
				ViewUtils.SetYPos(draw0Icon.transform, -55);
				ViewUtils.SetYPos(winIcon.transform, -45);
				ViewUtils.SetYPos(resultText.transform, -50);
				winIcon.transform.localScale = new Vector3(0.35f,0.35f);
			}
		}
		else
		{
			PairingData.callID = 0;
			setWatchJoinView();
		}
	}

	public void OnArbiterCallEnd (ArbiterEndCall endCall)
	{
		// Only an end message whose call ID matches this board's current call clears the call
		// state.
		if (PairingData.callID == endCall.resolutionSelection.callID)
		{
			PairingData.callID = 0;
			ClearArbiterCallOptions();
			onGoingCall = null;
			callRequest = null;
			leftVolumeButton.SetActive(showPlayerMessageButtons);
			rightVolumeButton.SetActive(showPlayerMessageButtons);
			leftMessageButton.SetActive(showPlayerMessageButtons);
			rightMessageButton.SetActive(showPlayerMessageButtons);
			setWatchJoinView();
		}
	}

	private void setupArbiterCallView(ArbiterCallResponse callRequest , out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson)
	{
		// The white timer always goes on the left and the black timer on the right, whichever side
		// the profiles are on.
		setCallingPersonAndOpponent(callRequest, out opponent, out callingPerson);

		leftTimer.gameObject.SetActive(true);
		leftTimer.SetTime(callRequest.whiteTimeRemaining, true);
		rightTimer.gameObject.SetActive(true);
		rightTimer.SetTime(callRequest.blackTimeRemaining, true);
		// The raised-hand icon appears on whichever side holds the calling player, and only for
		// users allowed to answer player queries.
		if (callingPerson != null && Utilities.CanIRespondToUserQueries(BaseController.Instance.GetTournamentItem()))
		{
			if (callingPerson.transform.parent.Equals(leftProfilesHolder))
			{
				leftHandRaiseIcon.SetActive(true);
			}
			else
			{
				rightHandRaiseIcon.SetActive(true);
			}
		}
	}

	public bool OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
	{
		// Player lists A and B are searched in that order; the first profile whose ID matches sets
		// the mute icon on its side, and true means a match was found.
		foreach (var profile in playerAList)
		{
			if(profile.PlayerID == mutePlayer.mutePlayer)
			{
				if (profile.transform.parent.Equals(leftProfilesHolder))
				{
					leftMuteIcon.SetActive(mutePlayer.isMute);
				}
				else
				{
					rightMuteIcon.SetActive(mutePlayer.isMute);
				}
				return true;
			}
		}

		foreach (var profile in playerBList)
		{
			if(profile.PlayerID == mutePlayer.mutePlayer)
			{
				if (profile.transform.parent.Equals(leftProfilesHolder))
				{
					leftMuteIcon.SetActive(mutePlayer.isMute);
				}
				else
				{
					rightMuteIcon.SetActive(mutePlayer.isMute);
				}
				return true;
			}
		}
		return false;
	}
}
