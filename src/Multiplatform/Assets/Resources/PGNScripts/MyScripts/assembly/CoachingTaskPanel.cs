/*
 * Hosts the running-task question window and the task history panel, and slides between them
 * inside one container. Most members just forward coaching socket messages and queries to the
 * question window. ShowPanel slides the whole container on or off screen depending on whether a
 * coaching task is active, and switches the board between recording and analysis. Handlers that
 * need a stored CourseScoreCalculation message call themselves again every 0.1 seconds until that
 * message exists. A history response goes to the history panel, with the question window's
 * selection prepared before the update and restored after it.
 */
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;

public class CoachingTaskPanel : MonoBehaviour {
	[SerializeField]
	private List<Transform> panelList;
	[SerializeField]
	private TaskQuestionWindow taskQuestionWindow;
	[SerializeField]
	private CoachingTaskHistoryPanel historyPanel;
    [SerializeField]
    private RectTransform myTransform;

    /// <summary>
    /// Wires the two panels to each other: the question window's history button shows the history
    /// panel, and the history panel's task button shows the question window. Online coaching asks
    /// for history right away, and the question window is then shown without animation.
    /// </summary>
    private void Awake () {
		taskQuestionWindow.HistoryClickCallback = onHistoryPanelDisplay;
		historyPanel.TaskClickCallback = onTaskButtonDisplay;
		if (GameTableController.Instance.IsOnlineCoaching) {
			GameTableController.Instance.SendTaskHistoryRequest ();
		}
		onTaskButtonDisplay (false);
	}
    public void SetDimension(float xPos, float yPos, float width, float height)
    {
        ViewUtils.SetSize(transform, width, height);
        ViewUtils.SetPosition(transform, xPos, yPos);
        ViewUtils.SetSize(historyPanel.transform, width, height);
        taskQuestionWindow.SetPanelSize(width, height);
    }
    public void ShowPanel (bool animate, PGNLinkData currentQuestion) {
		bool isActive = GameTableController.Instance.IsCoachingTask;
		Board.Instance.IsAnalysis = !isActive;
		Board.Instance.IsRecording = isActive;
        float myWidth = myTransform.rect.width;
        // myWidth is read from the same rect, so halfMyWidth is always 0. With a width of 400, the
        // on-screen x is 0 and the off-screen x is 200 + 400 + 30 = 630.
        float halfMyWidth = (myWidth - myTransform.rect.width) * 0.5f;
		float normalPos = myWidth * 0.5f + myTransform.rect.width + 30f;
		float desiredPos = isActive?halfMyWidth:normalPos;
		// Without animation, the active state and position are set at once.
		if (!animate) {
			gameObject.SetActive (isActive);
			ViewUtils.SetXPos (myTransform, desiredPos);
		} else {
			// The animated path starts from the opposite position. When showing, the object is
			// activated before the 0.2 s tween so the slide-in is visible. When hiding, it is
			// deactivated only in onComplete, after the slide-out has finished.
			float startPoint = isActive?normalPos:halfMyWidth;
			ViewUtils.SetXPos (myTransform, startPoint);
			if (isActive) {
				gameObject.SetActive (true);
			}
			myTransform.DOLocalMoveX (desiredPos, 0.2f).onComplete = () => {
				if (!isActive) {
					gameObject.SetActive (false);
				}
			};
		}
		// In coaching-history mode the history panel is shown without animation. Otherwise the
		// question window is given the current question, which may be null.
		if (GameTableController.Instance.IsCoachingHistory) {
			onHistoryPanelDisplay (false);
		} else {
			taskQuestionWindow.OnShowTaskPanel (currentQuestion);
		}
		// Once the task panel is hidden, the controlling coach gets the puzzle description input
		// back on the board.
		if (!isActive && GameTableController.Instance.AmIControllingCoach) {
			Board.Instance.ShowPuzzleDescriptionInput = true;
		}
	}
	/// <summary>
	/// Parameterless overloads fit the callback properties set in Awake and always animate.
	/// </summary>
	private void onHistoryPanelDisplay () {
		onHistoryPanelDisplay (true);
	}
	private void onHistoryPanelDisplay (bool animate) {
		// Move playback stops before the panels switch, so a running replay does not carry on
		// behind the hidden panel.
		GameTableController.Instance.AutoStopMovePlay ();
		ViewUtils.SlidePanels (panelList, historyPanel.transform, animate, false);
		historyPanel.ReselectTheTask ();
	}
	private void onTaskButtonDisplay () {
		onTaskButtonDisplay (true);
	}
	private void onTaskButtonDisplay (bool animate) {
		GameTableController.Instance.AutoStopMovePlay ();
		ViewUtils.SlidePanels (panelList, taskQuestionWindow.transform, animate, false);
		// Reselection here passes false, the same value ShowPanel's history path and the history
		// response handler use after sliding.
		taskQuestionWindow.ReselectTheTask (false);
	}
	public void RecordMove (List<string []> recordList) {
		taskQuestionWindow.RecordMove (recordList);
	}
	public bool IsDiscussionQuestion {
		get {
			return taskQuestionWindow.IsDiscussionQuestion;
		}
	}
	/// <summary>
	/// Sends the stop to whichever panel is visible, judged by whether the question window is
	/// active.
	/// </summary>
	public void AutoStopMovePlay () {
		if (taskQuestionWindow.gameObject.activeSelf) {
			taskQuestionWindow.AutoStopMovePlay ();
		} else {
			historyPanel.AutoStopMovePlay ();
		}
	}

