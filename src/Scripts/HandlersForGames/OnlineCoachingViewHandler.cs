/*
 * Runs the table scene for an online coaching session. It routes server messages and UI events to
 * the shared Board singleton and to a TeamGameChat bottom panel. The SceneLoadData setter picks an
 * entry mode from the keys it is given: history view, fresh start or reconnection. It saves
 * panel-visibility flags locally and keeps the session item and any initial board, reconnection or
 * history payload in fields. CreateOtherPeripherals builds the bottom panel after a delay, and the
 * panel's ready callback replays reconnection state, shows history, or starts a fresh live
 * session. Board reloads clear the controlling coach ID, rebuild on a delay, then restore control
 * and refresh the panels.
 */
using UnityEngine;
using Messages;
using System.Collections.Generic;
using CommonLib;

public class OnlineCoachingViewHandler : BaseGameViewHandler
{
    /// <summary>
    /// Session item for the current coaching. Its coachList and invitedPlayers lists are changed in
    /// place as members join, leave, or are added and removed. The same lists are then handed back
    /// to the bottom panel and the edit popup.
    /// </summary>
    private OnlineScheduleListItem coachingMessage;
    /// <summary>
    /// Created inside the delayed block of CreateOtherPeripherals and null until then. Only a few
    /// members check it for null (square selection, panel sizing, unmute, task history, socket
    /// disconnect); the rest assume it already exists.
    /// </summary>
    private TeamGameChat bottomPanel;

    /// <summary>
    /// Set only by the reconnection entry path. handleReconnection consumes it and resets it to
    /// null, so a non-null value means the reconnection replay is still pending.
    /// </summary>
    private OnCoachingReconnection reconnectionMessage;
    /// <summary>
    /// Set only by the history entry path and cleared by handleHistoryView. While it is non-null,
    /// panel creation skips the task history request because this payload already carries the
    /// completed tasks.
    /// </summary>
    private CoachingHistoryViewResponse historyViewResponse;
    /// <summary>
    /// Handed once to GameTableController.OnPresentBoardState when the panel is first built, then
    /// dropped.
    /// </summary>
    private PresentBoardState initialBoardState;
    /// <summary>
    /// Filled by handleHistoryView or OnTaskHistoryResponse. ShowPuzzleParticipantsPopup and
    /// OnCoachingSessionEnd read it later.
    /// </summary>
    private TaskHistoryResponse taskHistoryResponse;
    /// <summary>
    /// Makes the body of CreateOtherPeripherals run at most once, even though both HandleChatGroup
    /// and other callers can invoke it.
    /// </summary>
    private bool createdOtherPeripherals;
    /// <summary>
    /// Cache behind CoachingMembersList. Null means it must be rebuilt from invitedPlayers.
    /// </summary>
    private List<BasePlayer> studentsList;

    /// <summary>
    /// Last topic received. It is reapplied to Board.OnlineCoachingTitle after a task panel toggle
    /// or a change of controlling coach.
    /// </summary>
    private string coachingTitle = "";

    public override Dictionary<string, object> SceneLoadData
    {
        set
        {
            base.SceneLoadData = value;
            // The course score calculation request goes out on every scene load, whatever entry
            // mode follows.
            MessageHandler.Instance.SendMessage(new GetCourseScoreCalculation(), true);

            // The history key is checked first, so a history payload wins over any other key in
            // the same dictionary.
            if (value.ContainsKey("OnlineCoachingHistoryView"))
            {
                historyViewResponse = (CoachingHistoryViewResponse)value["OnlineCoachingHistoryView"];
                coachingMessage = historyViewResponse.coachingItem;

                // History view opens with the coaches and members panels closed and the live
                // answers and assigning task panels open.
                LocalStorageUtils.storeLocally("OpenCoachesPanel", false);
                LocalStorageUtils.storeLocally("OpenMembersPanel", false);
                LocalStorageUtils.storeLocally("LiveAnswersPanel", true);
                LocalStorageUtils.storeLocally("AssigningTaskPanel", true);
            }
            else
            {
                if (value.ContainsKey("OnlineCourseTable"))
                {
                    // Fresh start: the session item and starting board come from a
                    // StartOnlineCoaching payload. Members and coaches panels open, and the
                    // assigning task panel closed.
                    StartOnlineCoaching startOnlineCoaching = (StartOnlineCoaching)value["OnlineCourseTable"];
                    coachingMessage = startOnlineCoaching.coachingItem;
                    initialBoardState = startOnlineCoaching.boardState;
                    LocalStorageUtils.storeLocally("OpenCoachesPanel", true);
                    LocalStorageUtils.storeLocally("OpenMembersPanel", true);
                    LocalStorageUtils.storeLocally("LiveAnswersPanel", true);
                    LocalStorageUtils.storeLocally("AssigningTaskPanel", false);
                }
                else if (value.ContainsKey("OnlineCourseReconTable"))
                {
                    reconnectionMessage = (OnCoachingReconnection)value["OnlineCourseReconTable"];
                    coachingMessage = reconnectionMessage.coachingItem;
                    initialBoardState = reconnectionMessage.boardState;
                    // Missing task lists are replaced with empty ones, so the payload handed to
                    // the bottom panel on reconnect never carries null lists.
                    if (reconnectionMessage.unsolvedTaskList == null)
                    {
                        reconnectionMessage.unsolvedTaskList = new List<CoachingTaskMessage>();
                    }
                    if (reconnectionMessage.completedTaskList == null)
                    {
                        reconnectionMessage.completedTaskList = new List<TaskDiscussion>();
                    }
                    // Panel flags are reset only when reconnecting to a different session than the
                    // last one stored. Reconnecting to the same coaching ID keeps the layout the
                    // user had before.
                    if (LocalStorageUtils.getLongValue("CurrentCoachingID") != coachingMessage.coachingID)
                    {
                        LocalStorageUtils.storeLocally("OpenCoachesPanel", true);
                        LocalStorageUtils.storeLocally("OpenMembersPanel", true);
                        LocalStorageUtils.storeLocally("LiveAnswersPanel", true);
                        LocalStorageUtils.storeLocally("AssigningTaskPanel", false);
                    }
                }

                // For live entries, a session belonging to another institution switches the
                // current institution to the session's ID and restarts the login. History entries
                // skip this check.
                if (coachingMessage.institutionID != GlobalData.Instance.CurrentInstitutionID)
                {
                    GlobalData.Instance.CurrentInstitution = new Institution
                    {
                        institutionId = coachingMessage.institutionID
                    };
                    LoginHandler.Instance.StartLogin(true);
                }
            }
            // Stored last, so the next reconnection can compare its coaching ID against this value
            // at the check above.
            LocalStorageUtils.storeLocally("CurrentCoachingID", coachingMessage.coachingID);
        }
    }

