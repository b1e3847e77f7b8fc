/*
 * Shows a draw, draw-accept or resign proposal with a vote toggle and a "votes/team size" counter.
 * SetData fills the panel and sizes it to the message. Vote responses replace the stored voter
 * list and recount through RefreshVote. The toggle sends a vote request only for user clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class GameEndSuggestionPanel : MonoBehaviour {

    [SerializeField]
    private Text senderName, message, voteCount;

    [SerializeField]
    private Image drawIcon, resignIcon;

    [SerializeField]
    private Toggle voteButton;

    private const int BARE_PANEL_HEIGHT = 75;
    private GameChat suggestionChat;
    /// <summary>
    /// Set while RefreshVote changes the toggle in code, so OnVoteClicked does not send a vote for
    /// that change.
    /// </summary>
    private bool manualVoteChange;

    public void SetData(GameChat chat) {
        gameObject.SetActive(true);
        suggestionChat = chat;
        senderName.text = suggestionChat.chatOwner.name;
        message.text = suggestionChat.chatMessage;
        drawIcon.gameObject.SetActive(chat.chatType == (int)MessageDataConstants.GameChatType.Draw || chat.chatType == (int)MessageDataConstants.GameChatType.DrawAccept);
        resignIcon.gameObject.SetActive(chat.chatType == (int)MessageDataConstants.GameChatType.Resign);

        RefreshVote();

        RectTransform rt = (RectTransform)transform;
        Vector2 size = rt.sizeDelta;
        size.y = message.preferredHeight + BARE_PANEL_HEIGHT;
        rt.sizeDelta = size;
        voteButton.interactable = true;
    }

    public long ChatID {
        get { return suggestionChat != null ? suggestionChat.chatId : -1; }
    }

    public void OnVoteClicked (bool vote) {
        if (!manualVoteChange) {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.SendVoteRequest(suggestionChat.chatId, vote);
        }
    }

    /// <summary>
    /// The toggle is on when the local player's id is among the voters. The count is 0 when there
    /// is no chat or voter list.
    /// </summary>
    public void RefreshVote() {
        manualVoteChange = true;
        voteButton.isOn = false;
        int count = suggestionChat != null && suggestionChat.votedPlayers != null ? suggestionChat.votedPlayers.Count : 0;
        for (int i = 0; i < count; i++) {
            if (suggestionChat.votedPlayers[i] == PlayerInfo.Instance.playerId) {
                voteButton.isOn = true;
                break;
            }
        }
        voteCount.text = count.ToString() + "/" + GameTableController.Instance.MyTeamStrength.ToString();
        // Once the toggle is disabled, this line keeps it disabled. It also disables the toggle
        // when votes reach team strength, for example 3/3.
        voteButton.interactable = voteButton.interactable && count < GameTableController.Instance.MyTeamStrength;
        manualVoteChange = false;
    }

    public void OnVoteResponse (ChatVoteResponse voteResponse) {
        suggestionChat.votedPlayers = voteResponse.votedPlayers;
        RefreshVote();
    }

    public void DisableSuggestion() {
        voteButton.interactable = false;
    }
}
