using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class CoachingJobsTests
    {
        const string List = "PopupLayer/layer2/CoachingListPopup";
        const string Rows = List + "/BasePopupPrefab/popupView/courseListPanels";
        const string Create = "PopupLayer/layer2/CreateCoachingPopup";
        const string CreateView = Create + "/BasePopupPrefab/popupView";
        const string Dates = "PopupLayer/layer2/DateSelectionPanel";
        const string DateView = Dates + "/BasePopupPrefab/popupView";
        const string CloseInformation = "call PopupLayer/layer2/InformationPopup OnButtonClick\nwait 0.5";

        const string Panel = "GameTableController/layer2/Board/coachingPanel";
        // The running session's row, after the scheduled one (the admin's list has no scheduled one)
        const string Running = "call " + Rows + "/runningCoachingItemList(Clone) OnClick";
        const string Menu = "call GameTableController OnBackButtonClicked\nwait 1\ncall PopupLayer/layer1/MenuPopUp";

        static string[] coachingList(string loginId, string password)
        {
            return Then(LogIn(loginId, password), "call LobbyController/layer2/Player_buttons OnCoachingClick", "wait 2");
        }

        [Fact]
        public void TheListShowsRunningAndCompletedSessionsSearchAndDates()
        {
            // The date popup's years reach five back from this year
            System.DateTime tomorrow = System.DateTime.Today.AddDays(1);
            using (Programs programs = new Programs())
            {
                string output = programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"), "show",
                    "type " + List + "/BasePopupPrefab/popupView/searchInputField endgame", "show",
                    "call " + List + " OnChangeDurationClick", "wait 0.5",
                    "type " + DateView + "/day1Input " + tomorrow.Day, "type " + DateView + "/month1Input " + tomorrow.Month, "type " + DateView + "/year1Input " + tomorrow.Year,
                    "call " + Dates + " OnSelectClick", "wait 0.5", "show",
                    "type " + DateView + "/year1Input " + (tomorrow.Year - 5), "type " + DateView + "/month1Input Jan", "type " + DateView + "/day1Input 1",
                    "type " + DateView + "/year2Input " + (tomorrow.Year - 5), "call " + Dates + " OnSelectClick", "wait 2", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("runningCoachingItemList/title  \"Opening Principles\"", screens[1]);
                Assert.Contains("runningCoachingItemList(Clone)/title  \"Endgame Basics\"", screens[1]);
                Assert.Contains("completedCoachingItemList/title  \"Tactics Review\"", screens[1]);
                Assert.Contains("totalSessions  \"2 Sessions\"", screens[1]);
                Assert.Contains("totalSessions  \"1 Session\"", screens[2]);
                Assert.DoesNotContain("\"Opening Principles\"", screens[2]);
                Assert.Contains("\"You cannot select the from date which is beyond today.\"", screens[3]);
                // The running and upcoming sessions stay; the completed one is outside the dates
                Assert.Contains("emptyCompletedMessage  \"You are not part of any Online Coaching Session between the dates from", screens[4]);
                Assert.DoesNotContain("\"Tactics Review\"", screens[4]);
                Assert.Contains("\"Endgame Basics\"", screens[4]);
            }
        }

        [Fact]
        public void ACoachWithNoSessionsIsOfferedToCreateOne()
        {
            using (Programs programs = new Programs())
            {
                string screen = LastScreen(programs.Run(programs.Device(), Then(coachingList("admin@knights.test", "admin123"), "show")));
                Assert.Contains("emptyRunningMessage  \"You have not created any Online Coaching Session", screen);
                Assert.Contains(CreateView.Replace("/BasePopupPrefab", "(Clone)/BasePopupPrefab(Clone)") + "/saveButton/saveButtonText  \"Create Session\"", screen);
            }
        }

        [Fact]
        public void ACoachSchedulesASessionForABatch()
        {
            using (Programs programs = new Programs())
            {
                string output = programs.Run(programs.Device(), Then(coachingList("coach@knights.test", "coach123"),
                    "call " + List + " OnCreateCoachingClick", "wait 1",
                    "type " + CreateView + "/titleText ", "call " + Create + " OnSaveSessionClicked", "wait 0.5", "show", CloseInformation,
                    "type " + CreateView + "/titleText Rook Endings", "call " + Create + " OnSaveSessionClicked", "wait 0.5", "show", CloseInformation,
                    "call " + CreateView + "/studentsSelectionView/dynamicScrollView/viewPrototype_0 OnClick",
                    "call " + Create + " OnSaveSessionClicked", "wait 2", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("\"Please enter the title of the Session.\"", screens[1]);
                Assert.Contains("\"Please select at least one student for the Session.\"", screens[2]);
                Assert.Contains("title  \"Rook Endings\"", screens[3]);
                Assert.Contains("\"Students : Arjun Mehta, Diya Kapoor, Kabir Nair, Riya Sharma\"", screens[3]);
                Assert.Contains("totalSessions  \"3 Sessions\"", screens[3]);
            }
        }

        [Fact]
        public void ItsCoachEditsAndCancelsAScheduledSessionWhichAStudentOnlyViews()
        {
            using (Programs programs = new Programs())
            {
                string student = LastScreen(programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"),
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1", "show")));
                Assert.Contains("plainTitleText  \"Opening Principles\"", student);
                Assert.DoesNotContain("saveButtonText", student);

                string output = programs.Run(programs.Device(), Then(coachingList("coach@knights.test", "coach123"),
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1",
                    "type " + CreateView + "/titleText Opening Principles II", "call " + Create + " OnSaveSessionClicked", "wait 1", "show",
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1",
                    "call " + Create + " OnCancelSessionClicked", "wait 0.5", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("runningCoachingItemList/title  \"Opening Principles II\"", screens[1]);
                Assert.Contains("headerText  \"Cancel Session?\"", screens[2]);
                Assert.Contains("\"Are you sure you want to Cancel the Session of Opening Principles II?\"", screens[2]);
                Assert.DoesNotContain("Opening Principles", screens[3]);
                Assert.Contains("\"Endgame Basics\"", screens[3]);
            }
        }
    
        // Each app a second or more after the one before, as people join
        static string[] together(Programs programs, params string[][] runs)
        {
            Process[] apps = new Process[runs.Length];
            for (int i = 0; i < runs.Length; i++)
            {
                if (i > 0) Thread.Sleep(3000);
                apps[i] = programs.Launch(programs.Device(), runs[i]);
            }
            string[] outputs = new string[runs.Length];
            for (int i = 0; i < runs.Length; i++) outputs[i] = Finish(apps[i]);
            return outputs;
        }

        [Fact]
        public void CoachesRunALiveSessionThatAStudentAttends()
        {
            using (Programs programs = new Programs())
            {
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 8", "call " + Panel + " OnLiveClick", "wait 4", "show", "wait 7",
                        "call " + Panel + " OnLiveClick", "wait 0.5", "show"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 3", "call " + Panel + " OnRaiseHandClick", "wait 0.5",
                        "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 7", "show", Menu + " OnLogoutClick", "wait 1", "show",
                        "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show"),
                    Then(coachingList("admin@knights.test", "admin123"), Running.Replace("(Clone)", ""), "wait 3", "call " + Panel + " OnLiveClick", "wait 0.5", "show",
                        "call " + Panel + " OnTakeControlClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1",
                        "call " + Panel + " OnFlipClick", "wait 1", "show", "wait 6", Menu + " OnLogoutClick", "wait 1", "show",
                        "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 3", "show"));
                string[] coach = Regex.Split(outputs[0], "--- screen ---"), student = Regex.Split(outputs[1], "--- screen ---"), admin = Regex.Split(outputs[2], "--- screen ---");
                // The board, the members and the chat at the table; the student's raised hand counted
                Assert.Contains("GameTableController/layer2/Board(Clone)/pawnsLayer", coach[1]);
                Assert.Contains("playerName  \"Riya Sharma\"", coach[1]);
                Assert.Contains("TeamGameChat(Clone)/textEnter/chatInput", coach[1]);
                Assert.Contains("coachingPanel/handRaiseNotifText  \"1\"", coach[1]);
                Assert.Contains("coachingPanel/liveText  \"OFFLINE\"", student[1]);
                Assert.Contains("headerText  \"Leave Session?\"", student[2]);
                Assert.Contains("runningCoachingItemList(Clone)/title  \"Endgame Basics\"", student[3]);
                Assert.Contains("\"Take Control to change Live option.\"", admin[1]);
                Assert.Contains("coachingPanel/flipButton", admin[2]);
                Assert.Contains("\"Take Control to change Live option.\"", coach[2]);
                Assert.Contains("headerText  \"End Session?\"", admin[3]);
                Assert.Contains("\"You have ended the coaching session.\"", admin[4]);
            }
        }

        [Fact]
        public void ACompletedSessionOpensReadOnlyWithItsTasksAndChat()
        {
            using (Programs programs = new Programs())
            {
                string screen = LastScreen(programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"),
                    "call " + Rows + "[1]/completedCoachingItemList OnClick", "wait 4", "show")));
                Assert.Contains("questionTitle  \"1: Which piece is worth most?\"", screen);
                Assert.Contains("scoreText  \"Score : 10\"", screen);
                Assert.Contains("message  \"The queen is worth nine pawns.\"", screen);
                Assert.Contains("coachingPanel/liveText  \"OFFLINE\"", screen);
                Assert.DoesNotContain("coachingPanel/raiseHandButton", screen);
            }
        }

        [Fact]
        public void ACoachRemovesAStudentWhoReturnsToTheList()
        {
            using (Programs programs = new Programs())
            {
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 7", Menu + " OnMembersClick", "wait 1", "show",
                        "call " + CreateView + "/studentsSelectionView/dynamicScrollView/viewPrototype_0/playersList(Clone)[2] OnSelect",
                        "call " + Create + " OnSaveSessionClicked", "wait 2", "show"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 10", "show"));
                string[] coach = Regex.Split(outputs[0], "--- screen ---");
                Assert.Contains("saveButtonText  \"Update Members\"", coach[1]);
                Assert.DoesNotContain("playerName  \"Riya Sharma\"", coach[2]);
                Assert.Contains("playerName  \"Arjun Mehta\"", coach[2]);
                string student = LastScreen(outputs[1]);
                Assert.Contains("LobbyController/academyName", student);
                Assert.DoesNotContain("\"Endgame Basics\"", student);
                Assert.Contains("completedCoachingItemList/title  \"Tactics Review\"", student);
            }
        }
    }
}
