/*
 * End-to-end tests that drive the running-tournament screens through scripted client sessions and
 * check the text those sessions print. Each test builds a flat list of step strings (calls on
 * scene paths, typed input, waits and "show" snapshots), passes it with a device to a Programs
 * instance, and cuts the captured output into screens with Screens. ArbiterInLobby and
 * PlayerInLobby put the login and list navigation first, so a test only appends the steps that
 * follow once a tournament's lobby is open. Tests with two sessions launch the waiting session
 * first, gate on a server-console predicate with Until, then run the second session and read the
 * first one's output through Finish. Tests that need files point CHESS_FILE_DIALOG_PATH or a seed
 * copy at a fresh temporary path and remove it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>
    /// Every test opens its own Programs in a using block, so it is disposed even when an assertion
    /// throws.
    /// </summary>
    public class TournamentRunningJobsTests
    {
        /// <summary>
        /// Scene paths used inside the step strings: a "call" step gives a path, a method on it and
        /// optional arguments, and a "type" step gives a path followed by the text to enter.
        /// </summary>
        const string ListView = "PopupLayer/layer2/TournamentListPopup/BasePopupPrefab/popupView";
        const string Bar = "TournamentLobbyController/layer1/TournamentBottomBar";
        const string Pairing = "TournamentLobbyController/layer2/TournamentPairing/dynamicScrollPanel";
        const string Ranks = "TournamentLobbyController/layer2/TournamentLeaderboard/leaderboardDynamicScroll";
        const string Announce = "PopupLayer/layer2/PairingAnnouncementPopup";
        const string Results = "PopupLayer/layer2/ChangeTournamentGameResultsPopup";
        const string Certificates = "PopupLayer/layer2/TournamentCertificatePopup";
        /// <summary>
        /// The two steps that open the lobby menu; tests pass Menu[0] and Menu[1] as separate
        /// params entries because the scripts are flat string arrays.
        /// </summary>
        static readonly string[] Menu = { "call TournamentLobbyController/layer1/menu_icon OnMenuClick", "wait 0.5" };

        /// <summary>The arbiter opens a tournament of My Academy's running list: 0 the running Swiss, 1 the one in its last round, 2 the team one.</summary>
        static string[] ArbiterInLobby(int row, params string[] more)
        {
            // The inner Then appends the list navigation to the login steps and the outer Then
            // appends the caller's steps, so the steps in more run only after the lobby's
            // three-second wait. The row index is joined into the item name, so row 2 clicks
            // tournamentListItems_2.
            return Then(Then(LogIn("arbiter@knights.test", "arbiter1"), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                "call PopupLayer/layer2/TournamentListPopup SelectedTopLeftButton " + ListView + "/leftButtonText", "call PopupLayer/layer2/TournamentListPopup SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_" + row + " OnTournamentItemClick", "wait 3"), more);
        }

        /// <summary>
        /// Regex.Split keeps the text before the first marker as element 0, so the first snapshot
        /// is screens[1], the second screens[2], and so on; each index below counts the "show"
        /// steps of its script.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        [Fact]
        public void TheLobbyShowsThePairingsTheStandingsAndThePrizes()
        {
            using (Programs programs = new Programs())
            {
                // Four snapshots: the lobby, the leaderboard, the leaderboard after searching for
                // "kabir", and the prizes tab.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, "show",
                    "call " + Bar + " SelectedLeaderboard", "wait 1", "show", "type TournamentLobbyController/layer1/TournamentInfoView/searchInput kabir",
                    "call TournamentLobbyController/layer1/TournamentInfoView OnSearch kabir", "wait 0.5", "show", "call " + Bar + " SelectedPrizes", "wait 1", "show")));
                Assert.Contains("TournamentInfoView(Clone)/tournamentName  \"Knights Weekend Rapid\"", screens[1]);
                Assert.Contains("TournamentInfoView(Clone)/roundsInfo  \"2 / 2\"", screens[1]);
                Assert.Contains("yourTableNumberText  \"You are the Chief Arbiter\"", screens[1]);
                Assert.Contains("referencePairingLink_1/tableNumberText  \"Board Number : 2\"", screens[1]);
                Assert.Contains("referenceRank_0/nameText  \"Arjun Mehta\"", screens[2]);
                Assert.Contains("referenceRank_0/ratingText  \"1\"", screens[2]);
                Assert.Contains("referenceRank_3/nameText  \"Kabir Nair\"", screens[2]);
                Assert.Contains("referenceRank_0/nameText  \"Kabir Nair\"", screens[3]);
                // The searched leaderboard must hold a single row. The trailing slash keeps rows
                // numbered 10 to 19 from counting as row 1.
                Assert.DoesNotContain("referenceRank_1/", screens[3]);
                Assert.Contains("itemPrototype_0/categoryName  \"Main Category\"", screens[4]);
                Assert.Contains("prizeInfoRow(Clone)/cashPrize  \"₹ 1,000 + \"", screens[4]);
            }
        }

        [Fact]
        public void TheArbiterAnnouncesTheNextRoundAndEveryLobbyShowsIt()
        {
            using (Programs programs = new Programs())
            {
                // Riya watches her lobby while the arbiter pairs round 2
                System.Diagnostics.Process riya = programs.Launch(programs.Device(), Then(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 20", "show"));
                // The predicate is true once the marker occurs at least once in the server
                // console. The arbiter's run follows it, and the watching session's 20-second wait
                // must outlast that run so its final show sees the new round.
                Until(() => Regex.Matches(programs.ServerConsole, "-> 1600007").Count > 0);
                // Two snapshots: the pairing announcement popup, then the lobby after the next
                // round is started. Row 0's tournament has three rounds, so the lobby reads 2 / 3.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(0, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnPairingClick", "wait 2", "show",
                    "call " + Announce + " OnStartPairingClick", "wait 3", "show")));
                // The expected text holds a backslash followed by n, matching the line break as
                // the output prints it.
                Assert.Contains("pairingTimePanelList/doPairingText  \"Do 2nd Round\\nPairing\"", screens[1]);
                Assert.Contains("allPlayerList/dynamicScroll/itemPrototype_3/nameText  \"Diya Kapoor\"", screens[1]);
                Assert.Contains("excludedPlayerList/emptyListText  \"No Players are Excluded for the Round : 2\"", screens[1]);
                Assert.Contains("TournamentInfoView(Clone)/roundsInfo  \"2 / 3\"", screens[2]);
                // Only the last screen of the watching session is checked, and that screen is
                // taken after its 20-second wait.
                Assert.Contains("TournamentInfoView(Clone)/roundsInfo  \"2 / 3\"", LastScreen(Finish(riya)));
            }
        }

        [Fact]
        public void ThePairingChecksAskForPlayersFittingRoundsAndATickedCategory()
        {
            // Type and Rounds are popup paths shared by the arbiter's edit and the coach's
            // creation below; Rounds nests under Type.
            const string Type = "PopupLayer/layer2/TournamentPairingTypePopup";
            const string Rounds = Type + "/BasePopupPrefab/popupView/categoryPanelList";
            using (Programs programs = new Programs())
            {
                // (the arbiter first: the coach's new tournament would change the arbiter's list); then 4 rounds for the Swiss's 4 players
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(0, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnPairingClick", "wait 2",
                    "call " + Announce + "/BasePopupPrefab/popupView/pairingTimePanelList OnDoPairingCheckClick",
                    "call " + Announce + " OnStartPairingClick", "wait 0.5", "show",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnTournamentSetupClick", "wait 1",
                    "call PopupLayer/layer2/TournamentSetupEditPopup/BasePopupPrefab/popupView/editPanel OnTournamentTypeClick", "wait 0.5",
                    "type " + Rounds + "/numberOfRounds 4", "call " + Rounds + " OnNumberOfRoundsChanged", "call " + Type + " OnSaveClick", "wait 0.5",
                    "call PopupLayer/layer2/TournamentSetupEditPopup OnUpdateTournamentClick", "wait 2",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnPairingClick", "wait 1", "show")));
                Assert.Contains("Toast/messageText  \"Please select at least 1 category's Do Pairing.\"", screens[1]);
                Assert.Contains("headerText  \"Players - Rounds Mismatch\"", screens[2]);
                // The expected message is only a prefix, so any text after "is 4." does not affect
                // the match.
                Assert.Contains("messageText  \"Category Open has 4 players, but the number of Rounds is 4.", screens[2]);
                // The marker must be absent from the whole server console, so neither refused
                // pairing attempt may produce it.
                Assert.DoesNotContain("<- 1600091", programs.ServerConsole);
                // A new round robin of 5 rounds: no players yet, then the Evening Batch's 6 fit its rounds
                const string info = "PopupLayer/layer2/CreateTournamentPopup/BasePopupPrefab/popupView/tournamentInfoPanel";
                // Three snapshots: the first pairing click on the tournament with no players, the
                // round-robin pairing popup after the first listed group is added, and the lobby
                // after round 1 is started.
                string[] coach = Screens(programs.Run(programs.Device(), Then(LogIn("coach@knights.test", "coach123"),
                    "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2", "call PopupLayer/layer2/TournamentListPopup OnClickCreate", "wait 2",
                    "call " + info + " OnTournamentTypeClick", "wait 0.5", "call " + Type + " OnTournamentTypeClick", "wait 0.5",
                    "call PopupLayer/layer2/RangeSelectionPopup/BasePopupPrefab/popupView/listItem(Clone) OnSelect", "wait 0.5",
                    "type " + Rounds + "/numberOfRounds 5", "call " + Rounds + " OnNumberOfRoundsChanged", "call " + Type + " OnSaveClick", "wait 0.5",
                    "type " + info + "/tournamentNameInput Knights Winter League", "call " + info + " OnTournamentNameChanged",
                    "call PopupLayer/layer2/CreateTournamentPopup OnCreateTournamentClick", "wait 1",
                    "call PopupLayer/layer2/TournamentCreationConfirmationPopup OnConfirmButtonClick", "wait 3",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnPairingClick", "wait 1", "show",
                    "call PopupLayer/layer2/TournamentAddParticipantsPopup/BasePopupPrefab/popupView/selectionViewList/dynamicScrollView/viewPrototype_0 OnClick",
                    "call PopupLayer/layer2/TournamentAddParticipantsPopup OnAddParticipantsClick", "wait 2",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnPairingClick", "wait 1", "show",
                    "call PopupLayer/layer2/RoundRobinPairingPopup OnStartPairingClick", "wait 2", "show")));
                Assert.Contains("headerText  \"Add Players\"", coach[1]);
                Assert.Contains("RoundRobinPairingPopup(Clone)/BasePopupPrefab(Clone)/popupView/categoryPairingList/doPairingText  \"Do 1st round pairing\"", coach[2]);
                // 1 / 5 is the new tournament's first round out of the five typed into
                // numberOfRounds above.
                Assert.Contains("TournamentInfoView(Clone)/roundsInfo  \"1 / 5\"", coach[3]);
            }
        }

        [Fact]
        public void ATeamTournamentStandsAndAnnouncesItsWinnersByTeam()
        {
            // Prefix of the winner rows; appending 0 or 1 selects the first or second winner
            // reference.
            const string Winners = "TournamentWinnersDisplay(Clone)/categoryContent/tournamentCategoryWinnerReference_";
            using (Programs programs = new Programs())
            {
                // Knights Team Cup, round 1: Kabir (Kings) beat Arjun (Queens), Diya (Queens) drew with Anita (Kings)
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(2, "call " + Bar + " SelectedLeaderboard", "wait 1", "show",
                    Menu[0], Menu[1], "call PopupLayer/layer1/MenuPopUp OnResultsAnnouceClick", "wait 1", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show",
                    "call PopupLayer/layer2/TournamentResultPopup/BasePopupPrefab/popupView/contentHolder/TournamentInfoView OnCategoryClick", "wait 1",
                    "call PopupLayer/layer2/RangeSelectionPopup/BasePopupPrefab/popupView/listItem OnSelect", "wait 2", "show")));
                Assert.Contains("TournamentInfoView(Clone)/playersJoined  \"4\"", screens[1]);
                Assert.Contains("referenceTeam_0/teamNameText  \"1: Knights Kings\"", screens[1]);
                // The team total for round 1 is a win plus a draw: 1 + 0.5 = 1.5.
                Assert.Contains("referenceTeam_0/scoreText  \"1.5\"", screens[1]);
                Assert.Contains("referenceTeam_0/listHolder/rankList(Clone)/nameText  \"Anita Desai\"", screens[1]);
                Assert.Contains("referenceTeam_1/teamNameText  \"2: Knights Queens\"", screens[1]);
                // The exclusion popup must not appear anywhere in the leaderboard snapshot.
                Assert.DoesNotContain("PlayerListToExcludePopup", screens[1]);
                Assert.Contains(Winners + "0/winnerList/teamFirstWinnerHeader/playerName  \"Knights Kings\"", screens[2]);
                // The same 1.5 is shown against the 2 points that the team's two games could give.
                Assert.Contains(Winners + "0/winnerList/teamFirstWinnerHeader/pointsGained  \"Points : 1.5 / 2\"", screens[2]);
                Assert.Contains(Winners + "1/winnerList/teamSecondWinnerHeader/playerName  \"Knights Queens\"", screens[2]);
                // the same category picked again keeps the team's prize
                Assert.Contains(Winners + "0/winnerList/teamFirstWinnerHeader/cashPrize  \"₹ 2,000 + \"", screens[3]);
            }
        }

        [Fact]
        public void EarlierRoundsShowTheirResultsAndExportThem()
        {
            // The "N" format writes the Guid as 32 hex digits without hyphens, so each run gets
            // its own new folder, and the Single call below can count only this run's files.
            string folder = Path.Combine(Path.GetTempPath(), "chess-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // SetEnvironmentVariable applies to the whole test process, and the variable stays set
            // until the finally block clears it.
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", folder);
            try
            {
                using (Programs programs = new Programs())
                {
                    // Two snapshots: the earlier round's pairings, and the toast after the game
                    // download is confirmed. The export is checked only through the file it leaves
                    // in the folder.
                    string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, Menu[0], Menu[1],
                        "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 2", "show",
                        "call PopupLayer/layer2/PairingPopup OnDownloadGamesClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show",
                        "call PopupLayer/layer2/PairingPopup OnExportResultsClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1")));
                    Assert.Contains("popupView/roundText  \"Round - 1\"", screens[1]);
                    Assert.Contains("referencePairingLink_0/resultText  \"1  -  0\"", screens[1]);
                    Assert.Contains("Toast/messageText  \"There are no games to export.\"", screens[2]);
                    // Single throws unless exactly one .xml file is in the folder, so the export
                    // must write exactly one.
                    string xml = File.ReadAllText(Directory.GetFiles(folder, "*.xml").Single());
                    // Each result element is matched whole. Board 1 of round 1 ended 1-0, which
                    // agrees with the "1  -  0" shown for row 0, and board 2 ended 1/2.
                    Assert.Contains("<Result Round=\"1\" PlayerWhiteSNo=\"1\" PlayerBlackSNo=\"2\" Res=\"1-0\" />", xml);
                    Assert.Contains("<Result Round=\"1\" PlayerWhiteSNo=\"3\" PlayerBlackSNo=\"4\" Res=\"1/2\" />", xml);
                }
            }
            finally
            {
                // Setting the variable to null removes it. Delete with true removes the folder
                // with its contents, even when the run or an assertion threw.
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void APlayersRecordCountsPointsAndAnArbiterChangesAResult()
        {
            using (Programs programs = new Programs())
            {
                // The first game row of the change-results popup; OnResultSelect 0 on it picks the
                // result at index 0 before the change is sent.
                const string row = Results + "/BasePopupPrefab/popupView/tournamentGamesList/normalScrollContent/teamPairingList/listHolder/pairingLinkSample(Clone)";
                // Three snapshots: the profile, the confirmation asked after a result is picked,
                // and the leaderboard after it is accepted. The first OnChangeResultClick is sent
                // with nothing picked and has no snapshot, and the profile is then opened again.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, "call " + Bar + " SelectedLeaderboard", "wait 1",
                    "call " + Ranks + "/referenceRank_0 OnViewProfile", "wait 3", "show",
                    "call PopupLayer/layer2/ProfileViewPopUp OnChangeGameResultsClick", "wait 2", "call " + Results + " OnChangeResultClick", "wait 1",
                    "call " + Ranks + "/referenceRank_0 OnViewProfile", "wait 3", "call PopupLayer/layer2/ProfileViewPopUp OnChangeGameResultsClick", "wait 2",
                    "call " + row + " OnResultSelect 0", "call " + Results + " OnChangeResultClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "call " + Bar + " SelectedLeaderboard", "wait 1", "show")));
                Assert.Contains("categoryButtonList/buttonNameText  \"<b>Open</b>\\nPoints : <b>1 / 2</b>\"", screens[1]);
                Assert.Contains("headerText  \"Change Results?\"", screens[2]);
                Assert.Contains("referenceRank_0/nameText  \"Arjun Mehta\"", screens[3]);
                // The top row's score falls from the 1 asserted in the first test for the same
                // tournament to 0.5 once the changed result counts.
                Assert.Contains("referenceRank_0/ratingText  \"0.5\"", screens[3]);
                // Assert.Single requires exactly one match in the console, so only one of the two
                // change attempts may produce the marker.
                Assert.Single(Regex.Matches(programs.ServerConsole, "<- 1600068"));
            }
        }

        [Fact]
        public void AnArbiterReschedulesAnUnplayedGameOnlyToTheFuture()
        {
            using (Programs programs = new Programs())
            {
                const string popup = "PopupLayer/layer2/ArbiterBeforeGameTimeChangePopup";
                // Two snapshots: the toast after scheduling with the time left as it was, and the
                // toast after a date in the next year is chosen and confirmed.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(0,
                    "call " + Pairing + "/referencePairingLink_0 OnTimeChangeClick", "wait 1", "call " + popup + " OnScheduleButtonClick", "wait 0.3", "show",
                    "call " + popup + " OnGameScheduleTimeClick", "wait 0.5",
                    "type PopupLayer/layer2/DateSelectionPanel/BasePopupPrefab/popupView/year1Input " + (DateTime.Now.Year + 1),
                    "call PopupLayer/layer2/DateSelectionPanel OnSelectClick", "wait 0.3", "call " + popup + " OnScheduleButtonClick", "wait 0.5",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show")));
                Assert.Contains("Toast/messageText  \"You cannot schedule a game in the past. Please choose a future date and time.\"", screens[1]);
                Assert.Contains("Toast/messageText  \"The game has been rescheduled successfully.\"", screens[2]);
            }
        }

        [Fact]
        public void TheLastRoundsResultsShowTheWinnersAndTheirCertificates()
        {
            // Same scheme as the export test: a fresh Guid-named folder, shared with the programs
            // through the variable and removed in finally.
            string folder = Path.Combine(Path.GetTempPath(), "chess-certificates-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", folder);
            try
            {
                using (Programs programs = new Programs())
                {
                    // Two snapshots: the announced winners, and the certificate popup after the
                    // first select-all and download, which is expected to show the
                    // select-at-least-one toast. The repeated select-all and download has no
                    // snapshot and is checked only through the folder.
                    string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, Menu[0], Menu[1],
                        "call PopupLayer/layer1/MenuPopUp OnResultsAnnouceClick", "wait 1", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show",
                        "call PopupLayer/layer2/TournamentResultPopup/BasePopupPrefab/popupView/contentHolder/TournamentInfoView OnDownloadCertificateClick", "wait 2",
                        "call " + Certificates + " OnSelectAll", "call " + Certificates + " DownloadCertificate", "wait 1", "show",
                        "call " + Certificates + " OnSelectAll", "call " + Certificates + " DownloadCertificate", "wait 2")));
                    Assert.Contains("firstPrizeWinner/playerName  \"Arjun Mehta\"", screens[1]);
                    Assert.Contains("secondPrizeWinner/playerName  \"Diya Kapoor\"", screens[1]);
                    // The score is matched as printed, with its leading colon.
                    Assert.Contains("allCertificateList/certificateHolder/score  \": 1 / 2\"", screens[2]);
                    Assert.Contains("Toast/messageText  \"Select at least 1 certificate to Download.\"", screens[2]);
                    // The names are sorted, so the comparison does not depend on the order
                    // GetFiles returns. Assert.Equal then requires exactly these two files, each
                    // named from the player, tournament and category joined by underscores.
                    Assert.Equal(new[] { "Arjun Mehta_Knights Weekend Rapid_Main Category.png", "Diya Kapoor_Knights Weekend Rapid_Main Category.png" },
                        Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AFinishedRowOpensItsGameAtTheTableWithTheTournamentsFacts()
        {
            using (Programs programs = new Programs())
            {
                // One snapshot, taken after the first finished row of round 1 is opened at the
                // game table.
                string table = LastScreen(programs.Run(programs.Device(), ArbiterInLobby(1, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 2",
                    "call PopupLayer/layer2/PairingPopup/BasePopupPrefab/popupView/pairingHolder/TournamentPairing/dynamicScrollPanel/referencePairingLink_0 OnCompletedGameClick", "wait 2", "show")));
                Assert.Contains("TournamentGameInfoView(Clone)/tournamentName  \"Knights Weekend Rapid\"", table);
                // The round and table numbers sit inside the color tags the table prints; both are
                // 1 for the first row of round 1.
                Assert.Contains("TournamentGameInfoView(Clone)/currentRound  \"Round\\n<color=#F9DE77>1</color>\"", table);
                Assert.Contains("TournamentGameInfoView(Clone)/tableNumber  \"Table No.\\n<color=#F9DE77>1</color>\"", table);
                Assert.Contains("DrawPopup(Clone)/BasePopupPrefab(Clone)/popupView/winTypeText  \"White Won\"", table);
            }
        }

        [Fact]
        public void APlayersGameStartsAtItsTimeAndHerRowsPlayTakesHerToTheTable()
        {
            // Ends in a slash so that piece and square paths can be appended directly.
            const string Board = "GameTableController/layer2/Board/";
            string seed = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json"); // "Knights Monthly Swiss" starts at the next minute
            // Group 1 captures the tournament's name and key, and the number after it, negative or
            // not, is replaced with 1. "${1}1" is needed because "$11" would be read as group 11.
            // Example: "startInMinutes": -30 becomes "startInMinutes": 1.
            File.WriteAllText(seed, new Regex("(\"Knights Monthly Swiss\", \"startInMinutes\": )-?\\d+").Replace(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), "${1}1"));
            try
            {
                // Programs is given the rewritten seed path in place of the default seed.
                using (Programs programs = new Programs(seed))
                {
                    // The wait is computed when the steps are built: at UTC second 45 it becomes
                    // "wait 16", which aims at one second past the next minute. Two snapshots
                    // follow: the pairing tab with its play button, and the table after one pawn
                    // move.
                    string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                        "call PopupLayer/layer2/TournamentRulesPopup OnAcceptRightMarkClick", "call PopupLayer/layer2/TournamentRulesPopup OnAcceptButtonClick", "call " + Bar + " SelectedPairing",
                        "wait " + (61 - DateTime.UtcNow.Second), "show", "call " + Pairing + "/referencePairingLink_0 OnPlayClick", "wait 3",
                        "call " + Board + "pawnsLayer/SinglePawn[20] ProcessMouseDown", "wait 0.3", "call " + Board + "squaresHolder/Square[28] ProcessPointerClick", "wait 1", "show")));
                    Assert.Contains("TournamentPairing(Clone)/dynamicScrollPanel/referencePairingLink_0/playButton  [button]", screens[1]);
                    Assert.Contains("TournamentGameInfoView(Clone)/currentRound  \"Round\\n<color=#F9DE77>1</color>\"", screens[2]);
                    Assert.Contains("TournamentGameInfoView(Clone)/tableNumber  \"Table (Board)\\n<color=#F9DE77>1 (1)</color>\"", screens[2]);
                    // The click on SinglePawn[20] and then on Square[28] is expected to record the
                    // move 1. e4.
                    Assert.Contains("notationItem(Clone)/description  \"1. e4\"", screens[2]);
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void AnArbiterAtAFinishedGamesTableSchedulesItAgain()
        {
            using (Programs programs = new Programs())
            {
                // Three snapshots: the menu after leaving the finished game's table, the
                // reschedule popup opened from that same menu item, and the lobby after the
                // reschedule is confirmed.
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 2",
                    "call PopupLayer/layer2/PairingPopup/BasePopupPrefab/popupView/pairingHolder/TournamentPairing/dynamicScrollPanel/referencePairingLink_0 OnCompletedGameClick", "wait 2",
                    "call GameTableController OnBackButtonClicked", "wait 0.5", "show", "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 1", "show",
                    "call PopupLayer/layer2/ArbiterAfterGameTimeChangePopup OnScheduleButtonClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show")));
                Assert.Contains("MenuPopUp(Clone)/BasePopupPrefab(Clone)/popupView/myWarsText  \"Reschedule the Game\"", screens[1]);
                Assert.Contains("ArbiterAfterGameTimeChangePopup(Clone)/BasePopupPrefab(Clone)/popupView/whiteCustomTime  \"3 mins\"", screens[2]);
                Assert.Contains("Toast/messageText  \"The game has been rescheduled successfully.\"", screens[3]);
                // The lobby still reads 2 / 2 after the game is rescheduled.
                Assert.Contains("TournamentInfoView(Clone)/roundsInfo  \"2 / 2\"", screens[3]);
            }
        }

        /// <summary>A player of "Knights Monthly Swiss" (Kabir Nair, Diya Kapoor: board 2) opens it from My Academy's running list.</summary>
        static string[] PlayerInLobby(string loginId, params string[] more)
        {
            // The same navigation as ArbiterInLobby, but without the top-left button step, with
            // row 0 fixed, and with one password shared by the players.
            return Then(Then(LogIn(loginId, "student1"), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                "call PopupLayer/layer2/TournamentListPopup SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3"), more);
        }

        [Fact]
        public void APlayerAsksForAnotherTimeSlotAndTheOpponentAcceptsIt()
        {
            const string Request = "PopupLayer/layer2/TimeslotChangeRequestPopup";
            using (Programs programs = new Programs())
            {
                // Launched first with a 25-second wait, so the other player's request arrives
                // during it. Its two snapshots are the response popup and the lobby after
                // accepting.
                System.Diagnostics.Process diya = programs.Launch(programs.Device(), PlayerInLobby("diya@knights.test", "wait 25", "show",
                    "call PopupLayer/layer2/TimeslotChangeResponsePopup OnAcceptTimeSlot", "wait 1.5", "show"));
                // Contains here does the same as the Regex count in the announcement test.
                Until(() => programs.ServerConsole.Contains("-> 1600017"));
                // Three snapshots: the toast for a request with no slot, the request success after
                // a slot and a message are picked, and the accepted change 14 seconds later.
                string[] screens = Screens(programs.Run(programs.Device(), PlayerInLobby("kabir@knights.test",
                    "call " + Pairing + "/referencePairingLink_1 OnTimeChangeClick", "wait 1.5", "call " + Request + " OnRequestOpponentClick", "wait 0.5", "show",
                    "call " + Request + "/BasePopupPrefab/popupView/leftTimeSlot(Clone) OnTimeSlotSelect",
                    "call " + Request + "/BasePopupPrefab/popupView/predefinedMessageList OnRowClick", "call " + Request + " OnRequestOpponentClick", "wait 0.5", "show",
                    "wait 14", "show")));
                // asked holds the answering player's snapshots, indexed the same way as screens.
                string[] asked = Screens(Finish(diya));
                Assert.Contains("Toast/messageText  \"Please select time slots to request.\"", screens[1]);
                Assert.Contains("InformationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Request Success\"", screens[2]);
                Assert.Contains("TimeslotChangeResponsePopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Time Change Request\"", asked[1]);
                Assert.Contains("InformationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Open - Change Accepted\"", screens[3]);
                // the label picked, the accept message and both rows: the round's start plus the accepted slot (two hours; the seed's was three)
                string row = Regex.Match(screens[2], "referencePairingLink_1/currentTimeSlotText  \"(.*)\"").Groups[1].Value;
                // "hh" with "tt" reads a 12-hour time with AM/PM. For example, a row reading
                // "07:30PM" before the answer gives moved = "06:30PM". If no row matches,
                // Groups[1].Value is empty, ParseExact throws FormatException, and the test fails
                // at this line.
                string moved = DateTime.ParseExact(row, "hh:mmtt", System.Globalization.CultureInfo.InvariantCulture).AddHours(-1).ToString("hh:mmtt", System.Globalization.CultureInfo.InvariantCulture);
                Assert.Contains("TimeslotChangeRequestPopup(Clone)/BasePopupPrefab(Clone)/popupView/leftTimeSlot(Clone)/timeSlotText  \"" + moved + "\"", screens[1]);
                Assert.Contains("TimeslotChangeResponsePopup(Clone)/BasePopupPrefab(Clone)/popupView/acceptNewTimeSlotText  \"" + moved + "\"", asked[1]);
                // The accept message puts the slot after a line break, printed as a backslash and
                // n.
                Assert.Contains("Your game starts at\\n" + moved, screens[3]);
                Assert.Contains("referencePairingLink_1/currentTimeSlotText  \"" + moved + "\"", screens[3]);
                Assert.Contains("referencePairingLink_1/currentTimeSlotText  \"" + moved + "\"", asked[2]);
            }
        }

        [Fact]
        public void AnOpponentRefusesATimeSlotWithAReasonAndTheNextRequestIsWithdrawn()
        {
            const string Request = "PopupLayer/layer2/TimeslotChangeRequestPopup";
            const string Reason = "PopupLayer/layer2/TimeslotChangeReasonPopup";
            // The steps of one request: open the time change on the second pairing row, pick the
            // first left slot, pick a message row, send, and wait.
            string[] ask = { "call " + Pairing + "/referencePairingLink_1 OnTimeChangeClick", "wait 1.5",
                "call " + Request + "/BasePopupPrefab/popupView/leftTimeSlot(Clone) OnTimeSlotSelect",
                "call " + Request + "/BasePopupPrefab/popupView/predefinedMessageList OnRowClick", "call " + Request + " OnRequestOpponentClick", "wait 1" };
            // Only the slot-select step contains that path, so the other steps are carried over
            // unchanged.
            string[] again = ask.Select(a => a.Replace("leftTimeSlot(Clone)", "leftTimeSlot(Clone)[1]")).ToArray(); // reopened, the popup fills its slots by index: its first clone now stands for a hidden one
            using (Programs programs = new Programs())
            {
                // The refusing session rejects, presses select with no reason picked (its last
                // screen, expected to show the toast), then picks the reason at index 1 and
                // submits.
                System.Diagnostics.Process diya = programs.Launch(programs.Device(), PlayerInLobby("diya@knights.test", "wait 25",
                    "call PopupLayer/layer2/TimeslotChangeResponsePopup OnRejectTimeSlot", "wait 1", "call " + Reason + " OnSelectReasonClick", "wait 0.3", "show",
                    "call " + Reason + "/BasePopupPrefab/popupView/predefinedMessageList(Clone)[1] OnRowClick", "call " + Reason + " OnSelectReasonClick", "wait 1"));
                Until(() => programs.ServerConsole.Contains("-> 1600017"));
                // Two snapshots: the rejection after the first request and 16 seconds, and the
                // request popup opened again after the second request is sent, cancelled and
                // confirmed.
                string[] screens = Screens(programs.Run(programs.Device(), PlayerInLobby("kabir@knights.test", Then(Then(ask, "wait 16", "show"), Then(again,
                    "call " + Pairing + "/referencePairingLink_1 OnTimeChangeClick", "wait 1", "call PopupLayer/layer2/RequestedTimeSlotDisplayPopup OnCancelTimeSlot", "wait 0.5",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1.5", "call " + Pairing + "/referencePairingLink_1 OnTimeChangeClick", "wait 1.5", "show")))));
                Assert.Contains("Toast/messageText  \"Please select a reason for reschedule.\"", LastScreen(Finish(diya)));
                Assert.Contains("InformationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Open - Change Rejected\"", screens[1]);
                Assert.Contains("Reason : Not feeling well.", screens[1]);
                Assert.Contains("TimeslotChangeRequestPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Request for Reschedule\"", screens[2]);
                // The marker must appear somewhere in the server console during the run.
                Assert.Contains("<- 1600028", programs.ServerConsole);
            }
        }

        [Fact]
        public void TheArbiterWatchesAllTheChosenTables()
        {
            // Ends in a slash so that the list paths can be appended to it.
            const string Watch = "PopupLayer/layer2/TournamentWatchAllPlayersPopup(Clone)/BasePopupPrefab(Clone)/popupView/";
            using (Programs programs = new Programs())
            {
                // One snapshot, taken after Load is pressed without changing the table selection.
                string screen = LastScreen(programs.Run(programs.Device(), ArbiterInLobby(0, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnWatchAllClick", "wait 1.5",
                    "call PopupLayer/layer2/TournamentWatchAllTableSelectionPopup OnLoadClick", "wait 1", "show")));
                Assert.Contains(Watch + "selectedCategoryTablesList  \"Open : 1-2\"", screen);
                Assert.Contains(Watch + "scheduledViewList/normalScrollContent/teamPairingList/listHolder/pairingLinkSample(Clone)[1]/tableNumberText  \"Board Number : 2\"", screen);
                Assert.Contains(Watch + "runningViewList/roundYetToStart  \"No Tables are currently running.\"", screen);
                // The scheduled count of 2 matches tables 1-2 listed for Open, with none running.
                Assert.Contains(Watch + "scheduledNotifText  \"2\"", screen);
            }
        }

        [Fact]
        public void TheCheatReviewListsTheAppSwitchesOfARoundAndOfAPlayer()
        {
            const string Cheat = "PopupLayer/layer2/TournamentCheatDetectionPopup";
            // View nests under Cheat, so the round and player paths below are built from it.
            const string View = Cheat + "/BasePopupPrefab/popupView";
            using (Programs programs = new Programs())
            {
                // round 2 opens first (nobody switched apps in it), then round 1, whose board 1 has Kabir's switch to a chess engine (seed)
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, Menu[0], Menu[1],
                    "call PopupLayer/layer1/MenuPopUp OnGoPremiumClick", "wait 1.5", "show",
                    "call " + View + "/roundButtonList SelectedButton " + View + "/roundButtonList/buttonList", "wait 1",
                    "call " + View + "/individualRoundScroller/dynamicScrollView/playerRoundReference_0 ClickedOnMe", "wait 1.5", "show")));
                Assert.Contains("individualRoundScroller/emptyListText  \"No Player has opened any suspicious app in this Round.\"", screens[1]);
                Assert.Contains("playerRoundReference_0/cheatCategoryRowList/openedApps  \"Chess Engine\"", screens[2]);
                Assert.Contains("SinglePlayerCheatDetectionPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Kabir Nair\"", screens[2]);
                // The remaining time is matched as printed, in minutes and seconds.
                Assert.Contains("pauseDataRow/myTimeRemaining  \"01:35\"", screens[2]);
            }
        }
    }
}
