/*
 * Tests team play, where a team's moves, chat and resignation pass by majority vote inside the
 * team while the opponent sees only the results. The first test drives five app clients at once
 * through Launch. riya creates the war, the others join it after fixed waits, and their shows are
 * compared once all have run. The second test skips the UI: a Player per account sends JSON
 * messages by messageId. Wait blocks for replies and Got reads what has already arrived, so the
 * test can check both what each client received and what it did not.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;
using Player = Game.Tests.CoachingJobsTests.Player;

namespace Game.Tests
{
    public class TeamPlayJobsTests
    {
        const string Board = "GameTableController/layer2/Board/";
        const string Chat = "GameTableController/layer1/TeamGameChat/";
        const string Selection = "PopupLayer/layer2/OpponentsSelectionPopup";
        const string Panel = Selection + "/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
        /// <summary>
        /// Ends in a slash so leftPlayerPanel (riya's side) or rightPlayerPanel (the coach's) can
        /// be appended; it points at the first war in the second wars list.
        /// </summary>
        const string Row = "PopupLayer/layer2/WarZonePopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel[1]/dynamicScrollPanel/gameLinkPrefabReference_0/";

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>
        /// Each pair is a vote call and a one-second wait; the scripts use only [0] and set their
        /// own waits around it.
        /// </summary>
        static string[] Vote(string card) { return new[] { "call " + Chat + "chatBox/" + card + " OnVoteClicked true", "wait 1" }; }

        /// <summary>Riya's team, the Evening Batch, against the coach: the team of four (riya, kabir, diya, arjun) votes on its moves and on resigning.</summary>
        [Fact]
        public void ATeamVotesAMoveOntoTheBoardAndResigns()
        {
            using (Programs programs = new Programs())
            {
                // riya creates a war against the coach, picks team itemPrototype_2 and plays; show
                // 1 is the table. She presses SinglePawn[21] and Square[21], posts that as a
                // suggestion and votes for it (show 2), then chats, resigns through the game menu,
                // votes for the resignation and shows 3 after 12 s.
                Process riya = programs.Launch(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "wait 8",
                    "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2", "call " + Panel + " FightACoachClicked", "wait 1",
                    "call " + Selection + " OnSearch Vikram", "wait 0.5", "call " + Panel + "/panelHolder/TeamSelectionPanel[1]/teamSelectionPanelDynamicScroll/itemPrototype_0 OnRowClick true", "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp/BasePopupPrefab/popupView/createWarListHolder/WarTimeSelectionPrefab/scrollParent/OpponentsSelectionRow OnLeftPanelClick true", "wait 1",
                    "call " + Selection + "/BasePopupPrefab/popupView/panelHolder/TeamSelectionPanel/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true", "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 9", "show",
                    "call " + Board + "pawnsLayer/SinglePawn[21] ProcessMouseDown", "wait 0.3", "call " + Board + "squaresHolder/Square[21] ProcessPointerClick", "wait 0.5",
                    "call " + Chat + "moveRecorder OnPostClick", "wait 1", Vote("moveSuggestion")[0], "wait 0.5", "show",
                    "type " + Chat + "textEnter/chatInput Push the kingside", "call " + Chat + "textEnter OnSendClick", "wait 12",
                    "call GameTableController ShowGameMenu", "wait 1", "call PopupLayer/layer1/GameMenuPopup OnResign", "wait 1", Vote("suggestionHolder/endSuggestionPanel")[0], "wait 12", "show"));
                // The other clients start only after the console has the -> 1100011 line, so their
                // fixed waits count from there.
                Until(() => programs.ServerConsole.Contains("-> 1100011"));
                // The others log in meanwhile and join riya's war as it arrives (about 19 s on their clocks)
                string join = "call " + Row + "leftPlayerPanel OnJoinClick";
                // The coach joins on the right panel after 16 s and shows his table (1). He shows
                // again 14 s later (2), then answers with SinglePawn[12] to Square[36] and shows 3
                // after 10 s more.
                Process coach = programs.Launch(programs.Device(), Then(LogIn("coach@knights.test", "coach123"), "wait 16", "call " + Row + "rightPlayerPanel OnJoinClick", "wait 4", "show",
                    "wait 14", "show", "call " + Board + "pawnsLayer/SinglePawn[12] ProcessMouseDown", "wait 0.3", "call " + Board + "squaresHolder/Square[36] ProcessPointerClick", "wait 10", "show"));
                // kabir and arjun each vote for the move and later for resigning. Together with
                // riya's votes that makes three of four each time, while diya only joins.
                Process kabir = programs.Launch(programs.Device(), Then(LogIn("kabir@knights.test", "student1"), "wait 17", join, "wait 14", Vote("moveSuggestion")[0], "wait 5", "show",
                    "wait 6", Vote("suggestionHolder/endSuggestionPanel")[0], "wait 3", "show"));
                Process diya = programs.Launch(programs.Device(), Then(LogIn("diya@knights.test", "student1"), "wait 18", join, "wait 3"));
                Process arjun = programs.Launch(programs.Device(), Then(LogIn("arjun@knights.test", "student2"), "call PopupLayer/layer3/TermsAndConditionsPopup OnAcceptClick",
                    "wait 18", join, "wait 11", Vote("moveSuggestion")[0], "wait 12", Vote("suggestionHolder/endSuggestionPanel")[0], "wait 3"));
                // Only riya, coach and kabir are asserted; diya's and arjun's runs are finished
                // without checks.
                string[] riyaScreens = Screens(Finish(riya)), coachScreens = Screens(Finish(coach)), kabirScreens = Screens(Finish(kabir));
                Finish(diya);
                Finish(arjun);

                // A team of four plays at the team table; the coach alone at his own
                Assert.Contains("TeamPlayersView(Clone)/teamNameText  \"My Team\"", riyaScreens[1]);
                Assert.DoesNotContain("TeamGameChat", coachScreens[1]);
                // Riya's line goes to her team as a suggestion; three votes of four play it on every board
                Assert.Contains("moveSuggestion/whiteMoves  \"1. f3\\n\"", riyaScreens[2]);
                // Right after riya's own vote the card counts 1/4, and her notation list has no
                // move yet.
                Assert.Contains("moveSuggestion/voteCount  \"1/4\"", riyaScreens[2]);
                Assert.DoesNotContain("notationItem", riyaScreens[2]);
                Assert.Contains("notationItem(Clone)/description  \"1. f3\"", coachScreens[2]);
                // kabir's first show, after the majority played f3, has the coach's reply e5 in
                // the suggestion card.
                Assert.Contains("suggestionMoveBreak(Clone)[1]/moveName  \"1.  ...  e5\"", kabirScreens[1]);
                // The team's own chat stays in the team
                Assert.Contains("chatText/message  \"Push the kingside\"", kabirScreens[1]);
                // All the coach's screens are joined, so the team's chat line must be absent from
                // every one of them.
                Assert.DoesNotContain("Push the kingside", string.Join("", coachScreens));
                // The majority resigns for the team
                Assert.Contains("winTypeText  \"Lost by Resignation\"", riyaScreens[3]);
                Assert.Contains("winTypeText  \"Won by Resignation\"", coachScreens[3]);
            }
        }

        /// <summary>Over the wire: only the team sees its lines and votes; an opponent's vote, two of four and a lapsed vote do nothing; the coach's draw offer is the team's vote.</summary>
        [Fact]
        public void OnlyATeamsMajorityActsAndItsLinesStayWithinTheTeam()
        {
            using (Programs programs = new Programs())
            using (Player riya = new Player(programs, "riya@knights.test", "student1"))
            using (Player coach = new Player(programs, "coach@knights.test", "coach123"))
            using (Player arjun = new Player(programs, "arjun@knights.test", "student2"))
            using (Player kabir = new Player(programs, "kabir@knights.test", "student1"))
            using (Player diya = new Player(programs, "diya@knights.test", "student1"))
            {
                // riya creates a template (1500005), sends the templateId from the 1500006 reply
                // with group 71 as 1200019, and waits for 1200001 before anyone joins game link 1.
                riya.Send(new JObject { ["messageId"] = 1500005, ["isRated"] = true, ["institutionId"] = 7, ["gameTemplate"] = new JObject { ["gameType"] = 3, ["duration"] = 300000, ["gameSubVariation"] = 3 } });
                riya.Send(new JObject { ["messageId"] = 1200019, ["templateId"] = (long)riya.Wait(1500006)[0]["templateId"], ["groupIds"] = new JArray(71) });
                riya.Wait(1200001);
                // The coach joins the other side (joinTeamA false), and the three students join
                // riya's side.
                coach.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = 1, ["joinTeamA"] = false });
                foreach (Player member in new[] { arjun, kabir, diya })
                {
                    member.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = 1, ["joinTeamA"] = true });
                }
                // Every later message names this board; the first 1400001 also gives four seats
                // per team, the denominator of each vote.
                long boardId = (long)riya.Wait(1400001)[0]["boardId"];
                Assert.Equal(4, (int)riya.Got(1400001)[0]["maxPlayersInMyTeam"]);
                // Builds a yes vote (1400015) on a chat card; the same builder serves the move
                // suggestion and the draw offer.
                JObject Vote(int chatId) { return new JObject { ["messageId"] = 1400015, ["boardId"] = boardId, ["chatId"] = chatId, ["vote"] = true }; }

                // Suggestion card 1 is f2f3 for team 1 and open to votes; a teammate receives it
                // as a 1400014 with chatType 2.
                riya.Send(new JObject { ["messageId"] = 1400010, ["boardId"] = boardId, ["teamId"] = 1, ["moveNames"] = "f2f3", ["moveNotations"] = "f3", ["isWhiteMove"] = true, ["canVote"] = true });
                Assert.Equal(2, (int)arjun.Wait(1400014)[0]["chatType"]);
                // The coach votes first on the other team's card; riya's and arjun's votes then
                // make two of four.
                coach.Send(Vote(1));
                riya.Send(Vote(1));
                arjun.Send(Vote(1));
                kabir.Send(new JObject { ["messageId"] = 1400012, ["boardId"] = boardId, ["teamId"] = 1, ["chatMessage"] = "Push the kingside" });
                // riya's second 1400014 is kabir's plain chat line, chatType 0.
                Assert.Equal(0, (int)riya.Wait(1400014, 2)[1]["chatType"]);
                // diya's second vote update lists exactly two voters, sorted before comparing, so
                // the coach's vote counted for nothing.
                Assert.Equal(new long[] { 1002, 1003 }, diya.Wait(1400016, 2)[1]["votedPlayers"].Select(p => (long)p).OrderBy(p => p));
                // The pause lets any late message reach the coach before Got reads what he holds:
                // no card, no vote update and, with two votes of four, no move.
                Thread.Sleep(300);
                Assert.Empty(coach.Got(1400014));
                Assert.Empty(coach.Got(1400016));
                Assert.Empty(coach.Got(1400007));

                // kabir's vote is the third of four, so the move reaches the coach as 1400007 and
                // riya's third 1400014 carries the played notation.
                kabir.Send(Vote(1));
                Assert.Equal("f2f3", (string)coach.Wait(1400007)[0]["moveName"]);
                Assert.Equal("f3", (string)riya.Wait(1400014, 3)[2]["moveNotations"]);
                diya.Send(Vote(1)); // lapsed with the move
                // The coach replies e7e5 and sends a 1400008 with requestType 1. riya sees it only
                // as her fifth 1400014, a chatType 5 card, never as a 1400008.
                coach.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = 2, ["moveName"] = "e7e5" });
                coach.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = boardId, ["teamId"] = 2, ["requestType"] = 1 });
                JObject offer = riya.Wait(1400014, 5)[4];
                Assert.Equal(5, (int)offer["chatType"]);
                // Three vote updates in all, from riya, arjun and kabir on the move; the coach's
                // and diya's votes produced none.
                Assert.Equal(3, riya.Got(1400016).Count);
                Assert.Empty(riya.Got(1400008));
                // Three of four accept the offer card, and the coach gets the game end as 1400017
                // with winType 5.
                foreach (Player member in new[] { riya, arjun, kabir })
                {
                    member.Send(Vote((int)offer["chatId"]));
                }
                Assert.Equal(5, (int)coach.Wait(1400017)[0]["winType"]);

                // A player who joins the board again gets only the lines of all
                coach.Send(new JObject { ["messageId"] = 1400018, ["boardId"] = boardId });
                // The second 1400013 the coach receives has an empty chatList: none of riya's team
                // cards, chat or the offer card reach him.
                Assert.Empty(coach.Wait(1400013, 2)[1]["chatList"]);
            }
        }
    }
}
