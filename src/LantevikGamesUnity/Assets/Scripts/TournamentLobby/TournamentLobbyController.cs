/*
 * Runs the tournament lobby screen: Awake builds the info bar, the leaderboard, pairing and prize
 * panels and, in portrait, a bottom bar, and onSceneLoad then loads the tournament from the scene
 * data and wires the info bar's callbacks. After that, server messages arrive through the public
 * and override handlers, which usually drop other tournaments' messages and then update the panels
 * and any open popups. The handlers share cached state: pairingData holds the accepted pairing
 * list, myPairingItem the local player's pairing, myCategoryPairings one own pairing per category,
 * and timeSlotChangeRequests a queue of incoming requests. Handlers that need myPairingItem poll
 * every 0.1 s until it is set. onSceneLoad must run before any handler, because they read
 * TournamentItem and TournamentInfo.
 */
using Byn.Awrtc.Unity;
using CommonLib;
using Messages;
using static Messages.MessageDataConstants;
using NativeGalleryNamespace;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TournamentLobbyController : BaseController
{
    /// <summary>
    /// Top bar view. It is the source of the selected category, the search string and the current
    /// round for most of the methods below.
    /// </summary>
    private TournamentInfoView infoView;

    /// <summary>
    /// Created only in portrait, so it stays null in landscape. Every use is guarded by the same
    /// orientation check.
    /// </summary>
    private TournamentBottomBar bottomBar;
    private TournamentPairing pairing;
    private TournamentLeaderboard leaderboard;
    private TournamentPrizeInfoView prizeInfoView;

    /// <summary>
    /// Filled only in portrait, in the order leaderboard, pairing, prizes. OnBottomBarItemSelect
    /// passes it to SlidePanels. In landscape it stays empty, because there the three panels sit
    /// side by side.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();

    /// <summary>
    /// The local player's pairing in the selected category. The category callback in onSceneLoad
    /// clears it, and only the MyPairingItem setter assigns it. The time slot handlers wait until
    /// it is non-null.
    /// </summary>
    private PairingItem myPairingItem;
    /// <summary>
    /// The last pairing list accepted as the current round. It is assigned only inside the
    /// team-list callback of OnPairingListResponse, and OnTournamentResultUpdate replaces its items
    /// in place.
    /// </summary>
    private PairingListResponse pairingData;
    /// <summary>
    /// One-shot flag. It is cleared as soon as OnPairingListResponse has opened the watch-all popup
    /// automatically.
    /// </summary>
    private bool showWatchAll;
    /// <summary>
    /// Rebuilt on each accepted pairing list. It holds at most one pairing per category: the first
    /// one where the local player is on either team.
    /// </summary>
    private List<PairingItem> myCategoryPairings = new List<PairingItem>();

    /// <summary>
    /// FIFO queue of incoming requests. Only the head is shown, and the popup's close callback
    /// removes it.
    /// </summary>
    private List<TimeSlotChangeRequest> timeSlotChangeRequests = new List<TimeSlotChangeRequest>();

    /// <summary>
    /// Kept between OnAvailableTimeSlots and the reason-list response, which hands both values to
    /// the request popup and then nulls them.
    /// </summary>
    private AvailableTimeSlotResponse availableSlots;
    private PairingItem currentPairingItemForTimeslotChangeRequest;
    /// <summary>
    /// Chooses where OnTimeslotChangeRequestReasonList sends the reasons: true sends them to the
    /// open response popup, false opens the request popup.
    /// </summary>
    private bool gettingReasonsForRejection;


    public TournamentItem TournamentItem { get; private set; }
    public TournamentInfo TournamentInfo { get; private set; }
    /// <summary>
    /// Round of the selected category as reported by the info bar. It is 0 while infoView is null.
    /// </summary>
    public int CurrentRound { get { return infoView != null ? infoView.CurrentCategoryRound : 0; } }

    /// <summary>
    /// DateTime.Now.Ticks (100 ns units, local time) taken when pairingData was last replaced.
    /// </summary>
    public long PairingReceivedTime { get; private set; }

    /// <summary>
    /// Only the time of day and the gap between the two values carry meaning, because onSceneLoad
    /// builds both on a fixed date.
    /// </summary>
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    public static TournamentLobbyController Instance
    {
        // Casts the base class's static instance. By C# cast rules this is null when the instance
        // is null and throws InvalidCastException when another controller type is current.
        get { return (TournamentLobbyController)instance; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The busy cursor stays up until onSceneLoad hides it after setup.
        PopupLayer.Instance.ShowBusyCursor(1, 0);
        PrefabHandler.Instance.getNewPrefab<MenuBar>(layer1.transform, true);
        PrefabHandler.Instance.getNewPrefab<InfoIcon>(layer1.transform, true);

        // Bars go on layer1 and the three content panels on layer2.
        this.infoView = PrefabHandler.Instance.getNewPrefab<TournamentInfoView>(this.layer1.transform, true);

        this.pairing = PrefabHandler.Instance.getNewPrefab<TournamentPairing>(this.layer2.transform, true);
        this.leaderboard = PrefabHandler.Instance.getNewPrefab<TournamentLeaderboard>(this.layer2.transform, true);
        this.prizeInfoView = PrefabHandler.Instance.getNewPrefab<TournamentPrizeInfoView>(this.layer2.transform, true);

        float bottomBarHeight = 0;
        // The top offset is the info bar height plus 10, and another 10 is added below, for 20 in
        // total. The bottom offset is the bottom bar height plus 10 in portrait, and just 10 in
        // landscape.
        float topBarHeight = infoView.transform.GetComponent<RectTransform>().sizeDelta.y + 10;
        if (GlobalData.Instance.IsLandscape == false)
        {
            this.bottomBar = PrefabHandler.Instance.getNewPrefab<TournamentBottomBar>(this.layer1.transform, true);
            bottomBarHeight = bottomBar.GetComponent<RectTransform>().sizeDelta.y;
            panelList.Add(leaderboard.transform);
            panelList.Add(pairing.transform);
            panelList.Add(prizeInfoView.transform);
        }

        topBarHeight += 10;
        bottomBarHeight += 10;

        float scale = 1;
        if (GlobalData.Instance.IsLandscape)
        {
            // In landscape each panel is scaled to 31.5% of TOTAL_SCREEN_WIDTH, so three panels
            // take 94.5% and leave 5.5% for the gaps laid out in onSceneLoad.
            scale = (GameConstants.TOTAL_SCREEN_WIDTH * 0.315f) / pairing.transform.GetComponent<RectTransform>().sizeDelta.x;
        }
        this.pairing.SetSizeAndPosition(topBarHeight, bottomBarHeight, scale, false);
        this.leaderboard.SetSizeAndPosition(topBarHeight, bottomBarHeight, scale);
        this.prizeInfoView.SetSizeAndPosition(topBarHeight, bottomBarHeight, scale);
    }

    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        // True when the key is missing or holds true. A present value that is not a bool throws on
        // the cast.
        showWatchAll = loadData.ContainsKey("OpenMonitorTables") == false || (bool)loadData["OpenMonitorTables"];

        // This key is required, so a missing key throws KeyNotFoundException.
        TournamentLobbyResponse tournamentLobbyResponse = (TournamentLobbyResponse)loadData["CurrentTournament"];
        this.TournamentItem = tournamentLobbyResponse.tournamentItem;
        this.TournamentInfo = tournamentLobbyResponse.tournamentInfo;

        this.infoView.SetData(TournamentItem, TournamentInfo, false, new List<long>(),
        new CommonUtils.GenericCallback(() =>
        {
            // The first callback drops the stale own pairing, re-reads the category and the search
            // text, and refreshes all three panels. The leaderboard's returned count becomes the
            // info bar's player count.
            this.myPairingItem = null;

            TournamentCategory category = infoView.SelectedCategory;
            string searchStr = infoView.SearchString;

            this.infoView.CategoryPlayersCount = this.leaderboard.RefreshView(category, searchStr);
            this.pairing.RefreshView(category, searchStr);
            this.prizeInfoView.RefreshView(category);
        }),
        new CommonUtils.GenericCallback(() =>
        {
            // Search only refilters the leaderboard and the pairing panel. The prize panel is not
            // searched.
            string search = infoView.SearchString;
            this.leaderboard.OnSearchInput(search);
            this.pairing.OnSearchInput(search, 0);
        }),
        new CommonUtils.GenericCallback(() =>
        {
            this.pairing.ExportGameResults(infoView.CurrentCategoryRound, infoView.SelectedCategory.categoryName);
        }));

        if (GlobalData.Instance.IsLandscape == false)
        {
            TournamentBottomBar.BottomBarItems selectedBottomBarItem;
            // Picks the portrait start tab. When startsIn is above 1000, joined players start on
            // Leaderboard and others on Prizes. At 1000 or below, every user starts on Pairing.
            if (TournamentItem.startsIn > 1000)
            {
                if (TournamentItem.joined)
                {
                    selectedBottomBarItem = TournamentBottomBar.BottomBarItems.Leaderboard;
                }
                else
                {
                    selectedBottomBarItem = TournamentBottomBar.BottomBarItems.Prizes;
                }
            }
            else
            {
                selectedBottomBarItem = TournamentBottomBar.BottomBarItems.Pairing;
            }
            this.bottomBar.Initiate(selectedBottomBarItem, OnBottomBarItemSelect);
        }
        else
        {
            // Landscape layout. width is the panel's scaled width, h is one of four equal gaps,
            // and j is the distance between panel centres. For example, a screen of 1000 and a
            // width of 300 give h = 25 and j = 325, so x positions are -325, 0 and 325.
            float width = pairing.transform.GetComponent<RectTransform>().rect.width * pairing.transform.localScale.x;
            float h = (GameConstants.TOTAL_SCREEN_WIDTH - (width * 3)) / 4;
            float j = width + h;
            ViewUtils.SetXPos(leaderboard.transform, -j);
            ViewUtils.SetXPos(pairing.transform, 0);
            ViewUtils.SetXPos(prizeInfoView.transform, j);
        }

        // Category remembered per tournament ID in local storage. A value of 0 or less means none
        // is remembered, and the selection is then left to the leaderboard and pairing responses.
        int selectedCategoryId = LocalStorageUtils.getIntValue("TournamentCategory" + TournamentItem.tID);
        if (selectedCategoryId > 0)
        {
            this.infoView.SetCurrentCategory(selectedCategoryId, false);
        }

        PopupLayer.Instance.HideBusyCursor(0);
        // A non-arbiter who has not joined and may register goes straight to registration. A
        // joined user gets the app usage check with the tournament's cheat detection flag.
        if (Utilities.IsTournamentArbiter(TournamentItem) == false && TournamentItem.joined == false && TournamentItem.canRegister == true)
        {
            OnTournamentRegisterClick(TournamentItem);
        }
        else if (TournamentItem.joined)
        {
            checkAppUsageRights(TournamentItem, TournamentInfo.enableCheatDetection);
        }

        // startTime and endTime are HHMM integers, so 930 becomes 9:30. When endTime is not
        // greater than startTime, the end moves to the next day. For example, 2200 and 0130 give
        // 22:00 on the 15th and 01:30 on the 16th, a 3.5 hour window. Equal times give 24 hours.
        // An hour above 23 or minutes above 59 make the DateTime constructor throw.
        int joinedDay = 16;
        if (TournamentInfo.endTime > TournamentInfo.startTime) joinedDay -= 1;

        this.StartTime = new DateTime(1986, 2, 15, TournamentInfo.startTime / 100, TournamentInfo.startTime % 100, 0);
        this.EndTime = new DateTime(1986, 2, joinedDay, TournamentInfo.endTime / 100, TournamentInfo.endTime % 100, 0);

        // Asks for the arbiter call status list on every scene load.
        requestArbiterCallStatusList(TournamentItem.tID);
    }

    public override void OnResume()
    {
        base.OnResume();
        // Unlike onSceneLoad, the check here runs on every resume whether or not the user has
        // joined.
        checkAppUsageRights(TournamentItem, TournamentInfo.enableCheatDetection);
    }

    private void checkWishingVideo()
    {
        // The wishing video appears only when the tournament enables it, the first entry of
        // currentCategoryRound is round 1 and startsIn is 0 or less.
        if (TournamentInfo.showWishingVideo && TournamentItem.currentCategoryRound[0] == 1 && TournamentItem.startsIn <= 0)
        {
            if (LocalStorageUtils.getBooleanValue("WatchedWishingVideo" + TournamentItem.tID) == false)
            {
                WishingVideoPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<WishingVideoPopup>(PopupLayer.Instance.Layer2, true);
                pop.IsCysafenBDay = TournamentInfo.isStanyBDay;
                pop.showPopup();
                // The flag is saved right after the popup opens, so the video is offered once per
                // tournament on this device.
                LocalStorageUtils.storeLocally("WatchedWishingVideo" + TournamentItem.tID, true);
            }
        }
    }

    protected override void handleSingleChatView(SingleChat singleChat)
    {
        base.handleSingleChatView(singleChat);
    }

    public void OnTournamentLeaderboardResponse(TournamentLeaderboardResponse leaderboardResponse)
    {
        // Leaderboards for other tournaments are ignored.
        if (leaderboardResponse.tID != TournamentID) return;

        // When no category is selected yet, the first category that lists the local player is
        // selected, and that player's paused state is copied. If no category lists the player, the
        // first category from TournamentInfo is used. The loop relies on SetCurrentCategory making
        // SelectedCategory non-null.
        if (this.infoView.SelectedCategory == null)
        {
            int count = leaderboardResponse.categoryList.Count;
            for (int i = 0; i < count; i++)
            {
                TournamentLeaderboardCategory category = leaderboardResponse.categoryList[i];
                int pCount = category.playerList.Count;
                for (int j = 0; j < pCount; j++)
                {
                    if (category.playerList[j].playerId == PlayerInfo.Instance.playerId)
                    {
                        this.infoView.SetCurrentCategory(category.categoryID, false);
                        this.infoView.PauseArenaTournamentView = category.playerList[j].amIPaused;
                        break;
                    }
                }
                // The inner break only leaves the player loop, so this check ends the category
                // loop once a match was selected.
                if (this.infoView.SelectedCategory != null) break;
            }

            if (this.infoView.SelectedCategory == null)
            {
                this.infoView.SetCurrentCategory(TournamentInfo.categoryList[0].categoryID, false);
            }
        }

        if (TournamentItem.joined)
        {
            // This method reads the terms flag but never writes it. While it is unset, joined
            // users get the info popup first and the wishing video check runs after it. Otherwise
            // the check runs directly.
            if (LocalStorageUtils.getBooleanValue("TournamentTermsAndConditions" + TournamentItem.tID) == false)
            {
                ShowTournamentInfoPopup(TournamentItem, TournamentInfo, true,
                    new CommonUtils.GenericCallback(() => this.checkWishingVideo())
                );
            }
            else
            {
                this.checkWishingVideo();
            }
        }

        // The leaderboard is filled only after the team list arrives, so its count and the
        // add-participants prompt wait for that callback.
        BaseController.Instance.RequestTournamentTeams(TournamentID, delegate (TournamentTeamList teamList)
        {
            int playersCount = this.leaderboard.SetLeaderboardResponse(leaderboardResponse, TournamentItem, this.infoView.SelectedCategory, teamList.teamList, this.infoView.SearchString);
            this.infoView.CategoryPlayersCount = playersCount;
            if (playersCount <= 0)
            {
                // An empty leaderboard prompts for participants. ShowAddParticipantsPopup itself
                // shows nothing unless the user may edit members.
                ShowAddParticipantsPopup();
            }

            //Institution Master can see all playing students
            if (GlobalData.Instance.CurrentInstitutionID > 1 && PlayerInfo.Instance.userType > 1)
            {
                // Collects each ID that appears in both the member list and any category, with no
                // duplicates. Null category or player lists are skipped.
                List<long> myStudents = SQLConnection.Instance.GetMembersList();
                List<long> playingStudents = new List<long>();
                if (leaderboardResponse.categoryList != null)
                {
                    foreach (var category in leaderboardResponse.categoryList)
                    {
                        if (category.playerList != null)
                        {
                            foreach (var player in category.playerList)
                            {
                                if (myStudents.Contains(player.playerId) && playingStudents.Contains(player.playerId) == false)
                                {
                                    playingStudents.Add(player.playerId);
                                }
                            }
                        }
                    }
                }

                this.infoView.PlayingStudents = playingStudents;
            }

            // An exclusion popup that is already open is rebuilt from the new leaderboard.
            if (PrefabHandler.Instance.IsOpen<PlayerListToExcludePopup>())
            {
                ShowAddParticipantsPopup();
            }
        });
    }

    public void OnExcludePlayerResponse(ExcludePlayerResponse response)
    {
        // Copies the new excluded rounds into the cached leaderboard response in place, matching
        // first the category ID and then the player ID. This handler does not check the tournament
        // ID.
        foreach (var category in GetTournamentLeaderboardResponse().categoryList)
        {
            if (category.categoryID == response.player.categoryName.categoryID)
            {
                foreach (var player in category.playerList)
                {
                    if (player.playerId == response.player.playerId)
                    {
                        player.excludedRounds = response.player.excludedRounds;
                        break;
                    }
                }
                break;
            }
        }
        if (PrefabHandler.Instance.IsOpen<PlayerListToExcludePopup>())
        {
            ShowAddParticipantsPopup();
        }

        if (PrefabHandler.Instance.IsOpen<PairingAnnouncementPopup>())
        {
            // Passing a null parent reuses the already open singleton instead of placing a new one
            // on Layer2.
            PrefabHandler.Instance.getSingleTonPrefabs<PairingAnnouncementPopup>(null, true).RefreshList(GetTournamentLeaderboardResponse());
        }
    }

    public void ShowAddParticipantsPopup()
    {
        // Does nothing for users who may not edit tournament members.
        if (Utilities.CanIEditTournamentMembers(TournamentItem))
        {
            bool showAddParticipantsPopupPopup = false;
            foreach (TournamentLeaderboardCategory category in leaderboard.LeaderboardResponse.categoryList)
            {
                if (category.playerList != null && category.playerList.Count > 0)
                {
                    showAddParticipantsPopupPopup = true;
                    break;
                }
            }

            // When no category has players, the add-participants popup opens. Otherwise the
            // exclusion popup opens, and it is told that future rounds are affected only when no
            // pairing has been announced in any category.
            if (showAddParticipantsPopupPopup == false)
            {
                TournamentAddParticipantsPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<TournamentAddParticipantsPopup>(PopupLayer.Instance.Layer2, true);
                pop.SetData(TournamentInfo, SelectedCategory, leaderboard.LeaderboardResponse, true);
                pop.showPopup();
            }
            else
            {
                bool addedFutureRounds = !HasPairingAnnounced(-1);

                PlayerListToExcludePopup otherPop;
                // An open exclusion popup is reused through a null parent. Otherwise a new one is
                // placed on Layer2.
                if (PrefabHandler.Instance.IsOpen<PlayerListToExcludePopup>())
                {
                    otherPop = PrefabHandler.Instance.getSingleTonPrefabs<PlayerListToExcludePopup>(null, true);
                }
                else
                {
                    otherPop = PrefabHandler.Instance.getSingleTonPrefabs<PlayerListToExcludePopup>(PopupLayer.Instance.Layer2, true);
                }
                otherPop.SetData(TournamentInfo, GetTournamentLeaderboardResponse(), addedFutureRounds);
                otherPop.showPopup();
            }
        }
    }

    /// <summary>
    /// Returns true when any category, or the given one when categoryId is above 0, has at least
    /// one pairing in pairingData. It is false before any pairing list has been accepted. For
    /// example, -1 checks every category.
    /// </summary>
    public bool HasPairingAnnounced(int categoryId = -1)
    {
        if (pairingData != null && pairingData.categoryList != null && pairingData.categoryList.Count > 0)
        {
            foreach (var category in pairingData.categoryList)
            {
                if (categoryId <= 0 || (category.categoryID == categoryId && category.pairingList != null))
                {
                    if (category.pairingList.Count > 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void OnPairingMenuClick()
    {
        // Pairing setup runs a chain of checks. The first one that fails shows a message and
        // returns, so the pairing popup opens only when all of them pass.
        if (leaderboard.LeaderboardResponse.categoryList == null || leaderboard.LeaderboardResponse.categoryList.Count == 0)
        {
            Toast.Instance.ShowToast("Please add players to start the pairing.", 2, Toast.DisplayPosition.Bottom);
            return;
        }

        //if any category has no players, show alert to add players first
        foreach (TournamentCategory category in TournamentInfo.categoryList)
        {
            bool catHasPlayers = false;
            foreach (TournamentLeaderboardCategory leaderboardCategory in leaderboard.LeaderboardResponse.categoryList)
            {
                if (leaderboardCategory.categoryID == category.categoryID && leaderboardCategory.playerList != null && leaderboardCategory.playerList.Count > 0)
                {
                    catHasPlayers = true;
                    break;
                }
            }

            if (catHasPlayers == false)
            {
                InformationPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                pop.SetMessage("Add Players", "Please add players to " + category.categoryName + " Category.", "Okay");
                pop.showPopup();
                return;
            }
        }

        //if number of rounds are not proper, show alert
        if (TournamentItem.pairingType == (int)TournamentPairingType.RoundRobin)
        {
            foreach (TournamentLeaderboardCategory category in leaderboard.LeaderboardResponse.categoryList)
            {
                int catId = category.categoryID;
                int playersCount = category.playerList.Count;
                foreach (TournamentCategory baseCategory in TournamentInfo.categoryList)
                {
                    if (baseCategory.categoryID == catId)
                    {
                        int roundsCount = baseCategory.totalRounds;
                        bool numbersAreWrong = false;
                        if (TournamentInfo.isDoubleRR)
                        {
                            // Round robin needs n-1 rounds for an even count n and n rounds for an
                            // odd count, and double round robin needs twice that. For example, 6
                            // players need 5 or 10 rounds and 7 players need 7 or 14. Only
                            // categories present in both lists are checked.
                            if ((playersCount % 2 == 0 && roundsCount != (playersCount * 2 - 2)) || (playersCount % 2 == 1 && roundsCount != (playersCount * 2)))
                            {
                                numbersAreWrong = true;
                            }
                        }
                        else
                        {
                            if ((playersCount % 2 == 0 && roundsCount != (playersCount - 1)) || (playersCount % 2 == 1 && roundsCount != (playersCount)))
                            {
                                numbersAreWrong = true;
                            }
                        }
                        if (numbersAreWrong)
                        {
                            string m = "Category " + baseCategory.categoryName + " has " + playersCount + " player" + (playersCount > 1 ? "s" : "") + ", but the number of Rounds is " + roundsCount;
                            m += ".\nPlease change the number of rounds or the participants count to match for the " + (TournamentInfo.isDoubleRR ? "Double Round Robin." : "Round Robin");
                            InformationPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                            pop.SetMessage("Players - Rounds Mismatch", m, "Okay");
                            pop.SetPopupHeight(500);
                            pop.showPopup();
                            return;
                        }
                    }
                }
            }

            //All checks passed, open Round robin popup
            RoundRobinPairingPopup pop2 = PrefabHandler.Instance.getSingleTonPrefabs<RoundRobinPairingPopup>(PopupLayer.Instance.Layer2, true);
            pop2.SetData(TournamentInfo.categoryList);
            pop2.showPopup();
        }
        else
        {
            foreach (TournamentLeaderboardCategory category in leaderboard.LeaderboardResponse.categoryList)
            {
                int catId = category.categoryID;
                int playersCount = category.playerList.Count;
                foreach (TournamentCategory baseCategory in TournamentInfo.categoryList)
                {
                    if (baseCategory.categoryID == catId)
                    {
                        int roundsCount = baseCategory.totalRounds;
                        // Swiss needs fewer rounds than players. For example, 5 players with 5
                        // rounds are rejected and 5 players with 4 rounds pass.
                        if (roundsCount >= playersCount)
                        {
                            string m = "Category " + baseCategory.categoryName + " has " + playersCount + " player" + (playersCount > 1 ? "s" : "") + ", but the number of Rounds is " + roundsCount;
                            m += ".\nNumber of rounds should be less than the number of players in Swiss Tournament.";
                            InformationPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                            pop.SetMessage("Players - Rounds Mismatch", m, "Okay");
                            pop.SetPopupHeight(500);
                            pop.showPopup();
                            return;
                        }
                    }
                }
            }

            //All checks passed, open Swiss Pairing Announcement popup
            PairingAnnouncementPopup pop3 = PrefabHandler.Instance.getSingleTonPrefabs<PairingAnnouncementPopup>(PopupLayer.Instance.Layer2, true);
            // Unlike most popups here, this one is shown before its data is set.
            pop3.showPopup();
            pop3.SetLeaderboardData(TournamentItem, TournamentInfo, GetTournamentLeaderboardResponse());
        }
    }

    public void SendTournamentSetupRequest()
    {
        TournamentSetupRequest req = new TournamentSetupRequest();
        req.tID = TournamentID;
        MessageHandler.Instance.SendMessage(req);
    }

    public void OnTournamentSetupResponse(TournamentSetupResponse response)
    {
        if (response.setup.tID == TournamentID)
        {
            TournamentSetupEditPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<TournamentSetupEditPopup>(PopupLayer.Instance.Layer2, true);
            pop.SetData(response.setup);
            pop.showPopup();
        }
    }

    public void OnArbiterListClick()
    {
        // Users who may edit arbiters get the editable list. Everyone else gets a read-only list
        // with the same arbiters.
        if (Utilities.CanIEditTournamentArbiters(TournamentItem))
        {
            ArbiterListEditPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterListEditPopup>(PopupLayer.Instance.Layer2, true);
            pop.SetData(TournamentItem.arbiters);
            pop.showPopup();
        }
        else
        {
            ArbiterListPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterListPopup>(PopupLayer.Instance.Layer2, true);
            pop.SetData(TournamentItem.arbiters);
            pop.showPopup();
        }
    }

    public void GetNonPlayedPlayersList(int roundNo, int categoryId)
    {
        // On any other path, including a request for the current round, the server is asked, and
        // OnNonPlayedPlayersListResponse stores the answer for later calls.
        NonPlayedPlayersResponse storedResponse = GlobalData.Instance.GetNonPlayedPlayersResponse(TournamentID, roundNo, categoryId);
        if (storedResponse != null && roundNo != SelectedCategory.currentRound) //stored response requested from game setup popup, meaning round not started yet.
        {
            OnNonPlayedPlayersListResponse(storedResponse);
            return;
        }

        GetNonPlayedPlayers request = new GetNonPlayedPlayers();
        request.tID = TournamentID;
        request.roundNo = roundNo;
        request.categoryID = categoryId;
        MessageHandler.Instance.SendMessage(request);
    }

    public void OnNonPlayedPlayersListResponse(NonPlayedPlayersResponse response)
    {
        // Stored before the refresh, so a later GetNonPlayedPlayersList for a round other than the
        // current one is answered from this store.
        GlobalData.Instance.SetNonPlayedPlayers(response);
        if (PrefabHandler.Instance.IsOpen<PairingAnnouncementPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PairingAnnouncementPopup>(null, true).RefreshNonPlayedPlayersView();
        }
    }

    public TournamentLeaderboardResponse GetTournamentLeaderboardResponse()
    {
        // Returns the leaderboard panel's copy, so handlers that change this object in place also
        // change what the panel holds.
        return this.leaderboard.LeaderboardResponse;
    }

    public override void OnPairingListResponse(PairingListResponse pairingListResponse)
    {
        // Lists for other tournaments go to the base handler.
        if (pairingListResponse.tournamentId != TournamentItem.tID)
        {
            base.OnPairingListResponse(pairingListResponse);
        }
        else if (pairingListResponse.categoryList != null && pairingListResponse.categoryList.Count > 0)
        {
            // Set when the first category in the response has the same ID and currentRound as in
            // TournamentInfo, and only that first category is compared. For example, with category
            // 3 at round 4 in TournamentInfo, a response for round 4 becomes the lobby's pairings.
            // A response for round 3, such as one from RequestPreviousRoundPairingList, opens the
            // previous games popup instead.
            bool oldResponse = false;
            int catCount = TournamentInfo.categoryList.Count;
            for (int i = 0; i < catCount; i++)
            {
                if (pairingListResponse.categoryList[0].categoryID == TournamentInfo.categoryList[i].categoryID && pairingListResponse.categoryList[0].currentRound == TournamentInfo.categoryList[i].currentRound)
                {
                    oldResponse = true;
                    break;
                }
            }

            if (oldResponse == false)
            {
                // A response whose round does not match is shown only when its round is above 0.
                // It never replaces pairingData.
                if (pairingListResponse.categoryList[0].currentRound > 0)
                {
                    BaseController.Instance.RequestTournamentTeams(TournamentID, delegate (TournamentTeamList teamList)
                    {
                        this.ShowPreviousGamesPopup(pairingListResponse, TournamentItem, TournamentInfo, teamList.teamList);
                    });
                }
                // This return also skips CheckArbiterCallButton at the end of the method.
                return;
            }
            else
            {
                myCategoryPairings.Clear();

                int catCount2 = pairingListResponse.categoryList.Count;
                for (int i = 0; i < catCount2; i++)
                {
                    TournamentPairingCategory category = pairingListResponse.categoryList[i];
                    int pCount = category.pairingList.Count;
                    for (int j = 0; j < pCount; j++)
                    {
                        PairingItem pairing = category.pairingList[j];
                        bool foundMe = false;
                        int teamAPcount = pairing.teamAPlayers.Count;
                        // Searches team A and then team B. The first pairing that contains the
                        // local player is kept for that category, and later pairings in the same
                        // category are not checked.
                        for (int k = 0; k < teamAPcount; k++)
                        {
                            if (pairing.teamAPlayers[k].playerId == PlayerInfo.Instance.playerId)
                            {
                                foundMe = true;
                                break;
                            }
                        }

                        if (foundMe == false)
                        {
                            int teamBPcount = pairing.teamBPlayers.Count;
                            for (int k = 0; k < teamBPcount; k++)
                            {
                                if (pairing.teamBPlayers[k].playerId == PlayerInfo.Instance.playerId)
                                {
                                    foundMe = true;
                                    break;
                                }
                            }
                        }

                        if (foundMe)
                        {
                            // The first category where the local player is found becomes the
                            // selection when none is set yet.
                            if (this.infoView.SelectedCategory == null)
                            {
                                this.infoView.SetCurrentCategory(category.categoryID, false);
                            }
                            myCategoryPairings.Add(pairing);
                            break;
                        }
                    }
                }

                // Falls back to TournamentInfo's first category when the player is in no category.
                if (catCount2 > 0 && this.infoView.SelectedCategory == null)
                {
                    this.infoView.SetCurrentCategory(TournamentInfo.categoryList[0].categoryID, false);
                }

                BaseController.Instance.RequestTournamentTeams(TournamentID, delegate (TournamentTeamList teamList)
                {
                    // pairingData is replaced only once the team list has arrived, so callers
                    // until then still see the previous list.
                    this.pairingData = pairingListResponse;
                    this.PairingReceivedTime = DateTime.Now.Ticks;

                    pairing.SetPairingList(pairingData, TournamentItem, TournamentInfo, false, this.infoView.SelectedCategory, true, -1, teamList.teamList, MessageDataConstants.ArbiterCallType.None, null,
                        new CommonUtils.GenericCallback(() =>
                        {
                            // Runs after the pairing panel has its list. If no own pairing was
                            // assigned by then, the user is marked as not part of the league.
                            if (myPairingItem == null)
                            {
                                this.infoView.NotPartOfLeague = true;
                            }

                            if (timeSlotChangeRequests.Count > 0)
                            {
                                // Forces the head of the request queue to show, because
                                // OnTimeSlotChangeRequest skips showing while more than one
                                // request is queued.
                                OnTimeSlotChangeRequest(timeSlotChangeRequests[0], true);
                            }
                        }), infoView.SearchString);

                    // Only an existing, open watch-all popup is refreshed with the new list.
                    if (PrefabHandler.Instance.HasInstantiatedPrefab<TournamentWatchAllPlayersPopup>())
                    {
                        TournamentWatchAllPlayersPopup watchPop = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true);
                        if (watchPop != null && watchPop.IsOpen)
                        {
                            watchPop.SetData(TournamentItem, TournamentInfo, pairingData, teamList.teamList);
                        }
                    }

                    // Opens once when all of these hold: load data allowed it, the user is an
                    // arbiter, and tables are saved for this tournament. Clearing showWatchAll
                    // first stops later lists from reopening it.
                    if (showWatchAll && Utilities.IsTournamentArbiter(TournamentItem) && GlobalData.Instance.SelectedWatchAllTablesList.ContainsKey(TournamentID) && GlobalData.Instance.SelectedWatchAllTablesList[TournamentID].Count > 0)
                    {
                        showWatchAll = false;
                        ShowWatchAllTournamentPlayersPopup();
                    }
                });
            }
        }
        else
        {
            // An empty or null category list for this tournament only refreshes the pairing panel.
            TournamentCategory category = infoView.SelectedCategory;
            string searchStr = infoView.SearchString;
            this.pairing.RefreshView(category, searchStr);
        }

        infoView.CheckArbiterCallButton();
    }

    /// <summary>
    /// True when the cached category has already reached the given round. For example, a category
    /// at round 3 gives true for round 2 and false for round 4. It is false when no pairing list
    /// has been accepted.
    /// </summary>
    public bool IsPairingDone(int round, int categoryId)
    {
        if (pairingData != null && pairingData.categoryList != null)
        {
            foreach (var category in pairingData.categoryList)
            {
                if (category.categoryID == categoryId && category.currentRound >= round)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void OnTournamentPrizeInfoList(TournamentPrizeInfoList prizeInfoList)
    {
        if (prizeInfoList.tID == TournamentID)
        {
            this.prizeInfoView.SetTournamentPrizeList(prizeInfoList, infoView.SelectedCategory);
        }
    }

    /// <summary>
    /// Expects a selected category and a non-null myPairingItem. The table and board come from the
    /// local player's own pairing.
    /// </summary>
    public void SendCancelTimeSlotRequests()
    {
        CancelTimeSlotRequest request = new CancelTimeSlotRequest();
        request.tID = this.TournamentItem.tID;
        request.categoryID = infoView.SelectedCategory.categoryID;
        request.currentRound = infoView.CurrentCategoryRound;
        request.tableNumber = myPairingItem.tableNumber;
        request.boardNumber = myPairingItem.boardNumber;
        MessageHandler.Instance.SendMessage(request);
    }

    public void RequestAvailableSlotList()
    {
        AvailableTimeSlotRequest request = new AvailableTimeSlotRequest();
        // The answer arrives through OnAvailableTimeSlots.
        request.tID = TournamentItem.tID;
        MessageHandler.Instance.SendMessage(request);
    }

    public void ShowRequestedTimeSlotDisplayPopup(PairingItem pairingItem)
    {
        RequestedTimeSlotDisplayPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>(PopupLayer.Instance.Layer2, true);
        pop.SetData(TournamentInfo, pairingItem);
        pop.showPopup();
    }

    public void ShowArbiterBeforeGameTimeChangePopup(PairingItem pairing, int roundNo)
    {
        ArbiterBeforeGameTimeChangePopup pop = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterBeforeGameTimeChangePopup>(PopupLayer.Instance.Layer2, true);
        pop.SetData(pairing, TournamentItem, TournamentInfo, roundNo);
        pop.showPopup();
    }

    public void RequestCurrentRoundPairingList()
    {
        List<int> categoryIds = new List<int>();
        foreach (var category in TournamentInfo.categoryList)
        {
            categoryIds.Add(category.categoryID);
        }

        // Requests the current pairings for every category. OnTimeSlotChangeResponse uses this to
        // show a changed slot.
        RequestPairingList(TournamentItem.currentCategoryRound, categoryIds, TournamentItem.tID);
    }
    public void RequestPreviousRoundPairingList()
    {
        // Sends nothing at round 1 or below. Otherwise it requests the selected category's
        // previous round number for every category. Because that round does not match the current
        // one, OnPairingListResponse sends the result to the previous games popup.
        if (infoView.CurrentCategoryRound > 1)
        {
            List<int> categoryIds = new List<int>();
            List<int> rounds = new List<int>();
            foreach (var category in TournamentInfo.categoryList)
            {
                categoryIds.Add(category.categoryID);
                rounds.Add(infoView.CurrentCategoryRound - 1);
            }

            RequestPairingList(rounds, categoryIds, TournamentItem.tID);
        }
    }

    public void OnAvailableTimeSlots(AvailableTimeSlotResponse availableTimeSlot)
    {
        // Slots for other tournaments are ignored.
        if (availableTimeSlot.tID != TournamentID) return;

        PairingItem currentPairingItem;
        // An open response popup takes priority, so the request is made for the pairing shown
        // there. Otherwise the local player's own pairing is used.
        if (PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(null, true).IsOpen)
        {
            currentPairingItem = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(null, true).CurrentPairingItem;
        }
        else
        {
            currentPairingItem = myPairingItem;
        }

        if (currentPairingItem != null)
        {
            this.availableSlots = availableTimeSlot;
            this.currentPairingItemForTimeslotChangeRequest = currentPairingItem;
            // Passing false makes the reason-list response open TimeslotChangeRequestPopup with
            // the two fields just stored.
            SendGetTimeSlotChangeRequestReasons(false);//show reject popup and get reject reasons
        }
        else
        {
            // Retries every 0.1 s, with no limit, until a pairing is available.
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate { OnAvailableTimeSlots(availableTimeSlot); });
        }
    }

    public void SendGetTimeSlotChangeRequestReasons(bool isRejection)
    {
        gettingReasonsForRejection = isRejection;

        // Reasons cached in GlobalData are handled at once, in the same call, without a server
        // round trip.
        TimeslotChangeRequestReasonList stored = GlobalData.Instance.GetStoredSocketMessage<TimeslotChangeRequestReasonList>();
        if (stored != null)
        {
            OnTimeslotChangeRequestReasonList(stored);
        }
        else
        {
            GetTimeslotChangeRequestReasons request = new GetTimeslotChangeRequestReasons();
            request.tID = TournamentID;
            MessageHandler.Instance.SendMessage(request);
        }
    }

    public void OnTimeslotChangeRequestReasonList(TimeslotChangeRequestReasonList reasonList)
    {
        // The list is cached so that later SendGetTimeSlotChangeRequestReasons calls use it
        // directly.
        GlobalData.Instance.StoreSocketMessage(reasonList);
        if (gettingReasonsForRejection)
        {
            if (PrefabHandler.Instance.IsOpen<TimeslotChangeResponsePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(null, true).OnRejectReasonResponse(reasonList);
            }
        }
        else
        {
            TimeslotChangeRequestPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeRequestPopup>(PopupLayer.Instance.Layer2, true);
            pop.SetData(availableSlots, reasonList, TournamentItem, TournamentInfo, currentPairingItemForTimeslotChangeRequest, myCategoryPairings);
            pop.showPopup();

            // Both fields are cleared after use, so each available-slot response opens at most one
            // request popup.
            availableSlots = null;
            currentPairingItemForTimeslotChangeRequest = null;
        }
    }

    public void OnTimeSlotChangeRequest(TimeSlotChangeRequest slotChangeRequest, bool forceShow = false)
    {
        // Duplicates are not queued again.
        if (timeSlotChangeRequests.Contains(slotChangeRequest) == false)
        {
            timeSlotChangeRequests.Add(slotChangeRequest);
        }

        // While a request is already queued, a new one only waits. For example, with A shown and B
        // arriving, B stays queued until a later forced call shows the head after A's popup has
        // removed it.
        if (forceShow == false && timeSlotChangeRequests.Count > 1) return;

        if (myPairingItem != null)
        {
            TimeslotChangeResponsePopup pop = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(PopupLayer.Instance.Layer2, true);
            // The popup is shown only when SetData returns true. Its callback removes the head of
            // the queue.
            if (pop.SetData(timeSlotChangeRequests[0], TournamentItem, TournamentInfo, myCategoryPairings,
                new CommonUtils.GenericCallback(() =>
                {
                    timeSlotChangeRequests.RemoveAt(0);
                }))
            )
            {
                pop.showPopup();
            }
        }
        else
        {
            // Retries every 0.1 s with force set until an own pairing exists.
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate { OnTimeSlotChangeRequest(slotChangeRequest, true); });
        }
    }

    public void OnTimeSlotChangeResponse(TimeSlotChangeResponse slotChangeResponse)
    {
        if (myPairingItem != null)
        {
            string title, mesg;
            int catc = TournamentInfo.categoryList.Count;
            // The prefix stays empty when the category ID is not in TournamentInfo.
            string catName = "";
            for (int i = 0; i < catc; i++)
            {
                if (TournamentInfo.categoryList[i].categoryID == slotChangeResponse.categoryID)
                {
                    catName = TournamentInfo.categoryList[i].categoryName + " - ";
                    break;
                }
            }
            if (slotChangeResponse.accept)
            {
                title = catName + "Change Accepted";
                // Slot values are minutes after StartTime, shown in 12-hour "hh:mmtt" form. For
                // example, StartTime 09:00 and slot 90 give 10:30AM. An accepted change uses the
                // response's slot, and a rejected one keeps the own pairing's selectedTimeSlot.
                mesg = "Your opponent has Accepted your request.\nYour game starts at\n" + this.StartTime.AddMinutes(slotChangeResponse.selectedSlot).ToString("hh:mmtt");
            }
            else
            {
                title = catName + "Change Rejected";
                mesg = "Your opponent has Rejected your request.\nReason : " + slotChangeResponse.rejectReason + ".\nYour game starts at\n" + this.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mmtt");
            }
            InformationPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            pop.SetMessage(title, mesg, "Okay");
            pop.showPopup();

            // Reloads the current pairings so that the panel shows the final slot.
            RequestCurrentRoundPairingList();
        }
        else
        {
            // Waits 0.1 s between tries until the own pairing is known.
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate { OnTimeSlotChangeResponse(slotChangeResponse); });
        }
    }

    public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate)
    {
        if (TournamentItem.tID == resultUpdate.tID)
        {
            if (pairingData != null && pairingData.categoryList != null)
            {
                foreach (TournamentPairingCategory category in pairingData.categoryList)
                {
                    // The cached item is replaced only when the update's round equals the cached
                    // current round for that category, matched on table and board. The pairing
                    // panel and the open popups are updated in every case.
                    if (category.categoryID == resultUpdate.pairing.pairingItem.categoryID && resultUpdate.pairing.round == category.currentRound)
                    {
                        int pCount = category.pairingList.Count;
                        for (int i = 0; i < pCount; i++)
                        {
                            if (category.pairingList[i].tableNumber == resultUpdate.pairing.pairingItem.tableNumber && category.pairingList[i].boardNumber == resultUpdate.pairing.pairingItem.boardNumber)
                            {
                                category.pairingList[i] = resultUpdate.pairing.pairingItem;
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            pairing.OnResultUpdate(resultUpdate, infoView.SearchString);
            if (PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(null, true).IsOpen)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(null, true).OnTournamentResultUpdate(resultUpdate);
            }

            if (PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).IsOpen)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnTournamentResultUpdate(resultUpdate);
            }
        }
    }

    public void OnGameRescheduleResponse(RescheduleTableResponse response)
    {
        // On success, an open reschedule popup is notified and a toast confirms the change. On
        // failure, only a longer error toast is shown.
        if (response.succeess)
        {
            if (PrefabHandler.Instance.IsOpen<ArbiterBeforeGameTimeChangePopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterBeforeGameTimeChangePopup>(null, true).OnGameRescheduleSuccess();
            }
            Toast.Instance.ShowToast("The game has been rescheduled successfully.", 2, Toast.DisplayPosition.Bottom);
        }
        else
        {
            Toast.Instance.ShowToast("There was some error in game reschedule. Please try after sometime.", 4, Toast.DisplayPosition.Bottom);
        }
    }

    private void OnBottomBarItemSelect(TournamentBottomBar.BottomBarItems selectedItem, bool isPreselection)
    {
        switch (selectedItem)
        {
            case TournamentBottomBar.BottomBarItems.Leaderboard:
                // The slide is animated unless this is the bar's preselection. Leaderboard and
                // pairing then scroll to the local player, and prizes do not.
                ViewUtils.SlidePanels(panelList, this.leaderboard.transform, !isPreselection, false);
                this.leaderboard.SnapToMyPosition();
                break;

            case TournamentBottomBar.BottomBarItems.Pairing:
                ViewUtils.SlidePanels(panelList, this.pairing.transform, !isPreselection, false);
                this.pairing.SnapToMyPosition();
                break;

            case TournamentBottomBar.BottomBarItems.Prizes:
                ViewUtils.SlidePanels(panelList, this.prizeInfoView.transform, !isPreselection, false);
                break;
        }
    }

    public override void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        // This handler does not filter by tournament ID before forwarding to the open popups.
        base.OnCompletedArbiterCallIDList(completedList);

        if (PrefabHandler.Instance.IsOpen<TournamentWatchAllPlayersPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnCompletedArbiterCallIDList(completedList);
        }
        if (PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).OnCompletedArbiterCallIDList(completedList);
        }
    }

    protected override void continueOnArbiterCallResponseHandler(ArbiterCallResponse callResponse)
    {
        // Unlike the other arbiter handlers, this one does not call a base method.
        if (callResponse.tID == TournamentID)
        {
            if (PrefabHandler.Instance.IsOpen<TournamentWatchAllPlayersPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnArbiterCallResponse(callResponse);
            }
            if (PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).OnArbiterCallResponse(callResponse);
            }
        }
    }

    public override void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        base.OnOnGoingArbiterCall(onGoingCall);

        if (onGoingCall.callResponse.tID == TournamentID)
        {
            if (PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).IsOpen)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnOnGoingArbiterCall(onGoingCall);
            }
            if (PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).OnOnGoingArbiterCall(onGoingCall);
            }
        }
    }

    public override void OnArbiterCallBoardHistory(ArbiterCallBoardHistory callHistory)
    {
        base.OnArbiterCallBoardHistory(callHistory);

        if (callHistory.tID == TournamentID && PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).OnArbiterCallBoardHistory(callHistory);
        }
    }

    public override void OnArbiterEndCall(ArbiterEndCall endCall)
    {
        base.OnArbiterEndCall(endCall);

        if (endCall.resolutionSelection.tID == TournamentID)
        {
            if (PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).IsOpen)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnArbiterCallEnd(endCall);
            }
            if (PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).OnArbiterCallEnd(endCall);
            }
        }
    }

    public override void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
    {
        // Here the base handler also runs only for this tournament, whereas the other arbiter
        // handlers call base before checking the ID.
        if (mutePlayer.tID == TournamentID)
        {
            base.OnMuteTournamentPlayer(mutePlayer);
            if (PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).IsOpen)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).OnMuteTournamentPlayer(mutePlayer);
            }
        }
    }

    protected override void continueCurrentArbiterCallStateHandler(CurrentArbiterCallState callState)
    {
        // Fetches the tournament again and refreshes the status popup only while that popup is
        // open.
        if (PrefabHandler.Instance.IsOpen<ArbiterCallStatusListPopup>())
        {
            SendGetTournamentItem(TournamentID,
                delegate (TournamentItemInfo itemInfo)
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(null, true).SetData(itemInfo.tournamentItem, itemInfo.tournamentInfo, pairingData);
                }
            );
        }
    }

    public void OpenArbiterCallStatusPopup()
    {
        ArbiterCallStatusListPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<ArbiterCallStatusListPopup>(PopupLayer.Instance.Layer2, true);
        // The popup is shown before its data is set.
        pop.showPopup();
        pop.SetData(TournamentItem, TournamentInfo, pairingData);
    }

    public override void UpdateArbiterCallIconNotification()
    {
        // The open call count goes to the info bar badge and to an open watch-all popup.
        int openCount = ArbiterCallData.Instance.OpenCallCount;
        infoView.UpdateArbiterCallIconNotification(openCount);

        if (PrefabHandler.Instance.IsOpen<TournamentWatchAllPlayersPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(null, true).UpdateArbiterCallIconNotification(openCount);
        }
    }

    public PairingItem MyPairingItem
    {
        get { return myPairingItem; }
        // Setting a pairing shows its table and board and releases the handlers that retry while
        // myPairingItem is null. Setting null marks the user as not part of the league.
        set
        {
            myPairingItem = value;
            if (value == null)
            {
                infoView.NotPartOfLeague = true;
            }
            else
            {
                infoView.SetTableNumber(value.tableNumber, value.boardNumber);
            }
        }
    }

    public TournamentCategory SelectedCategory
    {
        get { return this.infoView.SelectedCategory; }
    }

    public void ShowWatchAllTournamentPlayersPopup()
    {
        BaseController.Instance.RequestTournamentTeams(TournamentID, delegate (TournamentTeamList teamList)
        {
            TournamentWatchAllPlayersPopup pop = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(PopupLayer.Instance.Layer2, true);
            pop.showPopup();
            pop.SetData(TournamentItem, TournamentInfo, pairingData, teamList.teamList);
        });
    }

    public override TournamentItem GetTournamentItem(long tournamentID = 0L)
    {
        // The argument is not used. The base is asked with 0, and the lobby's own item is returned
        // when the base yields null.
        TournamentItem item = base.GetTournamentItem(0);
        if (item != null) return item;

        return TournamentItem;
    }

    public override TournamentInfo GetTournamentInfo(long tournamentID)
    {
        // The same fallback as GetTournamentItem applies, with the argument ignored.
        TournamentInfo info = base.GetTournamentInfo(0);
        if (info != null) return info;

        return TournamentInfo;
    }

    protected override TournamentCategory getSelectedTournamentCategory()
    {
        return SelectedCategory;
    }

    public override void ShowInfoPopup()
    {
        // Opens with false, unlike the terms flow in OnTournamentLeaderboardResponse, which passes
        // true.
        ShowTournamentInfoPopup(TournamentItem, TournamentInfo, false);
    }

    public override void OnBackButtonClicked()
    {
        // Back and exit both lead to the lobby.
        TakeUserToLobby();
    }

    public override void OnExitClick()
    {
        TakeUserToLobby();
    }

    public void OnPauseMyGamesResponse(PauseMyGamesResponse response)
    {
        // Pause state changes only for this tournament.
        if ((response.tID == TournamentID))
        {
            this.infoView.PauseArenaTournamentView = response.isPause;
        }
    }
}
