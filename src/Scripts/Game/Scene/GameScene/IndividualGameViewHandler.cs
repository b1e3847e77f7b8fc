/*
 * Builds and lays out the game screen for a game between single players or a player and a team,
 * overriding the base view handler's build steps for background, board, move notation, player
 * panels and bottom bar in portrait, landscape and completed-game layouts. CreatePlayers creates
 * the side views once, and the later positioning, volume, mute and player-list handlers read those
 * same fields, so it must run before them. OnPlayerList fills the views from the white or black
 * player list according to the stored own colour, then may open a video call. That call handler is
 * kept in videoCall and is driven afterwards by the arbiter, mute, volume and disconnect handlers
 * until a disconnect clears it.
 */
using System.Collections.Generic;
using CommonLib;
using UnityEngine;

public class IndividualGameViewHandler : BaseGameViewHandler
{
    /// <summary>
    /// Own-side single view; it stays null when the own team has more than one player, and myTeam
    /// is used instead.
    /// </summary>
    private PlayerViewGame myView;
    private PlayerViewGame opponentView;
    /// <summary>
    /// Set only when the opponent is the computer (computerLevel above zero) and the game is not
    /// one-versus-team.
    /// </summary>
    private ComputerViewGame computerView;
    private TeamPlayersView myTeam;
    private TeamPlayersView opponentsTeam;
    private TournamentGameInfoView tournamentInfoView;
    /// <summary>
    /// Created at most once by openVideoCall and reset to null on socket disconnect, which lets a
    /// later player list open a new call.
    /// </summary>
    private VideoCallHandler videoCall;

    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        // Completed games and landscape use the base background choice; only a live portrait game
        // forces the individual background on.
        if (GameTableController.Instance.IsGameComplete || GlobalData.Instance.IsLandscape)
        {
            base.CreateBackground(teamGameBG, individualGameBG);
            return;
        }

