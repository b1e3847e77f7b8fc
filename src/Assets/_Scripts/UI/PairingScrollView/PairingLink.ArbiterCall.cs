/*
 * Handles the arbiter's clicks on a pairing row during arbiter calls: answering a player's
 * question, muting a player, sending predefined messages and joining or opening call history. Most
 * actions first fetch the predefined arbiter message set from BaseController, then send
 * ArbiterMessageRespond, MuteTournamentPlayer or ArbiterCallJoinRequest messages. The question
 * reply handlers depend on callRequest, which is set by OnArbiterCallResponse, and they use its
 * callType to index the player message list. setCallingPersonAndOpponent resolves which profile
 * made the call and which is the opponent.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;


public partial class PairingLink
{
	public void OnPlayerQuestionYesClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
		{
			var predefinedMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
			setCallingPersonAndOpponent(callRequest, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
			// Yes sends two messages: a popup to the opponent and the permission reply to the
			// caller, using the question's own display type.
			sendArbiterMessage(opponent, "Your opponent went to washroom with our permission.", (int) MessageDataConstants.ArbiterMessageDisplayType.Popup);
			sendArbiterMessage(callingPerson, "Yes, you can go!", predefinedMessage.displayType);
		});
	}

	public void OnPlayerQuestionNoClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
		{
			var predefinedMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
			setCallingPersonAndOpponent(callRequest, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
			// No only tells the caller; the opponent gets no message.
			sendArbiterMessage(callingPerson, "NO, you can't go now!", predefinedMessage.displayType);
		});
	}

	public void OnPlayerQuestionReplyTextInputClick()
	{
		AudioObject.Instance.PlayButtonClick();
		if(callRequest != null)
		{
			setCallingPersonAndOpponent(callRequest, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
			if(opponent != null)
			{
				BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
				{
					var predefinedMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
					// The question's autoReplyToPlayer decides who the popup targets.
					// CallingPlayer sends the reply only to the caller. OpponentPlayer sends it to
					// the opponent and also sends the first player message's autoReply to the
					// caller.
					if(predefinedMessage.autoReplyToPlayer == (int)MessageDataConstants.ArbiterCallAutoReplyType.CallingPlayer)
					{
						openArbiterMessagePopup(callingPerson, playerReplyInputField.text, null, "");
					}
					else if(predefinedMessage.autoReplyToPlayer == (int)MessageDataConstants.ArbiterCallAutoReplyType.OpponentPlayer)
					{
						openArbiterMessagePopup(opponent, playerReplyInputField.text, callingPerson, arbiterCallMessages.playerMessageList[0].autoReply);
					}
				});
			}
		}
	}

	public void OnPlayerQuestionReplyTextSendClick() 
	{
		AudioObject.Instance.PlayButtonClick();
		if(callRequest != null)
		{
			BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
			{
				setCallingPersonAndOpponent(callRequest, out PlayerViewNonGame opponent , out PlayerViewNonGame callingPerson);
				if(opponent != null)
				{
					var predefinedMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
					// The typed text goes to the caller for CallingPlayer. For any other reply
					// type, the caller gets the first player message's autoReply and the opponent
					// gets the typed text.
					if(predefinedMessage.autoReplyToPlayer == (int)MessageDataConstants.ArbiterCallAutoReplyType.CallingPlayer)
					{
						sendArbiterMessage(callingPerson, playerReplyInputField.text, predefinedMessage.displayType);
					}
					else
					{
						sendArbiterMessage(callingPerson, arbiterCallMessages.playerMessageList[0].autoReply, arbiterCallMessages.playerMessageList[0].displayType);
						sendArbiterMessage(opponent, playerReplyInputField.text, predefinedMessage.displayType);
					}
				}
			});
		}
	}

	public void OnLeftVolumeButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// The player to mute is the first profile found under the button's parent, so the button
		// must share a parent with that side's profile.
		PlayerViewNonGame[] playerList = leftVolumeButton.transform.parent.GetComponentsInChildren<PlayerViewNonGame>();
		if(playerList != null && playerList.Length > 0)
		{
			BaseController.Instance.RequestArbiterCallPredefinedMessages(predefinedMessages =>
			{
				// The icon is toggled first, and its new state is sent as isMute. Turning mute on
				// also schedules the icon to hide locally after playerMuteTime.
				if(leftMuteIcon.activeSelf)
				{
					leftMuteIcon.SetActive(false);
				}
				else
				{
					leftMuteIcon.SetActive(true);
					Scene0Controller.Instance.CallAfterDelay(predefinedMessages.playerMuteTime, ()=>{leftMuteIcon.SetActive(false);});
				}
				sendMutePlayerMessage(playerList[0].PlayerID, predefinedMessages.playerMuteTime, leftMuteIcon.activeSelf);
			});
		}
	}

	public void OnRightVolumeButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		PlayerViewNonGame[] playerList = rightVolumeButton.transform.parent.GetComponentsInChildren<PlayerViewNonGame>();
		if(playerList != null && playerList.Length > 0)
		{
			BaseController.Instance.RequestArbiterCallPredefinedMessages(predefinedMessages =>
			{
				if(rightMuteIcon.activeSelf)
				{
					rightMuteIcon.SetActive(false);
				}
				else
				{
					rightMuteIcon.SetActive(true);
					Scene0Controller.Instance.CallAfterDelay(predefinedMessages.playerMuteTime, ()=>{rightMuteIcon.SetActive(false);});
				}
				sendMutePlayerMessage(playerList[0].PlayerID, predefinedMessages.playerMuteTime, rightMuteIcon.activeSelf);
			});
		}
	}

	void sendMutePlayerMessage(long playerID, int muteTimeInSecs, bool isMute)
    {
        Messages.MessageHandler.Instance.SendMessage(new Messages.MuteTournamentPlayer() {
            tID = BaseController.Instance.TournamentID,
            mutePlayer = playerID,
            timeInSecs = muteTimeInSecs,
            isMute = isMute
        });
    }

	public void OnLeftMessageButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// The message target is the first profile under the button's parent, with no preselected
		// message and no caller notification.
		var playerList = leftMessageButton.transform.parent.GetComponentsInChildren<PlayerViewNonGame>();
		if(playerList != null && playerList.Length > 0 )
		{
			openArbiterMessagePopup(playerList[0], "", null, "");
		}
	}

	public void OnRightMessageButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		PlayerViewNonGame[] playerList = rightMessageButton.transform.parent.GetComponentsInChildren<PlayerViewNonGame>();
		if(playerList != null && playerList.Length > 0 )
		{
			openArbiterMessagePopup(playerList[0], "", null, "");
		}
	}

	private void openArbiterMessagePopup(PlayerViewNonGame targetPlayer, string preselectMessage, PlayerViewNonGame callingPlayer, string messageToCallingPerson)
	{
		BaseController.Instance.RequestArbiterCallPredefinedMessages(arbiterCallMessages =>
		{
			List<string> messagesForTargetPlater = new List<string>();
			foreach(string message in arbiterCallMessages.arbiterMessageList)
			{
				// Each predefined arbiter message has $NAME replaced by the target's name before
				// it is listed.
				messagesForTargetPlater.Add(message.Replace("$NAME",targetPlayer.PlayerName));
			}

			// The popup is a shared single instance on Layer2, so each open replaces the previous
			// list and callback.
			var predefinedMessagePopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>(PopupLayer.Instance.Layer2);
			predefinedMessagePopup.SetArbiterList(messagesForTargetPlater, preselectMessage, new CommonUtils.GenericCallbackWithData((selectedMessage) =>
			{
				// The caller notice is sent as a popup before the chosen message, which goes to
				// the target as chat. An empty caller notice is still sent when a caller is given.
				if(callingPlayer != null)
				{
					sendArbiterMessage(callingPlayer, messageToCallingPerson, (int)MessageDataConstants.ArbiterMessageDisplayType.Popup);
				}
				sendArbiterMessage(targetPlayer, selectedMessage?.ToString() ?? "",(int)MessageDataConstants.ArbiterMessageDisplayType.Chat);
				predefinedMessagePopup.hidePopup();				
			}));
			predefinedMessagePopup.showPopup();
		});
	}
	
	private void sendArbiterMessage(PlayerViewNonGame player , string message, int displayType)
	{
		MessageHandler.Instance.SendMessage(new ArbiterMessageRespond() {
			tID = BaseController.Instance.TournamentID,
			boardId = PairingData.boardId,
			callID = callRequest != null ? callRequest.callID : 0,
			targetPlayer = player.PlayerID,
			message = message,
			displayType = displayType
		});
	}

	public void OnJoinCallButtonClick()
	{
		// The click counts only if one of the three join visuals is shown, so a hidden join button
		// does nothing.
		if(joinCallButtonImage.activeSelf || joinCallButtonInsideWatch.activeSelf || joinCallButtonInsideHistory.activeSelf)
		{
			AudioObject.Instance.PlayButtonClick();
			sendArbiterJoinCallMessage();
		}
	}
	
	private void sendArbiterJoinCallMessage()
	{
		MessageHandler.Instance.SendMessage(new ArbiterCallJoinRequest() {
			tID = BaseController.Instance.TournamentID,
			boardId = PairingData.boardId,
			callID = callRequest != null ? callRequest.callID : onGoingCall != null ? onGoingCall.callResponse.callID : 0,
			isFromInvite = onGoingCall != null
		}, true);
	}

	public void OnCallHistoryClick()
	{
		// Rows without a board (ID 0 or below) ignore history clicks.
		if (PairingData.boardId > 0)
		{
			AudioObject.Instance.PlayButtonClick();
			OnHistoryClickCallback?.Invoke(this);
		}
	}
}
