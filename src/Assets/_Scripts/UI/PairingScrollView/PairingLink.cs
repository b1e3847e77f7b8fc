/*
 * Shows one row of a tournament pairing list: board or table label, which side plays white, time
 * slot and countdown, result, player profiles, and arbiter-call or video-watch controls. A row is
 * bound either through onUpdateItem, when the dynamic scroll view reuses it, or through SetData.
 * Both reset the previous state with clearAll and then call setViewData, which fills the shared
 * header. setViewData then branches into a short result-only layout or the full layout, chosen by
 * changeResultPairingLink. The full layout checks whether the local player is in the game,
 * positions the time texts by game status, fills the two team holders from pooled
 * PlayerViewNonGame objects, and then picks the arbiter-call, watch/join or video view. Later
 * methods read the state set here (PairingData, tournamentItem, tournamentInfo, AmIPartOfGame and
 * the player pools), and the click handlers send PairingData.boardId to the controllers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Messages;
using TMPro;
using CommonLib;

public partial class PairingLink : UIBehaviour, Mosframe.IDynamicScrollViewItem
{
	/// <summary>
	/// Chosen per prefab. When true the row shows only the result and the profiles, and clearAll
	/// and ClearArbiterCallOptions skip every control that only the full layout enables.
	/// </summary>
	[SerializeField] bool changeResultPairingLink;

	[SerializeField] GameObject myProfileBG;
	[SerializeField] GameObject myProfileHeader;

	[SerializeField] RectTransform pairingPanel;

	[SerializeField] Transform timeSlot;
	[SerializeField] Transform requestedTime;
	[SerializeField] Transform startsIn;
	[SerializeField] Text currentTimeSlotText;
	[SerializeField] Text requestedTimeSlotText;
	[SerializeField] CountDownTimer startsInTimer;

	[SerializeField] Text resultText;
	[SerializeField] Image drawIcon;
	[SerializeField] Image draw1Icon;
	[SerializeField] Image draw0Icon;
	[SerializeField] Image winIcon;

	[SerializeField] Button watchButton;
	[SerializeField] GameObject watchButtonImage;
	[SerializeField] GameObject watchBoardImage;
	[SerializeField] GameObject joinCallButtonInsideWatch;
	
	[SerializeField] Button playButton;

	[SerializeField] Button completedGamesButton;

	[SerializeField] Button timeChangeButton;

	[SerializeField] RectTransform leftProfilesHolder;
	[SerializeField] GameObject leftMessageButton;
	[SerializeField] GameObject leftHandRaiseIcon;
	[SerializeField] GameObject leftVolumeButton;
	[SerializeField] GameObject leftMuteIcon;
	[SerializeField] Timer leftTimer;
	[SerializeField] TextMeshProUGUI leftArbiterCallTimesText;
	[SerializeField] GameObject leftTimeChangeRequestHand;

	[SerializeField] RectTransform rightProfilesHolder;
	[SerializeField] GameObject rightMessageButton;
	[SerializeField] GameObject rightHandRaiseIcon;
	[SerializeField] GameObject rightVolumeButton;
	[SerializeField] GameObject rightMuteIcon;
	[SerializeField] Timer rightTimer;
	[SerializeField] TextMeshProUGUI rightArbiterCallTimesText;
	[SerializeField] GameObject rightTimeChangeRequestHand;

	[SerializeField] Text tableNumberText;
	[SerializeField] Text roundNumberText;

	[SerializeField] GameObject joinCallButton;
	[SerializeField] GameObject joinCallButtonImage;
	[SerializeField] GameObject watchButtonInsideJoinCall;
	[SerializeField] TextMeshProUGUI joinCallButtonText;
	[SerializeField] TextMeshProUGUI joinCallButtonTextShadow;
	[SerializeField] TextMeshProUGUI joinCallButtonTopText;
	[SerializeField] TextMeshProUGUI joinCallButtonBottomText;

	[SerializeField] GameObject historyCallButton;
	[SerializeField] Image historyCallButtonGreyout;
	[SerializeField] GameObject joinCallButtonInsideHistory;
	[SerializeField] TextMeshProUGUI arbiterCallTimesText;

	[SerializeField] Image oneVOne;
	[SerializeField] Image fourVFour;
	[SerializeField] GameObject teamABye;
	[SerializeField] GameObject teamBBye;

	[SerializeField] RectTransform whiteKing;
	[SerializeField] RectTransform blackKing;

	[SerializeField] GameObject playerQuestionPanel;
	[SerializeField] GameObject playerQuestionYesNoButton;
	[SerializeField] GameObject playerQuestionTextReplyPanel;
	[SerializeField] TextMeshProUGUI playerQuestionText;
	[SerializeField] TMP_InputField playerReplyInputField;

	/// <summary>
	/// Y positions given in order to the entries of the time-text list built in setPairingInfo. Two
	/// values cover the slot label and its time, four add the "starts in" label and timer, and six
	/// also cover the requested-time pair placed between them.
	/// </summary>
	readonly int[] TWO_TEXTS = new int[] { 60, 25 };
	readonly int[] FOUR_TEXTS = new int[] { 60, 25, -25, -60 };
	readonly int[] SIX_TEXTS = new int[] { 80, 50, 15, -15, -50, -80 };

	/// <summary>
	/// Multiplied by -13 in setViewData, which puts the white king at x = -325 and the black king
	/// at x = 325 before any colour swap.
	/// </summary>
	const int KING_PADDING_X = 25;

	public CommonUtils.GenericCallbackWithData OnHistoryClickCallback { get; set; }
	Messages.TournamentItem tournamentItem;
	Messages.TournamentInfo tournamentInfo;


	/// <summary>
	/// Both are reset on every rebind and by ClearArbiterCallOptions, so a reused row never keeps
	/// the call of the pairing it showed before.
	/// </summary>
	Messages.ArbiterCallResponse callRequest;
	Messages.OnGoingArbiterCall onGoingCall;

	/// <summary>
	/// Scroll-view binding path. Unlike SetData, it neither activates the row nor applies a search
	/// filter, and it takes all inputs from the PairingLinkData cast.
	/// </summary>
	public void onUpdateItem(int index, Mosframe.DynamicScrollViewData data)
	{
		// clearAll runs first because it nulls PairingData. Running it after the assignments would
		// wipe the new data.
		clearAll();
		// A hard cast, so data that is not a PairingLinkData throws InvalidCastException.
		PairingLinkData pData = (PairingLinkData)data;
		myParent = pData.myParent;
		PairingData = pData.pairingItem;
		CurrentRound = pData.currentRound;
		tournamentItem = pData.tournamentItem;
		tournamentInfo = pData.tournamentInfo;
		callRequest = null;
		onGoingCall = null;
		OnHistoryClickCallback = pData.OnHistoryClickCallback;
		setViewData(pData.showCategory, pData.showRoundNo, pData.isCurrentRound, pData.categoryRoundStartTimeList, pData.isVideoWatch, pData.arbiterCallType);
	}

	public string CategoryName { get; private set; } = "Open";

	public virtual void SetData(TournamentPairing myParent, PairingItem pairingItem, TournamentItem tournamentItem, TournamentInfo tournamentInfo, bool showRoundNo, int currentRound, Dictionary<string, DateTime> categoryRoundStartTimeList, bool isCurrentRound, bool isVideoWatch, bool showCategory, string searchString, MessageDataConstants.ArbiterCallType arbiterCallType, CommonUtils.GenericCallbackWithData onHistoryClickCallback)
	{
		// The handler is created before clearAll so that clearAll's ClearCall also resets it. Once
		// created it is kept for later rebinds, even ones without video watch.
		if(isVideoWatch && videoCall == null)
		{
			videoCall = new VideoCallHandler();
		}

		clearAll();
		this.gameObject.SetActive(true);
		this.myParent = myParent;
		PairingData = pairingItem;
		CurrentRound = currentRound;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		OnHistoryClickCallback = onHistoryClickCallback;
		setViewData(showCategory, showRoundNo, isCurrentRound, categoryRoundStartTimeList, isVideoWatch, arbiterCallType);
		// Runs last, because OnSearchInput needs PairingData and may hide the row that was just
		// activated.
		OnSearchInput(searchString);
	}

	VideoCallHandler videoCall;

	private void setViewData(bool showCategory, bool showRoundNo, bool isCurrentRound, Dictionary<string, DateTime> categoryRoundStartTimeList, bool isVideoWatch, MessageDataConstants.ArbiterCallType arbiterCallType)
	{
		// kingPosX starts at 25 * -13 = -325 (white on the left), and blackKingPosX mirrors it at
		// 325.
		int kingPosX = KING_PADDING_X * -13;
		int blackKingPosX = -kingPosX;
		if(tournamentItem.tType == (int)Messages.MessageDataConstants.TournamentType.Normal)
		{
			tableNumberText.text = "Board Number : " + PairingData.boardNumber;
			// With colour type value c, the condition holds when board + c is odd. For example, c
			// = 1 and board 4 give (4 + 1 + 1) % 2 = 0, so the kings swap sides. addPlayerProfiles
			// uses the same test to swap the team holders, and setWinResultView uses its
			// complement.
			if (tournamentInfo.pairingColourType != (int)Messages.MessageDataConstants.PairingColourType.Normal && (PairingData.boardNumber + tournamentInfo.pairingColourType + 1) % 2 == 0 )
			{
				kingPosX = kingPosX * -1;
				blackKingPosX = blackKingPosX * -1;
			}
		}
		else
		{
			tableNumberText.text = "Table Number : " + PairingData.tableNumber;
		}
		ViewUtils.SetXPos(whiteKing, kingPosX);
		ViewUtils.SetXPos(blackKing, blackKingPosX);
		roundNumberText.text = "";
		// The category label takes priority over the round label. If no category ID matches, the
		// label stays empty and CategoryName keeps its previous value ("Open" on a fresh row).
		if(showCategory && tournamentInfo.categoryList != null)
		{
			foreach(var group in tournamentInfo.categoryList)
			{
				if(group.categoryID == PairingData.categoryID)
				{
					CategoryName = group.categoryName;
					roundNumberText.text = "Category : " + CategoryName;
					break;
				}
			}
		}
		else if(showRoundNo)
		{
			roundNumberText.text = "Round : " + CurrentRound;
		}

		if(changeResultPairingLink)
		{
			setChangeResultViewData();
		}
		else
		{
			setNormalPairingViewData(isCurrentRound, categoryRoundStartTimeList, isVideoWatch, arbiterCallType);
		}

	}

	private void setChangeResultViewData()
	{
		// NotStarted and Running show no result marker. Any status not named here is shown as a
		// win.
		switch((MessageDataConstants.PairingLinkStatus)PairingData.gameStatus)
		{
			case MessageDataConstants.PairingLinkStatus.NotStarted:
			case MessageDataConstants.PairingLinkStatus.Running:
				break;
			case MessageDataConstants.PairingLinkStatus.Draw:
				setDrawIcon();
				break;
			case MessageDataConstants.PairingLinkStatus.BothForfeitLoss:
				draw0Icon.gameObject.SetActive(true);
				break;
			default:
				setWinResultView();
				break;
		}
		addPlayerProfiles();
	}

	private void setNormalPairingViewData(bool isCurrentRound, Dictionary<string, DateTime> categoryRoundStartTimeList, bool isVideoWatch, MessageDataConstants.ArbiterCallType arbiterCallType)
	{
		// AmIPartOfGame must be set before setPairingInfo, because it decides the time-change
		// button, the play/watch button and the completed-game icon.
		checkAmIPartOfGame();
		if (AmIPartOfGame)
		{
			myProfileBG.SetActive(true);
			myProfileHeader.SetActive(true);
			if (isCurrentRound)
			{
				// Only rows of the current round publish the local player's pairing to the lobby
				// controller.
				TournamentLobbyController.Instance.MyPairingItem = PairingData;
			}
		}
		else
		{
			if (myProfileBG != null)
			{
				myProfileBG.SetActive(false);
			}
			myProfileHeader.SetActive(false);
		}

		setPairingInfo(categoryRoundStartTimeList);
		addPlayerProfiles();

		bool arbiterCallShown = false;
		// The history mode shows only the stored history for this board. Live calls are looked at
		// only in the other modes.
		if(arbiterCallType == MessageDataConstants.ArbiterCallType.CallHistory)
		{
			ArbiterCallBoardHistory callBoardHistory = ArbiterCallData.Instance.GetCallHistory(PairingData.boardId);
			if(callBoardHistory != null)
			{
				OnArbiterCallBoardHistory(callBoardHistory);
				arbiterCallShown = true;
			}
		}
		else if (isVideoWatch || arbiterCallType != MessageDataConstants.ArbiterCallType.None)
		{
			var callList = ArbiterCallData.Instance.GetCurrentCall(PairingData.boardId);
			if(callList != null && callList.Count > 0)
			{
				// A pairing tied to a specific call shows that call. Otherwise the last entry in
				// the list is used. If callID is set but matches no entry, nothing is shown, yet
				// arbiterCallShown is still true, so the watch/join view below stays hidden.
				if(PairingData.callID > 0)
				{
					foreach(var call in callList)
					{
						if(call.callID == PairingData.callID)
						{
							OnArbiterCallResponse(call);
							break;
						}
					}
				}
				else if(callList.Count > 0)
				{
					OnArbiterCallResponse(callList[callList.Count - 1]);
				}
				arbiterCallShown = true;
			}
			else
			{
				// Used only when the board has no current calls. An ongoing call also counts as
				// shown.
				OnGoingArbiterCall onGoing = ArbiterCallData.Instance.GetOnGoingCall(PairingData.boardId);
				if( onGoing != null)
				{
					OnOnGoingArbiterCall(onGoing);
					arbiterCallShown = true;
				}
			}
		}

		if (isVideoWatch)
		{
			// The watch/join view runs after setPairingInfo, so its Y positions replace those from
			// the time-text loop.
			if(tournamentInfo != null && tournamentInfo.isArbiterCallEnabled && arbiterCallShown == false)
			{
				setWatchJoinView();
			}

			SetupVideoWatch();
		}
	}

	void setWatchJoinView()
	{
		// When joining is allowed, the watch button shows the board image and the inner join
		// control in place of the plain watch image. The time-slot texts move up, to 75 and 45, to
		// make room.
		bool canIJoin = Utilities.CanIJoinTheCall(tournamentItem);
		watchButton.gameObject.SetActive(true);
		watchBoardImage.SetActive(canIJoin);
		watchButtonImage.SetActive(!canIJoin);
		joinCallButtonInsideWatch.SetActive(canIJoin);
		timeSlot.gameObject.SetActive(true);
		currentTimeSlotText.gameObject.SetActive(true);

		if(canIJoin)
		{
			ViewUtils.SetYPos(timeSlot, 75);
			ViewUtils.SetYPos(currentTimeSlotText.transform, 45);
		}
	}
	
	/// <summary>
	/// Filters the row by the search text. A null or empty search shows the row, and a row without
	/// data is always hidden.
	/// </summary>
	public void OnSearchInput(string searchString)
	{
		if(PairingData == null)
		{
			gameObject.SetActive(false);
			return;
		}

		if(searchString != null && searchString.Length > 0)
		{
			// Matching ignores case for player names; table numbers are digits, so case does not
			// matter there. For example, "12" matches table 112 through the table-number check
			// alone.
			searchString = searchString.ToLower();
			// When the table number matches, the active state is left as it is and no names are
			// checked.
			if(!PairingData.tableNumber.ToString().Contains(searchString))
			{
				bool found = false;
				if(PairingData.teamAPlayers != null)
				{
					foreach(TournamentPlayer player in PairingData.teamAPlayers)
					{
						if(player.name.ToLower().Contains(searchString))
						{
							found = true;
							break;
						}
					}
				}
				if(!found && PairingData.teamBPlayers != null)
				{
					foreach(TournamentPlayer player in PairingData.teamBPlayers)
					{
						if(player.name.ToLower().Contains(searchString))
						{
							found = true;
							break;
						}
					}
				}
				// Hidden when neither team has a name containing the text. Null team lists count
				// as no match.
				gameObject.SetActive(found);
			}
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	public PairingItem PairingData { get; private set; }
	public bool AmIPartOfGame { get; private set; }
	public int CurrentRound { get; private set; }

	private void checkAmIPartOfGame()
	{
		// Reset first, so a rebind never carries over the previous row's result. The loops stop at
		// the first player whose ID equals the local player's ID.
		AmIPartOfGame = false;
		for (int i=0; i < PairingData.teamAPlayers.Count; i++)
		{
			if (PairingData.teamAPlayers[i].playerId == PlayerInfo.Instance.playerId)
			{
				AmIPartOfGame = true;
				return;
			}
		}

		for (int i=0; i < PairingData.teamBPlayers.Count; i++)
		{
			if (PairingData.teamBPlayers[i].playerId == PlayerInfo.Instance.playerId)
			{
				AmIPartOfGame = true;
				return;
			}

		}
	}

	private void setPairingInfo(Dictionary<string, DateTime> categoryRoundStartTimeList)
	{
		// The order of the entries must match the order of the Y values in TWO_TEXTS, FOUR_TEXTS
		// and SIX_TEXTS, which are applied by index at the end.
		List<Transform> timePositionList = new List<Transform>();
		timePositionList.Add(timeSlot);
		timePositionList.Add(currentTimeSlotText.transform);

		// The dictionary indexer throws KeyNotFoundException if the category/round key is missing,
		// so the caller must supply a start time for this pairing's category and round.
		DateTime slotStartTime = categoryRoundStartTimeList[Utilities.GetPairingCategoryRoundTimeKey(PairingData.categoryID, CurrentRound)];
		// The slot is an offset in minutes from the round start. For example, a 14:30 start with
		// selectedTimeSlot 45 shows "03:15PM".
		currentTimeSlotText.text = slotStartTime.AddMinutes(PairingData.selectedTimeSlot).ToString("hh:mmtt");
		int[] textYPosts;
		bool anyRequestedTimeChanges = PairingData.requestedTimeSlotList != null && PairingData.requestedTimeSlotList.Count > 0;
		bool showCompletedIcon = false;
		leftTimeChangeRequestHand.SetActive(false);
		rightTimeChangeRequestHand.SetActive(false);
		
		switch ((MessageDataConstants.PairingLinkStatus)PairingData.gameStatus)
		{
			case MessageDataConstants.PairingLinkStatus.NotStarted:
				// Pending time-change requests are shown only to the players in the game and to
				// tournament arbiters. The raised hand marks the team of the player who asked.
				if((AmIPartOfGame || Utilities.IsTournamentArbiter(tournamentItem)) && anyRequestedTimeChanges)
				{
					textYPosts = SIX_TEXTS;
					requestedTime.gameObject.SetActive(true);
					requestedTimeSlotText.gameObject.SetActive(true);
					if(Utilities.AmIPartOfTheTeam(PairingData.teamAPlayers, PairingData.requestedPlayer))
					{
						leftTimeChangeRequestHand.SetActive(true);
					}
					else if(Utilities.AmIPartOfTheTeam(PairingData.teamBPlayers, PairingData.requestedPlayer))
					{
						rightTimeChangeRequestHand.SetActive(true);
					}
					// Inserted before startsIn, so the six Y values run: slot label, slot time,
					// requested label, requested time, starts-in label, timer.
					timePositionList.Add(requestedTime);
					timePositionList.Add(requestedTimeSlotText.transform);
				}
				else
				{
					textYPosts = FOUR_TEXTS;
				}
				startsIn.gameObject.SetActive(true);
				startsInTimer.gameObject.SetActive(true);
				startsInTimer.CountdownTimeInMilli = PairingData.gameStartsIn;
				startsInTimer.StartCountdown();

				// Both sides are in milliseconds. For example, a 10 minute cutoff is 600000 ms,
				// and changes are allowed only while more time than that remains.
				bool timeChangeAllowed = PairingData.gameStartsIn > (tournamentInfo.timeSlotChangeBefore * 60 * 1000);
				if(AmIPartOfGame)
				{
					if(timeChangeAllowed)
					{
						// When the countdown reaches the cutoff, gameStartsIn is set exactly to it
						// and the list is requested again. A rebuilt row then sees "greater than"
						// fail and gives no new callback.
						startsInTimer.SetIntermediateCallbacks(data => {
							PairingData.gameStartsIn = tournamentInfo.timeSlotChangeBefore * 60 * 1000;
							TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
						}, tournamentInfo.timeSlotChangeBefore * 60 * 1000, 0, 0);
					}

					// Even after the cutoff, a player can still open the button to see pending
					// requests.
					if(timeChangeAllowed || anyRequestedTimeChanges)
					{
						timeChangeButton.gameObject.SetActive(true);
					}
				}
				else if(Utilities.CanIScheduleGames(tournamentItem))
				{
					timeChangeButton.gameObject.SetActive(true);
				}
				
				timePositionList.Add(startsIn);
				timePositionList.Add(startsInTimer.transform);
				break;
			case MessageDataConstants.PairingLinkStatus.Running:
				textYPosts = TWO_TEXTS;
				if (AmIPartOfGame)
				{
					playButton.gameObject.SetActive(true);
				}
				else
				{
					watchButton.gameObject.SetActive(true);
				}
				break;
			case MessageDataConstants.PairingLinkStatus.Draw:
				textYPosts = TWO_TEXTS;
				setDrawIcon();
				showCompletedIcon = true;
				break;
			case MessageDataConstants.PairingLinkStatus.BothForfeitLoss:
				textYPosts = TWO_TEXTS;
				draw0Icon.gameObject.SetActive(true);
				showCompletedIcon = true;
				break;
			default:
				textYPosts = TWO_TEXTS;
				setWinResultView();
				showCompletedIcon = true;
				break;
		}

		// Finished games offer the completed-game view to players in the game, to arbiters, and to
		// users whose userType is above EvteFenUser and who share an institution ID with any
		// player on either team. All other users have the button hidden.
		if(showCompletedIcon)
		{
			if(AmIPartOfGame || Utilities.IsTournamentArbiter(tournamentItem))
			{
				showCompletedIcon = true;
			}
			else
			{
				showCompletedIcon = false;
				if(PlayerInfo.Instance.userType > (int)MessageDataConstants.TournamentUserType.EvteFenUser && PlayerInfo.Instance.myInstitutionList != null)
				{
					foreach(int orgID in PlayerInfo.Instance.myInstitutionList)
					{
						foreach(TournamentPlayer player in PairingData.teamAPlayers)
						{
							if(player.institutionIdList.Contains(orgID))
							{
								showCompletedIcon = true;
								break;
							}
						}

						if(!showCompletedIcon)
						{
							foreach(TournamentPlayer player in PairingData.teamBPlayers)
							{
								if(player.institutionIdList.Contains(orgID))
								{
									showCompletedIcon = true;
									break;
								}
							}
						}

						// Stops the search over institutions at the first match.
						if(showCompletedIcon)
						{
							break;
						}
					}
				}
			}
		}

		completedGamesButton.gameObject.SetActive(showCompletedIcon);

		// The loop runs over the chosen Y array, so timePositionList must hold at least that many
		// entries. Each status branch above adds the entries its array needs.
		int textCount = textYPosts.Length;
		for (int i = 0; i < textCount; i++)
		{
			ViewUtils.SetYPos(timePositionList[i].transform, textYPosts[i]);
		}
	}

	private void setDrawIcon()
	{
		// HalfOne draws use drawIcon; every other score type uses draw1Icon.
		if (tournamentInfo.resultScoreType == (int)MessageDataConstants.ResultScoreType.HalfOne)
		{
			drawIcon.gameObject.SetActive(true);
		}
		else
		{
			draw1Icon.gameObject.SetActive(true);
		}
	}

	private void setWinResultView()
	{
		resultText.gameObject.SetActive(true);
		winIcon.gameObject.SetActive(true);
		// Only the magnitudes are kept. The sign chosen below puts the win icon on the winner's
		// side and the score text on the other side.
		float resultPos = Math.Abs(resultText.transform.localPosition.x);
		float winIconPos = Math.Abs(winIcon.transform.localPosition.x);
		string team1Wins = "+  /  -";
		string team2Wins = "-  /  +";
		// Forfeit statuses keep the "+ / -" strings. Other wins use 1-0 for HalfOne, 2-0 for
		// TwoZero and 3-0 for any other score type.
		if (PairingData.gameStatus != (int)MessageDataConstants.PairingLinkStatus.BothForfeitWin && PairingData.gameStatus != (int)MessageDataConstants.PairingLinkStatus.BothForfeitLoss)
		{
			if (tournamentInfo.resultScoreType == (int)MessageDataConstants.ResultScoreType.HalfOne)
			{
				team1Wins = "1  -  0";
				team2Wins = "0  -  1";
			}
			else if(tournamentInfo.resultScoreType == (int)MessageDataConstants.ResultScoreType.TwoZero)
			{
				team1Wins = "2  -  0";
				team2Wins = "0  -  2";
			}
			else
			{
				team1Wins = "3  -  0";
				team2Wins = "0  -  3";
			}
		}
		if(PairingData.gameStatus == (int)MessageDataConstants.PairingLinkStatus.Team1Wins || PairingData.gameStatus == (int)MessageDataConstants.PairingLinkStatus.BothForfeitWin)
		{
			// This is the complement of the swap test in addPlayerProfiles, so here team A is on
			// the left. A team 1 win puts the icon at negative x; when the sides are swapped, the
			// team 2 strings and a negative score position are used.
			if (tournamentInfo.pairingColourType == (int)MessageDataConstants.PairingColourType.Normal || (PairingData.boardNumber + tournamentInfo.pairingColourType ) % 2 == 0)
			{
				resultText.text = team1Wins;
				winIconPos = -winIconPos;
			}
			else
			{
				resultText.text = team2Wins;
				resultPos = -resultPos;
			}
		}
		else
		{
			if (tournamentInfo.pairingColourType == (int)MessageDataConstants.PairingColourType.Normal || (PairingData.boardNumber + tournamentInfo.pairingColourType) % 2 == 0)
			{
				resultText.text = team2Wins;
				resultPos = -resultPos;
			}
			else
			{
				resultText.text = team1Wins;
				winIconPos = -winIconPos;
			}
		}
		
		ViewUtils.SetXPos(winIcon.transform, winIconPos);
		ViewUtils.SetXPos(resultText.transform, resultPos);
	}
	
	/// <summary>
	/// The panel width is fixed at 700. The profile grid cell is offset by 62.5 on x and 65 on y
	/// from the holder centre.
	/// </summary>
	const int PANEL_WIDTH = 700;
	const float FOUR_PROFILE_SCALE = 0.8f;
	const int PROFILE_HOLDER_WIDTH = 250;
	const float COLUMN_X = 62.5f;
	const int ROW_PROFILE_Y = 65;
	Vector2 panelSize;

	/// <summary>
	/// Pools of profile views per team, reused across rebinds. Views are hidden rather than
	/// destroyed, and getPlayerView hands out the inactive ones.
	/// </summary>
	List<PlayerViewNonGame> playerAList = new List<PlayerViewNonGame>();
	List<PlayerViewNonGame> playerBList = new List<PlayerViewNonGame>();

	private void addPlayerProfiles()
	{
		clearAllPlayers();

		// Panels are 330 high by default. One-vs-one rows in the full layout use 250. One-vs-one
		// centres its single profile at (0, 0), while team games use four slots scaled to 0.8.
		int panelHeight = 330;
		float teamAScale = 1.0f;
		float teamBScale = 1.0f;
		float columnX = -COLUMN_X;
		float rowY = ROW_PROFILE_Y;

		int aTeamCount = 1;
		int bTeamCount = 1;

		switch ((MessageDataConstants.GameType)tournamentItem.template.gameType)
		{
			case MessageDataConstants.GameType.OneVsOne :
				if(!changeResultPairingLink)
				{
					panelHeight = PROFILE_HOLDER_WIDTH;
				}
				columnX = 0;
				rowY = 0;
				oneVOne.gameObject.SetActive(true);
				break;
			case MessageDataConstants.GameType.TeamVsTeam :
				aTeamCount = bTeamCount = 4;
				teamAScale = teamBScale = FOUR_PROFILE_SCALE;
				fourVFour.gameObject.SetActive(true);
				break;
		}

		panelSize = ((RectTransform)transform).sizeDelta;
		panelSize.x = PANEL_WIDTH;
		panelSize.y = panelHeight;
		((RectTransform)transform).sizeDelta = panelSize;

		// Same colour-swap test as in setViewData: team B goes in the left holder and team A in
		// the right.
		if (tournamentInfo.pairingColourType != (int)MessageDataConstants.PairingColourType.Normal && (PairingData.boardNumber + tournamentInfo.pairingColourType + 1) %2 == 0 )
		{
			InitiateTeam(false, leftProfilesHolder, teamABye, bTeamCount, teamBScale, columnX, rowY);
			InitiateTeam(true, rightProfilesHolder, teamBBye, aTeamCount, teamAScale, columnX, rowY);
		}
		else
		{
			InitiateTeam(true, leftProfilesHolder, teamABye, aTeamCount, teamAScale, columnX, rowY);
			InitiateTeam(false, rightProfilesHolder, teamBBye, bTeamCount, teamBScale, columnX, rowY);
		}
	}

	void InitiateTeam(bool isTeamA, Transform parent, GameObject byeText, int teamCount, float teamScale, float xPos, float yPos)
	{
		List<TournamentPlayer> playerProfiles;
		List<PlayerViewNonGame> playerList;
		if(isTeamA)
		{
			playerProfiles = PairingData.teamAPlayers;
			playerList = playerAList;
		}
		else
		{
			playerProfiles = PairingData.teamBPlayers;
			playerList = playerBList;
		}
		int pRef, team1Length;
		// Adopts profile views already under the holder that are not yet pooled, clearing and
		// hiding them so getPlayerView can reuse them.
		team1Length = parent.childCount;
		for (pRef = 0; pRef < team1Length; pRef++ )
		{
			PlayerViewNonGame player = parent.GetChild(pRef).GetComponent<PlayerViewNonGame>();
			if(player != null)
			{
				if(!playerList.Contains(player))
				{
					playerList.Add(player);
					player.ClearPlayer();
					player.gameObject.SetActive(false);
				}
			}
		}
		// Counts only entries with a positive player ID. A team with none shows its bye marker
		// instead of profiles.
		team1Length = 0;
		if(playerProfiles != null)
		{
			foreach (TournamentPlayer player in playerProfiles)
			{
				if (player.playerId > 0)
				{
					team1Length ++;
				}
			}
		}

		// Profiles are 130 wide when the team has more than one real player, and 230 when it has
		// exactly one.
		float holderWidth = (team1Length > 1) ? 130 : 230;

		if (team1Length > 0)
		{
			for (pRef = 0; pRef < teamCount; pRef++ )
			{
				PlayerViewNonGame player = getPlayerView(playerList, parent);
				player.ClearPlayer();
				// Entries are read by position, so the players with positive IDs are expected to
				// come first in the list. Slots past that count are shown empty.
				if(pRef < team1Length )
				{
					player.SetPlayerData(playerProfiles[pRef],tournamentItem.tID , (tournamentItem.tType == (int)MessageDataConstants.TournamentType.Normal));
				}
				player.gameObject.SetActive(true);
			
				player.transform.localScale = new Vector3(teamScale, teamScale);
				player.transform.localPosition = new Vector3(xPos, yPos);
				ViewUtils.SetWidth(player.transform, holderWidth);

				// Forms a 2x2 grid. With a start of (-62.5, 65), the slots land at (-62.5, 65),
				// (62.5, 65), (-62.5, -65) and (62.5, -65); y flips only after the second slot.
				xPos = -xPos;
				if (pRef == 1)
				{
					yPos = -yPos;
				}
			}
		}
		else
		{
			byeText.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the first inactive pooled view. InitiateTeam activates each returned view before
	/// asking again, so the same view is not handed out twice. When none is free, a new prefab is
	/// created under the holder, added to the pool and moved to sibling index 1.
	/// </summary>
	PlayerViewNonGame getPlayerView( List<PlayerViewNonGame> playerList, Transform parent)
	{
		int size = playerList.Count;
		for (int i = 0; i < size; i++)
		{
			if(!playerList[i].gameObject.activeSelf)
			{
				return playerList[i];
			}
		}
		var player = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(parent);
		playerList.Add(player);
		player.transform.SetSiblingIndex(1);
		return player;
	}

	void SetupVideoWatch()
	{
		// Only boards with a positive ID get video. Every active profile view from both pools is
		// passed to the handler.
		if(PairingData.boardId > 0)
		{
			if(videoCall == null)
			{
				videoCall = new VideoCallHandler();
			}
			List<BasePlayerView> videoAbleList = new List<BasePlayerView>();
			if(playerAList != null)
			{
				foreach(var view in playerAList)
				{
					if(view.gameObject.activeSelf)
					{
						// When a team's pool has fewer than two views, its single view takes the
						// whole holder size for video.
						if(playerAList.Count < 2)
						{
							view.VideoHolderSize = leftProfilesHolder.sizeDelta;
						}
						videoAbleList.Add(view);
					}
				}
			}

			if(playerBList != null)
			{
				foreach(var view in playerBList)
				{
					if(view.gameObject.activeSelf)
					{
						if(playerBList.Count < 2)
						{
							view.VideoHolderSize = rightProfilesHolder.sizeDelta;
						}
						videoAbleList.Add(view);

					}
				}
			}

			// Tournaments with a positive ID use the organiser or player search place, depending
			// on isEvteFenOrganiser. Otherwise the place is TournamentWatch.
			MessageDataConstants.VideoCallPlace callPlace = tournamentItem != null && tournamentItem.tID > 0 ? tournamentItem.isEvteFenOrganiser ? MessageDataConstants.VideoCallPlace.OrganiserTSearch : MessageDataConstants.VideoCallPlace.PlayerTSearch : MessageDataConstants.VideoCallPlace.TournamentWatch;
			videoCall.SetupVideoWatch(videoAbleList, null, null, transform, null, PairingData.boardId.ToString(), callPlace);
		}
	}

	void clearAllPlayers()
	{
		int size = playerAList.Count;
		for (int i = 0; i < size; i++)
		{
			playerAList[i].ClearPlayer();
			playerAList[i].gameObject.SetActive(false);
		}

		size = playerBList.Count;
		for (int i = 0; i < size; i++)
		{
			playerBList[i].ClearPlayer();
			playerBList[i].gameObject.SetActive(false);
		}

		teamABye.SetActive(false);
		teamBBye.SetActive(false);
	}

	TournamentPairing myParent;
	bool showPlayerMessageButtons;
	/// <summary>
	/// Sets the row height and the top inset of the inner panel: 240/7 by default, 350 for the
	/// result-only layout, and 340/97 when message buttons are shown. The flag is applied to the
	/// volume and message buttons the next time ClearArbiterCallOptions runs, for example through
	/// clearAll.
	/// </summary>
	public void SetPanelSize (bool showForArbiterCalls)
	{
		int paddingTop = 7;
		int panelHeight = 240;
		
		showPlayerMessageButtons = showForArbiterCalls;

		if (changeResultPairingLink)
		{
			panelHeight = 350;
		}
		else if (showPlayerMessageButtons)
		{
			paddingTop = 97;
			panelHeight = 340;
		}

		ViewUtils.SetHeight(transform, panelHeight);
		pairingPanel.offsetMin = new Vector2(pairingPanel.offsetMin.x, paddingTop);
	}

	/// <summary>
	/// Resets the row to a blank state before each rebind. This includes the countdown timer, the
	/// video handler's call and every arbiter-call control.
	/// </summary>
	protected virtual void clearAll() 
	{
		PairingData = null;
		AmIPartOfGame = false;

		if(!changeResultPairingLink)
		{
			requestedTime.gameObject.SetActive(false);
			requestedTimeSlotText.gameObject.SetActive(false);
			startsIn.gameObject.SetActive(false);
			startsInTimer.KillTimer(false);
			startsInTimer.gameObject.SetActive(false);

			leftTimeChangeRequestHand.SetActive(false);
			rightTimeChangeRequestHand.SetActive(false);
			
			watchButton.gameObject.SetActive(false);
			watchButtonImage.SetActive(true);
			watchBoardImage.SetActive(false);
			joinCallButtonInsideWatch.SetActive(false);
			playButton.gameObject.SetActive(false);

			completedGamesButton.gameObject.SetActive(false);

			timeChangeButton.gameObject.SetActive(false);
		}

		resultText.text = "";
		winIcon.gameObject.SetActive(false);
		drawIcon.gameObject.SetActive(false);
		draw1Icon.gameObject.SetActive(false);
		draw0Icon.gameObject.SetActive(false);
		tableNumberText.text = "";

		oneVOne.gameObject.SetActive(false);
		fourVFour.gameObject.SetActive(false);

		if (videoCall != null)
		{
			videoCall.ClearCall();
		}

		ClearArbiterCallOptions();
	}

	/// <summary>
	/// Clears the row and also hides it, unlike clearAll.
	/// </summary>
	public void ClearData()
	{
		clearAll();
		gameObject.SetActive(false);
	}

	public void ClearArbiterCallOptions()
	{
		callRequest = null;
		onGoingCall = null;
		if(!changeResultPairingLink)
		{
			playerQuestionPanel.SetActive(false);
			playerQuestionYesNoButton.SetActive(false);
			playerQuestionTextReplyPanel.SetActive(false);

			joinCallButton.SetActive(false);
			joinCallButtonImage.SetActive(true);
			historyCallButton.SetActive(false);
			joinCallButtonInsideHistory.SetActive(false);
			

			leftHandRaiseIcon.SetActive(false);
			leftTimer.StopTimer(false);
			leftTimer.gameObject.SetActive(false);
			leftArbiterCallTimesText.gameObject.SetActive(false);

			rightHandRaiseIcon.SetActive(false);
			rightTimer.StopTimer(false);
			rightTimer.gameObject.SetActive(false);
			rightArbiterCallTimesText.gameObject.SetActive(false);

			// Visibility follows the flag last set by SetPanelSize instead of being forced off.
			leftVolumeButton.SetActive(showPlayerMessageButtons);
			rightVolumeButton.SetActive(showPlayerMessageButtons);
			leftMessageButton.SetActive(showPlayerMessageButtons);
			rightMessageButton.SetActive(showPlayerMessageButtons);
		}
	}

	public void OnPlayClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendPlayerJoin(PairingData.boardId);
    }

	/// <summary>
	/// Order of checks: users who can schedule games get the arbiter time-change popup; otherwise
	/// pending requests are displayed; otherwise a player in the game asks for the available slots.
	/// </summary>
	public void OnTimeChangeClick()
	{
		AudioObject.Instance.PlayButtonClick();
		if(Utilities.CanIScheduleGames(tournamentItem))
		{
			TournamentLobbyController.Instance.ShowArbiterBeforeGameTimeChangePopup(PairingData, CurrentRound);
		}
		else if(PairingData.requestedTimeSlotList != null && PairingData.requestedTimeSlotList.Count > 0)
		{
			TournamentLobbyController.Instance.ShowRequestedTimeSlotDisplayPopup(PairingData);
		}
		else if(AmIPartOfGame)
		{
			TournamentLobbyController.Instance.RequestAvailableSlotList();
		}
	}

	public void OnWatchClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendWatchGame(PairingData.boardId);
	}

	public void OnCompletedGameClick()
	{
		// Boards without a positive ID ignore the click, with no sound.
		if (PairingData.boardId > 0)
		{
			AudioObject.Instance.PlayButtonClick();
			BaseController.Instance.SendCompletedGameWatch(PairingData.boardId);
		}
	}



	/// <summary>
	/// Acts only when a video handler exists and the row has a parent list. It passes itself to the
	/// parent's MuteAll.
	/// </summary>
	public void ClickedMe()
	{
		if(videoCall != null && myParent != null)
		{
			myParent.MuteAll(this);
		}
	}

	public void SetVolume(float volume)
	{
		if(videoCall != null)
		{
			videoCall.SetVolume(volume);
			// The profile background is shown only while the volume is above 0.5.
			myProfileBG.SetActive(volume > 0.5f);
		}
	}

	/// <summary>
	/// Searches both pools. A view whose PlayerID equals the calling person becomes callingPerson,
	/// and any other pooled view overwrites opponent, so the last non-matching view wins, whether
	/// it is hidden or not. Both outputs stay null when the pools are empty.
	/// </summary>
	private void setCallingPersonAndOpponent(Messages.ArbiterCallResponse callRequest, out PlayerViewNonGame opponent, out PlayerViewNonGame callingPerson)
	{
		opponent = null;
		callingPerson = null;
		foreach(var profile in playerAList)
		{
			if(profile.PlayerID == callRequest.callingPerson)
			{
				callingPerson = profile;
			}
			else
			{
				opponent = profile;
			}
		}

		foreach(var profile in playerBList)
		{
			if(profile.PlayerID == callRequest.callingPerson)
			{
				callingPerson = profile;
			}
			else
			{
				opponent = profile;
			}
		}
	}
}
