/*
 * Builds the slide-out menu afresh on each SlidePopup. It hides every item, picks an item list and
 * relabels some entries according to the active controller and its game or tournament state, then
 * walks the list. Each item whose condition passes is activated and placed in list order, and the
 * popup height follows from the number of visible items. Each click handler closes the menu, plays
 * the button sound and hands off to the matching controller.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class MenuPopUp : BasePopup
{
	[SerializeField] private GameObject profile;
	[SerializeField] private GameObject myAcademy;
	[SerializeField] private GameObject goPremium;
	[SerializeField] private GameObject myWars;
	[SerializeField] private GameObject arbiterList;
	[SerializeField] private GameObject addExcludePlayers;
	[SerializeField] private GameObject pairing;
	[SerializeField] private GameObject announceResults;
	[SerializeField] private GameObject tournamentSetup;
	[SerializeField] private GameObject leaderboard;
	[SerializeField] private GameObject statistics;
	[SerializeField] private GameObject academies;
	[SerializeField] private GameObject members;
	[SerializeField] private GameObject watchAll;
	[SerializeField] private GameObject tutorial;
	[SerializeField] private GameObject settings;
	[SerializeField] private GameObject rateUs;
	[SerializeField] private GameObject appInfo;
	[SerializeField] private GameObject support;
	[SerializeField] private GameObject logout;
	[SerializeField] private Text profileText;
	[SerializeField] private Image profilePic;
	[SerializeField] private Image myAcademyLogo;
	[SerializeField] private Text goPremiumText;
	[SerializeField] private Text myWarsText;
	[SerializeField] private Text leaderboardText;
	[SerializeField] private Text logoutText;
	[SerializeField] private Text tutorialText;
	[SerializeField] private Text infoText;
	[SerializeField] private Text membersText;

	/// <summary>
	/// Height is MIN_HEIGHT plus INCREMENT_HEIGHT per visible item, capped at MAX_HEIGHT.
	/// </summary>
	private const int MAX_HEIGHT = 1206;
	private const int MIN_HEIGHT = 76;
	private const int INCREMENT_HEIGHT = 110;

	public override void SlidePopup(int slidePlace)
	{
		// The popup is reused, so all items are hidden first and only those passing their checks
		// below are shown again.
		clearAll();

		ABFeatures abFeature = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();


		// Labels go back to their defaults each time, because the branches below rename them for
		// other contexts.
		goPremiumText.text = "Go Premium";
		myWarsText.text = "My Wars";
		leaderboardText.text = "Leaderboard";
		logoutText.text = "Exit Chess Era";
		tutorialText.text = "Terms & Conditions";
		// The lobby list stays in use when the controller is neither a game table nor a tournament
		// lobby.
		List<MessageDataConstants.MenuList> menuList = ValueConstants.LOBBY_MENU_LIST;
		// Looked up once with argument 0 and shared by the tournament-related cases below.
		TournamentItem tournamentItem = BaseController.Instance.GetTournamentItem(0);
		TournamentInfo tournamentInfo = BaseController.Instance.GetTournamentInfo(0);
		if (BaseController.Instance is GameTableController)
		{
			// In online coaching the coaching-history check comes first, then controlling coach,
			// then online coach; everyone else gets the student list.
			if (GameTableController.Instance.IsOnlineCoaching)
			{
				if (GameTableController.Instance.IsCoachingHistory)
				{
					menuList = ValueConstants.GAME_MENU_LIST;
					logoutText.text = "Back to Lobby";
				}
				else if (GameTableController.Instance.AmIControllingCoach)
				{
					menuList = ValueConstants.CONTROLLING_COACH_MENU_LIST;
					logoutText.text = "End Session";
				}
				else if (GameTableController.Instance.AmIOnlineCoach)
				{
					menuList = ValueConstants.COACHING_COACH_MENU_LIST;
					logoutText.text = "Leave Session";
				}
				else
				{
					menuList = ValueConstants.COACHING_STUDENT_MENU_LIST;
				}
			}
			else
			{
				menuList = ValueConstants.GAME_MENU_LIST;
				BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
				// A stored board setup with gameSubVariation 5 shows "Back to Lobby"; otherwise
				// "Resign" appears only in an unfinished one-on-one game the player is not
				// spectating.
				if (boardSetup != null && boardSetup.gameSubVariation == 5)
				{
					logoutText.text = "Back to Lobby";
				}
				else
				{
					logoutText.text = GameTableController.Instance.IsOneOnOne &&
						!GameTableController.Instance.IsGameComplete && !GameTableController.Instance.IsSpectator ? "Resign" : "Back to Lobby";
				}
				// In a finished tournament game, an arbiter of a tournament that is not yet
				// completed gets the arbiter list, with the wars item relabelled for rescheduling.
				if (GameTableController.Instance.IsTournament && GameTableController.Instance.IsGameComplete)
				{
					TournamentItem gameTournamentItem = GameTableController.Instance.GetTournamentItem(GameTableController.Instance.TournamentGameInfo.tID);
					if (!gameTournamentItem.isCompleted && Utilities.IsTournamentArbiter(gameTournamentItem))
					{
						myWarsText.text = "Reschedule the Game";
						menuList = ValueConstants.ARBITER_GAME_MENU_LIST;
					}
				}
			}
		}
		else if (BaseController.Instance is TournamentLobbyController)
		{
			// In the tournament lobby four items keep their objects but change labels; their click
			// handlers branch on this context or on the label text.
			goPremiumText.text = "Cheat Detection";
			myWarsText.text = "Previous Rounds";
			leaderboardText.text = "Other Tournaments";
			logoutText.text = "Back to Lobby";
			menuList = ValueConstants.TOURNAMENT_LOBBY_MENU_LIST;
		}

		int itemCount = menuList.Count;
		int menuIndex = 0;
		// Each shown item is moved to sibling position menuIndex, so visible items take
		// consecutive positions in menuList order; a break inside a case block skips the item
		// without counting it.
		for (int i = 0; i < itemCount; i++)
		{
			switch (menuList[i])
			{
				case MessageDataConstants.MenuList.Profile:
					{
						profile.SetActive(true);
						profile.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
						profileText.text = PlayerInfo.Instance.name;
						ImageHandler.Instance.DownloadProfilePic(PlayerInfo.Instance.playerId, PlayerInfo.Instance.fbID,
							PlayerInfo.Instance.profileImageType, profilePic, true, true);
					}
					break;
				case MessageDataConstants.MenuList.GoPremium:
					{
						if (BaseController.Instance is TournamentLobbyController)
						{
							// In the tournament lobby the item needs cheat detection enabled and
							// an arbiter; in other contexts it always shows.
							if (!TournamentLobbyController.Instance.TournamentInfo.enableCheatDetection ||
								!Utilities.IsTournamentArbiter(tournamentItem))
							{
								break;
							}
						}
						goPremium.SetActive(true);
						goPremium.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.MyAcademy:
					{
						// Needs userType 3 and a positive institution ID; the logo appears only
						// when the download callback runs, after the item is already shown.
						if (PlayerInfo.Instance.userType != 3 || GlobalData.Instance.CurrentInstitutionID <= 0)
						{
							break;
						}
						ImageHandler.Instance.DownloadAcademyLogo(delegate (Sprite sprite)
						{
							myAcademyLogo.gameObject.SetActive(true);
							myAcademyLogo.sprite = sprite;
							ViewUtils.SetNativeSize(myAcademyLogo, 92, 92);
						});
						myAcademy.SetActive(true);
						myAcademy.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.ArbiterList:
					{
						// Shown for private tournaments or to arbiters.
						if (!tournamentItem.isPrivate && !Utilities.IsTournamentArbiter(tournamentItem))
						{
							break;
						}
						arbiterList.SetActive(true);
						arbiterList.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.AddExcludePlayers:
					{
						// Hidden when the player cannot edit members, or when pairingType is 3 and
						// pairing has already been announced.
						if (!Utilities.CanIEditTournamentMembers(tournamentItem) ||
							(BaseController.Instance.GetTournamentItem(0).pairingType == 3 && TournamentLobbyController.Instance.HasPairingAnnounced()))
						{
							break;
						}
						addExcludePlayers.SetActive(true);
						addExcludePlayers.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Pairing:
					{
						// Pairing and AnnounceResults split on IsFinalRound: pairing before the
						// final round, announcing results in it, both only for players who may
						// pair.
						if (!Utilities.CanIDoPairing(tournamentItem) || Utilities.IsFinalRound(tournamentInfo))
						{
							break;
						}
						pairing.SetActive(true);
						pairing.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.AnnouceResults:
					{
						if (!Utilities.CanIDoPairing(tournamentItem) || !Utilities.IsFinalRound(tournamentInfo))
						{
							break;
						}
						announceResults.SetActive(true);
						announceResults.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.TournamentSetup:
					{
						if (!Utilities.CanIDoPairing(tournamentItem))
						{
							break;
						}
						tournamentSetup.SetActive(true);
						tournamentSetup.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.MyWars:
					{
						// The tournament lobby needs CurrentRound of at least 2, a tournament game
						// needs scheduling permission, and other contexts always show the item.
						if (BaseController.Instance is TournamentLobbyController) // no previous rounds before the second round
						{
							if (TournamentLobbyController.Instance.CurrentRound <= 1)
								break;
						}
						else if (BaseController.Instance is GameTableController &&
							GameTableController.Instance.IsTournament && 
							!Utilities.CanIScheduleGames(GameTableController.Instance.GetTournamentItem(GameTableController.Instance.TournamentID)))
						{
							break;
						}
						myWars.SetActive(true);
						myWars.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Leaderboard:
					{
						// Always shown in the tournament lobby; elsewhere only with a positive
						// institution ID.
						if (!(BaseController.Instance is TournamentLobbyController) && GlobalData.Instance.CurrentInstitutionID <= 0)
						{
							break;
						}
						leaderboard.SetActive(true);
						leaderboard.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Statistics:
					{
						if (PlayerInfo.Instance.userType != 3)
						{
							break;
						}
						statistics.SetActive(true);
						statistics.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Academies:
					{
						MyInstitutionsResponse myInstitutionsResponse = GlobalData.Instance.GetStoredSocketMessage<MyInstitutionsResponse>();
						// Needs a stored response listing more than one institution; a missing
						// response hides the item.
						if (myInstitutionsResponse == null || myInstitutionsResponse.institutionList.Count <= 1)
						{
							break;
						}
						academies.SetActive(true);
						academies.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Members:
					{
						if (!(BaseController.Instance is GameTableController) || !GameTableController.Instance.AmIOnlineCoach)
						{
							break;
						}
						members.SetActive(true);
						members.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.WatchAll:
					{
						// All four must hold: tournament lobby, video enabled, arbiter, and
						// pairing announced.
						if (!(BaseController.Instance is TournamentLobbyController) || !tournamentInfo.videoEnabled ||
							!Utilities.IsTournamentArbiter(tournamentItem) || !TournamentLobbyController.Instance.HasPairingAnnounced())
						{
							break;
						}
						watchAll.SetActive(true);
						watchAll.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Tutorial:
					{
						tutorial.SetActive(true);
						tutorial.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Settings:
					{
						settings.SetActive(true);
						settings.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.RateUs:
					{
						rateUs.SetActive(true);
						rateUs.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.AppInfo:
					{
						appInfo.SetActive(true);
						appInfo.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Support:
					{
						support.SetActive(true);
						support.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
				case MessageDataConstants.MenuList.Logout:
					// Shown outside the game table, when the tournament lookup with -1 returns
					// null, or to spectators, after the game ends, or when resigning is allowed.
					// Short-circuiting means TournamentGameInfo is read only for a running
					// tournament game of a player.
					if (!(BaseController.Instance is GameTableController) || GameTableController.Instance.GetTournamentItem(-1) == null ||
						GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete ||
						GameTableController.Instance.TournamentGameInfo.allowResign)
					{
						logout.SetActive(true);
						logout.transform.SetSiblingIndex(menuIndex);
						menuIndex++;
					}
					break;
			}
		}

		// 8 visible items give 76 + 8*110 = 956; 11 give 1286, which is capped, so from 11 items
		// on the height stops growing.
		int popUpHeight = MIN_HEIGHT + menuIndex * INCREMENT_HEIGHT;
		if (popUpHeight > MAX_HEIGHT)
		{
			popUpHeight = MAX_HEIGHT;
		}
		popupSize.y = popUpHeight;
		updateView();
		// The new size is applied through updateView before the base slide runs.
		base.SlidePopup(slidePlace);
	}

	// close all
	private void clearAll()
	{
		profile.SetActive(false);
		myAcademy.SetActive(false);
		goPremium.SetActive(false);
		myWars.SetActive(false);
		arbiterList.SetActive(false);
		addExcludePlayers.SetActive(false);
		pairing.SetActive(false);
		announceResults.SetActive(false);
		tournamentSetup.SetActive(false);
		leaderboard.SetActive(false);
		statistics.SetActive(false);
		academies.SetActive(false);
		members.SetActive(false);
		watchAll.SetActive(false);
		tutorial.SetActive(false);
		settings.SetActive(false);
		rateUs.SetActive(false);
		appInfo.SetActive(false);
		support.SetActive(false);
		logout.SetActive(false);
	}

	/// <summary>
	/// Handlers close the menu first, then play the click and dispatch.
	/// </summary>
	public void OnProfileClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.requestProfileInfo();
	}

	public void OnMyAcademyClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		LobbyController.Instance.RequestForMembersListWindow();
	}

	public void OnGoPremiumClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		// Acts only when relabelled for cheat detection, so in other contexts a click just closes
		// the menu.
		if (goPremiumText.text.Equals("Cheat Detection"))
		{
			BaseController.Instance.ShowTournamentCheatDetectionPopup();
		}
	}

	public void OnMyWarsClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		// The lobby context decides first, then the rescheduling label; otherwise running wars are
		// shown.
		if (BaseController.Instance is TournamentLobbyController)
		{
			TournamentLobbyController.Instance.RequestPreviousRoundPairingList();
		}
		else if (myWarsText.text.Equals("Reschedule the Game"))
		{
			GameTableController.Instance.OnRescheduleGameClick();
		}
		else
		{
			BaseController.Instance.ShowWarZonePopup(MessageDataConstants.WarsListType.MyRunningWars);
		}
	}

	public void OnArbiterListClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		TournamentLobbyController.Instance.OnArbiterListClick();
	}

	public void OnAddExcludePlayersClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		TournamentLobbyController.Instance.ShowAddParticipantsPopup();
	}

	public void OnPairingClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		TournamentLobbyController.Instance.OnPairingMenuClick();
	}

	public void OnResultsAnnouceClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		ConfirmationPopup confirm = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(
			PopupLayer.Instance.Layer2);
		confirm.SetMessage("Announce Results?", "Do you want to Announce the Final Results and End the Tournament?");
		// The results message is sent only on confirmation, with the current tournament ID, and
		// the dialog then hides itself.
		confirm.SetCallback(delegate ()
		{
			MessageHandler.Instance.SendMessage(new AnnounceTournamentResults()
			{
				tID = TournamentLobbyController.Instance.TournamentID
			});
			confirm.hidePopup();
		});
		confirm.showPopup();
	}

	public void OnTournamentSetupClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		TournamentLobbyController.Instance.SendTournamentSetupRequest();
	}

	public void OnLeaderboardClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		if (BaseController.Instance is TournamentLobbyController)
		{
			TournamentListResponse tournamentListResponse = GlobalData.Instance.GetStoredSocketMessage<TournamentListResponse>();
			if (tournamentListResponse != null)
			{
				BaseController.Instance.ShowTournamentListPopup(tournamentListResponse,
					TournamentLobbyController.Instance.TournamentItem);
			}
			else
			{
				BaseController.Instance.ShowTournamentListPopup();
			}
		}
		else
		{
			BaseController.Instance.RequestLeaderboard(PlayerInfo.Instance.playerId, GlobalData.Instance.CurrentInstitutionID);
		}
	}

	public void OnCompletedGamesClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.ShowWarZonePopup(MessageDataConstants.WarsListType.MyWarsHistory);
	}

	public void OnStatisticsClick()
	{
		// Unlike the other handlers, this one leaves the menu open.
		AudioObject.Instance.PlayButtonClick();
		LobbyController.Instance.ShowEditProgressItemsPopup();
	}

	public void OnAcademiesClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		LobbyController.Instance.ShowMyAcademyListPopup();
	}

	public void OnMembersClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.OpenCreateCoachingSessionPopup(null, ValueConstants.PopupState.AddOrRemoveMembers);
	}

	public void OnWatchAllClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		if (BaseController.Instance is TournamentLobbyController)
		{
			TournamentLobbyController.Instance.ShowWatchAllTournamentPlayersPopup();
		}
	}

	public void OnTutorialClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		// Tournament contexts show tournament info; elsewhere an external page opens in the
		// browser, matching the label set in SlidePopup.
		if (BaseController.Instance is TournamentLobbyController ||
			(BaseController.Instance is GameTableController && GameTableController.Instance.IsTournament))
		{
			BaseController.Instance.ShowTournamentInfoPopup(null, null, true);
		}
		else
		{
			Application.OpenURL("http://www.boardgame-app.example/privacypolicy.html");
		}
	}

	public void OnSettingsClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.ShowSettingsPopUp();
	}

	public void OnRateUs()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		LobbyController.Instance.RequestRateUs();
	}

	public void OnAppInfoClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		// Only writes a log line after closing the menu.
		Debug.Log("AppInfo");
	}

	public void OnSupportClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		Utilities.SendSupportMail("");
	}

	public void OnLogoutClick()
	{
		hidePopup();
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.OnExitClick();
	}

	public override void hidePopup()
	{
		// Only forwards to the base implementation.
		base.hidePopup();
	}
}
