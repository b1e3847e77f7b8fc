/*
 * Shows a sliding panel in one of two modes: a pending arbiter call, with the caller's name and
 * queue number, or a plain arbiter message with an okay button. The callResponse field tells the
 * modes apart. The call overload of SetData sets it, and the message overload and
 * CloseWaitingWindow clear it. Queue updates, cancellation and panel taps all check it, so a
 * message panel ignores queue updates and only a message panel closes on tap.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using TMPro;
using UnityEngine;

public class ArbiterWaitingWindow : MonoBehaviour {
    [SerializeField]
    private RectTransform myPanelSize;
    [SerializeField]
    private RectTransform panelHolder;
    [SerializeField]
    private GameObject arbiterIcon;
    [SerializeField]
    private GameObject handRaiseIcon;
    [SerializeField]
    private TextMeshProUGUI messageText;
    [SerializeField]
    private TextMeshProUGUI messageTextShadow;
    [SerializeField]
    private GameObject cancelButton;
    [SerializeField]
    private GameObject okayButton;

    /// <summary>
    /// Pending call on show; null in message mode or after the panel closes.
    /// </summary>
    private ArbiterCallResponse callResponse = null;

    /// <summary>
    /// Enters call mode and fills the text at once from the completed IDs already stored, instead
    /// of waiting for the next update.
    /// </summary>
    public void SetData(ArbiterCallResponse callResponse) {
        this.callResponse = callResponse;

        gameObject.SetActive(true);
        showWaitingWindow(true);

        okayButton.SetActive(false);
        arbiterIcon.SetActive(false);
        handRaiseIcon.SetActive(true);

        OnCompletedArbiterCallIDList(ArbiterCallData.Instance.CompletedCallIDs);
    }

    /// <summary>
    /// Rebuilds the caller line and queue number. When the player made the call, it shows "You are"
    /// and enables cancel. Otherwise the name comes from the stored player list: the first white
    /// player if their ID matches, else the first black player.
    /// </summary>
    public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList) {
        if (callResponse != null) {
            string display;
            int showCallId;
            if (callResponse.callingPerson == PlayerInfo.Instance.playerId) {
                display = "You are";
                cancelButton.SetActive(true);
            } else {
                PlayerList playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
                if (playerList.whiteTeamPlayers[0].playerId == callResponse.callingPerson) {
                    display = playerList.whiteTeamPlayers[0].name;
                } else {
                    display = playerList.blackTeamPlayers[0].name;
                }

                display += " is";
                cancelButton.SetActive(false);
            }

            display += " Calling an Arbiter.<size=30>\n\n</size>";
            showCallId = callResponse.callID;
            // Subtracts the first completed ID plus the number of further completed IDs. For
            // callID 10 with completed IDs 5, 6, 7: 10 - (5 + 2) = 3. A null or empty list leaves
            // the raw call ID.
            if (completedList != null && completedList.completedCallIDs.Count > 0) {
                showCallId -= completedList.completedCallIDs[0] + (completedList.completedCallIDs.Count - 1);
            }
            display += "Queue No. " + showCallId;

            messageText.text = messageTextShadow.text = display;
        }
    }

    public void SetData(string arbiterMessage) {
        callResponse = null;

        gameObject.SetActive(true);
        showWaitingWindow(true);

        okayButton.SetActive(true);
        cancelButton.SetActive(false);
        arbiterIcon.SetActive(true);
        handRaiseIcon.SetActive(false);

        messageText.text = messageTextShadow.text = arbiterMessage;
    }

    /// <summary>
    /// Closes only when the cancellation names the call on show; the result tells the caller
    /// whether it matched.
    /// </summary>
    public bool CancelArbiterCall(CancelArbiterCallResponse cancelResponse) {
        if (callResponse.callID == cancelResponse.callID) {
            CloseWaitingWindow(true);
            return true;
        }

        return false;
    }

    private void showWaitingWindow(bool animate) {
        if (animate) {
            panelHolder.DOLocalMoveY(0f, 0.2f);
            return;
        }

        panelHolder.localPosition = new Vector3(0, 0);
    }

    /// <summary>
    /// The hidden position is one panel height below the shown position of 0, so the panel slides
    /// out of view over 0.2 seconds.
    /// </summary>
    public void CloseWaitingWindow(bool animate) {
        callResponse = null;
        if (animate) {
            panelHolder.DOLocalMoveY(-myPanelSize.sizeDelta.y, 0.2f);
            return;
        }

        panelHolder.localPosition = new Vector3(0, -myPanelSize.sizeDelta.y);
    }

    public void OnCancelClick() {
        AudioObject.Instance.PlayButtonClick();

        MessageHandler.Instance.SendMessage(new CancelArbiterCallRequest() {
            tID = callResponse.tID,
            callID = callResponse.callID,
            boardId = callResponse.boardId
        }, true, 1f);
    }

    /// <summary>
    /// A pending-call panel stays open on tap; only message mode closes here.
    /// </summary>
    public void OnPanelClick() {
        if (callResponse == null) {
            AudioObject.Instance.PlayButtonClick();
            CloseWaitingWindow(true);
        }
    }
}