        teamGameBG.SetActive(false);
        individualGameBG.SetActive(true);
    }

    public override void CreateBoardView()
    {
        base.CreateBoardView();
        // Landscape gives Y 0 and scale 1.6, and a live portrait game gives Y 75 and scale 1.14. A
        // completed portrait game keeps the base Y with scale 1.
        if (!GameTableController.Instance.IsGameComplete || GlobalData.Instance.IsLandscape)
        {
            Board.Instance.SetBoardY(GlobalData.Instance.IsLandscape ? 0 : 75);
            Board.Instance.SetScale(GlobalData.Instance.IsLandscape ? 1.6f : 1.14f);
        }
        else
        {
            Board.Instance.SetScale(GlobalData.Instance.IsLandscape ? 1.6f : 1f);
        }
    }

    public override void CreateNotationsView()
    {
        base.CreateNotationsView();
        // Notation is hidden for completed games.
        if (GameTableController.Instance.IsGameComplete)
        {
            MovesNotation.Instance.gameObject.SetActive(false);
            return;
        }

        RectTransform players = GameTableController.Instance.BottomBG;
        // The notation takes the width of the bottom player area.
        ViewUtils.SetWidth(MovesNotation.Instance.transform, players.sizeDelta.x);
        if (GlobalData.Instance.IsLandscape)
        {
            MovesNotation.Instance.IsVerticalScroller = true;
            // Reserving T above and B below a box centred at 0 moves the centre by (B − T)/2. In a
            // tournament that is height − 280 at Y −60, and otherwise height − 80 at Y 40.
            int tournamentBarHeight = GameTableController.Instance.IsTournament ? 200 : 0;
            int bottomBarHeight = 80;
            ViewUtils.SetHeight(MovesNotation.Instance.transform, players.sizeDelta.y - (tournamentBarHeight + bottomBarHeight));
            ViewUtils.SetPosition(MovesNotation.Instance.transform, players.localPosition.x, (bottomBarHeight - tournamentBarHeight) * 0.5f);
        }
        else
        {
            MovesNotation.Instance.IsVerticalScroller = false;
            ViewUtils.SetPosition(MovesNotation.Instance.transform, 0, -425);
        }
    }

    public override void CreatePlayers()
    {
        base.CreatePlayers();
        // The guard keeps repeated calls from instantiating duplicate prefabs, so exactly one
        // own-side and one opponent-side view exist afterwards.
        if (myTeam == null && myView == null)
        {
            // A team strength above 1 selects the team panel, and spectators see the neutral label
            // "Team".
            if (GameTableController.Instance.MyTeamStrength > 1)
            {
                myTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
                myTeam.TeamName = GameTableController.Instance.IsSpectator ? "Team" : "My Team";
            }
            else
                myView = PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(layer1.transform, false);

            // Precedence is a team opponent first, then the computer, then a single human
            // opponent.
            if (oneVsTeam)
            {
                opponentsTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
                opponentsTeam.TeamName = GameTableController.Instance.IsSpectator ? "Team" : "Opponents";
            }
            else if (computerLevel > 0)
                computerView = PrefabHandler.Instance.getNewPrefab<ComputerViewGame>(layer1.transform, false);
            else
                opponentView = PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(layer1.transform, false);
            PositionPlayers();
        }
    }

    public override void PositionPlayers()
    {
        base.PositionPlayers();
        // Nothing is positioned until CreatePlayers has made the own-side view.
        if (myView != null || myTeam != null)
        {
            // Portrait offsets scale with the board. At scale 1.14 the own side sits at −342 and
            // the opponent at 490.2, while landscape uses a fixed ±572.
            float yPos = GlobalData.Instance.IsLandscape ? -572 : -300 * Board.Instance.transform.localScale.x;
            float opponentYPos = GlobalData.Instance.IsLandscape ? 572 : 430 * Board.Instance.transform.localScale.x;

            // Completed portrait games use fixed offsets below TOP_END, and the two sides are
            // swapped when the own side is not at the bottom.
            if (GameTableController.Instance.IsGameComplete && !GlobalData.Instance.IsLandscape)
            {
                yPos = GameConstants.TOP_END - 765;
                opponentYPos = GameConstants.TOP_END - 55;

                if (!Board.Instance.AmIAtTheBottom)
                {
                    yPos = GameConstants.TOP_END - 55;
                    opponentYPos = GameConstants.TOP_END - 765;
                }
            }
            else
            {
                // When the own side is drawn at the top, the two live positions are exchanged.
                if (!Board.Instance.AmIAtTheBottom)
                {
                    yPos = GlobalData.Instance.IsLandscape ? 572 : 430 * Board.Instance.transform.localScale.x;
                    opponentYPos = GlobalData.Instance.IsLandscape ? -572 : -300 * Board.Instance.transform.localScale.x;
                }
            }

            if (myTeam != null)
                myTeam.transform.SetYPos(yPos);
            else
            {
                // Landscape places single views 432 units right of the board centre, and portrait
                // places them 150 units left of RIGHT_END.
                if (GlobalData.Instance.IsLandscape)
                    myView.transform.SetPosition(Board.Instance.transform.localPosition.x + 432, yPos);
                else
                    myView.transform.SetPosition(GameConstants.RIGHT_END - 150, yPos);
            }

            if (oneVsTeam)
                opponentsTeam.transform.SetYPos(opponentYPos);
            else
            {
                // This depends on CreatePlayers having made computerView when computerLevel is
                // above zero, and opponentView otherwise.
                Transform view = computerLevel > 0 ? computerView.transform : opponentView.transform;
                if (GlobalData.Instance.IsLandscape)
                    view.SetPosition(Board.Instance.transform.localPosition.x + 432, opponentYPos);
                else
                    view.SetPosition(GameConstants.RIGHT_END - 150, opponentYPos);
            }
        }
    }

    public override void CreateOtherPeripherals()
    {
        base.CreateOtherPeripherals();
        // The bottom bar is created only if no instance exists yet.
        if (GameBottomBar.Instance == null)
            PrefabHandler.Instance.getNewPrefab<GameBottomBar>(layer1.transform);
        // A completed game replaces the bottom bar with the chat's analyze view and moves any
        // tournament info view already created by OnTournamentGameInfo.
        if (GameTableController.Instance.IsGameComplete)
        {
            GameBottomBar.Instance.gameObject.SetActive(false);
            PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform).ShowAnalyzeView();
            if (tournamentInfoView != null)
            {
                tournamentInfoView.SetYPos();
            }
        }
    }

    public override void OnTournamentGameInfo(Messages.TournamentGameInfo tournamentGameInfo)
    {
        base.OnTournamentGameInfo(tournamentGameInfo);
        // This expects GameBottomBar.Instance to exist already, so CreateOtherPeripherals must
        // have run first.
        GameBottomBar.Instance.UpdateButtons();
        tournamentInfoView = PrefabHandler.Instance.getNewPrefab<TournamentGameInfoView>(layer1.transform);
        tournamentInfoView.SetData(tournamentGameInfo);
    }

    public override void UpdateAllPlayersVolume(float volume)
    {
        base.UpdateAllPlayersVolume(volume);
        // Each view is null-checked because only some of them exist for a given game type;
        // computerView has no volume here.
        if (myView != null)
            myView.SetVolume(volume);
        if (opponentView != null)
            opponentView.SetVolume(volume);
        if (myTeam != null)
            myTeam.UpdateAllPlayersVolume(volume);
        if (opponentsTeam != null)
            opponentsTeam.UpdateAllPlayersVolume(volume);
    }

    public override void OnPlayerList(Messages.PlayerList playerList)
    {
        // The stored BoardSetup decides which list is own and which is the opponent's. Single
        // views take element 0, so that list must not be empty.
        if (GlobalData.Instance.GetStoredSocketMessage<Messages.BoardSetup>().isMyColorWhite)
        {
            if (myView != null)
                myView.SetPlayerData(playerList.whiteTeamPlayers[0]);
            else
                myTeam.SetTeamPlayers(playerList.whiteTeamPlayers);
            if (oneVsTeam)
                opponentsTeam.SetTeamPlayers(playerList.blackTeamPlayers);
            else if (computerLevel > 0)
            {
                computerView.ComputerLevel = computerLevel;
                computerView.gameObject.SetActive(true);
            }
            else
            {
                opponentView.SetPlayerData(playerList.blackTeamPlayers[0]);
                opponentView.gameObject.SetActive(true);
            }
        }
        else
        {
            if (myView != null)
                myView.SetPlayerData(playerList.blackTeamPlayers[0]);
            else
                myTeam.SetTeamPlayers(playerList.blackTeamPlayers);
            if (oneVsTeam)
                opponentsTeam.SetTeamPlayers(playerList.whiteTeamPlayers);
            else if (computerLevel > 0)
            {
                computerView.ComputerLevel = computerLevel;
                computerView.gameObject.SetActive(true);
            }
            else
            {
                opponentView.SetPlayerData(playerList.whiteTeamPlayers[0]);
                opponentView.gameObject.SetActive(true);
            }
        }
        // The own single view is shown only after its data is set; team views are not activated
        // here.
        if (myView != null)
            myView.gameObject.SetActive(true);
        openVideoCall(playerList);
        base.OnPlayerList(playerList);
    }

    private void openVideoCall(Messages.PlayerList playerList)
    {
        // Video calls are opened only when the opponent is not a team.
        if (!oneVsTeam)
        {
            Messages.TournamentItem tournamentItem = null;
            // In a tournament the item may not be loaded yet, so this method reschedules itself
            // every 0.1 seconds until GetTournamentItem(0) returns one.
            if (GameTableController.Instance.IsTournament)
            {
                tournamentItem = BaseController.Instance.GetTournamentItem(0);
                if (tournamentItem == null)
                {
                    Scene0Controller.Instance.CallAfterDelay(0.1f, () => { openVideoCall(playerList); });
                    return;
                }
            }

            // Outside tournaments, white's first player must list id 1 and the opponent must be
            // the computer, absent, or also list id 1. In a live-video tournament, players
            // qualify, and spectators qualify only as arbiters.
            if ((!GameTableController.Instance.IsTournament && playerList.whiteTeamPlayers[0].institutionIdList != null && playerList.whiteTeamPlayers[0].institutionIdList.Contains(1) && (computerLevel > 0 || playerList.blackTeamPlayers == null || playerList.blackTeamPlayers.Count == 0 || (playerList.blackTeamPlayers[0].institutionIdList != null && playerList.blackTeamPlayers[0].institutionIdList.Contains(1)))) ||
                (GameTableController.Instance.IsLiveVideoTournament && (!GameTableController.Instance.IsSpectator || (tournamentItem != null && Utilities.IsTournamentArbiter(tournamentItem)))))
            {
                // Only one call handler is created per screen.
                if (videoCall == null)
                {
                    List<BasePlayerView> viewsToShowVideoCall = new List<BasePlayerView>();
                    if (myView != null)
                        viewsToShowVideoCall.Add(myView);
                    if (opponentView != null)
                        viewsToShowVideoCall.Add(opponentView);
                    // Without a single player view there is nothing to attach video to, so no call
                    // starts.
                    if (viewsToShowVideoCall.Count > 0)
                    {
                        Messages.OnGoingArbiterCall onGoing = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
                        // The player counts as joined if their id is among the attending arbiters
                        // of this board's ongoing call.
                        bool isArbiterJoined = onGoing != null && onGoing.attendingArbiters.Contains(PlayerInfo.Instance.playerId);
                        videoCall = new VideoCallHandler();
                        // Stored volume is read now and applied in the completion callback once
                        // the call is set up.
                        float volume = LocalStorageUtils.getFloatValue("opponentVolume");
                        // A tournament item with tID above 0 yields one of two tournament places
                        // chosen by the organiser flag; all other cases are NonTourneyGame.
                        Messages.MessageDataConstants.VideoCallPlace videoCallPlace = tournamentItem != null && tournamentItem.tID > 0 ? (tournamentItem.isEvteFenOrganiser ? Messages.MessageDataConstants.VideoCallPlace.TourneyGameWithOrg : Messages.MessageDataConstants.VideoCallPlace.MemberInTourneyGame) : Messages.MessageDataConstants.VideoCallPlace.NonTourneyGame;
                        if (onGoing != null && isArbiterJoined)
                        {
                            // An arbiter already in the call also gets the popup's arbiter views.
                            // The popup is parented to Layer2 only when it has not been
                            // instantiated before.
                            ArbiterCallResolutionPopup resolutionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>(PrefabHandler.Instance.HasInstantiatedPrefab<ArbiterCallResolutionPopup>() ? null : PopupLayer.Instance.Layer2);
                            resolutionPopup.RefreshPanel(onGoing);
                            viewsToShowVideoCall.AddRange(resolutionPopup.GetArbiterViews());
                        }
                        // The callbacks turn off stretching on the own view, then reapply arbiter
                        // state and volume. Only players and joined arbiters publish from the own
                        // view, and spectators pass null.
                        videoCall.SetupVideoWatch(viewsToShowVideoCall, () => { myView.StretchVideo = false; }, () =>
                        {
                            checkArbiterCall(onGoing);
                            UpdateAllPlayersVolume(volume);
                        }, layer1.transform, (isArbiterJoined || !GameTableController.Instance.IsSpectator ? myView : null), GameTableController.Instance.BoardID + "", videoCallPlace);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With an ongoing call, video is reparented to match the popup's current state and every
    /// stored arbiter mute is replayed.
    /// </summary>
    private void checkArbiterCall(Messages.OnGoingArbiterCall onGoing)
    {
        if (onGoing != null)
        {
            OnArbiterCallResolutionPopupOpenClose(PrefabHandler.Instance.IsOpen<ArbiterCallResolutionPopup>());
            List<Messages.ArbiterMute> arbiterMutes = ArbiterCallData.Instance.ArbiterMuteList;
            if (arbiterMutes != null)
            {
                foreach (Messages.ArbiterMute arbiterMute in arbiterMutes)
                {
                    GameTableController.Instance.OnArbiterMute(arbiterMute);
                }
            }
        }
    }

    public override void OnArbiterCallResolutionPopupOpenClose(bool isOpen)
    {
        List<BasePlayerView> views;
        // While the popup is open, video moves into its views; when it closes, video goes back to
        // the own and opponent single views.
        if (isOpen)
            views = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>().GetPlayersView();
        else
        {
            views = new List<BasePlayerView>();
            if (myView != null)
                views.Add(myView);
            if (opponentView != null)
                views.Add(opponentView);
        }

        // Reparenting is skipped when there is no call or no target view.
        if (views.Count > 0 && videoCall != null)
            videoCall.ChangeParent(views);
    }

    public override void OnNewArbiterJoined(BasePlayerView playerView)
    {
        if (videoCall != null)
            videoCall.AddNewParent(playerView);
    }

    public override void ResetVolume()
    {
        // During an arbiter call, volume is reset to full (1) and unmuted. Otherwise the stored
        // opponent volume is restored.
        if (GameTableController.Instance.IsInArbiterCall)
        {
            if (videoCall != null)
            {
                videoCall.ResetVolume();
                videoCall.SetMute(false);
                GameTableController.Instance.UpdateAllPlayersVolume(1);
            }
        }
        else
        {
            GameTableController.Instance.UpdateAllPlayersVolume(LocalStorageUtils.getFloatValue("opponentVolume"));
        }
    }

    public override void OnArbiterMute(Messages.ArbiterMute arbiterMute)
    {
        base.OnArbiterMute(arbiterMute);
        if (videoCall != null)
        {
            // Only mute messages for this player's own arbiter id change the local stream, but
            // every message updates that arbiter's view.
            if (arbiterMute.arbiterID == PlayerInfo.Instance.playerId)
            {
                videoCall.SetVideoOff(arbiterMute.isVideoOff);
                videoCall.SetMute(arbiterMute.isMute);
            }
            videoCall.HandleSwitchOffView(arbiterMute.isVideoOff, arbiterMute.arbiterID);
        }
    }

    public override void OnMuteTournamentPlayer(Messages.MuteTournamentPlayer mutePlayer, Messages.TournamentItem tournamentItem)
    {
        // Any exception, for example from videoCall when no call was opened, is logged and
        // ignored.
        try
        {
            // Arbiters mute the view of the matching player. Other users react only to messages
            // aimed at themselves, by muting their own call.
            if (Utilities.IsTournamentArbiter(tournamentItem))
            {
                if (myView != null && myView.PlayerID == mutePlayer.mutePlayer)
                {
                    myView.MutePlayer(mutePlayer.isMute);
                }
                else if (opponentView != null && opponentView.PlayerID == mutePlayer.mutePlayer)
                {
                    opponentView.MutePlayer(mutePlayer.isMute);
                }
            }
            else if (mutePlayer.mutePlayer == PlayerInfo.Instance.playerId)
                videoCall.SetMute(mutePlayer.isMute);
        }
        catch (System.Exception e)
        {
            Debug.Log("Ignore the exception : " + e.Message);
        }
    }

    public override void OnGameChat(Messages.GameChat gameChat)
    {
        base.OnGameChat(gameChat);
        // Only custom chats are added to the chatting panel.
        if (gameChat.chatType == (int)Messages.MessageDataConstants.GameChatType.CustomChat)
            PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>().AddChat(gameChat);
    }

    public override void ChangeOpponentSoundVolume(float volume)
    {
        base.ChangeOpponentSoundVolume(volume);
        // The call volume follows the opponent volume setting.
        if (videoCall != null)
            videoCall.SetVolume(volume);
    }

    public override void OnSocketDisconnect()
    {
        base.OnSocketDisconnect();
        if (videoCall != null)
        {
            // The call layer is removed before the reference is cleared, so a later player list
            // can build a fresh call.
            videoCall.RemoveCallLayer();
            videoCall = null;
        }
    }

    protected override void ConfirmBeforeLogout()
    {
        base.ConfirmBeforeLogout();
        // Leaving counts as resigning. Confirming hides the popup and then sends the lobby
        // request.
        InformationPopup resignConfirm = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        resignConfirm.SetMessage("Resign", "Resign and go to Lobby." + "\nAre you sure?", "Resign");
        resignConfirm.SetCallback(() => { resignConfirm.hidePopup(); sendLobbyRequest(); });
        resignConfirm.showPopup(0f);
    }
}
