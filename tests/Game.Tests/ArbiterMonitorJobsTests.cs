/*
 * End-to-end checks of the arbiter's screens: each one drives one or more client programs with
 * scripted steps ("call", "type", "wait", "show") and checks the text dumped at each "show"
 * together with what the server console logged. Scripts start from a login, reach a tournament
 * lobby through InLobby, and are extended with Then. The monitor steps in OpenMonitor are reused
 * by both call tests. Those two tests first write a modified copy of the seed to a temporary file
 * and delete it in finally, and they order their programs by waiting on server console lines and
 * on fixed pauses.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static Game.Tests.Programs;
using Player = Game.Tests.CoachingJobsTests.Player;

namespace Game.Tests
{
    public class ArbiterMonitorJobsTests
    {
        /// <summary>
        /// Scene paths of the popups the first test walks through; Date ends with a slash so input
        /// field names are appended directly.
        /// </summary>
        const string ListView = "PopupLayer/layer2/TournamentListPopup/BasePopupPrefab/popupView";
        const string Replay = "PopupLayer/layer2/ArbiterAfterGameTimeChangePopup";
        const string Clock = "PopupLayer/layer2/GameTimeSelectionPopup";
        const string Date = "PopupLayer/layer2/DateSelectionPanel/BasePopupPrefab/popupView/";

        /// <summary>
        /// Monitor and Row join into the path of a list's first pairing row, as in Monitor +
        /// "/callRequestList" + Row; Resolution is the panel of the call the arbiter has joined.
        /// </summary>
        const string Monitor = "PopupLayer/layer2/ArbiterCallStatusListPopup/BasePopupPrefab/popupView";
        const string Row = "/normalScrollContent/teamPairingList/listHolder/pairingLinkSample(Clone)";
        const string Resolution = "PopupLayer/layer2/ArbiterCallResolutionPopup/BasePopupPrefab/popupView/onGoingArbiterCall";
        /// <summary>
        /// Opens the monitor from the tournament lobby, followed by a pause; callers append further
        /// steps, or use the two entries separately to reopen the monitor inside a longer script.
        /// </summary>
        static readonly string[] OpenMonitor = { "call TournamentLobbyController/layer1/TournamentInfoView OnArbiterCallClick", "wait 1.5" };

        /// <summary>
        /// Splits a program's output at each "--- screen ---" marker, so element 0 is what came
        /// before the first "show" and element n is the dump of the n-th "show".
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>The seed with Riya - Arjun (board 9001) running and, for an invitation, Vikram Rao a second arbiter of "Knights Monthly Swiss".</summary>
        static string RunningBoardSeed(bool coachArbiter)
        {
            // Changes the third number of board 9001's pairing entry from 0 to 1. String.Replace
            // leaves the text as it is when the exact text, spacing included, is not found, so
            // seed.json must match these strings exactly or the copy stays unmodified.
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("[1002, 1003, 0, 9001]", "[1002, 1003, 1, 9001]");
            // Adds player 1001 as a second arbiter entry, with arbiterType 1, right after the
            // existing arbiter 1004.
            if (coachArbiter) seed = seed.Replace("\"arbiters\": [ { \"playerId\": 1004, \"arbiterType\": 0 }", "\"arbiters\": [ { \"playerId\": 1004, \"arbiterType\": 0 }, { \"playerId\": 1001, \"arbiterType\": 1 }");
            // A GUID in the file name gives every call its own file; the caller owns it and
            // deletes it in its finally block.
            string path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed);
            return path;
        }

        /// <summary>
        /// The message Riya's Player sends for board 9001 of tournament 501; the values are fixed,
        /// so both tests that use it raise the same call.
        /// </summary>
        static JObject RiyasCall() { return new JObject { ["messageId"] = 1400028, ["tID"] = 501, ["boardId"] = 9001, ["callType"] = 0 }; }

        /// <summary>The arbiter opens a tournament of My Academy's running list: 0 the running Swiss, 1 the one in its last round.</summary>
        static string[] ArbiterInLobby(int row, params string[] more) { return InLobby("arbiter@knights.test", "arbiter1", row, more); }

        static string[] InLobby(string loginId, string password, int row, params string[] more)
        {
            // Opens the Tournament popup, picks the running list and opens the tournament at the
            // given row, waiting 3 s before the caller's extra steps run.
            return Then(Then(LogIn(loginId, password), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                "call PopupLayer/layer2/TournamentListPopup SelectedTopLeftButton " + ListView + "/leftButtonText", "call PopupLayer/layer2/TournamentListPopup SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_" + row + " OnTournamentItemClick", "wait 3"), more);
        }

        [Fact]
        public void AnArbiterSetsAReplaysClocksAndAPastSlotIsRefused()
        {
            using (Programs programs = new Programs())
            {
                // Opens a completed game from My Wars and backs out, then reopens My Wars and
                // works in the after-game time popup: the clock is set and shown (screen 1), a
                // schedule on 1 Jan at hour 0 is tried and shown (screen 2), then only the year is
                // changed to 2099 and confirmed (screen 3).
                string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(1, "call TournamentLobbyController/layer1/menu_icon OnMenuClick", "wait 0.5",
                    "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 2",
                    "call PopupLayer/layer2/PairingPopup/BasePopupPrefab/popupView/pairingHolder/TournamentPairing/dynamicScrollPanel/referencePairingLink_0 OnCompletedGameClick", "wait 2",
                    "call GameTableController OnBackButtonClicked", "wait 0.5", "call PopupLayer/layer1/MenuPopUp OnMyWarsClick", "wait 1",
                    "call " + Replay + " OnFullTimeCheckBoxTick true", "call " + Replay + " OnCustomTimeClick true", "wait 0.5",
                    "call " + Clock + "/BasePopupPrefab/popupView/hoursScroller/scrollItem(Clone)[1] OnItemSelect",
                    "call " + Clock + "/BasePopupPrefab/popupView/minutesScroller/scrollItem(Clone)[30] OnItemSelect",
                    "call " + Clock + "/BasePopupPrefab/popupView/secondsScroller/scrollItem(Clone)[15] OnItemSelect", "wait 0.6",
                    "call " + Clock + " OnSelectButtonClick", "wait 0.5", "show",
                    "call " + Replay + " OnGameScheduleTimeClick", "wait 0.5", "type " + Date + "day1Input 1", "type " + Date + "month1Input Jan", "type " + Date + "hourInput 0",
                    "call PopupLayer/layer2/DateSelectionPanel OnSelectClick", "wait 0.5", "call " + Replay + " OnScheduleButtonClick", "wait 0.5", "show",
                    "call " + Replay + " OnGameScheduleTimeClick", "wait 0.5", "type " + Date + "year1Input 2099",
                    "call PopupLayer/layer2/DateSelectionPanel OnSelectClick", "wait 0.5", "call " + Replay + " OnScheduleButtonClick", "wait 0.5",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show")));
                // White gets the custom clock picked from the hour, minute and second scrollers;
                // black shows a 3-minute clock, which none of the steps change.
                Assert.Contains(Replay + "(Clone)/BasePopupPrefab(Clone)/popupView/whiteCustomTime  \"90 m  15 s\"", screens[1]);
                Assert.Contains(Replay + "(Clone)/BasePopupPrefab(Clone)/popupView/blackCustomTime  \"3 mins\"", screens[1]);
                Assert.Contains("Toast/messageText  \"You cannot schedule a game in the past. Please choose a future date and time.\"", screens[2]);
                Assert.Contains("Toast/messageText  \"The game has been rescheduled successfully.\"", screens[3]);
                // The server logs clocks in seconds: 1 h 30 min 15 s gives 3600 + 1800 + 15 = 5415
                // s, and 3 mins gives 180 s.
                Assert.Contains("table 1 of round 1 rescheduled, clocks 5415 s and 180 s", programs.ServerConsole);
            }
        }

        [Fact]
        public void TheMonitorShowsACallLiveAndItsBoardsHistoryOnceEnded()
        {
            // true adds the second arbiter entry; the temporary seed is deleted in finally even
            // when an assertion fails.
            string seed = RunningBoardSeed(true);
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                {
                    // Vikram, a second arbiter, keeps the monitor open while Meena ends the call
                    System.Diagnostics.Process vikram = programs.Launch(programs.Device(), InLobby("coach@knights.test", "coach123", 0, Then(OpenMonitor, "wait 40", "show")));
                    // Meena's program starts only once the server console holds a "<- 1400044"
                    // line, so Vikram's program has got that far before her steps run.
                    Until(() => programs.ServerConsole.Contains("<- 1400044"));
                    System.Diagnostics.Process meena = programs.Launch(programs.Device(), ArbiterInLobby(0, Then(OpenMonitor, "wait 2.5", "show",
                        "call " + Monitor + "/callRequestList" + Row + " OnJoinCallButtonClick", "wait 2", "call GameTableController/layer1/GameBottomBar OnHandRaiseClick", "wait 1",
                        "call " + Resolution + " OnEndCallClick", "wait 1.5", "call GameTableController OnBackButtonClicked", "wait 0.5", "call PopupLayer/layer1/MenuPopUp OnLogoutClick", "wait 2.5",
                        OpenMonitor[0], OpenMonitor[1], "show", "call " + Monitor + "/completedCallsList/dynamicScrollPanel/referencePairingLink_0 OnCallHistoryClick", "wait 1.5", "show")));
                    // Riya's call is raised only once that line has appeared more than once and a
                    // further 5 s have passed, so both programs are running when it arrives.
                    Until(() => Regex.Matches(programs.ServerConsole, "<- 1400044").Count > 1);
                    System.Threading.Thread.Sleep(5000);
                    riya.Send(RiyasCall());
                    // Finish gives each launched program's output: Meena's three screens, and
                    // Vikram's single screen shown after his 40 s wait.
                    string[] screens = Screens(Finish(meena)), watching = Screens(Finish(vikram));
                    Assert.Contains("bottomBar/buttonList[2]/notifText  \"1\"", screens[1]); // Requests, its button selected (last)
                    Assert.Contains("callRequestList" + Row + "/joinCallButtonTopText  \"Queue : 1\"", screens[1]);
                    Assert.Contains("onGoingCallsList/roundYetToStart  \"No Running Arbiter Calls.\"", screens[1]);
                    // Screen 2 is the monitor reopened after Meena ended the call and went back:
                    // the call has moved to History, with one call for the board.
                    Assert.Contains("bottomBar/buttonList[1]/notifText  \"1\"", screens[2]); // History
                    Assert.Contains("completedCallsList/dynamicScrollPanel/referencePairingLink_0/leftArbiterCallTimesText  \"1 Call\"", screens[2]);
                    // Screen 3 is the board's detailed history, opened from the first completed
                    // row: one call in total, made by Riya as white and attended by Meena.
                    Assert.Contains("detailedHistoryView/totalCallCount  \"Total : 1 Call\"", screens[3]);
                    Assert.Contains("detailedHistoryView/whitePlayerCallCount  \"1\\nTime\"", screens[3]);
                    Assert.Contains("historyPanelReference_0/playerNameText  \"1. Riya Sharma\"", screens[3]);
                    Assert.Contains("historyPanelReference_0/attendedArbitersText  \"Arbiter(s) : Meena Iyer\"", screens[3]);
                    // Vikram's monitor was opened before Riya raised the call and is shown only at
                    // the end, so these lines check that it picked up the ended call while it
                    // stayed open.
                    Assert.Contains("completedCallsList/dynamicScrollPanel/referencePairingLink_0/leftProfilesHolder/PlayerViewNonGame(Clone)/playerName  \"Riya Sharma\"", watching[1]);
                    Assert.Contains("completedCallsList/dynamicScrollPanel/referencePairingLink_0/leftArbiterCallTimesText  \"1 Call\"", watching[1]);
                    Assert.DoesNotContain("No Arbiter Calls made by any so far.", watching[1]);
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void AnArbiterInACallInvitesTheCoachWhoJoinsFromTheMonitor()
        {
            string seed = RunningBoardSeed(true);
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                {
                    // Here the call is raised before either program starts, so it is already
                    // waiting when Meena opens the monitor.
                    riya.Send(RiyasCall());
                    // Vikram waits 8 s in the lobby so that Meena's invitation toast is on his
                    // first screen, then opens the monitor and joins from the ongoing-calls list.
                    System.Diagnostics.Process vikram = programs.Launch(programs.Device(), InLobby("coach@knights.test", "coach123", 0, "wait 8", "show",
                        OpenMonitor[0], OpenMonitor[1], "call " + Monitor + "/onGoingCallsList" + Row + " OnJoinCallButtonClick", "wait 2.5", "show"));
                    // Meena joins from the requests list, opens the call panel with the hand-raise
                    // button, adds an arbiter and invites the selected entry of the arbiter list;
                    // screen 1 follows the invitation and screen 2 comes 10 s later, after Vikram
                    // has had time to join.
                    string[] screens = Screens(programs.Run(programs.Device(), ArbiterInLobby(0, Then(OpenMonitor,
                        "call " + Monitor + "/callRequestList" + Row + " OnJoinCallButtonClick", "wait 2", "call GameTableController/layer1/GameBottomBar OnHandRaiseClick", "wait 1",
                        "call " + Resolution + " OnAddArbiterClick", "wait 1", "call PopupLayer/layer2/ArbiterListPopup/BasePopupPrefab/popupView/arbiterViewList OnSelect",
                        "call PopupLayer/layer2/ArbiterListPopup OnInviteArbitersClick", "wait 0.5", "show", "wait 10", "show"))));
                    string[] coach = Screens(Finish(vikram));
                    Assert.Contains("Toast/messageText  \"You have invited Vikram Rao. Please wait till the arbiter joins.\"", screens[1]);
                    // Meena's second screen lists Vikram among the call's arbiters, and his second
                    // screen is the game table of the tournament's board, reached from the
                    // monitor.
                    Assert.Contains("onGoingArbiterCall/arbiterViewList(Clone)/playerName  \"Vikram Rao\"", screens[2]);
                    Assert.Contains("Toast/messageText  \"Meena Iyer is Calling you join an On Going Call.\\nPlease check the Arbiter Call Status window.\"", coach[1]);
                    Assert.Contains("GameTableController/layer1/TournamentGameInfoView(Clone)/tournamentName  \"Knights Monthly Swiss\"", coach[2]);
                }
            }
            finally { File.Delete(seed); }
        }
    }
}
