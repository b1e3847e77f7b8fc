/*
 * Lets an arbiter set up a rematch after a finished game. It shows both players, the recorded
 * result, the category, table and board, a choice between restarting and continuing from the same
 * position, a clock time per side, and a schedule time. SetData stores the game end, clock values
 * and tournament data, fills the player and layout rows, then sizes the popup from fixed panel
 * heights. Clock and schedule edits open GameTimeSelectionPopup or DateSelectionPanel, whose
 * callbacks write back into choosenWhiteTime, choosenBlackTime and selectedTimeSlot.
 * OnScheduleButtonClick rejects past times, asks for confirmation and then sends a RematchRequest
 * built from those fields.
 */
using System;
using CommonLib;
using AdvancedInputFieldPlugin;
using Object = UnityEngine.Object;
using TMPro;
using Messages;
using TournamentType = Messages.MessageDataConstants.TournamentType;
using PairingColourType = Messages.MessageDataConstants.PairingColourType;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using UnityEngine.Networking;
using DG.Tweening;

public class ArbiterAfterGameTimeChangePopup : BasePopup
{
	[SerializeField]
	private PlayerViewNonGame whitePlayer = null;

	[SerializeField]
	private TextMeshProUGUI whiteTeamNameText = null;

	[SerializeField]
	private PlayerViewNonGame blackPlayer = null;

	[SerializeField]
	private TextMeshProUGUI blackTeamNameText = null;

	[SerializeField]
	private GameObject drawImage = null;

	[SerializeField]
	private GameObject drawImage_1 = null;

	[SerializeField]
	private GameObject drawImage_0 = null;

	[SerializeField]
	private RectTransform trophyImage = null;

	[SerializeField]
	private TextMeshProUGUI winText = null;

	[SerializeField]
	private RectTransform layoutGroupPanelTransform = null;

	[SerializeField]
	private TextMeshProUGUI categoryText = null;

	[SerializeField]
	private TextMeshProUGUI tableNumberText = null;

	[SerializeField]
	private GameObject boardNumberHolder = null;

	[SerializeField]
	private TextMeshProUGUI boardNumberText = null;

	[SerializeField]
	private GameObject fullGameSelected = null;

	[SerializeField]
	private GameObject continueGameSelected = null;

	[SerializeField]
	private GameObject fullTimeCheckbox = null;
	
	[SerializeField]
	private TextMeshProUGUI whiteCustomTime = null;

	[SerializeField]
	private TextMeshProUGUI blackCustomTime = null;
	
	[SerializeField]
	private GameObject customTimeBlocker = null;

	[SerializeField]
	private TextMeshProUGUI gameScheduleText = null;
	
	/// <summary>
	/// Top offsets for the category/table layout panel. Team games use the larger negative offset
	/// to leave room for team names under the players.
	/// </summary>
	private const int TOP_WITH_TEAM_NAME = -270;
	private const int TOP_WITHOUT_TEAM_NAME = -230;
	/// <summary>
	/// Fixed pixel heights that SetData adds up to size the popup.
	/// </summary>
	private const int SINGLE_ROW_HEIGHT = 80;
	private const int GAME_POSITION_PANEL_HEIGHT = 190;
	private const int GAME_TIME_PANEL_HEIGHT = 190;
	private const int GAME_SCHEDULE_PANEL_HEIGHT = 160;
	private const int GAME_SCHEDULE_BUTTON_HEIGHT = 80;

	private Messages.TournamentItem tournamentItem;
	private Messages.TournamentInfo tournamentInfo;
	
	/// <summary>
	/// Start of the round, taken from the category's round times with seconds dropped.
	/// selectedTimeSlot is a minute offset from this, so the scheduled time is
	/// currentRoundStartTime plus selectedTimeSlot minutes.
	/// </summary>
	private DateTime currentRoundStartTime = DateTime.Now;
	private int selectedTimeSlot;
	private int currentCategoryID;

	private GameEnd gameEnd;
	private PlayerList playerList;
	private Messages.TournamentGameInfo tournamentGameInfo;

	/// <summary>
	/// fullGameTime is the clock for a fresh game; the two time-left values are each side's
	/// remaining clock at game end. The full-time checkbox chooses between these.
	/// </summary>
	private long fullGameTime;
	private long whiteTimeLeft;
	private long blackTimeLeft;

	/// <summary>
	/// Millisecond clock times that go into the rematch request. They are set by the full-time
	/// checkbox or by the custom time picker.
	/// </summary>
	private long choosenWhiteTime;
	private long choosenBlackTime;
	
