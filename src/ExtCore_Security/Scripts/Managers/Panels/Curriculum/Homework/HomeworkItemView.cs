/*
 * Shows and edits one homework statistics row. SetData looks up the item type in the stored
 * ABFeatures list to label the row and lay out its time, rating and count holders. It then fills
 * the fields from a HomeworkStatisticsItem and unlocks fields by comparing how many days old the
 * record is (dateDiff) with hwDaysToAdd and hwDaysToEdit. Time is kept only as display text in "Hh
 * Mm" form: the time picker writes it, and getTimeSpent parses it back when StatisticsItem builds
 * a new item from the current field values.
 */
using UnityEngine;
using UnityEngine.UI;
using FBPP;
using System;
using Messages;
using CommonLib;
using UnityEngine.EventSystems;

public class HomeworkItemView : MonoBehaviour {

	#pragma warning disable 649
	/// <summary>
	/// Marks rows whose time, rating and count stay read-only; in these rows only the description
	/// can be unlocked.
	/// </summary>
	[SerializeField]
	private bool isChessEraItem;
	[SerializeField]
	private RectTransform mySize;
	[SerializeField]
	private Text itemName;
	[SerializeField]
	private InputField description;
	[SerializeField]
	private Image timeSpentBG;
	[SerializeField]
	private Text timeSpent;
	[SerializeField]
	private InputField ratingProgress, playCount;
	[SerializeField]
	private RectTransform timeSpentHolder, ratingProgressHolder, playCountHolder;
	#pragma warning restore 649

	/// <summary>
	/// Found once in Start and used to build the synthetic pointer events that open input fields.
	/// </summary>
	private EventSystem eventSystem;
	private int itemType;
	/// <summary>
	/// ABFeatures entry matching itemType; it supplies the label and whether the rating and count
	/// holders show.
	/// </summary>
	private HomeworkStatisticsItemDetails currentItemInfo;

	private void Start () {
		eventSystem = FindObjectOfType<EventSystem> ();
	}

	public void SetData (HomeworkStatisticsItem statistics, int dateDiff) {
		setHomeworkItemView (statistics.type);
		description.text = statistics.remarks;
		// Zero time gets an explicit 00h 00m, so the text keeps the form that
		// OnOfflineTimeSpentClick and getTimeSpent parse.
		if (statistics.timeSpent == 0) {
			timeSpent.text = "00h 00m";
		} else {
			timeSpent.text = Utilities.GetTimeDisplayInHoursAndMins (statistics.timeSpent);
		}
		ratingProgress.text = statistics.rating.ToString () ?? "";
		playCount.text = statistics.count.ToString () ?? "";

		ABFeatures feature = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
		// There are three bands by age. A dateDiff at or above daysToAdd locks everything; from
		// daysToEdit up to just below daysToAdd only empty fields open; below daysToEdit every
		// allowed field opens. Example: daysToAdd 7, daysToEdit 2 and dateDiff 3 take the middle
		// band.
		int daysToAdd = feature.hwDaysToAdd, daysToEdit = feature.hwDaysToEdit;

		//Since we are depending only on the dateDiff variable, 
		//this is our number of days in the past we can add and edit
		if (daysToAdd <= dateDiff) {
			//Disable all the fields
			disableAllFields ();
		} else if (daysToEdit <= dateDiff) {
			//This is the days we can add (depending only on date diff)
			//Add Fields that are empty
			timeSpentBG.gameObject.SetActive (statistics.timeSpent == 0L && !isChessEraItem);
			// In the add-only band a field opens only if it is still empty or zero, so existing
			// values cannot be overwritten.
			enableInputField (description, statistics.remarks.Length == 0);
			enableInputField (ratingProgress, statistics.rating == 0 && !isChessEraItem);
			enableInputField (playCount, statistics.count == 0 && !isChessEraItem);
		} else {
			//Within the edit range, we can edit all data that is not disabled from the start
			timeSpentBG.gameObject.SetActive (!isChessEraItem);
			enableInputField (description, true);
			enableInputField (ratingProgress, !isChessEraItem);
			enableInputField (playCount, !isChessEraItem);
		}
		// Activating the row is what makes AddProgressPopup's getUpdatedDetails include it.
		gameObject.SetActive (true);
	}

	private void disableAllFields () {
		timeSpentBG.gameObject.SetActive (false);
		enableInputField (description, false);
		enableInputField (ratingProgress, false);
		enableInputField (playCount, false);
	}

	private void enableInputField (InputField inputField, bool enable) {
		// Both the background image and interactability follow the same flag.
		inputField.image.enabled = enable;
		inputField.interactable = enable;
	}

