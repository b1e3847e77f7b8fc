/*
 * Fills a profile popup for one player from one of three payloads: a profile response with academy
 * statistics, a tournament rounds response with per-category game panels and points, or a compact
 * single-player profile. Every path runs addPersonalDetails, which resets the view and stores the
 * id, name, ratings and picture data that later click handlers read. showPopupInDetail then sets
 * the height and decides whether detail panels are filled. clearGamesTable nulls the stored rounds
 * and tournament objects and clearStatistics nulls the profile response, so the payload set last
 * decides which branch SetData(MyProfile) takes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;
using SimpleJSON;

public class ProfileViewPopUp : BasePopup
{
    [SerializeField]
    Image profilePicture;
    [SerializeField]
    Text fideRatingText;
    [SerializeField]
    Text userAge;
    [SerializeField]
    Text userAddress;
    [SerializeField]
    Text userDateOfJoin;
    [SerializeField]
    Text userInfo;
    [SerializeField]
    GameObject userSubscriptionHolder;
    [SerializeField]
    GameObject editImage;
    [SerializeField]
    GameObject progressButton;
    [SerializeField]
    GameObject gameRequestButton;
    [SerializeField]
    VolumeBar volumeBar;
    [SerializeField]
    GameObject gold;
    [SerializeField]
    GameObject silver;
    [SerializeField]
    GameObject bronze;
    [SerializeField]
    GameObject otherUserSpecific;

    [SerializeField]
    RectTransform statisticsListHolder;
    [SerializeField]
    RectTransform statisticsPanel;
    [SerializeField]
    Text resetPasswordText;
    [SerializeField]
    GameObject resetPasswordButton;
    [SerializeField]
    GameObject resetPasswordPenIcon;
    [SerializeField]
    RectTransform gameLinkPanel;
    [SerializeField]
    GameObject downloadAllGamesButton;
    [SerializeField]
    GameObject downloadCertificateButton;
    [SerializeField]
    GameObject cheatDetectionButton;
    [SerializeField]
    GameObject changeGameResultsButton;
    /// <summary>
    /// Pool of per-category game panels. Entry 0 is the template that extra panels are cloned from,
    /// and clones stay in the list for reuse.
    /// </summary>
    [SerializeField]
    List<TournamentPairing> tournamentGamesList;
    [SerializeField]
    GameObject bottomBar;
    /// <summary>
    /// Category buttons, kept index-aligned with tournamentGamesList: both grow together when a new
    /// category needs a slot.
    /// </summary>
    [SerializeField]
    List<BottomBarButton> categoryButtonList;

    /// <summary>
    /// Set by SetData(ProfileInfoResponse) and cleared by clearStatistics. When set,
    /// SetData(MyProfile) and editUserInformationPopup take their profile-response branch.
    /// </summary>
    Messages.ProfileInfoResponse profileResponse;
    GlobalOrAcademyPanel highLevelAcademyStatistics;
    /// <summary>
    /// Holds the rounds payload behind the tournament view. The password, change-results and
    /// re-render paths read it after SetData returns.
    /// </summary>
    AllMyRoundsResponse allMyRounds;
    TournamentItem tournamentItem;
    TournamentInfo tournamentInfo;
    List<TournamentTeam> teamList;

    string sessionID = "";
    string myName = "";
    long selectedPlayerID;
    List<int> myInstitutionIdList;
    List<int> fideRatingList;
    long fbID;
    int profilePicType;
    /// <summary>
    /// Pooled statistics tables. Index 0 holds the combined totals and index n holds game format n.
    /// The pool only grows.
    /// </summary>
    List<StatisticsTable> statisticsTableList = new List<StatisticsTable>();
    /// <summary>
    /// Names of the categories that got a panel during the last tournament SetData, in panel order.
    /// They are passed to the cheat detection popup.
    /// </summary>
    List<string> playingCategoryList = new List<string>();
    /// <summary>
    /// Transforms of the game panels in the same order as tournamentGamesList.
    /// ViewUtils.SlidePanels moves between them by button index.
    /// </summary>
    List<Transform> tournamentGamesTransformList = new List<Transform>();
    /// <summary>
    /// False right after a tournament SetData, so the first category selection places panels
    /// without animation. Later selections animate.
    /// </summary>
    bool animatePanelSlide;

    const int MAX_HEIGHT = 780;
    const int MIN_HEIGHT = 20;
    /// <summary>
    /// Used as the header height whenever any rating is positive; the default is 330.
    /// </summary>
    const int INCREMENT_HEIGHT = 360;
    const int PANEL_WIDTH = 630;
    const int position_increment = -30;

    protected override void Awake()
    {
        base.Awake();
        // Registers the template panel's transform so index 0 of both panel lists refers to the
        // same panel before any clones are added.
        tournamentGamesTransformList.Add(tournamentGamesList[0].transform);
        // Initial callback: it stores the volume only during tournaments. addPersonalDetails
        // replaces it whenever it shows the volume bar.
        volumeBar.VolumeChangeCallback = (volume) => {
            if (GameTableController.Instance.IsTournament)
            {
                LocalStorageUtils.storeLocally("opponentVolume", (float)volume);
            }
        };
    }

    /// <summary>
    /// use this method sparingly. Need this when the profile pic is changed directly by the user
    /// </summary>
    /// <param name="myProfile"></param>
    public void SetData (MyProfile myProfile)
    {
        // With a stored profile response, the new profile replaces it and that view is redrawn.
        // Otherwise the edited fields are copied into the stored rounds payload, which must then
        // be non-null.
        if (profileResponse != null)
        {
            profileResponse.myProfile = myProfile;
            SetData(profileResponse);
        }
        else
        {
            allMyRounds.selectedPlayer.name = myProfile.name;
            // Rating order is standard, rapid, blitz, matching the labels addPersonalDetails
            // prints.
            allMyRounds.selectedPlayer.fide = new List<int>() { myProfile.fideRating, myProfile.rapidRating, myProfile.blitzRating};
            allMyRounds.selectedPlayer.profilePicType = myProfile.profileImageType;
            allMyRounds.dob = myProfile.dob;
            allMyRounds.city = myProfile.city;
            allMyRounds.state = myProfile.state;
            allMyRounds.description = myProfile.description;

            // The stored fields are read as arguments before the called SetData clears them, so
            // passing them back still reaches the new view.
            SetData(allMyRounds, tournamentItem, tournamentInfo, teamList);
        }
    }

    public void SetData(AllMyRoundsResponse allMyRounds, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<TournamentTeam> teamList)
    {
        // Hides every pooled panel and button and drops any profile-response state before the new
        // rounds payload is stored.
        clearGamesTable();
        clearStatistics();
        this.allMyRounds = allMyRounds;
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        this.teamList = teamList;
        // The volume bar is offered when the tournament has video enabled, starting from the last
        // locally stored opponent volume.
        addPersonalDetails(
            allMyRounds.selectedPlayer.playerId,
            allMyRounds.selectedPlayer.institutionIdList,
            allMyRounds.sessionId,
            allMyRounds.selectedPlayer.name,
            allMyRounds.selectedPlayer.fide,
            allMyRounds.selectedPlayer.fbId,
            allMyRounds.selectedPlayer.profilePicType,
            allMyRounds.dob,
            allMyRounds.city,
            allMyRounds.state,
            allMyRounds.description,
            tournamentInfo.videoEnabled,
            LocalStorageUtils.getFloatValue("opponentVolume")
        );

        // On a game table where the viewer is neither a spectator nor at a finished game, only
        // personal details show and the game panels stay hidden.
        if (!showPopupInDetail(true)) 
            return;

        gameLinkPanel.gameObject.SetActive(true);

        bool atleastOneCategoryPlayed = false;
        int categoryCount = 0;
        playingCategoryList.Clear();
        if (tournamentInfo.categoryList != null)
        {
            // Only categories with at least one game for this player get a panel. For example,
            // with three categories and none played in the first, the second and third use slots 0
            // and 1.
            foreach (TournamentCategory tournamentCategory in tournamentInfo.categoryList)
            {
                List<TournamentRoundPairing> categoryGameList = new List<TournamentRoundPairing>();
                int allMyRoundsCount = allMyRounds.gameList.Count;
                for (int i = 0; i < allMyRoundsCount; i++)
                {
                    TournamentRoundPairing pairingData = allMyRounds.gameList[i];
                    if (pairingData.pairingItem.categoryID == tournamentCategory.categoryID)
                    {
                        categoryGameList.Add(pairingData);
                    }
                }
                if (categoryGameList.Count > 0)
                {
                    TournamentPairing tournamentGames;
                    BottomBarButton bottomBarButton;
                    // Reuses a pooled panel and button when one exists at this slot. Otherwise
                    // both are cloned from entry 0 under the same parent and appended, keeping the
                    // lists aligned.
                    if (tournamentGamesList.Count > categoryCount)
                    {
                        tournamentGames = tournamentGamesList[categoryCount];
                        bottomBarButton = categoryButtonList[categoryCount];
                    }
                    else
                    {
                        tournamentGames = Instantiate(tournamentGamesList[0], tournamentGamesList[0].transform.parent, false);
                        tournamentGamesList.Add(tournamentGames);
                        tournamentGamesTransformList.Add(tournamentGames.transform);
                        bottomBarButton = Instantiate(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
                        categoryButtonList.Add(bottomBarButton);
                    }
                    tournamentGames.gameObject.SetActive(true);
                    tournamentGames.EmptyListMessage = "No Completed Games";
                    tournamentGames.SetIndividualStudentPairingData(1000, tournamentItem, tournamentInfo, categoryGameList, teamList, "");

                    // Points for the button label. Statuses 0 and 1 and status 7 add nothing,
                    // status 4 adds 0.5 or 1 depending on resultScoreType, and a win adds 1, 2 or
                    // 3.
                    float totalPoints = 0;
                    if (categoryGameList != null)
                    {
                        foreach (TournamentRoundPairing pairingData in categoryGameList)
                        {
                            int gameStatus = pairingData.pairingItem.gameStatus;
                            if (gameStatus <= 1)
                                continue;

                            if (gameStatus == 4)
                            {
                                totalPoints += tournamentInfo.resultScoreType == 0 ? 0.5f : 1;//win = 2 * .5 = 1
                                continue;
                            }

                            if (gameStatus == 7)
                                continue;

                            // The selected player counts as white when found among teamAPlayers;
                            // otherwise as black.
                            bool bWhitePiece = false;
                            foreach (TournamentPlayer teamA in pairingData.pairingItem.teamAPlayers)
                            {
                                if (teamA.playerId == allMyRounds.selectedPlayer.playerId)
                                {
                                    bWhitePiece = true;
                                    break;
                                }
                            }

                            bool iWin = (bWhitePiece && (gameStatus == 2 || gameStatus == 6)) ||
                                   (!bWhitePiece && (gameStatus == 3 || gameStatus == 5));
                            if (iWin)
                            {
                                // Example with resultScoreType 0: a status-4 game, a status-2 game
                                // as white and a status-3 game as white give 0.5 + 1 + 0 = 1.5,
                                // shown as "1.5 / 3".
                                totalPoints += tournamentInfo.resultScoreType == 0 ? 1 : (tournamentInfo.resultScoreType == 1 ? 2 : 3);//win
                            }
                        }
                    }

                    // The denominator counts every game in the category, including those skipped
                    // while adding points.
                    int gamesCount = categoryGameList.Count;
                    string buttonText = "<b>" + tournamentCategory.categoryName + "</b>\nPoints : <b>" + totalPoints.ToString() + " / " + gamesCount.ToString() + "</b>";
                    bottomBarButton.ShowButton(categoryCount, buttonText, bottomBarButtonSelect);
                    playingCategoryList.Add(tournamentCategory.categoryName);
                    atleastOneCategoryPlayed = true;
                    categoryCount++;
                }
            }
        }

        float buttonSpacing = 0;
        float xMax = 0;
        
        bool atleastOneButtonVisible = false;
        bool resetPasswordVisible = false;
        bool changeGameResultsVisible = false;

        // The download certificate and download all games buttons and the change-results button
        // start hidden, so only the branches below turn them on.
        downloadAllGamesButton.SetActive(false);
        downloadCertificateButton.SetActive(false);
        changeGameResultsButton.SetActive(false);
        // xMax = -xPos mirrors the certificate button's x. For example, a certificate at x = -150
        // puts download-all at 150. When no branch sets xMax, download-all stays centred at 0.
        float xPos = downloadCertificateButton.transform.localPosition.x;
        //regarding resetPasswordButton: Only student's teacher and tournament arbiter should have access to view and change student's password
        //regarding downloadAllGames and resultsChange are all in a different combination, refer to the code
        if (allMyRounds.selectedPlayer.playerId == PlayerInfo.Instance.playerId)
        {
            // For the player's own profile, the button row is enabled. The certificate appears
            // only once the tournament is completed.
            atleastOneButtonVisible = true;
            if (tournamentItem.isCompleted)
            {
                downloadCertificateButton.SetActive(true);
                xMax = -xPos;
            }
        }
        else if (Utilities.IsTournamentArbiter(tournamentItem) || Utilities.IsMyStudent(allMyRounds.selectedPlayer.institutionIdList))
        {
            
            atleastOneButtonVisible = true;
            if (!tournamentItem.isCompleted)
            {
                
                // While the tournament runs, change-results takes priority over password reset.
                // The two never show together.
                if (atleastOneCategoryPlayed && Utilities.CanIDoPairing(tournamentItem))
                {
                    changeGameResultsVisible = true;
                    xMax = -xPos;
                }
                else if (Utilities.IsMyStudent(allMyRounds.selectedPlayer.institutionIdList) || Utilities.CanIResetPlayersPassword(tournamentItem))
                {
                    resetPasswordVisible = true;
                    xMax = -xPos;
                    // Sets the reset button's label and pen icon from any temporary password
                    // already held in the payload.
                    UpdateTemporaryPassword(allMyRounds.temporaryPassword);
                }
            }
        }
        resetPasswordButton.SetActive(resetPasswordVisible);
        changeGameResultsButton.SetActive(changeGameResultsVisible);
        // Download-all needs both a played category and one of the two viewer branches above.
        downloadAllGamesButton.SetActive(atleastOneCategoryPlayed && atleastOneButtonVisible);
        // Panels give up 70 units at the top when the reset or download-all button sits above
        // them.
        float tourGamesOffsetMax = resetPasswordVisible || downloadAllGamesButton.activeSelf ? -70 : 0;
        // The reset button sits at the certificate position beside download-all, or centred when
        // download-all is hidden.
        buttonSpacing = downloadAllGamesButton.activeSelf ? xPos : 0f;
        ViewUtils.SetXPos(downloadAllGamesButton.transform, xMax);
        ViewUtils.SetXPos(resetPasswordButton.transform, buttonSpacing);
        cheatDetectionButton.SetActive(atleastOneCategoryPlayed && tournamentInfo.enableCheatDetection && Utilities.IsTournamentArbiter(tournamentItem));

        // With no category played, template panel 0 is shown with a null list so its empty message
        // appears. The bottom bar stays hidden.
        if (categoryCount <= 0)
        {
            tournamentGamesList[0].EmptyListMessage = "No Completed Games";
            tournamentGamesList[0].SetIndividualStudentPairingData(0, tournamentItem, tournamentInfo, null, teamList, "");
            tournamentGamesList[0].gameObject.SetActive(true);
            RectTransform firstGamesTransform = (RectTransform)tournamentGamesTransformList[0];
            // Keeps the current horizontal offsetMax and changes only the top inset.
            float y = firstGamesTransform.offsetMax.x;
            firstGamesTransform.offsetMax = new Vector2(y, tourGamesOffsetMax);
        }
        else
        {
            // Each panel's bottom is raised to 110 so the category bar stays visible below it.
            bottomBar.SetActive(true);
            foreach (RectTransform categoryButton in tournamentGamesTransformList)
            {
                categoryButton.offsetMax = new Vector2(categoryButton.offsetMax.x, tourGamesOffsetMax);
                categoryButton.offsetMin = new Vector2(categoryButton.offsetMin.x, 110f);
            }
            // Buttons split the bar width evenly, positioned from the left. For example, a width
            // of 600 and 3 categories gives widths of 200 at x = -200, 0 and 200.
            float BBWidth = bottomBar.transform.GetRectTransform().rect.width;
            float newWidth = BBWidth / categoryCount;
            float xPos1 = (newWidth - BBWidth) * 0.5f;
            for (int i = 0; i < categoryCount; i++)
            {
                ViewUtils.SetWidth(categoryButtonList[i].transform, newWidth);
                ViewUtils.SetXPos(categoryButtonList[i].transform, xPos1);
                xPos1 += newWidth;
            }
            categoryButtonList[0].SelectButton(true);
        }

        // Reset last, so the next bottomBarButtonSelect call places panels without animation.
        animatePanelSlide = false;
    }

    public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate)
    {
        // Forwards the update to every pooled panel, hidden ones included.
        if (tournamentGamesList != null)
        {
            foreach (var tourPairing in tournamentGamesList)
            {
                tourPairing.OnResultUpdate(resultUpdate, "", false);
            }
        }
    }

    public void SetData(ProfileInfoResponse response)
    {
        // The summary panel is created on first use and then reused.
        if (highLevelAcademyStatistics == null)
        {
            highLevelAcademyStatistics = PrefabHandler.Instance.getNewPrefab<GlobalOrAcademyPanel>(statisticsListHolder, true);
        }
        clearGamesTable();
        profileResponse = response;
        List<int> fide = new List<int>() { response.myProfile.fideRating, response.myProfile.rapidRating, response.myProfile.blitzRating };

        // The volume bar is offered only to an online coach at a game table, starting at volume 0.
        addPersonalDetails(
            response.selectedPlayerId,
            response.myProfile.institutionIdList,
            response.sessionId,
            response.myProfile.name,
            fide,
            response.myProfile.fbID,
            response.myProfile.profileImageType,
            response.myProfile.dob,
            response.myProfile.city,
            response.myProfile.state,
            response.myProfile.description,
            BaseController.Instance is GameTableController && GameTableController.Instance.AmIOnlineCoach,
            0f
        );

        if (showPopupInDetail(true))
        {
            statisticsPanel.gameObject.SetActive(true);
            addStatistics();
        }
        else
        {
            // This also nulls the profile response just stored, so later calls behave as if none
            // had been set.
            clearStatistics();
        }
    }

    public void SetData(SinglePlayerProfile playerProfile)
    {
        // Only game panels are cleared here, so a previously stored profile response and
        // statistics survive this call.
        clearGamesTable();
        addPersonalDetails(
            playerProfile.profile.playerId,
            playerProfile.profile.institutionIdList,
            playerProfile.sessionId,
            playerProfile.profile.name,
            new List<int>() { playerProfile.profile.fideRating, playerProfile.profile.rapidRating, playerProfile.profile.blitzRating },
            playerProfile.profile.fbID,
            playerProfile.profile.profileImageType,
            playerProfile.profile.dob,
            playerProfile.profile.city,
            playerProfile.profile.state,
            playerProfile.profile.description,
            false,
            0f
        );
        // Asks for the compact size, but on a game table a spectator or a finished game still gets
        // the detailed height.
        showPopupInDetail(false);
    }

    void addPersonalDetails(long playerID, List<int> institutionIdList, string sessionId, string myName, List<int> fideRating, long fbId, int profilePicType, string dob, string city, string state, string description, bool showVolumeBar, float volume)
    {
        clearAll();
        // The bar also requires another player, and the viewer must not be arbiter of the
        // tournament item fetched for id 0.
        showVolumeBar = showVolumeBar && playerID != PlayerInfo.Instance.playerId && !Utilities.IsTournamentArbiter(BaseController.Instance.GetTournamentItem(0L));

        // These fields feed the chat, progress, game request, password and download handlers after
        // this call.
        selectedPlayerID = playerID;
        myInstitutionIdList = institutionIdList;
        sessionID = sessionId;
        this.myName = myName;
        fideRatingList = fideRating;
        fbID = fbId;
        this.profilePicType = profilePicType;
        List<Text> personalDetailsList = new List<Text>();

        HeaderText = myName;
        int profilePanelHeight = 330;
        string fideRatingString = "";
        // Expects at most three ratings; a positive value past index 2 would index beyond these
        // labels.
        string[] processType = new string[] { "Standard: ", "Rapid: ", "Blitz: " };
        for (int i = 0; i < fideRatingList.Count; i++)
        {
            int rating = fideRatingList[i];
            if (rating > 0)
            {
                fideRatingString += processType[i] + rating.ToString();
                // Each shown rating is followed by seven spaces and the result is trimmed. For
                // example, [1800, 0, 1500] gives "Standard: 1800       Blitz: 1500".
                for (int j = 0; j < 7; j++)
                {
                    fideRatingString += " ";
                }
                profilePanelHeight = INCREMENT_HEIGHT;
            }
        }

        fideRatingText.text = fideRatingString.Trim();
        // The game and statistics panels start below the header, 330 units without any rating and
        // 360 with one.
        gameLinkPanel.offsetMax = new Vector2(gameLinkPanel.offsetMax.x, -profilePanelHeight);
        statisticsPanel.offsetMax = new Vector2(statisticsPanel.offsetMax.x, -profilePanelHeight);

        if (dob != null && dob.Length > 0)
        {
            // Takes the part before the first space and reads its first dash-separated field as
            // the year. int.Parse throws on a non-numeric year.
            string[] dobArray = dob.Split(' ')[0].Split('-');
            // Only the year difference is counted, so someone whose birthday is still ahead this
            // year shows one year older.
            int age = DateTime.Now.Year - int.Parse(dobArray[0]);
            userAge.text = "Age :  " + age.ToString() + " yrs";
            personalDetailsList.Add(userAge);
        }
        string address = "";
        if (city != null && city.Length > 0)
        {
            address = city;
        }
        if (state != null && state.Length > 0)
        {
            // The state code is resolved to a name through GlobalData for
            // ValueConstants.COUNTRY_INDIA and joined to any city with a comma.
            address += (address.Length > 0 ? ", " : "") + GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA, state).stateName;
        }

        if (address.Length > 0)
        {
            userAddress.text = address;
            personalDetailsList.Add(userAddress);
        }

        // Without a description, the detail lines sit 35 units lower.
        int startPos = -35;
        if (description != null && description.Length > 0)
        {
            userInfo.text = description;
            startPos = 0;
        }

        //setting personal details individual position based on the items added 
        int increment = 35;
        // Centres the lines around startPos with integer division. For example, two lines without
        // a description give 35 * 1 / 2 - 35 = -18, then -53; a single line sits at -35.
        int currYPos = increment * (personalDetailsList.Count - 1) / 2 + startPos;
        for (int i = 0; i < personalDetailsList.Count; i++)
        {
            ViewUtils.SetYPos(personalDetailsList[i].transform, currYPos);
            currYPos -= increment;
        }

        // Outside a game table, the own profile gets the edit icon and other players get the game
        // request button. The progress button shows in both cases.
        if (!(BaseController.Instance is GameTableController))
        {
            if (PlayerInfo.Instance.playerId == playerID)
            {
                editImage.SetActive(true);
                progressButton.SetActive(true);
            }
            else
            {
                gameRequestButton.SetActive(true);
                otherUserSpecific.SetActive(true);
            }

            progressButton.SetActive(true);
        }
        else
        {

            // On a game table, every lobby action is hidden and only the volume bar may appear.
            editImage.SetActive(false);
            progressButton.SetActive(false);
            gameRequestButton.SetActive(false);
            otherUserSpecific.SetActive(false);

            volumeBar.gameObject.SetActive(showVolumeBar);
            volumeBar.SetVolume(volume);
            // The callback is replaced only when the bar is shown. It stores and applies the
            // volume while the controller is a game table.
            if (showVolumeBar)
                volumeBar.VolumeChangeCallback = (volumeValue) => {

                    if (BaseController.Instance is GameTableController)
                    {
                        LocalStorageUtils.storeLocally("opponentVolume", (float)volumeValue);
                        GameTableController.Instance.ChangeOpponentSoundVolume((float)volumeValue);
                    }
                };
        }

        ImageHandler.Instance.DownloadProfilePic(playerID, fbId, profilePicType, profilePicture, true, true);
    }

    bool showPopupInDetail(bool forceShowInDetail = true)
    {
        bool showInDetail = forceShowInDetail;
        // On a game table the argument is ignored: detail is shown only to spectators or after the
        // game is complete.
        if (BaseController.Instance is GameTableController)
        {
            if (GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete)
            {
                showInDetail = true;
            }
            else
            {
                showInDetail = false;
            }
            
        }
        // Sets the detailed height of 1240 or the compact height of 370, then refreshes the base
        // popup layout.
        popupSize.y = (showInDetail) ? 1240 : 370;
        updateView();
        return showInDetail;
    }

    void addStatistics()
    {
        // The summary panel gets onShowFullDetials as its callback for switching between the
        // summary and the per-format tables.
        highLevelAcademyStatistics.SetData(profileResponse, onShowFullDetials);
        List<GameFormatStatistics> formatStatList = profileResponse.academyStatistics;
        ABFeatures feature =  GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int listSize = formatStatList.Count;
        // Grows the pool to one table per format plus the combined table. For example, 3 formats
        // and an empty pool request 4 tables.
        int listNeeded = listSize - statisticsTableList.Count + 1; //+1 is for a additional Statistics block for combined formats

        if (listNeeded > 0)
        {
            List<StatisticsTable> listOfAccuracyPanelPrefab = PrefabHandler.Instance.getPrefabList<StatisticsTable>(listNeeded, statisticsListHolder, true);
            for (int i = 0; i < listNeeded; i++)
            {
                statisticsTableList.Add(listOfAccuracyPanelPrefab[i]);
            }
        }
        int wwTotal = 0, wbTotal = 0, lwTotal = 0, lbTotal = 0, dwTotal = 0, dbTotal = 0;
        for (int i = 0; i < listSize; i++)
        {
            // Matches by winRatio.gameFormat, not list order. For example, entries for formats 2
            // and 1 fill table 1 from entry 1 and table 2 from entry 0. A format with no match
            // leaves its table unchanged.
            for (int j = 0; j < listSize; j++)
            {
                if (i + 1 == formatStatList[j].winRatio.gameFormat)
                {
                    // Relies on the stored ABFeatures having a gameFormatList entry for each
                    // position i.
                    statisticsTableList[i + 1].SetData(formatStatList[j], feature.gameFormatList[i]);
                    break;
                }
            }

            // The totals add every entry in list order, whatever its format number.
            WinRatioStatistics winRatio = formatStatList[i].winRatio;
            wwTotal += winRatio.ww;
            wbTotal += winRatio.wb;
            lwTotal += winRatio.lw;
            lbTotal += winRatio.lb;
            dwTotal += winRatio.dw;
            dbTotal += winRatio.db;
        }
        statisticsTableList[0].SetTotalData(wwTotal, wbTotal, lwTotal, lbTotal, dwTotal, dbTotal);
        // Starts in summary mode: the summary panel is shown and the tables are hidden.
        onShowFullDetials(false);
    }

    void onShowFullDetials (object showFullDetails)
    {
        highLevelAcademyStatistics.gameObject.SetActive(!(bool)showFullDetails);
        int displayCount = highLevelAcademyStatistics.GetDisplayCount;
        // Toggles tables 0 to displayCount inclusive. The pool must hold at least displayCount + 1
        // tables.
        for (int i = 0; i < displayCount + 1; i++)
        {
            statisticsTableList[i].gameObject.SetActive((bool)showFullDetails);
        }
    }

    //code for On image click of profile picture
    public void OnImageClick()
    {
        // Profile editing and viewing from the picture is disabled at game tables.
        if (!(BaseController.Instance is GameTableController))
        {
            editUserInformationPopup();
        }
    }

    /// <summary>
    /// this method is fired for clicking on the profile picture in the own home screen panel.
    /// the logic here should be straight forward.
    /// 1. if the profileResponse is not null (meaning somebody has clicked on the profile picture inside ViewProfilePopup) 
    ///    then you call editProfileDetails or viewSinglePlayerProfile based on who own the profileResponse. This is already handled  
    /// 2. if his own profile picture has been clicked, then send a request to open profileresponse popup
    /// 3. else, just send a profile request. if sucess, the view single player popup will display
    /// </summary>

    public void editUserInformationPopup()
    {
        if (selectedPlayerID == PlayerInfo.Instance.playerId)
        {
            // Without a stored profile response, the own profile is requested first rather than
            // opened for editing.
            if (profileResponse == null)
            {
                BaseController.Instance.SendViewProfileRequest(selectedPlayerID, true);
            }
            else
            {
                AudioObject.Instance.PlayButtonClick();
                BaseController.Instance.OpenEditProfilePopup(profileResponse.myProfile);
            }
        }
        else if (PlayerInfo.Instance.playerId == 1 || (PlayerInfo.Instance.userType > 1 && (Utilities.CanIAccessPlayerProfile(tournamentItem) || (myInstitutionIdList != null && myInstitutionIdList.Contains(GlobalData.Instance.CurrentInstitutionID)))))
        {
            // Reached for player id 1, or for a viewer with userType above 1 who either may access
            // this tournament's profiles or shares the current institution.
            AudioObject.Instance.PlayButtonClick();
            BaseController.Instance.SendGetSinglePlayerProfile(selectedPlayerID);
        }
    }

    void showSubscription(MyStorePackage storePackageResponse)
    {
        // Exact name matches only; any other package leaves all three badges hidden, as clearAll
        // left them.
        if (storePackageResponse.packageName == "Gold")
        {
            gold.SetActive(true);
        }
        else if (storePackageResponse.packageName == "Silver")
        {
            silver.SetActive(true);
        }
        else if (storePackageResponse.packageName == "Bronze")
        {
            bronze.SetActive(true);
        }
    }

    void clearAll()
    {
        // Resets every field addPersonalDetails may fill, so stale text or buttons never carry
        // over between players.
        fideRatingText.text = "";
        userAge.text = "";
        userAddress.text = "";
        userInfo.text = "";
        userDateOfJoin.text = "";
        editImage.SetActive(false);
        gold.SetActive(false);
        silver.SetActive(false);
        bronze.SetActive(false);
        volumeBar.gameObject.SetActive(false);
        progressButton.SetActive(false);
        gameRequestButton.SetActive(false);
        otherUserSpecific.SetActive(false);
        profilePicture.sprite = CommonSprites.Instance.SingleProfilePicBig;
    }

    void clearStatistics()
    {
        // Hides the pooled statistics objects without destroying them, then drops the profile
        // response.
        if (highLevelAcademyStatistics != null)
        {
            highLevelAcademyStatistics.gameObject.SetActive(false);
        }

        if (statisticsTableList != null)
        {
            foreach (StatisticsTable statTables in statisticsTableList)
            {
                statTables.gameObject.SetActive(false);
            }
        }
        statisticsPanel.gameObject.SetActive(false);
        profileResponse = null;
    }

    void clearGamesTable()
    {
        if (tournamentGamesList != null)
        {
            foreach (var tourPairing in tournamentGamesList)
            {
                tourPairing.gameObject.SetActive(false);
            }
        }
        if (categoryButtonList != null)
        {
            foreach (BottomBarButton catBtn in categoryButtonList)
            {
                catBtn.gameObject.SetActive(false);
            }
        }
        bottomBar.SetActive(false);
        gameLinkPanel.gameObject.SetActive(false);
        // teamList is kept here; only the rounds and tournament references are cleared.
        allMyRounds = null;
        tournamentItem = null;
        tournamentInfo = null;
    }

    public string PlayerName
    {
        get
        {
            return myName;
        }
    }
    public void onClickChatIcon()
    {
        AudioObject.Instance.PlayButtonClick();
        // An existing one-to-one chat group is opened directly. Otherwise a new chat is started
        // and the popup stays open.
        ChatGroup chatGroup = SQLConnection.Instance.GetSingleUserChatGroup(selectedPlayerID);
        if (chatGroup != null)
        {
            if (BaseController.Instance is ChatController)
            {
                ChatController.Instance.ChangeScreenToChatPanel(chatGroup, true);
            }
            else
            {
                Dictionary<string, object> parametersDict = new Dictionary<string, object>();
                parametersDict.Add("ChatGroupID", chatGroup.groupId);
                // Outside the chat scene, the group id is passed as a scene parameter to scene 4.
                Scene0Controller.SwitchScene(4, parametersDict);
            }
            hidePopup();
        }
        else
        {
            BaseController.Instance.InitiateSingleChat(selectedPlayerID, GlobalData.Instance.CurrentInstitutionID);
        }
    }

    public void OnProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnShowProgressPopup(selectedPlayerID);
    }

    public void OnNewGameRequestClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Builds a lobby player from the fields stored by addPersonalDetails to prefill the
        // create-game popup.
        BasePlayer userInfoData = new LobbyPlayer();
        userInfoData.playerId = selectedPlayerID;
        userInfoData.sessionId = sessionID;
        userInfoData.name = myName;
        userInfoData.fbId = fbID;
        userInfoData.fide = fideRatingList;
        userInfoData.profilePicType = profilePicType;
        BaseController.Instance.ShowCreateWarPopup(null, userInfoData);
    }

    void bottomBarButtonSelect(object button)
    {
        // The button's index is the slot number passed to ShowButton, which matches the panel
        // order in tournamentGamesTransformList.
        BottomBarButton bottomBarButton = (BottomBarButton)button;
        if (categoryButtonList != null)
        {
            foreach (var tourPairing in categoryButtonList)
            {
                tourPairing.Deselect();
            }
        }
        ViewUtils.SlidePanels(tournamentGamesTransformList, tournamentGamesTransformList[bottomBarButton.ButtonIndex], animatePanelSlide, !animatePanelSlide, true);
        // After the first selection, later selections animate.
        animatePanelSlide = true;
    }

    public void OnPasswordResetClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A visible pen icon means no temporary password is held, so a reset is requested.
        // Otherwise the existing password is shown again through the reset response handler.
        if (resetPasswordPenIcon.activeSelf)
            BaseController.Instance.ResetPassword(selectedPlayerID, myName);
        else
        {
            BaseController.Instance.OnPasswordResetResponse(new ResetPasswordResponse()
            {
                temporaryPassword = allMyRounds.temporaryPassword,
            });
        }
    }

    public void OnChangeGameResultsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The results popup is a single shared instance on Layer2 and receives the same rounds and
        // tournament data as this view.
        var popup = PrefabHandler.Instance.getSingleTonPrefabs<ChangeTournamentGameResultsPopup>(PopupLayer.Instance.Layer2, true);
        popup.showPopup(0);
        popup.SetData(allMyRounds, tournamentItem, tournamentInfo, teamList);
    }

    public void UpdateTemporaryPassword(string temporaryPassword)
    {
        allMyRounds.temporaryPassword = temporaryPassword;
        // With a password, the text spans the full button. Without one, it leaves 45 units on the
        // right for the pen icon.
        if(allMyRounds.temporaryPassword != null && allMyRounds.temporaryPassword.Length > 0)
        {
            resetPasswordPenIcon.SetActive(false);
            resetPasswordText.text = "Password\n" + allMyRounds.temporaryPassword;
            resetPasswordText.transform.GetRectTransform().offsetMax = new Vector2(0, 0);
        }
        else
        {
            resetPasswordPenIcon.SetActive(true);
            resetPasswordText.text = "Reset\nPassword";
            resetPasswordText.transform.GetRectTransform().offsetMax = new Vector2(-45, 0);
        }
    }

    public void OnDownloadAllGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Exports only this player's games from the stored tournament, labelled with the player's
        // name.
        List<long> filteredPlayers = new List<long>() { selectedPlayerID };
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, filteredPlayers, myName);
    }

    public void OnDownloadCertificateClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.DownloadCertificate(tournamentItem, tournamentInfo);
    }

    public void OnCheatDetectionButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowPlayerCheatDetectionPopup(selectedPlayerID, playingCategoryList);
    }

    public override void hidePopup()
    {
        base.hidePopup();
    }
}
