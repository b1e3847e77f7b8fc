/*
 * Drives a popup where the player reviews and edits homework statistics for one chosen day. The
 * rows are split into two lists of HomeworkItemView (offline items and app items) on two sliding
 * panels. The displayed date text is the shared state: it is written from today, from the date
 * picker or from a server response, and it is parsed back into the server's date format for both
 * the data request and the update message. SetData fills rows from a MyHomeworkDetailsResponse,
 * reusing views and cloning a template when more are needed. OnUpdateMyDataClick checks the edited
 * rows against that stored response before sending an UpdateMyHomeworkData message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CommonLib;
using System.Collections.Generic;
using FBPP;
using Messages;

public class AddProgressPopup : BasePopup {
	#pragma warning disable 649
	[SerializeField]
	private Text dateText;
	[SerializeField]
	private HomeworkItemView otherHomeworkItemView, chessEraHomeworkItemView;
	[SerializeField]
	private Button otherHomeworkButton, chessEraHomeworkButton;
	[SerializeField]
	private Image otherHomeworkSelectedImage, chessEraHomeworkSelectedImage;
	[SerializeField]
	private List<Transform> panelList;
	#pragma warning restore 649
	/// <summary>
	/// Each list starts with its template view from the inspector and grows as SettingDataCoroutine
	/// clones it; the shown code reuses views across SetData calls and never removes them.
	/// </summary>
	private List<HomeworkItemView> otherHomeworkItemViewList = new List<HomeworkItemView>();
	private List<HomeworkItemView> chessEraHomeworkItemViewList = new List<HomeworkItemView>();
	/// <summary>
	/// True only during Awake's first tab selection, so selectButton skips the click sound and
	/// passes false to SlidePanels.
	/// </summary>
	private bool isPreselecting;

	private const string DATE_DIVIDER = " - ";
	/// <summary>
	/// Last server response; while it is null, OnUpdateMyDataClick does nothing and hidePopup
	/// destroys the popup.
	/// </summary>
	private MyHomeworkDetailsResponse myHomeworkDetails;

	protected override void Awake () {
		base.Awake ();

		// MONTH_LIST is zero-based, so the month number is shifted down by one; the date text
		// holds the month name, not its number.
		setDateText (DateTime.Now.Day.ToString (), ValueConstants.MONTH_LIST [DateTime.Now.Month - 1], DateTime.Now.Year.ToString ());

		otherHomeworkItemViewList.Add (otherHomeworkItemView);
		chessEraHomeworkItemViewList.Add (chessEraHomeworkItemView);

		// Hides the template views so that no empty rows show, or get read by getUpdatedDetails,
		// before data arrives.
		ClearAll ();
		requestDataForTheSelectedDate ();

		isPreselecting = true;
		SelectedOtherHomework ();
		isPreselecting = false;
	}

	public void SetData (MyHomeworkDetailsResponse myHomeworkDetails) {
		// Hiding every view first means views beyond the new item count stay hidden and drop out
		// of getUpdatedDetails.
		ClearAll ();
		this.myHomeworkDetails = myHomeworkDetails;
		// The server date has the form "year-month-day time", so the part before the space splits
		// into [year, month, day] and is reordered for display.
		string [] dateArray = myHomeworkDetails.date.Split (' ') [0].Split ('-');
		setDateText (dateArray [2], ValueConstants.MONTH_LIST [int.Parse (dateArray [1]) - 1], dateArray [0]);
		StartCoroutine (SettingDataCoroutine (myHomeworkDetails.offlineItemList, otherHomeworkItemViewList, otherHomeworkItemView, myHomeworkDetails.dateDiff));
		StartCoroutine (SettingDataCoroutine (myHomeworkDetails.appItemList, chessEraHomeworkItemViewList, chessEraHomeworkItemView, myHomeworkDetails.dateDiff));
	}

	/// <summary>
	/// Fills one row per frame. The first loop reuses existing views up to the shorter count, and
	/// the second clones the template for each extra item and appends it to the list. Example: 1
	/// view and 3 items reuses view 0 and makes two clones; 3 views and 1 item fills view 0 and
	/// leaves the other two hidden.
	/// </summary>
	private System.Collections.IEnumerator SettingDataCoroutine (List<HomeworkStatisticsItem> statisticsList, List<HomeworkItemView> homeworkItemViewList, HomeworkItemView currentItemView, int dateDiff) {
		int totalHomeworkViews = homeworkItemViewList.Count;
		int totalStatisticsData = statisticsList.Count;

		int min = totalHomeworkViews < totalStatisticsData ? totalHomeworkViews : totalStatisticsData;
		for (int i = 0; i < min; i++) {
			yield return null;
			homeworkItemViewList [i].SetData (statisticsList [i], dateDiff);
		}

		for (int i = totalHomeworkViews; i < totalStatisticsData; i++) {
			yield return null;
			HomeworkItemView homeworkView = Instantiate (currentItemView);
			// Passing false keeps the clone's local layout values instead of preserving its world
			// position under the new parent.
			homeworkView.transform.SetParent (currentItemView.transform.parent, false);
			homeworkView.SetData (statisticsList [i], dateDiff);
			homeworkItemViewList.Add (homeworkView);
		}
	}

	public void OnDateClicked () {
		AudioObject.Instance.PlayButtonClick ();

		DateSelectionPanel datePanel = PrefabHandler.Instance.getNewPrefab<DateSelectionPanel> (PopupLayer.Instance.Layer2, true);
		// Reads the date back out of the display text, which setDateText builds as day, month name
		// and year joined by DATE_DIVIDER.
		string [] dateArray = dateText.text.Split (new string [] { DATE_DIVIDER }, StringSplitOptions.RemoveEmptyEntries);
		string dayString = dateArray[0], monthString = dateArray[1], yearString = dateArray[2];
		datePanel.SetSelectionType (DateSelectionPanel.SelectionType.OnlyDate);
		datePanel.SetMiscellaneousData ("Select Work Date", "Get Data", () => {
			//First validating the date
			string errorMessage = validateDate (datePanel.GetDay1, datePanel.GetMonth1, datePanel.GetYear1);
			if (errorMessage.Length == 0) {
				setDateText (datePanel.GetDay1, datePanel.GetMonth1, datePanel.GetYear1);
				datePanel.hidePopup ();
				requestDataForTheSelectedDate ();
			} else {
				InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
				informationPopup.SetMessage ("Error", errorMessage, "Okay");
				informationPopup.showPopup ();
			}
		});
		datePanel.SetDateData1 (dayString, monthString, yearString);
		datePanel.showPopup ();

	}

	private void requestDataForTheSelectedDate () {
		GetMyHomeworkDetails home = new GetMyHomeworkDetails ();
		home.date = getDateInServerFormat ();
		MessageHandler.Instance.SendMessage (home, true);
	}

	/// <summary>
	/// Validate the date selected by the user for empty/null condition as well as future date selection.
	/// </summary>
	/// <returns>The date.</returns>
	/// <param name="dayString">Day string.</param>
	/// <param name="monthString">Month string.</param>
	/// <param name="yearString">Year string.</param>
	private string validateDate (string dayString, string monthString, string yearString) {
		string message = "";
		//Now checking the condition whether the current date is entered or not
		int year = int.Parse (yearString);
		// The month arrives as a name, so its index in MONTH_LIST plus one gives the calendar
		// month for comparison.
		int month = ValueConstants.MONTH_LIST.IndexOf (monthString) + 1;
		int day = int.Parse (dayString);

		DateTime dateTime = DateTime.Now;
		// Compares year, then month, then day against today. Any later date yields the error, and
		// today or an earlier date yields an empty string.
		if (year > dateTime.Year) {
			message = "You cannot select a future date";
		} else if (year == dateTime.Year) {
			if (month > dateTime.Month) {
				message = "You cannot select a future date";
			} else if (month == dateTime.Month) {
				if (day > dateTime.Day) {
					message = "You cannot select a future date";
				}
			}
		}
		return message;
	}

	/// <summary>
	/// Gets the date which is eligible by server for data retrieval
	/// </summary>
	/// <returns>The date in server format.</returns>
	private string getDateInServerFormat () {
		//2017-07-14 12:12:12.12
		string [] dateArray = dateText.text.Split (new string[] { DATE_DIVIDER }, StringSplitOptions.RemoveEmptyEntries);
		// Rebuilds the server format from the display text. The month name becomes a zero-padded
		// number, while the day is copied as displayed, so a day shown as 5 in the seventh month
		// gives year-07-5 00:00:00.0.
		int monthNumber = ValueConstants.MONTH_LIST.IndexOf (dateArray [1]) + 1;
		string day = dateArray [0];
		string month = (monthNumber < 10 ? "0" : "") + monthNumber;
		string year = dateArray [2];
		return year + "-" + month +"-" + day + " 00:00:00.0";
	}

	/// <summary>
	/// Sets the date text from the parameters.
	/// </summary>
	/// <param name="day">Day.</param>
	/// <param name="month">Month.</param>
	/// <param name="year">Year.</param>
	private void setDateText (string day, string month, string year) {
		dateText.text = day + DATE_DIVIDER + month + DATE_DIVIDER + year;
	}

	/// <summary>
	/// Deactivates every row in both lists; because getUpdatedDetails and hasChanges read only
	/// active rows, hidden rows count as absent.
	/// </summary>
	private void ClearAll () {
		int totalItems,i;
		totalItems= chessEraHomeworkItemViewList.Count;
		for (i = 0; i < totalItems; i++) {
			chessEraHomeworkItemViewList [i].gameObject.SetActive (false);
		}

		totalItems= otherHomeworkItemViewList.Count;
		for (i = 0; i < totalItems; i++) {
			otherHomeworkItemViewList [i].gameObject.SetActive (false);
		}
	}

	public void OnUpdateMyDataClick () {
		AudioObject.Instance.PlayButtonClick ();

		if (myHomeworkDetails == null) {
			return;
		}

		//Checking for offline data which is already existing and shouldn't be updated
		int dateDiffToAdd = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ().hwDaysToAdd;
		// A dateDiff at or beyond hwDaysToAdd means the day is too old to change; HomeworkItemView
		// uses the same rule to lock every field.
		if (myHomeworkDetails.dateDiff >= dateDiffToAdd) {
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
			informationPopup.SetMessage ("Error", "You cannot update any data which is older than " + dateDiffToAdd.ToString () + "days.", "Okay");
			informationPopup.showPopup ();
			return;
		}

		// Only the offline rows are summed for the daily time limit.
		List<HomeworkStatisticsItem> offlineItemList = getUpdatedDetails (otherHomeworkItemViewList);

		//Checking if the time spent is more than the actual time
		long totalTimeSpent = 0;
		int total = offlineItemList.Count;
		for (int i = 0; i < total; i++) {
			totalTimeSpent += offlineItemList [i].timeSpent;
		}

		// The sum is in milliseconds, as produced by getTimeSpent; for example, rows of 13h 00m
		// and 12h 00m add up to 25 hours and are rejected.
		if (totalTimeSpent > ValueConstants.MILLISECONDS_IN_A_DAY) {
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
			informationPopup.SetMessage ("Error", "Working for more than 24hrs a day is humanly not possible.\nPlease enter the time spent properly.", "Okay");
			informationPopup.showPopup ();
			return;
		}

		//Checking if update is needed
		if (!hasChanges (chessEraHomeworkItemViewList, myHomeworkDetails.appItemList) && !hasChanges (otherHomeworkItemViewList, myHomeworkDetails.offlineItemList)) {
			//No differences are present
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
			informationPopup.SetMessage ("Error", "There are no changes to update.", "Okay");
			informationPopup.showPopup ();
			return;
		}

		// The app list is collected only after all checks pass; the date comes from the display
		// text, which SetData set from the response.
		List<HomeworkStatisticsItem> appItemList = getUpdatedDetails (chessEraHomeworkItemViewList);
		UpdateMyHomeworkData homeworkData = new UpdateMyHomeworkData ();
		homeworkData.appItemList = appItemList;
		homeworkData.offlineItemList = offlineItemList;
		homeworkData.date = getDateInServerFormat ();
		MessageHandler.Instance.SendMessage (homeworkData, true);
	}

	public override void hidePopup () {
		base.hidePopup ();
		// Destroys the popup only when there is no response or nothing was edited; with unsent
		// edits the object is only hidden, so the edited rows survive.
		if (myHomeworkDetails == null || (!hasChanges (chessEraHomeworkItemViewList, myHomeworkDetails.appItemList) && !hasChanges (otherHomeworkItemViewList, myHomeworkDetails.offlineItemList))) {
			//No changes are present
			//Destroy the gameobject
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Returns true when any active row differs from the first server item of the same type in
	/// remarks, time, count or rating. Rows whose type has no server item, and server items with no
	/// active row, do not count as changes.
	/// </summary>
	private bool hasChanges (List<HomeworkItemView> homeworkItemViews, List<HomeworkStatisticsItem> serverDataList) {
		List<HomeworkStatisticsItem> homeworkStatisticsItemList = getUpdatedDetails (homeworkItemViews);
		int totalInputDataItems = homeworkStatisticsItemList.Count;
		int totalServerDataItems = serverDataList.Count;

		for (int i = 0; i < totalInputDataItems; i++) {
			for (int j = 0; j < totalServerDataItems; j++) {
				if (homeworkStatisticsItemList [i].type == serverDataList [j].type) {
					if (!homeworkStatisticsItemList [i].remarks.Equals (serverDataList [j].remarks)) {
						return true;
					} else if (homeworkStatisticsItemList [i].timeSpent != serverDataList [j].timeSpent) {
						return true;
					} else if (homeworkStatisticsItemList [i].count != serverDataList [j].count) {
						return true;
					} else if (homeworkStatisticsItemList [i].rating != serverDataList [j].rating) {
						return true;
					}
					// Stops at the first server item with this type, so later duplicates of a type
					// are never compared.
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Builds fresh items from the visible rows only, in list order, through each view's
	/// StatisticsItem getter.
	/// </summary>
	private List<HomeworkStatisticsItem> getUpdatedDetails (List<HomeworkItemView> homeworkItemViews) {
		List<HomeworkStatisticsItem> homeworkStatisticsItemList = new List<HomeworkStatisticsItem> ();
		int totalItems = homeworkItemViews.Count;
		for (int i = 0; i < totalItems; i++) {
			if (homeworkItemViews [i].gameObject.activeSelf) {
				homeworkStatisticsItemList.Add (homeworkItemViews [i].StatisticsItem);
			}
		}
		return homeworkStatisticsItemList;
	}

	public void ShowMyProgressClick () {
		AudioObject.Instance.PlayButtonClick ();
		BaseController.Instance.OnShowProgressPopup (PlayerInfo.Instance.playerId);
	}

	public void SelectedOtherHomework () {
		selectButton (otherHomeworkSelectedImage, panelList [0], otherHomeworkButton);
	}

	public void SelectedChessEraHomework () {
		selectButton (chessEraHomeworkSelectedImage, panelList [1], chessEraHomeworkButton);
	}

	/// <summary>
	/// Does nothing when the tab is already selected. Otherwise it clears both markers, slides to
	/// the panel, marks the tab and moves its button last among its siblings so that it draws on
	/// top.
	/// </summary>
	private void selectButton (Image selectedImage, Transform currentPanel, Button selectedButton) {
		if (!selectedImage.gameObject.activeSelf) {
			clearAllSelection ();
			if (!isPreselecting) {
				AudioObject.Instance.PlayButtonClick ();
			}
			ViewUtils.SlidePanels (panelList, currentPanel, !isPreselecting, false, true);
			selectedImage.gameObject.SetActive (true);
			selectedButton.transform.SetAsLastSibling ();
		}
	}

	private void clearAllSelection () {
		otherHomeworkSelectedImage.gameObject.SetActive (false);
		chessEraHomeworkSelectedImage.gameObject.SetActive (false);
	}
}
