using System.Text.RegularExpressions;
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
    }
}