	private void setHomeworkItemView (int type) {
		itemType = type;
		ABFeatures feature = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
		int totalTypes = feature.homeworkItemList.Count;
		for (int i = 0; i < totalTypes; i++) {
			if (itemType == feature.homeworkItemList [i].type) {
				currentItemInfo = feature.homeworkItemList [i];
				break;
			}
		}

		itemName.text = currentItemInfo.label;

		//Calculating the positions of the visible holders
		float itemSize = timeSpentHolder.sizeDelta.x, originalWidth = mySize.sizeDelta.x;
		var usableHolders = new System.Collections.Generic.List<RectTransform> ();
		usableHolders.Add (timeSpentHolder);
		if (currentItemInfo.hasRating) {
			usableHolders.Add (ratingProgressHolder);
			ratingProgressHolder.gameObject.SetActive (true);
		} else {
			ratingProgressHolder.gameObject.SetActive (false);
		}
		if (currentItemInfo.hasCount) {
			usableHolders.Add (playCountHolder);
			playCountHolder.gameObject.SetActive (true);
		} else {
			playCountHolder.gameObject.SetActive (false);
		}
		int usableHolderCount = usableHolders.Count;
		//Width is the remaining width 
		float edgeMarginWidth = (originalWidth - usableHolderCount * itemSize) / (usableHolderCount + 1);
		for (int i = 0; i < usableHolderCount; i++) {
			ViewUtils.SetXPos (usableHolders [i], (edgeMarginWidth + itemSize) * (i + 1) - itemSize * 0.5f - originalWidth * 0.5f);
		}
	}

	public void OnDescriptionClick () {
		AudioObject.Instance.PlayButtonClick ();
		// Forwards a synthetic click so that tapping the row area opens the input field for
		// editing.
		description.OnPointerClick (new PointerEventData (eventSystem));
	}

	public void OnOnlineTimeSpentClick () {
		AudioObject.Instance.PlayButtonClick ();
		Toast.Instance.ShowToast ("Time Spent on " + itemName.text + "\nin Chess Era: " + timeSpent.text, 3, Toast.DisplayPosition.Middle);
	}

	public void OnOnlineRatingProgressClick () {
		AudioObject.Instance.PlayButtonClick ();
		Toast.Instance.ShowToast ("Rating Progress of " + itemName.text + "\nin Chess Era: " + ratingProgress.text, 3, Toast.DisplayPosition.Middle);
	}

	public void OnOnlinePlayCountClick () {
		AudioObject.Instance.PlayButtonClick ();
		Toast.Instance.ShowToast ("Played " + playCount.text + " " + itemName.text + " in Chess Era", 3, Toast.DisplayPosition.Middle);
	}

	public void OnOfflineTimeSpentClick () {
		if (timeSpentBG.gameObject.activeSelf) {
			AudioObject.Instance.PlayButtonClick ();
			//Time Panel
			TimeSelectionPopup timePanel = PrefabHandler.Instance.getNewPrefab<TimeSelectionPopup> (PopupLayer.Instance.Layer2, true);

			// Splits the display text, so "02h 30m" gives hour "02" and minutes "30"; a single
			// token is read as minutes only.
			string [] timeArray = timeSpent.text.Split (' ');
			string hourString = "00", minutesString = "00";
			if (timeArray.Length > 1) {
				//Both hour and minutes
				hourString = timeArray [0].Substring (0, timeArray [0].IndexOf ("h"));
				minutesString = timeArray [1].Substring (0, timeArray [1].IndexOf ("m"));
			} else {
				//Only minutes
				minutesString = timeArray [0].Substring (0, timeArray [0].IndexOf ("m"));
			}

			timePanel.SetData (hourString, minutesString, "Select Time Spent", "Okay", () => {
				// The picker's values are written back as text only; they become milliseconds when
				// StatisticsItem is read.
				timeSpent.text = timePanel.Hour + "h " + timePanel.Minutes + "m";
				timePanel.hidePopup ();
			});
			timePanel.showPopup ();
		}
	}

	public void OnOfflineRatingProgressClick () {
		AudioObject.Instance.PlayButtonClick ();
		ratingProgress.OnPointerClick (new PointerEventData (eventSystem));
	}

	public void OnOfflinePlayCountClick () {
		AudioObject.Instance.PlayButtonClick ();
		playCount.OnPointerClick (new PointerEventData (eventSystem));
	}

	public HomeworkStatisticsItem StatisticsItem {
		get {
			return new HomeworkStatisticsItem {
				type = itemType,
				remarks = description.text,
				timeSpent = getTimeSpent (timeSpent.text),
				rating = parseOrZero (ratingProgress.text),
				count = parseOrZero (playCount.text)
			};
		}
	}

	private static int parseOrZero (string text) {
		int value;
		// Empty or non-numeric text reads as 0, so a cleared field compares equal to a zero value.
		return int.TryParse (text, out value) ? value : 0;
	}

	private long getTimeSpent (string timeText) {
		string [] timeArray = timeText.Split (' ');
		int hourInt = 0;
		int minutesInt = 0;
		if (timeArray.Length > 1) {
			//Both hour and minutes
			hourInt = int.Parse (timeArray [0].Substring (0, timeArray [0].IndexOf ("h")));
			minutesInt = int.Parse (timeArray [1].Substring (0, timeArray [1].IndexOf ("m")));
		} else {
			//Only minutes
			minutesInt = int.Parse (timeArray [0].Substring (0, timeArray [0].IndexOf ("m")));
		}

		// The long multipliers keep the products in long arithmetic; for example, "2h 30m" gives
		// 7,200,000 + 1,800,000 = 9,000,000 ms.
		return hourInt * 3600000L + minutesInt * 60000L;
	}
}
