/*
 * Tests for calls to arbiters during a tournament game. They run client scripts for the player or
 * the arbiter, and they also drive raw JSON messages through CoachingJobsTests.Player connections.
 * RunningBoardSeed writes a changed temp seed that each test deletes in finally. Scripts started
 * with Launch run while the test sends messages, and Finish collects their output. Until and
 * Player.Wait make the test wait for a server log line or an incoming message before the next
 * step, so the order of calls and replies is fixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static Game.Tests.Programs;
using Player = Game.Tests.CoachingJobsTests.Player;

namespace Game.Tests
{
    public class ArbiterCallJobsTests
    {
        /// <summary>
        /// The path to the tournament list's view, used both as a button argument and as the parent
        /// of the list items.
        /// </summary>
        const string ListView = "PopupLayer/layer2/TournamentListPopup/BasePopupPrefab/popupView";
        const string HandRaise = "call GameTableController/layer1/GameBottomBar OnHandRaiseClick";
        const string Need = "PopupLayer/layer2/ArbiterCallPredefinedMessagePopup/BasePopupPrefab/popupView";
        const string Request = "PopupLayer/layer2/ArbiterCallRequestInGameTablePopup/BasePopupPrefab/popupView/requestPanelList";
        const string Resolution = "PopupLayer/layer2/ArbiterCallResolutionPopup/BasePopupPrefab/popupView/onGoingArbiterCall";
        const string Timers = "GameTableController/layer2/Board(Clone)/timerLayer/";
        /// <summary>
        /// A "where" command rather than a call: it writes where the panel is placed, and those
        /// lines are compared later to see whether the waiting window has moved.
        /// </summary>
        const string Window = "where GameTableController/layer2/Board/arbiterWaitingWindow/panelHolder";

        /// <summary>The seed with Riya - Arjun (board 9001) and Kabir - Diya (9002) running, Vikram Rao a second arbiter of "Knights Monthly Swiss", and a 3 s mute.</summary>
        static string RunningBoardSeed()
        {
            // In the entries for boards 9001 and 9002, the third value changes from 0 to 1, and
            // playerMuteTime drops from 60 to 3 so a mute can expire during a test.
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))
                .Replace("[1002, 1003, 0, 9001]", "[1002, 1003, 1, 9001]").Replace("[1021, 1022, 0, 9002,", "[1021, 1022, 1, 9002,").Replace("\"playerMuteTime\": 60", "\"playerMuteTime\": 3");
            // $0 keeps the matched text, and the count of 1 adds the second arbiter after the
            // first match only.
            seed = new Regex("\"arbiters\": \\[ \\{ \"playerId\": 1004, \"arbiterType\": 0 \\}").Replace(seed, "$0, { \"playerId\": 1001, \"arbiterType\": 1 }", 1);
            string path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed);
            return path;
        }

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>
        /// Logs in the first student, ticks and accepts the tournament rules, and waits until her
        /// board can be used.
        /// </summary>
        static string[] RiyaAtHerBoard(params string[] more)
        {
            return Then(Then(LogIn("riya@knights.test", "student1"), "wait 2", "call PopupLayer/layer2/TournamentRulesPopup OnAcceptRightMarkClick",
                "call PopupLayer/layer2/TournamentRulesPopup OnAcceptButtonClick", "wait 2"), more);
        }

        /// <summary>The Chief Arbiter watches board 1 of "Knights Monthly Swiss" from its lobby.</summary>
        static string[] ArbiterAtTheBoard(params string[] more)
        {
            // Opens the tournament list, switches to its running tab, opens the first tournament
            // and watches its first pairing.
            return Then(Then(LogIn("arbiter@knights.test", "arbiter1"), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                "call PopupLayer/layer2/TournamentListPopup SelectedTopLeftButton " + ListView + "/leftButtonText", "call PopupLayer/layer2/TournamentListPopup SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_0 OnTournamentItemClick", "wait 3",
                "call TournamentLobbyController/layer2/TournamentPairing/dynamicScrollPanel/referencePairingLink_0 OnWatchClick", "wait 3"), more);
        }

        /// <summary>
        /// Builds a call message for tournament 501; the tests' own comments show callType 1 as a
        /// question and 0 as a plain call.
        /// </summary>
        static JObject Call(long boardId, int callType) { return new JObject { ["messageId"] = 1400028, ["tID"] = 501, ["boardId"] = boardId, ["callType"] = callType }; }

        [Fact]
        public void APlayerCallsAnArbiterWaitsWithHerClocksStoppedAndCancels()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player meena = new Player(programs, "arbiter@knights.test", "arbiter1"))
                {
                    // The request popup is dumped, No is answered once, then Yes; the waiting
                    // window is dumped, then dumped again after it is cancelled.
                    string[] screens = Screens(programs.Run(programs.Device(), RiyaAtHerBoard(HandRaise, "wait 2", "show",
                        "call " + Need + "/callArbiterMessage OnRowClick", "wait 1", "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 1",
                        "call " + Need + "/callArbiterMessage OnRowClick", "wait 1", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show",
                        "call GameTableController/layer2/Board/arbiterWaitingWindow OnCancelClick", "wait 2", "show")));
                    Assert.Contains("GameTableController/layer1/TournamentGameInfoView(Clone)/tournamentName  \"Knights Monthly Swiss\"", screens[1]);
                    // The dump names created nodes with "(Clone)", so the expected path adds it
                    // after the popup and prefab parts of Need.
                    Assert.Contains(Need.Replace("Popup/", "Popup(Clone)/").Replace("Prefab/", "Prefab(Clone)/") + "/callArbiterMessage/predefinedMessageText  \"Call an Arbiter\"", screens[1]);
                    Assert.Contains("arbiterWaitingWindow/messageText  \"You are Calling an Arbiter.<size=30>\\n\\n</size>Queue No. 1\"", screens[2]);
                    Assert.Contains(Timers + "Timer(Clone)/dullEffect\n", screens[2]); // white's clock stopped
                    Assert.Contains(Timers + "Timer(Clone)/glowEffect\n", screens[3]); // and running again
                    // Exactly one 1400028 line in the console proves that the No answer sent no
                    // call.
                    Assert.Single(Regex.Matches(programs.ServerConsole, "<- 1400028")); // "No Thank You!" sent nothing
                    JObject call = meena.Wait(1400029).Single();
                    // The arbiter receives call 1 from player 1002 with callType 0, the values
                    // sent by the Yes answer.
                    Assert.Equal(new[] { 1L, 1002L, 0L }, new[] { (long)call["callID"], (long)call["callingPerson"], (long)call["callType"] });
                    // The arbiter is told of the cancellation under the same callID, 1.
                    Assert.Equal(1, (int)meena.Wait(1400051).Single()["callID"]);
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void TheArbiterAtTheBoardAnswersAQuestionAndJoinsACall()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                {
                    // Launch starts the arbiter's script without waiting for it, so the player can
                    // send calls while it runs; Finish later returns its output.
                    var meenaApp = programs.Launch(programs.Device(), ArbiterAtTheBoard("wait 5", "show", "call " + Request + " OnYesButtonClick", "wait 6", "show",
                        "call " + Request + " OnJoinCallButtonClick", "wait 2", "show"));
                    // The player's calls are sent only after the server console shows this message
                    // id, so the arbiter's app has reached that point first.
                    Until(() => programs.ServerConsole.Contains("<- 1400022"));
                    riya.Send(Call(9001, 1)); // "May I go to the washroom?"
                    // Waiting for the answer to the question keeps the second call from overtaking
                    // it.
                    Until(() => riya.Got(1400034).Count > 0);
                    riya.Send(Call(9001, 0));
                    string[] screens = Screens(Finish(meenaApp));
                    Assert.Contains("requestPanelList/callingPersonName  \"Riya Sharma\"", screens[1]);
                    Assert.Contains("requestPanelList/playerQuestionText  \"May I go to the washroom?\"", screens[1]);
                    Assert.Equal("Yes, you can go!", (string)riya.Got(1400034).Single()["message"]); // the opponent is offline
                    Assert.Contains("requestPanelList/playerQuestionText  \"is calling you to join the call.\"", screens[2]);
                    Assert.DoesNotContain("ArbiterCallRequestInGameTablePopup", screens[3]);
                    JObject onGoing = riya.Wait(1400030).Single();
                    // Only the arbiter who joined is listed as attending, and the call that was
                    // joined has id 2 because the question was call 1.
                    Assert.Equal(new[] { 1004L }, onGoing["attendingArbiters"].Select(a => (long)a));
                    Assert.Equal(2, (int)onGoing["callResponse"]["callID"]);
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void TheArbiterMessagesThePlayersOnlyWithAMessageAndOneOfThemAndMutesOneForAWhile()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                {
                    // The message popup is tried with nothing chosen, and after both player views
                    // are selected; a message row is then sent, and the player is muted, with
                    // dumps before and after the 3 s mute ends.
                    string[] screens = Screens(programs.Run(programs.Device(), ArbiterAtTheBoard(HandRaise, "wait 2",
                        "call PopupLayer/layer2/ArbiterCallPredefinedMessagePopup OnSendMessageClick", "wait 0.5", "show",
                        "call " + Need + "/blackPlayerView OnSelect", "call " + Need + "/whitePlayerView OnSelect", "wait 0.5", "show",
                        "call " + Need + "/predefinedMessageList OnRowClick", "call PopupLayer/layer2/ArbiterCallPredefinedMessagePopup OnSendMessageClick", "wait 1",
                        "call GameTableController/layer1/PlayerViewGame OnVoiceMuteClick", "wait 1", "show", "wait 3", "show")));
                    Assert.Contains("Toast/messageText  \"Please select a message to send it to the players.\"", screens[1]);
                    Assert.Contains("Toast/messageText  \"At least one player should be selected.\"", screens[2]);
                    // The message arrives at the player's connection as plain text that includes
                    // her name.
                    Assert.Equal("Riya Sharma, please do not disturb your opponent.", (string)riya.Wait(1400034).Single()["message"]);
                    Assert.Contains("GameTableController/layer1/PlayerViewGame(Clone)/muteIcon\n", screens[3]);
                    Assert.DoesNotContain("GameTableController/layer1/PlayerViewGame(Clone)/muteIcon\n", screens[4]); // the seed's playerMuteTime is over
                    JObject mute = riya.Wait(1600048).Single();
                    // The mute names player 1002 and lasts 3 seconds, the seed's playerMuteTime.
                    Assert.Equal(new[] { 1002L, 3L }, new[] { (long)mute["mutePlayer"], (long)mute["timeInSecs"] });
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void TheArbiterTakesTimeOffInTheCallAndEndsItAndThePlayersClocksRunAgain()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // The player's app notes where the window panel is, calls the arbiter, dumps
                    // at 30 s and again after 22 s more, and notes the panel again.
                    var riyaApp = programs.Launch(programs.Device(), RiyaAtHerBoard(Window, HandRaise, "wait 2", "call " + Need + "/callArbiterMessage OnRowClick", "wait 1",
                        "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 30", "show", "wait 22", "show", Window));
                    Until(() => programs.ServerConsole.Contains("<- 1400028"));
                    // Twenty decrements are more than the floor allows, so the later clicks meet
                    // the 30-second limit.
                    string[] decrease = Enumerable.Repeat("call " + Resolution + " OnWhiteTimerDecrementClick", 20).ToArray();
                    // The arbiter notes the panel, joins, takes off time, adds back one step, taps
                    // the blocker, waits 15 s, ends the call, confirms, and notes the panel again.
                    string[] screens = Screens(programs.Run(programs.Device(), ArbiterAtTheBoard(Then(Then(new[] { Window, "call " + Request + " OnJoinCallButtonClick", "wait 2", HandRaise, "wait 2" },
                        decrease), "wait 0.5", "show", "call " + Resolution + " OnWhiteTimerIncrementClick", "call " + Resolution + " OnBlockerClick", "wait 1", "show", "wait 15",
                        "call " + Resolution + " OnEndCallClick", "wait 1", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", Window))));
                    // Finish waits for the launched script, so the player's dumps are collected
                    // after the arbiter's run.
                    string[] riya = Screens(Finish(riyaApp));
                    Assert.Contains("Toast/messageText  \"You cannot reduce the time to go below 30 seconds.\"", screens[1]);
                    Assert.Contains("Toast/messageText  \"Take Control to set conclusion for this call.\"", screens[2]);
                    Assert.Contains("ConfirmationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"End the Call?\"", screens[3]);
                    Assert.Matches("onGoingArbiterCall/whiteTimeChangeValue  \"- [89]:[03]0m\"", riya[1]); // Riya's popup follows the arbiter's: 30 s back after the floor
                    Assert.Contains("PopupLayer/accessBlocker\n", riya[1]);
                    Assert.DoesNotContain("ArbiterCallResolutionPopup", riya[2]);
                    Assert.DoesNotContain("PopupLayer/accessBlocker\n", riya[2]);
                    Assert.Contains(Timers + "Timer(Clone)/glowEffect\n", riya[2]);
                    Assert.Matches(Regex.Escape(Timers) + @"Timer\(Clone\)/timerText/countDownText  ""00:0[01]:", riya[2]); // 8 or 9 minutes taken off
                    Assert.Equal(Regex.Match(riya[0], "panelHolder at .*").Value, Regex.Match(riya[2], "panelHolder at .*").Value); // her waiting window is down again
                    // screens[0] holds the first where output and screens[3] the last one, which
                    // comes after the final dump, so the two panel lines can be compared.
                    Assert.NotEqual(Regex.Match(screens[0], "panelHolder at .*").Value, Regex.Match(screens[3], "panelHolder at .*").Value); // and down at the arbiter's table
                }
            }
            finally { File.Delete(seed); }
        }

        /// <summary>
        /// Builds a call-level message with the given id, for tournament 501 and, by default, board
        /// 9001.
        /// </summary>
        static JObject To(int messageId, int callID, long boardId = 9001) { return new JObject { ["messageId"] = messageId, ["tID"] = 501, ["callID"] = callID, ["boardId"] = boardId }; }

        [Fact]
        public void CallsAreNumberedPerTournamentGoToTheBoardAndItsArbitersAndOnlyTheirCallerCancelsThem()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player meena = new Player(programs, "arbiter@knights.test", "arbiter1"))
                using (Player vikram = new Player(programs, "coach@knights.test", "coach123"))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                using (Player arjun = new Player(programs, "arjun@knights.test", "student2"))
                using (Player kabir = new Player(programs, "kabir@knights.test", "student1"))
                {
                    riya.Send(Call(9001, 0));
                    // The duplicate and the call from the other board must not add any calls,
                    // which Single on the next lines proves.
                    riya.Send(Call(9001, 0)); // one call of a kind at a time
                    kabir.Send(Call(9001, 0)); // not his board
                    JObject first = meena.Wait(1400029).Single();
                    Assert.Equal(1, (int)first["callID"]);
                    // Both arbiters and the opponent receive the call, and the player from the
                    // other board does not.
                    Assert.Single(vikram.Wait(1400029));
                    Assert.Single(arjun.Wait(1400029));
                    Assert.Empty(kabir.Got(1400029));
                    // A 1.5-second pause gives the clocks time to move if they had not been
                    // stopped.
                    System.Threading.Thread.Sleep(1500);
                    arjun.Send(To(1400050, 1)); // only the caller cancels
                    // Counting the syncs first lets Wait(id, syncs + 1)[syncs] pick out the first
                    // sync sent after the cancellation.
                    int syncs = riya.Got(1400025).Count;
                    riya.Send(To(1400050, 1));
                    Assert.Equal(1, (int)meena.Wait(1400051).Single()["callID"]);
                    JObject sync = riya.Wait(1400025, syncs + 1)[syncs];
                    Assert.Equal((long)first["whiteTimeRemaining"], (long)sync["whiteTimeRemaining"]); // the clocks stood still during the call

                    kabir.Send(Call(9002, 2));
                    riya.Send(Call(9001, 1));
                    // The first 1400029 is call 1 and is skipped; the other two may come in either
                    // order, so they are sorted before comparing with 2 and 3.
                    Assert.Equal(new[] { 2, 3 }, meena.Wait(1400029, 3).Skip(1).Select(c => (int)c["callID"]).OrderBy(id => id));
                    Assert.Single(kabir.Wait(1400029)); // his own board's only
                    meena.Send(new JObject { ["messageId"] = 1400044, ["tID"] = 501 });
                    // Requesting the tournament's state lists both open calls as pending.
                    JObject state = meena.Wait(1400045).Single();
                    Assert.Equal(new[] { 2, 3 }, state["pendingRequests"].Select(c => (int)c["callID"]).OrderBy(id => id));
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void ArbitersJoinTakeControlAndLeaveAndTheControllerEndsTheCallWithNewClocksOrAResult()
        {
            string seed = RunningBoardSeed();
            try
            {
                using (Programs programs = new Programs(seed))
                using (Player meena = new Player(programs, "arbiter@knights.test", "arbiter1"))
                using (Player vikram = new Player(programs, "coach@knights.test", "coach123"))
                using (Player riya = new Player(programs, "riya@knights.test", "student1"))
                {
                    riya.Send(Call(9001, 0));
                    // White's remaining time is read when the call starts, so the clock change can
                    // be checked exactly later.
                    long white = (long)meena.Wait(1400029).Single()["whiteTimeRemaining"];
                    riya.Send(To(1400035, 1)); // a player joins no call
                    // A player who tries to join gets a single 1400036 reply and is not added to
                    // the call.
                    Assert.Single(riya.Wait(1400036));
                    meena.Send(To(1400035, 1));
                    riya.Wait(1400030);
                    vikram.Send(To(1400035, 1));
                    JObject both = riya.Wait(1400030, 2)[1];
                    Assert.Equal(new[] { 1001L, 1004L }, both["attendingArbiters"].Select(a => (long)a).OrderBy(a => a));
                    // With both arbiters joined, the one who joined first, 1004, is in control.
                    Assert.Equal(1004, (long)both["controllingArbiter"]);
                    vikram.Send(To(1400041, 1));
                    // After 1400041 from vikram, control passes to 1001.
                    Assert.Equal(1001, (long)riya.Wait(1400030, 3)[2]["controllingArbiter"]);
                    JObject selection = To(1400039, 1);
                    selection["winType"] = -1;
                    selection["whiteTimeChangeInSecs"] = -30;
                    selection["blackTimeChangeInSecs"] = 60;
                    // Selections from an arbiter who is not in control go only to that arbiter, so
                    // riya receives a single 1400039.
                    meena.Send(selection); // not in control: kept to herself
                    vikram.Send(selection);
                    Assert.Single(riya.Wait(1400039));
                    vikram.Send(To(1400042, 1));
                    // When vikram leaves, only 1004 is still attending and control returns to
                    // 1004.
                    JObject left = riya.Wait(1400030, 4)[3];
                    Assert.Equal(new[] { 1004L }, left["attendingArbiters"].Select(a => (long)a));
                    Assert.Equal(1004, (long)left["controllingArbiter"]);

                    int syncs = riya.Got(1400025).Count;
                    // The ending carries the selection as its resolution: white loses 30 s, black
                    // gains 60 s, and winType -1 leaves the game running.
                    meena.Send(new JObject { ["messageId"] = 1400043, ["boardId"] = 9001, ["resolutionSelection"] = selection });
                    Assert.Equal(1, (int)riya.Wait(1400043).Single()["resolutionSelection"]["callID"]);
                    Assert.Equal(1, (int)riya.Wait(1400032).Single()["whiteCallCount"]);
                    Assert.Equal(new[] { 1 }, riya.Wait(1400047).Single()["completedCallIDs"].Select(id => (int)id));
                    JObject sync = riya.Wait(1400025, syncs + 1)[syncs];
                    // White's expected time is the value captured at the call minus 30000 ms;
                    // 660000 is 600000 plus 60 s, so black's clock had not moved from 600000.
                    Assert.Equal(new[] { white - 30000, 660000L }, new[] { (long)sync["whiteTimeRemaining"], (long)sync["blackTimeRemaining"] });
                    meena.Send(new JObject { ["messageId"] = 1400048, ["tID"] = 501, ["boardId"] = 9001 });
                    // The board's call history records the 30 seconds taken off white.
                    Assert.Equal(-30, (int)meena.Wait(1400049).Single()["completedCalls"].Single()["whiteTimeChangeInSecs"]);

                    // The arbiter can start a call herself by joining with callID 0; the call then
                    // gets id 2.
                    meena.Send(To(1400035, 0)); // the arbiter calls the board herself
                    Assert.Equal(1004, (long)riya.Wait(1400030, 5)[4]["callResponse"]["callingPerson"]);
                    JObject result = To(1400039, 2);
                    result["winType"] = 3; // white forfeits
                    meena.Send(new JObject { ["messageId"] = 1400043, ["boardId"] = 9001, ["resolutionSelection"] = result });
                    JObject end = riya.Wait(1400017).Single();
                    Assert.Equal(new[] { 2L, 9L }, new[] { (long)end["winnerId"], (long)end["winType"] }); // black wins by the arbiter's call
                }
            }
            finally { File.Delete(seed); }
        }
    }
}
