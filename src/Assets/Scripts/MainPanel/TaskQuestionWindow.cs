/*
 * Hosts the task area of an online coaching session: a question-creation panel, pooled answer
 * windows and pooled completed-task panels, all driven by the task list in questionListView.
 * Network messages come in through the public On... methods and are passed to the list view; any
 * that carry a taskID also go to the visible completed panel when its TaskID matches. Board events
 * (recorded moves, square selection, stopping auto-play) go to whichever panel is visible: the
 * creation panel first, then an answer window, then a completed panel. When the list view reports
 * a selection through onTaskQuestionButtonSelect, the window fills a hidden panel and slides it
 * in. The preselect flag is shared state set around calls that can fire that callback at once, so
 * those selections slide backward without animation.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TaskQuestionWindow : MonoBehaviour
{
    [SerializeField] private RectTransform panelHolder;
    [SerializeField] private RectTransform questionHolder;
    [SerializeField] private TaskQuestionListView questionListView;
    [SerializeField] private GameObject historyButton;
    [SerializeField] private GameObject questionsButton;
    [SerializeField] private GameObject editTaskButton;
    [SerializeField] private GameObject createNewTaskButton;
    /// <summary>
    /// PickTask messages for tasks the list view does not hold yet; flushPickList replays them once
    /// an assign or append message has added tasks.
    /// </summary>
    private List<PickTask> pickList = new List<PickTask>();
    /// <summary>
    /// Created lazily in SetPanelSize, and only for users whose userType is above 1 outside
    /// coaching history, so every use elsewhere checks it for null.
    /// </summary>
    private CourseQuestionCreationWindow questionCreation;
    /// <summary>
    /// Filled with two pooled instances by setWindowPanels; null until the first assign or
    /// reconnect message arrives.
    /// </summary>
    private List<CourseAnswerWindow> answerWindowList;
    private List<CompletedTaskPanel> completedPanelList;
    /// <summary>
    /// True only while a reselect, assign or reconnect call is running; onTaskQuestionButtonSelect
    /// reads it to force a backward, non-animated slide.
    /// </summary>
    private bool preselect;
    /// <summary>
    /// Set true when a completed task's discussion is shown and false when an unsolved task or the
    /// creation panel is shown.
    /// </summary>
    private bool isTaskDiscussion;

    public CommonUtils.GenericCallback HistoryClickCallback { get; set; }

    /// <summary>
    /// Starts with the History button showing; the creation-panel flow swaps it for the Questions
    /// button, and onTaskQuestionButtonSelect swaps it back.
    /// </summary>
    private void Awake()
    {
        historyButton.SetActive(true);
        questionsButton.SetActive(false);
    }

    public void OnHistoryClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        HistoryClickCallback?.Invoke();
    }

    /// <summary>
    /// Returns from the creation panel to the selected task by having the list view fire its
    /// selection again.
    /// </summary>
    public void OnQuestionsClick()
    {
        AudioObject.Instance.PlayButtonClick();

        questionListView.ReselectTheTask();
    }

    /// <summary>
    /// The creation panel is created here, before any task message, so it exists before
    /// setWindowPanels adds the pooled panels.
    /// </summary>
    public void SetPanelSize(float width, float height)
    {
        if (PlayerInfo.Instance.userType > 1
            && !GameTableController.Instance.IsCoachingHistory
            && questionCreation == null)
        {
            questionCreation = PrefabHandler.Instance.getNewPrefab<CourseQuestionCreationWindow>(questionHolder, true);
        }

        Vector2 size = new Vector2(width, height);
        ViewUtils.SetSize(transform, size);

        // The holder's rect is read after a 0.1 s delay rather than at once, so the size set on
        // the line above can take effect first.
        Scene0Controller.Instance.CallAfterDelay(0.1f,
            () =>
            {
                if (questionCreation != null)
                {
                    questionCreation.SetPanelSize(questionHolder.rect.size, new Vector2(0, 0), true,
                        CourseQuestionCreationWindow.BottomPanelState.ShowBottomPanelWithExplanation);
                }
            });
    }

    /// <summary>
    /// Moves go to the creation panel while it is visible, otherwise to the visible answer window;
    /// completed panels do not receive recorded moves.
    /// </summary>
    public void RecordMove(List<string[]> recordList)
    {
        if (questionCreation != null && questionCreation.gameObject.activeSelf)
        {
            questionCreation.RecordMove(recordList);
        }
        else
        {
            CourseAnswerWindow courseAnswerWindow = getActiveAnswerWindow();

            if (courseAnswerWindow != null)
            {
                courseAnswerWindow.RecordMove(recordList);
            }
        }
    }

    /// <summary>
    /// False whenever this window is hidden, even if the last panel shown was a discussion.
    /// </summary>
    public bool IsDiscussionQuestion
    {
        get { return gameObject.activeSelf && isTaskDiscussion; }
    }

    /// <summary>
    /// Checks panels in a fixed order (creation, answer, completed) and stops only the first
    /// visible one.
    /// </summary>
    public void AutoStopMovePlay()
    {
        if (questionCreation != null && questionCreation.gameObject.activeSelf)
        {
            questionCreation.AutoStopMovePlay();
        }
        else
        {
            CourseAnswerWindow courseAnswerWindow = getActiveAnswerWindow();

            if (courseAnswerWindow != null)
            {
                courseAnswerWindow.AutoStopMovePlay();
            }
            else
            {
                CompletedTaskPanel completedTaskPanel = getActiveCompletedPanel();

                if (completedTaskPanel != null)
                {
                    completedTaskPanel.AutoStopMovePlay();
                }
            }
        }
    }

    public void OnSelectedSquareChange(Square square)
    {
        if (questionCreation != null && questionCreation.gameObject.activeSelf)
        {
            questionCreation.OnSelectedSquareChange(square);
        }
        else if (answerWindowList != null)
        {
            CourseAnswerWindow courseAnswerWindow = getActiveAnswerWindow();

            if (courseAnswerWindow != null)
            {
                courseAnswerWindow.OnSelectedSquareChange(square);
            }
        }
    }

    /// <summary>
    /// questionCreation is not null-checked here, so this is only valid for users who got a
    /// creation panel in SetPanelSize.
    /// </summary>
    public void AppendCourseQuestion(long fileID)
    {
        questionCreation.AppendCourseQuestion(fileID);
    }

    public void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        questionCreation.OnAppendCourseQuestionResponse(response);
    }

    /// <summary>
    /// preselect wraps the list view call because it may select a task and fire
    /// onTaskQuestionButtonSelect at once; buffered picks are replayed only after the new tasks
    /// exist, so HasTask can find them.
    /// </summary>
    public void OnAssignCoachingTask(AssignCoachingTask coachingTask)
    {
        clearCurrentQuestion();
        setWindowPanels(coachingTask.taskList.Count);
        preselect = true;
        questionListView.OnAssignCoachingTask(coachingTask, onTaskQuestionButtonSelect);
        preselect = false;
        flushPickList();
        setAddAndEditButton();

        resetCurrentQuestionObject();
    }

    /// <summary>
    /// Unlike OnAssignCoachingTask this neither creates panels nor sets preselect, so it relies on
    /// an earlier assign or reconnect having built the pools.
    /// </summary>
    public void OnAppendCoachingTask(AppendCoachingTask appendTask)
    {
        clearCurrentQuestion();

        questionListView.OnAppendCoachingTask(appendTask);
        flushPickList();
        setAddAndEditButton();

        resetCurrentQuestionObject();
    }

    /// <summary>
    /// Forces a list selection even if the creation panel is showing, so the new coach state is
    /// applied to the selected task.
    /// </summary>
    public void OnControllingCoachChange()
    {
        setAddAndEditButton();
        ReselectTheTask(true);
    }

    public int LatestTaskID
    {
        get { return questionListView.LatestTaskID; }
    }

    /// <summary>
    /// Each pick is replayed with addToList false, so a pick whose task is still unknown is dropped
    /// instead of being added to the list it is looping over; the list is then cleared.
    /// </summary>
    private void flushPickList()
    {
        foreach (PickTask pick in pickList)
        {
            OnPickTask(pick, false);
        }

        pickList.Clear();
    }

    /// <summary>
    /// A pick by this player selects the task locally; a pick by someone else updates the list view
    /// and, if that player's task is open in the visible completed panel, updates that panel too.
    /// Picks for unknown tasks are kept for flushPickList.
    /// </summary>
    public void OnPickTask(PickTask pick, bool addToList = true)
    {
        if (questionListView.HasTask(pick.taskID))
        {
            if (pick.pickedPlayer == PlayerInfo.Instance.playerId)
            {
                questionListView.SelectTaskID(pick.taskID, true);
            }
            else
            {
                OnlineCoachingPlayer opponent = questionListView.OnOthersPickTask(pick);

                if (opponent != null)
                {
                    CompletedTaskPanel completedPanel = getActiveCompletedPanel();

                    if (completedPanel != null && completedPanel.TaskID == pick.taskID)
                    {
                        completedPanel.OnRunningTaskOfAPlayer(opponent);
                    }
                }
            }
        }
        else if (addToList)
        {
            pickList.Add(pick);
        }
    }

    public void OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
    {
        OnlineCoachingPlayer opponent = questionListView.OnRunningTaskOfAPlayer(runningTask);
        CompletedTaskPanel completedPanel = getActiveCompletedPanel();

        if (completedPanel != null && completedPanel.TaskID == runningTask.taskID)
        {
            completedPanel.OnRunningTaskOfAPlayer(opponent);
        }
    }

    public void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
    {
        questionListView.OnMyTaskAnswersSave(myAnswers);
    }

    /// <summary>
    /// Slides back to the creation panel, but only while no task is running and a creation panel
    /// exists; during a coaching task it loads either an empty question or currentQuestion when
    /// that has data.
    /// </summary>
    public void OnShowTaskPanel(PGNLinkData currentQuestion = null)
    {
        Board.Instance.ShowPuzzleDescriptionInput = GameTableController.Instance.AmIControllingCoach;

        // Every pooled panel is added to the slide list so SlidePanels can place all of them while
        // the creation panel takes the visible slot.
        if (!IsTaskRunning && questionCreation != null)
        {
            List<Transform> panelList = new List<Transform>();
            panelList.Add(questionCreation.transform);

            if (answerWindowList != null)
            {
                foreach (CourseAnswerWindow answerWindow in answerWindowList)
                {
                    panelList.Add(answerWindow.transform);
                }
            }

            if (completedPanelList != null)
            {
                foreach (CompletedTaskPanel completedPanel in completedPanelList)
                {
                    panelList.Add(completedPanel.transform);
                }
            }

            isTaskDiscussion = false;
            ViewUtils.SlidePanels(panelList, questionCreation.transform, false, false, true);

            if (GameTableController.Instance.IsCoachingTask)
            {
                Board.Instance.ShowPuzzleDescriptionInput = false;

                if (currentQuestion == null || !currentQuestion.HasData)
                {
                    questionCreation.LoadQuestionOnEnable();
                }
                else
                {
                    questionCreation.LoadQuestionData(currentQuestion, true, null);
                }
            }
        }
    }

    /// <summary>
    /// The list view's selection callback. It moves a hidden answer window (for an unsolved task)
    /// or a hidden completed panel (for a discussion) into view, then loads the selected message
    /// into it.
    /// </summary>
    private void onTaskQuestionButtonSelect(int currentIndex, int newIndex, bool isReselect, BaseMessage selectedMessage)
    {
        // Picking the index already shown counts as index -1, so the slide below runs forward
        // unless preselect is set.
        if (currentIndex == newIndex)
        {
            currentIndex = -1;
        }

        historyButton.SetActive(true);
        questionsButton.SetActive(false);

        // Saves variations and stops auto-play before any panel changes, so work on the outgoing
        // task is kept.
        GameTableController.Instance.SaveAllVariations();
        GameTableController.Instance.AutoStopMovePlay();

        // With both pools of two and a creation panel, panelCount is 2 + 2 + 1 = 5.
        int panelCount = answerWindowList.Count + completedPanelList.Count + (questionCreation != null ? 1 : 0);
        Transform[] panelArray = new Transform[panelCount];
        // newIndex is reused below as the target slot: a forward slide puts the incoming panel
        // last, a backward slide puts it first, and the other panels fill the remaining slots in
        // order.
        bool isForward = !preselect && currentIndex < newIndex;
        newIndex = 0;
        int panelIndex = 1;

        // Example with 5 panels: forward gives a target slot of 4 and the others in slots 0 to 3;
        // backward gives target slot 0 and the others in slots 1 to 4.
        if (isForward)
        {
            newIndex = panelCount - 1;
            panelIndex = 0;
        }

        MonoBehaviour forwadPanel = null;

        // The first inactive panel of the matching kind is the one not on screen, so it can be
        // filled while the visible one slides out.
        if (selectedMessage is CoachingTaskMessage && answerWindowList != null)
        {
            foreach (CourseAnswerWindow answerWindow in answerWindowList)
            {
                if (!answerWindow.gameObject.activeSelf)
                {
                    forwadPanel = answerWindow;
                    panelArray[newIndex] = answerWindow.transform;
                    break;
                }
            }
        }
        else if (completedPanelList != null)
        {
            foreach (CompletedTaskPanel completedPanel in completedPanelList)
            {
                if (!completedPanel.gameObject.activeSelf)
                {
                    forwadPanel = completedPanel;
                    panelArray[newIndex] = completedPanel.transform;
                    break;
                }
            }
        }

        if (questionCreation != null)
        {
            panelArray[panelIndex++] = questionCreation.transform;
        }

        if (answerWindowList != null)
        {
            foreach (CourseAnswerWindow answerWindow in answerWindowList)
            {
                // The incoming panel is skipped here because it already holds the target slot;
                // this keeps the count of filled slots equal to panelCount.
                if (!answerWindow.Equals(forwadPanel))
                {
                    panelArray[panelIndex++] = answerWindow.transform;
                }
            }
        }

        if (completedPanelList != null)
        {
            foreach (CompletedTaskPanel completedPanel in completedPanelList)
            {
                if (!completedPanel.Equals(forwadPanel))
                {
                    panelArray[panelIndex++] = completedPanel.transform;
                }
            }
        }

        List<Transform> panelList = new List<Transform>();

        for (int i = 0; i < panelCount; i++)
        {
            panelList.Add(panelArray[i]);
        }

        // The slide is animated only for a real user selection, not for reselects or preselects.
        ViewUtils.SlidePanels(panelList, panelList[newIndex], !isReselect && !preselect, false, true);

        // The message type picks both the panel type and the isTaskDiscussion flag:
        // CoachingTaskMessage goes to an answer window, anything else is cast to TaskDiscussion
        // for a completed panel.
        if (selectedMessage is CoachingTaskMessage)
        {
            isTaskDiscussion = false;
            ((CourseAnswerWindow) forwadPanel).BoardIsReady((CoachingTaskMessage) selectedMessage);
        }
        else
        {
            isTaskDiscussion = true;
            ((CompletedTaskPanel) forwadPanel).SetData((TaskDiscussion) selectedMessage);
        }

        if (gameObject.activeSelf)
        {
            Board.Instance.ShowPuzzleDescriptionInput = false;
        }
    }

    /// <summary>
    /// The list view is updated first; the visible completed panel gets the request only when it
    /// shows the same task.
    /// </summary>
    public void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
    {
        questionListView.OnTryingTaskAnswerRequest(answerRequest);

        CompletedTaskPanel completedPanel = getActiveCompletedPanel();

        if (completedPanel != null && completedPanel.TaskID == answerRequest.taskID)
        {
            completedPanel.OnTryingTaskAnswerRequest(answerRequest);
        }
    }

    /// <summary>
    /// The answer window returns its updated answer list, which is sent on to the list view through
    /// OnMyTaskAnswersSave.
    /// </summary>
    public void OnTryingTaskAnswerResponse(TryingTaskAnswerResponse moveResponse)
    {
        CourseAnswerWindow answerWindow = getActiveAnswerWindow();

        if (answerWindow != null)
        {
            List<TaskAnswerVariation> myAnswers = answerWindow.OnTryingAnswerResponse(moveResponse.bestMove, moveResponse.isValid);
            OnMyTaskAnswersSave(myAnswers);
        }
    }

    /// <summary>
    /// Returns the first active pooled answer window or null; the slide logic keeps at most one
    /// panel visible, so the first match is the shown one.
    /// </summary>
    private CourseAnswerWindow getActiveAnswerWindow()
    {
        if (answerWindowList != null)
        {
            foreach (CourseAnswerWindow answerWindow in answerWindowList)
            {
                if (answerWindow.gameObject.activeSelf)
                {
                    return answerWindow;
                }
            }
        }

        return null;
    }

    private CompletedTaskPanel getActiveCompletedPanel()
    {
        if (completedPanelList != null)
        {
            foreach (CompletedTaskPanel panel in completedPanelList)
            {
                if (panel.gameObject.activeSelf)
                {
                    return panel;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Calls the creation panel's OnDisable directly so it can clean up before a reselect, even
    /// though the object itself stays active.
    /// </summary>
    public void PrepareTheReselect()
    {
        if (questionCreation != null && questionCreation.gameObject.activeSelf)
        {
            questionCreation.OnDisable();
        }
    }

    /// <summary>
    /// Unless forced, a visible creation panel just reloads its question; otherwise the list view
    /// fires the selection again with preselect set, so the slide is backward and not animated.
    /// </summary>
    public void ReselectTheTask(bool forceTaskSelect = false)
    {
        preselect = true;

        if (!forceTaskSelect && questionCreation != null && questionCreation.gameObject.activeSelf)
        {
            questionCreation.LoadQuestionOnEnable();
        }
        else
        {
            questionListView.ReselectTheTask();
        }

        preselect = false;
    }

    public void OnEndTaskResponse(EndTaskResponse endTask)
    {
        questionListView.OnEndTaskResponse(endTask);
    }

    /// <summary>
    /// When the list view reports success and nothing remains selected, the first task is selected,
    /// but only while this window is visible. On a false result a controlling coach goes back to
    /// the creation panel and other users leave the task session.
    /// </summary>
    public void OnDeleteTask(DeleteTask deleteTask)
    {
        bool deleteStatus = questionListView.OnDeleteTask(deleteTask);

        if (deleteStatus)
        {
            if (questionListView.SelectedTaskID < 1 && gameObject.activeSelf)
            {
                questionListView.SelectFirstQuestionButton();
            }
        }
        else
        {
            if (GameTableController.Instance.AmIControllingCoach)
            {
                OnShowTaskPanel();
            }
            else
            {
                TeamGameChat.Instance.OnExitTaskSession();
            }
        }
    }

    public void OnTaskDiscussion(TaskDiscussion discussion)
    {
        questionListView.OnTaskDiscussion(discussion);
    }

    /// <summary>
    /// The second argument is true only when this window is visible and the creation panel is not
    /// showing.
    /// </summary>
    public void OnStudentSubmittedTask(StudentSubmittedTask submittedTask)
    {
        questionListView.OnStudentSubmittedTask(submittedTask,
            gameObject.activeSelf &&
            (questionCreation == null || !questionCreation.gameObject.activeSelf));
    }

    /// <summary>
    /// Wraps the chat with the selected task and the session's coaching ID before sending it.
    /// </summary>
    public void OnSendTaskChat(OnlineCoachingChat chat)
    {
        OnlineCoachingTaskChat taskChat = new OnlineCoachingTaskChat
        {
            chat = chat,
            taskID = questionListView.SelectedTaskID,
            coachingID = GameTableController.Instance.CoachingID
        };

        MessageHandler.Instance.SendMessage(taskChat, true, 1);
    }

    public void OnTaskChat(OnlineCoachingTaskChat taskChat)
    {
        questionListView.OnTaskChat(taskChat);
        CompletedTaskPanel completedPanel = getActiveCompletedPanel();

        if (completedPanel != null && completedPanel.TaskID == taskChat.taskID)
        {
            completedPanel.OnTaskChat(taskChat);
        }
    }

    public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
    {
        questionListView.OnTaskDiscussionVariation(discussionVariation);
        CompletedTaskPanel completedPanel = getActiveCompletedPanel();

        if (completedPanel != null && completedPanel.TaskID == discussionVariation.taskID)
        {
            completedPanel.OnTaskDiscussionVariation(discussionVariation);
        }
    }

    public void SendTaskMoveSuggestion(int replyChatId, string moveNames, string moveNotations,
        int startingMoveNumber, bool isWhiteMove)
    {
        if (getActiveCompletedPanel() != null)
        {
            getActiveCompletedPanel().SendTaskMoveSuggestion(replyChatId, moveNames, moveNotations,
                startingMoveNumber, isWhiteMove);
        }
    }

    /// <summary>
    /// The creation panel is added first so panelList[0] is the slide target; the Questions button
    /// is shown so the user can return to the selected task.
    /// </summary>
    public void OnNewTaskCreateButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        List<Transform> panelList = new List<Transform>();
        panelList.Add(questionCreation.transform);

        foreach (CourseAnswerWindow answerWindow in answerWindowList)
        {
            panelList.Add(answerWindow.transform);
        }

        foreach (CompletedTaskPanel completedPanel in completedPanelList)
        {
            panelList.Add(completedPanel.transform);
        }

        isTaskDiscussion = false;

        historyButton.SetActive(false);
        questionsButton.SetActive(true);
        ViewUtils.SlidePanels(panelList, panelList[0], true, false, true);
        Board.Instance.ShowPuzzleDescriptionInput = true;
        questionCreation.LoadQuestionOnEnable();
    }

    /// <summary>
    /// Opens the shared PGN list popup on Layer2 and loads it with the tasks currently in the list
    /// view.
    /// </summary>
    public void OnTaskEditButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        PGNListPopup pgnListPopup =
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(PopupLayer.Instance.Layer2, true);
        pgnListPopup.showPopup(0f);
        pgnListPopup.SetDataForTask(questionListView.QuestionList);
    }

    public bool IsTaskRunning
    {
        get { return questionListView.IsTaskRunning; }
    }

    /// <summary>
    /// Falls back to None when no answer window is visible, such as while the creation panel or a
    /// discussion is showing.
    /// </summary>
    public MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get
        {
            CourseAnswerWindow answerWindow = getActiveAnswerWindow();

            if (answerWindow != null)
            {
                return answerWindow.GetCourseQuestionType;
            }

            return MessageDataConstants.CourseQuestionType.None;
        }
    }

    /// <summary>
    /// Falls back to Learn, not a None value, when no answer window is visible.
    /// </summary>
    public MessageDataConstants.GameQuestionType GetGameQuestionType
    {
        get
        {
            CourseAnswerWindow answerWindow = getActiveAnswerWindow();

            if (answerWindow != null)
            {
                return answerWindow.GetGameQuestionType;
            }

            return MessageDataConstants.GameQuestionType.Learn;
        }
    }

    public List<TaskDiscussion> RunningTaskDiscussionList
    {
        get { return questionListView.RunningTaskDiscussionList; }
    }

    public List<CoachingTaskMessage> RunningIncompleteQuestionList
    {
        get { return questionListView.RunningIncompleteQuestionList; }
    }

    public List<TaskDiscussion> OnExitTaskSession()
    {
        clearCurrentQuestion();

        return questionListView.OnExitTaskSession();
    }

    /// <summary>
    /// Returns true when the server's active task was found among the unsolved or completed tasks,
    /// or when no task was active (currentlyActiveTask 0 or less). Example: an active task of 7
    /// that is in neither list selects task ID 0 and returns false.
    /// </summary>
    public bool OnOnlineCoachingReconnect(OnCoachingReconnection reconnection)
    {
        // The task count is passed but not read by setWindowPanels, which builds the same pools
        // whatever the count.
        setWindowPanels(reconnection.unsolvedTaskList.Count + reconnection.completedTaskList.Count);
        setAddAndEditButton();
        preselect = true;
        questionListView.OnOnlineCoachingReconnect(reconnection, onTaskQuestionButtonSelect);
        bool loadController = false;

        if (reconnection.currentlyActiveTask > 0)
        {
            foreach (CoachingTaskMessage task in reconnection.unsolvedTaskList)
            {
                if (task.taskID == reconnection.currentlyActiveTask)
                {
                    loadController = true;
                    break;
                }
            }

            if (!loadController)
            {
                foreach (TaskDiscussion completedTask in reconnection.completedTaskList)
                {
                    if (completedTask.task.taskID == reconnection.currentlyActiveTask)
                    {
                        loadController = true;
                        break;
                    }
                }
            }

            questionListView.SelectTaskID(loadController ? reconnection.currentlyActiveTask : 0, false);
        }
        else
        {
            loadController = true;
            questionListView.SelectFirstQuestionButton();
        }

        preselect = false;

        return loadController;
    }

    /// <summary>
    /// Builds the pools once; later calls keep the existing panels. Completed panels here are
    /// marked as not history panels.
    /// </summary>
    private void setWindowPanels(int totalTaskCount)
    {
        if (answerWindowList == null)
        {
            answerWindowList = PrefabHandler.Instance.getPrefabList<CourseAnswerWindow>(2, panelHolder, false);
        }

        if (completedPanelList == null)
        {
            completedPanelList =
                PrefabHandler.Instance.getPrefabList<CompletedTaskPanel>(2, panelHolder, false);

            foreach (CompletedTaskPanel completedPanel in completedPanelList)
            {
                completedPanel.IsHistoryPanel = false;
            }
        }
    }

    /// <summary>
    /// Shows the edit and create buttons only to the controlling coach and sets the list view's
    /// horizontal insets to match: 60 on each side with the buttons shown, 5 without.
    /// </summary>
    private void setAddAndEditButton()
    {
        //question title area
        RectTransform questionScorllTransform = (RectTransform) questionListView.transform;

        if (!GameTableController.Instance.AmIControllingCoach)
        {
            editTaskButton.SetActive(false);
            createNewTaskButton.SetActive(false);

            questionScorllTransform.offsetMax = new Vector2(-5, questionScorllTransform.offsetMax.y);
            questionScorllTransform.offsetMin = new Vector2(5, questionScorllTransform.offsetMin.y);
        }
        else
        {
            editTaskButton.SetActive(true);
            createNewTaskButton.SetActive(true);

            questionScorllTransform.offsetMax = new Vector2(-60, questionScorllTransform.offsetMax.y);
            questionScorllTransform.offsetMin = new Vector2(60, questionScorllTransform.offsetMin.y);
        }
    }

    /// <summary>
    /// The creation panel answers when it is visible; otherwise the visible answer window does, and
    /// false is returned when neither is showing.
    /// </summary>
    public bool HasSelectedAboveFirstMove
    {
        get
        {
            if (questionCreation != null && questionCreation.gameObject.activeSelf)
            {
                return questionCreation.HasSelectedAboveFirstMove;
            }

            CourseAnswerWindow answerWindow = getActiveAnswerWindow();

            return answerWindow != null && answerWindow.HasSelectedAboveFirstMove;
        }
    }

    /// <summary>
    /// Only answer windows are checked; the creation and completed panels never count as unsaved
    /// here.
    /// </summary>
    public bool HasAnyUnsavedVariation
    {
        get
        {
            CourseAnswerWindow answerWindow = getActiveAnswerWindow();

            return answerWindow != null && answerWindow.HasAnyUnsavedVariation;
        }
    }

    public bool HasAnalysisMove
    {
        get
        {
            if (questionCreation != null && questionCreation.gameObject.activeSelf)
            {
                return questionCreation.HasAnalysisMove;
            }

            CourseAnswerWindow answerWindow = getActiveAnswerWindow();

            return answerWindow != null && answerWindow.HasAnalysisMove;
        }
    }

    /// <summary>
    /// Both helpers do nothing for users without a creation panel.
    /// </summary>
    private void clearCurrentQuestion()
    {
        if (questionCreation != null)
        {
            questionCreation.ClearQuestion();
        }
    }

    private void resetCurrentQuestionObject()
    {
        if (questionCreation != null)
        {
            questionCreation.ResetQuestionObject();
        }
    }
}
