/*
 * Holds the team and opponent chosen for a new game and writes them into the game creation and
 * broadcast requests. Each side opens the shared opponents selection popup. When it closes, the
 * chosen IDs are stored, updateSelection rewrites the game type, computer level and group IDs and
 * relabels both sides, and then the game-type callback fires. Until SetData supplies the requests,
 * updateSelection does nothing, so earlier picks take effect on the first SetData or ShowingView.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSelectionRow : MonoBehaviour
{
    [SerializeField] private Text myTeamText;
    [SerializeField] private Text opponentText;

    private NewGameCreationRequest gameCreationRequest;
    private BroadCastNewGameRequest broadcastGameRequest;
    private CommonUtils.GenericCallback gameTypeChangeCallback;
    /// <summary>
    /// Positive values are a group ID; zero or less means fighting individually.
    /// </summary>
    private long myTeamGroupID;
    /// <summary>
    /// Positive is an opponent group ID, negative a computer opponent whose level is the magnitude,
    /// and zero means no choice yet.
    /// </summary>
    private long opponentID;
    private bool isSingleOpponent;
    private BasePlayer singleOpponent;

    public void SetData(NewGameCreationRequest gameCreationRequest, BroadCastNewGameRequest broadcastGameRequest, CommonUtils.GenericCallback gameTypeChangeCallback)
    {
        this.gameCreationRequest = gameCreationRequest;
        this.broadcastGameRequest = broadcastGameRequest;
        this.gameTypeChangeCallback = gameTypeChangeCallback;
        updateSelection();
    }

    public void PreselectOpponent(BasePlayer preselectOpponent)
    {
        singleOpponent = preselectOpponent;
        opponentID = 0;
        isSingleOpponent = true;
        updateSelection();
        // Unlike the panel clicks, no popup opens here, so the game-type callback is called at
        // once.
        gameTypeChangeCallback?.Invoke();
    }

    public void OnLeftPanelClick(bool playSound)
    {
        if (playSound) AudioObject.Instance.PlayButtonClick();
        OpponentsSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>(PopupLayer.Instance.Layer2);
        popup.SetData(OpponentsSelectionPopup.OpponentType.MyTeam, myTeamGroupID, isSingleOpponent);
        popup.PopupCloseCallback = () =>
        {
            myTeamGroupID = popup.SelectedID;
            updateSelection();
            gameTypeChangeCallback?.Invoke();
        };
        popup.showPopup();
    }

    public void OnRightPanelClick(bool playSound)
    {
        if (playSound) AudioObject.Instance.PlayButtonClick();
        OpponentsSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>(PopupLayer.Instance.Layer2);
        popup.SetData(OpponentsSelectionPopup.OpponentType.OpponentTeam, opponentID, isSingleOpponent);
        popup.PopupCloseCallback = () =>
        {
            singleOpponent = popup.SelectedSinglePlayerOpponent;
            opponentID = popup.SelectedID;
            // Marked single when the popup says so or when it returned a player.
            isSingleOpponent = popup.IsSingleOpponent || singleOpponent != null;
            updateSelection();
            gameTypeChangeCallback?.Invoke();
        };
        popup.showPopup();
    }

    public void ShowingView()
    {
        updateSelection();
    }

    public int ComputerLevel
    {
        get { return gameCreationRequest != null && gameCreationRequest.gameTemplate != null ? gameCreationRequest.gameTemplate.computerLevel : 0; }
    }

    public BasePlayer SelectedSingleOpponent
    {
        get { return singleOpponent; }
    }

    private void updateSelection()
    {
        if (gameCreationRequest == null)
        {
            return;
        }
        bool isMyTeamGroup = myTeamGroupID > 0;
        // A computer counts only when no single player is set and opponentID is negative. An
        // opponent team needs a positive ID that is not marked single.
        bool isComputer = singleOpponent == null && opponentID < 0;
        bool isOpponentTeam = singleOpponent == null && opponentID > 0 && !isSingleOpponent;

        // Example: opponentID -3 sets computerLevel 3, and the label reads the computer name
        // followed by " - 3"; any other choice resets the level to 0.
        gameCreationRequest.gameTemplate.computerLevel = isComputer ? (int)-opponentID : 0;
        // Own team vs opponent team gives TeamVsTeam, and own team vs a player gives TeamVsOne.
        // Individual vs team gives OneVsTeam, otherwise OneVsOne. A computer opponent always drops
        // the own team.
        if (isMyTeamGroup && !isComputer)
        {
            gameCreationRequest.gameTemplate.gameType = (int)(isOpponentTeam ? MessageDataConstants.GameType.TeamVsTeam : MessageDataConstants.GameType.TeamVsOne);
        }
        else
        {
            gameCreationRequest.gameTemplate.gameType = (int)(isOpponentTeam ? MessageDataConstants.GameType.OneVsTeam : MessageDataConstants.GameType.OneVsOne);
        }

        List<long> groupIds = new List<long>();
        if (isMyTeamGroup && !isComputer)
        {
            groupIds.Add(myTeamGroupID);
        }
        // The opponent ID joins the group list whenever it is positive and no player object is
        // set, even when it is marked single.
        if (singleOpponent == null && opponentID > 0)
        {
            groupIds.Add(opponentID);
        }
        broadcastGameRequest.groupIds = groupIds;

        myTeamText.text = isMyTeamGroup ? getGroupName(myTeamGroupID) : "Fight Individually";
        if (singleOpponent != null)
        {
            opponentText.text = singleOpponent.name;
        }
        else if (isComputer)
        {
            opponentText.text = NameConstants.COMPUTER + " - " + (-opponentID);
        }
        else if (opponentID > 0)
        {
            opponentText.text = getGroupName(opponentID);
        }
        else
        {
            opponentText.text = "Choose Opponents";
        }
    }

    private string getGroupName(long groupID)
    {
        ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup(groupID);
        // Returns an empty name when the local store has no such group.
        return chatGroup != null ? chatGroup.groupName : "";
    }
}
