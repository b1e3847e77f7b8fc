/*
 * Lays out a chat area above the game table and switches among its sub-panels: chat box, text
 * entry, move recorder, PGN holder, theory panel, members panel, question-batch strip, task panel
 * and participants panel. Mode methods first call hideAll and then turn on the panels the mode
 * needs, so the most recent mode call decides what is visible. SetPanelSize derives every panel's
 * size from the table's bottom background and the coaching, history, task and landscape flags on
 * GameTableController. SetPanelSize also reads whether the batch strip is active, so it has to run
 * again after that strip is shown or hidden. Most other members pass network messages or queries
 * straight to the panel that owns them. PGN operations act only while the PGN holder is active,
 * and otherwise do nothing or return false or an empty string.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TeamGameChat : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes and
    /// after it is destroyed.
    /// </summary>
    private static TeamGameChat instance;

    [SerializeField]
    private MoveRecorder moveRecorder;

    [SerializeField]
    private ChatBox chatBox;

    [SerializeField]
    private TextEnter textEnter;

    [SerializeField]
    private ParticipantsPanel participantsPanel;

    [SerializeField]
    private PGNHolder pgnHolder;

    [SerializeField]
    private TheoryPanel theoryPanel;

    [SerializeField]
    private CoachingMembersPanel membersPanel;

    [SerializeField]
    private QuestionBatchesView questionBatch;

    [SerializeField]
    private CoachingTaskPanel taskPanel;

    /// <summary>
    /// Written only by OnBatchChange and passed to the participants panel on refresh;
    /// ShowCourseParticipantsView reads the strip's own SelectedBatch instead.
    /// </summary>
    private ChatGroup selectedBatch;

    /// <summary>
    /// The theory panel's original top offset, captured the first time the batch strip is shown.
    /// Later SetPanelSize calls subtract the strip height from this stored value instead of from
    /// the current offset, so repeated calls do not add up: with a base of -100 and a 60-high
    /// strip, every call gives -160, never -220.
    /// </summary>
    private float? theoryPanelBaseTop;

    /// <summary>
    /// Instance is assigned before anything else so the start callback can already reach it;
    /// SetPanelSize needs GameTableController.Instance to exist at this point.
    /// </summary>
    private void Awake()
    {
        instance = this;
        textEnter.IsOpponentsChat = false;
        SetPanelSize();
        hideAll();
        // Runs once, after layout and hiding, and only if it was assigned before Awake; assigning
        // it later has no effect here.
        if (OnStartCallback != null) OnStartCallback();
        taskPanel.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public static TeamGameChat Instance
    {
        get
        {
            return instance;
        }
    }

    //Saving Puzzle rating in Chat
    public PuzzleRatingCalculation PuzzleRatingCalculation { get; set; }

    public CommonUtils.GenericCallback OnStartCallback { get; set; }

    /// <summary>
    /// A height of 0 or less means the table's bottom background height minus 20, so an 800-high
    /// background gives a 780-high container.
    /// </summary>
    public void SetPanelSize(float height = 0, bool isGameAnalysis = false)
    {
        RectTransform bottomBG = GameTableController.Instance.BottomBG;
        Vector2 containerSize = new Vector2(bottomBG.sizeDelta.x, height > 0 ? height : bottomBG.sizeDelta.y - 20);
        Vector2 containerLocalPos = bottomBG.localPosition;
        // A finished tournament game reserves extra space below the chat: 200 in landscape, 90 in
        // portrait.
        if (GameTableController.Instance.IsTournament && GameTableController.Instance.IsGameComplete)
        {
            containerSize.y -= GlobalData.Instance.IsLandscape ? 200 : 90;
        }
        // The container's centre is placed half its height plus 10 above BOTTOM_END, so a 780-high
        // container is centred at BOTTOM_END + 400.
        containerLocalPos.y = GameConstants.BOTTOM_END + containerSize.y * 0.5f + 10;
        transform.SetSize(containerSize);
        transform.localPosition = containerLocalPos;

        // Defaults for the plain chat layout: the chat box gives up 7 at the top and 90 at the
        // bottom. The -1 is passed to ChatBox.SetSize unchanged unless live coaching replaces it
        // with 250.
        float topPanelHeight = 7;
        float sidePanelHeight = 90;
        float chatBoxAdditionalHeight = -1;
        float gameHistoryPanelWidth = containerSize.x;
        float gameHistoryPanelHeight = containerSize.y;
        float gameHistoryPanelPosX = 0;
        float gameHistoryPanelPosY = 0;
        float taskPanelHeight = containerSize.y;
        float taskPanelPosY = 0;
        float membersPanelHeight = containerSize.y;
        float membersPanelPosY = 0;
        float participantPanelHeight = containerSize.y;

        // Live coaching keeps a 250-wide strip on one side. The game history panel loses 260 of
        // width and is moved 125 along x, so a 1000-wide container gives a 740-wide history panel.
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            sidePanelHeight = 7;

            if (!GameTableController.Instance.IsCoachingHistory)
            {
                chatBoxAdditionalHeight = 250;
            }
            gameHistoryPanelWidth = containerSize.x - 250 - 10;
            gameHistoryPanelPosX = 125;

            textEnter.SetPlaceHolder("Chat");
            // The text entry's right edge stops at width - 255, beside the 250 strip.
            textEnter.SetRightEdgeValue(containerSize.x - 250 - 5);

            // Both checks run in order, so coaching history hides the PGN holder even though the
            // first check shows it.
            if (!GameTableController.Instance.IsCoachingTask)
                pgnHolder.gameObject.SetActive(true);

            if (GameTableController.Instance.IsCoachingHistory)
                pgnHolder.gameObject.SetActive(false);

            // Landscape splits the height in two. For a 780 container, the members panel is 385
            // high and hangs from TOP_END with its centre at TOP_END - 192.5, the history panel is
            // 385 high and centred at BOTTOM_END + 192.5, the chat top reservation grows to 392,
            // and the task panel is 400 high and centred at BOTTOM_END + 200.
            if (GlobalData.Instance.IsLandscape)
            {
                membersPanelHeight = containerSize.y * 0.5f - 5;
                membersPanelPosY = GameConstants.TOP_END - membersPanelHeight * 0.5f;

                gameHistoryPanelHeight = containerSize.y * 0.5f - 5;
                gameHistoryPanelPosY = GameConstants.BOTTOM_END + gameHistoryPanelHeight * 0.5f;

                topPanelHeight += membersPanelHeight;
                taskPanelHeight = containerSize.y * 0.5f + 10;
                taskPanelPosY = GameConstants.BOTTOM_END + taskPanelHeight * 0.5f;
            }

            // In coaching the participants panel matches the task panel height; in portrait that
            // is still the full container height.
            participantPanelHeight = taskPanelHeight;
        }
        else
        {
            //for QuestionBatchesView height
            if (questionBatch.gameObject.activeSelf)
            {
                // The strip's current height is added to the top reservation, pushes the theory
                // panel's top down, and shortens the participants panel by the same amount.
                float questionBatchHeight = ((RectTransform)questionBatch.transform).sizeDelta.y;
                topPanelHeight += questionBatchHeight;

                RectTransform rectTransform = (RectTransform)theoryPanel.transform;
                if (theoryPanelBaseTop == null)
                    theoryPanelBaseTop = rectTransform.offsetMax.y;
                rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, theoryPanelBaseTop.Value - questionBatchHeight);

                participantPanelHeight -= questionBatchHeight;
            }
        }
        // The chat box fills whatever the side and top reservations leave. With the defaults and a
        // 780 container it is 683 high, shifted (90 - 7) / 2 = 41.5 up.
        chatBox.transform.SetSize(containerSize.x, containerSize.y - sidePanelHeight - topPanelHeight);
        chatBox.transform.localPosition = new Vector3(0, (sidePanelHeight - topPanelHeight) * 0.5f);

        chatBox.SetSize(containerSize.x, chatBoxAdditionalHeight, isGameAnalysis);

        // Outside coaching these stay at 0 and full height, so the move recorder spans the whole
        // container.
        moveRecorder.transform.SetYPos(taskPanelPosY);
        moveRecorder.transform.SetHeight(taskPanelHeight);
        pgnHolder.transform.SetSize(gameHistoryPanelWidth, gameHistoryPanelHeight);
        pgnHolder.transform.SetPosition(gameHistoryPanelPosX, gameHistoryPanelPosY);

        // The task panel is resized only in live coaching and keeps its previous dimensions
        // otherwise.
        if (GameTableController.Instance.IsOnlineCoaching)
            taskPanel.SetDimension(0, taskPanelPosY, containerSize.x, taskPanelHeight);

        //members
        membersPanel.transform.SetSize(containerSize.x, membersPanelHeight);
        membersPanel.transform.SetPosition(0, membersPanelPosY);

        //participant
        participantsPanel.SetSize(new Vector2(containerSize.x, participantPanelHeight));
        // At full height the offset is 0; a shorter panel moves down by half the difference, for
        // example -190 for a 400-high panel in a 780 container.
        participantsPanel.transform.SetYPos((participantPanelHeight - containerSize.y) * 0.5f);
        membersPanel.SetPanelSize(containerSize.x);
    }

    /// <summary>
    /// Write-only; the value is dropped while a coaching task is active.
    /// </summary>
    public bool DisablePGNHolder
    {
        set
        {
            if (!GameTableController.Instance.IsCoachingTask)
                pgnHolder.DisablePGNHolder = value;
        }
    }

    public bool HidePGNBottomRow
    {
        set
        {
            pgnHolder.HidePGNBottomRow = value;
        }
    }

    /// <summary>
    /// During live coaching, moves go to the task panel unless the current question is a discussion
    /// question. In every other case the participants panel is closed before the move recorder
    /// takes the moves.
    /// </summary>
    public void RecordMove(List<string[]> recordList)
    {
        if (GameTableController.Instance.IsOnlineCoaching && !taskPanel.IsDiscussionQuestion)
        {
            taskPanel.RecordMove(recordList);
            return;
        }

        participantsPanel.CloseFromOutside();
        moveRecorder.RecordMove(recordList);
    }

    /// <summary>
    /// The PGN holder is always stopped. After that only the first match in this order is stopped:
    /// the active move recorder, the active participants panel, the task panel in coaching, or else
    /// the chat box.
    /// </summary>
    public void AutoStopMovePlay()
    {
        pgnHolder.AutoStopMovePlay();

        if (moveRecorder.gameObject.activeSelf)
        {
            moveRecorder.OnStopClick();
        }
        else if (participantsPanel.gameObject.activeSelf)
        {
            participantsPanel.AutoStopMovePlay();
        }
        else if (GameTableController.Instance.IsOnlineCoaching)
        {
            taskPanel.AutoStopMovePlay();
        }
        else
        {
            chatBox.AutoStopMovePlay();
        }
    }

    public void OnSelectedSquareChange(Square square)
    {
        taskPanel.OnSelectedSquareChange(square);
    }

    /// <summary>
    /// A game-start chat closes the move recorder before the chat box handles the message.
    /// </summary>
    public void ReceivedGameChat(GameChat gameChat)
    {
        if (gameChat.chatType == MessageDataConstants.ChatType.GameStart)
        {
            moveRecorder.OnCloseClick();
        }

        chatBox.ReceivedGameChat(gameChat);
    }

    public void DisableAllSuggestions()
    {
        chatBox.DisableAllSuggestions();
    }

    public void ReceivedChatList<T>(List<T> discussionChatList, bool isWhiteMove, bool clearChats, bool clearSuggestions) where T : BaseDiscussionChat
    {
        chatBox.ReceivedChatList(discussionChatList, isWhiteMove, clearChats, clearSuggestions);
    }

    public void ReceivedDiscussionChat(BaseDiscussionChat discussionChat, bool isWhiteMove = true)
    {
        chatBox.ReceivedDiscussionChat(discussionChat, isWhiteMove);
    }

    /// <summary>
    /// Same pattern as the other solution views: after hideAll, only the chat box and text entry
    /// are on. The rating is stored for the later participants views, and the arrow button is
    /// removed after the chat box has been filled.
    /// </summary>
    public void UpdatePuzzleSolutions(List<SubmittedPuzzleVariation> puzzleSolutions, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation)
    {
        this.hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);

        PuzzleRatingCalculation = ratingCalculation;
        chatBox.UpdatePuzzleSolutions(puzzleSolutions, isWhiteMove);
        textEnter.RemoveArrowButton();
    }

    /// <summary>
    /// Shows the theory panel by itself; the two callbacks are handed to it for previous and next
    /// navigation.
    /// </summary>
    public void SetCourseTheoryView(CourseQuestion courseQuestion, CommonUtils.GenericCallback prevClickCallback, CommonUtils.GenericCallback nextClickCallback)
    {
        this.hideAll();
        theoryPanel.gameObject.SetActive(true);
        theoryPanel.SetData(courseQuestion, prevClickCallback, nextClickCallback);
    }

    /// <summary>
    /// Uses the same order as UpdatePuzzleSolutions, with course answers in place of puzzle
    /// variations.
    /// </summary>
    public void UpdateCourseSolutions(List<SubmittedCourseAnswer> courseAnswers, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation)
    {
        this.hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);

        PuzzleRatingCalculation = ratingCalculation;
        chatBox.UpdateCourseSolutions(courseAnswers, isWhiteMove);
        textEnter.RemoveArrowButton();
    }

    /// <summary>
    /// Same order again; the chat box gets a single question instead of a list.
    /// </summary>
    public void UpdateGameLearnSolutions(BaseQuestion question, PuzzleRatingCalculation ratingCalculation)
    {
        this.hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);

        PuzzleRatingCalculation = ratingCalculation;
        chatBox.UpdateGameLearnSolutions(question);
        textEnter.RemoveArrowButton();
    }

    /// <summary>
    /// Same order; the chat box receives both the answers and the question.
    /// </summary>
    public void UpdateGameAnalyzeCourseSolutions(List<SubmittedCourseAnswer> courseAnswers, BaseQuestion question, PuzzleRatingCalculation ratingCalculation)
    {
        this.hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);

        PuzzleRatingCalculation = ratingCalculation;
        chatBox.UpdateGameAnalysisSolutions(courseAnswers, question);
        textEnter.RemoveArrowButton();
    }

    /// <summary>
    /// The strip is shown only for a non-empty list. SetPanelSize runs afterwards so the layout
    /// sees the new strip state. setSizeForCourseQuestion then replaces the container size and
    /// position that SetPanelSize just set.
    /// </summary>
    public void UpdateDiscussCourseBatches(List<ChatGroup> assignedBatchList, bool setSizeForTheoryQuestion, bool isGameAnalysis, CommonUtils.GenericCallbackWithData onBatchChangeCallback)
    {
        if (assignedBatchList.Count > 0)
        {
            questionBatch.gameObject.SetActive(true);
            questionBatch.SetBatchList(assignedBatchList, onBatchChangeCallback);
        }
        else
        {
            questionBatch.gameObject.SetActive(false);
        }

        SetPanelSize(0, isGameAnalysis);

        if (setSizeForTheoryQuestion)
            setSizeForCourseQuestion();

    }

    /// <summary>
    /// The participants panel is refreshed only if it is already open; a closed one keeps its old
    /// batch until it is shown again.
    /// </summary>
    public void OnBatchChange(ChatGroup currBatch)
    {
        selectedBatch = currBatch;
        questionBatch.SetSelectedBatch(currBatch);

        if (participantsPanel.gameObject.activeSelf)
        {
            participantsPanel.RefreshCourseParticipants(selectedBatch);
        }
    }

    /// <summary>
    /// Until the login handler has the group list, this re-schedules itself every 0.1 seconds with
    /// the same arguments, with no retry limit, and returns without changing the view.
    /// </summary>
    public void SetForOnlineCoaching(List<long> coachList, List<long> studentsList, CommonUtils.GenericCallback videoCreateCallback)
    {
        if (!LoginHandler.Instance.HasReceivedGroupList)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                SetForOnlineCoaching(coachList, studentsList, videoCreateCallback);
            });

            return;
        }


        hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(!GameTableController.Instance.IsCoachingHistory);
        membersPanel.gameObject.SetActive(true);
        pgnHolder.gameObject.SetActive(!GameTableController.Instance.IsCoachingHistory);
        // Reads the container's current rect instead of the bottom background, so it reflects the
        // last SetPanelSize or course-question sizing.
        Vector2 containerSize = ((RectTransform)transform).rect.size;

        textEnter.SetRightEdgeValue(containerSize.x - 250 - 5);

        membersPanel.SetData(coachList, studentsList, videoCreateCallback);

        // Both member sub-panels are toggled with false right after the data is set; the public
        // Toggle methods pass true.
        membersPanel.ToggleCoachesPanel(false);
        membersPanel.ToggleMembersPanel(false);

        // Runs last so its coaching-mode visibility rules override the panels switched on above.
        ShowCoachingTaskPanel(false, false);
    }

    public void UpdateMembers(List<long> coachList, List<long> studentsList)
    {
        membersPanel.UpdateMembers(coachList, studentsList);
    }

    public List<BasePlayer> GetStudentDataList()
    {
        return membersPanel.GetStudentDataList();
    }

    public List<BasePlayer> GetAllMembers()
    {
        return membersPanel.GetAllMembers();
    }

    /// <summary>
    /// A question is taken from the PGN holder only on request, and its node visits are cleared
    /// first. With data, an unset type becomes Puzzle, the FEN is replaced by the board's initial
    /// FEN, and the moves are rebuilt as a course question with every node unvisited. The task
    /// panel is shown even when questionLink is null.
    /// </summary>
    public void ShowCoachingTaskPanel(bool animate, bool loadDataFromPGNHolder)
    {
        PGNLinkData questionLink = null;
        if (loadDataFromPGNHolder)
        {
            pgnHolder.ClearAllNodeVisits();
            questionLink = pgnHolder.GetCurrentQuestion();
        }
        if (questionLink != null && questionLink.HasData)
        {
            if (questionLink.QuestionType == MessageDataConstants.CourseQuestionType.None)
                questionLink.QuestionType = MessageDataConstants.CourseQuestionType.Puzzle;

            questionLink.FEN = Board.Instance.InitialFEN;
            questionLink.SetupMoves(PGNLinkData.LoadedDataTypeEnum.CourseQuestion, null, PGNLinkData.NodeVisitState.NotVisited);
        }

        taskPanel.ShowPanel(animate, questionLink);
        // A coaching task hides the chat, text entry, PGN holder and the board's coach and member
        // panels. Live coaching restores the chat and PGN holder, and shows text entry only
        // outside history.
        if (GameTableController.Instance.IsCoachingTask)
        {
            Board.Instance.HideCoachesPanel();
            Board.Instance.HideMembersPanel();
            chatBox.gameObject.SetActive(false);
            textEnter.gameObject.SetActive(false);
            pgnHolder.gameObject.SetActive(false);
        }
        else if (GameTableController.Instance.IsOnlineCoaching)
        {
            chatBox.gameObject.SetActive(true);
            textEnter.gameObject.SetActive(!GameTableController.Instance.IsCoachingHistory);
            pgnHolder.gameObject.SetActive(true);
        }
    }

    public void AppendCourseQuestion(long fileID)
    {
        taskPanel.AppendCourseQuestion(fileID);
    }

    public void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        taskPanel.OnAppendCourseQuestionResponse(response);
    }

    /// <summary>
    /// The task button is updated and the panel is shown with animation before the task panel
    /// receives the task.
    /// </summary>
    public void OnAssignCoachingTask(AssignCoachingTask coachingTask)
    {
        Board.Instance.SetTaskButton();
        ShowCoachingTaskPanel(true, false);
        taskPanel.OnAssignCoachingTask(coachingTask);
    }

    public void OnAppendCoachingTask(AppendCoachingTask appendTask)
    {
        taskPanel.OnAppendCoachingTask(appendTask);
    }

    public void OnControllingCoachChange()
    {
        taskPanel.OnControllingCoachChange();
    }

    public int LatestTaskID
    {
        get
        {
            return taskPanel.LatestTaskID;
        }
    }

    public void OnPickTask(PickTask pick)
    {
        taskPanel.OnPickTask(pick);
    }

    public void OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
    {
        taskPanel.OnRunningTaskOfAPlayer(runningTask);
    }

    public void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
    {
        taskPanel.OnMyTaskAnswersSave(myAnswers);
    }

    public void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
    {
        taskPanel.OnTryingTaskAnswerRequest(answerRequest);
    }

    public void OnTryingTaskAnswerResponse(TryingTaskAnswerResponse moveResponse)
    {
        taskPanel.OnTryingTaskAnswerResponse(moveResponse);
    }

    public void OnEndTaskResponse(EndTaskResponse endTask)
    {
        taskPanel.OnEndTaskResponse(endTask);
    }

    public void OnDeleteTask(DeleteTask deleteTask)
    {
        taskPanel.OnDeleteTask(deleteTask);
    }

    public void OnTaskDiscussion(TaskDiscussion discussion)
    {
        taskPanel.OnTaskDiscussion(discussion);
    }

    public void OnStudentSubmittedTask(StudentSubmittedTask submittedTask)
    {
        taskPanel.OnStudentSubmittedTask(submittedTask);
    }

    public void OnSendTaskChat(OnlineCoachingChat chat)
    {
        taskPanel.OnSendTaskChat(chat);
    }

    public void OnTaskChat(OnlineCoachingTaskChat taskChat)
    {
        taskPanel.OnTaskChat(taskChat);
    }

    public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
    {
        taskPanel.OnTaskDiscussionVariation(discussionVariation);
    }

    public void SendTaskMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        taskPanel.SendTaskMoveSuggestion(replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
    }

    public void OnTaskHistoryResponse(TaskHistoryResponse historyResponse)
    {
        taskPanel.OnTaskHistoryResponse(historyResponse);
    }

    public bool IsTaskRunning
    {
        get
        {
            return taskPanel.IsTaskRunning;
        }
    }

    public MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get
        {
            return taskPanel.GetCourseQuestionType;
        }
    }

    public MessageDataConstants.GameQuestionType GetGameQuestionType
    {
        get
        {
            return taskPanel.GetGameQuestionType;
        }
    }

    public List<TaskDiscussion> RunningTaskDiscussionList
    {
        get
        {
            return taskPanel.RunningTaskDiscussionList;
        }
    }

    public List<CoachingTaskMessage> RunningIncompleteQuestionList
    {
        get
        {
            return taskPanel.RunningIncompleteQuestionList;
        }
    }

    /// <summary>
    /// The stored "AssigningTaskPanel" flag is cleared before the panel is shown again;
    /// reconnecting sets it back to true when tasks exist.
    /// </summary>
    public void OnExitTaskSession()
    {
        LocalStorageUtils.storeLocally("AssigningTaskPanel", false);
        ShowCoachingTaskPanel(true, false);
        Board.Instance.SetTaskButton();
        Board.Instance.IsBoardVisible = true;
        taskPanel.OnExitTaskSession();
    }

    /// <summary>
    /// Any unsolved or completed task marks the panel as assigning and hands the reconnection to
    /// the task panel; the panel is shown without animation in both cases.
    /// </summary>
    public void OnOnlineCoachingReconnect(OnCoachingReconnection reconnection)
    {
        if (reconnection.unsolvedTaskList.Count > 0 || reconnection.completedTaskList.Count > 0)
        {
            //show task panel if it was there
            LocalStorageUtils.storeLocally("AssigningTaskPanel", true);
            ShowCoachingTaskPanel(false, false);
            taskPanel.OnOnlineCoachingReconnect(reconnection);
        }
        else
        {
            ShowCoachingTaskPanel(false, false);
        }

        //set chat
        if (reconnection.chatList != null)
        {
            // The reconnect chat list replaces the existing chats but keeps suggestions, and is
            // treated as a white move.
            ReceivedChatList(reconnection.chatList, true, true, false);
        }
    }

    public void OnCoachingHistoryViewResponse(CoachingHistoryViewResponse historyViewResponse, TaskHistoryResponse taskHistory)
    {
        if (historyViewResponse != null && historyViewResponse.chatList != null)
        {
            ReceivedChatList(historyViewResponse.chatList, true, true, false);
        }

        // Task history is passed on even when the view response is null, and text entry is hidden
        // afterwards, leaving the history read-only.
        taskPanel.OnCoachingHistoryViewResponse(taskHistory);

        textEnter.gameObject.SetActive(false);
    }

    public void OnCompletedCoachingSession()
    {
        membersPanel.OnCompletedCoachingSession();
    }

    /// <summary>
    /// Team games show just the chat box and text entry.
    /// </summary>
    public void SetTeamGameView()
    {
        this.hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);
    }

    public void OnRaiseHand(RaiseHand raiseHand)
    {
        membersPanel.OnRaiseHand(raiseHand);
    }

    public void OnCoachMute(long coachID, bool mute)
    {
        membersPanel.OnCoachMute(coachID, mute);
    }

    public void OnCoachVideoOff(long coachID, bool videoOff)
    {
        membersPanel.OnCoachVideoOff(coachID, videoOff);
    }

    public void OnSwitchOffAllVideos(bool switchOffVideo, bool changeOnlyIcon)
    {
        membersPanel.OnSwitchOffAllVideos(switchOffVideo, changeOnlyIcon);
    }

    public void OnMuteAllUsers(bool muteAll)
    {
        membersPanel.OnMuteAllUsers(muteAll);
    }

    public void OnAllCoachUnmuteAndVideoOn()
    {
        membersPanel.OnAllCoachUnmuteAndVideoOn();
    }

    public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        membersPanel.OnUnmuteUser(unmuteUser);
    }

    public bool IsHandRaisedUser(long playerID)
    {
        return membersPanel.IsHandRaisedUser(playerID);
    }

    public void UpdateAllStudentsVolume(float volume)
    {
        membersPanel.UpdateAllStudentsVolume(volume);
    }

    public void ToggleMembersPanel()
    {
        membersPanel.ToggleMembersPanel(true);
    }

    public void ToggleCoachesPanel()
    {
        membersPanel.ToggleCoachesPanel(true);
    }

    /// <summary>
    /// Hides the board and sizes the container to 80% (landscape) or 95% (portrait) of screen width
    /// and 90% of screen height. Landscape centres it at 0. Portrait centres it at BOTTOM_END +
    /// 0.52 × height, so a height of 1000 puts the centre at BOTTOM_END + 520.
    /// </summary>
    private void setSizeForCourseQuestion()
    {
        Board.Instance.gameObject.SetActive(false);
        GameTableController.Instance.SetSingleFullScreenBG();

        float width = GameConstants.TOTAL_SCREEN_WIDTH * (GlobalData.Instance.IsLandscape ? 0.8f : 0.95f);
        float height = GameConstants.TOTAL_SCREEN_HEIGHT * 0.9f;
        ((RectTransform)transform).sizeDelta = new Vector2(width, height);
        float posY = GlobalData.Instance.IsLandscape ? 0 : GameConstants.BOTTOM_END + height * 0.52f;
        transform.localPosition = new Vector3(0, posY, 0);
    }

    public void ReceivedChatVoteResponse(ChatVoteResponse voteResponse)
    {
        chatBox.ReceivedVote(voteResponse);
    }

    public void TeamPlayersUpdated()
    {
        chatBox.TeamPlayersUpdated();
    }

    public void UpdateGameChatNotification()
    {
        textEnter.UpdateGameChatNotification();
    }

    public void DisableChat()
    {
        textEnter.DisableChat();
    }

    /// <summary>
    /// The participants views open over the current view without hideAll and use the rating stored
    /// by the last solutions update.
    /// </summary>
    public void ShowPuzzleParticipantsView(SubmittedPuzzleVariation puzzleVariation, bool isWhiteMove)
    {
        participantsPanel.gameObject.SetActive(true);
        participantsPanel.UpdatePuzzleParticipants(puzzleVariation, isWhiteMove, PuzzleRatingCalculation);
    }

    public void ShowCourseParticipantsView(SubmittedCourseAnswer courseAnswer, bool isWhiteMove)
    {
        participantsPanel.gameObject.SetActive(true);
        // The batch comes from the strip's current selection, not from selectedBatch.
        participantsPanel.UpdateCourseParticipants(courseAnswer, this.questionBatch.SelectedBatch, isWhiteMove, PuzzleRatingCalculation);
    }

    public void ShowTaskParticipantsView(SubmittedTaskAnswer taskAnswer, bool isWhiteMove)
    {
        participantsPanel.gameObject.SetActive(true);
        participantsPanel.UpdateTaskParticipants(taskAnswer, isWhiteMove, PuzzleRatingCalculation);
    }


    /// <summary>
    /// Ignored in coaching history, where the PGN holder is kept hidden.
    /// </summary>
    public void SetPGNData(PGNLinkData data, PGNHolder.SelectionType selection = PGNHolder.SelectionType.SelectLast)
    {
        if (!GameTableController.Instance.IsCoachingHistory)
        {
            pgnHolder.SetPGNData(data, false, selection);
        }
    }

    /// <summary>
    /// Moves go to the PGN holder if it is active, otherwise to the task panel in live coaching
    /// outside discussion questions; in any other case they are dropped.
    /// </summary>
    public void AddAnalysisMove(List<string[]> moveList)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            //pgn
            pgnHolder.AddAnalysisMove(moveList);
        }
        else if (GameTableController.Instance.IsOnlineCoaching && !taskPanel.IsDiscussionQuestion)
        {
            //taskpanel
            taskPanel.RecordMove(moveList);
        }
    }

    public bool SelectAMove(string moveFen)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            return pgnHolder.SelectNotation(moveFen);
        }
        return false;
    }

    public void AddMoveNAG(string moveNAG)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            pgnHolder.AddPgnNAG(moveNAG);
        }
    }

    public void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            pgnHolder.OnMoveAnnotation(moveAnnotation);
        }
    }

    public void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            pgnHolder.DeleteVariation(deleteCoachMove.deleteFullVariation, deleteCoachMove.selectedLink);
        }
    }

    public void DeleteAllMoves()
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            // Deletes the full variation with an empty link, which clears every move the holder
            // has.
            pgnHolder.DeleteVariation(true, "");
        }
    }

    /// <summary>
    /// Returns an empty string while the PGN holder is hidden, and GetCoachingSelectedLink below
    /// does the same.
    /// </summary>
    public string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            return pgnHolder.GetPGNMoveListString(onlyVisitedNodes, getCompressedString);
        }

        return "";
    }

    public string GetCoachingSelectedLink()
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            return pgnHolder.CoachingSelectedLink;
        }

        return "";
    }

    public void UpdateMovePGNs(string initialFEN, string coachPgn, string studentsPgn, string linkID)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            pgnHolder.UpdateMovePGNs(initialFEN, coachPgn, studentsPgn, linkID);
        }
    }

    public void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar)
    {
        if (pgnHolder.gameObject.activeSelf)
        {
            pgnHolder.OnStudentPgnSoFar(studentPgnSoFar);
        }
    }

    /// <summary>
    /// Checks the controller's task flag, not this class's IsTaskRunning, before asking the task
    /// panel.
    /// </summary>
    public bool HasAnyUnsavedVariation
    {
        get
        {
            return GameTableController.Instance.IsTaskRunning && taskPanel.HasAnyUnsavedVariation;
        }
    }

    /// <summary>
    /// In a coaching task the task panel answers; otherwise the PGN holder answers even while
    /// hidden. HasAnalysisMove follows the same rule.
    /// </summary>
    public bool HasSelectedAboveFirstMove
    {
        get
        {
            if (GameTableController.Instance.IsCoachingTask)
                return taskPanel.HasSelectedAboveFirstMove;
            return pgnHolder.HasSelectedAboveFirstMove;
        }
    }

    public bool HasAnalysisMove
    {
        get
        {
            if (GameTableController.Instance.IsCoachingTask)
                return taskPanel.HasAnalysisMove;
            return pgnHolder.HasAnalysisMove;
        }
    }

    /// <summary>
    /// The move recorder is closed before hideAll deactivates it, and only the PGN holder is left
    /// visible.
    /// </summary>
    public void ShowAnalyzeView()
    {
        if (MovesNotation.Instance != null)
            MovesNotation.Instance.gameObject.SetActive(false);
        moveRecorder.OnCloseClick();
        hideAll();
        pgnHolder.gameObject.SetActive(true);
    }

    public void HideMoveRecorder()
    {
        moveRecorder.OnCloseClick();
    }

    public ChatBox ChatBoxReference
    {
        get
        {
            return chatBox;
        }
    }

    public TextEnter TextEnterReference
    {
        get
        {
            return textEnter;
        }
    }

    /// <summary>
    /// Forwarded only when the members panel exists and is active.
    /// </summary>
    public void OnSocketDisconnect()
    {
        if (membersPanel != null && membersPanel.gameObject.activeSelf)
        {
            membersPanel.OnSocketDisconnect();
        }
    }

    /// <summary>
    /// Deactivates all nine sub-panels and nothing else; every caller switches on what it needs
    /// afterwards.
    /// </summary>
    private void hideAll()
    {
        moveRecorder.gameObject.SetActive(false);
        chatBox.gameObject.SetActive(false);
        textEnter.gameObject.SetActive(false);
        participantsPanel.gameObject.SetActive(false);
        pgnHolder.gameObject.SetActive(false);
        theoryPanel.gameObject.SetActive(false);
        membersPanel.gameObject.SetActive(false);
        questionBatch.gameObject.SetActive(false);
        taskPanel.gameObject.SetActive(false);
    }
}