    /// <summary>
    /// Applies the volume through the base handler and then to the students listed in the bottom
    /// panel.
    /// </summary>
    public override void UpdateAllPlayersVolume(float volume)
    {
        base.UpdateAllPlayersVolume(volume);

        bottomPanel.UpdateAllStudentsVolume(volume);
    }

    public override void CreateNotationsView()
    {
        // done in board
    }

    /// <summary>
    /// Once the board is ready, timers are hidden and analysis mode is on. Toggling free movement
    /// re-sizes the bottom panel without forcing it, so only portrait height changes.
    /// </summary>
    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsAnalysis = true;
        Board.Instance.FreeMovementToggleCallback = delegate()
        {
            setBottomPanelSize(false);
        };
    }

    /// <summary>
    /// Landscape uses the board's own landscape layout. Portrait places the board at a fixed offset
    /// below GameConstants.TOP_END.
    /// </summary>
    private void setBoardDimension()
    {
        if (GlobalData.Instance.IsLandscape)
        {
            Board.Instance.SetLandscapeBoardDimension();
        }
        else
        {
            Board.Instance.SetBoardY(GameConstants.TOP_END - 410);
        }
    }

    /// <summary>
    /// Replays a reconnection snapshot once the bottom panel signals it is ready. Outside a task
    /// the panel reconnect runs before the mute, video and raised-hand replay. During a task it
    /// runs after, so the task view is restored on top of those states.
    /// </summary>
    private void handleReconnection()
    {
        if (reconnectionMessage != null)
        {
            bool isTask = GameTableController.Instance.IsCoachingTask;
            
            if (!isTask)
            {
                bottomPanel.OnOnlineCoachingReconnect(reconnectionMessage);
            }
            bottomPanel.OnSwitchOffAllVideos(reconnectionMessage.switchOffMembersVideo, false);
            OnMuteAllUsers(reconnectionMessage.muteMembers);
            // Each raised hand is replayed as a synthetic RaiseHand with raiseStatus true. Going
            // through OnRaiseHand means each one also calls Board.OnRaiseHandRequest(1).
            if (reconnectionMessage.raisedHandList != null)
            {
                foreach (long player in reconnectionMessage.raisedHandList)
                {
                    RaiseHand newRaiseHand = new RaiseHand
                    {
                        coachingID = reconnectionMessage.boardState.coachingID,
                        raisedHandUser = player,
                        raiseStatus = true
                    };
                    OnRaiseHand(newRaiseHand);
                }
            }
            // Unmuted players are replayed through OnUnmuteUser with mute false. If the local
            // player is among them, that path also cancels the local raised hand.
            if (reconnectionMessage.unmutedPlayers != null)
            {
                foreach (long player in reconnectionMessage.unmutedPlayers)
                {
                    UnmuteUser unmuteUser = new UnmuteUser
                    {
                        coachingID = reconnectionMessage.boardState.coachingID,
                        selectedPlayerId = player,
                        mute = false
                    };
                    OnUnmuteUser(unmuteUser);
                }
            }
            // Every listed coach gets an explicit mute state: muted only if present in
            // mutedCoaches. A null mutedCoaches list leaves every coach unmuted.
            foreach (long coach in reconnectionMessage.coachingItem.coachList)
            {
                OnCoachMute(coach, reconnectionMessage.mutedCoaches != null && reconnectionMessage.mutedCoaches.Contains(coach));
            }
            // Only the listed coaches are switched to video-off. Coaches not listed keep their
            // current video state.
            if (reconnectionMessage.videoOffCoaches != null)
            {
                foreach (long coach in reconnectionMessage.videoOffCoaches)
                {
                    OnCoachVideoOff(coach, true);
                }
            }
            if (isTask)
            {
                bottomPanel.OnOnlineCoachingReconnect(reconnectionMessage);
            }
            GameTableController.Instance.SetLiveCoaching(reconnectionMessage.isLive);

            // Cleared so the replay never runs twice, and so later checks such as the one in
            // CreateOtherPeripherals see no pending reconnection.
            reconnectionMessage = null;
        }
    }

    private void handleHistoryView()
    {
        // The completed tasks from the history payload are wrapped as a TaskHistoryResponse and
        // kept in the field. ShowPuzzleParticipantsPopup and OnCoachingSessionEnd can then reuse
        // them without a server request.
        taskHistoryResponse = new TaskHistoryResponse
        {
            coachingID = historyViewResponse.coachingItem.coachingID,
            taskList = historyViewResponse.completedTaskList
        };
        Board.Instance.OnCoachingSessionEnd();
        bottomPanel.OnCompletedCoachingSession();
        bottomPanel.OnCoachingHistoryViewResponse(historyViewResponse, taskHistoryResponse);
        historyViewResponse = null;
    }

    /// <summary>
    /// During a coaching task, square selection stays inside the bottom panel. Otherwise, when
    /// change messages are enabled, every selected square is sent tagged with the current coaching
    /// ID.
    /// </summary>
    public override void OnSelectedSquareChange(Square square)
    {
        if (GameTableController.Instance.IsCoachingTask)
        {
            if (bottomPanel != null)
            {
                bottomPanel.OnSelectedSquareChange(square);
            }
        }
        else if (GameTableController.Instance.SendCoachingChangesMessage)
        {
            var selectedSquares = Board.Instance.GetAllSelectedSquares<CoachingSelectedSquares>();
            selectedSquares.coachingID = GameTableController.Instance.CoachingID;
            MessageHandler.Instance.SendMessage(selectedSquares, false);
        }
    }

    public override void HandleChatGroup(ChatGroup chatGroup)
    {
        base.HandleChatGroup(chatGroup);
        // Only the default chat group triggers the peripherals. Other groups are left to the base
        // handler.
        if (chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID)
        {
            CreateOtherPeripherals();
        }
    }

    public override void CreateOtherPeripherals()
    {
        // Needs both the default group to have arrived and no earlier run. Repeated calls after
        // the first successful one do nothing.
        if (BaseController.ReceivedDefaultGroup && !createdOtherPeripherals)
        {
            base.CreateOtherPeripherals();
            createdOtherPeripherals = true;
            OnCoachingTopicChange(coachingMessage.topic);

            // On reconnection the controlling coach is restored before any panel is built. A
            // non-controlling user whose unsolved and completed task lists are both empty gets the
            // assigning task panel flag cleared.
            if (reconnectionMessage != null)
            {
                GameTableController.Instance.ControllingCoachID = reconnectionMessage.boardState.controllingCoachID;
                if (!GameTableController.Instance.AmIControllingCoach)
                {
                    if ((reconnectionMessage.unsolvedTaskList == null || reconnectionMessage.unsolvedTaskList.Count <= 0) &&
                        (reconnectionMessage.completedTaskList == null || reconnectionMessage.completedTaskList.Count <= 0))
                    {
                        LocalStorageUtils.storeLocally("AssigningTaskPanel", false);
                    }
                }
            }

            // Fields such as reconnectionMessage and historyViewResponse are read when this
            // delayed block fires, not when it is scheduled.
            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate ()
            {
                if (bottomPanel == null)
                {
                    // The panel is created only once. Task history is requested only for live
                    // sessions, because a history view already supplies its task list.
                    bottomPanel = PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform);
                    if (historyViewResponse == null)
                    {
                        GameTableController.Instance.SendTaskHistoryRequest();
                    }
                }

                bottomPanel.SetPGNData(new PGNLinkData(), PGNHolder.SelectionType.AsItIs);
                bottomPanel.OnStartCallback = delegate ()
                {
                    setBottomPanelSize(false);
                };
                // Wires the board's three panel buttons to the toggle methods below and passes the
                // session's timeTaken.
                Board.Instance.SetOnlineCoachingView(membersPanelToggle, coachesPanelToggle, taskPanelToggle, coachingMessage.timeTaken);
                // The ready callback picks a mode by which field is still set. A pending
                // reconnection goes first, then a history view; with neither, the session starts
                // fresh.
                bottomPanel.SetForOnlineCoaching(coachingMessage.coachList, coachingMessage.invitedPlayers, delegate ()
                {
                    if (reconnectionMessage != null)
                    {
                        handleReconnection();
                    }
                    else if (historyViewResponse != null)
                    {
                        handleHistoryView();
                    }
                    else
                    {
                        // Fresh session defaults: live coaching on, every user unmuted, videos on,
                        // and coaches unmuted with video on.
                        GameTableController.Instance.SetLiveCoaching(true, true, false);
                        OnMuteAllUsers(false);
                        bottomPanel.OnSwitchOffAllVideos(false, true);
                        bottomPanel.OnAllCoachUnmuteAndVideoOn();
                    }
                });
                // The initial position is presented only for live sessions. The field is cleared
                // either way, so later board changes arrive through OnPresentBoardSetup.
                if (!GameTableController.Instance.IsCoachingHistory)
                {
                    GameTableController.Instance.OnPresentBoardState(initialBoardState);
                }
                initialBoardState = null;
                handleAllPanels();
                // Forced so the panel is sized in landscape too, where the height stays 0.
                setBottomPanelSize(true);
            });
            // The participants button is created at once, outside the delayed block.
            PrefabHandler.Instance.getNewPrefab<ParticipantsButton>(layer1.transform);
        }
    }

    /// <summary>
    /// In portrait the panel fills what is left below the top background. For example, with a
    /// screen height of 1920 and a top background 200 tall, free movement gives 1920 - 165 - 200 =
    /// 1555, otherwise 1920 - 10 - 200 = 1710. Without forceUpdate, landscape keeps its current
    /// size.
    /// </summary>
    private void setBottomPanelSize(bool forceUpdate)
    {
        if (bottomPanel != null)
        {
            if (forceUpdate || !GlobalData.Instance.IsLandscape)
            {
                float height = 0;
                if (!GlobalData.Instance.IsLandscape)
                {
                    height = GameConstants.TOTAL_SCREEN_HEIGHT -
                        (Board.Instance.FreeMovement ? 165 : 10) - GameTableController.Instance.TopBG.sizeDelta.y;
                }
                bottomPanel.SetPanelSize(height, false);
            }
            // The PGN holder is usable only by the controlling coach, and only while the board is
            // not in free movement.
            bottomPanel.DisablePGNHolder = !GameTableController.Instance.AmIControllingCoach || Board.Instance.FreeMovement;
        }
    }

    /// <summary>
    /// Assumes the bottom panel has already been created.
    /// </summary>
    public override List<BasePlayer> GetStudentsDataList()
    {
        return bottomPanel.GetStudentDataList();
    }

    public override List<BasePlayer> GetAllMembers()
    {
        return bottomPanel.GetAllMembers();
    }

    private void membersPanelToggle()
    {
        bottomPanel.ToggleMembersPanel();
    }

    private void coachesPanelToggle()
    {
        bottomPanel.ToggleCoachesPanel();
    }

    /// <summary>
    /// Always shows the task panel. Outside a task it also restores the session title and turns on
    /// free movement unless this is a history view.
    /// </summary>
    private void taskPanelToggle()
    {
        bottomPanel.ShowCoachingTaskPanel(true, GameTableController.Instance.IsCoachingTask);
        if (!GameTableController.Instance.IsCoachingTask)
        {
            Board.Instance.OnlineCoachingTitle = coachingTitle;
            Board.Instance.FreeMovement = !GameTableController.Instance.IsCoachingHistory;
        }
    }

    /// <summary>
    /// Loads a finished game onto the board. The controlling coach and live flag are saved to
    /// locals, then cleared to -1 and off while the board is rebuilt, and restored in the delayed
    /// block.
    /// </summary>
    public override void OnCompletedGame(CompletedGameInfoResponse completedGame)
    {
        bottomPanel.DeleteAllMoves();

        long controllingCoachID = GameTableController.Instance.ControllingCoachID;
        GameTableController.Instance.ControllingCoachID = -1;
        bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
        GameTableController.Instance.SetLiveCoaching(false);

        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate ()
        {
            // The second space-separated field of the FEN gives the side to move. For the standard
            // start "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1", index 1 is "w", so
            // white moves first.
            bool isWhiteTurn = completedGame.initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1] == "w";
            Board.Instance.SetupInitialBoard(completedGame.initialFen, isWhiteTurn, -1);
            Board.Instance.FreeMovement = false;
            string[] moveList = completedGame.moveList.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            int moveCount = moveList.Length;
            // Moves are replayed in order. The third argument is true only for the final index,
            // e.g. i == 2 when three moves are listed.
            for (int i = 0; i < moveCount; i++)
            {
                Board.Instance.MovePawnResponse(moveList[i], false, i == moveCount - 1);
            }


            closeAllUploadGamePopups();
            bottomPanel.SelectAMove("");
            // AmIControllingCoach is evaluated only after the saved ID is restored. Its value is
            // passed for both flags of SetLiveCoaching.
            GameTableController.Instance.ControllingCoachID = controllingCoachID;
            bool AmIControllingCoach = GameTableController.Instance.AmIControllingCoach;
            GameTableController.Instance.SetLiveCoaching(isLiveCoaching, AmIControllingCoach, AmIControllingCoach);
            handleAllPanels();
            setBoardDimension();
        });
    }

    /// <summary>
    /// Loads a course question onto the board. Like OnCompletedGame, it saves and clears the
    /// controlling coach and live flag, then rebuilds after a 0.1s delay.
    /// </summary>
    public override void OnPGNData(PGNLinkData pgnData)
    {
        bottomPanel.DeleteAllMoves();

        long controllingCoachID = GameTableController.Instance.ControllingCoachID;
        GameTableController.Instance.ControllingCoachID = -1;
        bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
        GameTableController.Instance.SetLiveCoaching(false);

        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate ()
        {
            Board.Instance.FreeMovement = false;
            Board.Instance.DescriptionInput = pgnData.QuestionTitle;

            // Video questions fill the screen, place the board at 0,0, feed the first answer's
            // moveNames to the video holder and return early. That path skips closing the upload
            // popups and resetting the board dimension.
            if (pgnData.QuestionType == MessageDataConstants.CourseQuestionType.Video)
            {
                GameTableController.Instance.SetSingleFullScreenBG();
                Board.Instance.SetBoardPosition(0, 0);
                Board.Instance.SetVideoHolder(pgnData.CourseAnswers[0].moveNames);
                GameTableController.Instance.ControllingCoachID = controllingCoachID;
                GameTableController.Instance.SetLiveCoaching(isLiveCoaching, GameTableController.Instance.AmIControllingCoach, GameTableController.Instance.AmIControllingCoach);
                handleAllPanels();
                return;
            }
            else
            {
                bool isWhiteTurn = true;
                // Without a FEN the board is left as it is and white is assumed to move. A FEN
                // with a single field, such as "8/8/8/8/8/8/8/8", also yields white.
                if (pgnData.FEN != null && pgnData.FEN.Length > 0)
                {
                    string[] piecePositions = pgnData.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                    isWhiteTurn =  piecePositions.Length > 1 ? piecePositions[1] == "w" : true;
                    Board.Instance.SetupInitialBoard(pgnData.FEN, isWhiteTurn, 0);
                    Board.Instance.setupBoard(piecePositions);
                }

                // Question moves are loaded into the panel with nothing selected for every type
                // except Watch and Video.
                if (pgnData.QuestionType != MessageDataConstants.CourseQuestionType.Watch &&
                    pgnData.QuestionType != MessageDataConstants.CourseQuestionType.Video)
                {
                    bottomPanel.SetPGNData(pgnData, PGNHolder.SelectionType.SelectNone);
                }
                Board.Instance.RotateBoard = pgnData.RotateBoard;
                // Squares and arrows are applied after a further 0.1s, so they land on the
                // position set up above.
                Scene0Controller.Instance.CallAfterDelay(0.1f, delegate ()
                {
                    Board.Instance.IsBoardSquareSelection = false;
                    Board.Instance.SelectSquares(pgnData.SelectedSquares);
                    Board.Instance.DrawArrows(pgnData.ArrowList);
                });

                // Identify-chessmen questions pass the first answer's moveNotations to the board.
                if (pgnData.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
                {
                    Board.Instance.SetIdentifyChessmen(pgnData.CourseAnswers[0].moveNotations);
                }
            }
            
            closeAllUploadGamePopups();
            // Control and live state come back 0.2s after the outer delay, about 0.3s after the
            // call.
            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate ()
            {
                GameTableController.Instance.ControllingCoachID = controllingCoachID;
                bool AmIControllingCoach = GameTableController.Instance.AmIControllingCoach;
                GameTableController.Instance.SetLiveCoaching(isLiveCoaching, AmIControllingCoach, AmIControllingCoach);
                handleAllPanels();
                setBoardDimension();
            });
        });  
    }

    /// <summary>
    /// Built on first read and rebuilt after a membership change resets the cache.
    /// </summary>
    public override List<BasePlayer> CoachingMembersList
    {
        get
        {
            setupStudentsList();
            return studentsList;
        }
    }

    /// <summary>
    /// The local studentsList holds the invited IDs, while this.studentsList collects the matches.
    /// Players come from the default chat group in invited order, and each ID adds at most one
    /// player. For example, invited [5, 9] against group members 9 and 7 yields only player 9.
    /// </summary>
    private void setupStudentsList()
    {
        if (studentsList == null)    
        {
            List<long> studentsList = coachingMessage.invitedPlayers;
            this.studentsList = new List<BasePlayer>();
            ChatGroup defaultChatGroup = SQLConnection.Instance.GetDefaultChatGroup();

            if (studentsList != null)
            {
                foreach (long student in studentsList)
                {
                    foreach (BasePlayer player in defaultChatGroup.membersList)
                    {
                        if (player.playerId == student)
                        {
                            this.studentsList.Add(player);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides each of the three upload-game popups that is currently open.
    /// </summary>
    private void closeAllUploadGamePopups()
    {
        if (PrefabHandler.Instance.IsOpen<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().hidePopup();
        }
        if (PrefabHandler.Instance.IsOpen<MyWarsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>().hidePopup();
        }
        if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().hidePopup();
        }
    }

    /// <summary>
    /// Also reached from OnExitTaskSession with a synthetic message carrying the current
    /// controlling coach, which re-runs the panel refresh.
    /// </summary>
    public override void OnTakeControl(TakeControl takeControl)
    {
        base.OnTakeControl(takeControl);
        GameTableController.Instance.ControllingCoachID = takeControl.controllingCoachID;

        PopupUtils.Instance.CloseAllPopups();
        handleAllPanels();
        setBoardDimension();
        bottomPanel.OnControllingCoachChange();
        Board.Instance.OnlineCoachingTitle = coachingTitle;
    }

    public override void OnAddOrRemoveParticipants(AddOrRemoveParticipant addOrRemove)
    {
        // If the local player is removed, the scene returns to the lobby with reason "Removed".
        if (addOrRemove.removingList.Contains(PlayerInfo.Instance.playerId))
        {
            backToLobby("Removed");
        }
        else
        {
            // Only players present in the institution's profile list are processed, so IDs in the
            // adding or removing lists that are missing from it are ignored. Added players go to
            // the coach or invited list by isCoach, and duplicates are never added.
            var allFriends = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true);
            foreach (BasePlayer player in allFriends)
            {
                if (addOrRemove.addingList.Contains(player.playerId))
                {
                    if (player.isCoach)
                    {
                        if (!coachingMessage.coachList.Contains(player.playerId))
                        {
                            coachingMessage.coachList.Add(player.playerId);
                        }
                    }
                    else
                    {
                        if (!coachingMessage.invitedPlayers.Contains(player.playerId))
                        {
                            coachingMessage.invitedPlayers.Add(player.playerId);
                        }
                    }
                }
                else if (addOrRemove.removingList.Contains(player.playerId))
                {
                    if (player.isCoach)
                    {
                        coachingMessage.coachList.Remove(player.playerId);
                    }else
                    {
                        coachingMessage.invitedPlayers.Remove(player.playerId);
                    }
                }
            }
            bottomPanel.UpdateMembers(coachingMessage.coachList, coachingMessage.invitedPlayers);
            // The student cache is dropped and rebuilt so CoachingMembersList reflects the new
            // invited list.
            studentsList = null;
            setupStudentsList();
        }
    }

    public override void OnJoinSession(JoinSession joinSession)
    {
        // The joining player goes into the coach list whatever their role, unless already there.
        foreach (long coach in coachingMessage.coachList)
        {
            if (coach == joinSession.joiningPlayer)
            {
                return;
            }
        }
        coachingMessage.coachList.Add(joinSession.joiningPlayer);
        bottomPanel.UpdateMembers(coachingMessage.coachList, coachingMessage.invitedPlayers);
    }

    public override void OnLeaveSession(LeaveSession leaveSession)
    {
        // The local player leaving returns to the lobby with reason "Left". Anyone else is removed
        // only from the coach list, and a leaving non-coach changes nothing.
        if (leaveSession.leavingPlayer == PlayerInfo.Instance.playerId)
        {
            backToLobby("Left");
        }
        else
        {
            foreach (long coach in coachingMessage.coachList)
            {
                if (coach == leaveSession.leavingPlayer)
                {
                    // Returning right after Remove means the foreach never advances over the
                    // changed list, which would throw on the next step.
                    coachingMessage.coachList.Remove(coach);
                    bottomPanel.UpdateMembers(coachingMessage.coachList, coachingMessage.invitedPlayers);
                    return;
                }
            }
        }
    }

    public override void OnEditMembers()
    {
        CreateCoachingPopup createCoaching = PrefabHandler.Instance.getSingleTonPrefabs<CreateCoachingPopup>(PopupLayer.Instance.Layer2);
        // The popup is given this same coachingMessage instance, along with the
        // add-or-remove-members state.
        createCoaching.SetData(coachingMessage, ValueConstants.PopupState.AddOrRemoveMembers);
        createCoaching.showPopup();
    }

    public override void RecordMove(List<string[]> recordList)
    {
        bottomPanel.RecordMove(recordList);
    }

    public override void AutoStopMovePlay()
    {
        bottomPanel.AutoStopMovePlay();
    }

    public override void OnCoachMute(long coachID, bool mute)
    {
        base.OnCoachMute(coachID, mute);
        bottomPanel.OnCoachMute(coachID, mute);
    }

    public override void OnCoachVideoOff(long coachID, bool videoOff)
    {
        base.OnCoachVideoOff(coachID, videoOff);
        bottomPanel.OnCoachVideoOff(coachID, videoOff);
    }

    public override void OnSwitchOffAllVideos(bool switchOffVideo)
    {
        base.OnSwitchOffAllVideos(switchOffVideo);
        bottomPanel.OnSwitchOffAllVideos(switchOffVideo, false);
    }

    /// <summary>
    /// The mute-all flag is also kept on GameTableController, besides updating the base handler and
    /// the panel.
    /// </summary>
    public override void OnMuteAllUsers(bool muteAll)
    {
        base.OnMuteAllUsers(muteAll);
        GameTableController.Instance.MuteAllUsers = muteAll;
        bottomPanel.OnMuteAllUsers(muteAll);
    }

    public override void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        base.OnUnmuteUser(unmuteUser);
        // If the panel does not exist yet, the call retries every 0.01s until it does. The base
        // handler runs again on each retry.
        if (bottomPanel == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.01f, delegate ()
            {
                OnUnmuteUser(unmuteUser);
            });
        }
        else
        {
            // The raised-hand check runs before the panel handles the unmute, so it still sees the
            // hand as raised and the board gets OnRaiseHandRequest(-1).
            if (bottomPanel.IsHandRaisedUser(unmuteUser.selectedPlayerId))
            {
                Board.Instance.OnRaiseHandRequest(-1);
            }
            bottomPanel.OnUnmuteUser(unmuteUser);
            // Unmuting the local player also cancels the local raised hand on the board.
            if (!unmuteUser.mute && unmuteUser.selectedPlayerId == PlayerInfo.Instance.playerId)
            {
                Board.Instance.CancelRaiseHand();
            }
        }
    }

    public override void OnRaiseHand(RaiseHand raiseHand)
    {
        base.OnRaiseHand(raiseHand);
        bottomPanel.OnRaiseHand(raiseHand);
        // Raising passes 1 to the board and lowering passes -1.
        Board.Instance.OnRaiseHandRequest(raiseHand.raiseStatus ? 1 : -1);
    }

    public override bool SelectAMove(string moveFen)
    {
        return bottomPanel.SelectAMove(moveFen);
    }

    public override void OnMoveNAG(MoveNAG moveNAG)
    {
        base.OnMoveNAG(moveNAG);
        // The linked move is selected first, so the annotation symbol is added to that move.
        bottomPanel.SelectAMove(moveNAG.selectedLink);
        bottomPanel.AddMoveNAG(moveNAG.notationAnnotation);
    }

    public override void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {
        base.OnMoveAnnotation(moveAnnotation);
        bottomPanel.OnMoveAnnotation(moveAnnotation);
    }

    public override void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove)
    {
        base.OnDeleteCoachMove(deleteCoachMove);
        bottomPanel.OnDeleteCoachMove(deleteCoachMove);
    }

    public override void OnSendGameChat(string message, long chatTeamID)
    {
        OnlineCoachingChat newMessage = new OnlineCoachingChat
        {
            chatMessage = message,
            chatOwner = new OnlineCoachingPlayer
            {
                coachingID = GameTableController.Instance.CoachingID,
                playerId = PlayerInfo.Instance.playerId,
                name = PlayerInfo.Instance.name,
                profilePicType = PlayerInfo.Instance.profileImageType
            },
            sourceID = GameTableController.Instance.CoachingID,
            chatType = 2
        };

        // During a running task the chat goes through the panel's task chat. Otherwise it is sent
        // straight to the server.
        if (IsTaskRunning)
        {
            bottomPanel.OnSendTaskChat(newMessage);
        }
        else
        {
            MessageHandler.Instance.SendMessage(newMessage);
        }
    }

    public override void OnDiscussionChat(BaseDiscussionChat discussionChat)
    {
        try
        {
            // Chats for any other coaching ID are dropped. Failures are logged with their stack
            // trace instead of propagating.
            if (discussionChat.sourceID == GameTableController.Instance.CoachingID)
            {
                base.OnDiscussionChat(discussionChat);
                bottomPanel.ReceivedDiscussionChat(discussionChat);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Crashed at OnDiscussionChat : " + e.StackTrace);
        }
    }

    /// <summary>
    /// History views ignore board presentations. Live ones rebuild after 0.2s with the controlling
    /// coach cleared to -1.
    /// </summary>
    public override void OnPresentBoardSetup(PresentBoardState boardState)
    {
        if (!GameTableController.Instance.IsCoachingHistory)
        {
            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate ()
            {
                long controllingCoach = GameTableController.Instance.ControllingCoachID;
                GameTableController.Instance.ControllingCoachID = -1;
                // The try block lets the saved controlling coach be restored even if board setup
                // throws.
                try
                {
                    Board.Instance.SetupInitialBoard(boardState.fen, boardState.isWhiteAtTheBottom, 0);
                    Board.Instance.FreeMovement = false;
                    bottomPanel.UpdateMovePGNs(boardState.fen, boardState.coachPgnSoFar, boardState.studentPgnSoFar, boardState.selectedLink);
                    Board.Instance.DrawArrows(boardState.arrowsList);
                    Board.Instance.SelectSquares(boardState.selectedSquare);
                    // Assigns the current value back, which runs the EnlargedView setter again
                    // with the same value.
                    Board.Instance.EnlargedView = Board.Instance.EnlargedView;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message + "\n" + e.StackTrace);
                }
                GameTableController.Instance.ControllingCoachID = controllingCoach;

                OnCoachingTopicChange(boardState.topic);
                handleAllPanels();
                setBoardDimension();
                // Status updates start only after a board presentation has completed.
                GameTableController.Instance.StartUpdatingCoachingStatus = true;
            });
        }
    }

    public override void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar)
    {
        bottomPanel.OnStudentPgnSoFar(studentPgnSoFar);
    }

    public override void OnCoachingTopicChange(string title)
    {
        coachingTitle = title;
        Board.Instance.OnlineCoachingTitle = title;
    }

    public override void AppendCourseQuestion(long fileID)
    {
        base.AppendCourseQuestion(fileID);
        bottomPanel.AppendCourseQuestion(fileID);
    }

    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        base.OnAppendCourseQuestionResponse(response);
        bottomPanel.OnAppendCourseQuestionResponse(response);
    }

    /// <summary>
    /// Users who are not the controlling coach get the PGN holder disabled and its bottom row
    /// hidden. setBottomPanelSize can also disable the holder under free movement.
    /// </summary>
    private void handleAllPanels()
    {
        Board.Instance.SetLiveIcon();
        Board.Instance.SetPanelButtons();
        bottomPanel.DisablePGNHolder = !GameTableController.Instance.AmIControllingCoach;
        bottomPanel.HidePGNBottomRow = !GameTableController.Instance.AmIControllingCoach;
    }

    public override void OnAssignCoachingTask(AssignCoachingTask coachingTask)
    {
        bottomPanel.OnAssignCoachingTask(coachingTask);
    }

    public override void OnAppendCoachingTask(AppendCoachingTask appendTask)
    {
        bottomPanel.OnAppendCoachingTask(appendTask);
    }

    public override int LatestTaskID
    {
        get
        {
            return bottomPanel.LatestTaskID;
        }
    }

    public override void OnPickTask(PickTask pick)
    {
        bottomPanel.OnPickTask(pick);
    }

    public override void OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
    {
        bottomPanel.OnRunningTaskOfAPlayer(runningTask);
    }

    public override void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
    {
        bottomPanel.OnMyTaskAnswersSave(myAnswers);
    }

    public override void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
    {
        bottomPanel.OnTryingTaskAnswerRequest(answerRequest);
    }

    /// <summary>
    /// Errors from the panel are logged by message only.
    /// </summary>
    public override void OnTryingTaskAnswerResponse(TryingTaskAnswerResponse moveResponse)
    {
        try
        {
            bottomPanel.OnTryingTaskAnswerResponse(moveResponse);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public override void OnEndTaskResponse(EndTaskResponse endTask)
    {
        bottomPanel.OnEndTaskResponse(endTask);
    }

    public override void OnDeleteTaskResponse(DeleteTask deleteTask)
    {
        bottomPanel.OnDeleteTask(deleteTask);
    }

    public override void OnTaskDiscussion(TaskDiscussion discussion)
    {
        bottomPanel.OnTaskDiscussion(discussion);
    }

    public override void OnStudentSubmittedTask(StudentSubmittedTask submittedTask)
    {
        bottomPanel.OnStudentSubmittedTask(submittedTask);
    }

    public override void OnTaskChat(OnlineCoachingTaskChat taskChat)
    {
        bottomPanel.OnTaskChat(taskChat);
    }

    public override void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
    {
        bottomPanel.OnTaskDiscussionVariation(discussionVariation);
    }

    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        bottomPanel.SendTaskMoveSuggestion(replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
    }

    public override void OnTaskHistoryResponse(TaskHistoryResponse historyResponse)
    {
        // Stored even before the panel exists. It is forwarded only once the panel has been built.
        taskHistoryResponse = historyResponse;
        if (bottomPanel != null)
        {
            bottomPanel.OnTaskHistoryResponse(historyResponse);
        }
    }

    /// <summary>
    /// Read by OnSendGameChat and by the end-session confirmation, so it needs the panel to exist.
    /// </summary>
    public override bool IsTaskRunning
    {
        get
        {
            return bottomPanel.IsTaskRunning;
        }
    }

    public override MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get
        {
            return bottomPanel.GetCourseQuestionType;
        }
    }

    public override MessageDataConstants.GameQuestionType GetGameQuestionType
    {
        get
        {
            return bottomPanel.GetGameQuestionType;
        }
    }

    public override bool HasAnyUnsavedVariation
    {
        get
        {
            return bottomPanel.HasAnyUnsavedVariation;
        }
    }

    /// <summary>
    /// Builds the participants list from the stored task history first, then the running task
    /// discussions. It needs taskHistoryResponse to be set first.
    /// </summary>
    public override void ShowPuzzleParticipantsPopup()
    {
        List<TaskDiscussion> taskDiscussionList = bottomPanel.RunningTaskDiscussionList;
        List<CoachingTaskMessage> incompleteQuestions = bottomPanel.RunningIncompleteQuestionList;
        List<TaskDiscussion> discussionList = new List<TaskDiscussion>();
        foreach (TaskDiscussion discussion in taskHistoryResponse.taskList)
        {
            discussionList.Add(discussion);
        }
        foreach (TaskDiscussion newDiscussion in taskDiscussionList)
        {
            discussionList.Add(newDiscussion);
        }

        PuzzleParticipantsPopup participantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        participantsPopup.SlidePopup((int)ValueConstants.PopupSide.Left);
        participantsPopup.showPopup();
        participantsPopup.SetHistoryData(discussionList, incompleteQuestions);
    }

    /// <summary>
    /// Leaves the task view, re-applies control and panel states through OnTakeControl, and rewires
    /// the board's panel buttons with timeTaken -1.
    /// </summary>
    public override void OnExitTaskSession()
    {
        bottomPanel.OnExitTaskSession();
        OnTakeControl(new TakeControl
        {
            coachindID = GameTableController.Instance.CoachingID,
            controllingCoachID = GameTableController.Instance.ControllingCoachID
        });
        Board.Instance.SetOnlineCoachingView(membersPanelToggle, coachesPanelToggle, taskPanelToggle, -1);
    }

    /// <summary>
    /// Ends the session locally: no coach controls, the panels refresh, and the panel shows the
    /// stored task history with no history-view payload.
    /// </summary>
    public override void OnCoachingSessionEnd()
    {
        GameTableController.Instance.ControllingCoachID = -1;
        handleAllPanels();
        Board.Instance.OnCoachingSessionEnd();
        bottomPanel.OnCompletedCoachingSession();
        bottomPanel.OnCoachingHistoryViewResponse(null, taskHistoryResponse);
    }

    public override void OnSocketDisconnect()
    {
        base.OnSocketDisconnect();
        // The panel may not exist yet, so it is notified only when present.
        if (bottomPanel != null)
        {
            bottomPanel.OnSocketDisconnect();
        }
    }

    /// <summary>
    /// History views go straight back to the coaching scene with the coaching ID. Live sessions ask
    /// for confirmation first.
    /// </summary>
    public override void OnExitClick()
    {
        if (GameTableController.Instance.IsCoachingHistory)
        {
            Dictionary<string, object> sceneDataToTransfer = new Dictionary<string, object>();
            sceneDataToTransfer.Add("CoachingListPopup", GameTableController.Instance.CoachingID);
            Scene0Controller.SwitchScene((int)Scenes.Scene_Coaching, sceneDataToTransfer);
        }
        else
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            string buttonString;
            if (GameTableController.Instance.AmIControllingCoach)
            {
                buttonString = "End Session";
                // The controlling coach ends the session. If a task is running, the task exit is
                // sent first and the end message goes out from its callback.
                confirmation.SetCallback(delegate ()
                {
                    if (IsTaskRunning)
                    {
                        GameTableController.Instance.SendExitCoachingTask(delegate ()
                        {
                            sendCoachingEndMessage();
                        });
                    }
                    else
                    {
                        sendCoachingEndMessage();
                    }
                    confirmation.hidePopup();
                }, confirmation.hidePopup);
            }
            else
            {
                buttonString = "Leave Session";
                // This callback only sends the leave message. OnLeaveSession switches to the lobby
                // when a LeaveSession naming the local player is handled.
                confirmation.SetCallback(delegate () {
                    LeaveSession leaveSession = new LeaveSession
                    {
                        coachingID = GameTableController.Instance.CoachingID,
                        leavingPlayer = PlayerInfo.Instance.playerId
                    };
                    MessageHandler.Instance.SendMessage(leaveSession);
                }, confirmation.hidePopup);
            }

            // Gives a title such as "End Session?" and the body "Are you sure you want to End
            // Session?".
            confirmation.SetMessage(buttonString + "?", "Are you sure you want to " + buttonString + "?");
            confirmation.showPopup();
        }
    }

    /// <summary>
    /// The reason is joined to the coaching ID with an underscore. Coaching 42 removed gives
    /// "42_Removed".
    /// </summary>
    private void backToLobby(string reason)
    {
        Dictionary<string, object> sceneDataToTransfer = new Dictionary<string, object>();
        sceneDataToTransfer.Add("CoachingListPopup", GameTableController.Instance.CoachingID + "_" + reason);
        Scene0Controller.SwitchScene((int)Scenes.Scene_Coaching, sceneDataToTransfer);
    }

    /// <summary>
    /// Sends the end request with the local player as coach and the current coaching ID.
    /// </summary>
    private void sendCoachingEndMessage()
    {
        EndCoachingSession endCoachingSession = new EndCoachingSession
        {
            coachID = PlayerInfo.Instance.playerId,
            coachingID = GameTableController.Instance.CoachingID
        };
        MessageHandler.Instance.SendMessage(endCoachingSession);
    }
}
