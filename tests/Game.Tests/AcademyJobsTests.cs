using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class AcademyJobsTests
    {
        const string Academy = "PopupLayer/layer2/AcademyDetailsPopup";
        const string Members = Academy + "/BasePopupPrefab/popupView/membersList/userScrollPanelDynamicScrollView/";
        const string Profile = "PopupLayer/layer2/PlayerProfilePopup";
        const string Fetch = "PopupLayer/layer2/FetchUserDetailsPopup";
        const string Leaderboard = "PopupLayer/layer2/LeaderboardPopup";
        const string Menu = "call LobbyController/layer1/menu_icon OnMenuClick\nwait 0.5";

        static string[] AsAdmin(params string[] more)
        {
            return Then(Then(LogIn("admin@knights.test", "admin123"), Menu, "call PopupLayer/layer1/MenuPopUp OnMyAcademyClick", "wait 2",
                "call " + Academy + " SelectedMembers", "wait 0.5"), more);
        }

        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        [Fact]
        public void TheAdminBrowsesTheAcademysMembersCoachesAndBatchesAndSearchesThem()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("admin@knights.test", "admin123"), Menu, "show",
                    "call PopupLayer/layer1/MenuPopUp OnMyAcademyClick", "wait 2", "call " + Academy + " SelectedMembers", "wait 0.5", "show",
                    "call " + Academy + " SelectedCoaches", "wait 0.5", "show", "call " + Academy + " SelectedBatches", "wait 0.5",
                    "call " + Academy + "/BasePopupPrefab/popupView/batchesList/dynamicScrolLView/itemPrototype_1 OnRowClick true", "wait 1", "show",
                    "call " + Academy + " SelectedMembers", "type " + Academy + "/BasePopupPrefab/popupView/searchInput riya",
                    "call " + Academy + " OnSearch riya", "wait 0.5", "show")));
                Assert.Contains("MenuPopUp(Clone)/BasePopupPrefab(Clone)/popupView/myAcademy\n", screens[1]);
                Assert.Contains("itemPrototype_0/username  \"Arjun Mehta\"", screens[2]);
                Assert.Contains("itemPrototype_3/username  \"Riya Sharma\"", screens[2]);
                Assert.DoesNotContain("popupView/coachesList\n", screens[2]);
                Assert.Matches("coachesList/[^\\n]*/username  \"Anita Desai\"", screens[3]);
                Assert.Matches("coachesList/[^\\n]*/username  \"Vikram Rao\"", screens[3]);
                Assert.Contains("BatchInfoPopup(Clone)/BasePopupPrefab(Clone)/popupView/batchNameText  \"Evening Batch\"", screens[4]);
                Assert.Matches("popupView/studentsText  \"[^\\n]*Riya Sharma[^\\n]*\"", screens[4]);
                Assert.Contains("membersList/userScrollPanelDynamicScrollView/itemPrototype_0/username  \"Riya Sharma\"", screens[5]);
                Assert.DoesNotMatch("membersList/[^\\n]*\"Arjun Mehta\"", screens[5]);
            }
        }

        [Fact]
        public void TheAdminEditsAMemberAndResetsThePasswordThatTheMemberLogsInWith()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), AsAdmin(
                    "call " + Members + "itemPrototype_3 OnProfileEditClick", "wait 2", "type " + Profile + "/BasePopupPrefab/popupView/city Mumbai",
                    "call " + Profile + " OnSaveClick", "wait 2", "call " + Members + "itemPrototype_3 OnProfileEditClick", "wait 2", "show",
                    "call " + Profile + " OnResetPasswordClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "show",
                    "call " + Profile + " hidePopup", "wait 1", "call " + Members + "itemPrototype_2 OnProfileEditClick", "wait 2", "show")));
                Assert.Contains("popupView/city  [input \"Mumbai\"]", screens[1]);
                Assert.Contains("popupView/playerName  [input \"Kabir Nair\"]", screens[3]);
                Assert.Contains("popupView/maleButton  [x]", screens[3]); // the popup that showed Riya shows his own gender
                string temporary = Regex.Match(screens[2], "Password '(\\w+)' has been copied to the clipboard").Groups[1].Value;
                Assert.Contains("popupView/resetPasswordText  \"Password\\n" + temporary + "\"", screens[2]);

                const string newPassword = "PopupLayer/layer1/UpdatePasswordPopup/BasePopupPrefab/popupView/";
                string screen = LastScreen(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", temporary),
                    "type " + newPassword + "newPassword riyanew1", "type " + newPassword + "confirmPassword riyanew1",
                    "call PopupLayer/layer1/UpdatePasswordPopup OnUpdateClick", "wait 2", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 3", "show")));
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screen);
                Assert.Contains("LobbyController", LastScreen(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "riyanew1"), "show"))));
            }
        }

        [Fact]
        public void TheAdminAddsANewUserAsAStudent()
        {
            using (Programs programs = new Programs())
            {
                string screen = LastScreen(programs.Run(programs.Device(), AsAdmin("call " + Academy + " OnAddUsers", "wait 0.5",
                    "type " + Fetch + "/BasePopupPrefab/popupView/loginIdInput neha@knights.test", "call " + Fetch + " OnSearchClick", "wait 2",
                    "type " + Profile + "/BasePopupPrefab/popupView/playerName Neha Joshi", "toggle " + Profile + "/BasePopupPrefab/popupView/femaleButton",
                    "call " + Profile + " OnFemalSelected true", "call " + Profile + " OnAddStudentClick", "wait 2", "show")));
                Assert.Contains("\"User 'Neha Joshi' has been added successfully to 'Knights Chess Academy'.\"", screen);
                Assert.Contains("itemPrototype_3/username  \"Neha Joshi\"", screen);
                Assert.Matches("created player \\d+, temporary password \\w{8}", programs.ServerConsole);
            }
        }

        [Fact]
        public void FetchingAUserRejectsABadIdAndAnAcademyMember()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), AsAdmin("call " + Academy + " OnAddUsers", "wait 0.5",
                    "type " + Fetch + "/BasePopupPrefab/popupView/loginIdInput abc", "call " + Fetch + " OnSearchClick", "wait 0.5", "show",
                    "type " + Fetch + "/BasePopupPrefab/popupView/loginIdInput riya@knights.test", "call " + Fetch + " OnSearchClick", "wait 2", "show")));
                Assert.Contains("Toast/messageText  \"Please enter a valid\\nEmail Address or Mobile Number\"", screens[1]);
                Assert.Contains("\"User 'riya@knights.test' is already a member of 'Knights Chess Academy'\"", screens[2]);
                Assert.DoesNotContain("PlayerProfilePopup", screens[2]);
            }
        }

        [Fact]
        public void TheAdminRemovesAMember()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), AsAdmin("call " + Members + "itemPrototype_0 OnProfileEditClick", "wait 2",
                    "call " + Profile + " OnRemoveUserClick", "wait 0.5", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "show")));
                Assert.Contains("\"Remove 'Arjun Mehta' from 'Knights Chess Academy'?\"", screens[1]);
                Assert.Contains("itemPrototype_0/username  \"Diya Kapoor\"", screens[2]);
                Assert.DoesNotMatch("membersList/[^\\n]*\"Arjun Mehta\"", screens[2]);
            }
        }

        [Fact]
        public void SwitchingToTheOtherAcademyLogsInToIt()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("admin@knights.test", "admin123"), Menu,
                    "call PopupLayer/layer1/MenuPopUp OnAcademiesClick", "wait 1",
                    "call PopupLayer/layer2/MyAcademyListPopup/BasePopupPrefab/popupView/academyView[1] OnSwitchClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 4", "show")));
                Assert.Contains("academyView[1]/academyName  \"Rooks Chess Club\"", screens[1]);
                Assert.Contains("\"Do you want to switch to 'Rooks Chess Club'?\"", screens[1]);
                Assert.Contains("LobbyController/academyName  \"Rooks Chess Club\"", screens[2]);
            }
        }

        [Fact]
        public void TheLeaderboardRanksTheAcademyAndReRanksPerFormatAndBatch()
        {
            const string Rows = Leaderboard + "(Clone)/BasePopupPrefab(Clone)/popupView/dynamicScrollView/";
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), Menu,
                    "call PopupLayer/layer1/MenuPopUp OnLeaderboardClick", "wait 2", "show",
                    "call " + Leaderboard + " OnFormatButtonClick", "wait 0.5",
                    "call PopupLayer/layer2/RangeSelectionPopup/BasePopupPrefab/popupView/listItem(Clone) OnSelect", "wait 0.5", "show",
                    "call " + Leaderboard + " OnGroupButtonClick", "wait 0.5",
                    "call PopupLayer/layer2/RangeSelectionPopup[1]/BasePopupPrefab/popupView/listItem(Clone) OnSelect", "wait 0.5", "show")));
                Assert.Contains(Rows + "itemPrototype_1/rank123/nameText  \"Meena Iyer\"", screens[1]);
                Assert.Contains(Rows + "itemPrototype_3/myOtherRank/nameText  \"Riya Sharma\"", screens[1]);
                Assert.Contains("formatButton/label  \"Blitz\"", screens[2]);
                Assert.Contains(Rows + "itemPrototype_1/rank123/nameText  \"Anita Desai\"", screens[2]);
                Assert.Contains("groupButton/label  \"Evening Batch\"", screens[3]);
                Assert.Contains(Rows + "itemPrototype_2/myRank123/nameText  \"Riya Sharma\"", screens[3]);
                Assert.DoesNotContain("\"Meena Iyer\"", screens[3]);
            }
        }

        [Fact]
        public void ASeasonChangeShowsTheLastSeasonsDetails()
        {
            string nextSeason = Path.Combine(Path.GetTempPath(), "chess-next-season-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(nextSeason, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))
                .Replace("\"seasonId\": 3, \"seasonName\": \"Season 3\"", "\"seasonId\": 4, \"seasonName\": \"Season 4\""));
            try
            {
                using (Programs programs = new Programs())
                using (Programs restarted = new Programs(nextSeason))
                {
                    string device = programs.Device();
                    programs.Run(device, LogIn("riya@knights.test", "student1"));
                    string screen = LastScreen(restarted.Run(device, "wait 4", "show"));
                    Assert.Contains(Leaderboard + "(Clone)/BasePopupPrefab(Clone)/headerText  \"Season Details\"", screen);
                    Assert.Contains("durationButton/label  \"Previous Season\"", screen);
                    Assert.Contains("itemPrototype_0/rank123/nameText  \"Vikram Rao\"", screen);
                }
            }
            finally { File.Delete(nextSeason); }
        }

        [Fact]
        public void TheProfilesProgressChartsShowTheWeeksHomework()
        {
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), Menu,
                    "call PopupLayer/layer1/MenuPopUp OnProfileClick", "wait 2", "call PopupLayer/layer2/ProfileViewPopUp OnProgressClick", "wait 2", "show",
                    "call PopupLayer/layer2/ProgressViewPopup SelectedRatingProgress", "wait 0.5", "show")));
                Assert.Contains("popupView/lastDaysText  \"7 Days\"", screens[1]);
                Assert.Contains("BarChart(Clone)/bar/barDataTextInside  \"Puzzles : 02h 10m\"", screens[1]);
                Assert.Contains("BarChart(Clone)/bar(Clone)/barDataTextInside  \"Games : 02h 30m\"", screens[1]);
                Assert.Contains("LineChart(Clone)/chartHeaderText  \"Puzzles : ", screens[2]);
                Assert.Contains("LineChart(Clone)/line(Clone)[1]/lineDataText  \"1252\"", screens[2]);
            }
        }

        [Fact]
        public void MarksCardsAreSavedAsOnePictureAStudent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "chess-marks-cards-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", folder);
            try
            {
                using (Programs programs = new Programs())
                {
                    string screen = LastScreen(programs.Run(programs.Device(), Then(LogIn("admin@knights.test", "admin123"),
                        "call LobbyController OnMarksCardPopup", "wait 0.5", "call PopupLayer/layer2/MarksCardPopup GenerateMarksCards", "wait 1.5", "show")));
                    Assert.Contains("Toast/messageText  \"All the Marks Cards exported successfully.\"", screen);
                    Assert.Equal(new[] { "Arjun Mehta.png", "Diya Kapoor.png", "Kabir Nair.png", "Riya Sharma.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
                    byte[] card = File.ReadAllBytes(Path.Combine(folder, "Riya Sharma.png"));
                    Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(card, 1, 3));
                    Assert.Equal(1000, card[16] << 24 | card[17] << 16 | card[18] << 8 | card[19]);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                Directory.Delete(folder, true);
            }
        }

        const string Review = "PopupLayer/layer2/StudentWarPopup";
        const string ReviewView = Review + "/BasePopupPrefab/popupView";
        const string Dates = "PopupLayer/layer2/DateSelectionPanel";

        // The coach joins the running coaching session and opens the student review from its upload menu
        static string[] CoachReviews(params string[] more)
        {
            return Then(Then(LogIn("coach@knights.test", "coach123"), "call LobbyController/layer2/Player_buttons OnCoachingClick", "wait 2",
                "call PopupLayer/layer2/CoachingListPopup/BasePopupPrefab/popupView/courseListPanels/runningCoachingItemList(Clone) OnClick", "wait 5",
                "call GameTableController/layer2/Board/coachingPanel OnUploadClick", "wait 0.5",
                "call PopupLayer/layer2/UploadGamesMenuPopup OnStudentWarsClick", "wait 2"), more);
        }

        [Fact]
        public void ACoachReviewsAStudentsFinishedWarsAndTournamentsInACoachingSession()
        {
            using (Programs programs = new Programs())
            {
                // Riya loses a war against the computer by resigning
                string panel = "PopupLayer/layer2/OpponentsSelectionPopup/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
                programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2",
                    "call " + panel + " FightAComputerClicked", "wait 1",
                    "call " + panel + "/panelHolder/TeamSelectionPanel[2]/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true", "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 3",
                    "call GameTableController OnGameEndClick false", "wait 0.5", "call PopupLayer/layer1/ConfirmationPopup OnYesClick", "wait 2"));
                string[] screens = Screens(programs.Run(programs.Device(), CoachReviews("show",
                    "call " + ReviewView + "/studentList/playersList(Clone)[1] OnSelect", "wait 1", "show",
                    "call " + Review + " SelectedTournamentGames false", "wait 1", "show")));
                Assert.Contains("studentList/playersList(Clone)[1]/nameText  \"Riya Sharma\"", screens[1]);
                Assert.Contains("completedGamesList/emptyListHolder/emptyMessage  \"The selected user has not played any war between ", screens[1]);
                string row = "completedGamesList/dynamicScrollPanel/gameLinkPrefabReference_0/";
                Assert.Contains(row + "resultText  \"0 - 1\"", screens[2]);
                Assert.DoesNotContain("completedGamesList/emptyListHolder/emptyMessage", screens[2]); // no "no wars" beside her war
                Assert.Contains(row + "profilesHolder/PlayerViewNonGame(Clone)/playerName  \"Riya Sharma\"", screens[2]);
                Assert.Contains("studentTournamentList/tournamentName  \"Knights Rapid Cup\"", screens[3]);
                Assert.Contains("categoryButtonList/buttonNameText  \"<b>Open</b>\\nPoints : <b>2 / 2</b>\"", screens[3]);
                Assert.Contains("pairingLinkSample(Clone)[1]/roundNumberText  \"Round : 2\"", screens[3]);
                Assert.Contains("pairingLinkSample(Clone)[1]/rightProfilesHolder/PlayerViewNonGame(Clone)/playerName  \"Kabir Nair\"", screens[3]);
                Assert.Contains("<- 1600036", programs.ServerConsole);
            }
        }

        [Fact]
        public void TheStudentReviewRefusesALaterDate()
        {
            // The app keeps India time (Programs starts it with TZ=Asia/Kolkata)
            DateTime india = DateTime.UtcNow.AddHours(5.5).Date, tomorrow = india.AddDays(1), earlier = india.AddDays(-20);
            string date = Dates + "/BasePopupPrefab/popupView/";
            using (Programs programs = new Programs())
            {
                string[] screens = Screens(programs.Run(programs.Device(), CoachReviews(
                    "call " + ReviewView + "/practiceGames OnClickTo", "wait 0.5", "type " + date + "day1Input " + tomorrow.Day,
                    "type " + date + "month1Input " + tomorrow.ToString("MMM"), "type " + date + "year1Input " + tomorrow.Year,
                    "call " + Dates + " OnSelectClick", "wait 1", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                    "call " + ReviewView + "/practiceGames OnClickFrom", "wait 0.5", "type " + date + "day1Input " + earlier.Day,
                    "type " + date + "month1Input " + earlier.ToString("MMM"), "type " + date + "year1Input " + earlier.Year,
                    "call " + Dates + " OnSelectClick", "wait 1", "show")));
                Assert.Contains("InformationPopup(Clone)/BasePopupPrefab(Clone)/popupView/messageText  \"You cannot set later date\"", screens[1]);
                string today = india.ToString("dd MMM, yyyy");
                Assert.Contains("practiceToDateText  \"" + today + "\"", screens[1]);
                // An earlier date is taken and the lists are asked again for it
                Assert.Contains("emptyMessage  \"The selected user has not played any war between " + earlier.ToString("dd MMM, yyyy") + " and " + today + ".\"", screens[2]);
            }
        }
    }
}
