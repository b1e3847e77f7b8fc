using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class TeamPlayJobsTests
    {
        const string Board = "GameTableController/layer2/Board/";
        const string Chat = "GameTableController/layer1/TeamGameChat/";
        const string Selection = "PopupLayer/layer2/OpponentsSelectionPopup";
        const string Panel = Selection + "/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
        const string Row = "PopupLayer/layer2/WarZonePopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel[1]/dynamicScrollPanel/gameLinkPrefabReference_0/";

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        static string[] Vote(string card) { return new[] { "call " + Chat + "chatBox/" + card + " OnVoteClicked true", "wait 1" }; }

        /// <summary>Riya's team, the Evening Batch, against the coach: the team of four (riya, kabir, diya, arjun) votes on its moves and on resigning.</summary>
        [Fact]
        public void ATeamVotesAMoveOntoTheBoardAndResigns()
        {
            using (Programs programs = new Programs())
            {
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
                Until(() => programs.ServerConsole.Contains("-> 1100011"));
                // The others log in meanwhile and join riya's war as it arrives (about 19 s on their clocks)
                string join = "call " + Row + "leftPlayerPanel OnJoinClick";
                Process coach = programs.Launch(programs.Device(), Then(LogIn("coach@knights.test", "coach123"), "wait 16", "call " + Row + "rightPlayerPanel OnJoinClick", "wait 4", "show",
                    "wait 14", "show", "call " + Board + "pawnsLayer/SinglePawn[12] ProcessMouseDown", "wait 0.3", "call " + Board + "squaresHolder/Square[36] ProcessPointerClick", "wait 10", "show"));
                Process kabir = programs.Launch(programs.Device(), Then(LogIn("kabir@knights.test", "student1"), "wait 17", join, "wait 14", Vote("moveSuggestion")[0], "wait 5", "show",
                    "wait 6", Vote("suggestionHolder/endSuggestionPanel")[0], "wait 3", "show"));
                Process diya = programs.Launch(programs.Device(), Then(LogIn("diya@knights.test", "student1"), "wait 18", join, "wait 3"));
                Process arjun = programs.Launch(programs.Device(), Then(LogIn("arjun@knights.test", "student2"), "call PopupLayer/layer3/TermsAndConditionsPopup OnAcceptClick",
                    "wait 18", join, "wait 11", Vote("moveSuggestion")[0], "wait 12", Vote("suggestionHolder/endSuggestionPanel")[0], "wait 3"));
                string[] riyaScreens = Screens(Finish(riya)), coachScreens = Screens(Finish(coach)), kabirScreens = Screens(Finish(kabir));
                Finish(diya);
                Finish(arjun);

                // A team of four plays at the team table; the coach alone at his own
                Assert.Contains("TeamPlayersView(Clone)/teamNameText  \"My Team\"", riyaScreens[1]);
                Assert.DoesNotContain("TeamGameChat", coachScreens[1]);
                // Riya's line goes to her team as a suggestion; three votes of four play it on every board
                Assert.Contains("moveSuggestion/whiteMoves  \"1. f3\\n\"", riyaScreens[2]);
                Assert.Contains("moveSuggestion/voteCount  \"1/4\"", riyaScreens[2]);
                Assert.DoesNotContain("notationItem", riyaScreens[2]);
                Assert.Contains("notationItem(Clone)/description  \"1. f3\"", coachScreens[2]);
                Assert.Contains("suggestionMoveBreak(Clone)[1]/moveName  \"1.  ...  e5\"", kabirScreens[1]);
                // The team's own chat stays in the team
                Assert.Contains("chatText/message  \"Push the kingside\"", kabirScreens[1]);
                Assert.DoesNotContain("Push the kingside", string.Join("", coachScreens));
                // The majority resigns for the team
                Assert.Contains("winTypeText  \"Lost by Resignation\"", riyaScreens[3]);
                Assert.Contains("winTypeText  \"Won by Resignation\"", coachScreens[3]);
            }
        }
    }
}
