/*
 * End-to-end xUnit tests that drive the chess app's course database through scripted command lists
 * (call, type, click, wait, show), run them on a device through Programs, split the printed output
 * into shown screens and check text in them. Coach, NewFolder and Create assemble the scripts, and
 * Then from Programs chains lists so that one run can cover a whole flow. Several tests run a
 * second script on a fresh device in the same Programs instance, so a folder, question or answer
 * saved in the first run must be visible in the second. The second class works in process: it
 * feeds a structure message straight into the app's parser and reads the screen through
 * AppFixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Messages;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>
    /// Every test opens its own Programs in a using block, so whatever one test saves is only seen
    /// by later runs inside that same block.
    /// </summary>
    public class CourseJobsTests
    {
        /// <summary>
        /// Object paths in the scene. Rows ends with a slash so a row name such as folderList or
        /// fileList can be appended directly; the first row of a kind is plain, the next "(Clone)"
        /// and later ones "(Clone)[n]".
        /// </summary>
        const string List = "PopupLayer/layer2/CourseListPopup";
        const string Rows = List + "/BasePopupPrefab/popupView/";
        const string Questions = "PopupLayer/layer2/PGNListPopup";
        /// <summary>
        /// Prefix of one question row in the question list; the zero-based question index is
        /// appended, so Question + "1" is the second question.
        /// </summary>
        const string Question = Questions + "/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel/dynamicScrollPanel/pgnLinkPrefabReference_";
        const string Input = "PopupLayer/layer2/InputPopup";
        const string Settings = "PopupLayer/layer2/CourseFolderSettingsPanel/BasePopupPrefab/popupView/settingsPanel";
        /// <summary>
        /// Two commands in one string separated by a newline: it dismisses the information popup
        /// and gives it half a second, and it can stand as a single element in any command list.
        /// </summary>
        const string CloseInformation = "call PopupLayer/layer2/InformationPopup OnButtonClick\nwait 0.5";

        /// <summary>The coach's commands after opening the course database; each part a command or a list of them.</summary>
        static string[] Coach(params object[] parts)
        {
            // Each part is either a string[] that gets spread in place or a single string; any
            // other type throws InvalidCastException in the cast. The course-list click and
            // one-second wait run right after logging in, so every step passed in acts on the open
            // course database.
            return Then(LogIn("coach@knights.test", "coach123"), new[] { "call LobbyController/layer2/Player_buttons OnCourseClick", "wait 1" }
                .Concat(parts.SelectMany(p => p as string[] ?? new[] { (string)p })).ToArray());
        }

        /// <summary>
        /// Steps for one folder in the folder currently listed: open the name input, type the name,
        /// confirm, then wait half a second for the list to refresh.
        /// </summary>
        static string[] NewFolder(string name)
        {
            return new[] { "call " + List + " OnNewFolderClick", "wait 0.3", "type " + Input + "/BasePopupPrefab/popupView/input " + name, "call " + Input + " OnButtonClick", "wait 0.5" };
        }

        /// <summary>
        /// Regex.Split also returns the text printed before the first marker as element 0, which is
        /// why the tests read the first shown screen from index 1, the second from index 2, and so
        /// on.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        [Fact]
        public void BrowsingTheDatabaseShowsFoldersFilesAndAFilesQuestions()
        {
            using (Programs programs = new Programs())
            {
                // Clicking folderList twice goes into the first root folder and then its first
                // subfolder; Back climbs one level, so screen 3 shows the root folder again; the
                // last clicks open its first file's question list.
                string[] screens = Screens(programs.Run(programs.Device(), Coach("show",
                    "call " + Rows + "folderList ClickedOnMe", "call " + Rows + "folderList ClickedOnMe", "wait 0.3", "show",
                    "call " + List + " OnBackClick", "wait 0.3", "show",
                    "call " + Rows + "folderList ClickedOnMe", "call " + Rows + "fileList ClickedOnMe", "wait 1", "show")));
                Assert.Contains("headerText  \"My Database\"", screens[1]);
                Assert.Contains("folderList/nameText  \"Knights Courses\"", screens[1]);
                Assert.Contains("folderList/questionCountText  \"Total : 13\"", screens[1]);
                // The path line links every level above the current one and leaves the current
                // level plain, so only Knights Courses carries a link.
                Assert.Contains("pathList  \"/<link=\"0\"> Knights Courses </link>/ Beginners\"", screens[2]);
                Assert.Contains("fileList/nameText  \"First Steps\"", screens[2]);
                Assert.Contains("headerText  \"Knights Courses\"", screens[3]);
                Assert.Contains("courseQuestionText  \"<b>Question - 1 :</b> The centre\\n\\n<b>Hint :</b> Read it twice\"", screens[4]);
                Assert.Contains("Reference_0/eventName  \"Theory\"", screens[4]);
                Assert.Contains("Reference_0/eventDate  \"Easy Difficulty\"", screens[4]);
                Assert.Contains("Reference_0/assignedText  \"<b>Assigned to :</b>  Evening Batch\"", screens[4]);
                Assert.Contains("Reference_3/eventName  \"Multiple Choice\"", screens[4]);
                // Eight seeded questions fit on one page, hence "1-8 of 8".
                Assert.Contains("rangeText  \"1-8 of 8\"", screens[4]);
            }
        }

        [Fact]
        public void AddingAFolderNeedsANewNameAndKeepsTheFolder()
        {
            using (Programs programs = new Programs())
            {
                // Three attempts through the same input popup: an empty name, a name that differs
                // from an existing folder only in case, and a new name.
                string[] screens = Screens(programs.Run(programs.Device(), Coach(
                    "call " + List + " OnPlusButtonClick", "wait 0.5", "call PopupLayer/layer2/NewFileMenuPopup OnNewFolderButton", "wait 0.3",
                    "call " + Input + " OnButtonClick", "wait 0.2", "show",
                    "type " + Input + "/BasePopupPrefab/popupView/input knights courses", "call " + Input + " OnButtonClick", "wait 0.5", "show", CloseInformation,
                    "type " + Input + "/BasePopupPrefab/popupView/input Endgames", "call " + Input + " OnButtonClick", "wait 1", "show")));
                Assert.Contains("Toast/messageText  \"Enter the New Folder Name\"", screens[1]);
                Assert.Contains("headerText  \"Name Exists\"", screens[2]);
                // The message repeats the stored name rather than the typed lowercase one, so the
                // clash is matched without regard to case.
                Assert.Contains("\"'Knights Courses' already exists. Please enter a different name.\"", screens[2]);
                Assert.Contains("folderList/nameText  \"Endgames\"", screens[3]);
                // Endgames sorts before Knights Courses, so it takes the plain folderList row and
                // the existing folder moves to the first clone.
                Assert.Contains("folderList(Clone)/nameText  \"Knights Courses\"", screens[3]);

                // A second run on a fresh device proves the new folder was saved and not only
                // drawn on screen.
                string again = LastScreen(programs.Run(programs.Device(), Coach("show")));
                Assert.Contains("folderList/nameText  \"Endgames\"", again);
            }
        }

        [Fact]
        public void RenamingMovingAndDeletingFoldersKeepTheirContents()
        {
            using (Programs programs = new Programs())
            {
                // Root rows by name: Endgames, Knights Courses, Tactics; Tactics holds Forks
                string[] screens = Screens(programs.Run(programs.Device(), Coach(NewFolder("Endgames"), NewFolder("Tactics"),
                    "call " + Rows + "folderList(Clone)[1] ClickedOnMe", "wait 0.3", NewFolder("Forks"), "call " + List + " OnBackClick", "wait 0.3",
                    "call " + Rows + "folderList OnSettingsClick", "wait 0.3",
                    "type " + Settings + "/courseName Rook Endgames", "call " + Settings + " OnEditEnd", "wait 0.5",
                    "call PopupLayer/layer2/CourseFolderSettingsPanel hidePopup", "wait 0.3", "show",
                    "call " + Rows + "folderList(Clone)[1] OnSettingsClick", "wait 0.3", "call " + Settings + " OnMoveClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/MoveCourseListNodePopup/BasePopupPrefab/popupView/folderList(Clone) ClickedOnMe", "wait 0.3",
                    "call PopupLayer/layer2/MoveCourseListNodePopup OnSaveHereClick", "wait 1", "show",
                    "call " + Rows + "folderList ClickedOnMe", "wait 0.3", "show")));
                Assert.Contains("folderList(Clone)/nameText  \"Rook Endgames\"", screens[1]); // renamed, it takes its place by name after Knights Courses
                Assert.Contains("MoveCourseListNodePopup(Clone)/BasePopupPrefab(Clone)/popupView/folderList(Clone)/nameText  \"Rook Endgames\"", screens[2]);
                // The move popup offers only the other two root folders: Tactics, the folder being
                // moved, is left out, so there is no second clone row.
                Assert.DoesNotContain("MoveCourseListNodePopup(Clone)/BasePopupPrefab(Clone)/popupView/folderList(Clone)[1]", screens[2]);
                // After the save the list shows the destination folder, Rook Endgames, with
                // Tactics now inside it.
                Assert.Contains("pathList  \"/ Rook Endgames\"", screens[3]);
                Assert.Contains("folderList/nameText  \"Tactics\"", screens[3]);
                Assert.Contains("pathList  \"/<link=\"1\"> Rook Endgames </link>/ Tactics\"", screens[4]);
                Assert.Contains("folderList/nameText  \"Forks\"", screens[4]);

                // The server re-pathed Forks with its folder; a folder of the same name is in the way of moving a new Forks there; delete asks first
                screens = Screens(programs.Run(programs.Device(), Coach("call " + Rows + "folderList(Clone) ClickedOnMe", "call " + Rows + "folderList ClickedOnMe", "wait 0.3", "show",
                    "call " + List + " OnBackClick", "call " + List + " OnBackClick", "wait 0.3", NewFolder("Forks"), "call " + Rows + "folderList OnSettingsClick", "wait 0.3", "call " + Settings + " OnMoveClick", "wait 0.5",
                    "call PopupLayer/layer2/MoveCourseListNodePopup/BasePopupPrefab/popupView/folderList(Clone) ClickedOnMe",
                    "call PopupLayer/layer2/MoveCourseListNodePopup/BasePopupPrefab/popupView/folderList ClickedOnMe", "wait 0.3",
                    "call PopupLayer/layer2/MoveCourseListNodePopup OnSaveHereClick", "wait 0.5", "show", CloseInformation,
                    "call PopupLayer/layer2/MoveCourseListNodePopup hidePopup", "call PopupLayer/layer2/CourseFolderSettingsPanel hidePopup", "wait 0.5",
                    "call " + Rows + "folderList(Clone)[1] OnSettingsClick", "wait 0.3", "call " + Settings + " OnDeleteClick", "wait 0.3", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show")));
                Assert.Contains("folderList/nameText  \"Forks\"", screens[1]);
                Assert.Contains("\"'Forks' already exists. Please enter a different name.\"", screens[2]);
                Assert.Contains("headerText  \"Are you sure\"", screens[3]);
                // Deleting Rook Endgames also removes Tactics and Forks under it, so neither its
                // name nor the moved path appears afterwards.
                Assert.DoesNotContain("Rook Endgames", screens[4]);
                Assert.Contains("folderList(Clone)/nameText  \"Knights Courses\"", screens[4]);
            }
        }

        /// <summary>
        /// Two complete games in PGN form, each with tag pairs, a blank line, then movetext ending
        /// in its result; loading this file must give one question per game.
        /// </summary>
        const string TwoGames = "[Event \"Club Championship\"]\n[White \"Rao, Vikram\"]\n[Black \"Sharma, Riya\"]\n[Result \"1-0\"]\n\n"
            + "1. e4 e5 2. Nf3 Nc6 3. Bc4 Bc5 4. c3 Nf6 5. d4 exd4 6. cxd4 Bb4+ 7. Nc3 Nxe4 8. O-O Bxc3 9. d5 Bf6 10. Re1 Ne7 1-0\n\n"
            + "[Event \"Club Championship\"]\n[White \"Mehta, Arjun\"]\n[Black \"Rao, Vikram\"]\n[Result \"0-1\"]\n\n"
            + "1. d4 d5 2. c4 e6 3. Nc3 Nf6 4. Bg5 Be7 5. e3 O-O 6. Nf3 h6 7. Bh4 b6 8. cxd5 Nxd5 0-1\n";

        [Fact]
        public void LoadingAPgnGivesAQuestionPerGameThatSaveInANewFile()
        {
            // A unique file name in the temp folder keeps parallel runs apart; its name without
            // extension also appears in every question title checked below.
            string pgn = Path.Combine(Path.GetTempPath(), "club-" + Guid.NewGuid().ToString("N") + ".pgn");
            File.WriteAllText(pgn, TwoGames);
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", pgn); // the file dialog's stand-in answers with it
            try
            {
                using (Programs programs = new Programs())
                {
                    // After loading, the first select-all followed by save reports that no games
                    // are selected (screen 2), so the second select-all is the one that selects
                    // both games before the save.
                    string[] screens = Screens(programs.Run(programs.Device(), Coach("call " + List + " OnUploadPGNClick", "wait 2", "show",
                        "call " + Questions + " OnSelectAllClick", "call " + Questions + " OnSaveClick", "wait 0.5", "show", CloseInformation,
                        "call " + Questions + " OnSelectAllClick", "call " + Questions + " OnSaveClick", "wait 0.5",
                        "call " + Rows + "folderList ClickedOnMe", "call " + Rows + "folderList ClickedOnMe", "wait 0.3", "call " + List + " OnSaveHereClick", "wait 0.3",
                        "type " + Input + "/BasePopupPrefab/popupView/input Club Games", "call " + Input + " OnButtonClick", "wait 2", "show", CloseInformation,
                        "call " + Rows + "fileList ClickedOnMe", "wait 1", "call " + Questions + " OnSelectAllClick", "call " + Questions + " OnShareClick", "wait 0.3", "show", CloseInformation,
                        "call " + Question + "1 OnPGNSelect", "call " + Questions + " OnDeleteClick", "wait 0.3", "show",
                        "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 1", "show")));
                    // Loaded but unsaved questions are numbered from 0 here, while the same game
                    // is numbered 1 once saved, as screen 6 checks.
                    Assert.Contains("Reference_0/courseQuestionText  \"<b>Question - 0 :</b> " + Path.GetFileNameWithoutExtension(pgn) + " : Rao, Vikram vs Sharma, Riya\"", screens[1]);
                    Assert.Contains("Reference_1/eventName  \"Game\"", screens[1]);
                    Assert.Contains("rangeText  \"1-2 of 2\"", screens[1]);
                    Assert.Contains("headerText  \"No Games Selected\"", screens[2]);
                    Assert.Contains("messageText  \"Data Saved Successfully.\"", screens[3]);
                    Assert.Contains("fileList/nameText  \"Club Games\"", screens[3]);
                    Assert.Contains("fileList/questionCountText  \"Total : 2\"", screens[3]);
                    Assert.Contains("messageText  \"Select at least one question to Assign.\"", screens[4]);
                    Assert.Contains("headerText  \"Delete Questions?\"", screens[5]);
                    Assert.Contains("rangeText  \"1-1 of 1\"", screens[6]);
                    Assert.Contains("Reference_0/courseQuestionText  \"<b>Question - 1 :</b> " + Path.GetFileNameWithoutExtension(pgn) + " : Rao, Vikram vs Sharma, Riya", screens[6]);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so neither the environment variable nor the
                // temp file leaks into other tests.
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                File.Delete(pgn);
            }
        }
        [Fact]
        public void AssigningAFolderOrSelectedQuestionsToABatchAndBack()
        {
            using (Programs programs = new Programs())
            {
                // The second row in the assign popup's batch list, the Evening Batch.
                string batch = "PopupLayer/layer2/CourseAssignPopup/BasePopupPrefab/popupView/batchesList/dynamicScrolLView/itemPrototype_1";
                string[] screens = Screens(programs.Run(programs.Device(), Coach("call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + Rows + "folderList OnSettingsClick", "wait 0.5", "show",
                    "call " + batch + " OnRowClick true", "wait 0.5", "show", "call " + batch + " OnRowClick true", "wait 0.5", "show",
                    "call PopupLayer/layer2/CourseAssignPopup hidePopup", "wait 0.5", "call " + Rows + "folderList ClickedOnMe", "call " + Rows + "fileList ClickedOnMe", "wait 1", "show",
                    "call " + Question + "1 OnPGNSelect", "call " + Question + "2 OnPGNSelect", "call " + Question + "3 OnPGNSelect", "call " + Question + "4 OnPGNSelect",
                    "call " + Question + "5 OnPGNSelect", "call " + Question + "6 OnPGNSelect", "call " + Question + "7 OnPGNSelect",
                    "call " + Questions + " OnShareClick", "wait 0.5", "call " + batch + " OnRowClick true", "wait 1", "show")));
                Assert.Contains("settingsPanel/courseName  [input \"Beginners\"]", screens[1]);
                Assert.Contains("itemPrototype_1/groupName  \"Evening Batch\"", screens[1]);
                Assert.Contains("Toast/messageText  \"Assigned Successfully\"", screens[2]);
                Assert.Contains("Toast/messageText  \"Unassigned from the batch\"", screens[3]);
                Assert.Contains("Reference_0/assignedText  \"<b>Assigned to :</b>\"", screens[4]);
                Assert.Contains("selectedQuestionsText  \"<b>Selected Questions :</b>\\n1: The centre\"", screens[5]);
                Assert.Contains("Reference_0/assignedText  \"<b>Assigned to :</b>  Evening Batch\"", screens[5]);
                Assert.Contains("Reference_1/assignedText  \"<b>Assigned to :</b>\"", screens[5]);
            }
        }

        /// <summary>
        /// Prefixes for a row of the student's homework list, with its zero-based index appended,
        /// and for the answer windows on the game table.
        /// </summary>
        const string Homework = "PopupLayer/layer2/HomeWorkPopup/BasePopupPrefab/popupView/dynamicScrollView/itemProtoype_";
        const string Answer = "GameTableController/layer2/CourseAnswerWindow/windowHolder/";

        [Fact]
        public void AStudentGetsTheHomeworkListAndAnswersQuestions()
        {
            using (Programs programs = new Programs())
            {
                // A student's login opens straight onto the course list, so no course click is
                // needed before the first show.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "show",
                    "call " + Rows + "folderList ClickedOnMe", "wait 0.3", "show", "call " + Rows + "fileList ClickedOnMe", "wait 1", "show",
                    "call " + Homework + "2 OnSolveClick", "wait 3", "show", "call " + Answer + "YesNoAnswerWindow OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    "call " + Answer + "YesNoAnswerWindow OnOptionSelect True", "wait 0.3", "call " + Answer + "YesNoAnswerWindow OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    "call " + Answer + "YesNoAnswerWindow OnOptionSelect False", "wait 0.3", "call " + Answer + "YesNoAnswerWindow OnSubmitClick", "wait 1", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 3", "call " + Homework + "3 OnSolveClick", "wait 3",
                    "call " + Answer + "MultipleChoiceAnswerWindow/answerInput(Clone) OnSelectButtonClick", "call " + Answer + "MultipleChoiceAnswerWindow OnSubmitClick", "wait 1",
                    "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 3", "show",
                    "call " + Homework + "7 OnSolveClick", "wait 3", "type " + Answer + "RelativeValueAnswerWindow/whiteValue 38", "call " + Answer + "RelativeValueAnswerWindow OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    "type " + Answer + "RelativeValueAnswerWindow/blackValue 39", "call " + Answer + "RelativeValueAnswerWindow OnAnswerInput", "call " + Answer + "RelativeValueAnswerWindow OnSubmitClick", "wait 0.3", "show")));
                Assert.Contains("headerText  \"My Course\"", screens[1]);
                // None of the folder's twelve questions answered yet.
                Assert.Contains("folderList/questionCountText  \"0 / 12\"", screens[1]);
                Assert.Contains("fileList(Clone)/nameText  \"Openings\"", screens[2]);
                Assert.Contains("fileList(Clone)/lockIcon", screens[2]);
                Assert.Contains("itemProtoype_0/solveButtonText  \"Read\"", screens[3]);
                Assert.Contains("itemProtoype_1/solveButtonText  \"Play\"", screens[3]);
                Assert.Contains("itemProtoype_2/questionNumber  \"Q3:\"", screens[3]);
                Assert.Contains("itemProtoype_2/scoreHeader  \"Assigned\"", screens[3]);
                Assert.Contains("puzzleQuestionText  \"3: Can the king castle through check?\"", screens[4]);
                Assert.Contains("messageText  \"Please select an Answer.\"", screens[5]);
                Assert.Contains("messageText  \"You have given a wrong answer.\\n\\nTry Again!!\"", screens[6]);
                Assert.Contains("messageText  \"Your answer has been submitted.\"", screens[7]);
                Assert.Contains("customYesText  \"Solve Next\"", screens[7]);
                // Back in the list: the two answered carry their score: 10 an answer, -2 a wrong try, +5 for picking within a minute
                Assert.Contains("itemProtoype_2/scoreValue  \"13\"", screens[8]);
                Assert.Contains("itemProtoype_3/scoreValue  \"15\"", screens[8]);
                Assert.Contains("itemProtoype_3/rightMark", screens[8]);
                Assert.Contains("messageText  \"Please enter Black's Value.\"", screens[9]);
                Assert.Contains("messageText  \"Invalid White's Value.\\n\\nTry Again!!\"", screens[10]);
            }
        }

        /// <summary>
        /// Message prefix of an information popup, and the No click that closes the Solve Next
        /// confirmation and returns to the homework list.
        /// </summary>
        const string Information = "popupView/messageText  ";
        const string End = "call PopupLayer/layer2/ConfirmationPopup OnNoClick";

        [Fact]
        public void AStudentIdentifiesAChessmanMarksSquaresAndWritesANotation()
        {
            using (Programs programs = new Programs())
            {
                string identify = Answer + "IdentifyChessmenAnswerWindow", mark = Answer + "MarkOnTheBoardAnswerWindow", notation = Answer + "WriteBoardNotationAnswerWindow";
                string square = "click GameTableController/layer2/Board/squaresHolder/Square"; // a1 = 0, h8 = 63
                // The first submit in each answer window is blank and checks the prompt; the
                // information popup is closed before the real answer is given.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + Rows + "fileList ClickedOnMe", "wait 1", "call " + Homework + "6 OnSolveClick", "wait 3", "call " + identify + " OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    "call " + identify + "/pieceNameListHolder/buttonList(Clone) OnNotationSelect", "call " + identify + "/pieceRepresentationListHolder/buttonList(Clone) OnNotationSelect",
                    "call " + identify + "/pieceValueListHolder/buttonList(Clone)[1] OnNotationSelect", "wait 0.5", "call " + identify + " OnSubmitClick", "wait 1", "show", End, "wait 3",
                    "call " + Homework + "5 OnSolveClick", "wait 3", "call " + mark + " OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    square + "[27]", square + "[28]", square + "[44]", "wait 0.5", "call " + mark + " OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    square + "[44]", square + "[35]", square + "[36]", "wait 0.5", "call " + mark + " OnSubmitClick", "wait 1", End, "wait 3",
                    "call " + Homework + "4 OnSolveClick", "wait 3", "call " + notation + "/filesButtonHolder/buttonList(Clone)[3] OnNotationSelect",
                    "call " + notation + "/ranksButtonHolder/buttonList(Clone) OnNotationSelect", "wait 0.5", "call " + notation + " OnSubmitClick", "wait 0.3", "show", CloseInformation,
                    "call " + notation + "/notationAnswerHolder/notationAnswerList OnBackDeleteClick", "call " + notation + "/ranksButtonHolder/buttonList OnNotationSelect", "wait 0.5",
                    "call " + notation + " OnSubmitClick", "wait 1", End, "wait 3", "show")));
                Assert.Contains(Information + "\"Please select the Chessmen Name.\"", screens[1]);
                Assert.Contains("messageText  \"Your answer has been submitted.\"", screens[2]);
                Assert.Contains(Information + "\"Please select the answer squares.\"", screens[3]);
                Assert.Contains(Information + "\"You have given a wrong answer.\\n\\nTry Again!!\"", screens[4]);
                Assert.Contains("notationAnswerList/notationText  \"e2\"", screens[5]);
                Assert.Contains(Information + "\"You have given a wrong answer.\\n\\nTry Again!!\"", screens[5]);
                // Picks on their way to the answer are no wrong tries; a wrong square or notation is one (-2)
                Assert.Contains("itemProtoype_6/scoreValue  \"15\"", screens[6]);
                Assert.Contains("itemProtoype_5/scoreValue  \"13\"", screens[6]);
                Assert.Contains("itemProtoype_4/scoreValue  \"13\"", screens[6]);
            }
        }

        [Fact]
        public void AStudentSolvesAPuzzleReplaysAGamePlaysItsMoveAndAnalyzesAnother()
        {
            using (Programs programs = new Programs())
            {
                string puzzle = Answer + "PuzzleAnswerWindow/puzzleSolver", game = Answer + "GameAnswerWindow";
                // One move as two calls: a press on the piece with the given index, then a click
                // on the target square, with a pause long enough for the board to update after
                // each.
                Func<int, int, string[]> move = (piece, square) => new[] { "call GameTableController/layer2/Board/pawnsLayer/SinglePawn[" + piece + "] ProcessMouseDown", "wait 0.3",
                    "call GameTableController/layer2/Board/squaresHolder/Square[" + square + "] ProcessPointerClick", "wait 1.5" }; // pieces in FEN order, a1 = 0
                // Then nests so the move steps sit between the plain command arrays, giving one
                // flat script in order; the second file row opens here, not the first.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), Then(new[] { "call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + Rows + "fileList(Clone)[1] ClickedOnMe", "wait 1", "call " + Homework + "0 OnSolveClick", "wait 3", "call " + puzzle + " OnSubmitClick", "wait 0.3", "show", CloseInformation },
                    Then(move(16, 36), Then(new[] { "call " + puzzle + " OnSubmitClick", "wait 0.3", "show", CloseInformation, "call " + puzzle + "/variationParent/PuzzleVariationPanel OnDeleteClick", "wait 1" },
                    Then(move(16, 53), Then(new[] { "call " + puzzle + " OnSubmitClick", "wait 1", End, "wait 3",
                    "call " + Homework + "1 OnSolveClick", "wait 3", "call " + game + "/pgnHolder OnLeftArrowClick", "wait 0.5", "call " + game + "/pgnHolder OnLeftArrowClick", "wait 0.5",
                    "call " + game + "/pgnHolder OnRightArrowClick", "wait 1", "show", "call " + game + " OnSubmitClick", "wait 1", End, "wait 3",
                    "call " + Homework + "2 OnSolveClick", "wait 3", "call " + game + "/puzzleSolver/variationParent/PuzzleVariationPanel OnEditClick", "wait 0.5" },
                    Then(move(30, 26), Then(new[] { "show", "call " + game + "/puzzleSolver OnSubmitClick", "wait 1", End, "wait 3",
                    "call " + Homework + "3 OnSolveClick", "wait 3", "click " + game + "/pgnHolder/pgnText", "wait 1" }, // the analysis move under the finger
                    Then(move(7, 40), "show", "call " + game + "/puzzleSolver OnSubmitClick", "wait 1", CloseInformation, "wait 3", "show")))))))))));
                Assert.Contains(Information + "\"Please provide solution for the puzzle\"", screens[1]);
                Assert.Contains(Information + "\"The given answer is Invalid.\\nPlease either DELETE V-1 or CORRECT it.\"", screens[2]);
                Assert.Contains("pgnHolder/pgnText  \"<color=#BBBBBB>", screens[3]);
                Assert.Contains("<color=#FFFFFF><b><size=27>3. Bc4</size></b></color>", screens[3]); // two moves back and one forward, replayed
                Assert.DoesNotContain("New Variation?", screens[3]);
                Assert.Contains("PuzzleVariationPanel(Clone)/whiteNotationText  \"1. Bc4\\n\"", screens[4]);
                Assert.Contains("<size=27>3. Bb5</size>", screens[5]); // the game's analysis move, Black's reply to it as the answer
                Assert.Contains("PuzzleVariationPanel(Clone)/blackNotationText  \"a6\\n\"", screens[5]);
                // the last of the file: "Finish"; the puzzle with one wrong try (-2), the game to learn, the game's move and the analysis as answered
                Assert.Contains("itemProtoype_0/scoreValue  \"13\"", screens[6]);
                Assert.Contains("itemProtoype_1/scoreValue  \"15\"", screens[6]);
                Assert.Contains("itemProtoype_2/scoreValue  \"15\"", screens[6]);
                Assert.Contains("itemProtoype_3/scoreValue  \"15\"", screens[6]);
            }
        }

        [Fact]
        public void TheBatchDashboardShowsEachStudentsProgressInAFolderAndAFile()
        {
            using (Programs programs = new Programs())
            {
                // A student run first answers the yes/no question correctly on the first try, 10 +
                // 5 = 15, so the coach's dashboard has a score to show.
                programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + Rows + "fileList ClickedOnMe", "wait 1", "call " + Homework + "2 OnSolveClick", "wait 3",
                    "call " + Answer + "YesNoAnswerWindow OnOptionSelect False", "wait 0.3", "call " + Answer + "YesNoAnswerWindow OnSubmitClick", "wait 1"));
                string dashboard = "PopupLayer/layer2/CourseDashboardPopup/BasePopupPrefab/popupView/";
                string[] screens = Screens(programs.Run(programs.Device(), Coach("call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + List + " OnProgressClick", "wait 1", "show", "call " + dashboard + "folderList ClickedOnMe", "wait 1",
                    "call " + dashboard + "fileList ClickedOnMe", "wait 1.5", "show")));
                Assert.Contains("batchText  \"Batch : Evening Batch\"", screens[1]);
                Assert.Contains("studentsListView/studentName  \"Riya Sharma\"", screens[1]);
                Assert.Contains("studentsListView/scoreText  \"Score : 15\"", screens[1]);
                // One answered question out of the folder's twelve is 1/12 ≈ 8.3, shown as 8%.
                Assert.Contains("studentsListView/percentCoveredText  \"8%\"", screens[1]);
                Assert.Contains("studentsListView(Clone)/scoreText  \"Score : 0\"", screens[1]);
                Assert.Contains("headerText  \"First Steps\"", screens[2]);
                Assert.Contains("questionsListView/questionText  \"The centre\"", screens[2]);
                // The student's given answer False is shown as N.
                Assert.Contains("givenAnswers/fullText  \"N\\n\"", screens[2]);
                Assert.Contains("pickTimeText  \"PT : ", screens[2]);
                Assert.Contains("totalScoreText  \"Total Score\\n15\"", screens[2]);
            }
        }

        [Fact]
        public void DiscussingASolvedQuestionShowsItsAnswersScoresAndAChatThatOthersSeeAtOnce()
        {
            using (Programs programs = new Programs())
            {
                const string chat = "GameTableController/layer1/TeamGameChat/";
                // The coach opens the question's discussion from the file and waits there
                System.Diagnostics.Process coach = programs.Launch(programs.Device(), Coach("call " + Rows + "folderList ClickedOnMe", "call " + Rows + "folderList ClickedOnMe",
                    "call " + Rows + "fileList ClickedOnMe", "wait 1", "call " + Question + "2 OnStatisticsClick", "wait 25", "show"));
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "call " + Rows + "folderList ClickedOnMe", "wait 0.3",
                    "call " + Rows + "fileList ClickedOnMe", "wait 1", "call " + Homework + "2 OnSolveClick", "wait 3",
                    "call " + Answer + "YesNoAnswerWindow OnOptionSelect False", "wait 0.3", "call " + Answer + "YesNoAnswerWindow OnSubmitClick", "wait 1",
                    "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 3", "call " + Homework + "2 OnDiscussClick", "wait 3", "show",
                    "type " + chat + "textEnter/chatInput Castling through check is illegal.", "call " + chat + "textEnter OnSendClick", "wait 1", "show",
                    "call GameTableController/layer1/ParticipantsButton OnClick", "wait 1", "show")));
                // The coach's last screen must carry the student's message, so chat messages reach
                // other viewers during the discussion.
                string coachScreen = LastScreen(Finish(coach));
                Assert.Contains("puzzleQuestionText  \"3: Can the king castle through check?\"", screens[1]);
                Assert.Contains("questionBatch/batchText  \"Batch : Evening Batch\"", screens[1]);
                Assert.Contains("moveSuggestion/fullText  \"N\\n\"", screens[1]);
                Assert.Contains("puzzleSolveStatus  \"Score = 15\\n", screens[1]);
                Assert.Contains("chatText/message  \"Castling through check is illegal.\"", screens[2]);
                Assert.Contains("courseParticipantList/playerName  \"Riya Sharma\"", screens[3]);
                // The pick-time score is the 5 points for picking within a minute.
                Assert.Contains("courseParticipantList/scoreHolder/pickTimeScore  \"5\"", screens[3]);
                // a student who has not started shows no score of his own or of the row copied before
                Assert.Contains("courseParticipantList(Clone)/notSolvedText  \"Not Picked Yet\"", screens[3]);
                Assert.DoesNotContain("courseParticipantList(Clone)/scoreHolder", screens[3]);
                Assert.Contains("chatText/senderName  \"Riya Sharma\"", coachScreen);
                Assert.Contains("chatText/message  \"Castling through check is illegal.\"", coachScreen);
            }
        }

        [Fact]
        public void TimeSpentOnOfflineHomeworkIsCheckedAndKept()
        {
            using (Programs programs = new Programs())
            {
                const string popup = "PopupLayer/layer2/AddProgressPopup";
                const string items = popup + "/BasePopupPrefab/popupView/";
                const string time = "PopupLayer/layer2/TimeSelectionPopup";
                // Each use opens the time popup for one homework row, sets hours and minutes on
                // the two scrollers, waits for them to settle and confirms. Each opening is
                // reached by a new path (time, time[1], time[2]), so each instance is addressed in
                // turn.
                Func<string, string, string, string, string[]> setTime = (item, popupPath, hours, minutes) => new[] { "call " + items + item + " OnOfflineTimeSpentClick", "wait 0.5",
                    "call " + popupPath + "/BasePopupPrefab/popupView/hourSelectionParent/SnapScroller SelectValue " + hours,
                    "call " + popupPath + "/BasePopupPrefab/popupView/minsSelectionParent/SnapScroller SelectValue " + minutes, "wait 1", "call " + popupPath + " OnOkayClick", "wait 0.5" };
                // The course list that opens after the student's login is hidden first so that the
                // progress popup can be opened from the lobby.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), Then(new[] { "call " + List + " hidePopup", "wait 0.5",
                    "call LobbyController OnAddProgressPopup", "wait 1.5", "show", "call " + popup + " OnUpdateMyDataClick", "wait 0.5", "show", CloseInformation },
                    Then(setTime("otherHomeworkItemView", time, "23", "30"), Then(setTime("otherHomeworkItemView(Clone)", time + "[1]", "01", "00"),
                    Then(new[] { "call " + popup + " OnUpdateMyDataClick", "wait 0.5", "show", CloseInformation }, Then(setTime("otherHomeworkItemView", time + "[2]", "01", "30"),
                    "call " + popup + " OnUpdateMyDataClick", "wait 1", "show", CloseInformation, "call LobbyController OnAddProgressPopup", "wait 1.5", "show",
                    "type " + items + "otherHomeworkItemView/ratingProgress", "call " + popup + " OnUpdateMyDataClick", "wait 1", "show"))))))));
                Assert.Contains("otherHomeworkItemView/itemName  \"Puzzles\"", screens[1]);
                Assert.Contains("otherHomeworkItemView(Clone)[1]/itemName  \"Course\"", screens[1]);
                Assert.Contains("messageText  \"There are no changes to update.\"", screens[2]);
                Assert.Contains("otherHomeworkItemView/timeSpent  \"23h 30m\"", screens[3]);
                Assert.Contains("messageText  \"Working for more than 24hrs a day is humanly not possible.\\nPlease enter the time spent properly.\"", screens[3]);
                Assert.Contains("messageText  \"Your homework has been updated successfully.\"", screens[4]);
                Assert.Contains("otherHomeworkItemView/timeSpent  \"01h 30m\"", screens[5]);
                Assert.Contains("otherHomeworkItemView(Clone)/timeSpent  \"01h 00m\"", screens[5]);
                Assert.Contains("messageText  \"There are no changes to update.\"", screens[6]); // a cleared rating counts as none
            }
        }

        [Fact]
        public void CourseCertificatesOfABatchAreSavedOnePerStudent()
        {
            // A fresh, uniquely named folder receives the certificates, so only files from this
            // run are counted.
            string folder = Path.Combine(Path.GetTempPath(), "certificates-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", folder); // the save dialog's stand-in answers with it
            try
            {
                using (Programs programs = new Programs())
                {
                    string screen = LastScreen(programs.Run(programs.Device(), Then(LogIn("coach@knights.test", "coach123"),
                        "call LobbyController OnCourseCertificatePopup 71", "wait 3", "call PopupLayer/layer2/CourseCertificatePopup DownloadCertificate", "wait 0.5", "show")));
                    Assert.Contains("Toast/messageText  \"Certificates exported successfully.\"", screen);
                    // File names are split at the first " - " and the part before it is taken as
                    // the student's name; sorting makes the check independent of save order, and
                    // four names means exactly one file per student.
                    Assert.Equal(new[] { "Arjun Mehta", "Diya Kapoor", "Kabir Nair", "Riya Sharma" },
                        Directory.GetFiles(folder).Select(f => Path.GetFileName(f).Split(" - ")[0]).OrderBy(n => n).ToArray());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                // Recursive delete removes the folder together with the certificates even when an
                // assertion above failed.
                Directory.Delete(folder, true);
            }
        }

        const string Window = "GameTableController/layer2/CourseQuestionCreationWindow";
        const string Board = "GameTableController/layer2/Board";
        const string Types = "PopupLayer/layer2/CourseQuestionTypePopup";

        /// <summary>Picks the question type at row (the ABFeatures order), gives a title, tries to save as it is, then fills and saves into First Steps.</summary>
        static string[] Create(int row, string title, params string[] fill) { return Create(row, title, false, fill); }

        static string[] Create(int row, string title, bool browse, params string[] fill)
        {
            // Row 0 is the plain qTypeView, row 1 the first clone and row n the clone [n − 1], so
            // row 11 maps to (Clone)[10].
            string type = Types + "/BasePopupPrefab/popupView/qTypeList/qTypeView" + (row == 0 ? "" : row == 1 ? "(Clone)" : "(Clone)[" + (row - 1) + "]");
            List<string> commands = new List<string> { "call " + type + " OnSelect", "call " + Types + " OnClickSave", "wait 0.5", "type " + Board + "/puzzleDescriptionInput " + title,
                "call " + Window + " OnSaveClicked", "wait 0.3", "show", CloseInformation };
            // $W in a fill step stands for the window's listHolder path, which keeps each step
            // short.
            commands.AddRange(fill.Select(f => f.Replace("$W", Window + "/listHolder/")));
            commands.AddRange(new[] { "call " + Window + " OnSaveClicked", "wait 0.5" });
            // Only the first question browses to Knights Courses and then Beginners; the later
            // calls pass false and click fileList in the list as they find it.
            if (browse) commands.AddRange(new[] { "call " + Rows + "folderList ClickedOnMe", "call " + Rows + "folderList ClickedOnMe" });
            // Clicking First Steps saves into it, and Yes on the success popup ("Add Another
            // Question") opens a new type choice, which lets the next Create follow straight on.
            commands.AddRange(new[] { "call " + Rows + "fileList ClickedOnMe", "wait 0.5", "show", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 0.5" });
            return commands.ToArray();
        }

        [Fact]
        public void CreatingAQuestionOfEachTypeChecksItsAnswerAndSavesItInAFile()
        {
            using (Programs programs = new Programs())
            {
                string square = Board + "/squaresHolder/Square(Clone)"; // a8 first, h1 last
                // The first save has neither a type nor a title, giving the title error checked as
                // screen 1.
                string output = programs.Run(programs.Device(), Coach("call " + List + " OnPlusButtonClick", "wait 0.5",
                    "call PopupLayer/layer2/NewFileMenuPopup OnNewCourseButton", "wait 3", "call " + Types + " OnClickSave", "wait 0.5",
                    "call " + Window + " OnSaveClicked", "wait 0.3", "show", CloseInformation,
                    Create(0, "The centre again", true, "type $WTheoryQuestionWindow/theoryField Pieces in the centre reach more squares."),
                    Create(1, "A video", "type $WVideoQuestionWindow/urlInput https://www.youtube.com/watch?v=21L45Qo6EIY", "call $WVideoQuestionWindow OnFetchVideoClick true"),
                    Create(2, "Is the queen a major piece?", "call $WYesNoQuestionWindow OnYesClick"),
                    Create(3, "Pick the rook", "type $WMultipleChoiceQuestionWindow/answerInput/optionInput Rook", "call $WMultipleChoiceQuestionWindow/answerInput OnAddButtonClick",
                        "type $WMultipleChoiceQuestionWindow/answerInput(Clone)/optionInput Knight", "call " + Window + " OnSaveClicked", "wait 0.3", "show", CloseInformation,
                        "call $WMultipleChoiceQuestionWindow/answerInput OnSelectButtonClick"),
                    Create(4, "Name the kings' squares", "call $WWriteBoardNotationWindow OnAddAnswerClick false", "call " + square + "[60] ProcessPointerClick", "call " + square + "[4] ProcessPointerClick"),
                    Create(5, "Mark the centre", "call " + Board + "/markSquaresButton OnButtonClick", "call " + square + "[27] ProcessPointerClick", "call " + square + "[36] ProcessPointerClick"),
                    Create(11, "Learn the Italian", "call $WGameQuestionWindow OnStartGameClick true", "call $WGameQuestionWindow OnLearnClick",
                        "call " + Board + " makeMovePawnRequest e2e4 false false true", "wait 1", "call " + Board + " makeMovePawnRequest e7e5 false false true", "wait 1")));
                string[] screens = Screens(output);
                Assert.Contains("messageText  \"Please enter the Question Title.\"", screens[1]);
                // Eight errors in creation order: one for each of the seven types, plus the extra
                // multiple-choice one between its option and notation errors.
                string[] errors = { "Please write the subject theory.", "Please enter a Video URL.", "Please select an Answer.", "Please input an option for 'Option 1 - '.",
                    "Please select the right answer.", "Please Add Notation Answers", "Please select the answer squares.", "Please add a Game to save the question." };
                // Skip(2) drops the text before the first show and the missing-title screen,
                // leaving only the screens shown by the Create calls.
                string[] successes = screens.Skip(2).Where(x => x.Contains("headerText  \"Success\"")).ToArray();
                string[] failures = screens.Skip(2).Where(x => x.Contains("headerText  \"Error\"")).ToArray();
                // Regex group 1 is the quoted message text of each error screen, compared in order
                // against the expected list.
                Assert.Equal(errors, failures.Select(x => Regex.Match(x, "popupView/messageText  \"(.*)\"").Groups[1].Value).ToArray());
                Assert.Equal(7, successes.Length);
                Assert.All(successes, x => Assert.Contains("customYesText  \"Add Another Question\"", x));

                // The questions follow the seed's eight in the file; the first opens for editing and saves in place
                screens = Screens(programs.Run(programs.Device(), Coach("call " + Rows + "folderList ClickedOnMe", "call " + Rows + "folderList ClickedOnMe",
                    "call " + Rows + "fileList ClickedOnMe", "wait 1", "show", "call " + Question + "8 OnCompletedGameClick", "wait 3",
                    "type " + Window + "/listHolder/TheoryQuestionWindow/theoryField The centre: e4, d4, e5, d5.", "call " + Window + " OnSaveClicked", "wait 1", "show")));
                // The seed's eight questions plus the seven created make fifteen; the ninth
                // carries the new theory title and the last one is the game.
                Assert.Contains("rangeText  \"1-15 of 15\"", screens[1]);
                Assert.Contains("Reference_8/courseQuestionText  \"<b>Question - 9 :</b> The centre again\"", screens[1]);
                Assert.Contains("Reference_14/eventName  \"Game\"", screens[1]);
                Assert.Contains("messageText  \"Question Updated Successfully.\"", screens[2]);
            }
        }
    }

    /// <summary>
    /// In the app collection xUnit does not run these tests in parallel with other tests of the
    /// same collection, which matters because they change shared singletons such as PlayerInfo.
    /// </summary>
    [Collection("app")]
    public class CourseRulesTests
    {
        /// <summary>
        /// Sixty-four distinct characters; each root node in the message uses one of them as its
        /// whole path.
        /// </summary>
        const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$";

        [Fact]
        public void ANewNodeTakesAFreePathCharacterUntilAllSixtyFourAreUsed()
        {
            // The user type is saved and set to 2 for the test, and the finally block restores it
            // so other tests in the collection see the old value.
            int userType = CommonLib.PlayerInfo.Instance.userType;
            CommonLib.PlayerInfo.Instance.userType = 2;
            try
            {
                // With 63 paths taken one character is still free, so a new folder can be named;
                // with all 64 taken, the app reports the limit instead.
                foreach (int count in new[] { 63, 64 })
                {
                    MyDBStructureResponse structure = new MyDBStructureResponse
                    {
                        fileList = Chars.Take(count).Select((c, i) => new FileStructureNode { nodeName = "Folder " + i, path = c.ToString(), fileType = 0, editable = true }).ToList()
                    };
                    // The JSON goes through the same parser as a server message, and the three
                    // frames let the course list rebuild from it.
                    SocketMessageParser.Instance.messageReceiver(structure.toJSON());
                    AppFixture.Frames(3);
                    PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnNewFolderClick();
                    AppFixture.Frames(3);
                    string screen = AppFixture.Screen();
                    if (count == 63) Assert.Contains("headerText  \"New Folder\"", screen);
                    else Assert.Contains("headerText  \"Limit Reached\"", screen);
                    (count == 63 ? PrefabHandler.Instance.getSingleTonPrefabs<InputPopup>() : PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>()).hidePopup();
                    AppFixture.Frames(30);
                }
            }
            finally
            {
                // Restored even when an assertion failed, because PlayerInfo.Instance is shared by
                // the other tests in the collection.
                CommonLib.PlayerInfo.Instance.userType = userType;
            }
        }
    }
}
