/*
 * Shows one arbiter call request for the current board and lets the arbiter answer it. SetData
 * reads the stored PlayerList, works out which player made the call and which is the opponent, and
 * chooses the reply controls from the predefined message entry indexed by the call type. Most
 * button handlers fetch the predefined messages again through BaseController and send
 * ArbiterMessageRespond messages through sendArbiterMessage, which tags each one with the
 * tournament, the board and this call's ID. SetData must run before any handler, because every
 * handler reads callRequest, playerList, callingPerson or opponent.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Messages;
using CommonLib;

public class ArbiterCallRequestInGamePanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI callingPersonName;
    [SerializeField]
    private GameObject playerQuestionYesNoButton;
    [SerializeField]
    private GameObject playerQuestionTextReplyPanel;
    [SerializeField]
    private TextMeshProUGUI playerQuestionText;
    [SerializeField]
    private TMP_InputField playerReplyInputField;
    [SerializeField]
    private GameObject whitePlayerMessageButton, blackPlayerMessageButton;
    [SerializeField]
    private TextMeshProUGUI whitePlayerName, blackPlayerName;

    /// <summary>
    /// Request this panel answers; its callID goes into every message and join request sent from
    /// here.
    /// </summary>
    private ArbiterCallResponse callRequest;
    private PlayerList playerList;
    /// <summary>
    /// Filled by setCallingPersonAndOpponent; the button handlers read these when they run, so a
    /// later SetData call changes who they target.
    /// </summary>
    private BasePlayer opponent, callingPerson;

    /// <summary>
    /// callingPerson must match a player in the stored PlayerList, or reading its name below fails
    /// on a null player.
    /// </summary>
    public void SetData(ArbiterCallResponse callRequest, ArbiterCallPredefinedMessages arbiterCallMessages)
    {
        gameObject.SetActive(true);

        this.callRequest = callRequest;
        playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();

        setCallingPersonAndOpponent();

        callingPersonName.text = callingPerson.name;
        // Call type 0 is a plain call to talk, so the per-player message buttons are shown only
        // for positive types.
        bool hasMessageButtons = callRequest.callType > 0;
        whitePlayerMessageButton.SetActive(hasMessageButtons);
        blackPlayerMessageButton.SetActive(hasMessageButtons);
        whitePlayerName.text = playerList.whiteTeamPlayers[0].name;
        blackPlayerName.text = playerList.blackTeamPlayers[0].name;

        if(this.callRequest.callType != 0)
        {
            // playerMessageList is indexed directly by callType, so every call type sent by the
            // server needs an entry at that position.
            var playerMessage = arbiterCallMessages.playerMessageList[this.callRequest.callType];
            playerQuestionText.text = playerMessage.question;

            // Only the text before the first ':' decides the reply style. For example, "Yes:..."
            // gives "Yes" and shows the yes/no buttons, while "4:..." gives "4".
            var autoReply = playerMessage.autoReply.Split(':')[0];
            if(autoReply.Equals("Yes", System.StringComparison.OrdinalIgnoreCase))
            {
                playerQuestionYesNoButton.SetActive(true);
                playerQuestionTextReplyPanel.SetActive(false);
            }
            else
            {
                playerQuestionYesNoButton.SetActive(false);
                playerQuestionTextReplyPanel.SetActive(true);

                // Any value other than "Yes" must parse as an integer, or int.Parse throws a
                // FormatException and the panel stays half set up.
                int autoReplyMessageID = int.Parse(autoReply);
                // A negative ID falls back to the autoReply of entry 0. Otherwise the arbiter
                // message at that index is used, with $NAME replaced by the opponent's name: with
                // ID 4 and opponent "Ann", arbiterMessageList[4] is used with "Ann" in place of
                // $NAME.
                if(autoReplyMessageID < 0)
                    playerReplyInputField.text = arbiterCallMessages.playerMessageList[0].autoReply;
                else
                    playerReplyInputField.text = arbiterCallMessages.arbiterMessageList[autoReplyMessageID].Replace("$NAME", opponent.name);
            }
        }
        else //Call to talk, no message from player
        {
            playerQuestionYesNoButton.SetActive(false);
            playerQuestionTextReplyPanel.SetActive(false);
            playerQuestionText.text = "is calling you to join the call.";
        }
    }

    public void OnYesButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // Sends two messages: a fixed notice to the opponent with display type 1, then the
        // approval to the caller with the display type of the caller's message entry.
        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages arbiterCallMessages)=> {
            var playerMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
            
            sendArbiterMessage(opponent, "Your opponent went to washroom with our permission.", 1);
            sendArbiterMessage(callingPerson, "Yes, you can go!", playerMessage.displayType);
        });
    }

    public void OnNoButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages arbiterCallMessages) => {
            var playerMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
            
            // A refusal goes only to the caller; the opponent is not told.
            sendArbiterMessage(callingPerson, "NO, you can't go now!", playerMessage.displayType);
        });
    }

    public void OnSendButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages arbiterCallMessages) => {
            // Without an opponent nothing is sent at all, not even the reply to the caller.
            if(opponent != null)
            {
                var playerMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
                // When autoReplyToPlayer is 1, the typed reply goes back to the caller. For any
                // other value, the caller gets the standard reply from entry 0 and the typed text
                // goes to the opponent.
                if(playerMessage.autoReplyToPlayer == 1)
                {
                    sendArbiterMessage(callingPerson, playerReplyInputField.text, playerMessage.displayType);
                }
                else
                {
                    sendArbiterMessage(callingPerson, arbiterCallMessages.playerMessageList[0].autoReply, arbiterCallMessages.playerMessageList[0].displayType);
                    sendArbiterMessage(opponent, playerReplyInputField.text, playerMessage.displayType);
                }
            }
        });
    }

    public void OnJoinCallButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ArbiterCallJoinRequest joinRequest = new ArbiterCallJoinRequest();
        joinRequest.tID = BaseController.Instance.TournamentID;
        joinRequest.boardId = GameTableController.Instance.BoardID;
        joinRequest.callID = callRequest.callID;
        // Marks this join as coming from the request panel rather than from an invitation.
        joinRequest.isFromInvite = false;

        MessageHandler.Instance.SendMessage(joinRequest);
    }

    public void OnLeftMessageButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Opens the message popup for the first white player, with nothing preselected and no
        // extra message to the caller.
        openArbiterMessagePopup(playerList.whiteTeamPlayers[0], "", null, "");
    }

    public void OnRightMessageButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        openArbiterMessagePopup(playerList.blackTeamPlayers[0], "", null, "");
    }

    public void OnInputButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages arbiterCallMessages) => {
            var playerMessage = arbiterCallMessages.playerMessageList[callRequest.callType];
            // Mirrors OnSendButtonClick but opens the popup so the text can be edited first. Value
            // 1 targets the caller, and value 2 targets the opponent while sending entry 0's
            // autoReply to the caller. Any other value does nothing.
            if(playerMessage.autoReplyToPlayer == 1)
            {
                openArbiterMessagePopup(callingPerson, playerReplyInputField.text, null, "");
            }
            else if(playerMessage.autoReplyToPlayer == 2)
            {
                openArbiterMessagePopup(opponent, playerReplyInputField.text, callingPerson, arbiterCallMessages.playerMessageList[0].autoReply);
            }
        });
    }

    /// <summary>
    /// Fills the popup with every arbiter message personalised for targetPlayer. When a message is
    /// chosen, the optional note goes to callingPlayer first (display type 1), then the choice goes
    /// to targetPlayer (display type 0), and the popup closes.
    /// </summary>
    private void openArbiterMessagePopup(BasePlayer targetPlayer, string preselectMessage, BasePlayer callingPlayer, string messageToCallingPerson)
    {
        BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages arbiterCallMessages) => {
            List<string> preFilledMessageList = new List<string>();
            foreach(string message in arbiterCallMessages.arbiterMessageList)
            {
                preFilledMessageList.Add(message.Replace("$NAME", targetPlayer.name));
            }
            var predefinedMessagePopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>(PopupLayer.Instance.Layer2);
            predefinedMessagePopup.SetArbiterList(preFilledMessageList, preselectMessage, (object selectedMessage) => {

                // The caller note is sent only when a caller is given and the note is not blank,
                // so the left and right message buttons send a single message.
                if(callingPlayer != null && messageToCallingPerson != null && messageToCallingPerson.Trim().Length > 0)
                {
                    sendArbiterMessage(callingPlayer, messageToCallingPerson, 1);
                }

                // A null selection is sent as an empty message rather than being skipped.
                sendArbiterMessage(targetPlayer, selectedMessage == null ? "" : selectedMessage.ToString(), 0);
                predefinedMessagePopup.hidePopup();
            });
            predefinedMessagePopup.showPopup();
        });        
    }
    
    /// <summary>
    /// Both fields are reset first so that values from an earlier request do not survive. The
    /// caller is the player whose ID matches, and the opponent is the last non-matching player
    /// scanned, with black after white. For example, with white A and black B called by B,
    /// callingPerson is B and opponent is A.
    /// </summary>
    private void setCallingPersonAndOpponent()
    {
        opponent = null;
        callingPerson = null;
        foreach(BasePlayer player in playerList.whiteTeamPlayers)
        {
            if(player.playerId == callRequest.callingPerson)
                callingPerson = player;
            else
                opponent = player;
        }
        foreach(BasePlayer player in playerList.blackTeamPlayers)
        {
            if(player.playerId == callRequest.callingPerson)
                callingPerson = player;
            else
                opponent = player;
        }
    }

    /// <summary>
    /// The tournament and board IDs come from the global controllers at send time, and the call ID
    /// comes from this panel's request.
    /// </summary>
    private void sendArbiterMessage(BasePlayer player, string message, int displayType)
    {
        ArbiterMessageRespond messageRespond = new ArbiterMessageRespond();
        messageRespond.tID = BaseController.Instance.TournamentID;
        messageRespond.boardId = GameTableController.Instance.BoardID;
        messageRespond.callID = callRequest.callID;
        messageRespond.targetPlayer = player.playerId;
        messageRespond.message = message;
        messageRespond.displayType = displayType;

        MessageHandler.Instance.SendMessage(messageRespond, false);
    }
}