	public void OnSelectedSquareChange (Square square) {
		taskQuestionWindow.OnSelectedSquareChange (square);
	}
	public void AppendCourseQuestion (long fileID) {
		taskQuestionWindow.AppendCourseQuestion (fileID);
	}
	public void OnAppendCourseQuestionResponse (AppendCourseQuestionResponse response) {
		taskQuestionWindow.OnAppendCourseQuestionResponse (response);
	}

	public void OnAssignCoachingTask (AssignCoachingTask coachingTask) {
		taskQuestionWindow.OnAssignCoachingTask (coachingTask);
	}
	public void OnAppendCoachingTask (AppendCoachingTask appendTask) {
		taskQuestionWindow.OnAppendCoachingTask (appendTask);
	}
	public void OnControllingCoachChange () {
		taskQuestionWindow.OnControllingCoachChange ();
		// If control passes to someone else while no task is running, the stored
		// AssigningTaskPanel flag is cleared. The panel then slides on or off again with no
		// current question, based on IsCoachingTask.
		if (!GameTableController.Instance.AmIControllingCoach && !IsTaskRunning) {
			LocalStorageUtils.storeLocally ("AssigningTaskPanel", false);
			ShowPanel (true, null);
		}
	}

	public int LatestTaskID {
		get {
			// Reads the latest task ID from the running-task window during a task, and from the
			// history list otherwise.
			if (IsTaskRunning) {
				return taskQuestionWindow.LatestTaskID;
			} else {
				return historyPanel.LatestTaskID;
			}
		}
	}
	public void OnPickTask (PickTask pick) {
		taskQuestionWindow.OnPickTask (pick, true);
	}
	public void OnRunningTaskOfAPlayer (RunningTaskOfAPlayer runningTask) {
		taskQuestionWindow.OnRunningTaskOfAPlayer (runningTask);
	}

