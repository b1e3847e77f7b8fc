/*
 * Builds one row of the student's course-question list, shown in a dynamic scroll view that calls
 * onUpdateItem with a StudentQuestionRowData. SetData first resets the row with ClearAll, then
 * turns on the parts that fit the item's type and solution status. It sets the assigned and
 * time-taken timers, the score, the lock marker and the Solve or Discuss button. The buttons send
 * requests using the item's qID and the fileID stored with the row, so SetData must run before
 * either button is used.
 */
using Messages;
using static Messages.MessageDataConstants;
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StudentQuestionRow : UIBehaviour, IDynamicScrollViewItem
{
	[SerializeField]
	private Text questionNumber;
	[SerializeField]
	private Text scoreValue;
	[SerializeField]
	private CountDownTimer assignedValue;
	[SerializeField]
	private Text scoreHeader;
	[SerializeField]
	private CountDownTimer timeTakenValue;
	[SerializeField]
	private GameObject lockState;
	[SerializeField]
	private GameObject discussButton;
	[SerializeField]
	private GameObject solveButton;
	[SerializeField]
	private GameObject notPickedText;
	[SerializeField]
	private Text solveButtonText;
	[SerializeField]
	private GameObject rightMark;

	private CourseQuestionListItem dataItem;
	private long fileID;

	/// <summary>
	/// The threshold is 4 days in milliseconds: 4 × 24 × 60 × 60000 = 345,600,000, which fits in an
	/// int. Both timers share it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		const int threshold = 4 * 24 * 60 * 60000;

		timeTakenValue.ShowFullCountDown = true;
		timeTakenValue.Threshold = threshold;

		assignedValue.ShowFullCountDown = true;
		assignedValue.Threshold = threshold;
	}

	public void onUpdateItem(int index, DynamicScrollViewData data)
	{
		StudentQuestionRowData rowData = (StudentQuestionRowData)data;

		SetData(rowData.courseQuestionListItem, rowData.fileID);
	}

	/// <summary>
	/// ClearAll deactivates the game object, so it is activated again here. Puzzle and table items
	/// always show the assigned timer and label the button "Play" or "Read". Other items label it
	/// "Solve" or "Continue", and once submitted they show the score instead of the assigned time.
	/// A status outside the three cases leaves only the number and lock marker shown.
	/// </summary>
	public void SetData(CourseQuestionListItem listItem, long fileID)
	{
		ClearAll();

		this.fileID = fileID;
		gameObject.SetActive(true);
		dataItem = listItem;

		questionNumber.text = "Q" + dataItem.indexValue + ":";

		lockState.SetActive(dataItem.isLocked);

		if (dataItem.type == (int)GameConstants.QuestionType.PUZZLE_ITEM || dataItem.type == (int)GameConstants.QuestionType.TABLE_ITEM)
		{
			assignedValue.gameObject.SetActive(true);
			assignedValue.CountUpTimeInMilli = dataItem.mySolution.publishTime;
			solveButtonText.text = (dataItem.type == (int)GameConstants.QuestionType.PUZZLE_ITEM ? "Play" : "Read");

			switch (dataItem.mySolution.status)
			{
				// A locked, unpicked item has its assigned timer paused. Otherwise the timer keeps
				// counting up from publishTime.
				case (int)PlayerPuzzleStatus.NotPicked:
					solveButton.SetActive(true);
					notPickedText.SetActive(true);
					if (dataItem.isLocked)
					{
						assignedValue.PauseTimer();
					}

					scoreHeader.text = "Assigned";
					break;
				// Once picked, the assigned time stops and the time-taken timer counts on from the
				// stored timeTaken.
				case (int)PlayerPuzzleStatus.Picked:
					solveButton.SetActive(true);

					assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
					assignedValue.PauseTimer();

					timeTakenValue.gameObject.SetActive(true);
					timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
					timeTakenValue.StartCountdown();

					scoreHeader.text = "Picked After";
					break;
				// After submission, both timers are paused at their stored values.
				case (int)PlayerPuzzleStatus.Submitted:
					discussButton.SetActive(true);
					rightMark.SetActive(true);

					assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
					assignedValue.PauseTimer();

					timeTakenValue.gameObject.SetActive(true);
					timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
					timeTakenValue.PauseTimer();

					scoreHeader.text = "Picked After";
					break;
			}
		}
		else
		{
			switch (dataItem.mySolution.status)
			{
				case (int)PlayerPuzzleStatus.NotPicked:
					solveButton.SetActive(true);
					notPickedText.SetActive(true);
					solveButtonText.text = "Solve";
					assignedValue.gameObject.SetActive(true);
					assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
					if (dataItem.isLocked)
					{
						assignedValue.PauseTimer();
					}
					scoreHeader.text = "Assigned";
					break;
				case (int)PlayerPuzzleStatus.Picked:
					solveButton.SetActive(true);
					solveButtonText.text = "Continue";

					assignedValue.gameObject.SetActive(true);
					assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
					assignedValue.PauseTimer();

					timeTakenValue.gameObject.SetActive(true);
					timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
					timeTakenValue.StartCountdown();

					scoreHeader.text = "Picked After";
					break;
				// Submitted non-puzzle items show myScore under a "Score" header, and only the
				// time-taken timer is shown.
				case (int)PlayerPuzzleStatus.Submitted:
					discussButton.SetActive(true);
					rightMark.SetActive(true);

					scoreHeader.text = "Score";
					scoreValue.text = "" + listItem.mySolution.myScore;

					timeTakenValue.gameObject.SetActive(true);
					timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
					timeTakenValue.PauseTimer();
					break;
			}
		}
	}

	public void OnSolveClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendSolveCourseQuestionRequest(dataItem.qID);
	}

	public void OnDiscussClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendDiscussCourseAnswerRequest(dataItem.qID, fileID);
	}

	/// <summary>
	/// Kills both timers with KillTimer(false) and hides every optional element, so a reused scroll
	/// row keeps no state from the item it showed before.
	/// </summary>
	public void ClearAll()
	{
		dataItem = null;

		questionNumber.text = "";

		scoreValue.text = "";
		scoreHeader.text = "";
		timeTakenValue.KillTimer(false);
		timeTakenValue.gameObject.SetActive(false);
		assignedValue.KillTimer(false);
		assignedValue.gameObject.SetActive(false);

		lockState.SetActive(false);
		discussButton.SetActive(false);
		solveButton.SetActive(false);
		notPickedText.SetActive(false);
		solveButtonText.text = "";
		rightMark.SetActive(false);

		gameObject.SetActive(false);
	}
}

public class StudentQuestionRowData : DynamicScrollViewData
{
	public CourseQuestionListItem courseQuestionListItem;
	public long fileID;

	/// <summary>
	/// Every row has a fixed size of 90.
	/// </summary>
	public override void SetItemSize()
	{
		itemSize = 90;
	}
}