	/// <summary>
	/// Must run before any button handler, because every handler reads the fields stored here. The
	/// player list comes from the stored socket message, not from a parameter.
	/// </summary>
	public void SetData(GameEnd gameEnd, Messages.TournamentGameInfo gameInfo, long gameTime, long whiteTimeLeft, long blackTimeLeft, Messages.TournamentItem tournamentItem, Messages.TournamentInfo tournamentInfo)
	{
		this.gameEnd = gameEnd;
		this.fullGameTime = gameTime;
		this.whiteTimeLeft = whiteTimeLeft;
		this.blackTimeLeft = blackTimeLeft;
		this.tournamentGameInfo = gameInfo;
		playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		
		// Order matters: setPlayerView sets offsetMax.y and board row visibility, and both feed
		// the height sum below.
		setPlayerView();
		setVerticalLayoutGroupItems();

		// offsetMax.y is negative, so subtracting it adds 230 or 270. Example for a non-team game:
		// headerHeight + 230 + 160 + 0 + 190 + 190 + 160 + 80.
		int popupHeightToSet = headerHeight
		                       - (int)layoutGroupPanelTransform.offsetMax.y				// Category, Table
		                       + GAME_SCHEDULE_PANEL_HEIGHT								// Schedule Time Panel
		                       + ((boardNumberHolder.activeSelf) ? SINGLE_ROW_HEIGHT : 0)	//Board Number
		                       + GAME_POSITION_PANEL_HEIGHT								// Game Position Panel
		                       + GAME_TIME_PANEL_HEIGHT									// Game Time Panel
		                       + GAME_SCHEDULE_PANEL_HEIGHT								// Game Schedule Panel
		                       + GAME_SCHEDULE_BUTTON_HEIGHT;							// Game Schedule Button
			

		popupSize.y = popupHeightToSet;;
		updateView();
	}
	
	private void setPlayerView()
	{
		// Only the first player of each team is shown.
		whitePlayer.SetPlayerData(playerList.whiteTeamPlayers[0], "", true, false);
		blackPlayer.SetPlayerData(playerList.blackTeamPlayers[0], "", true, false);

		if (tournamentItem.tType == (int)TournamentType.Team)
		{
			layoutGroupPanelTransform.offsetMax = new Vector2(layoutGroupPanelTransform.offsetMax.x, TOP_WITH_TEAM_NAME);
			// Team names are filled when the teams request answers, but they come from the game
			// info rather than from the returned list.
			BaseController.Instance.RequestTournamentTeams(tournamentItem.tID, (teamList) =>
			{
				whiteTeamNameText.text = tournamentGameInfo.tTeamA;
				blackTeamNameText.text = tournamentGameInfo.tTeamB;
			});
			
			boardNumberHolder.SetActive(true);
			boardNumberText.text = tournamentGameInfo.boardNo + "";
		}
		else
		{
			layoutGroupPanelTransform.offsetMax = new Vector2(layoutGroupPanelTransform.offsetMax.x, TOP_WITHOUT_TEAM_NAME);
			whiteTeamNameText.text = "";
			blackTeamNameText.text = "";
			
			boardNumberHolder.SetActive(false);
			boardNumberText.text = "";
		}

		winText.gameObject.SetActive(false);
		trophyImage.gameObject.SetActive(false);

		drawImage.SetActive(false);
		drawImage_1.SetActive(false);
		drawImage_0.SetActive(false);

		// A draw shows one of two draw images depending on resultScoreType. ExceedMaxMoves shows
		// drawImage_0. Any other status is treated as a win for gameEnd.winnerId.
		switch ((GameStatus)gameEnd.gameStatus)
		{
			case GameStatus.Draw:
				drawImage.gameObject.SetActive(tournamentInfo.resultScoreType == 0);
				drawImage_1.gameObject.SetActive(tournamentInfo.resultScoreType != 0);
				break;
			case GameStatus.ExceedMaxMoves:
				drawImage_0.gameObject.SetActive(true);
				break;
			
			default:
				
				winText.gameObject.SetActive(true);
				trophyImage.gameObject.SetActive(true);

				// Absolute positions are taken so that exactly one of the text and the trophy can
				// be negated below, placing them on opposite sides.
				var winTextXPos = Math.Abs(winText.transform.localPosition.x); 
				var trophyImgXPos = Math.Abs(trophyImage.transform.localPosition.x); 
				
				// Resignations keep the "+ / -" strings. Other wins show 1-0, 2-0 or 3-0 for
				// resultScoreType 0, 1 or any other value.
				string winStr = "+  /  -";
				string loseStr = "-  /  +";
			
				if ((GameStatus)gameEnd.gameStatus != GameStatus.WhiteResign
				    && (GameStatus)gameEnd.gameStatus != GameStatus.BlackResign)
				{
					winStr = tournamentInfo.resultScoreType == 0 ? "1  -  0" : tournamentInfo.resultScoreType == 1 ?  "2  -  0" : "3  -  0";
					loseStr = tournamentInfo.resultScoreType == 0 ? "0  -  1" : tournamentInfo.resultScoreType == 1 ? "0  -  2" : "0  -  3";
				}

				// Whether the winner shows winStr depends on colour. With AlwaysSameColour, or
				// when boardNo + pairingColourType is even, the white-list win gets winStr and a
				// negated trophy X. Otherwise it gets loseStr and a negated text X. Example: board
				// 3 with type 1 gives 4, which is even.
				if (playerList.whiteTeamId == gameEnd.winnerId)
				{
					if (tournamentInfo.pairingColourType == (int) PairingColourType.AlwaysSameColour
					    || (tournamentGameInfo.boardNo + tournamentInfo.pairingColourType) % 2 == 0)
					{
						winText.text = winStr;
						trophyImgXPos = -trophyImgXPos;
					}
					else
					{
						winText.text = loseStr;
						winTextXPos = -winTextXPos;
					}
				}
				else
				{
					if (tournamentInfo.pairingColourType == (int) PairingColourType.AlwaysSameColour
					    || (tournamentGameInfo.boardNo + tournamentInfo.pairingColourType) % 2 == 0)
					{
						winText.text = loseStr;
						winTextXPos = -winTextXPos;
					}
					else
					{
						winText.text = winStr;
						trophyImgXPos = -trophyImgXPos;
					}
				}

				ViewUtils.SetXPos(trophyImage.transform, (float)trophyImgXPos);
				ViewUtils.SetXPos(winText.transform, (float)winTextXPos);
				break;
		}
	}
	
