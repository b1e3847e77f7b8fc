/*
 * Runs the app's puzzle flows end to end. Each test builds a list of scripted commands (call a
 * method on a scene path, type into a field, wait, show), runs it on a new device through
 * Programs, splits the printed output at the screen marker and checks what each show printed,
 * along with the server console. postBackRankMate holds the coach's creation path and splices the
 * caller's commands in after the solution is submitted and before a group is chosen. When a second
 * client must be live at the same time, it is started with Launch and the test blocks on a server
 * console line with Until. That client's output is read with Finish only after the other run is
 * done.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>
    /// Every output is split on the marker, so index 0 of a screens array holds whatever was
    /// printed before the first show, and screens[n] is the n-th show of that run.
    /// </summary>
    public class PuzzleJobsTests
    {
        const string Popup = "PopupLayer/layer2/PuzzlePopup/BasePopupPrefab/popupView";
        /// <summary>
        /// First row of the first puzzle list. The student in the solve test opens the new request
        /// from PuzzleScrollPanel[1] instead, and comes back to this row once the solution is
        /// saved.
        /// </summary>
        const string Row = Popup + "/puzzleListHolder/PuzzleScrollPanel/puzzleScrollPanelDynamicScroll/puzzleLinkPrefabReference_0";
        const string Board = "GameTableController/layer2/Board";
        const string Solver = "GameTableController/layer2/PuzzleSolver";
        const string Variation = Solver + "/variationParent/PuzzleVariationPanel";
        const string Share = "PopupLayer/layer2/PuzzleParticipantsSelectionPopup";
        /// <summary>
        /// CloseError and OpenMenu each carry a call and its wait on two lines, so each passes as
        /// one argument. After every rejected board, the creation test dismisses the error and
        /// reopens the top-right menu to reach the upload choices again.
        /// </summary>
        const string CloseError = "call PopupLayer/layer1/InformationPopup OnButtonClick\nwait 0.5";
        const string OpenMenu = "call GameTableController/layer1/TopRightMenuButton OnClick\nwait 1";
        /// <summary>
        /// White rook a1 and king g1 behind pawns on f2 to h2, black king g8 behind pawns on f7 to
        /// h7, white to move. Ra8 mates because the black pawns block the king's escape, while a1b1
        /// is a legal move that does not mate.
        /// </summary>
        const string BackRankMate = "6k1/5ppp/8/8/8/8/5PPP/R5K1 w - - 0 1";

        const string OpenPuzzles = "call LobbyController/layer2/Player_buttons OnPuzzleClick\nwait 1";

        /// <summary>
        /// Returns the move call and a one-second wait as a pair; the solve test takes only [0] and
        /// adds its own wait. Moves are named by from and to squares, as in a1a8.
        /// </summary>
        static string[] move(string moveName)
        {
            return new[] { "call " + Board + " makeMovePawnRequest " + moveName + " false false true", "wait 1" };
        }

        // The coach's way from the Lobby to a puzzle from a FEN, solved by Ra8#, shared with the Evening Batch
        static string[] postBackRankMate(params string[] beforeChoosing)
        {
            // Coach login, a new puzzle from the pasted BackRankMate FEN, and the solver opened on
            // that position.
            string[] commands = Then(LogIn("coach@knights.test", "coach123"), OpenPuzzles,
                "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadFENClick", "wait 1",
                "type PopupLayer/layer2/FenUploadPopup/BasePopupPrefab/popupView/inputField " + BackRankMate,
                "call PopupLayer/layer2/FenUploadPopup OnUpdateClick", "wait 1",
                "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 2");
            // Plays Ra8, shows the board and submits. Because of that show, the first screen of
            // every run built here is the solved line.
            commands = Then(Then(commands, move("a1a8")), "show", "call " + Solver + " OnSubmitClick", "wait 1");
            // The caller's commands run while the share popup is open and no group is ticked yet;
            // then itemPrototype_1 is ticked and the puzzle is posted. The last show is screens[2]
            // when the caller adds no show and screens[3] when it adds one.
            return Then(Then(commands, beforeChoosing),
                "call " + Share + "/BasePopupPrefab/popupView/dynamicScrollView/itemPrototype_1 OnRowClick true",
                "call " + Share + " OnPostPuzzleClick", "wait 3", "show");
        }

        [Fact]
        public void ACoachPostsAPuzzleFromAFenAndAStudentOnlineGetsTheRequest()
        {
            using (Programs programs = new Programs())
            {
                // The student starts first and stays 30 s in the lobby, so the request arrives
                // while its client runs. Its three shows are the list after that wait, a search
                // for coach and a search for zz.
                Process student = programs.Launch(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "wait 30", "show",
                    "call PopupLayer/layer2/PuzzlePopup OnSearchInput coach", "wait 0.5", "show",
                    "call PopupLayer/layer2/PuzzlePopup OnSearchInput zz", "wait 0.5", "show"));
                // Blocks until the server console has the #1 <- 1300004 line, so the coach's run
                // starts only after the student's client has got that far.
                Until(() => programs.ServerConsole.Contains("#1 <- 1300004"));
                // The coach first presses Post with no group ticked (screen 2 is the refusal) and
                // closes that popup; then the shared steps tick a group and post. Screens are 1
                // the solved line, 2 the refusal, 3 the lobby after posting.
                string coach = programs.Run(programs.Device(), postBackRankMate(
                    "call " + Share + " OnPostPuzzleClick", "wait 0.5", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5"));
                string[] screens = Regex.Split(coach, "--- screen ---");
                // The pasted FEN keeps its pieces: Ra8 mates, and the puzzle posted carries the whole position
                Assert.Contains("whiteNotationText  \"1. Ra8#\\n\"", screens[1]);
                Assert.Contains("\"Please select at least one group.\"", screens[2]);
                // The server logs two recipients, 1002 and 1003, from the one group row that was
                // ticked.
                Assert.Contains("puzzle 1 posted by 1001 to 1002,1003", programs.ServerConsole);
                Assert.Contains("LobbyController/academyName", screens[3]);
                Assert.Contains("puzzleLinkPrefabReference_0/puzzleNumberText  \"Puzzle : 1\"", screens[3]);
                // Any positive total after the slash passes, but nobody has solved yet, so the
                // count before it must be 0.
                Assert.Matches("participantsCountText  \"Solving 0/[1-9][0-9]*\"", screens[3]);

                string[] studentScreens = Regex.Split(Finish(student), "--- screen ---");
                // The request lands in the second list, PuzzleScrollPanel(Clone)[1], with the
                // request badge at 1.
                Assert.Contains("PuzzleScrollPanel(Clone)[1]/puzzleScrollPanelDynamicScroll/puzzleLinkPrefabReference_0/result1Text  \"and Checkmate\"", studentScreens[1]);
                Assert.Contains("solveButtonText  \"Solve\"", studentScreens[1]);
                Assert.Contains("puzzleRequestsNotifText  \"1\"", studentScreens[1]);
                Assert.Contains("playerName  \"Vikram Rao\"", studentScreens[2]);
                // A search that matches nothing leaves no puzzle rows on screen.
                Assert.DoesNotContain("puzzleNumberText", studentScreens[3]);
            }
        }

        [Fact]
        public void CreatingChecksTheBoardTheFenAndTheSolution()
        {
            using (Programs programs = new Programs())
            {
                // Each rejected attempt ends with show, CloseError and OpenMenu, so screens 1 to 5
                // are five refusals in order: full board, empty board, Update with nothing typed,
                // a FEN whose white rook on e1 already attacks the black king on e8 with white to
                // move, and the non-mating line a1b1. Screen 6 follows deleting that line,
                // replaying Ra8, saving it and uploading as a system puzzle.
                string output = programs.Run(programs.Device(), Then(LogIn("coach@knights.test", "coach123"), OpenPuzzles,
                    "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnFullBoardClick", "wait 1",
                    "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 1", "show", CloseError, OpenMenu,
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnEmptyBoardClick", "wait 1",
                    "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 1", "show", CloseError, OpenMenu,
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadFENClick", "wait 1",
                    "call PopupLayer/layer2/FenUploadPopup OnUpdateClick", "wait 1", "show",
                    "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                    "type PopupLayer/layer2/FenUploadPopup/BasePopupPrefab/popupView/inputField 4k3/8/8/8/8/8/8/4RK2 w - - 0 1",
                    "call PopupLayer/layer2/FenUploadPopup OnUpdateClick", "wait 1",
                    "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 1", "show", CloseError, OpenMenu,
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadFENClick", "wait 1",
                    "type PopupLayer/layer2/FenUploadPopup/BasePopupPrefab/popupView/inputField " + BackRankMate,
                    "call PopupLayer/layer2/FenUploadPopup OnUpdateClick", "wait 1",
                    "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 2",
                    "call " + Board + " makeMovePawnRequest a1b1 false false true", "wait 1",
                    "call " + Solver + " OnSubmitClick", "wait 1", "show",
                    "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                    "call " + Variation + " OnDeleteClick", "wait 0.5",
                    "call " + Board + " makeMovePawnRequest a1a8 false false true", "wait 1",
                    "call " + Variation + " OnSaveClick", "wait 0.5",
                    "call " + Solver + " OnSystemPuzzleClick", "wait 2", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("headerText  \"Improper Puzzle\"", screens[1]);
                Assert.Contains("\"The Puzzle should not be the Initial Board Setup. Please create a proper puzzle to continue.\"", screens[1]);
                Assert.Contains("\"Please create a puzzle to continue.\"", screens[2]);
                Assert.Contains("\"Please enter a valid FEN.\"", screens[3]);
                Assert.Contains("\"Black King is already under attack\"", screens[4]);
                Assert.Contains("\"A solution should end with a Checkmate\\nPlease either DELETE V-1 or CORRECT it.\"", screens[5]);
                Assert.Contains("\"Puzzle uploaded successfully.\\nYou can upload another puzzle.\"", screens[6]);
                // The check needs only the board and side-to-move fields of the FEN in the
                // server's log line; the rest of that line is not checked.
                Assert.Contains("system puzzle 1 saved: " + "6k1/5ppp/8/8/8/8/5PPP/R5K1 w", programs.ServerConsole);
            }
        }

        [Fact]
        public void AStudentSolvesSubmitsAndDiscussesUntilTheOwnerEndsIt()
        {
            using (Programs programs = new Programs())
            {
                // Run returns before the student is launched, so the posted puzzle is already
                // among the student's requests.
                programs.Run(programs.Device(), postBackRankMate());
                // Screens: 1 the wrong line a1b1, 2 Ra8 after deleting it, 3 the list after
                // saving, 4 the submit confirmation, 5 the board after submitting, 6 score
                // details, 7 the rating table, 8 participants, 9 after the chat message and a 20 s
                // wait, during which the coach ends the discussion.
                Process student = programs.Launch(programs.Device(), Then(LogIn("riya@knights.test", "student1"),
                    "call " + Popup + "/puzzleListHolder/PuzzleScrollPanel[1]/puzzleScrollPanelDynamicScroll/puzzleLinkPrefabReference_0 OnButtonClick", "wait 3",
                    move("a1b1")[0], "wait 1", "show", "call " + Variation + " OnDeleteClick", "wait 0.5",
                    move("a1a8")[0], "wait 1", "show", "call " + Variation + " OnSaveClick", "wait 0.5",
                    "call GameTableController OnBackButtonClicked", "wait 3", "show", "call " + Row + " OnButtonClick", "wait 3",
                    "call " + Solver + " OnSubmitClick", "wait 1", "show",
                        "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 3", "show",
                        "call " + Board + " OnPuzzleSolveStatusClick", "wait 1", "show",
                        "call PopupLayer/layer2/ScoreCalculationDetailsPopup OnMoreClick", "wait 1", "show",
                        "call PopupLayer/layer2/PuzzleRatingDetailsPopup hidePopup", "call PopupLayer/layer2/ScoreCalculationDetailsPopup hidePopup", "wait 0.5",
                        "call GameTableController/layer1/ParticipantsButton OnClick", "wait 1", "show",
                        "wait 4", "type GameTableController/layer1/TeamGameChat/textEnter/chatInput Is Ra8 the only mate?",
                        "call GameTableController/layer1/TeamGameChat/textEnter OnSendClick", "wait 20", "show"));
                // Calls Until at most four times; the loop condition stops it as soon as the ->
                // 1300017 line is in the console, so the coach starts only after that point.
                for (int i = 0; i < 4 && !programs.ServerConsole.Contains("-> 1300017"); i++) Until(() => programs.ServerConsole.Contains("-> 1300017"));
                // The coach opens the same first-row puzzle and shows it after 10 s, ends the
                // discussion and confirms. Its output is checked as one string, so the owner label
                // and the student's chat line may appear anywhere in it.
                string coach = programs.Run(programs.Device(), Then(LogIn("coach@knights.test", "coach123"), OpenPuzzles,
                    "call " + Row + " OnButtonClick", "wait 10", "show",
                    "call GameTableController RequestPuzzleDiscussionEnd", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2"));
                string[] screens = Regex.Split(Finish(student), "--- screen ---");
                Assert.Contains("puzzleQuestionText  \"Q 1: White to Play and Checkmate with Medium Difficulty.\"", screens[1]);
                Assert.Contains("PuzzleVariationPanel(Clone)/invalidAnswer", screens[1]);
                Assert.Contains("PuzzleVariationPanel(Clone)/validAnswer", screens[2]);
                // Saved, back in the list, the puzzle waits under My Puzzles to Continue
                Assert.Contains("PuzzleScrollPanel(Clone)/puzzleScrollPanelDynamicScroll/puzzleLinkPrefabReference_0/solveButtonText  \"Continue\"", screens[3]);
                Assert.Contains("\"Your solutions submitted successfully.\\nCheck other answers and discuss over it.\"", screens[4]);
                Assert.Contains("chatBox/moveSuggestion/whiteMoves  \"1. Ra8#\\n\"", screens[5]);
                // The score line goes on with the elapsed time, which varies, so the check stops
                // at Time Taken = .
                Assert.Contains("puzzleSolveStatus  \"Score = 24\\nTime Taken = ", screens[5]);
                // 1 line of the Medium rating (20), 1 wrong try (-4), and the time bonus within a minute (8)
                Assert.Contains("\\n1 * 20 = 20\\n\\n1\\n-4\\n1 * -4 = -4\\n", screens[6]);
                Assert.Contains("totalScore  \"20 - 4 + 8 = 24\"", screens[6]);
                // The wrong try is kept and listed with its line, Rb1.
                Assert.Contains("wrongAttempts/whiteMoves  \"1. Rb1\\n\"", screens[6]);
                Assert.Contains("puzzleScoreList/detailsHeader  \"Medium Difficulty\"", screens[7]);
                // The Medium time bonuses are 8 under a minute, 5 under two and 2 unsolved; the 8
                // is the bonus in screen 6's total.
                Assert.Contains("puzzleScoreList/timeDetails  \"< 1 min =\\n< 2 mins =\\nUnsolved =\"", screens[7]);
                Assert.Contains("puzzleScoreList/timeValues  \"+ 8\\n+ 5\\n+ 2\"", screens[7]);
                Assert.Contains("puzzleParticipantList/playerName  \"Riya Sharma\"", screens[8]);
                // Besides the named participant row, a cloned row reads Not Picked Yet.
                Assert.Contains("puzzleParticipantList(Clone)/notSolvedText  \"Not Picked Yet\"", screens[8]);
                Assert.Contains("\"Vikram Rao has ended this discussion.\\nThank you for your participation.\"", screens[9]);
                Assert.Contains("puzzleSolveStatus  \"Question Owner\"", coach);
                Assert.Contains("chatText/message  \"Is Ra8 the only mate?\"", coach);
            }
        }
    }
}