	public void OnMyTaskAnswersSave (List <TaskAnswerVariation> myAnswers) {
		taskQuestionWindow.OnMyTaskAnswersSave (myAnswers);
	}
	public void OnTryingTaskAnswerRequest (TryingTaskAnswerRequest answerRequest) {
		taskQuestionWindow.OnTryingTaskAnswerRequest (answerRequest);
	}
	public void OnTryingTaskAnswerResponse (TryingTaskAnswerResponse moveResponse) {
		taskQuestionWindow.OnTryingTaskAnswerResponse (moveResponse);
	}
	public void OnEndTaskResponse (EndTaskResponse endTask) {
		taskQuestionWindow.OnEndTaskResponse (endTask);
	}
	public void OnDeleteTask (DeleteTask deleteTask) {
		taskQuestionWindow.OnDeleteTask (deleteTask);
	}
	public void OnTaskDiscussion (TaskDiscussion discussion) {
		taskQuestionWindow.OnTaskDiscussion (discussion);
	}
	public void OnStudentSubmittedTask (StudentSubmittedTask submittedTask) {
		taskQuestionWindow.OnStudentSubmittedTask (submittedTask);
	}
	public void OnSendTaskChat (OnlineCoachingChat chat) {
		taskQuestionWindow.OnSendTaskChat (chat);
	}
	public void OnTaskChat (OnlineCoachingTaskChat taskChat) {
		taskQuestionWindow.OnTaskChat (taskChat);
	}
	public void OnTaskDiscussionVariation (TaskDiscussionVariation discussionVariation) {
		taskQuestionWindow.OnTaskDiscussionVariation (discussionVariation);
	}
	public void SendTaskMoveSuggestion (int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove) {
		taskQuestionWindow.SendTaskMoveSuggestion (replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
	}
	public void OnTaskHistoryResponse (TaskHistoryResponse historyResponse) {
		// Until the CourseScoreCalculation message is stored, the same call is rescheduled every
		// 0.1 s with the captured argument. There is no limit on retries.
		if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation> () == null) {
			Scene0Controller.Instance.CallAfterDelay (0.1f, () => {
				OnTaskHistoryResponse(historyResponse);
			});
		} else {
			// Counts as active only when both this panel and the question window are visible. Only
			// then is the question window's selection prepared before the history list is rebuilt
			// and reselected afterwards.
			bool isActive = gameObject.activeSelf && taskQuestionWindow.gameObject.activeSelf;
			if (isActive) {
				taskQuestionWindow.PrepareTheReselect ();
			}
			historyPanel.OnTaskHistoryResponse (historyResponse);
			if (isActive) {
				taskQuestionWindow.ReselectTheTask (false);
			}
		}
	}

	public bool IsTaskRunning {
		get {
			return taskQuestionWindow.IsTaskRunning;
		}
	}
	public MessageDataConstants.CourseQuestionType GetCourseQuestionType {
		get {
			return taskQuestionWindow.GetCourseQuestionType;
		}
	}
	public MessageDataConstants.GameQuestionType GetGameQuestionType {
		get {
			return taskQuestionWindow.GetGameQuestionType;
		}
	}
	public List<TaskDiscussion> RunningTaskDiscussionList {
		get {
			return taskQuestionWindow.RunningTaskDiscussionList;
		}
	}
	public List <CoachingTaskMessage> RunningIncompleteQuestionList {
		get {
			return taskQuestionWindow.RunningIncompleteQuestionList;
		}
	}
	public bool HasAnyUnsavedVariation {
		get {
			return taskQuestionWindow.HasAnyUnsavedVariation;
		}
	}
	public bool HasSelectedAboveFirstMove {
		get {
			return taskQuestionWindow.HasSelectedAboveFirstMove;
		}
	}
	public bool HasAnalysisMove {
		get {
			return taskQuestionWindow.HasAnalysisMove;
		}
	}

	public void OnOnlineCoachingReconnect (OnCoachingReconnection reconnection) {
		if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation> () == null) {
			Scene0Controller.Instance.CallAfterDelay (0.1f, () => {
				OnOnlineCoachingReconnect(reconnection);
			});
		} else {
			// If the question window does not take the reconnection (it returns false), the
			// history panel is shown at once and the server's currently active task is queued for
			// selection there.
			if (!taskQuestionWindow.OnOnlineCoachingReconnect (reconnection)) {
				onHistoryPanelDisplay (false);
				historyPanel.OnPreselectTask (reconnection.currentlyActiveTask);
			}
		}
	}

	public void OnCoachingHistoryViewResponse (TaskHistoryResponse taskHistory) {
		if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation> () == null) {
			Scene0Controller.Instance.CallAfterDelay (0.1f, () => {
				OnCoachingHistoryViewResponse(taskHistory);
			});
		} else {
			// The history panel slides in without animation before it switches to its history-only
			// layout.
			onHistoryPanelDisplay (false);
			historyPanel.OnCoachingHistoryViewResponse (taskHistory);
		}
	}

	public void OnExitTaskSession () {
		// Tasks collected by the question window when the session ends are added to the history
		// panel, or a fresh history request is sent if none is loaded yet.
		List<TaskDiscussion> taskList = taskQuestionWindow.OnExitTaskSession ();
		historyPanel.OnExitTaskSession (taskList);
	}
}
