/*
 * Shows the history of completed coaching tasks. A question list view decides which task is
 * selected, and two CompletedTaskPanel instances take turns: the newly selected task loads into
 * one while the other slides out. The history response is stored and handed to the list view along
 * with a selection callback. Tasks from later sessions are appended to the stored response instead
 * of being requested again. A task ID queued by OnPreselectTask is used once by the next
 * ReselectTheTask while a coaching task is active.
 */
using Messages;
using CommonLib;
using System.Collections.Generic;
using UnityEngine;

public class CoachingTaskHistoryPanel : MonoBehaviour {
	[SerializeField]
	private GameObject taskButton;
	[SerializeField]
	private RectTransform panelHolder;
	[SerializeField]
	private TaskQuestionListView questionListView;
	/// <summary>
	/// Both panels are created on the first history response and swapped on every selection change,
	/// so one always shows the current task and the other keeps the previous one for the slide.
	/// </summary>
	private CompletedTaskPanel activeCompletedPanel, inactiveCompletedPanel;
	private TaskHistoryResponse historyResponse;
	/// <summary>
	/// True only while OnTaskHistoryResponse runs, so any selection callback fired in that window
	/// slides panels without animation.
	/// </summary>
	private bool preselect;
	/// <summary>
	/// Zero means nothing is queued; only a positive ID is used, and it is cleared after one use.
	/// </summary>
	private int preselectTaskID;
	public CommonUtils.GenericCallback TaskClickCallback {
		get;
		set;
	}
	public void OnClickTaskButton () {
		AudioObject.Instance.PlayButtonClick();
		if (TaskClickCallback != null) {
			TaskClickCallback ();
		}
	}
	public void OnTaskHistoryResponse (TaskHistoryResponse historyResponse) {
		this.historyResponse = historyResponse;
		if (activeCompletedPanel == null) {
			// Two instances are requested under panelHolder, and the code indexes both [0] and
			// [1]. Each is marked as a history panel so it hides its text entry.
			List<CompletedTaskPanel> panelList = PrefabHandler.Instance.getPrefabList <CompletedTaskPanel>(2, panelHolder);
			activeCompletedPanel = panelList[0];
			inactiveCompletedPanel = panelList[1];
			foreach (CompletedTaskPanel taskPanel in panelList) {
				taskPanel.IsHistoryPanel = true;
			}
		}
		preselect = true;
		questionListView.OnTaskHistory (this.historyResponse, onTaskQuestionButtonSelect);
		if (GameTableController.Instance.IsCoachingTask) {
			questionListView.ReselectTheTask ();
		}
		preselect = false;
	}
	public void ReselectTheTask () {
		if (GameTableController.Instance.IsCoachingTask) {
			if (preselectTaskID >0) {
				questionListView.SelectTaskID(preselectTaskID, false);
				preselectTaskID = 0;
			}
			else {
				questionListView.ReselectTheTask ();
			}
		}
	}
	public void OnPreselectTask (int taskID) {
		preselectTaskID = taskID;
		if (GameTableController.Instance.IsCoachingTask) {
			ReselectTheTask ();
		}
	}
	/// <summary>
	/// Selection callback from the list view; the two indexes give the direction of the change, and
	/// the message is cast to TaskDiscussion.
	/// </summary>
	private void onTaskQuestionButtonSelect (int currentIndex, int newIndex, bool isReselect, BaseMessage selectedMessage) {
		GameTableController.Instance.AutoStopMovePlay ();
		// If the same index is reselected, panels are not swapped; only playback stops and the
		// puzzle description input is hidden.
		if (currentIndex != newIndex) {
			List <Transform> panelList = new List<Transform> ();
			CompletedTaskPanel tempPanel = activeCompletedPanel;
			activeCompletedPanel = inactiveCompletedPanel;
			inactiveCompletedPanel = tempPanel;
			activeCompletedPanel.SetData ((TaskDiscussion)selectedMessage);
			// Going forward, for example from index 2 to 5, the old panel is listed before the new
			// one. Going back, from 5 to 2, the order is reversed, so the slide runs the other
			// way.
			if (currentIndex < newIndex) {
				panelList.Add (inactiveCompletedPanel.transform);
				panelList.Add (activeCompletedPanel.transform);
			} else {
				panelList.Add (activeCompletedPanel.transform);
				panelList.Add (inactiveCompletedPanel.transform);
			}
			ViewUtils.SlidePanels (panelList, activeCompletedPanel.transform, !preselect, false);
		}
		if (gameObject.activeSelf) {
			Board.Instance.ShowPuzzleDescriptionInput = false;
		}
	}
	public void OnExitTaskSession (List<TaskDiscussion> taskList) {
		// When history is already loaded, new tasks are added both to the stored response and to
		// the list view. Otherwise the full history is requested.
		if (historyResponse != null) {
			foreach (TaskDiscussion discussion in taskList) {
				historyResponse.taskList.Add (discussion);
			}
			questionListView.AppendTaskHistory (taskList);
		} else {
			GameTableController.Instance.SendTaskHistoryRequest ();
		}
	}

	public void OnCoachingHistoryViewResponse (TaskHistoryResponse taskHistory) {
		// The history-only view hides the task button and sets the left offsets of the panel
		// holder and the list to zero.
		taskButton.SetActive (false);
		panelHolder.offsetMin = new Vector2 (0, panelHolder.offsetMin.y);
		RectTransform rectDiscussionHolderPanel = (RectTransform)questionListView.transform;
		rectDiscussionHolderPanel.offsetMin = new Vector2 (0, rectDiscussionHolderPanel.offsetMin.y);
		OnTaskHistoryResponse (taskHistory);
	}
	public int LatestTaskID {
		get {
			return questionListView.LatestTaskID;
		}
	}
	public void AutoStopMovePlay () {
		if (activeCompletedPanel != null) {
			activeCompletedPanel.AutoStopMovePlay ();
		}
	}
}
