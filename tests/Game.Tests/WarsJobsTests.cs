/*
 * Drives the game client end to end through scripted command lists and checks the text dumps it
 * prints, then unit-tests two wars components directly. Each script is a string array of call,
 * wait, type and show commands; Then joins scripts and LogIn puts a login sequence in front.
 * Two-player tests start the coach first and hold the student's script until a line appears in the
 * server console, so the coach's long opening wait lets the student create a war before he looks
 * at his requests. Output is split on a screen marker, and the assertions index the pieces in the
 * order of the show commands. The rules tests build prefabs from Resources and reach private
 * fields and methods by reflection.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class WarsJobsTests
    {
        /// <summary>
        /// Hierarchy paths used by call commands; Panel and Lists are built by concatenation, and
        /// Lists ends in a slash so a child name can be appended directly.
        /// </summary>
        const string Selection = "PopupLayer/layer2/OpponentsSelectionPopup";
        const string Panel = Selection + "/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
        const string CreateWar = "PopupLayer/layer2/CreateWarPopUp";
        const string Search = "PopupLayer/topPopupLayer/OpponentsSearchPopup";
        const string WarZone = "PopupLayer/layer2/WarZonePopup";
        const string Lists = WarZone + "/BasePopupPrefab/popupView/warsListHolder/";
        /// <summary>
        /// The [n] suffix picks among siblings that share a name; the coach tests use this first
        /// row of that list as his incoming war request.
        /// </summary>
        const string RequestRow = Lists + "WarsScrollPanel[1]/dynamicScrollPanel/gameLinkPrefabReference_0";
        const string Board = "GameTableController/layer2/Board(Clone)";

        /// <summary>
        /// Shared opening for every create-war flow; the two-second wait comes before any call into
        /// the create-war popup.
        /// </summary>
        static readonly string[] OpenCreateWar = { "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2" };

        /// <summary>
        /// Picks a coach as opponent by searching "Vikram" and clicking the first result row; the
        /// first test later expects Vikram Rao at the table.
        /// </summary>
        static string[] VsCoach()
        {
            return Then(OpenCreateWar, "call " + Panel + " FightACoachClicked", "wait 1", "call " + Selection + " OnSearch Vikram", "wait 0.5",
                "call " + Panel + "/panelHolder/TeamSelectionPanel[1]/teamSelectionPanelDynamicScroll/itemPrototype_0 OnRowClick true", "wait 1");
        }

        /// <summary>
        /// Picks a row of the team-opponent list; the cancel test expects this choice to show as
        /// Evening Batch.
        /// </summary>
        static string[] VsEveningBatch()
        {
            return Then(OpenCreateWar, "call " + Panel + "/panelHolder/TeamOpponentSelectionPanel/teamSelectionPanel/teamSelectionPanelDynamicScroll/itemPrototype_1 OnRowClick true", "wait 1");
        }

        /// <summary>
        /// The tests treat element n as the dump from the nth show command, with element 0 holding
        /// whatever text came before the first marker.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>The coach logs in first and waits; riya's program starts once the coach is in the lobby.</summary>
        static (string coach, string riya) TwoPlayers(Programs programs, string[] coach, string[] riya, string coachDevice = null)
        {
            // The coach runs as a live process while riya's script runs, and his output is
            // collected only by Finish; coachDevice lets a test reuse his device afterwards, as
            // the cancelled-war test does.
            Process coachApp = programs.Launch(coachDevice ?? programs.Device(), Then(LogIn("coach@knights.test", "coach123"), coach));
            // Without this gate riya would start at once, and her timing against the coach's fixed
            // waits would depend on how fast his login finishes.
            Until(() => programs.ServerConsole.Contains("-> 1100011"));
            // Run returns riya's full output, so her script has ended before Finish collects the
            // coach's.
            string riyaOutput = programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), riya));
            return (Finish(coachApp), riyaOutput);
        }

        [Fact]
        public void RiyaChallengesTheCoachWhoJoinsFromWarRequestsAndBothReachTheTable()
        {
            using (Programs programs = new Programs())
            {
                // The coach waits 13 seconds, dumps, joins the request row and dumps again; riya
                // picks the coach and a time item, creates the war, then dumps the create popup,
                // the search popup and, six seconds later, the table.
                var (coach, riya) = TwoPlayers(programs,
                    new[] { "wait 13", "show", "call " + RequestRow + "/rightPlayerPanel OnJoinClick", "wait 3", "show" },
                    Then(VsCoach(), "call " + CreateWar + "/BasePopupPrefab/popupView/createWarListHolder/WarTimeSelectionPrefab/scrollParent/TimeSelectionPanel/liveChessScrollParent/SnapScroller/scrollItem(Clone)[2] OnItemSelect",
                        "wait 1.5", "show", "call " + CreateWar + " OnPlayButtonClicked", "wait 2", "show", "wait 6", "show"));
                // riyaScreens 1 to 3 are her create popup, search popup and table; coachScreens 1
                // and 2 are his request list and his table.
                string[] riyaScreens = Screens(riya), coachScreens = Screens(coach);
                Assert.Contains("headerText  \"CREATE\\nOne vs One Standard Variation\\nof Time 3 mins\"", riyaScreens[1]);
                Assert.Contains("OpponentsSearchPopup(Clone)/BasePopupPrefab(Clone)/popupView/teamAList/playerName  \"Riya Sharma\"", riyaScreens[2]);
                Assert.DoesNotContain("CreateWarPopUp", riyaScreens[2]);
                Assert.Contains("gameLinkPrefabReference_0/profilesHolder/PlayerViewNonGame(Clone)/playerName  \"Riya Sharma\"", coachScreens[1]);
                // Both players' final dumps must show the board with both names and no search
                // popup left over.
                foreach (string table in new[] { riyaScreens[3], coachScreens[2] })
                {
                    Assert.Contains(Board, table);
                    // The optional [1] lets either name sit on either of the two player views.
                    Assert.Matches("PlayerViewGame\\(Clone\\)(\\[1\\])?/playerName  \"Riya Sharma\"", table);
                    Assert.Matches("PlayerViewGame\\(Clone\\)(\\[1\\])?/playerName  \"Vikram Rao\"", table);
                    Assert.DoesNotContain("OpponentsSearchPopup", table);
                }
            }
        }

        [Fact]
        public void ACancelledWarLeavesTheWaitingPopupAndJoiningItLaterShowsWarExpired()
        {
            using (Programs programs = new Programs())
            {
                string coachDevice = programs.Device();
                // The coach only waits and dumps once; riya creates the war, cancels it from the
                // search popup after eight seconds and confirms on the top-layer confirmation
                // popup.
                var (coach, riya) = TwoPlayers(programs, new[] { "wait 13", "show" },
                    Then(VsEveningBatch(), "call " + CreateWar + " OnPlayButtonClicked", "wait 2", "show", "wait 8",
                        "call " + Search + " OnCancelButton", "wait 0.5", "show", "call PopupLayer/topPopupLayer/ConfirmationPopup OnYesClick", "wait 2", "show"),
                    coachDevice);
                string[] riyaScreens = Screens(riya);
                Assert.Contains("team2Text  \"Evening Batch\"", riyaScreens[1]);
                Assert.Contains("\"Do you want to cancel this war request?\"", riyaScreens[2]);
                Assert.DoesNotContain("OpponentsSearchPopup", riyaScreens[3]);
                // Checked against the coach's whole output rather than one screen, since his
                // script has a single show.
                Assert.Contains("gameLinkPrefabReference_0/profilesHolder/PlayerViewNonGame(Clone)/playerName  \"Riya Sharma\"", coach);

                // The coach was away when it was cancelled: his copy is still open, the server's answer is that it expired
                string again = LastScreen(programs.Run(coachDevice, "wait 4", "call " + RequestRow + "/rightPlayerPanel OnJoinClick", "wait 2", "show"));
                Assert.Contains("\"War Expired\"", again);
                Assert.Contains("\"Oops! The War has been expired.\"", again);
            }
        }

        [Fact]
        public void AWarPastItsExpiryCannotBeCancelled()
        {
            // A fresh temporary seed per run; the N format writes the GUID as 32 hex digits
            // without hyphens.
            string seed = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "seed-" + System.Guid.NewGuid().ToString("N") + ".json");
            // Rewrites the expiry from 15 to 0.1 minutes, that is six seconds, by plain text
            // replacement; if seed.json lacks that exact text the copy keeps the old value and
            // riya's eight-second wait no longer outlasts the expiry.
            System.IO.File.WriteAllText(seed, System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "seed.json"))
                .Replace("\"warExpiryMinutes\": 15", "\"warExpiryMinutes\": 0.1"));
            // The finally block deletes the temporary seed even when an assertion fails.
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // Riya alone creates a war, waits eight seconds, past the six-second expiry,
                    // then cancels and confirms.
                    string screen = LastScreen(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), Then(VsEveningBatch(),
                        "call " + CreateWar + " OnPlayButtonClicked", "wait 8", "call " + Search + " OnCancelButton", "wait 0.5",
                        "call PopupLayer/topPopupLayer/ConfirmationPopup OnYesClick", "wait 1.5", "show"))));
                    // The cancel is refused: an information popup reports it, and the search popup
                    // for Evening Batch is still on screen.
                    Assert.Contains("InformationPopup(Clone)/BasePopupPrefab(Clone)/popupView/messageText  \"Could not cancel the war\"", screen);
                    Assert.Contains("OpponentsSearchPopup(Clone)/BasePopupPrefab(Clone)/popupView/team2Text  \"Evening Batch\"", screen);
                }
            }
            finally { System.IO.File.Delete(seed); }
        }

        [Fact]
        public void AJoinerOfAWarWithOpenSlotsWithdraws()
        {
            using (Programs programs = new Programs())
            {
                // The left panel of this row sets riya's own side; picking a team there turns the
                // war into Team vs One, as the header assert shows.
                const string row = CreateWar + "/BasePopupPrefab/popupView/createWarListHolder/WarTimeSelectionPrefab/scrollParent/OpponentsSelectionRow";
                // The coach waits 15 seconds, joins, opens withdraw, confirms on the layer2
                // confirmation popup and dumps each step; riya's twelve-second wait keeps her in
                // the search popup meanwhile.
                var (coach, riya) = TwoPlayers(programs,
                    new[] { "wait 15", "call " + RequestRow + "/rightPlayerPanel OnJoinClick", "wait 2", "show",
                        "call " + Search + " OnWithdrawButton", "wait 0.5", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "show" },
                    Then(VsCoach(), "call " + row + " OnLeftPanelClick true", "wait 1",
                        "call " + Selection + "/BasePopupPrefab/popupView/panelHolder/TeamSelectionPanel/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true", "wait 1",
                        "show", "call " + CreateWar + " OnPlayButtonClicked", "wait 12", "show"));
                string[] coachScreens = Screens(coach);
                Assert.Contains("myTeamText  \"Evening Batch\"", Screens(riya)[1]);
                Assert.Contains("headerText  \"CREATE\\nTeam vs One Standard Variation\\nof Time 5 mins | 2 sec\"", Screens(riya)[1]);
                // The joiner's search popup offers a withdraw button and lists Vikram Rao in team
                // B.
                Assert.Contains("OpponentsSearchPopup(Clone)/BasePopupPrefab(Clone)/popupView/withdrawButton", coachScreens[1]);
                Assert.Contains("teamBList/playerName  \"Vikram Rao\"", coachScreens[1]);
                Assert.Contains("\"Do you want to withdraw from this war?\"", coachScreens[2]);
                Assert.DoesNotContain("OpponentsSearchPopup", coachScreens[3]);
                // Besides the client screens, the run is checked against the server console.
                Assert.Contains("<- 1500012", programs.ServerConsole);
            }
        }

        [Fact]
        public void AWarAgainstTheComputerStartsAtOnceAndTheWarZoneListsItCompletedForReplay()
        {
            using (Programs programs = new Programs())
            {
                // One long script: open the war zone, create a computer war, resign through
                // end-game and confirm, go back to the lobby, open the completed tab, search twice
                // and open the completed game.
                string output = programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnWarZoneClick", "wait 1", "show", "call " + WarZone + " onClickCreateWar", "wait 2",
                    "call " + Panel + " FightAComputerClicked", "wait 1",
                    "call " + Panel + "/panelHolder/TeamSelectionPanel[2]/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true", "wait 1",
                    "show", "call " + CreateWar + " OnPlayButtonClicked", "wait 3", "show",
                    "call GameTableController OnGameEndClick false", "wait 0.5", "call PopupLayer/layer1/ConfirmationPopup OnYesClick", "wait 3",
                    "call PopupLayer/layer2/LosePopup OnToLobbyClick", "wait 3", "call LobbyController/layer2/Player_buttons OnWarZoneClick", "wait 1",
                    "call " + WarZone + " SelectedCompletedWar", "wait 1", "show", "call " + WarZone + " OnSearchInput rapid", "wait 0.5", "show",
                    "call " + WarZone + " OnSearchInput computer", "wait 0.5",
                    "call " + Lists + "WarsScrollPanel[3]/dynamicScrollPanel/gameLinkPrefabReference_0 OnCompletedGameClick", "wait 3", "show"));
                // Screens in order: empty running list, create popup at level 3, computer table,
                // completed list, the "rapid" search and the replay.
                string[] screens = Screens(output);
                Assert.Contains("WarsScrollPanel(Clone)/emptyListHolder/emptyMessage  \"No Running Wars.\\nTry creating a war.\"", screens[1]);
                Assert.Contains("opponentText  \"Level - 3\"", screens[2]);
                Assert.Contains("ComputerViewGame(Clone)/playerName  \"3\"", screens[3]);
                Assert.Contains(Board, screens[3]);
                Assert.Contains("WarsScrollPanel(Clone)[3]/dynamicScrollPanel/gameLinkPrefabReference_0/resultText  \"0 - 1\"", screens[4]);
                // Searching "rapid" hides the completed computer war; "computer" keeps it, which
                // is why its row can be clicked afterwards.
                Assert.DoesNotContain("gameLinkPrefabReference_0", screens[5]);
                // The replay opened from the completed row shows the resignation result and the
                // board.
                Assert.Contains("winTypeText  \"Lost by Resignation\"", screens[6]);
                Assert.Contains(Board, screens[6]);
                Assert.Contains("<- 1500014", programs.ServerConsole);
            }
        }

        [Fact]
        public void InvitingAFriendChecksTheEmailOrMobile()
        {
            using (Programs programs = new Programs())
            {
                // Types "abc", neither an email address nor a mobile number, into the invite input
                // and submits it.
                string screen = LastScreen(programs.Run(programs.Device(), Then(Then(LogIn("riya@knights.test", "student1"), OpenCreateWar),
                    "call " + Selection + " OnInviteClick", "wait 0.5", "type PopupLayer/layer2/InputPopup/BasePopupPrefab/popupView/input abc",
                    "call PopupLayer/layer2/InputPopup OnButtonClick", "wait 0.3", "show")));
                Assert.Contains("Toast/messageText  \"Please enter a valid\\nEmail Address or Mobile Number\"", screen);
            }
        }
    }
}

namespace Game.Tests
{
    using System.Collections.Generic;
    using System.Reflection;
    using CommonLib;
    using Messages;
    using UnityEngine;

    /// <summary>
    /// Tests in one xUnit collection run one at a time, which matters because these tests change
    /// shared state such as PlayerInfo.Instance.
    /// </summary>
    [Collection("app")]
    public class WarsRulesTests
    {
        /// <summary>
        /// Writes a private instance field by reflection; a misspelled name makes GetField return
        /// null, and SetValue then throws a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void TheOpponentsRowMakesTheGameTypeGroupsAndComputerLevelOfItsChoice()
        {
            // SetData hands the row the request and broadcast objects that ShowingView writes
            // into, and the asserts read those same objects back.
            OpponentsSelectionRow row = Resources.BuildPrefab(typeof(OpponentsSelectionRow)).GetComponent<OpponentsSelectionRow>();
            NewGameCreationRequest creation = new NewGameCreationRequest { gameTemplate = new GameTemplate() };
            BroadCastNewGameRequest broadcast = new BroadCastNewGameRequest();
            row.SetData(creation, broadcast, null);
            // (my team, opponent group or -level, single opponent) -> game type, computer level, groups
            var cases = new (long myTeam, long opponent, bool single, MessageDataConstants.GameType type, int level, long[] groups)[]
            {
                (0, -3, false, MessageDataConstants.GameType.OneVsOne, 3, new long[0]),
                (71, -3, false, MessageDataConstants.GameType.OneVsOne, 3, new long[0]),
                (0, 71, true, MessageDataConstants.GameType.OneVsOne, 0, new long[] { 71 }),
                (0, 71, false, MessageDataConstants.GameType.OneVsTeam, 0, new long[] { 71 }),
                (71, 70, false, MessageDataConstants.GameType.TeamVsTeam, 0, new long[] { 71, 70 }),
                (71, 0, true, MessageDataConstants.GameType.TeamVsOne, 0, new long[] { 71 }),
            };
            // One row is reused: each case overwrites the three fields and reruns ShowingView, so
            // a value left over from a previous case would show up as a failure.
            foreach (var c in cases)
            {
                Set(row, "myTeamGroupID", c.myTeam);
                Set(row, "opponentID", c.opponent);
                Set(row, "isSingleOpponent", c.single);
                row.ShowingView();
                // With opponent -3 both my-team values give OneVsOne at level 3 and no groups, so
                // a computer opponent ignores my team; (71, 0, single) gives TeamVsOne with group
                // 71 only.
                Assert.Equal((int)c.type, creation.gameTemplate.gameType);
                Assert.Equal(c.level, row.ComputerLevel);
                // Assert.Equal compares arrays element by element, so order counts: team vs team
                // must list 71 before 70.
                Assert.Equal(c.groups, broadcast.groupIds);
            }
        }

        [Fact]
        public void EachWarsTabShowsTheLinksOfItsStatusAndTheSearchFiltersThem()
        {
            // Links whose team A holds player 1002 count as the local player's own.
            PlayerInfo.Instance.playerId = 1002;
            // Every link has sub-variation 5 and a duration of 86400000 ms, one day, which the
            // "daily" search below matches; only status, owner and isRated vary.
            BaseGameLink Link(int status, long player, bool rated) => new BaseGameLink
            {
                linkStatus = status, isRated = rated, teamAPlayers = new List<BasePlayer> { new BasePlayer { playerId = player, name = "P" } },
                teamBPlayers = new List<BasePlayer>(), gameTemplate = new BaseGameTemplate { gameSubVariation = 5, duration = 86400000 }
            };
            // canShowLink is private, so it is invoked by reflection against each tab in turn.
            MethodInfo canShow = typeof(WarsScrollPanel).GetMethod("canShowLink", BindingFlags.Instance | BindingFlags.NonPublic);
            WarsScrollPanel panel = Resources.BuildPrefab(typeof(WarsScrollPanel)).GetComponent<WarsScrollPanel>();
            // status, mine -> shown in My Wars, War Requests, others' wars, completed
            var cases = new (int status, bool mine, bool[] shown)[]
            {
                (1, false, new[] { false, true, false, false }),
                (2, true, new[] { false, true, false, false }),
                (3, true, new[] { true, true, false, false }),
                (3, false, new[] { false, true, true, false }),
                (5, true, new[] { false, false, false, true }),
                (6, true, new[] { false, false, false, false }),
            };
            // Tab order matches the shown arrays: status 3 owned by 1002 appears in My Wars and
            // War Requests only, and status 6 in no tab at all.
            MessageDataConstants.WarsListType[] tabs = { MessageDataConstants.WarsListType.MyRunningWars, MessageDataConstants.WarsListType.WarRequests,
                MessageDataConstants.WarsListType.OtherRunningWars, MessageDataConstants.WarsListType.MyWarsHistory };
            foreach (var c in cases)
                for (int t = 0; t < tabs.Length; t++)
                {
                    panel.SetPanelType(tabs[t]);
                    Assert.Equal(c.shown[t], (bool)canShow.Invoke(panel, new object[] { Link(c.status, c.mine ? 1002 : 1001, true) }));
                }

            panel.SetPanelType(MessageDataConstants.WarsListType.WarRequests);
            // The two War Requests links differ only in isRated.
            panel.SetWarsList(new List<BaseGameLink> { Link(1, 1001, true), Link(1, 1001, false) }, "");
            // The list is read once; the asserts rely on OnSearchInput refilling this same
            // instance rather than assigning a new one.
            List<BaseGameLink> filtered = (List<BaseGameLink>)typeof(WarsScrollPanel).GetField("filterWarList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
            // "non-rated" keeps one link, "daily" keeps both, "blitz" keeps none.
            panel.OnSearchInput("non-rated");
            Assert.Single(filtered);
            panel.OnSearchInput("daily");
            Assert.Equal(2, filtered.Count);
            panel.OnSearchInput("blitz");
            Assert.Empty(filtered);
        }
    }
}
