/*
 * Popup used in two ways during arbiter calls. For a player, SetMessageList lists the predefined
 * questions that fit the current turn, and picking one sends an ArbiterCallRequest (question 0
 * asks for confirmation first). For an arbiter, the SetArbiterList overloads show message
 * templates above a custom-message input. Picking a template copies it into the input, and
 * OnSendMessageClick either sends an ArbiterMessageRespond to each selected player or passes the
 * text to a supplied callback. Message rows form a pool that grows by cloning the first pooled
 * view; each setup first calls clearAll, then sizes the popup to its content, capped at 1220.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using TMPro;

using Messages;
using static Messages.MessageDataConstants;

public class ArbiterCallPredefinedMessagePopup : BasePopup
{
    /// <summary>
    /// Stands in for $NAME when both players are selected. OnSendMessageClick replaces it with each
    /// recipient's own name.
    /// </summary>
    const string BOTH_PLAYERS_NAME = "<BOTH_PLAYERS>";
    const string JOIN_WITH_VIDEO_CALL = "Join with Video Call";

    [SerializeField]
    private RectTransform scrollPanel = null;
    [SerializeField]
    private VerticalLayoutGroup verticalLayout = null;
    [SerializeField]
    private ArbiterPredefinedMessage callArbiterMessage = null;
    [SerializeField]
    private ArbiterPredefinedMessage joinCallMessage = null;
    [SerializeField]
    private List<ArbiterPredefinedMessage> predefinedMessageList = null;

    [SerializeField]
    private CoachingSelectingUserView whitePlayerView = null;
    [SerializeField]
    private CoachingSelectingUserView blackPlayerView = null;
    [SerializeField]
    private GameObject playerSelectionPanel = null;
    [SerializeField]
    private GameObject customMessagePanel = null;
    [SerializeField]
    private TMP_InputField customMessageInput = null;

    /// <summary>
    /// Set by the callback overload of SetArbiterList. When it is null, OnSendMessageClick uses the
    /// built-in send-to-players path.
    /// </summary>
    private CommonUtils.GenericCallbackWithData sendMessageClickCallback;
    /// <summary>
    /// Keeps the raw templates with $NAME still in them, so names can be put in again whenever the
    /// player selection changes.
    /// </summary>
    private List<string> predefinedArbiterMessageList;

    public void SetMessageList(List<PredefinedArbiterQuestion> predefinedMessageDataList)
    {
        ArbiterCallResponse response = ArbiterCallData.Instance.GetArbiterCallBasedOnCallingPlayer(PlayerInfo.Instance.playerId);
        // In case it doesn't have any response, create new ones
        if (response == null)
        {
            // One less than the count is needed because the index-0 question uses the dedicated
            // callArbiterMessage view, not a pooled row.
            createNewViewList(predefinedMessageDataList.Count - 1);
        }

        clearAll();

        HeaderText = "Need Help?";
        int viewIndex = 0;
        // The height starts at the header plus 25 and then adds each shown row's height plus the
        // layout spacing.
        float computedHeight = headerHeight + 25;

        foreach (PredefinedArbiterQuestion predefined in predefinedMessageDataList)
        {
            // A showInMove of 0 always shows the question. A value of 1 shows it only on this
            // player's move, and 2 only on the opponent's move.
            if (predefined.showInMove == 0 || (Board.Instance.IsMyMove && predefined.showInMove == 1) || (!Board.Instance.IsMyMove && predefined.showInMove == 2))
            {
                if (predefined.index == 0)
                {
                    callArbiterMessage.SetData(predefined, onStudentPredefinedSelection);
                    computedHeight += ((RectTransform)callArbiterMessage.transform).rect.height;
                }
                else if (response == null)
                {
                    predefinedMessageList[viewIndex].SetData(predefined, onStudentPredefinedSelection);
                    computedHeight += ((RectTransform)predefinedMessageList[viewIndex].transform).rect.height;
                    viewIndex++;
                }

                computedHeight += verticalLayout.spacing;
            }
        }

        popupSize.y = computedHeight > 1220 ? 1220 : computedHeight;
        updateView();
    }

    private void onStudentPredefinedSelection(PredefinedArbiterQuestion predefined)
    {
        // Index 0 is the call-an-arbiter option. It opens a confirmation on Layer2, where "yes"
        // hides the popup and then sends, and "no" only hides it. All other questions are sent at
        // once.
        if (predefined.index == 0)
        {
            ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            popup.SetMessage("Are you sure?", "The timer will be paused while you are calling an Arbiter.\nUnnecessary calls of an Arbiter might have a consequence of losing your time.\nAre you sure you want to call an Arbiter?");
            popup.SetYesNoButtonText("Call an Arbiter", "No Thank You!", 30);
            popup.SetPopupHeight(500);
            popup.SetCallback(() => {
                popup.hidePopup();
                sendCallArbiterMessage(predefined);
            }, popup.hidePopup);
            popup.showPopup(0f);
        }
        else
        {
            sendCallArbiterMessage(predefined);
        }
    }

    private void sendCallArbiterMessage(PredefinedArbiterQuestion predefined)
    {
        ArbiterCallRequest request = new ArbiterCallRequest
        {
            callType = predefined.index,
            boardId = GameTableController.Instance.BoardID,
            tID = GameTableController.Instance.TournamentID
        };
        MessageHandler.Instance.SendMessage(request, true, 1f);
    }

    /// <summary>
    /// Used with an external send callback. The scroll panel's bottom edge is raised by the custom
    /// panel's height plus 10 so the list does not overlap the input.
    /// </summary>
    public void SetArbiterList(List<string> arbiterMessageList, string preselectMessage, CommonUtils.GenericCallbackWithData sendClickCallback)
    {
        createNewViewList(arbiterMessageList.Count);

        clearAll();

        HeaderText = "Send Message";

        customMessagePanel.SetActive(true);

        sendMessageClickCallback = sendClickCallback;
        scrollPanel.offsetMin = new Vector2(scrollPanel.offsetMin.x, ((RectTransform)customMessagePanel.transform).rect.height + 10);

        int viewIndex = 0;
        float computedHeight = headerHeight + 25 + ((RectTransform)customMessagePanel.transform).rect.height;
        foreach (string predefined in arbiterMessageList)
        {
            predefinedMessageList[viewIndex].SetData(predefined, onArbiterMessageSelection);
            computedHeight += ((RectTransform)predefinedMessageList[viewIndex].transform).rect.height;
            viewIndex++;
            computedHeight += verticalLayout.spacing;
        }

        // Only marks the row whose text exactly equals preselectMessage. The input field is not
        // filled here.
        OnCustomMessageChange(preselectMessage);

        popupSize.y = computedHeight > 1220 ? 1220 : computedHeight;
        updateView();
    }

    /// <summary>
    /// Arbiter view at a game table. It copies the list so later changes to the caller's list do
    /// not alter the templates.
    /// </summary>
    public void SetArbiterList(List<string> arbiterMessageList, BasePlayer whitePlayer, BasePlayer blackPlayer)
    {
        predefinedArbiterMessageList = new List<string>(arbiterMessageList);
        createNewViewList(predefinedArbiterMessageList.Count);

        clearAll();

        HeaderText = "Send Message";

        sendMessageClickCallback = null;
        customMessagePanel.SetActive(true);
        playerSelectionPanel.SetActive(true);

        float customMessagePanelHeight = ((RectTransform)customMessagePanel.transform).rect.height;
        float playerSelectionPanelHeight = ((RectTransform)playerSelectionPanel.transform).rect.height;

        scrollPanel.offsetMin = new Vector2(scrollPanel.offsetMin.x, customMessagePanelHeight + 10);
        scrollPanel.offsetMax = new Vector2(scrollPanel.offsetMax.x, -(playerSelectionPanelHeight + 20));
        
        float computedHeight = headerHeight + 50 + customMessagePanelHeight + playerSelectionPanelHeight;
        // The height is estimated from the first row's height for Count + 1 rows, the extra row
        // being the join-call entry.
        computedHeight += (predefinedArbiterMessageList.Count + 1) * (((RectTransform)predefinedMessageList[0].transform).rect.height + verticalLayout.spacing);

        // The join-with-video row is offered only when Utilities.CanIJoinTheCall allows it for
        // tournament item 0. Otherwise the row is cleared.
        if (Utilities.CanIJoinTheCall(BaseController.Instance.GetTournamentItem(0)))
        {
            joinCallMessage.SetData(JOIN_WITH_VIDEO_CALL, onJoinArbiterCallClick);
        }
        else
        {
            joinCallMessage.Clear();
        }

        whitePlayerView.SetData(whitePlayer, true, true, onWhitePlayerSelect);
        blackPlayerView.SetData(blackPlayer, true, true, onBlackPlayerSelect);

        // Must run after both player views are set, because it reads their IsSelected state to
        // choose the name.
        setSelectedPlayerRelatedMessages();

        popupSize.y = computedHeight > 1220 ? 1220 : computedHeight;
        updateView();
    }

    private void onJoinArbiterCallClick(ArbiterPredefinedMessage selectedMessage)
    {
        ArbiterCallJoinRequest request = new ArbiterCallJoinRequest
        {
            tID = GameTableController.Instance.TournamentID,
            boardId = GameTableController.Instance.BoardID,
            callID = 0,
            isFromInvite = false
        };

        MessageHandler.Instance.SendMessage(request, true, 1f);
    }

    private void onArbiterMessageSelection(ArbiterPredefinedMessage selectedMessage)
    {
        customMessageInput.text = selectedMessage.MessageText;
    }

    /// <summary>
    /// Adds clones of the first pooled view under the same parent until the pool reaches totalData,
    /// and never removes any. For example, a pool of 3 with totalData 5 gets 2 clones, and a
    /// smaller totalData adds none. The pool must hold at least one view.
    /// </summary>
    private void createNewViewList(int totalData)
    {
        int totalViewsToCreate = totalData - predefinedMessageList.Count;
        for (int i = 0; i < totalViewsToCreate; i++)
        {
            predefinedMessageList.Add(Instantiate(predefinedMessageList[0], predefinedMessageList[0].transform.parent, false));
        }
    }

    /// <summary>
    /// A row is marked selected only when its text exactly equals the message, so any edit to the
    /// input clears the mark.
    /// </summary>
    public void OnCustomMessageChange(string message)
    {
        foreach (ArbiterPredefinedMessage messageView in predefinedMessageList)
        {
            messageView.IsSelected = message.Equals(messageView.MessageText);
        }
    }
    
    /// <summary>
    /// Rejects deselecting white while black is already deselected, so at least one player stays
    /// selected. The view state and the templates change only when the selection is accepted.
    /// </summary>
    private void onWhitePlayerSelect(bool isSelect, bool callbackAfterSelection, params long[] playersList)
    {
        if (!(isSelect || blackPlayerView.IsSelected))
        {
            Toast.Instance.ShowToast("At least one player should be selected.", 4, Toast.DisplayPosition.Middle);
            return;
        }

        whitePlayerView.SelectView(isSelect);
        setSelectedPlayerRelatedMessages();
    }

    private void onBlackPlayerSelect(bool isSelect, bool callbackAfterSelection, params long[] playersList)
    {
        if (!(isSelect || whitePlayerView.IsSelected))
        {
            Toast.Instance.ShowToast("At least one player should be selected.", 4, Toast.DisplayPosition.Middle);
            return;
        }

        blackPlayerView.SelectView(isSelect);
        setSelectedPlayerRelatedMessages();
    }

    /// <summary>
    /// If both players are selected the placeholder is used. If only white is selected, white's
    /// name is used, and if only black is selected, black's name. For example, "$NAME, please wait"
    /// becomes "White, please wait".
    /// </summary>
    private void setSelectedPlayerRelatedMessages()
    {
        string name = BOTH_PLAYERS_NAME;
        if (!blackPlayerView.IsSelected)
        {
            name = whitePlayerView.PlayerName;
        }
        else if (!whitePlayerView.IsSelected)
        {
            name = blackPlayerView.PlayerName;
        }

        int totalData = predefinedArbiterMessageList.Count;
        for (int i=0; i<totalData; i++)
        {
            predefinedMessageList[i].SetData(predefinedArbiterMessageList[i].Replace("$NAME", name), onArbiterMessageSelection);
            // If a row still reports selected after SetData, the input is refreshed so it shows
            // the template with the new name.
            if (predefinedMessageList[i].IsSelected)
            {
                customMessageInput.text = predefinedMessageList[i].MessageText;
            }
        }
    }

    public void OnSendMessageClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // The built-in path runs only with no callback and a GameTableController. It sends one
        // message per selected player, with the placeholder replaced by that player's name, and
        // then hides the popup. The callback path passes the raw text and leaves the popup open.
        if (sendMessageClickCallback == null && BaseController.Instance is GameTableController)
        {
            if (customMessageInput.text.Length > 0)
            {
                if (whitePlayerView.IsSelected)
                {
                    sendArbiterMessage(whitePlayerView.ID, customMessageInput.text.Replace(BOTH_PLAYERS_NAME, whitePlayerView.PlayerName), ArbiterMessageDisplayType.OnTheBoard);
                }

                if (blackPlayerView.IsSelected)
                {
                    sendArbiterMessage(blackPlayerView.ID, customMessageInput.text.Replace(BOTH_PLAYERS_NAME, blackPlayerView.PlayerName), ArbiterMessageDisplayType.OnTheBoard);
                }

                hidePopup();
            }
            else
            {
                Toast.Instance.ShowToast("Please select a message to send it to the players.", 2, Toast.DisplayPosition.Bottom);
            }
        }
        else
        {
            if (customMessageInput.text.Length > 0)
            {
                sendMessageClickCallback(customMessageInput.text);
            }
            else
            {
                Toast.Instance.ShowToast("Please select a message to send it to the player.", 2, Toast.DisplayPosition.Bottom);
            }
        }
    }

    /// <summary>
    /// Sends an arbiter message to one player with callID 0 and the display type converted to its
    /// integer value.
    /// </summary>
    private void sendArbiterMessage(long targetPlayer, string message, ArbiterMessageDisplayType displayType)
    {
        ArbiterMessageRespond request = new ArbiterMessageRespond
        {
            callID = 0,
            message = message,
            targetPlayer = targetPlayer,
            boardId = GameTableController.Instance.BoardID,
            tID = GameTableController.Instance.TournamentID,
            displayType = (int)displayType
        };

        MessageHandler.Instance.SendMessage(request, false, 1f);
    }

    /// <summary>
    /// Resets both scroll offsets to -5, hides the optional panels and clears every row, including
    /// pooled clones. Each setup method then turns on only what it needs.
    /// </summary>
    private void clearAll()
    {
        scrollPanel.offsetMax = new Vector2(scrollPanel.offsetMax.x, -5);
        scrollPanel.offsetMin = new Vector2(scrollPanel.offsetMin.x, -5);
        customMessagePanel.SetActive(false);
        playerSelectionPanel.SetActive(false);

        joinCallMessage.Clear();
        callArbiterMessage.Clear();

        foreach (ArbiterPredefinedMessage messageView in predefinedMessageList)
        {
            messageView.Clear();
        }
    }
}