	private void setVerticalLayoutGroupItems()
	{
		categoryText.text = tournamentGameInfo.categoryName;
		tableNumberText.text = tournamentGameInfo.tableNo + "";
		// The checkbox is deactivated first so that the toggle in OnFullTimeCheckBoxTick turns it
		// on. This leaves full time selected with both chosen times at fullGameTime, and
		// restart-from-beginning selected.
		fullTimeCheckbox.SetActive(false);
		OnFullTimeCheckBoxTick(false);
		OnRematchFromBeginningClicked(false);

		// The category is matched by name. roundsTime is indexed by roundNo - 1. If no name
		// matches, the start time stays at the DateTime.Now value from construction.
		for (int i = 0; i < tournamentInfo.categoryList.Count; i++)
		{
			var cat = tournamentInfo.categoryList[i];
			if (cat.categoryName.Equals(tournamentGameInfo.categoryName))
			{
				currentCategoryID = cat.categoryID;
				currentRoundStartTime = Utilities.GetDateTime(cat.roundsTime[tournamentGameInfo.roundNo - 1]);
				// Seconds are dropped so that minute offsets land on whole minutes.
				currentRoundStartTime = currentRoundStartTime.AddSeconds(-currentRoundStartTime.Second);
				break;
			}
		}

		selectedTimeSlot = tournamentGameInfo.selectedTimeSlot;
		// If the saved slot has already passed, it is replaced by the time from
		// Utilities.GetNearestDateTime(5, 3), expressed as whole minutes after the round start.
		if (currentRoundStartTime.AddMinutes(selectedTimeSlot) < DateTime.Now)
		{
			selectedTimeSlot = (int)(Utilities.GetNearestDateTime(5, 3) - currentRoundStartTime).TotalMinutes;
		}
		
		setSelectedTimeSlot();
	}
	
	/// <summary>
	/// Setup passes playSound false so that no click plays while the popup is being filled.
	/// </summary>
	public void OnRematchFromBeginningClicked(bool playSound)
	{
		if (playSound)
			AudioObject.Instance.PlayButtonClick();

		fullGameSelected.SetActive(true);
		continueGameSelected.SetActive(false);
	}

	public void OnContinueGameClicked()
	{
		AudioObject.Instance.PlayButtonClick();
		
		fullGameSelected.SetActive(false);
		continueGameSelected.SetActive(true);
	}

	public void OnFullTimeCheckBoxTick(bool playSound)
	{
		if (playSound)
			AudioObject.Instance.PlayButtonClick();
		
		// Toggles the checkbox. When it is on, both clocks reset to the full game time and custom
		// entry is blocked. When it is off, the times left at game end are restored.
		fullTimeCheckbox.SetActive(!fullTimeCheckbox.activeSelf);
		if (fullTimeCheckbox.activeSelf)
		{
			customTimeBlocker.SetActive(true);
			choosenWhiteTime = choosenBlackTime = fullGameTime;
		}
		else
		{
			customTimeBlocker.SetActive(false);
			choosenWhiteTime = whiteTimeLeft;
			choosenBlackTime = blackTimeLeft;
		}

		setCustomTimeText();
	}
	
