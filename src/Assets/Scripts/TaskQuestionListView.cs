/*
 * Keeps a scrolling pool of TaskQuestionButton views in step with coaching-task messages:
 * assignment, append, reconnection, history, end-of-task results, deletions, discussions,
 * submissions, chat and picks. Most handlers find a button by TaskID and push new data into it.
 * When there are more tasks than buttons, the pool grows by cloning the first button; buttons left
 * without a task are cleared with ClearTask instead of being destroyed. Every selection goes
 * through onTaskQuestionButtonSelect. It moves the IsSelected flags, sets
 * GameTableController.Instance.CourseQuestion, reports to the callback stored by
 * OnAssignCoachingTask, OnOnlineCoachingReconnect or OnTaskHistory, and animates the scroll
 * content to the chosen button.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class TaskQuestionListView : MonoBehaviour
{
    /// <summary>
    /// currentIndex and newIndex are positions in questionButtonList, with -1 meaning none.
    /// isReselect is true when the chosen button was already selected. selectedMessage is either a
    /// TaskDiscussion or a CoachingTaskMessage.
    /// </summary>
    public delegate void TaskQuestionSelectCallback(int currentIndex, int newIndex, bool isReselect, BaseMessage selectedMessage);
    [SerializeField]
    private RectTransform questionListParent = null;
    [SerializeField]
    private ScrollRect scrollRect = null;

    [SerializeField]
    private RectTransform contentPanel = null;
    [SerializeField]
    private List<TaskQuestionButton> questionButtonList = null;
    [SerializeField]
    private TextMeshProUGUI emptyListMessage = null;

    /// <summary>
    /// Held until replaced. While it is null, selections still move the IsSelected flags but
    /// nothing is reported.
    /// </summary>
    TaskQuestionSelectCallback questionSelectCallback = null;

    public void OnAssignCoachingTask(AssignCoachingTask coachingTask, TaskQuestionSelectCallback questionSelectCallback)
	{
		this.questionSelectCallback = questionSelectCallback;
		// The first question is selected automatically only when none of the tasks is assigned to
		// this player.
		if(!prepareQuestionList(questionButtonList, coachingTask.taskList))
		{
			SelectFirstQuestionButton();
		}
	}

	public void OnAppendCoachingTask(AppendCoachingTask appendTask)
	{
		// Inactive buttons are reused for the appended tasks. Moving each one to the last sibling
		// places the new tasks after the ones already shown in layout order.
		List<TaskQuestionButton> inActiveList = new List<TaskQuestionButton>();
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(!button.gameObject.activeSelf)
			{
				inActiveList.Add(button);
				button.transform.SetAsLastSibling();
			}
		}
		// The assignment result is ignored here; selection depends only on the coach check below.
		prepareQuestionList(inActiveList, appendTask.taskList);
		// Only the controlling coach re-fires the selection, which reports either the
		// still-selected button or the first one.
		if(GameTableController.Instance.AmIControllingCoach)
		{
			ReselectTheTask();
		}
		
		// Pluralises the message, e.g. 1 gives "1 more question added." and 3 gives "3 more
		// questions added."
		Toast.Instance.ShowToast((appendTask.taskList.Count).ToString() + " more question" + (appendTask.taskList.Count > 1? "s": "") + " added.", 2, Toast.DisplayPosition.Middle);
	}

	/// <returns>Return true if MY questions are available and user does not need to request for assistance.</returns>
	bool prepareQuestionList(List<TaskQuestionButton> viewList, List<CoachingTaskMessage> taskList)
    {
		// Fills the given views in taskID order. Tasks assigned to this player are shown as
		// questions; all others are wrapped in a TaskDiscussion. Example: 5 tasks and 3 views fill
		// views 0-2 and clone two new buttons for tasks 3 and 4. With 2 tasks and 3 views, view 2
		// is cleared.
		emptyListMessage.text = "";
		bool isAnyQuestionAssigned = false;
        int questionCount = taskList.Count;
        int buttonCount = viewList.Count;
        int maxCount = questionCount < buttonCount? questionCount: buttonCount;
		// Sorts the caller's list in place.
		taskList.Sort(sortQuestions);
		for(int i = 0; i < maxCount; i++)
        {
            
			if(taskList[i].assignedUsers.Contains(PlayerInfo.Instance.playerId))
			{
				isAnyQuestionAssigned = true;
				viewList[i].SetData(taskList[i], onTaskQuestionButtonSelect);
			}
			else
			{
				viewList[i].SetData(createTaskDiscussion(taskList[i]), onTaskQuestionButtonSelect);
			}
        }

        for(int i = buttonCount; i < questionCount; i++)
        {
            // Clones are always made from the pool's template and added to the pool, even when
            // viewList is a separate subset. New tasks therefore land in questionButtonList while
            // the loop bounds come from viewList.
            TaskQuestionButton button = UnityEngine.Object.Instantiate(questionButtonList[0], questionButtonList[0].transform.parent, false);
            if(taskList[i].assignedUsers.Contains(PlayerInfo.Instance.playerId))
			{
				isAnyQuestionAssigned = true;
                button.SetData(taskList[i], onTaskQuestionButtonSelect);
			}
			else
			{
                button.SetData(createTaskDiscussion(taskList[i]), onTaskQuestionButtonSelect);
            }
            questionButtonList.Add(button);
        }
        // Views beyond the task count are emptied rather than removed, so they can be reused
        // later.
        for(int i = questionCount; i < buttonCount; i++)
        {   
            viewList[i].ClearTask();
        }
		return isAnyQuestionAssigned;
    }

	TaskDiscussion createTaskDiscussion(CoachingTaskMessage coachingTask)
	{
		TaskDiscussion taskDiscussion = new TaskDiscussion();
		taskDiscussion.task = coachingTask;
		return taskDiscussion;
	}

	/// <summary>
	/// Returns the largest TaskID in the pool, or 0 when the pool is empty or no TaskID is
	/// positive.
	/// </summary>
	public int LatestTaskID{
		get{
			int lastestID = 0;
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskID > lastestID)
					lastestID = button.TaskID;
			}
			return lastestID;
		}
	}
	/// <summary>
	/// Each matching TaskDiscussion replaces its button's data and is removed from the message's
	/// own list. The break right after Remove stops the inner enumeration, so the changed list is
	/// never iterated again. A selected button is re-selected so the callback receives the updated
	/// discussion.
	/// </summary>
	public void OnEndTaskResponse(EndTaskResponse endTask)
	{
		if(questionButtonList != null)
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				foreach(TaskDiscussion td in endTask.taskList)
				{
					if(td.task.taskID == button.TaskID)
					{
						button.SetData(td, onTaskQuestionButtonSelect);
						endTask.taskList.Remove(td);
						if(button.IsSelected)
							onTaskQuestionButtonSelect(button);
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Removes each matched ID from deleteTask.taskIDList, mutating the message. The result is true
	/// when any button still has a positive TaskID, and false when the pool is null. The scan stops
	/// early once all IDs are consumed and one remaining task has been seen.
	/// </summary>
	public bool OnDeleteTask(DeleteTask deleteTask)
	{
		bool isAnyTaskAvailable = false;
		if(questionButtonList != null)
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(deleteTask.taskIDList.Contains(button.TaskID))
				{
					deleteTask.taskIDList.Remove(button.TaskID);
					button.ClearTask();
				}
				if(button.TaskID > 0)
				{
					isAnyTaskAvailable = true;
					// No need to cound the remaining available tasks.
					if(deleteTask.taskIDList.Count == 0)
						break;
				}
			}
		}
		return isAnyTaskAvailable;
	}

	/// <summary>
	/// True if some button holds a task (TaskID &gt; 0) that is not in discussion form.
	/// </summary>
	public bool HasAnyUnsolvedQuestion
	{
		get
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskID > 0 && !button.IsDiscussion)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Uses the SetData overload without a callback. A selected button is re-selected so its new
	/// data is reported.
	/// </summary>
	public void OnTaskDiscussion(TaskDiscussion discussion)
	{
		if(questionButtonList != null)
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskID == discussion.task.taskID)
				{
					button.SetData(discussion);
					if(button.IsSelected)
						onTaskQuestionButtonSelect(button);
					break;
				}
			}
		}
	}

	public void OnStudentSubmittedTask(StudentSubmittedTask submittedTask, bool reselect)
	{
		if(questionButtonList != null)
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskID == submittedTask.taskID)
				{
					// The submitter's record takes the submitted results. Every other participant
					// still trying has the milliseconds since receivedTime added to timeTaken.
					// Example: a receivedTime 2 s ago is 20,000,000 ticks, divided by 10,000 ticks
					// per ms gives +2000 ms.
					foreach(OnlineCoachingPlayer player in button.TaskDiscussion.participants)
					{
						// if it is the player who submitted the solution.
						if(player.playerId == submittedTask.solution.playerId)
						{
							player.status = (int)PlayerTaskStatus.completed;
							player.myScore = submittedTask.solution.myScore;
							player.timeTaken = submittedTask.solution.timeTaken;
							player.wrongAttempts = submittedTask.solution.wrongAttempts;
							player.submittedVariations = submittedTask.solution.submittedVariations;
						}
						else if(player.status == (int)PlayerTaskStatus.trying)
						{
							long nowTicks = DateTime.UtcNow.Ticks;
							player.timeTaken += (nowTicks - player.receivedTime)/TimeSpan.TicksPerMillisecond;
							// Resetting receivedTime to now keeps the next submission from
							// counting the same interval again.
							player.receivedTime = nowTicks;
						}
					}
					// Re-applies the edited discussion so the button shows the new participant
					// data.
					button.SetData(button.TaskDiscussion);
					if(reselect && button.IsSelected)
						onTaskQuestionButtonSelect(button);
					
					break;
				}
			}
		}
	}

	/// <summary>
	/// Forwards the chat to the first button with the matching taskID and ignores the rest.
	/// </summary>
	public void OnTaskChat(OnlineCoachingTaskChat taskChat)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == taskChat.taskID)
			{
				button.OnTaskChat(taskChat);
				break;
			}
		}
	}

	public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
	{	
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == discussionVariation.taskID)
			{
				button.OnTaskDiscussionVariation(discussionVariation);
				break;
			}
		}
	}

	/// <summary>
	/// Returns whatever the matching button reports, or null when no button holds that taskID.
	/// </summary>
	public OnlineCoachingPlayer OnOthersPickTask(PickTask pick)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == pick.taskID)
			{
				return button.OnOthersPickTask(pick);
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup as OnOthersPickTask, returning null when the taskID is not in the pool.
	/// </summary>
	public OnlineCoachingPlayer OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == runningTask.taskID)
			{
				return button.OnRunningTaskOfAPlayer(runningTask);
			}
		}
		return null;

	}

	/// <summary>
	/// Applies the answers to every selected button, not only the first.
	/// </summary>
	public void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.IsSelected)
			{
				button.OnMyTaskAnswersSave(myAnswers);
			}
		}
	}
	
	public void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == answerRequest.taskID)
			{
				button.OnTryingTaskAnswerRequest(answerRequest);
				break;
			}
		}
	}

	/// <summary>
	/// Collects every non-null discussion before clearing the whole pool. The returned list is all
	/// that survives the exit.
	/// </summary>
	public List<TaskDiscussion> OnExitTaskSession()
	{
		List<TaskDiscussion> discussions = new List<TaskDiscussion>();
		if(questionButtonList != null)
		{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskDiscussion != null)
				{
					discussions.Add(button.TaskDiscussion);
				}
				button.ClearTask();
			}
		}
		return discussions;
	}

	/// <summary>
	/// True as soon as any button holds a TaskQuestion, whether or not it is a discussion.
	/// </summary>
	public bool IsTaskRunning
	{
		get{
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.TaskQuestion != null)
				{
					return true;
				}
			}
			return false;
		}
	}

	public List<TaskDiscussion> RunningTaskDiscussionList
	{
		get{
			List<TaskDiscussion> discussions = new List<TaskDiscussion>();
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(button.IsDiscussion)
				{
					discussions.Add(button.TaskDiscussion);
				}
			}
			return discussions;
		}
	}

	/// <summary>
	/// Returns questions that are held but not yet in discussion form, in pool order.
	/// </summary>
	public List<CoachingTaskMessage> RunningIncompleteQuestionList
	{
		get{
			List<CoachingTaskMessage> questionList = new List<CoachingTaskMessage>();
			foreach(TaskQuestionButton button in questionButtonList)
			{
				if(!button.IsDiscussion && button.TaskQuestion != null)
				{
					questionList.Add(button.TaskQuestion);
				}
			}
			return questionList;
		}
	}
	/// <summary>
	/// Merges completed discussions and unsolved questions into one list sorted by taskID. Each
	/// item's type picks the SetData overload; no assignment check is made and nothing is selected.
	/// </summary>
	public void OnOnlineCoachingReconnect(OnCoachingReconnection reconnection, TaskQuestionSelectCallback questionSelectCallback)
	{	
		emptyListMessage.text = "";
		this.questionSelectCallback = questionSelectCallback;
        int questionCount = reconnection.completedTaskList.Count + reconnection.unsolvedTaskList.Count;
        int buttonCount = questionButtonList.Count;
        int maxCount = questionCount < buttonCount? questionCount: buttonCount;
		List<BaseMessage> questionList = new List<BaseMessage>();
		foreach(TaskDiscussion td in reconnection.completedTaskList)
		{
			questionList.Add(td);
		}
		foreach(CoachingTaskMessage td in reconnection.unsolvedTaskList)
		{
			questionList.Add(td);
		}
		questionList.Sort(sortQuestions);
		for(int i = 0; i < maxCount; i++)
        {
            
			if(questionList[i] is TaskDiscussion)
			{
				questionButtonList[i].SetData((TaskDiscussion)questionList[i], onTaskQuestionButtonSelect);
			}
			else
			{
				questionButtonList[i].SetData((CoachingTaskMessage)questionList[i], onTaskQuestionButtonSelect);
			}
        }

        for(int i = buttonCount; i < questionCount; i++)
        {
            
            // The clone is added before indexing. Since buttonCount equalled the pool size, index
            // i is exactly the new clone.
            questionButtonList.Add(UnityEngine.Object.Instantiate(questionButtonList[0], questionButtonList[0].transform.parent, false));
			if(questionList[i] is TaskDiscussion)
			{
				questionButtonList[i].SetData((TaskDiscussion)questionList[i], onTaskQuestionButtonSelect);
			}
			else
			{
				questionButtonList[i].SetData((CoachingTaskMessage)questionList[i], onTaskQuestionButtonSelect);
			}
        }
        for(int i = questionCount; i < buttonCount; i++)
        {   
            questionButtonList[i].ClearTask();
        }
	}

	/// <summary>
	/// Ascending comparator on taskID. Any message that is not a TaskDiscussion is cast to
	/// CoachingTaskMessage. Example: IDs 7 and 3 give 7.CompareTo(3) &gt; 0, so 3 sorts first.
	/// </summary>
	int sortQuestions(BaseMessage q1, BaseMessage q2)
	{
		int i1;
		if(q1 is TaskDiscussion)
		{
			i1 = ((TaskDiscussion)q1).task.taskID;
		}
		else
		{
			i1 = ((CoachingTaskMessage)q1).taskID;
		}
		int i2;
		if(q2 is TaskDiscussion)
		{
			i2 = ((TaskDiscussion)q2).task.taskID;
		}
		else
		{
			i2 = ((CoachingTaskMessage)q2).taskID;
		}
		return i1.CompareTo(i2);
	}
	/// <summary>
	/// History tasks are shown in the order received, without sorting.
	/// </summary>
	public void OnTaskHistory(TaskHistoryResponse historyResponse, TaskQuestionSelectCallback questionSelectCallback)
    {
        this.questionSelectCallback = questionSelectCallback;
        setHistoryViewList(questionButtonList, historyResponse.taskList);
		setEmptyMessage();
    }

    public void AppendTaskHistory(List<TaskDiscussion> taskList)
    {
        List<TaskQuestionButton> inActiveList = new List<TaskQuestionButton>();
        foreach(TaskQuestionButton button in questionButtonList)
        {
            if(!button.gameObject.activeSelf)
            {
                button.transform.SetAsLastSibling();
                inActiveList.Add(button);
            }
        }
        setHistoryViewList(inActiveList, taskList);
        setEmptyMessage();
    }

    /// <summary>
    /// Clears the message if any active button holds a task. Otherwise the text depends on the
    /// role: history viewer (worded by whether userType ranks above coach), controlling coach,
    /// other online coach, or student.
    /// </summary>
    void setEmptyMessage()
    {
        bool hasData = false;
        foreach(TaskQuestionButton button in questionButtonList)
        {
            if(button.TaskID > 0 && button.gameObject.activeSelf)
            {
                hasData = true;
                break;
            }
        }
        if(hasData)
        {
            emptyListMessage.text = "";
        }
        else
        {
			if(GameTableController.Instance.IsCoachingHistory)
			{
				if(PlayerInfo.Instance.userType > (int)PlayerType.coach)
				{
					emptyListMessage.text = "No questions were assigned in this session.";
				}
				else
				{
					emptyListMessage.text = "Your coach did not assign any question in this session.";
				}
			}
			else if(GameTableController.Instance.AmIControllingCoach)
			{
				emptyListMessage.text = "You have not assigned any questions. Please assign some questions to see the history.";
			}
			else if(GameTableController.Instance.AmIOnlineCoach)
			{
				BasePlayer player = SQLConnection.Instance.GetPlayer(GameTableController.Instance.ControllingCoachID);
				// "#0" is replaced by the controlling coach's name, or by an empty string when
				// that player is not found.
				emptyListMessage.text = "The coach #0 has not assigned any questions yet. You can either request #0 or take control to assign by yourself.".Replace("#0", player != null? player.name: "");
			}
			else
            {
                emptyListMessage.text = "Your coach has not assigned any questions. Please wait till your coach assigns.";
            }
        }
    }

	/// <summary>
	/// Same fill, grow and clear pattern as prepareQuestionList, but for TaskDiscussion items only.
	/// </summary>
	void setHistoryViewList(List<TaskQuestionButton> viewList, List<TaskDiscussion> taskList)
    {
		int questionCount = taskList.Count;
        int buttonCount = viewList.Count;
        int maxCount = questionCount < buttonCount? questionCount: buttonCount;
        for(int i = 0; i < maxCount; i++)
        {
            viewList[i].SetData(taskList[i], onTaskQuestionButtonSelect);
        }

        for(int i = buttonCount; i < questionCount; i++)
        {
            TaskQuestionButton button = UnityEngine.Object.Instantiate(questionButtonList[0], questionButtonList[0].transform.parent, false);
			
            button.SetData(taskList[i], onTaskQuestionButtonSelect);
            questionButtonList.Add(button);
        }
        for(int i = questionCount; i < buttonCount; i++)
        {   
            viewList[i].ClearTask();
        }
    }

	/// <summary>
	/// Picks the first button in pool order whose TaskID is 0 or more.
	/// </summary>
	public void SelectFirstQuestionButton()
    {
        foreach(TaskQuestionButton button in questionButtonList)
        {
			if(button.TaskID > -1)
			{
				button.SelectQuestion();
				break;
			}
        }
    }

    /// <summary>
    /// Re-fires selection on the selected button, or falls back to the first button when none is
    /// selected.
    /// </summary>
    public void ReselectTheTask()
    {
        foreach(TaskQuestionButton button in questionButtonList)
        {
            if(button.IsSelected)
            {
                button.SelectQuestion();
                return;
            }
        }
        SelectFirstQuestionButton();
    }

    /// <summary>
    /// With a positive taskID, selects the matching button. On auto-pick it also turns a pending
    /// own solution into trying, creating the solution record first if it is null, and refreshes
    /// the button. An unknown or non-positive ID selects the first button instead.
    /// </summary>
    public void SelectTaskID(int taskID, bool isAutoPick)
    {
		if(questionButtonList != null)
		{
			bool found = false;
			if(taskID > 0)
			{
				foreach(TaskQuestionButton button in questionButtonList)
				{
					if(button.TaskID == taskID)
					{
						onTaskQuestionButtonSelect(button);
						if(isAutoPick)
						{
							if(button.TaskQuestion.mySolution == null)
							{
								button.TaskQuestion.mySolution = new OnlineCoachingPlayer();
							}
							if(button.TaskQuestion.mySolution.status == (int)PlayerTaskStatus.pending)
							{
								button.TaskQuestion.mySolution.status = (int)PlayerTaskStatus.trying;
							}
							button.SetData(button.TaskQuestion);
						}
						found = true;
						break;
					}
				}
			}
			if(!found)
			{
				SelectFirstQuestionButton();
			}
		}
    }

	void onTaskQuestionButtonSelect(object selectedButton)
    {
        int currentIndex = -1;
        int newIndex = -1;
        TaskQuestionButton button = (TaskQuestionButton)selectedButton;
        // Read before any flags change, so it reflects the state before this selection.
        bool isReselect = button.IsSelected;

        int buttonCount = questionButtonList.Count;
        for(int i = 0; i < buttonCount; i++)
        {
            // Only buttons holding a task take part in selection, so cleared buttons never report
            // an index. Example: button 2 selected, then button 4 tapped, gives currentIndex 2,
            // newIndex 4, isReselect false.
            if(questionButtonList[i].TaskID > 0) // It is a valid question.
            {
                if(button.Equals(questionButtonList[i]))
                {
                    newIndex = i;
                    questionButtonList[i].IsSelected = true;
                }
                else if(questionButtonList[i].IsSelected)
                {
                    currentIndex = i;
                    questionButtonList[i].IsSelected = false;
                }
            }
        }
		// A discussion publishes its question as CourseQuestion and reports the TaskDiscussion. A
		// plain question clears CourseQuestion and reports the question itself.
		if(button.IsDiscussion)
		{
			GameTableController.Instance.CourseQuestion = button.TaskQuestion;
            if(questionSelectCallback != null)
            {
                questionSelectCallback(currentIndex, newIndex, isReselect, button.TaskDiscussion);
            }
		}
		else
		{
            GameTableController.Instance.CourseQuestion = null;
            if(questionSelectCallback != null)
            {
                questionSelectCallback(currentIndex, newIndex, isReselect, button.TaskQuestion);
            }
		}
		snapToMyPosition(button);
    }

	void snapToMyPosition(TaskQuestionButton selectedTask)
	{
		if(selectedTask != null)
		{
			RectTransform taskTransform = (RectTransform)selectedTask.transform;
			// Forces a layout pass so the button's position is current before it is measured.
			Canvas.ForceUpdateCanvases();
			Vector2 targetPoint = scrollRect.transform.InverseTransformPoint(taskTransform.position);
			// Offsets the target by 0.8 of the button width, so the content stops short of the
			// button's own position instead of aligning exactly on it.
			targetPoint.x -= taskTransform.sizeDelta.x * 0.8f;
			// Tweens the content over 0.5 s by the gap between its own point and the target, both
			// in scrollRect local space.
			contentPanel.DOAnchorPos((Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - targetPoint, .5f);
		}
	}

	public bool HasTask(int taskID)
	{
		foreach(TaskQuestionButton button in questionButtonList)
		{
			if(button.TaskID == taskID)
			{
				return true;
			}	
		}
		return false;
	}

    /// <summary>
    /// Includes every active button's TaskQuestion in pool order.
    /// </summary>
    public List<CoachingTaskMessage> QuestionList
    {
        get{
			List<CoachingTaskMessage> questionList = new List<CoachingTaskMessage>();
            for(int i = 0; i < questionButtonList.Count; i++)
            {
                if(questionButtonList[i].gameObject.activeSelf)
				{
					questionList.Add(questionButtonList[i].TaskQuestion);
				}
            }
			return questionList;
        }
    }

    /// <summary>
    /// Returns the taskID of the first selected button that holds a task, or -1 if there is none.
    /// </summary>
    public int SelectedTaskID{
        get{
            foreach(TaskQuestionButton button in questionButtonList)
            {
                if(button.TaskID > 0 && button.IsSelected)
                {
                    return button.TaskQuestion.taskID;
                }
            }
            return -1;
        }
    }
}
