/*
 * Base class for game-screen view handlers. It builds the board and notation views under layers
 * that the caller supplies, and passes socket messages about board setup, moves, clocks, chat,
 * game end and leaving the table to the Board singleton and other shared singletons. Most message
 * hooks are empty virtual methods or return null, false or a default value, so a subclass
 * overrides only what its screen uses. One System.Timers.Timer is shared by the coach-move handler
 * and the move-response handler and marks whether a move arrived within the last 700 ms. A
 * one-miss flag in the time-sync handler decides when the handler asks to rejoin the board.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class BaseGameViewHandler {
    /// <summary>
    /// layer1 receives the MovesNotation prefab and layer2 receives the Board prefab. Both must be
    /// assigned through the write-only setters below before CreateNotationsView or CreateBoardView
    /// has to create them, or reading .transform throws.
    /// </summary>
    protected GameObject layer1, layer2, layer3;
    public GameObject Layer1{
        set {
            layer1 = value;
        }
    }
    public GameObject Layer2{
        set {
            layer2 = value;
        }
    }
    public GameObject Layer3{
        set {
            layer3 = value;
        }
    }
    protected bool oneVsTeam = false;

    public bool OneVsTeam {
        set {
            oneVsTeam = value;
        }
    }
    protected int computerLevel = 0;
    public int ComputerLevel {
        get {
            return computerLevel;
        }
        set {
            computerLevel = value;
        }
    }
	/*
        Tournament
    */
	public TournamentGameInfo TournamentGameInfo { get; private set; }
	
    /// <summary>
    /// A game counts as a tournament only when info has arrived and its tID is positive. Info with
    /// tID 0 or less is treated as no tournament by every property that reads IsTournament.
    /// </summary>
    public bool IsTournament{
        get{
            return this.TournamentGameInfo != null && this.TournamentGameInfo.tID > 0;
        }
    }
    /// <summary>
    /// Returns the same value as IsVideoCallTournament: true only for a real tournament whose info
    /// has videoEnabled set.
    /// </summary>
    public bool IsLiveVideoTournament{
        get{
            return this.IsTournament && this.TournamentGameInfo.videoEnabled;
        }
    }
    
    /// <summary>
    /// Returns 0 for a non-tournament game, so a stored tID that is zero or negative is never
    /// passed on.
    /// </summary>
    public long TournamentID{
        get{
            if (!this.IsTournament) return 0;
            return this.TournamentGameInfo.tID;
        }
    }
    /// <summary>
    /// Returns an empty string instead of a category when the game is not a tournament.
    /// </summary>
    public string SelectedTournamentCategory{
        get{
            if (!this.IsTournament) return "";
            return this.TournamentGameInfo.categoryName;
        }
    }

    public bool IsVideoCallTournament {
        get {
		    if (!this.IsTournament) return false;
		    return this.TournamentGameInfo.videoEnabled;
        }
    }

    /// <summary>
    /// CreateBoardView reads topBG.localPosition.x in landscape, so TopBG must be set before the
    /// board view is built on a landscape device.
    /// </summary>
    protected RectTransform topBG, bottomBG;
    public RectTransform TopBG{
        set {
            topBG = value;
        }
    }
    public RectTransform BottomBG{
        set {
            bottomBG = value;
        }
    }

    /// <summary>
    /// Data passed in when the scene loads. Subclasses look entries up by key;
    /// CourseAnswerViewHandler requires a SolveCourseQuestion entry.
    /// </summary>
    protected Dictionary<string, object> sceneLoadData;
    public virtual Dictionary<string, object> SceneLoadData
    {
        set {
            sceneLoadData = value;
        }
    }

    /// <summary>
    /// While Enabled, this timer marks that a move was applied less than one interval ago. The move
    /// handlers read !Enabled as isNowRunning, restart the timer, and rely on its Elapsed handlers
    /// to switch it off.
    /// </summary>
    private System.Timers.Timer runningMovePawn = new System.Timers.Timer();
    /// <summary>
    /// Kept by OnGameEnd so that ShowGameEndPopup, which runs after a delay, can read it. It is
    /// null until a game ends.
    /// </summary>
    private GameEnd gameEndMessage;
    /// <summary>
    /// Makes the timer one-shot: the subscribed lambda disables it when it elapses. The timer
    /// starts disabled, so the first move handled afterwards reports isNowRunning as true.
    /// </summary>
    public void InitialiseMoveTimer()
    {
        runningMovePawn.Elapsed += new System.Timers.ElapsedEventHandler(
            (source, e) => { runningMovePawn.Enabled = false; }
        );
        // The move handlers replace this interval with 700 each time they restart the timer.
        runningMovePawn.Interval = 300;
        runningMovePawn.Enabled = false;
    }

    public virtual void UpdateAllPlayersVolume(float volume) { }

    public virtual List<CourseAnswerVariation> GetCorrectAnswerList()
    {
        return null;
    }

    public virtual void BoardIsReady() {}

    public virtual List<BasePlayer> GetStudentsDataList(){
        return null;
    }

    public virtual List<BasePlayer> GetAllMembers(){
        return null;
    }

    /// <summary>
    /// By default the team background is shown and the individual one hidden;
    /// CourseAnswerViewHandler reverses this.
    /// </summary>
    public virtual void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        teamGameBG.SetActive(true);
        individualGameBG.SetActive(false);
    }

    /// <summary>
    /// Creates the Board prefab under layer2 only when no instance exists, so a repeat call
    /// (OnGameEnd makes one) repositions the existing board instead of creating a second. In
    /// landscape the board goes to the top background's x with y 25. In portrait only its y is set,
    /// relative to GameConstants.TOP_END.
    /// </summary>
    public virtual void CreateBoardView()
    {
        if (Board.Instance == null)
        {
            PrefabHandler.Instance.getNewPrefab<Board>(layer2.transform);
        }
        if (GlobalData.Instance.IsLandscape)
        {   
            Board.Instance.SetBoardPosition(topBG.localPosition.x, 25f);   
        }
        else {
            Board.Instance.SetBoardY(GameConstants.TOP_END - 410);
        }
    }

    /// <summary>
    /// Same create-once rule as the board view: the notation prefab goes under layer1 only when
    /// MovesNotation has no instance.
    /// </summary>
    public virtual void CreateNotationsView()
    {
        if (MovesNotation.Instance == null)
        {
            PrefabHandler.Instance.getNewPrefab<MovesNotation>(layer1.transform);
        }
    }

    public virtual void CreatePlayers() { }
    public virtual void CreateOtherPeripherals() {}
    public virtual void ClearMoveNotations(){
        if (MovesNotation.Instance != null){
            MovesNotation.Instance.ClearAllMoves();
        }
    }
    public virtual void LoadQuestionFromPGN(PGNLinkData data) { }

    /// <summary>
    /// Loads the PGN into the team chat with its last move selected, then opens the analysis view.
    /// Nothing happens when no TeamGameChat exists.
    /// </summary>
    public virtual void OnPGNData(PGNLinkData pgnData) {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.SetPGNData(pgnData, PGNHolder.SelectionType.SelectLast);
            TeamGameChat.Instance.ShowAnalyzeView();
        }
    }

	public void DeleteAllMoves() {
		if (TeamGameChat.Instance != null) {
			TeamGameChat.Instance.DeleteAllMoves();
		}
	}

    /// <summary>
    /// Forwards moves to the notation panel only when it exists, so it is safe to call on screens
    /// that skip CreateNotationsView.
    /// </summary>
    public virtual void AppendMoveNotation(List<string[]> moveList)
    {
        if (MovesNotation.Instance != null)
        {
            MovesNotation.Instance.AppendMove(moveList);
        }
    }

    public virtual void AppendCourseQuestion(long fileID)
    {
        
    }

    public virtual void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response) { }


    public virtual void HandleChatGroup(ChatGroup chatGroup) {}

    public virtual void AddAnalysisMove(List<string[]> moveList)
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.AddAnalysisMove(moveList);
        }
    }

    public virtual bool SelectAMove(string moveFen)
    {
        return false;    
    }

    public virtual void OnMoveNAG(MoveNAG moveNAG)
    {

    }

    public virtual void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {

    }

    public virtual void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove)
    {

    }

	/// <summary>
	/// Returns an empty string, not null, when there is no team chat, so callers can use the result
	/// directly.
	/// </summary>
	public virtual string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString)
    {
        if (TeamGameChat.Instance != null)
        {
            return TeamGameChat.Instance.GetPGNMoveListString(onlyVisitedNodes, getCompressedString);
        }
        return "";
    }

    public virtual string GetCoachingSelectedLink()
    {
        if (TeamGameChat.Instance != null)
        {
            return TeamGameChat.Instance.GetCoachingSelectedLink();
        }
        return "";
    }

    public virtual void OnPresentBoardSetup(PresentBoardState boardState) {}

    public virtual void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar) {}

    public virtual void OnAssignCoachingTask(AssignCoachingTask coachingTask) {}
    public virtual void OnAppendCoachingTask(AppendCoachingTask appendTask) {}
    public virtual int LatestTaskID { get { return 0; } }
    public virtual void OnPickTask(PickTask pick) {}
    public virtual void OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask) {}
    public virtual void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers) {}
    public virtual void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest) {}
    public virtual void OnTryingTaskAnswerResponse(TryingTaskAnswerResponse moveResponse) {}
    public virtual void OnEndTaskResponse(EndTaskResponse endTask) {}
    public virtual void OnDeleteTaskResponse(DeleteTask deleteTask) {}
    public virtual void OnTaskDiscussion(TaskDiscussion discussion) {}
    public virtual void OnStudentSubmittedTask(StudentSubmittedTask submittedTask) {}
    public virtual void OnTaskChat(OnlineCoachingTaskChat taskChat) {}
    public virtual void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation) {}
    public virtual void OnTaskHistoryResponse(TaskHistoryResponse historyResponse) {}
    public virtual bool IsTaskRunning { get { return false; } }
    public virtual void OnExitTaskSession() {}

    public virtual void OnCoachingTopicChange(string title) {}

    /// <summary>
    /// PositionPlayers runs after FlipBoard so an overriding subclass lays players out against the
    /// new orientation. Board.Instance must already exist.
    /// </summary>
    public void OnFlipBoardClick()
    {
        Board.Instance.FlipBoard();
        PositionPlayers();
    }

    public virtual void OnCoachMute(long coachID, bool mute) {}

    public virtual void OnCoachVideoOff(long coachID, bool videoOff) {}
    public virtual void OnSwitchOffAllVideos(bool switchOffVideo) {}
    public virtual void OnMuteAllUsers(bool muteAll) {}
    public virtual void OnUnmuteUser(UnmuteUser unmuteUser) {}
    public virtual void OnRaiseHand(RaiseHand raiseHand) {}

    /// <summary>
    /// Same order as a flip: the board is set first and the players repositioned afterwards.
    /// </summary>
    public void SetBoardWithWhite() {
        Board.Instance.SetBoardWithWhite();
        PositionPlayers();
    }
    
    public virtual void PositionPlayers() {}

    /// <summary>
    /// Stores the setup message so later GetStoredSocketMessage&lt;BoardSetup&gt; calls
    /// (OnExitClick, sendLobbyRequest, PGN creation in OnGameEnd) find it. Then it initialises the
    /// board from the FEN, colour and game time and hides the busy cursor. OnDestroy removes the
    /// stored message.
    /// </summary>
    public void OnBoardSetup(BoardSetup boardSetup)
    {
        GlobalData.Instance.StoreSocketMessage(boardSetup);
        Board.Instance.SetupInitialBoard(boardSetup.initialFen, boardSetup.isMyColorWhite, boardSetup.gameTime, true);
        PopupLayer.Instance.HideBusyCursor(0);
    }

    /// <summary>
    /// The info is stored even when it does not qualify as a tournament. Only for a real tournament
    /// is opponentVolume seeded with 1.0 in local storage, and an existing value is kept.
    /// </summary>
    public virtual void OnTournamentGameInfo(TournamentGameInfo tournamentGameInfo) {
        this.TournamentGameInfo = tournamentGameInfo;

        if (this.IsTournament)
        {
            if (!LocalStorageUtils.hasEntry("opponentVolume"))
            {
                LocalStorageUtils.storeLocally("opponentVolume", 1.0f);
            }
        }
    }

    public virtual void OnPlayerList(PlayerList playerList) {}

    public virtual void OnPuzzleParticipants(PuzzleParticipants participants) {}
    public virtual void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission) {}
    public virtual void ShowPuzzleParticipantsPopup() {}

    public virtual void OnTopRightMenuClick() {}

    public virtual void OnSelectedSquareChange(Square square) {}
    
    public virtual void OnTakeControl(TakeControl takeControl) {}

    public virtual void OnAddOrRemoveParticipants(AddOrRemoveParticipant addOrRemove) {}
    public virtual void OnJoinSession(JoinSession joinSession) {}
    public virtual void OnLeaveSession(LeaveSession leaveSession) {}
    public virtual void OnEditMembers() {}

    public virtual void OnArbiterCallResolutionPopupOpenClose(bool isOpen) {}

    public virtual void OnNewArbiterJoined(BasePlayerView playerView) {}

    public virtual void ResetVolume() {}

    public virtual void OnArbiterMute(ArbiterMute arbiterMute) {}
    public virtual void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer, TournamentItem tournamentItem) {}

    public virtual bool HasAnalysisMove {
        get {
            return false;
        }
    }

    public virtual bool HasSelectedAboveFirstMove{
        get {
            return false;
        }
    }

    /// <summary>
    /// Rebuilds the board from a full snapshot: it sets both clocks, then either starts a fresh
    /// game or replays every recorded move.
    /// </summary>
    public void OnCurrentBoardState(CurrentBoardState currentBoard)
    {
        Board.Instance.SetCurrentTimer(currentBoard.whiteTimeRemaining, currentBoard.blackTimeRemaining);

        // Recording and spectator mode are switched off while the snapshot is applied. Spectator
        // mode is restored from GameTableController once the replay finishes.
        Board.Instance.IsRecording = false;
        Board.Instance.IsSpectator = false;
        // An empty move list, or "na" in any letter case, means no move has been played yet.
        if ("".Equals(currentBoard.moveList) || string.Compare("na", currentBoard.moveList, true) == 0)
        {
            Board.Instance.StartTheGame();
        }
        else
        {  
            // Moves are split on single spaces and replayed in order; only the last one gets true
            // as the third argument. For three moves, indices 0 and 1 pass false and index 2
            // passes true.
            string[] moveSplits = currentBoard.moveList.Split(' ');
            int moveSplitsLength = moveSplits.Length;
            for (int i = 0; i < moveSplitsLength; i++)
            {
                Board.Instance.MovePawnResponse(moveSplits[i], false, i==(moveSplitsLength-1));
            }
        }
        Board.Instance.IsSpectator = GameTableController.Instance.IsSpectator;
        enableRecordingAfterMove();
    }

    /// <summary>
    /// Elapsed handler used by both move handlers. It is removed before it is added again, so
    /// repeated moves never stack duplicate subscriptions. System.Timers.Timer raises Elapsed on a
    /// thread-pool thread when no SynchronizingObject is set.
    /// </summary>
    void afterMakeMoveTimeElapsed(System.Object source, System.Timers.ElapsedEventArgs e)
    {
        runningMovePawn.Enabled = false;
    }

    /// <summary>
    /// Applies a coach's move only when the referenced position can be selected: either it equals
    /// the initial FEN or SelectAMove accepts it. The base SelectAMove always returns false, so
    /// unless a subclass overrides it only the initial-FEN case passes.
    /// </summary>
    public void OnCoachingCoachMove(MakeCoachMove coachMove)
    {
        if (coachMove.selectedLink.Equals(Board.Instance.InitialFEN) || SelectAMove(coachMove.selectedLink)){
            // When the link is the initial FEN, the || above short-circuits and skips SelectAMove,
            // so the call is made here to select that position explicitly.
            if (coachMove.selectedLink.Equals(Board.Instance.InitialFEN)){
                SelectAMove(coachMove.selectedLink);
            }
            // isNowRunning is true when the timer was idle, meaning no move was applied in the
            // last 700 ms. For moves at 0 ms and 300 ms, the first gets true and the second false;
            // a move at 1100 ms gets true again.
            bool isNowRunning = (!runningMovePawn.Enabled);
            runningMovePawn.Enabled = false;
            runningMovePawn.Elapsed -= afterMakeMoveTimeElapsed;
            runningMovePawn.Elapsed += afterMakeMoveTimeElapsed;
            runningMovePawn.Interval = 700;
            runningMovePawn.Enabled = true;
            // Takes the token at index 7 from nextMove after dropping empty entries. The string
            // must contain at least eight tokens, or the indexing throws IndexOutOfRangeException.
            var moveSplit = coachMove.nextMove.Split(ValueConstants.SPACE_SPLIT_OPTION, 
                                        StringSplitOptions.RemoveEmptyEntries)[7];
            Board.Instance.makeMovePawnRequest(moveSplit, isNowRunning, true, true);
        }
    }

    /// <summary>
    /// Set after one time sync whose side to move disagrees with the board. Cleared by a sync that
    /// agrees, or by a move response after which the local player's timer is running.
    /// </summary>
    bool missedServerSyncOnce = false;
    /// <summary>
    /// Handles the server's verdict on a move: it applies accepted moves with the shared timer
    /// flag, then replays any premove the local player queued.
    /// </summary>
    public void OnMakeMoveResponse(MakeMoveResponse makeMove)
    {
        // A move rejected as "INVALID" is not applied; instead the handler asks to rejoin the
        // current board.
        if ("INVALID".Equals(makeMove.moveName))
        {
            //invalid move
            BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
        }else {
            bool isNowRunning = (!runningMovePawn.Enabled);
            runningMovePawn.Enabled = false;
            runningMovePawn.Elapsed -= afterMakeMoveTimeElapsed;
            runningMovePawn.Elapsed += afterMakeMoveTimeElapsed;
            runningMovePawn.Interval = 700;
            runningMovePawn.Enabled = true;
            // The premove pawn and its target square are read before the incoming move is applied,
            // so the premove can be replayed afterwards.
            SinglePawn superPawn = Board.Instance.PreMovePawn;
            Square hintSquare = Board.Instance.PreMoveEndSquare;
            Board.Instance.StopMoveList();
            Board.Instance.IsRecording = false;
            Board.Instance.IsSpectator = false;
            // isNowRunning is passed for both flags, so a move that arrives within 700 ms of the
            // previous one is applied with both set to false.
            Board.Instance.MovePawnResponse(makeMove.moveName, isNowRunning, isNowRunning);
            Board.Instance.SetCurrentTimer(makeMove.whiteTimeRemaining, makeMove.blackTimeRemaining);
            Board.Instance.IsSpectator = GameTableController.Instance.IsSpectator;

            // The premove is replayed only if the pawn still sits on a square and a target exists.
            // The pawn is picked up as if pressed, then dropped on the target if that square is
            // highlighted. Otherwise any open promotion popup is closed. In both cases the
            // selection and promoted premove are cleared.
            if (superPawn != null && superPawn.MySquare != null
                && hintSquare != null)
            {
                // Process mouse down
                superPawn.ProcessMouseDown();
                // Execute the prehint move
                if (hintSquare.IsHighlighted)
                {
                    hintSquare.ProcessPointerClick();
                }
                else if (PawnPromotionPopup.Instance != null && PawnPromotionPopup.Instance.IsOpen)
                {
                    PawnPromotionPopup.Instance.hidePopup();
                }
                Board.Instance.SelectedPawn = null;
                Board.Instance.PreMovePromotedPawn = null;
                superPawn = null;
            }

            // Once the local player's timer is running after this move, any pending sync miss is
            // cleared.
            if (Board.Instance.IsMyTimerRunning)
            {
                missedServerSyncOnce = false;
            }

            // superPawn is still non-null here only when a premove pawn existed but the replay
            // block was skipped (no square or no target). On a board with a positive ID that pawn
            // stays selected.
            if (GameTableController.Instance.BoardID > 0 && superPawn != null)
            {
                Board.Instance.SelectedPawn = superPawn;
            }
            enableRecordingAfterMove();
        }

    }

    /// <summary>
    /// Applies server clocks when the server and the board agree on whose turn it is, and always in
    /// analysis. A first disagreement only sets the flag; a second one in a row asks to rejoin.
    /// Example: sync says white, board says black, so the flag is set; the next sync mismatches
    /// again, so SendPlayerJoin is sent. The flag stays set, so each further mismatch rejoins until
    /// a matching sync clears it.
    /// </summary>
    public void OnTimeSync(TimeSync timeSync)
    {
        if (Board.Instance.IsAnalysis || (timeSync.isWhiteToPlay && Board.Instance.IsWhiteToPlay)
            || (!timeSync.isWhiteToPlay && !Board.Instance.IsWhiteToPlay))
        {
            missedServerSyncOnce = false;
            Board.Instance.SetCurrentTimer(timeSync.whiteTimeRemaining, timeSync.blackTimeRemaining);
        }else if (missedServerSyncOnce)
        {
            BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
        }
        else {
            missedServerSyncOnce = true;
        }
    }

    public virtual void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse) {}

    public virtual void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse) {}

    public virtual long CurrentlySolvingFileID{
        get {
            return -1;
        }
    }
    public virtual MessageDataConstants.CourseQuestionType GetCourseQuestionType {
        get {
            return MessageDataConstants.CourseQuestionType.None;
        }
    }
    public virtual MessageDataConstants.GameQuestionType GetGameQuestionType {
        get {
            return MessageDataConstants.GameQuestionType.Learn;
        }
    }
    public virtual bool HasAnyUnsavedVariation {
        get {
            return false;
        }
    }
    public virtual bool IsInGameVariationAnalysis {
        get { return true; }
    }
    public virtual void SaveAllVariations() {}

    /// <summary>
    /// Hook called at the end of OnCurrentBoardState and after every accepted move response; it is
    /// empty here.
    /// </summary>
    protected virtual  void enableRecordingAfterMove() {}

    /// <summary>
    /// Passes each chat to OnGameChat in list order. The base OnGameChat does nothing, so a
    /// subclass must override it for chats to appear.
    /// </summary>
    public void OnGameChatList(GameChatList chatList)
    {
        for (int i = 0, length = chatList.chatList.Count; i < length; i++){
            OnGameChat(chatList.chatList[i]);
        }
    }

    public virtual void OnGameChat(GameChat gameChat) {}

    /// <summary>
    /// Puzzle and course chat lists both feed OnDiscussionChat, so a subclass handles both kinds in
    /// one override.
    /// </summary>
    public virtual void OnPuzzleChatList(PuzzleChatList chatList){
        for (int i = 0, length = chatList.chatList.Count; i < length; i++){
            OnDiscussionChat(chatList.chatList[i]);
        }
    }

    public virtual void OnCourseChatList(List<CourseChat> chatList){
        for (int i = 0, length = chatList.Count; i < length; i++){
            OnDiscussionChat(chatList[i]);
        }
    }
    public virtual void OnDiscussionChat(BaseDiscussionChat discussionChat) {}
    public virtual void RequestPuzzleDiscussionEnd() {}

    public virtual void UpdateGameChatNotification()
    {
        if (GameBottomBar.Instance != null) GameBottomBar.Instance.UpdateGameChatNotification();
    }

    public virtual void OnChatVoteResponse(ChatVoteResponse voteResponse) {}

    public virtual void RecordMove(List<string[]> recordList)
    {
        
    }

    public virtual void AutoCallRemoveLastMove()
    {
     
    }

    public virtual void AutoStopMovePlay()
    {
      
    }

    public virtual void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove) {}

    /// <summary>
    /// Sends the chat for the current board ID, tagged with the given team ID.
    /// </summary>
    public virtual void OnSendGameChat(string message, long chatTeamID){
        SendGameChat move = new SendGameChat();
        move.boardId = GameTableController.Instance.BoardID;
        move.chatMessage = message;
        move.teamId = chatTeamID;
        MessageHandler.Instance.SendMessage(move);
    }

    public virtual void ChangeOpponentSoundVolume(float volume) { }
    public virtual void OnCompletedGame(CompletedGameInfoResponse completedGame) {}

    public virtual List<BasePlayer> CoachingMembersList{
        get{
            return null;
        }
    }
    public virtual void OnCoachingSessionEnd() {
    }

    /// <summary>
    /// By default the back button only opens the menu popup; CourseAnswerViewHandler leaves the
    /// screen instead.
    /// </summary>
    public virtual void OnBackButtonClicked(){
        BaseController.Instance.ShowMenuPopUp();
    }

    /// <summary>
    /// Records the result and tells the board the game is over. After a one-second delay it shows
    /// the result popup, rebuilds background, board, notations and peripherals (the create methods
    /// reuse existing singletons) and positions players.
    /// </summary>
    public virtual void OnGameEnd(GameEnd gameEndMessage, GameObject teamGameBG, GameObject individualGameBG)
    {
        this.gameEndMessage = gameEndMessage;
        Board.Instance.GameComplete(gameEndMessage);

        Scene0Controller.Instance.CallAfterDelay(1.0f, delegate()
        {
            this.ShowGameEndPopup();
            this.CreateBackground(teamGameBG, individualGameBG);
            this.CreateBoardView();
            this.CreateNotationsView();
            this.CreateOtherPeripherals();
            this.PositionPlayers();
            // A PGN is built only if GameData has none yet. It uses the stored BoardSetup and
            // PlayerList, the tournament info, the board's move list and the per-move times, with
            // StudentPGN state for online coaching. Either way the current PGN is passed to
            // GameTableController.
            if (GameData.Instance.CurrentPGN == null)
            {
                PGNLinkData currentPGN = new PGNLinkData();
                currentPGN.CreatePGNLinkData(GameTableController.Instance.GameType, GlobalData.Instance.GetStoredSocketMessage<BoardSetup>(), 
                TournamentGameInfo, 
                GlobalData.Instance.GetStoredSocketMessage<PlayerList>(), gameEndMessage, Board.Instance.MoveList,
                gameEndMessage.moveTimeList,
                GameTableController.Instance.IsOnlineCoaching ? PGNLinkData.NodeVisitState.StudentPGN : 
                    PGNLinkData.NodeVisitState.NoState);
                GameData.Instance.CurrentPGN = currentPGN;
            }
            GameTableController.Instance.OnPGNData(GameData.Instance.CurrentPGN);
        });
    }
    /// <summary>
    /// Does nothing before OnGameEnd has stored a message. A winState of 2, or any spectator, gets
    /// DrawPopup. Otherwise the winner ID is compared with the local team ID to choose between the
    /// win and lose popups.
    /// </summary>
    public void ShowGameEndPopup()
    {
        if (gameEndMessage != null)
        {
            BaseGameEndPopup popup = null;
            if (gameEndMessage.winState == 2 || GameTableController.Instance.IsSpectator)
            {
                popup = PrefabHandler.Instance.getNewPrefab<DrawPopup>(PopupLayer.Instance.Layer2);
            }
            else if (gameEndMessage.winnerId == GameTableController.Instance.MyTeamID)
            {
                popup = PrefabHandler.Instance.getNewPrefab<WinnerPopup>(PopupLayer.Instance.Layer2);
            }
            else
            {
                popup = PrefabHandler.Instance.getNewPrefab<LosePopup>(PopupLayer.Instance.Layer2);
            }
            popup.SetData(gameEndMessage);
            popup.SlidePopup(3);
            popup.showPopup(0);
        }
    }

    /// <summary>
    /// Chooses how to leave based on the stored BoardSetup, and does nothing if none is stored. A
    /// completed game goes straight to the lobby through a locally built successful LobbyResponse.
    /// A spectator who attends an arbiter call opens the resolution popup if controlling it, or
    /// else leaves the call. Other spectators unwatch the board. gameSubVariation 5 asks the server
    /// for the lobby, and every other case goes to ConfirmBeforeLogout.
    /// </summary>
    public virtual void OnExitClick(){
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            if (GameTableController.Instance.IsGameComplete)
            {
                LobbyResponse response = new LobbyResponse();
                response.success = true;
                GameTableController.Instance.OnLobbyResponse(response);
                LocalStorageUtils.clearData("completedBoardID");
            }
            else if (GameTableController.Instance.IsSpectator)
            {
                OnGoingArbiterCall call = ArbiterCallData.Instance.GetOnGoingCall(boardSetup.boardId);
                if (call != null && call.attendingArbiters.Contains(PlayerInfo.Instance.playerId))
                {
                    if (call.controllingArbiter == PlayerInfo.Instance.playerId)
                    {
                        GameTableController.Instance.OpenArbiterCallResolutionPopup(false);
                    }
                    else
                    {
                        GameTableController.Instance.OnArbiterLeaveCall(call);
                    }
                }
                else
                {
                UnwatchWar unwatch = new UnwatchWar();
                unwatch.boardId = GameTableController.Instance.BoardID;
                MessageHandler.Instance.SendMessage(unwatch);
                LocalStorageUtils.clearData("watchBoardID");
                }
            }
            else if (boardSetup.gameSubVariation == 5)
            {
                this.sendLobbyRequest();
            }
            else
            {
                this.ConfirmBeforeLogout();
            }
        }
    }

    /// <summary>
    /// Sends the request only when a BoardSetup is stored, using that board's ID.
    /// </summary>
    protected void sendLobbyRequest()
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            LobbyRequest request = new LobbyRequest();
            request.boardId = boardSetup.boardId;
            MessageHandler.Instance.SendMessage(request);
        }
    }

    /// <summary>
    /// On success, a game with tournament info goes to the CoachingZone with the tournament
    /// preselected if it is completed, and otherwise requests that tournament's lobby. It checks
    /// TournamentGameInfo for null rather than IsTournament, so info with tID 0 also takes this
    /// branch. Other games open the war list that matches spectating, finished or running. The
    /// current PGN is cleared on every success.
    /// </summary>
    public void OnLobbyResponse(LobbyResponse lobbyResponse)
    {
        if (lobbyResponse.success)
        {
            if (this.TournamentGameInfo != null)
            {
                TournamentItem tournamentItem = BaseController.Instance.GetTournamentItem(this.TournamentGameInfo.tID);
                // A null tournament item also leads to a tournament lobby request.
                if (tournamentItem != null && tournamentItem.isCompleted)
                {
                    Dictionary<string, object> loadData = new Dictionary<string, object>();
                    loadData.Add("CurrentTournament", tournamentItem.tID);
                    Scene0Controller.SwitchScene(Scene0Controller.SceneViewType.CoachingZone, loadData);
                }
                else
                {
                    BaseController.Instance.SendTournamentLobbyRequest(this.TournamentGameInfo.tID);
                }
            }
            else
            {
                Dictionary<string, object> loadData = new Dictionary<string, object>();
                if (GameTableController.Instance.IsSpectator)
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.OtherRunningWars);
                }
                else if (GameTableController.Instance.IsGameComplete)
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.MyWarsHistory);
                }
                else
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.MyRunningWars);
                }
                Scene0Controller.SwitchScene(Scene0Controller.SceneViewType.CoachingZone, loadData);
            }
            GameData.Instance.CurrentPGN = null;
        }
        else
        {
            this.ToLobbyError();
        }
    }

    protected virtual void ConfirmBeforeLogout(){}

    protected virtual void ToLobbyError(){}

    public virtual void OnSocketDisconnect() {}

    public void OnResume()
    {
        Board.Instance.OnResume();
    }
    /// <summary>
    /// Drops the stored setup and player list so the next game starts without the previous table's
    /// messages.
    /// </summary>
    protected virtual void OnDestroy() {
        GlobalData.Instance.RemoveStoredSocketMessage<BoardSetup>();
        GlobalData.Instance.RemoveStoredSocketMessage<PlayerList>();
    }
}
