/*
 * Runs the chess table scene. On each scene load it checks which key the load data carries and
 * picks a matching view handler: individual or team game, puzzle create, solve or discuss, course
 * question or answer, or online coaching. That handler then builds the background, board,
 * notations and peripherals. Afterwards nearly every incoming socket message and UI action goes
 * through this controller to that one handler, usually after the message's board, coaching or
 * tournament ID is checked against values stored at load time. The controller keeps the table-wide
 * state that other views read through the static Instance: team and board IDs, spectator and
 * game-end flags, live-coaching state and arbiter-call status. Arbiter-call handlers wait,
 * retrying every 0.1 seconds, until the cached tournament data they need exists.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layers, scene load data and the tournament and arbiter helpers come from BaseController; this
/// class overrides its hooks so they reach the active handler or the Board singleton.
/// </summary>
public class GameTableController : BaseController
{
    /// <summary>
    /// Two alternative full-screen backgrounds. The handler's CreateBackground and OnGameEnd choose
    /// between them, and SetSingleFullScreenBG forces the one-vs-one one.
    /// </summary>
    [SerializeField]
    private GameObject oneVsOneBG, teamGameBG;
    /// <summary>
    /// The upper and lower table panels. Awake resizes them for the screen orientation before any
    /// handler exists, and onSceneLoad then passes them to the handler.
    /// </summary>
    [SerializeField]
    private RectTransform topBG, bottomBG;
    /// <summary>
    /// Re-shown on every scene load, whichever handler is chosen.
    /// </summary>
    [SerializeField]
    private GameObject backButton;
    /// <summary>
    /// The single handler for the current scene, replaced on each load. Most public members below
    /// forward to it, so they must not run before onSceneLoad has assigned it.
    /// </summary>
    private BaseGameViewHandler gameViewHandler;
    /// <summary>
    /// Stored when ShowGameMenu opens the menu, so CloseGameMenuPopup and chat-count updates can
    /// reach it. Null until the menu is first shown.
    /// </summary>
    private GameMenuPopup gameMenuPopup;
    /// <summary>
    /// Stays -1 until OnPlayerList takes the team ID of the side BoardSetup marks as mine. Draw,
    /// resign and end-response messages carry this value.
    /// </summary>
    public long MyTeamID { get; private set; } = -1;
    /// <summary>
    /// Set only from a GameStart load. Board-filtered handlers such as arbiter and vote messages
    /// compare against it, so non-game screens keep -1.
    /// </summary>
    public long BoardID { get; private set; } = -1;
    /// <summary>
    /// True for spectators and for games where my team has one player slot. In that case draw and
    /// resign go straight to a request instead of a team suggestion.
    /// </summary>
    public bool IsOneOnOne { get; private set; }
    /// <summary>
    /// Number of players on my side in the latest player list, as chosen by BoardSetup's colour
    /// flag.
    /// </summary>
    public int MyTeamStrength { get; private set; }
    /// <summary>
    /// Recomputed by UpdateGameChatNotification from the newest chat ID and the last-read ID stored
    /// per board.
    /// </summary>
    public int TotalUnreadMessages { get; private set; }
    /// <summary>
    /// Filled only by the puzzle and course discussion loads, which clear it first so an earlier
    /// scene's players do not remain.
    /// </summary>
    public Dictionary<long, BasePlayer> Participants { get; } = new Dictionary<long, BasePlayer>();
    public MessageDataConstants.GameType GameType { get; private set; } = MessageDataConstants.GameType.OneVsOne;
    public bool SendValidateMove { get; set; } = true;
    /// <summary>
    /// -1 means this is not a coaching table. IsOnlineCoaching tests for a value above zero, and
    /// every coaching message handler drops messages whose coaching ID differs from this.
    /// </summary>
    public long CoachingID { get; private set; } = -1;
    /// <summary>
    /// Compared with the local player's ID in AmIControllingCoach. Incoming PresentBoardState
    /// messages overwrite it.
    /// </summary>
    public long ControllingCoachID { get; set; } = -1;
    public int IdealTimeToSolveInSeconds { get; set; } = -1;
    /// <summary>
    /// Set by the puzzle solve and discuss loads. ShowPuzzleScoreDetailsPopup and
    /// OnPuzzleDiscussionEnd use it to decide whether a puzzle is in play.
    /// </summary>
    public Puzzle PuzzleQuestion { get; private set; }
    public BaseQuestion CourseQuestion { get; set; }
    /// <summary>
    /// Set first from the stored watched-board ID at game start. OnPlayerList can later turn it on,
    /// but never off.
    /// </summary>
    public bool IsSpectator { get; private set; }
    /// <summary>
    /// Set once OnGameEnd arrives; GameBottomBar reads it through Instance when it updates its
    /// buttons.
    /// </summary>
    public bool IsGameComplete { get; private set; }
    /// <summary>
    /// True from the moment a call holds the board, or an ongoing call is reported, until
    /// OnArbiterCallCancel or OnArbiterEndCall clears it.
    /// </summary>
    public bool IsInArbiterCall { get; private set; }
    /// <summary>
    /// The last coach move accepted by OnMakeCoachMove. OnTakeControl clears it before its session
    /// check, so a take-control message for any session resets it.
    /// </summary>
    public MakeCoachMove CoachMove { get; set; }
    /// <summary>
    /// Set by the history-view load and by OnCoachingSessionEnd. While it is true,
    /// SendTaskHistoryRequest sends nothing.
    /// </summary>
    public bool IsCoachingHistory { get; private set; }
    public bool MuteAllUsers { get; set; }
    /// <summary>
    /// True when the local player's ID appears in the session's coach list in any of the three
    /// coaching payloads.
    /// </summary>
    public bool AmIOnlineCoach { get; private set; }
    public bool StartUpdatingCoachingStatus { get; set; }
    /// <summary>
    /// Reset to false on each load and set only for the AddCourseQuestion entry.
    /// </summary>
    public bool CoursePanel { get; private set; }
    public GameTableController()
    {

    }
    /// <summary>
    /// Lays out the two panels before the scene is loaded. In landscape the lower panel becomes a
    /// 720-wide column on the right and the upper panel fills the rest. In portrait the upper panel
    /// takes an 825-high strip at the top and the lower panel fills what is left.
    /// </summary>
    protected override void Awake()//Called before start method of child
    {
        base.Awake();
        // Landscape: the lower panel is pinned so its right edge sits on RIGHT_END; its centre is
        // RIGHT_END minus half of 720.
        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SetSize(bottomBG, new Vector2(720f, GameConstants.TOTAL_SCREEN_HEIGHT));
            ViewUtils.SetPosition(bottomBG, new Vector2(GameConstants.RIGHT_END - bottomBG.sizeDelta.x * 0.5f, 0));
            // After a 90 degree rotation the panel's local x axis points up. The size below
            // therefore spans the full screen height vertically and the width left over beside the
            // 720 column horizontally. For the same reason sizeDelta.y is used as its on-screen
            // half-width to pin it to LEFT_END.
            topBG.Rotate(0, 0, 90);
            ViewUtils.SetSize(topBG, new Vector2(GameConstants.TOTAL_SCREEN_HEIGHT, GameConstants.TOTAL_SCREEN_WIDTH - bottomBG.sizeDelta.x));
            ViewUtils.SetPosition(topBG, new Vector2(GameConstants.LEFT_END + topBG.sizeDelta.y * 0.5f, 0));
        }
        else
        {
            // Portrait: the upper panel's centre is half of 825 below TOP_END, so its top edge
            // touches the screen top.
            ViewUtils.SetSize(topBG, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, 825f));
            ViewUtils.SetPosition(topBG, new Vector2(0, GameConstants.TOP_END - topBG.sizeDelta.y * 0.5f));
            // The lower panel gets the remaining height. With a total height of 1600 it would be
            // 775 high, centred 387.5 above BOTTOM_END.
            ViewUtils.SetSize(bottomBG, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT - topBG.sizeDelta.y));
            ViewUtils.SetPosition(bottomBG, new Vector2(0, GameConstants.BOTTOM_END + bottomBG.sizeDelta.y * 0.5f));
        }
    }
    /// <summary>
    /// Casts the base's shared instance, so reading this while another controller type is current
    /// throws InvalidCastException.
    /// </summary>
    public static new GameTableController Instance
    {
        get { return (GameTableController)BaseController.instance; }
    }
    /// <summary>
    /// Chooses the handler from the first key, in the order below, that the load data contains, and
    /// fills the table state that key's payload provides. It then gives the handler the shared
    /// layers and panels and has it build the view.
    /// </summary>
    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);
        // These two flags are cleared at the start of every load so that only the branch that
        // applies sets them again.
        IsOneOnOne = false;
        CoursePanel = false;
        backButton.SetActive(true);
        if (loadData.ContainsKey("GameStart"))
        {
            GameStart gameStart = (GameStart)loadData["GameStart"];
            BoardID = gameStart.boardId;
            GameType = (MessageDataConstants.GameType)gameStart.gameType;
            // The table counts as spectated when its board matches the board ID stored locally
            // under watchBoardID; OnLobbyResponse clears that stored ID.
            IsSpectator = gameStart.boardId == LocalStorageUtils.getLongValue("watchBoardID");
            // Remembered locally as the current board, under the currentBoardID key.
            LocalStorageUtils.storeLocally("currentBoardID", BoardID);
            // Spectators always get the individual view, even on a team board. Otherwise a team
            // size of one gives the individual view and anything larger gives the team view.
            if (IsSpectator || gameStart.maxPlayersInMyTeam == 1)
            {
                IsOneOnOne = true;
                gameViewHandler = new IndividualGameViewHandler();
            }
            else
            {
                gameViewHandler = new TeamGameViewHandler();
            }
            // The level is kept on the handler; the ComputerLevel property reads it back from
            // there.
            gameViewHandler.ComputerLevel = gameStart.computerLevel;
        }
        else if (loadData.ContainsKey("CreatePuzzle"))
        {
            gameViewHandler = new CreatePuzzleViewHandler();
        }
        else if (loadData.ContainsKey("PuzzleStart"))
        {
            SolvePuzzleResponse puzzleStart = (SolvePuzzleResponse)loadData["PuzzleStart"];
            // Only the puzzle ID comes from the response; the puzzle itself is looked up in
            // GameData.
            PuzzleQuestion = GameData.Instance.GetPuzzle(puzzleStart.puzzleId);
            gameViewHandler = new SolvePuzzleViewHandler();
        }
        else if (loadData.ContainsKey("DiscussPuzzle"))
        {
            DiscussPuzzleResponse discussPuzzle = (DiscussPuzzleResponse)loadData["DiscussPuzzle"];
            PuzzleQuestion = discussPuzzle.puzzleLink.puzzle;
            int playerCount = discussPuzzle.participants.Count;
            // Dictionary.Add throws on a repeated key, so this branch needs the response's
            // participant IDs to be unique.
            Participants.Clear();
            for (int i = 0; i < playerCount; i++)
            {
                Participants.Add(discussPuzzle.participants[i].playerId, discussPuzzle.participants[i]);
            }
            gameViewHandler = new DiscussPuzzleViewHandler();
        }
        else if (loadData.TryGetValue("DiscussCourse", out object question))
        {
            DiscussCourseQuestionResponse discussQuestion = (DiscussCourseQuestionResponse)question;
            CourseQuestion = discussQuestion.question;
            int playerCount = discussQuestion.participants.Count;
            Participants.Clear();
            for (int i = 0; i < playerCount; i++)
            {
                // Unlike the puzzle branch, repeated player IDs are skipped here, so the first
                // entry for a player wins.
                if (!Participants.ContainsKey(discussQuestion.participants[i].playerId))
                {
                    Participants.Add(discussQuestion.participants[i].playerId, discussQuestion.participants[i]);
                }
            }
            gameViewHandler = new DiscussCourseViewHandler();
        }
        else if (loadData.ContainsKey("AddCourseQuestion"))
        {
            gameViewHandler = new CourseQuestionViewHandler();
            CoursePanel = true;
        }
        else if (loadData.ContainsKey("SolveCourseQuestion"))
        {
            gameViewHandler = new CourseAnswerViewHandler();
        }
        else if (loadData.TryGetValue("OnlineCourseTable", out object startCoaching))
        {
            gameViewHandler = new OnlineCoachingViewHandler();
            StartOnlineCoaching sessionData = (StartOnlineCoaching)startCoaching;
            CoachingID = sessionData.coachingItem.coachingID;
            // Coach rights depend on membership of the coach list, not on who controls the board;
            // ControllingCoachID is tracked separately.
            AmIOnlineCoach = sessionData.coachingItem.coachList.Contains(PlayerInfo.Instance.playerId);
        }
        else if (loadData.TryGetValue("OnlineCourseReconTable", out object reconSession))
        {
            gameViewHandler = new OnlineCoachingViewHandler();
            OnCoachingReconnection reconnection = (OnCoachingReconnection)reconSession;
            CoachingID = reconnection.coachingItem.coachingID;
            AmIOnlineCoach = reconnection.coachingItem.coachList.Contains(PlayerInfo.Instance.playerId);
        }
        else if (loadData.TryGetValue("OnlineCoachingHistoryView", out object historySession))
        {
            gameViewHandler = new OnlineCoachingViewHandler();
            CoachingHistoryViewResponse viewResponse = (CoachingHistoryViewResponse)historySession;
            IsCoachingHistory = true;
            CoachingID = viewResponse.coachingItem.coachingID;
            AmIOnlineCoach = viewResponse.coachingItem.coachList.Contains(PlayerInfo.Instance.playerId);
        }
        // Every handler field must be set before the Create calls below, which run in this fixed
        // order: background, board, notations, then the other peripherals.
        gameViewHandler.SceneLoadData = sceneLoadData;
        gameViewHandler.Layer1 = layer1;
        gameViewHandler.Layer2 = layer2;
        gameViewHandler.Layer3 = layer3;
        gameViewHandler.TopBG = topBG;
        gameViewHandler.BottomBG = bottomBG;
        gameViewHandler.CreateBackground(teamGameBG, oneVsOneBG);
        gameViewHandler.CreateBoardView();
        gameViewHandler.CreateNotationsView();
        gameViewHandler.CreateOtherPeripherals();
        // The busy cursor is hidden only after the handler has finished building the view.
        PopupLayer.Instance.HideBusyCursor();
    }
    /// <summary>
    /// Shows the one-vs-one background and hides the team one, whatever the handler chose.
    /// </summary>
    public void SetSingleFullScreenBG()
    {
        oneVsOneBG.SetActive(true);
        teamGameBG.SetActive(false);
    }
    public RectTransform TopBG { get { return topBG; } }
    public RectTransform BottomBG { get { return bottomBG; } }
    /// <summary>
    /// True for the three puzzle handlers: create, solve and discuss. Course handlers are reported
    /// separately by IsCourseWindow.
    /// </summary>
    public bool IsPuzzleView { get { return gameViewHandler is DiscussPuzzleViewHandler || gameViewHandler is SolvePuzzleViewHandler || gameViewHandler is CreatePuzzleViewHandler; } }
    public bool IsPuzzleCreator { get { return gameViewHandler is CreatePuzzleViewHandler; } }
    public bool IsPuzzleSolving
    {
        // True when the course question type is Puzzle, or when the game question type is anything
        // other than Learn.
        get { return GetCourseQuestionType == MessageDataConstants.CourseQuestionType.Puzzle || GetGameQuestionType != MessageDataConstants.GameQuestionType.Learn; }
    }
    public bool IsPuzzleDiscussion { get { return gameViewHandler is DiscussPuzzleViewHandler; } }
    public MessageDataConstants.CourseQuestionType GetCourseQuestionType { get { return gameViewHandler.GetCourseQuestionType; } }
    public MessageDataConstants.GameQuestionType GetGameQuestionType { get { return gameViewHandler.GetGameQuestionType; } }
    public void SaveAllVariations()
    {
        gameViewHandler.SaveAllVariations();
    }
    /// <summary>
    /// Answers false only for game-type course questions that are not Learn. Practice needs an
    /// unsaved variation, Analyze needs in-game variation analysis, and any other game question
    /// type gives false. Every non-game case gives true.
    /// </summary>
    public bool IsNonGameAnswerOrCanMakeAMove
    {
        get
        {
            MessageDataConstants.GameQuestionType gameQuestionType = gameViewHandler.GetGameQuestionType;
            if (GetCourseQuestionType == MessageDataConstants.CourseQuestionType.Game && gameQuestionType != MessageDataConstants.GameQuestionType.Learn)
            {
                return (gameQuestionType == MessageDataConstants.GameQuestionType.Practice && gameViewHandler.HasAnyUnsavedVariation)
                    || (gameQuestionType == MessageDataConstants.GameQuestionType.Analyze && gameViewHandler.IsInGameVariationAnalysis);
            }
            return true;
        }
    }
    /// <summary>
    /// CoachingID starts at -1, so this is false for every load except the three coaching entries.
    /// </summary>
    public bool IsOnlineCoaching { get { return CoachingID > 0; } }
    public bool IsCourseWindow { get { return gameViewHandler is CourseQuestionViewHandler || gameViewHandler is CourseAnswerViewHandler; } }
    public bool IsCourseDiscussionWindow { get { return gameViewHandler is DiscussCourseViewHandler; } }
    /// <summary>
    /// The base controller asks for the file being solved, and the answer comes from the handler.
    /// </summary>
    protected override long CurrentlySolvingFileID { get { return gameViewHandler.CurrentlySolvingFileID; } }
    /// <summary>
    /// Closes an open PGN list before the handler loads the chosen game into the question.
    /// </summary>
    public void LoadQuestionFromPGN(PGNLinkData data)
    {
        if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().hidePopup();
        }
        gameViewHandler.LoadQuestionFromPGN(data);
    }
    /// <summary>
    /// Does nothing outside online coaching. Otherwise it stores the live flag and, when asked,
    /// announces it with a GoLive message. It may also push the full board state so students can
    /// sync, and it always refreshes the board's live icon.
    /// </summary>
    public void SetLiveCoaching(bool isLive, bool sendLiveMessage = false, bool sendPresentBoardState = false)
    {
        if (IsOnlineCoaching)
        {
            // The setter stores false whenever IsOnlineCoaching is false, so IsLiveCoaching can
            // only be true on a coaching table.
            IsLiveCoaching = isLive;
            if (sendLiveMessage)
            {
                // The field name coachindID is the message's own spelling and must match the
                // message type.
                GoLive goLive = new GoLive
                {
                    coachindID = CoachingID,
                    isLive = IsLiveCoaching
                };
                MessageHandler.Instance.SendMessage(goLive);
                // The | operator binds tighter than &&, so this reads as: not a coaching task, and
                // either live or forced by sendPresentBoardState. Going offline with the flag left
                // false sends only GoLive.
                if (!IsCoachingTask && IsLiveCoaching | sendPresentBoardState)
                {//send updated pgn and fen of the present board
                    // With free movement on, the current position is sent as FEN; otherwise the
                    // board's initial FEN is sent. The coach and student move lists, arrows, side
                    // at the bottom, selected move link and selected squares complete the
                    // snapshot.
                    PresentBoardState boardState = new PresentBoardState
                    {
                        coachingID = CoachingID,
                        controllingCoachID = ControllingCoachID,
                        fen = Board.Instance.FreeMovement ? Board.Instance.GetCurrentBoardFENString() : Board.Instance.InitialFEN,
                        topic = Board.Instance.DescriptionInput,
                        coachPgnSoFar = gameViewHandler.GetPGNMoveListString(false, true),
                        studentPgnSoFar = gameViewHandler.GetPGNMoveListString(true, true),
                        arrowsList = Board.Instance.GetAllArrows<CoachingArrow>(),
                        isWhiteAtTheBottom = Board.Instance.WhiteAtTheBottom,
                        selectedLink = gameViewHandler.GetCoachingSelectedLink(),
                        selectedSquare = Board.Instance.GetAllSelectedSquares<CoachingSelectedSquares>()
                    };
                    MessageHandler.Instance.SendMessage(boardState);
                }
            }
            // Runs even when no message was sent, such as when OnGoLive applies a remote change.
            Board.Instance.SetLiveIcon();
        }
    }
    /// <summary>
    /// The backing field is declared on the same line; only SetLiveCoaching writes it, through the
    /// setter's coaching check.
    /// </summary>
    public bool IsLiveCoaching { get { return isLiveCoaching; } private set { isLiveCoaching = IsOnlineCoaching && value; } } bool isLiveCoaching;
    /// <summary>
    /// True only for the coach who currently controls the board while the session is live.
    /// </summary>
    public bool IsCoachLiveCoaching { get { return AmIControllingCoach && IsLiveCoaching; } }
    /// <summary>
    /// A ControllingCoachID of -1 never matches a player ID, so nobody controls the board until a
    /// PresentBoardState or a local assignment sets it.
    /// </summary>
    public bool AmIControllingCoach { get { return ControllingCoachID == PlayerInfo.Instance.playerId; } }
    /// <summary>
    /// Changes are broadcast only after StartUpdatingCoachingStatus has been set, only by the
    /// controlling coach, and never while the task panel flag is on.
    /// </summary>
    public bool SendCoachingChangesMessage { get { return StartUpdatingCoachingStatus && AmIControllingCoach && !IsCoachingTask; } }
    /// <summary>
    /// Course question and answer handlers keep their own analysis moves; every other screen asks
    /// the team chat singleton and reports false when it does not exist.
    /// </summary>
    public bool HasAnalysisMove
    {
        get
        {
            if (gameViewHandler is CourseQuestionViewHandler || gameViewHandler is CourseAnswerViewHandler)
            {
                return gameViewHandler.HasAnalysisMove;
            }
            else
            {
                return TeamGameChat.Instance != null && TeamGameChat.Instance.HasAnalysisMove;
            }
        }
    }
    public bool HasSelectedAboveFirstMove
    {
        get
        {
            if (gameViewHandler is CourseQuestionViewHandler || gameViewHandler is CourseAnswerViewHandler)
            {
                return gameViewHandler.HasSelectedAboveFirstMove;
            }
            else
            {
                return TeamGameChat.Instance != null && TeamGameChat.Instance.HasSelectedAboveFirstMove;
            }
        }
    }
    /// <summary>
    /// Read from local storage on every access. OnAssignCoachingTask stores it as true, which then
    /// blocks board-state pushes in SetLiveCoaching and change broadcasts.
    /// </summary>
    public bool IsCoachingTask { get { return LocalStorageUtils.getBooleanValue("AssigningTaskPanel"); } }
    public List<BasePlayer> CoachingMembersList { get { return gameViewHandler.CoachingMembersList; } }
    public int ComputerLevel { get { return gameViewHandler.ComputerLevel; } }
    public bool IsTournament { get { return gameViewHandler.IsTournament; } }
    public bool IsLiveVideoTournament { get { return gameViewHandler.IsLiveVideoTournament; } }
    public override long TournamentID { get { return gameViewHandler.TournamentID; } }
    public TournamentGameInfo TournamentGameInfo { get { return gameViewHandler.TournamentGameInfo; } }
    public bool IsVideoCallTournament { get { return gameViewHandler.IsVideoCallTournament; } }
    public void UpdateAllPlayersVolume(float volume)
    {
        gameViewHandler.UpdateAllPlayersVolume(volume);
    }
    /// <summary>
    /// After the base handling, a joined, unfinished tournament whose terms flag is not stored
    /// locally shows the info popup in its forced mode. Otherwise, an arbiter of a tournament with
    /// arbiter calls enabled and no cached call data asks for the call status list.
    /// </summary>
    public override void OnTournamentItemInfo(TournamentItemInfo tournamentItemInfo)
    {
        base.OnTournamentItemInfo(tournamentItemInfo);
        if ((tournamentItemInfo.tournamentItem.joined && !tournamentItemInfo.tournamentItem.isCompleted
            && !LocalStorageUtils.getBooleanValue("TournamentTermsAndConditions" + tournamentItemInfo.tournamentItem.tID.ToString())))
        {
            ShowTournamentInfoPopup(tournamentItemInfo.tournamentItem, tournamentItemInfo.tournamentInfo, true);
        }
        else if (tournamentItemInfo.tournamentInfo.isArbiterCallEnabled && !ArbiterCallData.Instance.HasData(tournamentItemInfo.tournamentInfo.tID) && Utilities.IsTournamentArbiter(tournamentItemInfo.tournamentItem))
        {
            // Only reached when the terms popup was not shown, so an arbiter who still has to
            // accept terms gets the status list on a later info message.
            requestArbiterCallStatusList(tournamentItemInfo.tournamentInfo.tID);
        }
        // App-usage rights are checked for every tournament info message, whichever branch ran
        // above.
        checkAppUsageRights(tournamentItemInfo.tournamentItem, tournamentItemInfo.tournamentInfo.enableCheatDetection);
    }
    /// <summary>
    /// Only one TournamentItem is cached at a time. An ID of zero or less accepts whatever is
    /// cached, while a positive ID must match. For example, asking for 42 while tournament 7 is
    /// cached returns null.
    /// </summary>
    public override TournamentItem GetTournamentItem(long tournamentID = 0L)
    {
        TournamentItem tournamentItem = GlobalData.Instance.GetStoredSocketMessage<TournamentItem>();
        if (tournamentItem != null && (tournamentID <= 0 || tournamentItem.tID == tournamentID))
        {
            return tournamentItem;
        }
        return null;
    }
    /// <summary>
    /// Same rule as GetTournamentItem, applied to the cached TournamentInfo.
    /// </summary>
    public override TournamentInfo GetTournamentInfo(long tournamentID)
    {
        TournamentInfo tournamentInfo = GlobalData.Instance.GetStoredSocketMessage<TournamentInfo>();
        if (tournamentInfo != null && (tournamentID <= 0 || tournamentInfo.tID == tournamentID))
        {
            return tournamentInfo;
        }
        return null;
    }
    /// <summary>
    /// Returns the first category whose name equals the handler's selected name exactly, or null
    /// when there is no list or no match. Info for the current tournament must already be cached.
    /// </summary>
    protected override TournamentCategory getSelectedTournamentCategory()
    {
        string selectedCategory = gameViewHandler.SelectedTournamentCategory;
        TournamentInfo tournamentInfo = GetTournamentInfo(TournamentID);
        if (tournamentInfo.categoryList != null)
        {
            foreach (TournamentCategory category in tournamentInfo.categoryList)
            {
                if (category.categoryName.Equals(selectedCategory))
                {
                    return category;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Opens the tournament info popup only on a tournament table whose item is already cached;
    /// otherwise the request is ignored.
    /// </summary>
    public override void ShowInfoPopup()
    {
        if (TournamentID > 0 && GlobalData.Instance.GetStoredSocketMessage<TournamentItem>() != null)
        {
            ShowTournamentInfoPopup(null, null, false, null);
        }
    }
    public List<CourseAnswerVariation> CorrectAnswerList { get { return gameViewHandler.GetCorrectAnswerList(); } }
    public void BoardIsReady()
    {
        gameViewHandler.BoardIsReady();
    }
    public void RecordMove(List<string[]> recordList)
    {
        gameViewHandler.RecordMove(recordList);
    }
    public void AutoCallRemoveLastMove()
    {
        gameViewHandler.AutoCallRemoveLastMove();
    }
    public void AutoStopMovePlay()
    {
        gameViewHandler.AutoStopMovePlay();
    }
    public void ClearMoveNotations()
    {
        gameViewHandler.ClearMoveNotations();
    }
    /// <summary>
    /// Set by OnTournamentGameInfo and read by the berserk checks and the reschedule popup; null on
    /// tables that never received tournament game info.
    /// </summary>
    TournamentGameInfo tournamentGameInfo;
    public void AppendMoveNotation(List<string[]> moveList)
    {
        gameViewHandler.AppendMoveNotation(moveList);
        // Berserk is offered only in tournaments that enable it. It stays on while the appended
        // list has a single entry whose second element is null or shorter than 5 characters; a
        // list of two or more entries turns it off.
        if (tournamentGameInfo != null && tournamentGameInfo.enableBerserk)
        {
            GameBottomBar.Instance.EnableBerserk(moveList.Count < 2 && (moveList[0][1] == null || moveList[0][1].Length < 5));
        }
    }
    public void AddAnalysisMove(List<string[]> moveList)
    {
        gameViewHandler.AddAnalysisMove(moveList);
    }
    /// <summary>
    /// Closes both the PGN list and the wars popup, since either may have requested the data,
    /// before the handler applies it.
    /// </summary>
    public void OnPGNData(PGNLinkData pgnData)
    {
        if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().hidePopup();
        }
        if (PrefabHandler.Instance.IsOpen<MyWarsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>().hidePopup();
        }
        gameViewHandler.OnPGNData(pgnData);
    }
    public override void OnAddNewNodeResponse(AddNewNodeResponse newNodeResponse)
    {
        base.OnAddNewNodeResponse(newNodeResponse);
        // A file type of zero is left to the base handling alone; any other type is also appended
        // as a course question.
        if (newNodeResponse.newNode.fileType != 0)
        {
            gameViewHandler.AppendCourseQuestion(newNodeResponse.newNode.fileID);
        }
    }
    public void AppendCourseQuestion(long fileID)
    {
        gameViewHandler.AppendCourseQuestion(fileID);
    }
    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        gameViewHandler.OnAppendCourseQuestionResponse(response);
    }
    /// <summary>
    /// The base handles the chat group first, then the handler gets the same group.
    /// </summary>
    protected override void handleChatGroup(ChatGroup chatGroup)
    {
        base.handleChatGroup(chatGroup);
        gameViewHandler.HandleChatGroup(chatGroup);
    }
    /// <summary>
    /// A new masker is created on every call, unlike the singleton popups used elsewhere.
    /// </summary>
    public void ShowGameMasker()
    {
        PrefabHandler.Instance.getNewPrefab<GameMasker>(layer3.transform);
    }
    /// <summary>
    /// The popup reference is kept so the menu can later be closed or its chat badge refreshed.
    /// </summary>
    public void ShowGameMenu()
    {
        gameMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<GameMenuPopup>(PopupLayer.Instance.Layer1);
        gameMenuPopup.SlidePopup(3);
        gameMenuPopup.showPopup();
    }
    /// <summary>
    /// Limits draw offers to one per move. It is set after a confirmed request and cleared in
    /// OnMakeMoveResponse.
    /// </summary>
    bool drawRequested = false;
    /// <summary>
    /// Draw sends end type 1 and resign sends 2. A draw offer needs my own clock running and no
    /// earlier request this move. One-on-one games confirm and send a GameEndRequest; team games
    /// send a suggestion to the team with no confirmation.
    /// </summary>
    public void OnGameEndClick(bool isDraw)
    {
        int endType = isDraw ? 1 : 2;
        //check if player can request for a draw
        if (isDraw)
        {
            // A running own timer is taken to mean it is my turn, so draw offers outside my turn
            // stop here.
            if (!Board.Instance.IsMyTimerRunning)
            {
                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
                informationPopup.SetMessage("Not Your Turn", "You can request for a draw only in your turn.", "Okay");
                informationPopup.showPopup();
                return;
            }
            else if (drawRequested)
            {
                // Second offer in the same move.
                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
                informationPopup.SetMessage("Limit Reached", "Only 1 draw request is allowed per move.", "Okay");
                informationPopup.showPopup();
                return;
            }
        }
        // Both titles use the same confirmation text; only the title tells draw from resign.
        if (IsOneOnOne)
        {
            string title = "Draw", message = "Are you sure?";
            if (!isDraw)
            {
                title = "Resign";
                message = "Are you sure?";
            }
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            confirmationPopup.SetMessage(title, message);
            // The Yes action sends the request, closes both the confirmation and the game menu,
            // and marks a draw as requested. The No action only hides the popup.
            confirmationPopup.SetCallback(() =>
            {
                GameEndRequest gameEndRequest = new GameEndRequest();
                gameEndRequest.boardId = BoardID;
                gameEndRequest.teamId = MyTeamID;
                gameEndRequest.requestType = endType;
                MessageHandler.Instance.SendMessage(gameEndRequest);
                confirmationPopup.hidePopup();
                CloseGameMenuPopup();
                // Set after resigns as well, because the callback does not check the end type.
                drawRequested = true;
            }, confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
        else
        {
            // Team games send a suggestion that the team sees instead of an end request, and
            // drawRequested is not set.
            SendGameEndSuggestion sendGameEndSuggestion = new SendGameEndSuggestion();
            sendGameEndSuggestion.boardId = BoardID;
            sendGameEndSuggestion.teamId = MyTeamID;
            sendGameEndSuggestion.endType = endType;
            MessageHandler.Instance.SendMessage(sendGameEndSuggestion, true);
        }
    }
    /// <summary>
    /// Holds only the latest callback, which is overwritten by each SendExitCoachingTask call.
    /// OnExitTaskSession invokes it when the server confirms the exit for this session.
    /// </summary>
    CommonUtils.GenericCallback callbackAfterExitCoachingTask;
    public void SendExitCoachingTask(CommonUtils.GenericCallback callbackAfterExitCoachingTask = null)
    {
        this.callbackAfterExitCoachingTask = callbackAfterExitCoachingTask;
        ExitTaskSession exitTaskSession = new ExitTaskSession();
        exitTaskSession.coachingID = CoachingID;
        MessageHandler.Instance.SendMessage(exitTaskSession, true);
    }
    /// <summary>
    /// Becoming available sends type 1 with duration -1 straight away. Going away asks for the
    /// length first: the Yes button sends type 2 for 15 days and the No button for 7 days, both in
    /// seconds.
    /// </summary>
    public void OnAvailabilityChange(bool isAvailable)
    {
        if (isAvailable)
        {
            sendAvailabilityChangeMessage(1, -1);
        }
        else
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            confirmationPopup.SetMessage("On Vacation", "Select your vacation duration");
            // The Yes label is 15 Days and the No label is 7 Days, matching the durations sent
            // below.
            confirmationPopup.SetYesNoButtonText("15 Days", "7 Days", 40);
            confirmationPopup.SetCallback(() =>
            {
                sendAvailabilityChangeMessage(2, 1296000); //15 days * 24 * 60 * 60
                CloseGameMenuPopup();
            }, () =>
            {
                sendAvailabilityChangeMessage(2, 604800); //7 days * 24 * 60 * 60
                CloseGameMenuPopup();
            });
            confirmationPopup.showPopup();
        }
    }
    private void sendAvailabilityChangeMessage(int available, long duration)
    {
        SendAvailabilityType availabilityType = new SendAvailabilityType();
        availabilityType.availabilityType = available;
        availabilityType.duration = duration;
        MessageHandler.Instance.SendMessage(availabilityType, true);
    }
    public void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        gameViewHandler.SendMoveSuggestion(replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
    }
    public void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove, string pgn, string fen, long userID)
    {
        SendMoveSuggestion(replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
    }
    /// <summary>
    /// Sends a vote on a chat suggestion for this board.
    /// </summary>
    public void SendVoteRequest(int chatID, bool vote)
    {
        ChatVoteRequest voteRequest = new ChatVoteRequest();
        voteRequest.chatId = chatID;
        voteRequest.vote = vote;
        voteRequest.boardId = BoardID;
        MessageHandler.Instance.SendMessage(voteRequest, true);
    }
    public void OnSendGameChat(string message, long chatTeamID)
    {
        gameViewHandler.OnSendGameChat(message, chatTeamID);
    }
    /// <summary>
    /// Only end requests of type 1 are answered here; other request types open nothing.
    /// </summary>
    public void OnGameEndRequest(GameEndRequest gameEndRequest)
    {
        if (gameEndRequest.requestType == 1)
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmationPopup.SetMessage("Draw", "Your opponent is offering a Draw.\nWould you like to accept it?");
            // Accepting clears the close callback before hiding, so the hide does not also send a
            // refusal.
            confirmationPopup.SetCallback(() =>
            {
                confirmationPopup.PopupCloseCallback = null;
                confirmationPopup.hidePopup();
                sendGameEndResponse(true);
            }, () =>
            {
                // No only hides the popup; the close callback set below then sends the refusal.
                // Any way of closing other than Yes therefore rejects the draw.
                confirmationPopup.hidePopup();
            });
            confirmationPopup.PopupCloseCallback = () =>
            {
                sendGameEndResponse(false);
            };
            confirmationPopup.showPopup();
        }
    }
    private void sendGameEndResponse(bool accept)
    {
        GameEndResponse gameEndResponse = new GameEndResponse();
        gameEndResponse.boardId = BoardID;
        gameEndResponse.teamId = MyTeamID;
        gameEndResponse.acceptType = accept;
        MessageHandler.Instance.SendMessage(gameEndResponse);
    }
    /// <summary>
    /// Only a rejected offer shows a notice; an accepted one needs nothing from this controller.
    /// </summary>
    public void OnGameEndResponse(GameEndResponse gameEndResponse)
    {
        if (!gameEndResponse.acceptType)//player has rejected the draw offer
        {
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            informationPopup.ShowCloseButton = true;
            informationPopup.SetMessage("Draw", "Your opponent rejected the draw offer.", "Okay");
            informationPopup.showPopup();
        }
    }
    public void CloseGameMenuPopup()
    {
        if (gameMenuPopup != null)
        {
            gameMenuPopup.hidePopup();
        }
    }
    public void OnFlipBoardClick()
    {
        gameViewHandler.OnFlipBoardClick();
    }
    public void SetBoardWithWhite()
    {
        gameViewHandler.SetBoardWithWhite();
    }
    public void OnBoardSetup(BoardSetup boardSetup)
    {
        gameViewHandler.OnBoardSetup(boardSetup);
    }
    /// <summary>
    /// Caches the info for berserk and reschedule and passes it to the handler. The notations view
    /// is then rebuilt. The tournament item is fetched only when it is not cached for this tID.
    /// </summary>
    public void OnTournamentGameInfo(TournamentGameInfo tournamentGameInfo)
    {
        this.tournamentGameInfo = tournamentGameInfo;
        gameViewHandler.OnTournamentGameInfo(tournamentGameInfo);
        // The notations view is built again here, after the handler has the tournament data.
        gameViewHandler.CreateNotationsView();
        if (GetTournamentItem(tournamentGameInfo.tID) == null)
        {
            SendGetTournamentItem(tournamentGameInfo.tID);
        }
        GameBottomBar.Instance.SetupGameMenuButton(tournamentGameInfo);
    }
    /// <summary>
    /// Handles a new player list once a BoardSetup is cached; without one the list is ignored and
    /// not stored. A change between single and multiple players on either side triggers a rejoin
    /// instead. Otherwise it works out spectator status, the team layout, my team and strength,
    /// then replays any arbiter-call state cached for this board.
    /// </summary>
    public void OnPlayerList(PlayerList playerList)
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            int newWhitePlayerCount = playerList.whiteTeamPlayers.Count;
            int newBlackPlayerCount = playerList.blackTeamPlayers.Count;
            PlayerList oldPlayerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
            // The new list is stored before the comparison, so the next list is compared with this
            // one even when this call returns early.
            GlobalData.Instance.StoreSocketMessage(playerList);
            if (oldPlayerList != null)
            {
                int oldWhiteCount = oldPlayerList.whiteTeamPlayers.Count;
                int oldBlackCount = oldPlayerList.blackTeamPlayers.Count;
                // Fires when either side moves between one player and several. For example, white
                // going from 1 to 2 players resends the join and skips everything below for this
                // list.
                if ((oldWhiteCount == 1 && newWhitePlayerCount > 1) || (oldWhiteCount > 1 && newWhitePlayerCount == 1) || (oldBlackCount == 1 && newBlackPlayerCount > 1) || (oldBlackCount > 1 && newBlackPlayerCount == 1))
                {//opponents have changed, so send player join again
                    BaseController.Instance.SendPlayerJoin(BoardID);
                    return;
                }
            }
            // Spectator status is re-checked only for participants: a player found on neither team
            // becomes a spectator, and a spectator is not checked again.
            if (!IsSpectator)
            {
                bool myTeamFound = false;
                for (int i = 0; i < newWhitePlayerCount; i++)
                {
                    if (playerList.whiteTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                    {
                        myTeamFound = true;
                        break;
                    }
                }
                if (!myTeamFound)
                {
                    for (int i = 0; i < newBlackPlayerCount; i++)
                    {
                        if (playerList.blackTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                        {
                            myTeamFound = true;
                            break;
                        }
                    }
                }
                IsSpectator = !myTeamFound;
            }
            // True when exactly one side has more than one player: 1 against 3 gives true, while 2
            // against 2 or 1 against 1 give false.
            gameViewHandler.OneVsTeam = (newWhitePlayerCount <= 1 && newBlackPlayerCount > 1) || (newWhitePlayerCount > 1 && newBlackPlayerCount <= 1);
            gameViewHandler.CreatePlayers();
            if (GameBottomBar.Instance != null)
            {
                GameBottomBar.Instance.CheckChatIcon();
            }
            // BoardSetup decides my colour, and with it my team ID and team strength.
            if (boardSetup.isMyColorWhite)
            {
                MyTeamID = playerList.whiteTeamId;
                MyTeamStrength = newWhitePlayerCount;
            }
            else
            {
                MyTeamID = playerList.blackTeamId;
                MyTeamStrength = newBlackPlayerCount;
            }
            gameViewHandler.OnPlayerList(playerList);
            // Pending arbiter-call responses for this board are replayed first; only when there
            // are none is an ongoing call replayed.
            List<ArbiterCallResponse> existingResponse = ArbiterCallData.Instance.GetCurrentCall(BoardID);
            if (existingResponse != null && existingResponse.Count > 0)
            {
                foreach (ArbiterCallResponse arbiterCallResponse in existingResponse)
                {
                    OnArbiterCallResponse(arbiterCallResponse);
                }
            }
            else
            {
                OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(BoardID);
                if (onGoingCall != null)
                {
                    OnOnGoingArbiterCall(onGoingCall);
                }
            }
        }
    }
    public void ShowOpponentsChatWindow()
    {
        GameChattingPanel gameChattingPopup = PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>(PopupLayer.Instance.Layer2);
        gameChattingPopup.SlidePopup(3);
        gameChattingPopup.showPopup();
    }
    public void RequestPuzzleDiscussionEnd()
    {
        gameViewHandler.RequestPuzzleDiscussionEnd();
    }
    public void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse)
    {
        gameViewHandler.OnValidatePuzzleMoveResponse(moveResponse);
    }
    public void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse)
    {
        gameViewHandler.OnTryingCourseAnswerResponse(moveResponse);
    }
    public void OnPuzzleParticipants(PuzzleParticipants participants)
    {
        gameViewHandler.OnPuzzleParticipants(participants);
    }
    public void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission)
    {
        gameViewHandler.OnNewPuzzleSubmission(puzzleSubmission);
    }
    public void ShowPuzzleParticipantsPopup()
    {
        gameViewHandler.ShowPuzzleParticipantsPopup();
    }
    public void OnTopRightMenuClick()
    {
        gameViewHandler.OnTopRightMenuClick();
    }
    public void ShowUploadGamesMenuPopup(bool forOnlineCoaching)
    {
        UploadGamesMenuPopup uploadGamesMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<UploadGamesMenuPopup>(PopupLayer.Instance.Layer2);
        uploadGamesMenuPopup.IsOnlineCoaching = forOnlineCoaching;
        uploadGamesMenuPopup.SlidePopup(0);
        uploadGamesMenuPopup.showPopup();
    }
    public void OnCurrentBoardState(CurrentBoardState currentBoard)
    {
        gameViewHandler.OnCurrentBoardState(currentBoard);
        PopupLayer.Instance.HideBusyCursor();
        if (tournamentGameInfo != null && tournamentGameInfo.enableBerserk)
        {
            GameBottomBar.Instance.EnableBerserk(currentBoard.moveList.Split(' ').Length < 2);
        }
    }
    public void OnMakeMoveResponse(MakeMoveResponse makeMove)
    {
        drawRequested = false;
        gameViewHandler.OnMakeMoveResponse(makeMove);
    }
    public void OnTimeSync(TimeSync timeSync)
    {
        gameViewHandler.OnTimeSync(timeSync);
    }
    public void OnGameChatList(GameChatList chatList)
    {
        gameViewHandler.OnGameChatList(chatList);
    }
    public void OnGameChat(GameChat gameChat)
    {
        gameViewHandler.OnGameChat(gameChat);
    }
    public void OnPuzzleChatList(PuzzleChatList chatList)
    {
        gameViewHandler.OnPuzzleChatList(chatList);
    }
    public void OnPuzzleChat(PuzzleChat puzzleChat)
    {
        gameViewHandler.OnDiscussionChat(puzzleChat);
    }
    public void OnCourseChatList(CourseChatList chatList)
    {
        gameViewHandler.OnCourseChatList(chatList.chatList);
    }
    public void OnCourseChat(CourseChat courseChat)
    {
        gameViewHandler.OnDiscussionChat(courseChat);
    }
    public void OnOnlineCoachingChat(OnlineCoachingChat coachingChat)
    {
        gameViewHandler.OnDiscussionChat(coachingChat);
    }
    /// <summary>
    /// A solved puzzle supplies the side to move directly. Otherwise the passed or current course
    /// question is used, with its side taken from the FEN and its question type passed on. The
    /// puzzle type stays -1 for puzzles or when there is no question.
    /// </summary>
    public void ShowPuzzleScoreDetailsPopup(BaseSolvePlayer solvePlayer, PuzzleRatingCalculation ratingCalculation, BaseQuestion question = null)
    {
        bool isWhitePlaying = false;
        int puzzleType = -1;
        if (PuzzleQuestion != null)
        {//solve puzzle
            isWhitePlaying = PuzzleQuestion.isWhiteToPlay;
        }
        else
        {//solve course question
            if (question == null)
            {
                question = CourseQuestion;
            }
            if (question != null)
            {
                string[] fenSplit = question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                // The second FEN field gives the side to move: w means white. For example a FEN
                // ending in b - - 0 1 gives false, and a FEN with only the placement field
                // defaults to white.
                isWhitePlaying = fenSplit.Length > 1 ? "w".Equals(fenSplit[1]) : true;
                puzzleType = question.type;
            }
        }
        ScoreCalculationDetailsPopup detailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<ScoreCalculationDetailsPopup>(PopupLayer.Instance.Layer2);
        detailsPopup.showPopup();
        detailsPopup.SetData(solvePlayer, isWhitePlaying, ratingCalculation, puzzleType);
    }
    /// <summary>
    /// Only an end message for the puzzle on this table is handled. Other participants see a notice
    /// naming the owner and return to the lobby's puzzle list when they close it; the owner goes
    /// there directly.
    /// </summary>
    public void OnPuzzleDiscussionEnd(EndDiscussionResponse endDiscussion)
    {
        if (PuzzleQuestion != null && PuzzleQuestion.puzzleId == endDiscussion.puzzleId)
        {
            if (PuzzleQuestion.owner.playerId != PlayerInfo.Instance.playerId)//other players in discussion who have submitted their solution
            {
                string title = "End of Discussion";
                string message = "<0> has ended this discussion.\nThank you for your participation.".Replace("<0>", PuzzleQuestion.owner.name);
                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                informationPopup.PopupCloseCallback = () =>
                {
                    Dictionary<string, object> sceneData = new Dictionary<string, object>();
                    sceneData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
                    Scene0Controller.SwitchScene(ViewState.ViewStates.LOBBYSTATE, sceneData);
                };
                informationPopup.SetMessage(title, message, "Okay");
                informationPopup.showPopup();
            }
            else//owner of the puzzle who has ended the discussion
            {
                Dictionary<string, object> sceneData = new Dictionary<string, object>();
                sceneData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
                Scene0Controller.SwitchScene(ViewState.ViewStates.LOBBYSTATE, sceneData);
            }
        }
    }
    public void UpdateGameChatNotification(int latestChatId)
    {
        // Unread count is the newest chat ID minus the last-read ID stored under this board's ID;
        // for example 15 minus 11 gives 4.
        TotalUnreadMessages = latestChatId - LocalStorageUtils.getIntValue(Instance.BoardID.ToString());
        gameViewHandler.UpdateGameChatNotification();
        // The game menu badge is refreshed only while the menu is open.
        if (gameMenuPopup != null && gameMenuPopup.IsOpen)
        {
            gameMenuPopup.UpdateGameChatNotification();
        }
    }
    public void OnChatVoteResponse(ChatVoteResponse voteResponse)
    {
        gameViewHandler.OnChatVoteResponse(voteResponse);
    }
    public void OnUploadFENClick(bool forceUploadFen = false)
    {
        // If analysis moves exist in the team chat, asks first, because a new FEN clears them.
        // Confirming calls this again with forceUploadFen true to skip the question.
        if (!forceUploadFen && TeamGameChat.Instance != null && TeamGameChat.Instance.HasAnalysisMove)
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Clear Moves Data?", "Uploading a FEN will clear all the moves you have made so far.\nDo you want to continue?");
            confirmation.SetYesNoButtonText("Clear Moves", "Cancel", 35);
            confirmation.SetCallback(() =>
            {
                OnUploadFENClick(true);
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup();
        }
        else
        {
            if (PrefabHandler.Instance.IsOpen<UploadGamesMenuPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<UploadGamesMenuPopup>().hidePopup();
            }
            FenUploadPopup uploadPopup = PrefabHandler.Instance.getSingleTonPrefabs<FenUploadPopup>(PopupLayer.Instance.Layer2);
            // When the FEN popup closes, its text is applied as if pasted, marked as coming from
            // the popup so errors reopen it.
            uploadPopup.PopupCloseCallback = () =>
            {
                OnFENPaste(uploadPopup.FEN, true);
            };
            uploadPopup.showPopup();
        }
    }
    public void OnFENPaste(string fen, bool fromFENUploadPopup = false)
    {
        // An empty string does nothing at all, so the board keeps its free-movement setting and
        // position.
        if (fen.Length > 0)
        {
            Board.Instance.FreeMovement = true;
            string[] fenSplit = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            // Side to move comes from the second FEN field, defaulting to white when there is
            // none.
            bool isWhiteToPlay = fenSplit.Length > 1 ? "w".Equals(fenSplit[1]) : true;
            // Returns an error text; null or empty means the position was accepted.
            string errorMessage = Board.Instance.SetupInitialBoard(fen, isWhiteToPlay, 0, true, true);
            // Coaching tables keep their own view; everywhere else the board switches to the
            // puzzle creator layout.
            if (!IsOnlineCoaching)
            {
                Board.Instance.SetPuzzleCreatorView();
            }
            Board.Instance.SelectedPawn = null;
            if (errorMessage != null && errorMessage.Length > 0)
            {
                // Errors from the upload popup show a dialog whose Okay button reopens the upload
                // flow with confirmation skipped. Pasted FENs only show a 3-second toast.
                if (fromFENUploadPopup)
                {
                    InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                    informationPopup.SetMessage("Error", errorMessage, "Okay");
                    informationPopup.SetCallback(() =>
                    {
                        OnUploadFENClick(true);
                        informationPopup.hidePopup();
                    }, null);
                    informationPopup.showPopup();
                }
                else
                {
                    Toast.Instance.ShowToast(errorMessage, 3, Toast.DisplayPosition.Middle);
                }
            }
        }
    }
    public void OnMyWarsClick()
    {
        MyWarsPopup myWarsPopup = PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>(PopupLayer.Instance.Layer2);
        myWarsPopup.showPopup();
        myWarsPopup.SetData();
    }
    public void OnStudentWarClick()
    {
        StudentWarPopup studentWarPopup = PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>(PopupLayer.Instance.Layer2);
        studentWarPopup.SetStudentData(gameViewHandler.GetAllMembers());
        studentWarPopup.showPopup();
    }
    public void OnTakeAPicClick()
    {
    }
    public void OnFullBoardClick()
    {
        Board.Instance.OnFullBoardClick(false);
    }
    public void OnEmptyBoardClick()
    {
        Board.Instance.ClearBoard(true);
    }
    public void ChangeOpponentSoundVolume(float volume)
    {
        gameViewHandler.ChangeOpponentSoundVolume(volume);
    }
    /// <summary>
    /// A null or blank error message means success. Only then does closing the popup leave the
    /// screen through the handler's back action; a failure just shows the message.
    /// </summary>
    public void OnEditCourseQuestionResponse(EditCourseQuestionResponse editPGNGame)
    {
        InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        if (editPGNGame.errorMessage == null || editPGNGame.errorMessage.Trim().Length == 0)
        {
            informationPopup.SetMessage("Success", "Question Updated Successfully.", "Okay");
            informationPopup.PopupCloseCallback = () =>
            {
                gameViewHandler.OnBackButtonClicked();
            };
        }
        else
        {
            informationPopup.SetMessage("Failure", editPGNGame.errorMessage, "Okay");
        }
        informationPopup.showPopup();
    }
    /// <summary>
    /// Coaching message handlers from here on forward to the handler or Board only when the
    /// message's coaching ID equals CoachingID; messages for any other session are dropped.
    /// </summary>
    public void OnTakeControl(TakeControl takeControl)
    {
        CoachMove = null;
        if (CoachingID == takeControl.coachindID)
        {
            gameViewHandler.OnTakeControl(takeControl);
        }
    }
    public void OnAddOrRemoveParticipants(AddOrRemoveParticipant addOrRemove)
    {
        if (CoachingID == addOrRemove.coachingID)
        {
            gameViewHandler.OnAddOrRemoveParticipants(addOrRemove);
        }
    }
    public void OnJoinSession(JoinSession joinSession)
    {
        if (CoachingID == joinSession.coachingID)
        {
            gameViewHandler.OnJoinSession(joinSession);
        }
    }
    public void OnLeaveSession(LeaveSession leaveSession)
    {
        if (CoachingID == leaveSession.coachingID)
        {
            gameViewHandler.OnLeaveSession(leaveSession);
        }
    }
    public override void OpenCreateCoachingSessionPopup(OnlineScheduleListItem listItem, ValueConstants.PopupState state)
    {
        if (IsOnlineCoaching)
        {
            gameViewHandler.OnEditMembers();
        }
        else
        {
            base.OpenCreateCoachingSessionPopup(listItem, state);
        }
    }
    public void OnGoLive(GoLive goLive)
    {
        if (CoachingID == goLive.coachindID)
        {
            SetLiveCoaching(goLive.isLive, false, false);
        }
    }
    public void OnCoachingTopicChange(CoachingTopicChange topicChange)
    {
        if (CoachingID == topicChange.coachingID)
        {
            gameViewHandler.OnCoachingTopicChange(topicChange.topic);
        }
    }
    public void OnDrawArrow(DrawArrow drawArrow)
    {
        if (CoachingID == drawArrow.coachingID)
        {
            Board.Instance.OnDrawArrow(drawArrow);
        }
    }
    public void OnDeleteArrow(DeleteArrow deleteArrow)
    {
        if (CoachingID == deleteArrow.coachingID)
        {
            Board.Instance.OnDeleteArrow(deleteArrow);
        }
    }
    public void OnSelectedSquares(CoachingSelectedSquares selectedSquares)
    {
        if (CoachingID == selectedSquares.coachingID)
        {
            Board.Instance.SelectSquares(selectedSquares);
        }
    }
    public void OnSelectedSquareChange(Square square = null)
    {
        gameViewHandler.OnSelectedSquareChange(square);
    }
    public void OnFlipBoard(FlipBoard flip)
    {
        if (CoachingID == flip.coachingID)
        {
            Board.Instance.OnFlipBoard(flip);
            // Players are repositioned after a remote flip so their views follow the new
            // orientation.
            gameViewHandler.PositionPlayers();
        }
    }
    public void OnSetupFen(SetupFen setupFen)
    {
        if (CoachingID == setupFen.coachingID)
        {
            Board.Instance.OnSetupFen(setupFen.fen);
        }
    }
    public void OnCoachMute(CoachMute coachMute)
    {
        if (CoachingID == coachMute.coachingID)
        {
            gameViewHandler.OnCoachMute(coachMute.coachID, coachMute.mute);
        }
    }
    public void OnCoachVideoOff(CoachVideoOff videoOff)
    {
        if (CoachingID == videoOff.coachingID)
        {
            gameViewHandler.OnCoachVideoOff(videoOff.coachID, videoOff.isVideoOff);
        }
    }
    /// <summary>
    /// Filtered by board, not by coaching session. The mute is cached first so that later call
    /// replays re-apply it. It then reaches the resolution popup if one has been created, open or
    /// not, and finally the handler.
    /// </summary>
    public void OnArbiterMute(ArbiterMute arbiterMute)
    {
        if (BoardID == arbiterMute.boardId)
        {
            ArbiterCallData.Instance.UpdateArbiterMute(arbiterMute);
            if (PrefabHandler.Instance.HasInstantiatedPrefab<ArbiterCallResolutionPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>().OnArbiterMute(arbiterMute);
            }
            gameViewHandler.OnArbiterMute(arbiterMute);
        }
    }
    public void OnSwitchOffAllVideos(SwitchOffAllStudentsVideo studentsVideo)
    {
        if (CoachingID == studentsVideo.coachingID)
        {
            gameViewHandler.OnSwitchOffAllVideos(studentsVideo.isVideoOff);
        }
    }
    public void OnMuteAllUsers(MuteAllUsers muteAll)
    {
        if (CoachingID == muteAll.coachingID)
        {
            gameViewHandler.OnMuteAllUsers(muteAll.mute);
        }
    }
    public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        if (CoachingID == unmuteUser.coachingID)
        {
            gameViewHandler.OnUnmuteUser(unmuteUser);
        }
    }
    public void OnRaiseHand(RaiseHand raiseHand, bool showToast = false)
    {
        // The toast is shown before the session check, only to coaches and only when the caller
        // asks for it; the name comes from the local player database.
        if (showToast && AmIOnlineCoach)
        {
            BasePlayer member = SQLConnection.Instance.GetPlayer(raiseHand.raisedHandUser);
            Toast.Instance.ShowToast(member.name + " has a Question.", 3, Toast.DisplayPosition.Bottom);
        }
        if (CoachingID == raiseHand.coachingID)
        {
            gameViewHandler.OnRaiseHand(raiseHand);
        }
    }
    public void OnMakeCoachMove(MakeCoachMove coachMove)
    {
        if (CoachingID == coachMove.coachingID)
        {
            // Students apply a coach move only when the message asks for students to be updated;
            // coaches always apply it.
            if (AmIOnlineCoach || coachMove.updateStudents)
            {
                CoachMove = coachMove;
                gameViewHandler.OnCoachingCoachMove(coachMove);
            }
        }
    }
    public void OnSelectAMove(SelectAMove selectAMove)
    {
        if (CoachingID == selectAMove.coachingID)
        {
            gameViewHandler.SelectAMove(selectAMove.selectedLink);
        }
    }
    public void OnMoveNAG(MoveNAG moveNAG)
    {
        if (CoachingID == moveNAG.coachingID)
        {
            gameViewHandler.OnMoveNAG(moveNAG);
        }
    }
    public void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {
        if (CoachingID == moveAnnotation.coachingID)
        {
            gameViewHandler.OnMoveAnnotation(moveAnnotation);
        }
    }
    public void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove)
    {
        if (CoachingID == deleteCoachMove.coachingID)
        {
            gameViewHandler.OnDeleteCoachMove(deleteCoachMove);
        }
    }
    public void OnPresentBoardState(PresentBoardState boardState)
    {
        if (CoachingID == boardState.coachingID)
        {
            // The controlling coach is adopted from the snapshot before the handler applies the
            // board.
            ControllingCoachID = boardState.controllingCoachID;
            gameViewHandler.OnPresentBoardSetup(boardState);
        }
    }
    public void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar)
    {
        if (CoachingID == studentPgnSoFar.coachingID)
        {
            gameViewHandler.OnStudentPgnSoFar(studentPgnSoFar);
        }
    }
    public void OnAssignCoachingTask(AssignCoachingTask coachingTask)
    {
        if (CoachingID == coachingTask.coachingID)
        {
            // Sets the stored flag that IsCoachingTask reads, which from then on blocks
            // board-state pushes and coaching change broadcasts.
            LocalStorageUtils.storeLocally("AssigningTaskPanel", true);
            gameViewHandler.OnAssignCoachingTask(coachingTask);
        }
    }
    /// <summary>
    /// Not filtered by session. Success gives a 2-second toast, and an error text stays for 15
    /// seconds.
    /// </summary>
    public void OnAssignCoachingTaskResponse(AssignCoachingTaskResponse response)
    {
        if (response.errorMessage == null || response.errorMessage.Trim().Length == 0)
        {
            Toast.Instance.ShowToast("Task(s) Assigned Successfully.", 2, Toast.DisplayPosition.Bottom);
        }
        else
        {
            Toast.Instance.ShowToast(response.errorMessage, 15, Toast.DisplayPosition.Middle);
        }
    }
    public void OnAppendCoachingTask(AppendCoachingTask appendTask)
    {
        if (CoachingID == appendTask.coachingID)
        {
            gameViewHandler.OnAppendCoachingTask(appendTask);
        }
    }
    public int LatestTaskID
    {
        get { return gameViewHandler.LatestTaskID; }
    }
    public void OnPickTask(PickTask pick)
    {
        if (pick.coachingID == CoachingID)
        {
            gameViewHandler.OnPickTask(pick);
        }
    }
    public void OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
    {
        if (runningTask.coachingID == CoachingID)
        {
            gameViewHandler.OnRunningTaskOfAPlayer(runningTask);
        }
    }
    public void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
    {
        gameViewHandler.OnMyTaskAnswersSave(myAnswers);
    }
    public void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
    {
        if (answerRequest.coachingID == CoachingID)
        {
            gameViewHandler.OnTryingTaskAnswerRequest(answerRequest);
        }
    }
    public void OnTryingTaskAnswerResponse(TryingTaskAnswerResponse moveResponse)
    {
        if (moveResponse.coachingID == CoachingID)
        {
            gameViewHandler.OnTryingTaskAnswerResponse(moveResponse);
        }
    }
    public void OnSubmitTaskAnswerResponse(SubmitTaskAnswerResponse response)
    {
        if (response.coachingID == CoachingID)
        {
            // Only failures are reported. A submitType of 2 is described as submitting, and any
            // other value as saving.
            if (!response.success)
            {
                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                informationPopup.SetMessage("Error", "An error encountered while " + (response.submitType == 2 ? "submitting" : "saving") + " the answer. Please try again after sometime or contact us at support@boardgames.example.", "Okay");
                informationPopup.showPopup();
            }
        }
    }
    public void OnEndTaskResponse(EndTaskResponse endTask)
    {
        if (endTask.coachingID == CoachingID)
        {
            gameViewHandler.OnEndTaskResponse(endTask);
        }
    }
    public void OnDeleteTaskResponse(DeleteTask deleteTask)
    {
        if (deleteTask.coachingID == CoachingID)
        {
            gameViewHandler.OnDeleteTaskResponse(deleteTask);
        }
    }
    public void OnTaskDiscussion(TaskDiscussion discussion)
    {
        if (discussion.task.coachingID == CoachingID)
        {
            gameViewHandler.OnTaskDiscussion(discussion);
        }
    }
    public void OnStudentSubmittedTask(StudentSubmittedTask submittedTask)
    {
        if (submittedTask.solution.coachingID == CoachingID)
        {
            gameViewHandler.OnStudentSubmittedTask(submittedTask);
        }
    }
    public void OnTaskChat(OnlineCoachingTaskChat taskChat)
    {
        if (taskChat.coachingID == CoachingID)
        {
            gameViewHandler.OnTaskChat(taskChat);
        }
    }
    public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
    {
        if (discussionVariation.coachingID == CoachingID)
        {
            gameViewHandler.OnTaskDiscussionVariation(discussionVariation);
        }
    }
    public void OnTaskHistoryResponse(TaskHistoryResponse historyResponse)
    {
        if (historyResponse.coachingID == CoachingID)
        {
            gameViewHandler.OnTaskHistoryResponse(historyResponse);
        }
    }
    public bool IsTaskRunning { get { return gameViewHandler.IsTaskRunning; } }
    /// <summary>
    /// History views ask for nothing, since IsCoachingHistory marks the session as finished.
    /// </summary>
    public void SendTaskHistoryRequest()
    {
        if (!IsCoachingHistory)
        {
            TaskHistoryRequest taskHistoryRequest = new TaskHistoryRequest();
            taskHistoryRequest.coachingID = CoachingID;
            MessageHandler.Instance.SendMessage(taskHistoryRequest, true);
        }
    }
    public void OnExitTaskSession(ExitTaskSession exitTaskSession)
    {
        if (exitTaskSession.coachingID == CoachingID)
        {
            gameViewHandler.OnExitTaskSession();
            // Runs the callback stored by SendExitCoachingTask only after the handler has left the
            // task view.
            callbackAfterExitCoachingTask?.Invoke();
        }
    }
    /// <summary>
    /// In coaching, the finished game goes to the handler and the student war list is closed; on
    /// other tables the base handles it.
    /// </summary>
    public override void OnCompletedGameInfo(CompletedGameInfoResponse completedGame)
    {
        if (IsOnlineCoaching)
        {
            gameViewHandler.OnCompletedGame(completedGame);
            if (PrefabHandler.Instance.IsOpen<StudentWarPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().hidePopup();
            }
        }
        else
        {
            base.OnCompletedGameInfo(completedGame);
        }
    }
    /// <summary>
    /// Plays the click sound, then leaves the decision to the handler.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        gameViewHandler.OnBackButtonClicked();
    }
    public override void OnExitClick()
    {
        gameViewHandler.OnExitClick();
    }
    public void OnCoachingSessionEnd(EndCoachingSession endSession)
    {
        // Marked as history first, so later task history requests are skipped.
        IsCoachingHistory = true;
        string name = "";
        // The local player who ended the session sees You have. Others see the coach's name from
        // the default chat group; when the coach is not in that group the name stays empty.
        if (endSession.playerId == PlayerInfo.Instance.playerId)
        {
            name = "You have";
        }
        else
        {
            ChatGroup chatGroup = SQLConnection.Instance.GetDefaultChatGroup();
            if (chatGroup.membersList != null)
            {
                foreach (BasePlayer member in chatGroup.membersList)
                {
                    if (member.playerId == endSession.coachID)
                    {
                        name = member.name + " has";
                        break;
                    }
                }
            }
        }
        InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        informationPopup.SetMessage("Session End", name + " ended the coaching session.", "Back to Lobby");
        // Back to Lobby opens the lobby with this session's ID for the coaching list popup; the
        // other button just hides the notice.
        informationPopup.SetCallback(() =>
        {
            Dictionary<string, object> sceneData = new Dictionary<string, object>();
            sceneData.Add("CoachingListPopup", CoachingID);
            Scene0Controller.SwitchScene(ViewState.ViewStates.LOBBYSTATE, sceneData);
        }, informationPopup.hidePopup);
        informationPopup.showPopup();
        // The handler is told after the notice is shown.
        gameViewHandler.OnCoachingSessionEnd();
    }
    /// <summary>
    /// Kept for OnRescheduleGameClick, which reads its move times after the game has ended.
    /// </summary>
    GameEnd gameEndMessage;
    public void OnGameEnd(GameEnd gameEndMessage)
    {
        this.gameEndMessage = gameEndMessage;
        IsGameComplete = true;
        gameViewHandler.OnGameEnd(gameEndMessage, teamGameBG, oneVsOneBG);
        if (GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.UpdateButtons();
        }
    }
    public override void OnSocketDisconnect()
    {
        base.OnSocketDisconnect();
        gameViewHandler.OnSocketDisconnect();
    }
    public void ShowGameEndPopup()
    {
        gameViewHandler.ShowGameEndPopup();
    }
    public void OnLobbyResponse(LobbyResponse lobbyResponse)
    {
        // Clearing the watched board ID means the next GameStart is not treated as spectated, and
        // the completed board ID and all cached arbiter mutes are dropped too.
        LocalStorageUtils.clearData("watchBoardID");
        LocalStorageUtils.clearData("completedBoardID");
        ArbiterCallData.Instance.ClearAllArbiterMute();
        gameViewHandler.OnLobbyResponse(lobbyResponse);
    }
    /// <summary>
    /// Spectators either join an ongoing call they attend, review pending call requests for this
    /// board, or start a call with the arbiter message list. Players always get their own message
    /// list. The message lists arrive through a callback.
    /// </summary>
    public void OnArbiterCallClick()
    {
        if (IsSpectator)
        {
            OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(BoardID);
            if (onGoingCall != null)
            {
                // Spectators not attending the ongoing call get nothing.
                if (onGoingCall.attendingArbiters.Contains(PlayerInfo.Instance.playerId))
                {
                    OpenArbiterCallResolutionPopup(false);
                }
            }
            else
            {
                List<ArbiterCallResponse> existingResponse = ArbiterCallData.Instance.GetCurrentCall(BoardID);
                if (existingResponse != null && existingResponse.Count > 0)
                {
                    openArbiterCallInGameRequestPopup();
                }
                else
                {
                    RequestArbiterCallPredefinedMessages((arbiterCallMessages) =>
                    {
                        PlayerList playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
                        ArbiterCallPredefinedMessagePopup arbiterCallPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>(PopupLayer.Instance.Layer2);
                        // The first listed player of each team is shown as the call's subjects, so
                        // both team lists must have at least one entry.
                        arbiterCallPopup.SetArbiterList(arbiterCallMessages.arbiterMessageList, playerList.whiteTeamPlayers[0], playerList.blackTeamPlayers[0]);
                        arbiterCallPopup.SlidePopup(3);
                        arbiterCallPopup.showPopup();
                    });
                }
            }
        }
        else
        {
            RequestArbiterCallPredefinedMessages((arbiterCallMessages) =>
            {
                ArbiterCallPredefinedMessagePopup arbiterCallPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>(PopupLayer.Instance.Layer2);
                arbiterCallPopup.SetMessageList(arbiterCallMessages.playerMessageList);
                arbiterCallPopup.SlidePopup(3);
                arbiterCallPopup.showPopup();
            });
        }
    }
    /// <summary>
    /// Fetches the predefined messages, then shows the in-game request popup. The board is held for
    /// the first pending response on this board with call type 0.
    /// </summary>
    private void openArbiterCallInGameRequestPopup()
    {
        RequestArbiterCallPredefinedMessages((arbiterCallMessages) =>
        {
            PlayerList playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
            ArbiterCallRequestInGameTablePopup arbiterCallPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallRequestInGameTablePopup>(PopupLayer.Instance.Layer2);
            arbiterCallPopup.SlidePopup(3);
            arbiterCallPopup.showPopup();
            arbiterCallPopup.SetData();
            List<ArbiterCallResponse> existingResponse = ArbiterCallData.Instance.GetCurrentCall(BoardID);
            // Only the first type-0 response holds the board; later ones are skipped by the break.
            foreach (ArbiterCallResponse arbiterCallResponse in existingResponse)
            {
                if (arbiterCallResponse.callType == 0)
                {
                    holdTheBoardForArbiterCall(arbiterCallResponse);
                    break;
                }
            }
        });
    }
    public override void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        base.OnCompletedArbiterCallIDList(completedList);
        Board.Instance.OnCompletedArbiterCallIDList(completedList);
    }
    /// <summary>
    /// Same order as in OnPlayerList: pending responses open the request popup, and only when there
    /// are none is an ongoing call replayed.
    /// </summary>
    protected override void continueCurrentArbiterCallStateHandler(CurrentArbiterCallState callState)
    {
        if (ArbiterCallData.Instance.GetCurrentCall(BoardID).Count > 0)
        {
            openArbiterCallInGameRequestPopup();
        }
        else
        {
            OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(BoardID);
            if (onGoingCall != null)
            {
                OnOnGoingArbiterCall(onGoingCall);
            }
        }
    }
    protected override void continueOnArbiterCallResponseHandler(ArbiterCallResponse callResponse)
    {
        TournamentItem tournamentItem = GetTournamentItem(TournamentID);
        // Without a cached tournament item the call is retried every 0.1 seconds until one is
        // cached, with no limit on attempts.
        if (tournamentItem == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                continueOnArbiterCallResponseHandler(callResponse);
            });
            return;
        }
        // Only responses for this tournament and board act. Arbiters review them in the request
        // popup, while a player's board is held only for call type 0.
        if (callResponse.tID == TournamentID && callResponse.boardId == BoardID)
        {
            if (Utilities.IsTournamentArbiter(tournamentItem))
            {
                openArbiterCallInGameRequestPopup();
            }
            else if (callResponse.callType == 0)
            {
                holdTheBoardForArbiterCall(callResponse);
            }
            // Any open message-selection popup is closed once a call response for this board
            // arrives.
            if (PrefabHandler.Instance.IsOpen<ArbiterCallPredefinedMessagePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>().hidePopup();
            }
        }
    }
    /// <summary>
    /// Freezes play for a pending call: sets the flag, puts the board into its waiting state,
    /// refreshes the bottom bar and resets the volume.
    /// </summary>
    private void holdTheBoardForArbiterCall(ArbiterCallResponse callResponse)
    {
        IsInArbiterCall = true;
        Board.Instance.WaitingForArbiter(callResponse);
        GameBottomBar.Instance.UpdateButtons();
        gameViewHandler.ResetVolume();
    }
    /// <summary>
    /// Waits like continueOnArbiterCallResponseHandler for a cached tournament item, then lets the
    /// base record the call. For this board it freezes play and blocks input for players. It
    /// refreshes the resolution popup, announces arbiters who were not shown before and re-applies
    /// cached mutes.
    /// </summary>
    public override void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        TournamentItem tournamentItem = GetTournamentItem(TournamentID);
        if (tournamentItem == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                OnOnGoingArbiterCall(onGoingCall);
            });
            return;
        }
        base.OnOnGoingArbiterCall(onGoingCall);
        if (onGoingCall.callResponse.tID == TournamentID && onGoingCall.callResponse.boardId == BoardID)
        {
            IsInArbiterCall = true;
            Board.Instance.OnOnGoingArbiterCall(onGoingCall);
            GameBottomBar.Instance.UpdateButtons();
            gameViewHandler.ResetVolume();
            // Spectators, arbiters included, keep access to the screen; only players get the
            // blocker.
            if (!IsSpectator)
            {
                PopupLayer.Instance.SetAccessBlocker = true;
            }
            if (PrefabHandler.Instance.IsOpen<ArbiterCallPredefinedMessagePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallPredefinedMessagePopup>().hidePopup();
            }
            ArbiterCallResolutionPopup arbiterResolutionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>();
            // The arbiter views are captured before and after the refresh so that only newly shown
            // arbiters are announced.
            List<BasePlayerView> previousArbiters = arbiterResolutionPopup.GetArbiterViews();
            arbiterResolutionPopup.RefreshPanel(onGoingCall);
            List<BasePlayerView> currentArbiters = arbiterResolutionPopup.GetArbiterViews();
            // For example, with arbiter A shown before and A and B attending now, only B is passed
            // to OnNewArbiterJoined.
            foreach (long attendingArbiter in onGoingCall.attendingArbiters)
            {
                bool isPreviousArbiter = false;
                foreach (BasePlayerView playerView in previousArbiters)
                {
                    if (playerView.PlayerID == attendingArbiter)
                    {
                        isPreviousArbiter = true;
                        break;
                    }
                }
                if (!isPreviousArbiter)
                {
                    foreach (BasePlayerView playerView in currentArbiters)
                    {
                        if (playerView.PlayerID == attendingArbiter)
                        {
                            gameViewHandler.OnNewArbiterJoined(playerView);
                            break;
                        }
                    }
                }
            }
            // Each cached mute is replayed through OnArbiterMute, so the popup and handler reflect
            // it again.
            List<ArbiterMute> arbiterMuteList = ArbiterCallData.Instance.ArbiterMuteList;
            if (arbiterMuteList != null)
            {
                foreach (ArbiterMute arbiterMute in arbiterMuteList)
                {
                    OnArbiterMute(arbiterMute);
                }
            }
            // Once a call is under way, an arbiter's pending-requests popup is closed.
            if (Utilities.IsTournamentArbiter(tournamentItem))
            {
                if (PrefabHandler.Instance.IsOpen<ArbiterCallRequestInGameTablePopup>())
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallRequestInGameTablePopup>().hidePopup();
                }
            }
        }
    }
    public void OnArbiterMessageRespond(ArbiterMessageRespond messageRespond)
    {
        if (messageRespond.boardId == BoardID && messageRespond.targetPlayer == PlayerInfo.Instance.playerId)
        {
            Board.Instance.OnArbiterMessageRespond(messageRespond);
        }
    }
    /// <summary>
    /// The server opens and closes the resolution popup for this board. The popup is opened only
    /// when closed and hidden only when open, with the hide marked as server-driven.
    /// </summary>
    public void OnArbiterCallPopup(ArbiterCallPopup callPopup)
    {
        if (callPopup.tID == TournamentID && callPopup.boardId == BoardID)
        {
            bool isOpen = PrefabHandler.Instance.IsOpen<ArbiterCallResolutionPopup>();
            if (callPopup.isPopupOpen)
            {
                if (!isOpen)
                {
                    OpenArbiterCallResolutionPopup(true);
                }
            }
            else
            {
                if (isOpen)
                {
                    ArbiterCallResolutionPopup arbiterCallResolutionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>();
                    arbiterCallResolutionPopup.OpenCloseFromServerMessage = true;
                    arbiterCallResolutionPopup.hidePopup();
                }
            }
        }
    }
    /// <summary>
    /// Retries every 0.1 seconds until an ongoing call for this board is cached. Spectators who are
    /// not attending arbiters stop there. Otherwise the latest tournament item is fetched and the
    /// popup opens, retrying again until the player list and the handler's tournament game info are
    /// both available.
    /// </summary>
    public void OpenArbiterCallResolutionPopup(bool isFromServerMessage)
    {
        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(BoardID);
        if (onGoingCall == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                OpenArbiterCallResolutionPopup(isFromServerMessage);
            });
            return;
        }
        if (IsSpectator && !onGoingCall.attendingArbiters.Contains(PlayerInfo.Instance.playerId))
        {
            return;
        }
        SendGetTournamentItem(TournamentID, (tournamentItemInfo) =>
        {
            TournamentItem tournamentItem = tournamentItemInfo.tournamentItem;
            TournamentInfo tournamentInfo = tournamentItemInfo.tournamentInfo;
            PlayerList playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
            TournamentGameInfo tournamentGameInfo = gameViewHandler.TournamentGameInfo;
            if (playerList == null || tournamentGameInfo == null)
            {
                Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
                {
                    OpenArbiterCallResolutionPopup(isFromServerMessage);
                });
            }
            else
            {
                ArbiterCallResolutionPopup arbiterCallResolutionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>(PopupLayer.Instance.Layer2);
                // The first player of each team, table and board numbers from the handler's game
                // info, and this board's ID fill the popup.
                arbiterCallResolutionPopup.SetData(playerList.whiteTeamPlayers[0], playerList.blackTeamPlayers[0], tournamentItem, tournamentInfo, tournamentGameInfo.tableNo, tournamentGameInfo.boardNo, BoardID);
                arbiterCallResolutionPopup.OpenClosePoint = GameBottomBar.Instance.handRaiseButton;
                arbiterCallResolutionPopup.OpenCloseFromServerMessage = isFromServerMessage;
                arbiterCallResolutionPopup.showPopup();
            }
        });
    }
    /// <summary>
    /// The selection is cached so it can be read while the call lasts, and an open resolution popup
    /// is told to refresh; OnArbiterEndCall removes the cached selection.
    /// </summary>
    public void OnArbiterResolutionSelection(ArbiterResolutionSelection resolutionSelection)
    {
        if (resolutionSelection.tID == TournamentID && resolutionSelection.boardId == BoardID)
        {
            GlobalData.Instance.StoreSocketMessage(resolutionSelection);
            if (PrefabHandler.Instance.IsOpen<ArbiterCallResolutionPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>().OnResolutionChange();
            }
        }
    }
    public void OnArbiterMoveSelect(ArbiterMoveSelect arbiterMove)
    {
        if (arbiterMove.tID == TournamentID && arbiterMove.boardId == BoardID)
        {
            MovesNotation.Instance.OnArbiterMoveSelect(arbiterMove.fenString);
        }
    }
    public override void OnArbiterCallCancel(CancelArbiterCallResponse cancelResponse)
    {
        if (cancelResponse.tID == TournamentID && cancelResponse.boardId == BoardID)
        {
            // Cleanup runs only when the board accepts the cancellation.
            if (Board.Instance.CancelArbiterCall(cancelResponse))
            {
                PopupLayer.Instance.SetAccessBlocker = false;
                IsInArbiterCall = false;
                ArbiterCallData.Instance.RemoveArbiterCallResponse(cancelResponse.callID);
                GameBottomBar.Instance.UpdateButtons();
                // Unblocks input, clears the call flag and its cached response, refreshes the
                // buttons and the timer, and restores the volume.
                Board.Instance.UpdateTimer(true);
                gameViewHandler.ResetVolume();
            }
        }
    }
    public void OnArbiterCallResolutionPopupOpenClose(bool isOpen)
    {
        OnGoingArbiterCall onGoingCall = ArbiterCallData.Instance.GetOnGoingCall(BoardID);
        // Players always pass this on; spectators do so only while attending the ongoing call.
        if (!IsSpectator || (onGoingCall != null && onGoingCall.attendingArbiters.Contains(PlayerInfo.Instance.playerId)))
        {
            gameViewHandler.OnArbiterCallResolutionPopupOpenClose(isOpen);
        }
    }
    /// <summary>
    /// After confirmation, sends this arbiter's leave message for the call's tournament, call and
    /// board.
    /// </summary>
    public void OnArbiterLeaveCall(OnGoingArbiterCall onGoingCall)
    {
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmation.SetMessage("Leave the Call?", "Are you sure you want to leave the current call?");
        confirmation.SetCallback(() =>
        {
            ArbiterLeaveCall arbiterLeaveCall = new ArbiterLeaveCall()
            {
                tID = onGoingCall.callResponse.tID,
                callID = onGoingCall.callResponse.callID,
                boardId = onGoingCall.callResponse.boardId,
                leavingArbiter = PlayerInfo.Instance.playerId
            };
            MessageHandler.Instance.SendMessage(arbiterLeaveCall, true);
            confirmation.hidePopup();
        }, confirmation.hidePopup);
        confirmation.showPopup();
    }
    /// <summary>
    /// After the base handling, a call that ended on this board releases the table the same way a
    /// cancel does. It also drops the ongoing call, its response and the stored resolution
    /// selection, refreshes the request popup and hides the resolution popup as server-driven.
    /// </summary>
    public override void OnArbiterEndCall(ArbiterEndCall endCall)
    {
        base.OnArbiterEndCall(endCall);
        if (endCall.resolutionSelection.tID == TournamentID && endCall.resolutionSelection.boardId == BoardID)
        {
            PopupLayer.Instance.SetAccessBlocker = false;
            IsInArbiterCall = false;
            ArbiterCallData.Instance.RemoveOnGoingCall(BoardID);
            ArbiterCallData.Instance.RemoveArbiterCallResponse(endCall.resolutionSelection.callID);
            GameBottomBar.Instance.UpdateButtons();
            Board.Instance.UpdateTimer(true);
            gameViewHandler.ResetVolume();
            GlobalData.Instance.RemoveStoredSocketMessage<ArbiterResolutionSelection>();
            if (PrefabHandler.Instance.HasInstantiatedPrefab<ArbiterCallRequestInGameTablePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallRequestInGameTablePopup>().SetData();
            }
            if (PrefabHandler.Instance.HasInstantiatedPrefab<ArbiterCallResolutionPopup>())
            {
                ArbiterCallResolutionPopup arbiterCallResolutionPopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallResolutionPopup>();
                arbiterCallResolutionPopup.OpenCloseFromServerMessage = true;
                arbiterCallResolutionPopup.hidePopup();
            }
        }
    }
    /// <summary>
    /// A failed join for this tournament leaves the table through the handler's exit.
    /// </summary>
    public override void OnArbiterCallJoinFailure(ArbiterCallJoinFailure joinFailure)
    {
        if (joinFailure.tID == TournamentID)
        {
            OnExitClick();
        }
    }
    /// <summary>
    /// The base handler runs before the cached-item check, so on each 0.1-second retry it runs
    /// again until an item is cached.
    /// </summary>
    public override void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
    {
        if (mutePlayer.tID == TournamentID)
        {
            base.OnMuteTournamentPlayer(mutePlayer);
            TournamentItem tournamentItem = GetTournamentItem(0);
            if (tournamentItem == null)
            {
                Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
                {
                    OnMuteTournamentPlayer(mutePlayer);
                });
                return;
            }
            gameViewHandler.OnMuteTournamentPlayer(mutePlayer, tournamentItem);
        }
    }
    /// <summary>
    /// Builds the remaining clock times from the game-end move times and opens the reschedule popup
    /// with the full game time. It relies on a cached BoardSetup and a GameEnd already received.
    /// </summary>
    public void OnRescheduleGameClick()
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        long fullTimeForAGame = boardSetup.gameTime;
        long timeLeftPlayerOne = 0, timeLeftPlayerTwo = 0;
        // With no move time list both times stay 0. An empty list gives both players the full
        // time, and one entry gives player one that entry and player two the full time.
        if (gameEndMessage.moveTimeList != null)
        {
            int moveTimeCount = gameEndMessage.moveTimeList.Count;
            if (moveTimeCount == 0)
            {
                timeLeftPlayerTwo = timeLeftPlayerOne = fullTimeForAGame;
            }
            else if (moveTimeCount == 1)
            {
                timeLeftPlayerOne = gameEndMessage.moveTimeList[0];
                timeLeftPlayerTwo = fullTimeForAGame;
            }
            else
            {
                // Player one always takes the last entry at an even index and player two the last
                // at an odd index. With 4 entries that is items 2 and 3; with 5 entries it is
                // items 4 and 3.
                if (moveTimeCount % 2 == 0)
                {
                    timeLeftPlayerOne = gameEndMessage.moveTimeList[moveTimeCount - 2];
                    timeLeftPlayerTwo = gameEndMessage.moveTimeList[moveTimeCount - 1];
                }
                else
                {
                    timeLeftPlayerOne = gameEndMessage.moveTimeList[moveTimeCount - 1];
                    timeLeftPlayerTwo = gameEndMessage.moveTimeList[moveTimeCount - 2];
                }
            }
        }
        ArbiterAfterGameTimeChangePopup arbiterAfterGameTimeChangePopup = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterAfterGameTimeChangePopup>(PopupLayer.Instance.Layer2);
        arbiterAfterGameTimeChangePopup.SetData(gameEndMessage, tournamentGameInfo, fullTimeForAGame, timeLeftPlayerOne, timeLeftPlayerTwo, GetTournamentItem(0), GetTournamentInfo(0));
        arbiterAfterGameTimeChangePopup.showPopup();
    }
    /// <summary>
    /// On success the popup closes. A tournament lobby response is built from cached data, and a
    /// successful lobby response then clears the table state and hands over to the handler.
    /// </summary>
    public void OnRematchResponse(RematchResponse response)
    {
        if (response.succeess)
        {
            if (PrefabHandler.Instance.IsOpen<ArbiterAfterGameTimeChangePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterAfterGameTimeChangePopup>().hidePopup();
            }
            Toast.Instance.ShowToast("The game has been rescheduled successfully.", 2, Toast.DisplayPosition.Bottom);
            OnTournamentLobbyResponse(new TournamentLobbyResponse
            {
                showPlayerPersonalData = false,
                enableWatchAll = GetTournamentInfo(tournamentGameInfo.tID).videoEnabled,
                tournamentItem = GetTournamentItem(tournamentGameInfo.tID),
                tournamentInfo = GetTournamentInfo(tournamentGameInfo.tID)
            });
            LobbyResponse lobbyResponse = new LobbyResponse();
            lobbyResponse.success = true;
            OnLobbyResponse(lobbyResponse);
        }
        else
        {
            Toast.Instance.ShowToast("There was some error in game reschedule. Please try after sometime.", 4, Toast.DisplayPosition.Bottom);
        }
    }
    /// <summary>
    /// Pausing runs the base pause, then reports open apps at once when cheat detection applies.
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();
        checkOpenedApps(true);
    }
    /// <summary>
    /// The handler resumes before open apps are checked.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        gameViewHandler.OnResume();
        checkOpenedApps(false);
    }
    /// <summary>
    /// Applies only to tournament players, not spectators, when cheat detection is on. It rechecks
    /// usage rights and gathers open apps that match either keyword list. A pause sends them at
    /// once, while a resume sends them after a 1-second delay.
    /// </summary>
    private void checkOpenedApps(bool pause)
    {
        if (IsTournament && !IsSpectator && GetTournamentInfo(TournamentID).enableCheatDetection)
        {
            checkAppUsageRights(GetTournamentItem(TournamentID), GetTournamentInfo(TournamentID).enableCheatDetection);
            // The cached ABFeatures supplies both keyword lists.
            ABFeatures aBFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
            List<string> openedApps = BaseNativeCall.Instance.OpenedApps(aBFeatures.openedAppKeywords);
            openedApps.AddRange(BaseNativeCall.Instance.OpenedApps(aBFeatures.remoteAppKeywords));
            if (pause)
            {
                sendAppSwitch(true, openedApps);
            }
            else
            {
                // The list sent after the delay is the one gathered before the delay, not a fresh
                // one.
                Scene0Controller.Instance.CallAfterDelay(1, () =>
                {
                    sendAppSwitch(false, openedApps);
                });
            }
        }
    }
    /// <summary>
    /// Reports the switch together with whether my clock is running, the move count and my
    /// remaining time.
    /// </summary>
    private void sendAppSwitch(bool pause, List<string> openedApps)
    {
        MessageHandler.Instance.SendMessage(new AppSwitch
        {
            boardId = BoardID,
            isMyMove = Board.Instance.IsMyTimerRunning,
            isPause = pause,
            moveNumber = Board.Instance.MoveList.Count,
            myTimeRemaining = Board.Instance.MyRemainingTime,
            openedApps = openedApps
        });
    }
    /// <summary>
    /// Like the resume check but using only the remote-app keywords, and it sends nothing when no
    /// such app is open.
    /// </summary>
    public void CheckForRemoteApps()
    {
        if (IsTournament && !IsSpectator && GetTournamentInfo(TournamentID).enableCheatDetection)
        {
            ABFeatures aBFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
            List<string> openedApps = BaseNativeCall.Instance.OpenedApps(aBFeatures.remoteAppKeywords);
            if (openedApps.Count > 0)
            {
                MessageHandler.Instance.SendMessage(new CheckRemoteApps
                {
                    boardId = BoardID,
                    moveNumber = Board.Instance.MoveList.Count,
                    myTimeRemaining = Board.Instance.MyRemainingTime,
                    openedApps = openedApps
                });
            }
        }
    }
    /// <summary>
    /// Drops the cached BoardSetup and PlayerList, so the next table's OnPlayerList starts without
    /// an old setup or an old list to compare with, and destroys the chat panel and student war
    /// singletons if they were created.
    /// </summary>
    protected virtual void OnDestroy()
    {
        GlobalData.Instance.RemoveStoredSocketMessage<BoardSetup>();
        GlobalData.Instance.RemoveStoredSocketMessage<PlayerList>();
        if (PrefabHandler.Instance.HasInstantiatedPrefab<GameChattingPanel>())
        {
            Destroy(PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>());
        }
        if (PrefabHandler.Instance.HasInstantiatedPrefab<StudentWarPopup>())
        {
            Destroy(PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>());
        }
    }
}
