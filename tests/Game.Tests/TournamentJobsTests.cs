/*
 * Exercises tournaments through the app's UI: the list and its tabs, creating one, the setup
 * popups for type, categories, rounds, prizes and start position, and the checks the setup makes.
 * It also covers prize categories, renaming and deleting, the arbiter list, adding players,
 * excluding a player from rounds, registering and the rules popup. The path constants compose the
 * scene paths the scripts call. ArbiterInRunningLobby and CoachCreating log in, open the list and
 * move to a lobby or the create popup before appending the caller's commands. Each test runs its
 * script on a new device, splits the output into screens at each show and checks printed paths and
 * texts; one also counts server console lines.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class TournamentJobsTests
    {
        const string List = "PopupLayer/layer2/TournamentListPopup";
        const string ListView = List + "/BasePopupPrefab/popupView";
        const string Create = "PopupLayer/layer2/CreateTournamentPopup";
        const string Info = Create + "/BasePopupPrefab/popupView/tournamentInfoPanel";
        const string Type = "PopupLayer/layer2/TournamentPairingTypePopup";
        const string TypeView = Type + "/BasePopupPrefab/popupView";
        const string Categories = "PopupLayer/layer2/TournamentCategoriesDisplayPopup";
        const string Prizes = "PopupLayer/layer2/AddTournamentPrizesPopup";
        const string PrizesView = Prizes + "/BasePopupPrefab/popupView";
        const string Setup = "PopupLayer/layer2/TournamentSetupEditPopup";
        const string Arbiters = "PopupLayer/layer2/ArbiterListEditPopup";
        const string ArbiterRows = Arbiters + "/BasePopupPrefab/popupView/arbiterListPanel";
        const string Exclude = "PopupLayer/layer2/SinglePlayerExcludePopup";
        const string ExcludeRows = "PopupLayer/layer2/PlayerListToExcludePopup/BasePopupPrefab/popupView/playerListPanel/dynamicScroll";
        /// <summary>
        /// Ends in the two spaces that separate a printed path from its quoted value, so Lobby plus
        /// a quoted name matches the lobby's tournament name line.
        /// </summary>
        const string Lobby = "TournamentLobbyController/layer1/TournamentInfoView(Clone)/tournamentName  ";

        static readonly string[] OpenList = { "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2" };
        /// <summary>
        /// Each is a call and its wait; tests that pass loose commands spell Menu out as Menu[0],
        /// Menu[1].
        /// </summary>
        static readonly string[] Menu = { "call TournamentLobbyController/layer1/menu_icon OnMenuClick", "wait 0.5" };

        /// <summary>An arbiter of the running and the open tournament: the list, its My Academy tab, the running tournament's lobby.</summary>
        static string[] ArbiterInRunningLobby(params string[] more)
        {
            // Logs in the arbiter, switches to the tab behind leftButtonText (headed My Academy
            // Tournaments in the list test), picks Running and opens the first running
            // tournament's lobby before the caller's commands.
            return Then(Then(LogIn("arbiter@knights.test", "arbiter1"), OpenList), Then(new[] {
                "call " + List + " SelectedTopLeftButton " + ListView + "/leftButtonText", "call " + List + " SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3" }, more));
        }

        /// <summary>The coach opens a new tournament's setup from the list.</summary>
        static string[] CoachCreating(params string[] more)
        {
            // The caller's commands start inside the create popup, after a 2 s wait.
            return Then(Then(LogIn("coach@knights.test", "coach123"), OpenList), Then(new[] { "call " + List + " OnClickCreate", "wait 2" }, more));
        }

        /// <summary>
        /// Names, creates and confirms Knights Winter Swiss. After the 3 s wait the script is in
        /// its lobby with the add-participants popup open, which the batch test uses directly.
        /// </summary>
        static readonly string[] NameAndConfirm = {
            "type " + Info + "/tournamentNameInput Knights Winter Swiss", "call " + Info + " OnTournamentNameChanged",
            "call " + Create + " OnCreateTournamentClick", "wait 1", "call PopupLayer/layer2/TournamentCreationConfirmationPopup OnConfirmButtonClick", "wait 3" };

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        [Fact]
        public void TheListShowsTheAcademysTournamentsByTabAndOpensOnesLobby()
        {
            using (Programs programs = new Programs())
            {
                // Global first (the open tournament is public), then My Academy's running and completed ones
                string[] coach = Screens(programs.Run(programs.Device(), Then(Then(LogIn("coach@knights.test", "coach123"), OpenList), "show",
                    "call " + List + " SelectedTopLeftButton " + ListView + "/leftButtonText", "call " + List + " SelectedCompleted", "wait 1", "show",
                    "call " + ListView + "/completedTournamentList/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3", "show")));
                // Screen 1 is the Global tab the list opens on, with the create button; screen 2
                // is the My Academy tab after SelectedCompleted; screen 3 is the completed
                // tournament's result popup.
                Assert.Contains("headerText  \"Global Tournaments\"", coach[1]);
                Assert.Contains("upcomingTournamentList[1]/dynamicScrollPanel/tournamentListItems_0/tournamentName  \"Pune Open Blitz\"", coach[1]);
                Assert.Contains("createTournamentButton", coach[1]);
                Assert.Contains("headerText  \"My Academy Tournaments\"", coach[2]);
                // Screen 2 still prints the running list too: 1 / 3 is round one of three.
                Assert.Contains("runningTournamentList/dynamicScrollPanel/tournamentListItems_0/roundsInfo  \"1 / 3\"", coach[2]);
                Assert.Contains("completedTournamentList/dynamicScrollPanel/tournamentListItems_0/tournamentName  \"Knights Rapid Cup\"", coach[2]);
                Assert.Contains("TournamentResultPopup(Clone)/BasePopupPrefab(Clone)/popupView/contentHolder/TournamentInfoView(Clone)/tournamentName  \"Knights Rapid Cup\"", coach[3]);

                // A player in one running tournament goes straight to its lobby, with its pairings
                string riya = LastScreen(programs.Run(programs.Device(), Then(Then(LogIn("riya@knights.test", "student1"), OpenList), "wait 1", "show")));
                // riya plays in one running tournament, so opening the list lands straight in its
                // lobby with her board number and no list popup.
                Assert.Contains(Lobby + "\"Knights Monthly Swiss\"", riya);
                Assert.Contains("tableNumberText  \"Board Number : 1\"", riya);
                Assert.DoesNotContain("TournamentListPopup", riya);

                const string registration = "LoginController/layer1/RegistrationView";
                // The newcomer has no LogIn step: the script registers on the login screen with
                // matching passwords and the terms ticked, then opens the list, which has nothing
                // to offer.
                string newcomer = LastScreen(programs.Run(programs.Device(), Then(new[] { "wait 2",
                    "type " + registration + "/emailOrMobile newbie@knights.test", "type " + registration + "/password secret12",
                    "type " + registration + "/confirmPassword secret12", "call " + registration + " OnTermsAndConditionCheckboxClick",
                    "call " + registration + " RegisterClicked", "wait 3" }, Then(OpenList, "show"))));
                Assert.Contains("headerText  \"No Tournament\"", newcomer);
            }
        }

        [Fact]
        public void ACoachCreatesATournamentConfirmsItAndLandsInItsLobbyToAddPlayers()
        {
            using (Programs programs = new Programs())
            {
                // the popup comes with the server's reply; the toast lasts 2 s of the app's time
                string[] screens = Screens(programs.Run(programs.Device(), CoachCreating(Then(new[] { "wait 3",
                    "call " + Create + " OnCreateTournamentClick", "wait 1", "show",
                    "type " + Info + "/tournamentNameInput Knights Winter Swiss", "call " + Info + " OnTournamentNameChanged",
                    "call " + Create + " OnCreateTournamentClick", "wait 1", "show",
                    "call PopupLayer/layer2/TournamentCreationConfirmationPopup OnConfirmButtonClick", "wait 3", "show" }))));
                // Create with no name only raises a toast (screen 1). Screen 2 is the confirmation
                // with the values nothing set: Swiss, Open with one round and no prize, 10 mins
                // plus 5 secs, and the coach as arbiter.
                Assert.Contains("Toast/messageText  \"Please enter the tournament name.\"", screens[1]);
                Assert.Contains("popupView/tournamentType  \"Swiss Tournament\"", screens[2]);
                Assert.Contains("popupView/categoriesValue  \"Open, 1 Rd, 0 Prize\"", screens[2]);
                Assert.Contains("popupView/timeControl  \"10 mins | 5 secs\"", screens[2]);
                Assert.Contains("popupView/arbitersList  \"Vikram Rao\"", screens[2]);
                // Confirming lands the coach in the new lobby as chief arbiter, with the
                // add-participants popup headed by the Evening Batch and its six members.
                Assert.Contains(Lobby + "\"Knights Winter Swiss\"", screens[3]);
                Assert.Contains("yourTableNumberText  \"You are the Chief Arbiter\"", screens[3]);
                Assert.Contains("headerText  \"Evening Batch (6 Members)\"", screens[3]);
            }
        }

        [Fact]
        public void TheTypeCategoriesRoundsPrizesAndStartPositionGoIntoTheSetup()
        {
            using (Programs programs = new Programs())
            {
                // Picks the first range item (RoundRobin) in the type popup and adds the Under 12
                // age category. On the first category panel it sets 5 rounds and 3 prizes; saving
                // with one trophy click is refused with a toast (screen 1). A second trophy click
                // lets the prizes save, and the second game format item opens the custom board
                // popup for the pasted FEN.
                string[] screens = Screens(programs.Run(programs.Device(), CoachCreating(
                    "call " + Info + " OnTournamentTypeClick", "wait 0.5",
                    "call " + Type + " OnTournamentTypeClick", "wait 0.5",
                    "call PopupLayer/layer2/RangeSelectionPopup/BasePopupPrefab/popupView/listItem(Clone) OnSelect", "wait 0.5",
                    "call " + Type + " OnEditCategoryListClick", "wait 1",
                    "call " + Categories + "/BasePopupPrefab/popupView/ageCategoryButtonsHolderList/maleAgeCategoryButtonList OnCategoryClick",
                    "call " + Categories + " OnSaveClick", "wait 0.5",
                    "type " + TypeView + "/categoryPanelList/numberOfRounds 5", "call " + TypeView + "/categoryPanelList OnNumberOfRoundsChanged",
                    "call " + TypeView + "/categoryPanelList OnPrizeButtonClick", "wait 0.5",
                    "type " + PrizesView + "/prizePanelList/totalPrizesInput 3", "call " + PrizesView + "/prizePanelList OnNumberOfPrizesChange",
                    "call " + PrizesView + "/prizePanelList/prizeRowList OnTrophyClicked", "call " + Prizes + " OnSaveClick", "wait 0.3", "show",
                    "call " + PrizesView + "/prizePanelList/prizeRowList OnTrophyClicked", "call " + Prizes + " OnSaveClick", "wait 0.3",
                    "call " + Type + " OnSaveClick", "wait 0.5",
                    "call " + Info + " OnGameFormatClick", "wait 0.5",
                    "call PopupLayer/layer2/RangeSelectionPopup/BasePopupPrefab/popupView/listItem(Clone)[1] OnSelect", "wait 1",
                    "type PopupLayer/layer2/CustomInitialBoardPopup/BasePopupPrefab/popupView/fenInput 4k3/8/8/8/8/8/4P3/4K3 w - - 0 1",
                    "call PopupLayer/layer2/CustomInitialBoardPopup OnFenPasteEnd", "call PopupLayer/layer2/CustomInitialBoardPopup OnSaveClicked", "wait 0.5",
                    "show")));
                // A round-timing row at index 3 exists once 5 rounds are typed.
                Assert.Contains("categoryPanelList/roundTimingList(Clone)[3]/roundDateValue", screens[1]);
                Assert.Contains("Toast/messageText  \"Main Category : Prize 1 is EMPTY\"", screens[1]);
                Assert.Contains("tournamentTypeText  \"RoundRobin Tournament\"", screens[2]);
                // The typed 5 rounds and 3 prizes apply to Open only; Under 12 keeps 7 rounds and
                // no prize.
                Assert.Contains("totalRoundsText  \"(Open, 5 Rds, 3 Prizes), (Under 12, 7 Rds, 0 Prize)\"", screens[2]);
                Assert.Contains("gameFormatText  \"CUSTOM_POSITION\"", screens[2]);
                // The second format item stores CUSTOM_POSITION with the pasted FEN unchanged.
                Assert.Contains("fenText  \"4k3/8/8/8/8/8/4P3/4K3 w - - 0 1\"", screens[2]);
            }
        }

        [Fact]
        public void TheSetupChecksNamesCategoriesRoundsDurationAndWalkover()
        {
            using (Programs programs = new Programs())
            {
                // Each bad value is typed, its change handler called and a show taken: walkover
                // 20, duration 0, rounds 0, and a click on the Open category that leaves no
                // category selected.
                string[] screens = Screens(programs.Run(programs.Device(), CoachCreating(
                    "type " + Info + "/walkoverMinsInput 20", "call " + Info + " OnWalkoverChanged", "wait 0.3", "show",
                    "type " + Info + "/durationInput 0", "call " + Info + " OnDurationChanged", "wait 0.3", "show",
                    "call " + Info + " OnTournamentTypeClick", "wait 0.5",
                    "type " + TypeView + "/categoryPanelList/numberOfRounds 0", "call " + TypeView + "/categoryPanelList OnNumberOfRoundsChanged", "wait 0.3", "show",
                    "call " + Type + " OnEditCategoryListClick", "wait 1",
                    "call " + Categories + "/BasePopupPrefab/popupView/openCategoryButton OnCategoryClick", "call " + Categories + " OnSaveClick", "wait 0.5", "show")));
                Assert.Contains("Toast/messageText  \"Walkover time cannot be greater than the duration.\"", screens[1]);
                // Rejected values are put back: walkover to 5 and duration to 10. Walkover 20 was
                // refused against that duration of 10, the same 10 mins the confirmation popup
                // shows.
                Assert.Contains("walkoverMinsInput  [input \"5\"]", screens[1]);
                Assert.Contains("Toast/messageText  \"Duration should be greater than zero.\"", screens[2]);
                Assert.Contains("durationInput  [input \"10\"]", screens[2]);
                Assert.Contains("Toast/messageText  \"Number of rounds should be greater than zero.\"", screens[3]);
                // With no category left, saving opens a popup headed Zero Categories!! rather than
                // a toast.
                Assert.Contains("headerText  \"Zero Categories!!\"", screens[4]);
            }
        }

        [Fact]
        public void APrizeCategoryOffersOnlyTheCategoriesThatMayWinIt()
        {
            using (Programs programs = new Programs())
            {
                // Pune Open Blitz has Open and Under 14 Girls; the girls' prizes may go to a younger age, a FIDE or a women's category
                string screen = LastScreen(programs.Run(programs.Device(), Then(Then(LogIn("arbiter@knights.test", "arbiter1"), OpenList),
                    "call " + ListView + "/upcomingTournamentList[1]/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnTournamentSetupClick", "wait 1",
                    "call " + Setup + "/BasePopupPrefab/popupView/editPanel OnTournamentTypeClick", "wait 0.5",
                    "call " + TypeView + "/categoryButtonList SelectedButton " + TypeView + "/categoryButtonList/buttonList(Clone)", "wait 0.5",
                    "call " + TypeView + "/categoryPanelList(Clone) OnPrizeButtonClick", "wait 0.5",
                    "call " + Prizes + " OnAddCategoryClick", "wait 1", "show")));
                Assert.Contains("headerText  \"Under 14 Girls Prize Category\"", screen);
                Assert.Contains("maleAgeCategoryButtonList/categoryNameText  \"Under 12\"", screen);
                Assert.Contains("ratingCategoryButtonList/categoryNameText  \"FIDE 1400 and below\"", screen);
                Assert.Contains("generalCategoryButtonList/categoryNameText  \"Best Woman\"", screen);
                // Offered are Under 12, FIDE 1400 and below and Best Woman; not offered are Best
                // Boy, Under 14 Girls itself and Open.
                Assert.DoesNotContain("\"Best Boy\"", screen);
                Assert.DoesNotContain("categoryNameText  \"Under 14 Girls\"", screen);
                Assert.DoesNotContain("categoryNameText  \"Open\"", screen);
            }
        }

        [Fact]
        public void AnArbiterRenamesTheTournamentAndTheCoachDeletesOne()
        {
            using (Programs programs = new Programs())
            {
                const string edit = Setup + "/BasePopupPrefab/popupView/editPanel";
                // The rename runs in the running tournament's lobby (new name, change handler,
                // update), and the lobby shows the new name after 3 s.
                string renamed = LastScreen(programs.Run(programs.Device(), ArbiterInRunningLobby(Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnTournamentSetupClick", "wait 1",
                    "type " + edit + "/tournamentNameInput Knights December Swiss", "call " + edit + " OnTournamentNameChanged",
                    "call " + Setup + " OnUpdateTournamentClick", "wait 3", "show")));
                Assert.Contains(Lobby + "\"Knights December Swiss\"", renamed);

                // The coach creates Knights Winter Swiss and deletes it from its setup (screen 1
                // is the confirmation). After Yes he is back in the main lobby (screen 2), whose
                // list still has Pune Open Blitz but not the deleted tournament.
                string[] screens = Screens(programs.Run(programs.Device(), CoachCreating(Then(NameAndConfirm, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnTournamentSetupClick", "wait 1", "call " + Setup + " OnDeleteTournamentClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show"))));
                Assert.Contains("headerText  \"Delete Tournament?\"", screens[1]);
                Assert.Contains("Toast/messageText  \"'Vikram Rao' deleted the tournament : Knights Winter Swiss\"", screens[2]);
                Assert.Contains("LobbyController/academyName", screens[2]);
                Assert.Contains("upcomingTournamentList[1]/dynamicScrollPanel/tournamentListItems_0/tournamentName  \"Pune Open Blitz\"", screens[2]);
                Assert.DoesNotContain("tournamentName  \"Knights Winter Swiss\"", screens[2]);
            }
        }

        [Fact]
        public void TheChiefArbiterKeepsAllRightsAndAddsAnArbiterWithItsRights()
        {
            using (Programs programs = new Programs())
            {
                // Clicking the blocker over the chief arbiter's checkbox is refused with a toast,
                // and pairing stays ticked (screen 1). Then rowPrototype_1 of the add popup
                // becomes an arbiter, its pairing button is clicked and the list saved. Reopening
                // the list gives screen 2.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInRunningLobby(Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnArbiterListClick", "wait 1",
                    "call " + ArbiterRows + "/arbiterViewList OnCheckboxBlockerClicked", "wait 0.3", "show",
                    "call " + ArbiterRows + " OnAddAnotherArbiterClick", "wait 1",
                    "call PopupLayer/layer2/AddParticipantsPopup/BasePopupPrefab/popupView/dynamicScrollView/rowPrototype_1 OnRowClick false",
                    "call PopupLayer/layer2/AddParticipantsPopup OnAddClick", "wait 0.5",
                    "call " + ArbiterRows + "/arbiterViewList(Clone) OnPairingButtonClicked", "call " + Arbiters + " OnSaveButtonClick", "wait 2",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnArbiterListClick", "wait 1", "show")));
                Assert.Contains("Toast/messageText  \"Chief Arbiter should have all the access.\"", screens[1]);
                Assert.Contains("arbiterViewList/canDoPairingSelcted", screens[1]);
                Assert.Contains("arbiterViewList(Clone)/arbiterName  \"Vikram Rao\"", screens[2]);
                Assert.Contains("arbiterViewList(Clone)/canDoPairingSelcted", screens[2]);
                // The added row, arbiterViewList(Clone), has pairing selected and game reschedule
                // not selected.
                Assert.DoesNotContain("arbiterViewList(Clone)/gameRescheduleSelected", screens[2]);
            }
        }

        [Fact]
        public void PlayersAddedByBatchJoinTheStandings()
        {
            using (Programs programs = new Programs())
            {
                // After NameAndConfirm the add-participants popup is open; its first batch
                // (viewPrototype_0) is added, and the leaderboard tab shows six players joined.
                string screen = LastScreen(programs.Run(programs.Device(), CoachCreating(Then(NameAndConfirm,
                    "call PopupLayer/layer2/TournamentAddParticipantsPopup/BasePopupPrefab/popupView/selectionViewList/dynamicScrollView/viewPrototype_0 OnClick",
                    "call PopupLayer/layer2/TournamentAddParticipantsPopup OnAddParticipantsClick", "wait 2",
                    "call TournamentLobbyController/layer1/TournamentBottomBar SelectedLeaderboard", "wait 1", "show"))));
                Assert.Contains("playersJoined  \"6\"", screen);
                Assert.Contains("leaderboardDynamicScroll/referenceRank_4/nameText  \"Kabir Nair\"", screen);
                Assert.Contains("leaderboardDynamicScroll/referenceRank_5/nameText  \"Riya Sharma\"", screen);
            }
        }

        [Fact]
        public void AnExcludedRoundShowsOnThePlayersRowAndAnUnchangedOneSendsNothing()
        {
            using (Programs programs = new Programs())
            {
                // The first player's exclusion popup is updated with no round touched. For the
                // second player, round button [1] is clicked before the update.
                string output = programs.Run(programs.Device(), ArbiterInRunningLobby(Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnAddExcludePlayersClick", "wait 1",
                    "call " + ExcludeRows + "/itemPrototype_0 OnViewProfile", "wait 0.5", "call " + Exclude + " OnUpdateClick", "wait 1",
                    "call " + ExcludeRows + "/itemPrototype_1 OnViewProfile", "wait 0.5",
                    "call " + Exclude + "/BasePopupPrefab/popupView/roundButtonList(Clone)[1] OnButtonClick", "call " + Exclude + " OnUpdateClick", "wait 2", "show"));
                // The second player's row now reads Excluded : 3.
                Assert.Contains("itemPrototype_1/fideRatingText  \"( Excluded : 3 )\"", LastScreen(output));
                // Exactly one 1600089 reached the server, from the second update, so the unchanged
                // first update sent nothing.
                Assert.Single(Regex.Matches(programs.ServerConsole, "<- 1600089"));
            }
        }

        [Fact]
        public void OpeningATournamentOpenForRegistrationOffersItsWebsiteOrContactUs()
        {
            using (Programs programs = new Programs())
            {
                // Opening a tournament that is open for registration asks Register with Website
                // and Contact Us. Answering No takes Contact Us, and screen 2 is a mail form whose
                // subject names the tournament.
                string[] screens = Screens(programs.Run(programs.Device(), Then(Then(LogIn("coach@knights.test", "coach123"), OpenList),
                    "call " + ListView + "/upcomingTournamentList[1]/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 1", "show")));
                Assert.Contains("headerText  \"Register\"", screens[1]);
                Assert.Contains("customYesText  \"Website\"", screens[1]);
                Assert.Contains("customNoText  \"Contact Us\"", screens[1]);
                Assert.Contains("subject/m_TextComponent  \"Register me for 'Pune Open Blitz'\"", screens[2]);
            }
        }

        [Fact]
        public void AJoinedPlayerAcceptsTheRulesOnlyAfterTickingThemAndCanReadThemAgain()
        {
            using (Programs programs = new Programs())
            {
                const string rules = "PopupLayer/layer2/TournamentRulesPopup";
                // device is kept so the second Run uses the same device as the first.
                string device = programs.Device();
                // Screen 1 is the rules popup the list opens for riya. Pressing accept without the
                // tick leaves it up (screen 2); ticking and then accepting closes it (screen 3).
                string[] screens = Screens(programs.Run(device, Then(Then(LogIn("riya@knights.test", "student1"), OpenList), "wait 1", "show",
                    "call " + rules + " OnAcceptButtonClick", "wait 0.5", "show",
                    "call " + rules + " OnAcceptRightMarkClick", "call " + rules + " OnAcceptButtonClick", "wait 1", "show")));
                Assert.Contains("termsAndConditionsText  \"I have Read the", screens[1]);
                // The trailing newline matches only the popup's own printed line, so paths of its
                // children do not count.
                Assert.Contains("TournamentRulesPopup(Clone)\n", screens[2]);
                Assert.DoesNotContain("TournamentRulesPopup(Clone)\n", screens[3]);

                // The second run has no LogIn step on the same device. Opening the list goes to
                // the lobby without the rules popup, and the menu's tutorial entry brings the
                // rules back.
                string[] again = Screens(programs.Run(device, Then(new[] { "wait 3" }, Then(OpenList, "wait 1", "show", Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnTutorialClick", "wait 1", "show"))));
                Assert.Contains(Lobby + "\"Knights Monthly Swiss\"", again[1]);
                Assert.DoesNotContain("TournamentRulesPopup(Clone)\n", again[1]);
                Assert.Contains("TournamentRulesPopup(Clone)\n", again[2]);
            }
        }
    }
}
