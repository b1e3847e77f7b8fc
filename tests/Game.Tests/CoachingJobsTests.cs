/*
 * Drives the game client through scripted runs and raw socket messages to check coaching sessions
 * end to end. The areas covered are listing and filtering sessions, creating, editing and
 * cancelling them, and live sessions with control, arrows, audio, tasks and scoring. Most tests
 * build a script from coachingList plus command strings, run it on one device or start several at
 * once with together, split the captured output on the screen marker, and assert on the path and
 * text lines of each screen. Player opens its own connection for tests that need exact messages
 * rather than a screen, and can run beside a launched client. Each test creates and disposes its
 * own Programs.
 */
extern alias server;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class CoachingJobsTests
    {
        /// <summary>
        /// Scene paths that scripts call and type into; the view paths add the popup's inner prefab
        /// path, and shown paths carry instantiated names, which is why an assert rewrites
        /// CreateView with (Clone).
        /// </summary>
        const string List = "PopupLayer/layer2/CoachingListPopup";
        const string Rows = List + "/BasePopupPrefab/popupView/courseListPanels";
        const string Create = "PopupLayer/layer2/CreateCoachingPopup";
        const string CreateView = Create + "/BasePopupPrefab/popupView";
        const string Dates = "PopupLayer/layer2/DateSelectionPanel";
        const string DateView = Dates + "/BasePopupPrefab/popupView";
        /// <summary>
        /// Script lines that press the information popup's button and pause, placed after a show
        /// that captured a validation message and before the script goes on with the same form.
        /// </summary>
        const string CloseInformation = "call PopupLayer/layer2/InformationPopup OnButtonClick\nwait 0.5";

        const string Panel = "GameTableController/layer2/Board/coachingPanel";
        // The running session's row, after the scheduled one (the admin's list has no scheduled one)
        const string Running = "call " + Rows + "/runningCoachingItemList(Clone) OnClick";
        /// <summary>
        /// Goes back from the table and leaves a call on the menu popup open-ended: callers append
        /// the handler, as in Menu + " OnLogoutClick".
        /// </summary>
        const string Menu = "call GameTableController OnBackButtonClicked\nwait 1\ncall PopupLayer/layer1/MenuPopUp";

        /// <summary>
        /// Script prefix shared by every client run here: log in with the given account, press the
        /// lobby's coaching button and pause 2 so the list is up before later steps.
        /// </summary>
        static string[] coachingList(string loginId, string password)
        {
            return Then(LogIn(loginId, password), "call LobbyController/layer2/Player_buttons OnCoachingClick", "wait 2");
        }

        /// <summary>
        /// Riya's list is shown four times: as loaded, after searching for endgame, after a
        /// from-date of tomorrow, and after a range from 1 January five years back whose end year
        /// is that same year.
        /// </summary>
        [Fact]
        public void TheListShowsRunningAndCompletedSessionsSearchAndDates()
        {
            // The date popup's years reach five back from this year
            System.DateTime tomorrow = System.DateTime.UtcNow.AddHours(5.5).Date.AddDays(1); // the programs run on India time (Programs.Start)
            // Worked example for tomorrow: at 20:00 UTC on the 10th, adding 5.5 hours gives 01:30
            // on the 11th, so tomorrow is the 12th, one day past today in the zone the programs
            // use, and the popup must refuse it.
            using (Programs programs = new Programs())
            {
                string output = programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"), "show",
                    "type " + List + "/BasePopupPrefab/popupView/searchInputField endgame", "show",
                    "call " + List + " OnChangeDurationClick", "wait 0.5",
                    "type " + DateView + "/day1Input " + tomorrow.Day, "type " + DateView + "/month1Input " + tomorrow.Month, "type " + DateView + "/year1Input " + tomorrow.Year,
                    "call " + Dates + " OnSelectClick", "wait 0.5", "show",
                    "type " + DateView + "/year1Input " + (tomorrow.Year - 5), "type " + DateView + "/month1Input Jan", "type " + DateView + "/day1Input 1",
                    "type " + DateView + "/year2Input " + (tomorrow.Year - 5), "call " + Dates + " OnSelectClick", "wait 2", "show"));
                // Split leaves whatever precedes the first marker in element 0, so screens[1] is
                // the first show; the same indexing holds in every test here.
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("runningCoachingItemList/title  \"Opening Principles\"", screens[1]);
                Assert.Contains("runningCoachingItemList(Clone)/title  \"Endgame Basics\"", screens[1]);
                Assert.Contains("completedCoachingItemList/title  \"Tactics Review\"", screens[1]);
                // Two running rows give the plural "2 Sessions"; the search narrows them to one
                // and the count switches to the singular.
                Assert.Contains("totalSessions  \"2 Sessions\"", screens[1]);
                Assert.Contains("totalSessions  \"1 Session\"", screens[2]);
                Assert.DoesNotContain("\"Opening Principles\"", screens[2]);
                // The refused from-date leaves the popup open, so the later typing goes into the
                // same day, month and year fields.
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
                // the arbiter, no coach of any seed session, schedules like a coach (userType above a player's)
                string screen = LastScreen(programs.Run(programs.Device(), Then(coachingList("arbiter@knights.test", "arbiter1"), "show")));
                Assert.Contains("emptyRunningMessage  \"You have not created any Online Coaching Session", screen);
                // The create popup is built into the list's empty state, and its shown path has
                // (Clone) on both the popup and its prefab, hence the Replace on CreateView.
                Assert.Contains(CreateView.Replace("/BasePopupPrefab", "(Clone)/BasePopupPrefab(Clone)") + "/saveButton/saveButtonText  \"Create Session\"", screen);
            }
        }

        [Fact]
        public void ACoachSchedulesASessionForABatch()
        {
            using (Programs programs = new Programs())
            {
                // Three saves in turn: with the title typed empty, with a title but no students,
                // then after picking the first entry of the student selection, which brings in
                // four students at once.
                string output = programs.Run(programs.Device(), Then(coachingList("coach@knights.test", "coach123"),
                    "call " + List + " OnCreateCoachingClick", "wait 1",
                    "type " + CreateView + "/titleText ", "call " + Create + " OnSaveSessionClicked", "wait 0.5", "show", CloseInformation,
                    "type " + CreateView + "/titleText Rook Endings", "call " + Create + " OnSaveSessionClicked", "wait 0.5", "show", CloseInformation,
                    "call " + CreateView + "/studentsSelectionView/dynamicScrollView/viewPrototype_0 OnClick",
                    "call " + Create + " OnSaveSessionClicked", "wait 2", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("\"Please enter the title of the Session.\"", screens[1]);
                Assert.Contains("\"Please select at least one student for the Session.\"", screens[2]);
                // The third screen shows the new row with its title and all four names, and the
                // session count reads three.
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
                // The student opens the first running row, the scheduled session, and gets a
                // read-only view: a plain title and no save button.
                string student = LastScreen(programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"),
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1", "show")));
                Assert.Contains("plainTitleText  \"Opening Principles\"", student);
                Assert.DoesNotContain("CreateCoachingPopup(Clone)/BasePopupPrefab(Clone)/popupView/saveButton", student);

                // The coach opens the same row as an editable form, renames it and saves, then
                // reopens it and cancels; cancelling asks for confirmation before the row goes.
                string output = programs.Run(programs.Device(), Then(coachingList("coach@knights.test", "coach123"),
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1",
                    "type " + CreateView + "/titleText Opening Principles II", "call " + Create + " OnSaveSessionClicked", "wait 1", "show",
                    "call " + Rows + "/runningCoachingItemList OnClick", "wait 1",
                    "call " + Create + " OnCancelSessionClicked", "wait 0.5", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("runningCoachingItemList/title  \"Opening Principles II\"", screens[1]);
                Assert.Contains("headerText  \"Cancel Session?\"", screens[2]);
                Assert.Contains("\"Are you sure you want to Cancel the Session of Opening Principles II?\"", screens[2]);
                // Substring check: it also rules out "Opening Principles II", so the renamed
                // session is gone while the running one stays.
                Assert.DoesNotContain("Opening Principles", screens[3]);
                Assert.Contains("\"Endgame Basics\"", screens[3]);
            }
        }
    
        // Each app a second or more after the one before, as people join
        static string[] together(Programs programs, params string[][] runs)
        {
            // Every app is launched before any is finished, so they run at the same time; starts
            // are 3 s apart, putting the second at 3 s and the third at 6 s after the first, and
            // callers time their waits against these offsets.
            Process[] apps = new Process[runs.Length];
            for (int i = 0; i < runs.Length; i++)
            {
                if (i > 0) Thread.Sleep(3000);
                apps[i] = programs.Launch(programs.Device(), runs[i]);
            }
            string[] outputs = new string[runs.Length];
            // Outputs come back in the order of runs, so index 0 is always the first script's
            // output whatever order the apps end in.
            for (int i = 0; i < runs.Length; i++) outputs[i] = Finish(apps[i]);
            return outputs;
        }

        [Fact]
        public void CoachesRunALiveSessionThatAStudentAttends()
        {
            using (Programs programs = new Programs())
            {
                // If each log-in takes about as long, the admin's take-control lands about 10 s
                // after the coach's row click. That falls between the coach's live clicks at 8 s
                // and 19 s. The student raises her hand at about 6 s, before the coach's first
                // show at 12 s.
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
                // The student sees the live state as OFFLINE, and her raise-hand prompt is
                // confirmed before the coach's first show counts it.
                Assert.Contains("coachingPanel/liveText  \"OFFLINE\"", student[1]);
                // The student's logout asks to leave the session, and she lands back on the list
                // where Endgame Basics is still running.
                Assert.Contains("headerText  \"Leave Session?\"", student[2]);
                Assert.Contains("runningCoachingItemList(Clone)/title  \"Endgame Basics\"", student[3]);
                // The admin's first live click comes while the coach holds control and is refused.
                // After taking control the admin has the flip button, and the coach's later live
                // click is refused in turn.
                Assert.Contains("\"Take Control to change Live option.\"", admin[1]);
                Assert.Contains("coachingPanel/flipButton", admin[2]);
                Assert.Contains("\"Take Control to change Live option.\"", coach[2]);
                // The admin's logout asks to end the session rather than leave it, and then
                // reports the session as ended.
                Assert.Contains("headerText  \"End Session?\"", admin[3]);
                Assert.Contains("\"You have ended the coaching session.\"", admin[4]);
            }
        }

        [Fact]
        public void ACompletedSessionOpensReadOnlyWithItsTasksAndChat()
        {
            using (Programs programs = new Programs())
            {
                // Rows + "[1]" is the second panel, the completed sessions; the row is opened with
                // a longer pause so its tasks and chat can load.
                string screen = LastScreen(programs.Run(programs.Device(), Then(coachingList("riya@knights.test", "student1"),
                    "call " + Rows + "[1]/completedCoachingItemList OnClick", "wait 4", "show")));
                Assert.Contains("questionTitle  \"1: Which piece is worth most?\"", screen);
                Assert.Contains("scoreText  \"Score : 10\"", screen);
                Assert.Contains("message  \"The queen is worth nine pawns.\"", screen);
                Assert.Contains("coachingPanel/liveText  \"OFFLINE\"", screen);
                // Read-only: the live state is OFFLINE and no raise-hand button is built at all.
                Assert.DoesNotContain("coachingPanel/raiseHandButton", screen);
            }
        }

        [Fact]
        public void ACoachRemovesAStudentWhoReturnsToTheList()
        {
            using (Programs programs = new Programs())
            {
                // The coach opens the members form at about 7 s, deselects the third player entry
                // and saves. The student's only show comes about 13 s after the coach's row click,
                // after that save.
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 7", Menu + " OnMembersClick", "wait 1", "show",
                        "call " + CreateView + "/studentsSelectionView/dynamicScrollView/viewPrototype_0/playersList(Clone)[2] OnSelect",
                        "call " + Create + " OnSaveSessionClicked", "wait 2", "show"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 10", "show"));
                string[] coach = Regex.Split(outputs[0], "--- screen ---");
                Assert.Contains("saveButtonText  \"Update Members\"", coach[1]);
                // The deselected entry is Riya: she is gone from the coach's table members while
                // Arjun Mehta stays.
                Assert.DoesNotContain("playerName  \"Riya Sharma\"", coach[2]);
                Assert.Contains("playerName  \"Arjun Mehta\"", coach[2]);
                // Removed from the session, the student is back in the lobby, where only her
                // completed session is still listed.
                string student = LastScreen(outputs[1]);
                Assert.Contains("LobbyController/academyName", student);
                Assert.DoesNotContain("\"Endgame Basics\"", student);
                Assert.Contains("completedCoachingItemList/title  \"Tactics Review\"", student);
            }
        }
    
        [Fact]
        public void TheControllingCoachsArrowsShowOnTheStudentsBoard()
        {
            const string Board = "GameTableController/layer2/Board";
            using (Programs programs = new Programs())
            {
                // The coach first asks to delete with nothing drawn, then turns on green arrows,
                // drags from Square[12] to Square[28], and asks again. The student shows at about
                // 9 s after the coach's row click, after the drag. Her second show at about 19 s
                // comes after the coach deletes the green arrows at about 11.5 s.
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 3", "call " + Board + " ShowDeleteArrowsHighlightsPopup", "wait 0.5", "show",
                        "call " + Board + "/arrowDrawPanel OnGreenClick true", "drag " + Board + "/squaresHolder/Square[12] " + Board + "/squaresHolder/Square[28] right",
                        "wait 1", "call " + Board + " ShowDeleteArrowsHighlightsPopup", "wait 1", "show", "wait 6",
                        "call PopupLayer/layer2/DeleteArrowPopup OnDeleteGreenArrows", "wait 5"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 6", "show", "wait 10", "show"));
                string[] coach = Regex.Split(outputs[0], "--- screen ---"), student = Regex.Split(outputs[1], "--- screen ---");
                // With nothing drawn, the delete request gives a message instead of the popup;
                // after the drag, the popup opens and an arrow head is on the board.
                Assert.Contains("\"There are no Arrows or Highlights to Delete\"", coach[1]);
                Assert.Contains("PopupLayer/layer2/DeleteArrowPopup(Clone)", coach[2]);
                Assert.Contains("Board(Clone)/arrowList/arrowHead", coach[2]);
                Assert.Contains("Board(Clone)/arrowList/arrowHead", student[1]);
                // Deleting the coach's green arrows clears them from the student's board as well.
                Assert.DoesNotContain("arrowList", student[2]);
            }
        }
    
        [Fact]
        public void ACoachsMuteVideoAndUnmuteShowOnTheStudentsSide()
        {
            const string MembersPanel = "GameTableController/layer1/TeamGameChat/membersPanel";
            using (Programs programs = new Programs())
            {
                // The coach's mute, video-off, per-member mute and unmute calls start about 5 s
                // after its row click. The student's first show comes about 4 s after it and her
                // second about 12 s after, so the screens bracket the changes.
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 5", "call " + MembersPanel + " ToggleMute",
                        "call " + MembersPanel + " ToggleVideoOff", "call " + MembersPanel + "/dummyCoachView(Clone)[1] OnVoiceMuteClick",
                        "call " + MembersPanel + "/dummyMemberView(Clone) UnmuteUser true false", "wait 4"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 1", "show", "wait 8", "show"));
                string[] student = Regex.Split(outputs[1], "--- screen ---");
                // Before the changes, neither icon is shown; afterwards, both are shown on the
                // student's panel, along with the second coach view's mute icon and Arjun Mehta in
                // the highlight panel.
                Assert.DoesNotContain("membersPanel/muteIcon", student[1]);
                Assert.DoesNotContain("membersPanel/videoOffIcon", student[1]);
                Assert.Contains("TeamGameChat(Clone)/membersPanel/muteIcon", student[2]);
                Assert.Contains("TeamGameChat(Clone)/membersPanel/videoOffIcon", student[2]);
                Assert.Contains("dummyCoachView(Clone)[1]/muteIcon", student[2]);
                Assert.Contains("membersHighlightPanel/dummyMemberView(Clone)/playerName  \"Arjun Mehta\"", student[2]);
            }
        }
    
        [Fact]
        public void ACoachAssignsATaskThatAStudentAnswersAndTheCoachEnds()
        {
            const string TaskWindow = "GameTableController/layer1/TeamGameChat/taskPanel/taskQuestionWindow";
            const string Editor = TaskWindow + "/questionHolder/CourseQuestionCreationWindow";
            const string Types = "PopupLayer/layer2/CourseQuestionTypePopup";
            const string Answer = TaskWindow + "/panelHolder/CourseAnswerWindow/windowHolder/YesNoAnswerWindow";
            const string Title = "type GameTableController/layer2/Board/puzzleDescriptionInput ";
            using (Programs programs = new Programs())
            {
                // The coach picks the second question type and tries to assign with an empty
                // title, which is refused. It then assigns a titled question with Yes as its
                // answer to all students, and waits 24 s. The student answers False and then True
                // within that time. The coach's first end request has no question selected and is
                // refused; the second selects the first entry and ends it.
                string[] outputs = together(programs,
                    Then(coachingList("coach@knights.test", "coach123"), Running, "wait 6", "call " + Panel + " OnAssignClick", "wait 1",
                        "call " + Editor + " OnQuestionTypeClick true", "wait 1", "show",
                        "call " + Types + "/BasePopupPrefab/popupView/qTypeList/qTypeView(Clone)[1] OnSelect", "call " + Types + " OnClickSave", "wait 0.5",
                        Title, "call " + Editor + " OnAssignClick", "wait 0.5", "show", CloseInformation,
                        Title + "Is the queen a major piece?", "call " + Editor + "/listHolder/YesNoQuestionWindow OnYesClick", "call " + Editor + " OnAssignClick", "wait 1",
                        "call PopupLayer/layer2/CourseAssignPopup OnSelectAllClick", "call PopupLayer/layer2/CourseAssignPopup OnAssignClick", "wait 24",
                        "call " + TaskWindow + " OnTaskEditButtonClick", "wait 1", "call PopupLayer/layer2/PGNListPopup OnEndTaskClick", "wait 0.5", "show", CloseInformation,
                        "call PopupLayer/layer2/PGNListPopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel/dynamicScrollPanel/pgnLinkPrefabReference_0 OnPGNSelect",
                        "call PopupLayer/layer2/PGNListPopup OnEndTaskClick", "wait 3", "show",
                        // the window shows a task in one of its two panels by turns: the call reaches the active one
                        "call " + TaskWindow + "/panelHolder/CompletedTaskPanel(Clone)/chatBox(Clone)/liveSolutionsPanel OnRankButtonClick",
                        "call " + TaskWindow + "/panelHolder/CompletedTaskPanel(Clone)[1]/chatBox(Clone)/liveSolutionsPanel OnRankButtonClick", "wait 1", "show"),
                    Then(coachingList("riya@knights.test", "student1"), Running, "wait 12", "show",
                        "call " + TaskWindow + "/questionListView/questionButtonList OnQuestionSelect", "wait 1", "call " + Answer + " OnOptionSelect False", "wait 0.5", "call " + Answer + " OnSubmitClick", "wait 1", "show", CloseInformation,
                        "call " + Answer + " OnOptionSelect True", "wait 0.5", "call " + Answer + " OnSubmitClick", "wait 24", "show"));
                string[] coach = Regex.Split(outputs[0], "--- screen ---"), student = Regex.Split(outputs[1], "--- screen ---");
                // The editor offers no Theory or Video in a coaching session
                Assert.Contains("qTypeView(Clone)[1]/description  \"Yes / No\"", coach[1]);
                Assert.DoesNotContain("description  \"Theory\"", coach[1]);
                Assert.DoesNotContain("description  \"Video\"", coach[1]);
                Assert.Contains("\"Please enter the Question Title.\"", coach[2]);
                Assert.Contains("questionTitle  \"1: Is the queen a major piece?\"", student[1]);
                Assert.Matches("timerText/countDownText  \"00:09:[0-5][0-9]\"", student[1]); // the task's 10 minutes running down
                // False against the Yes answer is the wrong try whose message is closed before she
                // submits True.
                Assert.Contains("\"You have given a wrong answer.\\n\\nTry Again!!\"", student[2]);
                Assert.Contains("\"Select at least one question to End.\"", coach[3]);
                // The coach's question list shows the solved count once the student's right answer
                // is in.
                Assert.Contains("taskQuestionWindow/questionListView/questionButtonList/scoreText  \"Solved : ", coach[4]);
                // Her score and its parts (one wrong try, in time), first in the ranking
                const string Ranked = "PuzzleParticipantsPopup(Clone)/BasePopupPrefab(Clone)/popupView/puzzleParticipantList/";
                Assert.Contains(Ranked + "rankText  \"1.\"", coach[5]);
                Assert.Contains(Ranked + "playerName  \"Riya Sharma\"", coach[5]);
                // Worked total: one variation at 10, one wrong try at -2 and a time score of 3
                // give 10 - 2 + 3 = 11.
                Assert.Contains(Ranked + "scoreHolder/totalScore  \"11\"", coach[5]);
                Assert.Contains(Ranked + "scoreHolder/variationCount  \"( 1 * 10 )\"", coach[5]);
                Assert.Contains(Ranked + "scoreHolder/wrongAttemptCount  \"( 1 * -2 )\"", coach[5]);
                Assert.Contains(Ranked + "scoreHolder/timeScore  \"3\"", coach[5]);
                // The ended task's discussion at the student's table
                Assert.Contains("taskQuestionWindow/panelHolder/CompletedTaskPanel(Clone)/chatBox(Clone)", student[3]);
            }
        }
    
        /// <summary>A logged-in player speaking the wire format to the server stand-in, where its own screen is not the job.</summary>
        internal sealed class Player : System.IDisposable
        {
            /// <summary>
            /// received keeps every parsed message in arrival order; the reader thread adds to it
            /// and Got reads it, both under a lock on the list.
            /// </summary>
            readonly TcpClient client;
            readonly StreamWriter writer;
            readonly List<JObject> received = new List<JObject>();

            public Player(Programs programs, string email, string password)
            {
                // The port comes from the programs' settings text; without a "port=" entry the
                // group is empty and int.Parse throws, so no player can be built.
                int port = int.Parse(Regex.Match(programs.Settings, "port=(\\d+)").Groups[1].Value);
                client = new TcpClient("127.0.0.1", port);
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                StreamReader reader = new StreamReader(client.GetStream());
                // One JSON object per line; the thread ends quietly on the IO or disposal error
                // that Dispose causes, and as a background thread it never keeps the test process
                // alive.
                new Thread(() => { try { string line; while ((line = reader.ReadLine()) != null) lock (received) received.Add(JObject.Parse(line)); } catch (System.Exception e) when (e is IOException || e is System.ObjectDisposedException) { } }) { IsBackground = true }.Start();
                // The password is sent as its MD5 hash; the constructor returns only once 1100011
                // has arrived, so every new Player is past this exchange.
                Send(new JObject { ["messageId"] = 1100001, ["email"] = email, ["mobile"] = "", ["password"] = server::ServerStandIn.State.MD5Hash(password), ["isLogin"] = true });
                Wait(1100011);
            }

            /// <summary>
            /// Compact formatting keeps each message on one line to match the line-by-line reading,
            /// and AutoFlush sends it at once.
            /// </summary>
            public void Send(JObject message) { writer.Write(message.ToString(Newtonsoft.Json.Formatting.None) + "\n"); }

            /// <summary>The messages of this id so far, after waiting a little for one.</summary>
            public List<JObject> Wait(int messageId, int count = 1)
            {
                // Returns every matching message so far, which can be more than count.
                Programs.Until(() => Got(messageId).Count >= count);
                return Got(messageId);
            }

            /// <summary>
            /// A message without messageId casts to null and never matches; the result is a copy,
            /// so later arrivals don't change a list already returned.
            /// </summary>
            public List<JObject> Got(int messageId) { lock (received) return received.Where(m => (int?)m["messageId"] == messageId).ToList(); }

            public void Dispose() { client.Dispose(); }
        }

        [Fact]
        public void AStudentPicksAFurtherTaskAfterAskingAndSeesTheCoachEndTheSession()
        {
            const string Buttons = "GameTableController/layer1/TeamGameChat/taskPanel/taskQuestionWindow/questionListView/questionButtonList";
            using (Programs programs = new Programs())
            using (Player coach = new Player(programs, "coach@knights.test", "coach123"))
            {
                // The coach joins session 901 over the socket and is at the table before Riya's
                // client starts.
                coach.Send(new JObject { ["messageId"] = 1800052, ["coachingID"] = 901 });
                coach.Wait(1800013);
                Process riya = programs.Launch(programs.Device(), Then(coachingList("riya@knights.test", "student1"), Running, "wait 8",
                    "call " + Buttons + "(Clone) OnQuestionSelect", "wait 1", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 5", "show"));
                Thread.Sleep(5000);
                // Two 1800052 entries in the server's console are the coach's and Riya's, so the
                // tasks go out only once she is at the table, with 3 s more for her screen.
                Until(() => Regex.Matches(programs.ServerConsole, "<- 1800052").Count >= 2); // riya at the table
                Thread.Sleep(3000);
                // Two tasks: her table opens the first on its own; the second waits for her to pick it
                coach.Send(new JObject { ["messageId"] = 1800031, ["coachingID"] = 901, ["taskList"] = new JArray(task("One"), task("Two")) });
                // Both tasks must bring back 1800039 before the coach sends 1800056, whose result
                // is the last screen of Riya's run.
                coach.Wait(1800039, 2);
                coach.Send(new JObject { ["messageId"] = 1800056, ["coachingID"] = 901 });
                string[] screens = Regex.Split(Finish(riya), "--- screen ---");
                Assert.Contains("headerText  \"Pick the Question?\"", screens[1]);
                Assert.Contains("questionButtonList(Clone)/pickButton", screens[1]);
                Assert.Contains("messageText  \"Vikram Rao has ended the coaching session.\"", screens[2]);
            }
        }

        /// <summary>
        /// Builds one task of type 2 on an empty board, assigned only to player 1002 with "Y" as
        /// its only answer; 1002 is the id that the last test finds among the submitted players.
        /// </summary>
        static JObject task(string title) { return new JObject { ["title"] = title, ["type"] = 2, ["fen"] = "8/8/8/8/8/8/8/8 w - - 0 1", ["assignedUsers"] = new JArray(1002), ["answerList"] = new JArray(new JObject { ["moveNames"] = "Y" }) }; }

        [Fact]
        public void SessionsKeepTheirStatusRangeAndTaskNumbersAndRelayOnlyTheControllingCoachWithinTheSession()
        {
            using (Programs programs = new Programs())
            using (Player coach = new Player(programs, "coach@knights.test", "coach123"))
            using (Player riya = new Player(programs, "riya@knights.test", "student1"))
            using (Player kabir = new Player(programs, "kabir@knights.test", "student1"))
            {
                // Status from the times; the dates bound only the completed ones
                coach.Send(new JObject { ["messageId"] = 1800002, ["startDate"] = "2000-01-01 00:00:00.0", ["endDate"] = "2099-01-01 00:00:00.0" });
                coach.Send(new JObject { ["messageId"] = 1800002, ["startDate"] = "2000-01-01 00:00:00.0", ["endDate"] = "2000-01-02 00:00:00.0" });
                // The assertions assume the two replies come back in send order: first the wide
                // range, then the range ending in 2000.
                List<JObject> lists = coach.Wait(1800003, 2);
                Assert.Equal(new[] { 1, 0, 2 }, lists[0]["itemList"].Select(i => (int)i["status"]));
                Assert.Equal(new[] { 901L, 902L }, lists[1]["itemList"].Select(i => (long)i["coachingID"]));

                // Only members join; a student's board change is not relayed, the controlling coach's is, to the table only
                coach.Send(new JObject { ["messageId"] = 1800052, ["coachingID"] = 901 });
                riya.Send(new JObject { ["messageId"] = 1800052, ["coachingID"] = 901 });
                kabir.Send(new JObject { ["messageId"] = 1800052, ["coachingID"] = 901 });
                // Only Riya's reply is awaited; the checks on the coach and Kabir use Got without
                // waiting, so they rely on the time spent in the awaits before them.
                riya.Wait(1800013);
                riya.Send(new JObject { ["messageId"] = 1800014, ["coachingID"] = 901, ["fen"] = "8/8/8/8/8/8/8/K6k w - - 0 1" });
                coach.Send(new JObject { ["messageId"] = 1800014, ["coachingID"] = 901, ["fen"] = "8/8/8/8/8/8/8/k6K w - - 0 1" });
                // Riya receives the coach's position, not her own, and exactly one relay of it.
                Assert.Equal("8/8/8/8/8/8/8/k6K w - - 0 1", (string)riya.Wait(1800014).Single()["fen"]);
                // The sender gets no echo of its own board change.
                Assert.Empty(coach.Got(1800014));
                Assert.Empty(kabir.Got(1800013));
                Assert.Empty(kabir.Got(1800014));

                // Tasks are numbered after the session's last, to the coaches and assignees; an ended one comes back as its discussion
                coach.Send(new JObject { ["messageId"] = 1800031, ["coachingID"] = 901, ["taskList"] = new JArray(task("One"), task("Two")) });
                coach.Send(new JObject { ["messageId"] = 1800032, ["coachingID"] = 901, ["taskList"] = new JArray(task("Three")) });
                // Each Wait returns once its id has arrived, and the concatenation keeps the first
                // batch before the second.
                List<JObject> tasks = riya.Wait(1800031).Concat(riya.Wait(1800032)).ToList();
                // Numbering continues across both messages: the single task in the second batch
                // gets 3, after the two tasks numbered 1 and 2 from the first.
                Assert.Equal(new[] { 1, 2, 3 }, tasks.SelectMany(t => t["taskList"]).Select(t => (int)t["taskID"]));
                riya.Send(new JObject { ["messageId"] = 1800039, ["coachingID"] = 901, ["taskID"] = 2 });
                riya.Send(new JObject { ["messageId"] = 1800034, ["coachingID"] = 901, ["taskID"] = 2, ["tryingAnswer"] = new JObject { ["moveNames"] = "N" } });
                riya.Send(new JObject { ["messageId"] = 1800036, ["coachingID"] = 901, ["taskID"] = 2, ["answer"] = new JArray(new JObject { ["moveNames"] = "Y" }) });
                // "N" does not match the task's "Y", so this try is reported invalid and is the
                // wrong attempt the discussion lists later.
                Assert.False((bool)riya.Wait(1800035).Single()["isValid"]);
                riya.Wait(1800038);
                // Only task 2 is ended; its discussion goes to both the assignee and the coach,
                // once each.
                coach.Send(new JObject { ["messageId"] = 1800040, ["coachingID"] = 901, ["taskIDList"] = new JArray(2), ["endType"] = 3 });
                JObject discussion = (JObject)riya.Wait(1800041).Single()["taskList"].Single();
                Assert.Equal(2, (int)discussion["task"]["taskID"]);
                Assert.Equal(3, (int)discussion["participants"].Single()["status"]);
                Assert.Equal("N", (string)discussion["participants"].Single()["wrongAttempts"].Single()["moveNames"]);
                Assert.Equal(new[] { 1002L }, discussion["submittedAnswers"].Single()["submittedPlayers"].Select(p => (long)p));
                Assert.Single(coach.Wait(1800041));
            }
        }
    }
}
