/*
 * Extends the base game view with team play: one panel for each team, a team chat, and voting on
 * move suggestions. CreatePlayers builds the two team panels once, and PositionPlayers places them
 * by orientation and board side. OnPlayerList fills them according to this client's colour. Most
 * chat, move-recording and analysis calls are forwarded to TeamGameChat.Instance, with a null
 * check each time. It is created in CreateOtherPeripherals if it does not exist yet. Move
 * recording is switched on only for non-spectators in an unfinished game.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TeamGameViewHandler : BaseGameViewHandler
{
    private TeamPlayersView myTeam;
    private TeamPlayersView opponentsTeam;

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        // Recording is set again once the board is ready, so it matches the current spectator and
        // game-complete flags.
        enableRecordingAfterMove();
    }

    public override void CreatePlayers()
    {
        base.CreatePlayers();
        // The null check makes the team panels get created only on the first call, even if
        // CreatePlayers runs again.
        if (myTeam == null)
        {
            bool isSpectator = GameTableController.Instance.IsSpectator;
            myTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
            // Spectators see neutral "Team" labels, because neither side is theirs.
            myTeam.TeamName = isSpectator ? "Team" : "My Team";
            opponentsTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
            opponentsTeam.TeamName = isSpectator ? "Team" : "Opponents";
            PositionPlayers();
        }
    }

    public override void PositionPlayers()
    {
        base.PositionPlayers();
        if (myTeam != null)
        {
            // The ternary covers the whole expression. Landscape uses fixed positions of ±572,
            // while portrait scales by the board's x scale. For example, a scale of 0.5 gives -150
            // for my team and 215 for the opponents.
            float yPos = GlobalData.Instance.IsLandscape ? -572 : -300 * Board.Instance.transform.localScale.x;
            float opponentYPos = GlobalData.Instance.IsLandscape ? 572 : 430 * Board.Instance.transform.localScale.x;
            // When this client is not at the bottom, the two positions swap so that each panel
            // stays beside its side of the board.
            if (!Board.Instance.AmIAtTheBottom)
            {
                float temp = yPos;
                yPos = opponentYPos;
                opponentYPos = temp;
            }
            ViewUtils.SetYPos(myTeam.transform, yPos);
            ViewUtils.SetYPos(opponentsTeam.transform, opponentYPos);
        }
    }

    public override void OnPlayerList(PlayerList playerList)
    {
        if (myTeam != null)
        {
            // The colour comes from the stored BoardSetup message, which must already have been
            // received for this lookup.
            bool isMyColorWhite = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>().isMyColorWhite;
            myTeam.SetTeamPlayers(isMyColorWhite ? playerList.whiteTeamPlayers : playerList.blackTeamPlayers);
            opponentsTeam.SetTeamPlayers(isMyColorWhite ? playerList.blackTeamPlayers : playerList.whiteTeamPlayers);
        }
        // Team chat is told about the new player lists before the base handler runs.
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.TeamPlayersUpdated();
        }
        base.OnPlayerList(playerList);
    }

    public override void UpdateAllPlayersVolume(float volume)
    {
        base.UpdateAllPlayersVolume(volume);
        if (myTeam != null)
            myTeam.UpdateAllPlayersVolume(volume);
        if (opponentsTeam != null)
            opponentsTeam.UpdateAllPlayersVolume(volume);
    }

    public override void CreateOtherPeripherals()
    {
        base.CreateOtherPeripherals();
        if (TeamGameChat.Instance == null)
        {
            // Created here only if no team chat exists yet. Later lines reach it through
            // TeamGameChat.Instance, not through the returned object.
            PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform);
        }
        // A finished game opens the analysis view; otherwise the live team game view is shown.
        if (GameTableController.Instance.IsGameComplete)
        {
            TeamGameChat.Instance.ShowAnalyzeView();
        }
        else
        {
            TeamGameChat.Instance.SetTeamGameView();
        }
    }

    protected override void enableRecordingAfterMove()
    {
        base.enableRecordingAfterMove();
        // Set after the base call, so this value overrides whatever the base method chose.
        Board.Instance.IsRecording = !GameTableController.Instance.IsSpectator && !GameTableController.Instance.IsGameComplete;
    }

    public override void RecordMove(List<string[]> recordList)
    {
        // No base call is made. Recorded moves go only to the team chat, and are dropped when it
        // does not exist.
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.RecordMove(recordList);
        }
    }

    public override void AutoStopMovePlay()
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.AutoStopMovePlay();
        }
    }

    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        SendMoveSuggestion moveSuggestion = new SendMoveSuggestion();
        moveSuggestion.boardId = GameTableController.Instance.BoardID;
        moveSuggestion.teamId = GameTableController.Instance.MyTeamID;
        // Suggestions from this view are always sent as votable, tagged with the current board and
        // this client's team.
        moveSuggestion.canVote = true;
        moveSuggestion.replyChatId = replyChatId;
        moveSuggestion.moveNames = moveNames;
        moveSuggestion.moveNotations = moveNotations;
        moveSuggestion.startingMoveNumber = startingMoveNumber;
        moveSuggestion.isWhiteMove = isWhiteMove;
        MessageHandler.Instance.SendMessage(moveSuggestion);
    }

    public override void OnGameChat(GameChat gameChat)
    {
        base.OnGameChat(gameChat);
        // Custom chats from another team go to the general chat panel. Every other chat goes to
        // the team chat, if one exists.
        if (gameChat.chatType == (int)MessageDataConstants.GameChatType.CustomChat && gameChat.teamId != GameTableController.Instance.MyTeamID)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>(PopupLayer.Instance.Layer2).AddChat(gameChat);
        }
        else if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.ReceivedGameChat(gameChat);
        }
    }

    public override void OnChatVoteResponse(ChatVoteResponse voteResponse)
    {
        base.OnChatVoteResponse(voteResponse);
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.ReceivedChatVoteResponse(voteResponse);
        }
    }

    public override void UpdateGameChatNotification()
    {
        base.UpdateGameChatNotification();
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.UpdateGameChatNotification();
        }
    }

    public override bool HasAnalysisMove
    {
        // False whenever there is no team chat.
        get { return TeamGameChat.Instance != null && TeamGameChat.Instance.HasAnalysisMove; }
    }

    public override bool HasSelectedAboveFirstMove
    {
        get { return TeamGameChat.Instance != null && TeamGameChat.Instance.HasSelectedAboveFirstMove; }
    }

    protected override void ConfirmBeforeLogout()
    {
        base.ConfirmBeforeLogout();
        InformationPopup resignConfirm = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        resignConfirm.SetMessage("Resign", "Resign and go to Lobby." + "\nAre you sure?", "Resign");
        // Confirming hides the popup first and then sends the lobby request, which resigns the
        // game.
        resignConfirm.SetCallback(() => { resignConfirm.hidePopup(); sendLobbyRequest(); });
        resignConfirm.showPopup(0f);
    }
}
