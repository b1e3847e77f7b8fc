/*
 * Lets an arbiter reschedule a pairing before it is played. It shows both first players, any
 * player's time-change request with its reason and requested slots, and a schedule time. SetData
 * stores the pairing and tournament data, fills the views, and sizes the popup from the sections
 * that are shown. The schedule time is selectedTimeSlot minutes after the category's round start.
 * It changes through the requested slot views or through DateSelectionPanel. OnScheduleButtonClick
 * confirms and sends a RescheduleTableRequest, and OnGameRescheduleSuccess writes the slot back
 * into the pairing and closes.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using AdvancedInputFieldPlugin;
using Object = UnityEngine.Object;
using TMPro;
using Messages;
using TournamentType = Messages.MessageDataConstants.TournamentType;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using UnityEngine.Networking;
using DG.Tweening;

public class ArbiterBeforeGameTimeChangePopup : BasePopup
{
	[SerializeField]
	private PlayerViewNonGame whitePlayer = null;

	[SerializeField]
	private TextMeshProUGUI whiteTeamNameText = null;

	[SerializeField]
	private GameObject whiteRequestHandRaiseIcon = null;
	
	[SerializeField]
	private PlayerViewNonGame blackPlayer = null;

	[SerializeField]
	private TextMeshProUGUI blackTeamNameText = null;

	[SerializeField]
	private GameObject blackRequestHandRaiseIcon = null;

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
	private GameObject timeChangeRequestReasonHolder = null;
	
	[SerializeField]
	private TextMeshProUGUI timeChangeRequestReasonValue = null;
	
	[SerializeField]
	private GameObject requestedTimeSlotsHolder = null;

	[SerializeField]
	private RectTransform timeSlotPanelTransform = null;
	
	[SerializeField]
	private List<TimeSlotView> requestedTimeSlotList = null;
	
	[SerializeField]
	private TextMeshProUGUI gameScheduleText = null;
	
	private const int TOP_WITH_TEAM_NAME = -270;
	private const int TOP_WITHOUT_TEAM_NAME = -230;
	private const int SINGLE_ROW_HEIGHT = 80;
	/// <summary>
	/// Heights for the requested-slots section in one-row and two-row layouts, with an outer holder
	/// and an inner panel for each.
	/// </summary>
	private const int REQUESTED_TIME_SLOTS_BIGGER_BASE_HEIGHT = 230;
	private const int REQUESTED_TIME_SLOTS_SMALLER_BASE_HEIGHT = 150;
	private const int REQUESTED_TIME_SLOT_BIGGER_INNER_PANEL_HEIGHT = 150;
	private const int REQUESTED_TIME_SLOT_SMALLER_INNER_PANEL_HEIGHT = 80;
	private const int GAME_SCHEDULE_PANEL_HEIGHT = 160;
	private const int GAME_SCHEDULE_BUTTON_HEIGHT = 80;

	private Messages.PairingItem pairing;
	private Messages.TournamentItem tournamentItem;
	private Messages.TournamentInfo tournamentInfo;
	
	/// <summary>
	/// Start of the round with seconds dropped; selectedTimeSlot counts minutes from here.
	/// </summary>
	private DateTime currentRoundStartTime = DateTime.Now;
	private int currentRoundNo;
	private int selectedTimeSlot;

	/// <summary>
	/// Must run before any handler, since they all read the pairing and the round start set here.
	/// currentRoundNo is 1-based.
	/// </summary>
	public void SetData(Messages.PairingItem pairing, Messages.TournamentItem tournamentItem, Messages.TournamentInfo tournamentInfo, int currentRoundNo)
	{
		this.pairing = pairing;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		this.currentRoundNo = currentRoundNo;
		
		setPlayerView();
		setVerticalLayoutGroupItems();

		// Reads the holder height that setVerticalLayoutGroupItems set to 230 or 150, so that call
		// must come first.
		int bottomPanelHeight = (timeChangeRequestReasonHolder.activeSelf ? SINGLE_ROW_HEIGHT : 0)
		                       + (requestedTimeSlotsHolder.activeSelf ? (int)((RectTransform)requestedTimeSlotsHolder.transform).rect.height : 0);
		// Example for a non-team pairing with a four-slot request: headerHeight + 230 + 160 + 0 +
		// (80 + 230) + 160 + 80 + 30.
		int popupHeightToSet = headerHeight
		                       - (int)layoutGroupPanelTransform.offsetMax.y				// Category, Table
		                       + GAME_SCHEDULE_PANEL_HEIGHT								// Schedule Time Panel
		                       + ((boardNumberHolder.activeSelf) ? SINGLE_ROW_HEIGHT : 0)	//Board Number
		                       + bottomPanelHeight										//Change Request Reason, Requested Time Panel
		                       + GAME_SCHEDULE_PANEL_HEIGHT								// Game Schedule Panel
		                       + GAME_SCHEDULE_BUTTON_HEIGHT							// Game Schedule Button
		                       + 30;													// Empty space at bottom

		popupSize.y = popupHeightToSet;;
		updateView();
	}
	
	private void setPlayerView()
	{
		whitePlayer.SetPlayerData(pairing.teamAPlayers[0], "", true, false);
		blackPlayer.SetPlayerData(pairing.teamBPlayers[0], "", true, false);

		// The hand icon appears on whichever side's first player made the request, found by
		// comparing requestedPlayer with the player ids.
		whiteRequestHandRaiseIcon.SetActive(pairing.requestedPlayer == pairing.teamAPlayers[0].playerId);
		blackRequestHandRaiseIcon.SetActive(pairing.requestedPlayer == pairing.teamBPlayers[0].playerId);
		
		if (tournamentItem.tType == (int)TournamentType.Team)
		{
			layoutGroupPanelTransform.offsetMax = new Vector2(layoutGroupPanelTransform.offsetMax.x, TOP_WITH_TEAM_NAME);
			BaseController.Instance.RequestTournamentTeams(tournamentItem.tID, (teamList) =>
			{
				// Team names are found by matching each first player's teamID against the returned
				// team list.
				foreach (var value in teamList.teamList)
				{
					if (pairing.teamAPlayers[0].teamID == value.teamID)
					{
						whiteTeamNameText.text = value.teamName;
					}

					if (pairing.teamBPlayers[0].teamID == value.teamID)
					{
						blackTeamNameText.text = value.teamName;
					}
				}
			});
			
			boardNumberHolder.SetActive(true);
			boardNumberText.text = pairing.boardNumber + "";
		}
		else
		{
			layoutGroupPanelTransform.offsetMax = new Vector2(layoutGroupPanelTransform.offsetMax.x, TOP_WITHOUT_TEAM_NAME);
			whiteTeamNameText.text = "";
			blackTeamNameText.text = "";
			
			boardNumberHolder.SetActive(false);
			boardNumberText.text = "";
		}
	}
	
	private void setVerticalLayoutGroupItems()
	{
		categoryText.text = pairing.teamAPlayers[0].categoryName.categoryName;
		tableNumberText.text = pairing.tableNumber + "";

		// A positive requestedPlayer means a time-change request exists, so the reason and slot
		// sections are shown.
		if (pairing.requestedPlayer > 0)
		{
			requestedTimeSlotsHolder.SetActive(true);
			timeChangeRequestReasonHolder.SetActive(true);

			timeChangeRequestReasonValue.text = pairing.requestReason;
			// Existing slot views are reused up to the smaller count, the first view is cloned for
			// any extra slots, and spare views are cleared. Example: 3 views and 5 slots fill 3
			// and clone 2; 3 views and 2 slots fill 2 and clear 1. Cloning needs at least one view
			// in the list.
			int baseListCount = requestedTimeSlotList.Count;
			int requestedSlotsCount = pairing.requestedTimeSlotList.Count;
			int maxShow = baseListCount < requestedSlotsCount ? baseListCount : requestedSlotsCount;

			for (int i = 0; i < maxShow; ++i)
			{
				requestedTimeSlotList[i].SetTimeSlot(pairing.requestedTimeSlotList[i], true, false, timeSlotChangeCallback);
			}
			
			for (int i = maxShow; i < requestedSlotsCount; ++i)
			{
				var item = Instantiate(requestedTimeSlotList[0], requestedTimeSlotList[0].transform.parent, false);
				item.SetTimeSlot(pairing.requestedTimeSlotList[i], true, false, timeSlotChangeCallback);
				requestedTimeSlotList.Add(item);
			}
			
			// Uses the count from before cloning, so clones are never cleared here.
			for (int i = requestedSlotsCount; i < baseListCount; ++i)
			{
				requestedTimeSlotList[i].Clear();
			}

			// More than three requested slots switch to the two-row heights.
			if (requestedSlotsCount > 3)//Two row view
			{
				ViewUtils.SetHeight(timeSlotPanelTransform, REQUESTED_TIME_SLOT_BIGGER_INNER_PANEL_HEIGHT);
				ViewUtils.SetHeight(requestedTimeSlotsHolder.transform, REQUESTED_TIME_SLOTS_BIGGER_BASE_HEIGHT);
			}
			else// One row view
			{
				ViewUtils.SetHeight(timeSlotPanelTransform, SINGLE_ROW_HEIGHT);
				ViewUtils.SetHeight(requestedTimeSlotsHolder.transform, REQUESTED_TIME_SLOTS_SMALLER_BASE_HEIGHT);
			}
		}
		else
		{
			timeChangeRequestReasonHolder.SetActive(false);
			requestedTimeSlotsHolder.SetActive(false);
		}

		for (int i = 0; i < tournamentInfo.categoryList.Count; i++)
		{
			var cat = tournamentInfo.categoryList[i];
			// Unlike the after-game popup, the category is matched by id rather than by name.
			if (cat.categoryID == pairing.categoryID)
			{
				currentRoundStartTime = Utilities.GetDateTime(cat.roundsTime[currentRoundNo - 1]);
				currentRoundStartTime = currentRoundStartTime.AddSeconds(-currentRoundStartTime.Second);
				break;
			}
		}

		selectedTimeSlot = pairing.selectedTimeSlot;
		setSelectedTimeSlot();
	}

	/// <summary>
	/// A slot view passes itself as data. Among active views, only the tapped one is marked
	/// selected, and its value becomes the schedule slot.
	/// </summary>
	private void timeSlotChangeCallback(object data)
	{
		TimeSlotView timeSlot = (TimeSlotView)data;
		foreach (var slot in requestedTimeSlotList)
		{
			if (slot.gameObject.activeSelf)
			{
				slot.Selection = slot.Equals(timeSlot);
			}
		}

		selectedTimeSlot = timeSlot.TimeSlotValue;
		setSelectedTimeSlot();
	}
	
	void setSelectedTimeSlot()
	{
		string value = currentRoundStartTime.AddMinutes(selectedTimeSlot).ToString("dd-MMM-yyyy hh:mm tt");
		gameScheduleText.text = value;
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
			// becomes 91.
			selectedTimeSlot = (int) Math.Ceiling((dateSelection.GetSelectedInDateTime - currentRoundStartTime).TotalMinutes);
			setSelectedTimeSlot();
			dateSelection.hidePopup();
		});

		dateSelection.SelectDateTime(currentRoundStartTime.AddMinutes(selectedTimeSlot));
		dateSelection.OpenClosePoint = gameScheduleText.gameObject;
		dateSelection.showPopup();
	}
	
	public void OnScheduleButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();

		// Sending a past time is blocked with a toast and the popup stays open.
		if (currentRoundStartTime.AddMinutes(selectedTimeSlot) < DateTime.Now)
		{
			Toast.Instance.ShowToast("You cannot schedule a game in the past. Please choose a future date and time.",
				5, Toast.DisplayPosition.Middle);
			return;
		}
		
		string alertMessage = pairing.teamAPlayers[0].name + " vs " + pairing.teamBPlayers[0].name + "\nCategory : " +
		                      categoryText.text + "        Table Number" + (boardNumberHolder.activeSelf ? " (Board Number)" : "") + " : " +
		                      tableNumberText.text + (boardNumberHolder.activeSelf ? "(" + boardNumberText.text + ")" : "");
		alertMessage += "\nScheduled on : " + currentRoundStartTime.AddMinutes(selectedTimeSlot).ToString("dd-MMM-yyyy hh:mm tt");
		
		ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
		confirmationPopup.SetMessage("Game Reschedule", alertMessage);
		confirmationPopup.SetYesNoButtonText("Reschedule", "Cancel");
		confirmationPopup.SetCallback(() =>
		{
			RescheduleTableRequest rescheduleTableRequest = new RescheduleTableRequest();
			rescheduleTableRequest.tID = tournamentItem.tID;
			rescheduleTableRequest.categoryID = pairing.categoryID;
			rescheduleTableRequest.roundNo = currentRoundNo;
			rescheduleTableRequest.tableNo = pairing.tableNumber;
			rescheduleTableRequest.boardNo = pairing.boardNumber;
			rescheduleTableRequest.timeSlot = selectedTimeSlot;
			
			MessageHandler.Instance.SendMessage(rescheduleTableRequest);
			confirmationPopup.hidePopup();
		},
		() => { confirmationPopup.hidePopup(); });
		confirmationPopup.showPopup();
	}

	/// <summary>
	/// Writes the sent slot into the pairing object, which setVerticalLayoutGroupItems reads as the
	/// starting slot the next time SetData gets this pairing.
	/// </summary>
	public void OnGameRescheduleSuccess()
	{
		pairing.selectedTimeSlot = selectedTimeSlot;
		hidePopup();
	}
}