	/// <summary>
	/// Opens the time picker preset to that side's current chosen time. The callback reads the
	/// picker value back into the same side, refreshes the labels and hides the picker.
	/// </summary>
	public void OnCustomTimeClick(bool isWhiteTime)
	{
		AudioObject.Instance.PlayButtonClick();

		string headerText = "Select Black Time";
		long currentSelectedTime = choosenBlackTime;
		if (isWhiteTime)
		{
			headerText = "Select White Time";
			currentSelectedTime = choosenWhiteTime;
		}
		
		var timeSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<GameTimeSelectionPopup>(PopupLayer.Instance.Layer2);
		timeSelectionPopup.SetHeaderAndButtonText(headerText);
		timeSelectionPopup.SelectedTimeInMilli = currentSelectedTime;
		timeSelectionPopup.SetSelectCallback(()=>
		{
			if (isWhiteTime)
			{
				choosenWhiteTime = timeSelectionPopup.SelectedTimeInMilli;
			}
			else
			{
				choosenBlackTime = timeSelectionPopup.SelectedTimeInMilli;
			}

			setCustomTimeText();
			timeSelectionPopup.hidePopup();
		});
		timeSelectionPopup.showPopup();
	}

	private void setCustomTimeText()
	{
		whiteCustomTime.text = Utilities.GetGameTimeDisplay(choosenWhiteTime, 3, true);
		blackCustomTime.text = Utilities.GetGameTimeDisplay(choosenBlackTime, 3, true);
	}
	
	public void OnGameScheduleTimeClick()
	{
		AudioObject.Instance.PlayButtonClick();

		DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
		dateSelection.SetYearRange(DateTime.Now.Year, DateTime.Now.Year + 1);
		dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);

		dateSelection.SetMiscellaneousData("Select Game Schedule Time", "Select", () =>
		{
			// Converts the picked date to minutes after the round start, rounding up; 90.5 minutes
			// becomes 91. A date before the round start gives a negative slot.
			selectedTimeSlot = (int) Math.Ceiling((dateSelection.GetSelectedInDateTime - currentRoundStartTime).TotalMinutes);
			setSelectedTimeSlot();
			dateSelection.hidePopup();
		});

		dateSelection.SelectDateTime(currentRoundStartTime.AddMinutes(selectedTimeSlot));
		dateSelection.OpenClosePoint = gameScheduleText.gameObject;
		dateSelection.showPopup();
	}
	
	void setSelectedTimeSlot()
	{
		string value = currentRoundStartTime.AddMinutes(selectedTimeSlot).ToString("dd-MMM-yyyy hh:mm tt");
		gameScheduleText.text = value;
	}
	
	public void OnScheduleButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();

		// The same past-time check as during setup, now against the final slot. Sending is blocked
		// with a toast.
		if (currentRoundStartTime.AddMinutes(selectedTimeSlot) < DateTime.Now)
		{
			Toast.Instance.ShowToast("You cannot schedule a game in the past. Please choose a future date and time.",
				5, Toast.DisplayPosition.Middle);
			return;
		}
		
		string alertMessage = playerList.whiteTeamPlayers[0].name + " vs " + playerList.blackTeamPlayers[0].name + "\nCategory : " +
		                      categoryText.text + "        Table Number" + (boardNumberHolder.activeSelf ? " (Board Number)" : "") + " : " +
		                      tableNumberText.text + (boardNumberHolder.activeSelf ? "(" + boardNumberText.text + ")" : "");
		alertMessage += "\nScheduled on : " + currentRoundStartTime.AddMinutes(selectedTimeSlot).ToString("dd-MMM-yyyy hh:mm tt");
		
		ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
		confirmationPopup.SetMessage("Game Reschedule", alertMessage);
		confirmationPopup.SetYesNoButtonText("Reschedule", "Cancel");
		confirmationPopup.SetCallback(() =>
		{
			RematchRequest rematchRequest = new RematchRequest();
			rematchRequest.tID = tournamentItem.tID;
			rematchRequest.categoryID = currentCategoryID;
			rematchRequest.roundNo = tournamentGameInfo.roundNo;
			rematchRequest.tableNo = tournamentGameInfo.tableNo;
			rematchRequest.boardNo = tournamentGameInfo.boardNo;
			// Continuing sends the finished board's id with fromSamePosition true; restarting
			// sends boardID 0 and false.
			rematchRequest.boardID = continueGameSelected.activeSelf ? gameEnd.boardId : 0;
			rematchRequest.timeSlot = selectedTimeSlot;
			rematchRequest.fromSamePosition = continueGameSelected.activeSelf;

			rematchRequest.whiteTime = choosenWhiteTime;
			rematchRequest.blackTime = choosenBlackTime;
			
			MessageHandler.Instance.SendMessage(rematchRequest);
			confirmationPopup.hidePopup();
		},
		() => { confirmationPopup.hidePopup(); });
		confirmationPopup.showPopup();
	}
}
