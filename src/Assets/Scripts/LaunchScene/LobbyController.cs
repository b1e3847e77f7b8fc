/*
 * Runs the lobby scene. On load it puts the lobby buttons, menu bar and close buttons on two
 * layers, then takes at most one action, chosen by the first matching key in the load data. It
 * then checks for a live game search, a changed season and profile data that was not updated, and
 * opens the puzzle or war request list when requests are pending. After that it receives server
 * responses and chat events, passes each to whichever popup is open, and refreshes the
 * notification badges on the play buttons and the bottom buttons. playButtons is set in
 * onSceneLoad, and the handlers that use it rely on that having run.
 */
using Messages;
using CommonLib;
using CommonLib.Popup;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyController : BaseController
{
    /// <summary>
    /// Hidden in Awake and shown only by SetAcademyLogo, once the logo sprite has been downloaded.
    /// </summary>
    [SerializeField]
    private Image academyLogo;

    [SerializeField]
    private Text academyName;

    /// <summary>
    /// Singleton PlayerButtons instance created in onSceneLoad; the response and chat handlers
    /// below refresh its puzzle, war zone and course badges.
    /// </summary>
    private PlayerButtons playButtons;

    /// <summary>
    /// Casts the shared BaseController.instance, so it gives a usable value only while the active
    /// controller is a LobbyController; a controller of another type makes the cast throw.
    /// </summary>
    public static LobbyController Instance
	{
		get
		{
			return (LobbyController)BaseController.instance;
		}
	}

    protected override void Awake()
    {
        base.Awake();

        // Starts hidden so that no logo shows until SetAcademyLogo finds a downloaded sprite.
        academyLogo.gameObject.SetActive(false);
        SetAcademyLogo();
        // An institution ID of zero or less means no institution is selected, so the name stays
        // empty and CurrentInstitution is never read.
        academyName.text = GlobalData.Instance.CurrentInstitutionID > 0 ? GlobalData.Instance.CurrentInstitution.institutionName : "";

        // The short-circuit keeps CurrentInstitution from being read when no institution is
        // selected.
        if (GlobalData.Instance.CurrentInstitutionID > 0 && GlobalData.Instance.CurrentInstitution.isDarkBG)
        {
            background.color = Color.black;
        }
    }

	public override void onSceneLoad(Dictionary<string, object> loadData)
	{
		base.onSceneLoad(loadData);

        // The play buttons and bottom buttons go on layer2 and the menu bar and close buttons on
        // layer1; only the PlayerButtons reference is kept, for later badge updates.
        PrefabHandler.Instance.getNewPrefab<LobbyBottomButtons>(layer2.transform, true);
        playButtons = PrefabHandler.Instance.getSingleTonPrefabs<PlayerButtons>(layer2.transform, true);

        PrefabHandler.Instance.getNewPrefab<MenuBar>(layer1.transform, true);
        PrefabHandler.Instance.getNewPrefab<CloseButtons>(layer1.transform, true);

        // Only the first matching key in this chain is acted on. For example, load data that holds
        // both OpenWarZone and TournamentList opens just the war zone popup. Each value is unboxed
        // straight to the expected enum or long, so a value of another type throws.
        if (loadData.ContainsKey("OpenCreateWar"))
        {
            ShowCreateWarPopup(null, null);
        }
        else if (loadData.ContainsKey("OpenWarZone"))
        {
            ShowWarZonePopup((MessageDataConstants.WarsListType)loadData["OpenWarZone"], null);
        }
        else if (loadData.ContainsKey("PuzzlePopup"))
        {
            ShowPuzzlePopup((MessageDataConstants.PuzzleListType)loadData["PuzzlePopup"], null, 1);
        }
        else if (loadData.ContainsKey("CourseListPopup"))
        {
            // Sends the folder structure request and then the question list request for the course
            // ID in the load data, without waiting for either response.
            RequestMyDBStructure(MessageDataConstants.DBFileType.Folder);
            SendCourseQuestionListRequest((long)loadData["CourseListPopup"]);
        }
        else if (loadData.ContainsKey("CoachingListPopup"))
        {
            RequestMyOnlineCoachingList("", "");
        }
		else if (loadData.ContainsKey("CurrentTournament"))
		{
			SendTournamentLobbyRequest((long)loadData["CurrentTournament"]);
		}
		else if (loadData.ContainsKey("TournamentList"))
		{
			ShowTournamentListPopup(null, null);
		}

        // Hidden after the load-data branch runs, even though some branches only send requests
        // whose responses arrive later.
        PopupLayer.Instance.HideBusyCursor(0);

        // These checks run on every lobby load, whatever the load data held.
        checkLiveGameRequests();
        checkSeasonEnd();
        checkProfileData();

        // clear open board data
        LocalStorageUtils.clearData("currentBoardID");

        // Pending requests open their lists automatically, after any popup opened by the load-data
        // branch above.
        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(MessageDataConstants.PuzzleListType.PuzzleRequests, null, 1);
        }

        if (SQLConnection.Instance.GetGameRequestCount() > 0)
        {
            ShowWarZonePopup(MessageDataConstants.WarsListType.WarRequests, null);
        }

        // Request received unsolved question count from server

        if (CommonLib.PlayerInfo.Instance.userType == 1 && !PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            // Sent only for userType 1, and only when no CourseListPopup has been instantiated
            // yet.
            HasUnsolvedQuestionsRequest hasUnsolvedQuestionsRequest = new HasUnsolvedQuestionsRequest();
            MessageHandler.Instance.SendMessage(hasUnsolvedQuestionsRequest, false);
        }
    }

    /// <summary>
    /// Does nothing until the logo has been downloaded, so the logo stays hidden. Once it has, the
    /// sprite is shown and sized with 600 and 500 at Y -40 in landscape, or with 600 and 400 at Y 0
    /// in portrait.
    /// </summary>
    public void SetAcademyLogo()
    {
        if (CommonSprites.Instance.LogoDownloaded)
        {
            academyLogo.gameObject.SetActive(true);
            academyLogo.sprite = CommonSprites.Instance.AcademyLogo;

            if (GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetNativeSize(academyLogo, 600, 500);
                ViewUtils.SetYPos(academyLogo.transform, -40);
            }
            else
            {
                ViewUtils.SetNativeSize(academyLogo, 600, 400);
                ViewUtils.SetYPos(academyLogo.transform, 0);
            }
        }
    }

    /// <summary>
    /// Walks the stored game requests from last to first. It skips links with sub-variation 5 and
    /// links whose status has reached GameOver, and stops at the first remaining link that includes
    /// this player, reopening that link's opponent search popup. The flag passed is true when this
    /// player is the first in team A, which reads teamAPlayers[0], so a matching link must have at
    /// least one team A player.
    /// </summary>
    private void checkLiveGameRequests()
    {
        List<BaseGameLink> requestsList = SQLConnection.Instance.GetGameRequests();

        for (int i = requestsList.Count - 1; i >= 0; i--)
        {
            BaseGameLink link = requestsList[i];
            if (link.gameTemplate.gameSubVariation != 5 && link.linkStatus < (int)GameStatus.GameOver)
            {
                if (Utilities.AmIPartOfTheGame(link))
                {
                    showOpponentsSearchPopup(link.gameTemplate.gameType, link.gameLinkId,
                        link.selectedGroupList, link.institutionId,
                        link.teamAPlayers, link.teamBPlayers,
                        link.teamAPlayers[0].playerId == PlayerInfo.Instance.playerId,
                        link.gameTemplate.gameSubVariation, link.gameTemplate.duration);
                    // Only one search popup is shown: the one for the last matching entry in list
                    // order.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Compares the locally stored season ID with the current one. For example, a stored 7 with a
    /// current 8 sends SeasonEndRequest for 7, and the stored value is updated only when
    /// OnSeasonEndResponse arrives, so every lobby load until then sends the request again. A
    /// stored value of 0 or less, or one equal to the current season, just stores the current ID.
    /// </summary>
    private void checkSeasonEnd()
    {
        long seasonId = LocalStorageUtils.getLongValue("SeasonID");

        if (seasonId > 0 && seasonId != GlobalData.Instance.CurrentSeason.seasonId)
        {
            SeasonEndRequest request = new SeasonEndRequest();
            request.seasonId = seasonId;
            MessageHandler.Instance.SendMessage(request, true);
        }
        else
        {
            LocalStorageUtils.storeLocally("SeasonID", GlobalData.Instance.CurrentSeason.seasonId);
        }
    }

    private void checkProfileData()
    {
        if (!GlobalData.Instance.UpdatedPlayerData)
        {
            requestProfileInfo();
        }
    }

    /// <summary>
    /// With an institution selected, chat always opens. Otherwise the profile list query runs, and
    /// chat opens only if it returns at least one entry; if it returns none, a "No Friends"
    /// information popup is shown instead.
    /// </summary>
    public void OnChatButtonClicked()
    {
        if ((GlobalData.Instance.CurrentInstitutionID > 0) || SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, false).Count > 0)
        {
            BaseController.Instance.OpenChatWindow();
        }
        else
        {
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);

            informationPopup.SetMessage("No Friends", "You do not have any friends to chat with. Please make some friends by playing games and chat.", "Okay");
            informationPopup.showPopup();
        }
    }

    /// <summary>
    /// Shows the leaderboard with the season-end results. It then stores the current season ID, so
    /// the next checkSeasonEnd finds the two IDs equal and sends no request, and clears the stored
    /// leaderboard time.
    /// </summary>
    public void OnSeasonEndResponse(SeasonEndResponse endResponse)
    {
        LeaderboardPopup leaderboardPopup = PrefabHandler.Instance.getSingleTonPrefabs<LeaderboardPopup>(PopupLayer.Instance.Layer2);
        leaderboardPopup.showPopup();
        leaderboardPopup.SetSeasonEndResponse(endResponse);

        LocalStorageUtils.storeLocally("SeasonID", GlobalData.Instance.CurrentSeason.seasonId);
        LocalStorageUtils.clearData("LeaderboardReceivedTime");
    }

    public void OnPuzzleStart(SolvePuzzleResponse puzzleStart)
    {
        GoToGameTable("PuzzleStart", puzzleStart);
    }

    /// <summary>
    /// After the base handling, refreshes both puzzle badges and opens the puzzle request list if
    /// any requests are pending. OnPuzzleLink below follows the same steps.
    /// </summary>
    public override void ReceivedPuzzleList(PuzzleListResponse puzzleList)
    {
        base.ReceivedPuzzleList(puzzleList);

        playButtons.UpdatePuzzleNotif();
        LobbyBottomButtons.Instance.UpdatePuzzleNotif();

        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(MessageDataConstants.PuzzleListType.PuzzleRequests, null, 1);
        }
    }

    public override void OnPuzzleLink(PuzzleLink puzzleLink)
    {
        base.OnPuzzleLink(puzzleLink);

        playButtons.UpdatePuzzleNotif();
        LobbyBottomButtons.Instance.UpdatePuzzleNotif();

        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(MessageDataConstants.PuzzleListType.PuzzleRequests, null, 1);
        }
    }

    /// <summary>
    /// Reacts only to chats in the current institution, or with institution 0, which also covers a
    /// null chat, and only once playButtons exists. Chat type 9 updates war zone state: the badge,
    /// the icon in an open war zone popup, and the request list when requests exist. Other chat
    /// types update only the chat badge, and a null chat refreshes both.
    /// </summary>
    protected override void handleSingleChatView(SingleChat singleChat)
    {
        base.handleSingleChatView(singleChat);

        // A null chat maps to institution 0, so it passes the institution check below.
        int chatInstitutionId = singleChat != null ? SQLConnection.Instance.GetInstitutionId(singleChat.groupId) : 0;

        if (chatInstitutionId == GlobalData.Instance.CurrentInstitutionID || chatInstitutionId == 0)
        {
            if (playButtons != null)
            {
                if (singleChat != null)
                {
                    if (singleChat.chatType != 9)
                    {
                        LobbyBottomButtons.Instance.UpdateChatNotif();
                    }
                    else
                    {
                        playButtons.UpdateWarZoneNotif();

                        if (warZonePopup != null && warZonePopup.IsOpen)
                        {
                            warZonePopup.UpdateWarRequestNotifIcon();
                        }

                        if (SQLConnection.Instance.GetGameRequestCount() > 0)
                        {
                            ShowWarZonePopup(MessageDataConstants.WarsListType.WarRequests, null);
                        }
                    }
                }
                else
                {
                    playButtons.UpdateWarZoneNotif();
                    LobbyBottomButtons.Instance.UpdateChatNotif();

                    if (SQLConnection.Instance.GetGameRequestCount() > 0)
                    {
                        ShowWarZonePopup(MessageDataConstants.WarsListType.WarRequests, null);
                    }

                    if (warZonePopup != null && warZonePopup.IsOpen)
                    {
                        warZonePopup.UpdateWarRequestNotifIcon();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the server for the current institution's player list; OnPlayerList then fills and shows
    /// AcademyDetailsPopup.
    /// </summary>
    public void RequestForMembersListWindow()
    {
        PlayerListRequest request = new PlayerListRequest();
        request.institutionId = GlobalData.Instance.CurrentInstitutionID;

        MessageHandler.Instance.SendMessage(request, true);
    }

    public void OnPlayerList(PlayerListResponse listResponse)
    {
        AcademyDetailsPopup academyDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>(PopupLayer.Instance.Layer2);
        academyDetailsPopup.SetData(listResponse);
        academyDetailsPopup.showPopup();
    }

    protected override void handleChatGroup(ChatGroup chatGroup)
    {
        base.handleChatGroup(chatGroup);

        if (PrefabHandler.Instance.IsOpen<AcademyDetailsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>().HandleSingleChatGroup(chatGroup);
        }
    }

    /// <summary>
    /// Does not call the base handler; it only forwards the icon change to the academy details
    /// popup while that popup is open.
    /// </summary>
    protected override void onChatGroupIconChange(long groupID)
    {
        if (PrefabHandler.Instance.IsOpen<AcademyDetailsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>().OnChatGroupIconChange(groupID);
        }
    }

    public void ShowMyAcademyListPopup()
    {
        MyAcademyListPopup myAcademyPopup = PrefabHandler.Instance.getSingleTonPrefabs<MyAcademyListPopup>(PopupLayer.Instance.Layer2);
        myAcademyPopup.showPopup();
    }


    /// <summary>
    /// Handles a user lookup in one of two contexts. If the opponent selection popup is open, the
    /// profile is shown in a profile view. Otherwise, if a FetchUserDetailsPopup exists, a user who
    /// is already in the current institution gets an error popup. Anyone else is shown in
    /// PlayerProfilePopup as a profile to add, but only while the details popup is still open.
    /// </summary>
    public void OnFetchUserResponse(FetchUserResponse fetchUser)
    {
        if (PrefabHandler.Instance.IsOpen<OpponentsSelectionPopup>())
        {
            ProfileViewPopUp profileViewPopup = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(PopupLayer.Instance.Layer2);
            profileViewPopup.SetData(fetchUser.playerProfile);
            profileViewPopup.showPopup();
        }
        else if (PrefabHandler.Instance.HasInstantiatedPrefab<FetchUserDetailsPopup>())
        {
            FetchUserDetailsPopup fetchUserDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<FetchUserDetailsPopup>();

            bool amIPartOfCurrentInstitution = false;
            // A null profile or a null institution list counts as not a member; membership means
            // the current institution ID appears in the list.
            if (fetchUser.playerProfile != null && fetchUser.playerProfile.institutions != null)
            {
                List<int> instList = fetchUser.playerProfile.institutions;
                for (int i = 0; i < instList.Count; i++)
                {
                    if (instList[i] == GlobalData.Instance.CurrentInstitutionID)
                    {
                        amIPartOfCurrentInstitution = true;
                        break;
                    }
                }
            }

            if (amIPartOfCurrentInstitution)
            {
				// The placeholder <0> becomes the login ID entered in the details popup and <1>
				// the current institution name.
				string message = "User '<0>' is already a member of '<1>'".Replace("<0>", fetchUserDetailsPopup.LoginID);
				message = message.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);
				InformationPopup successPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
				successPopup.SetMessage("Error", message, "Okay");
				successPopup.showPopup();
            }
            else
            {
                if (fetchUserDetailsPopup.IsOpen)
                {
                    // A missing profile is replaced with an empty one, so the email or mobile
                    // field below can still be set on it.
                    if (fetchUser.playerProfile == null)
                    {
                        fetchUser.playerProfile = new SinglePlayerProfile();
                        fetchUser.playerProfile.profile = new MyProfile();
                    }

                    // If profile is null, then we have to set either email or mobile depending on what the original LoginID was
                    if (fetchUser.playerProfile.profile.playerId <= 0)
                    {
                        // For example, a login ID "a@b" is stored as the email, while "12345" is
                        // stored as mobile1.
                        string loginID = fetchUserDetailsPopup.LoginID;
                        if (loginID.Contains("@"))
                        {
                            // This is an email login
                            fetchUser.playerProfile.profile.email = loginID;
                        }
                        else
                        {
                            // This is a mobile login
                            fetchUser.playerProfile.profile.mobile1 = loginID;
                        }
                    }

                    PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>(PopupLayer.Instance.Layer2);
                    playerProfilePopup.SetData(fetchUser.playerProfile, PlayerProfilePopup.ProfilePopupType.ProfileToAdd);
                    playerProfilePopup.showPopup();
                }
            }

            // Hidden in both branches, after any follow-up popup has been opened.
            fetchUserDetailsPopup.hidePopup();
        }
    }

    public void ShowEditProgressItemsPopup()
    {
    }

    /// <summary>
    /// Closes any open profile popup. If the academy details popup is open, the new user is added
    /// to its list, with the package name copied only when the response has a store package. Then a
    /// success message naming the user and the current institution is shown.
    /// </summary>
    public void OnCreateUserResponse(CreateUserResponse response)
    {
        if (PrefabHandler.Instance.IsOpen<PlayerProfilePopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>().hidePopup();
        }

        MyProfile profile = response.playerProfile.profile;
        AcademyDetailsPopup academyDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>();

        if (academyDetailsPopup.IsOpen)
        {
            BasicPlayerProfile newProfile = new BasicPlayerProfile();
            newProfile.playerId = profile.playerId;
            newProfile.userType = response.playerProfile.profile.userType;
            newProfile.email = profile.email;
            newProfile.mobile1 = profile.mobile1;
            newProfile.mobile2 = profile.mobile2;
            newProfile.name = profile.name;

            if (response.playerProfile.storePackage != null)
            {
                newProfile.packageName = response.playerProfile.storePackage.packageName;
            }

            academyDetailsPopup.UpdateUserInfo(newProfile, true);
        }

        string successMessage = "User '<0>' has been added successfully to '<1>'.";
        successMessage = successMessage.Replace("<0>", profile.name);
        successMessage = successMessage.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);
        InformationPopup successPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        successPopup.SetMessage("Success", successMessage, "Okay");
        successPopup.showPopup();
    }

    /// <summary>
    /// On success, removes the user shown in the open profile popup from the academy details list,
    /// using that popup's PlayerID and UserType, and then closes the profile popup. An unsuccessful
    /// response changes nothing.
    /// </summary>
    public void OnDeleteUserResponse(DeleteUserResponse deleteUser)
    {
        if (deleteUser.success)
        {
            PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>();

            if (playerProfilePopup.IsOpen)
            {
                AcademyDetailsPopup academyDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>();

                if (academyDetailsPopup.IsOpen)
                {
                    academyDetailsPopup.DeleteUser(playerProfilePopup.PlayerID, playerProfilePopup.UserType);
                }

                playerProfilePopup.hidePopup();
            }
        }
    }

    /// <summary>
    /// Stores the message in GlobalData first, passes it on only to an opponent selection popup
    /// that exists and is open, and then hides the busy cursor in every case.
    /// </summary>
    public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution)
    {
        GlobalData.Instance.StoreSocketMessage(allInstitution);

        if (PrefabHandler.Instance.HasInstantiatedPrefab<OpponentsSelectionPopup>())
        {
            OpponentsSelectionPopup opponentsSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>();

            if (opponentsSelectionPopup != null && opponentsSelectionPopup.IsOpen)
            {
                opponentsSelectionPopup.OnAllInstitutionResponse(allInstitution);
            }
        }

        PopupLayer.Instance.HideBusyCursor(0);
    }

	public void RequestRateUs()
	{
		MyRatingRequest request = new MyRatingRequest();
		MessageHandler.Instance.SendMessage(request, true);
	}

	/// <summary>
	/// Shows the rating popup and then fills it with the response, the same show-then-fill order
	/// used in OnSeasonEndResponse.
	/// </summary>
	public void OnRateUsResponse(MyRatingResponse response)
	{
		RatingPopup ratingPopup = PrefabHandler.Instance.getSingleTonPrefabs<RatingPopup>(PopupLayer.Instance.Layer2);
		ratingPopup.showPopup();
		ratingPopup.SetData(response);
	}

    /// <summary>
    /// Refreshes the course badge on the play buttons; it uses playButtons without a null check.
    /// </summary>
    protected override void updateCourseNotifButton()
	{
		playButtons.UpdateCourseNotif();

	}
}
