using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class ArbiterMonitorJobsTests
    {
        const string ListView = "PopupLayer/layer2/TournamentListPopup/BasePopupPrefab/popupView";
        const string Replay = "PopupLayer/layer2/ArbiterAfterGameTimeChangePopup";
        const string Clock = "PopupLayer/layer2/GameTimeSelectionPopup";
        const string Date = "PopupLayer/layer2/DateSelectionPanel/BasePopupPrefab/popupView/";

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>The arbiter opens a tournament of My Academy's running list: 0 the running Swiss, 1 the one in its last round.</summary>
        static string[] ArbiterInLobby(int row, params string[] more)
        {
            return Then(Then(LogIn("arbiter@knights.test", "arbiter1"), "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 2",
                "call PopupLayer/layer2/TournamentListPopup SelectedTopLeftButton " + ListView + "/leftButtonText", "call PopupLayer/layer2/TournamentListPopup SelectedRunning", "wait 1",
                "call " + ListView + "/runningTournamentList/dynamicScrollPanel/tournamentListItems_" + row + " OnTournamentItemClick", "wait 3"), more);
        }

        [Fact]
        public void AnArbiterSetsAReplaysClocksAndAPastSlotIsRefused()
        {
            using (Programs programs = new Programs())
            {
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
                Assert.Contains(Replay + "(Clone)/BasePopupPrefab(Clone)/popupView/whiteCustomTime  \"90 m  15 s\"", screens[1]);
                Assert.Contains(Replay + "(Clone)/BasePopupPrefab(Clone)/popupView/blackCustomTime  \"3 mins\"", screens[1]);
                Assert.Contains("Toast/messageText  \"You cannot schedule a game in the past. Please choose a future date and time.\"", screens[2]);
                Assert.Contains("Toast/messageText  \"The game has been rescheduled successfully.\"", screens[3]);
                Assert.Contains("table 1 of round 1 rescheduled, clocks 5415 s and 180 s", programs.ServerConsole);
            }
        }
    }
}
