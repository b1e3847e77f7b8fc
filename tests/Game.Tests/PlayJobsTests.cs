/*
 * Runs the chess app and its server as separate processes, drives them with scripted commands, and
 * checks the text screens the app prints; a second class tests the move rules directly. Move turns
 * a piece index and a square index into tap commands, and Steps flattens strings and command
 * arrays into one script. Screens cuts an app's output at each printed screen marker: element 0 is
 * the text before the first marker, and element n is the nth screen. Game launches the coach's app
 * without waiting for it, waits for a line on the server console, runs the student's script to the
 * end, and only then collects the coach's output. Each test owns a Programs instance, whose
 * disposal stops the server and deletes the device folders it handed out.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>
    /// Each test plays out a script of timed waits, calls, clicks and "show" commands, then asserts
    /// on the split screens and on the server console, whose lines are matched literally.
    /// </summary>
    public class PlayJobsTests
    {
        /// <summary>
        /// Path prefix that Move and Place join with pawnsLayer and squaresHolder, so a piece or a
        /// square is addressed by its index alone.
        /// </summary>
        const string Board = "GameTableController/layer2/Board/";
        /// <summary>
        /// Opens the in-game menu; every draw offer, resignation, vacation and menu board flip in
        /// these scripts starts with it.
        /// </summary>
        const string Menu = "call GameTableController/layer1/GameBottomBar/gameMenuButton OnMenuClick";
        const string Selection = "PopupLayer/layer2/OpponentsSelectionPopup";
        const string Panel = Selection + "/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
        /// <summary>
        /// Joins the first game listed in the war zone popup; the coach's scripts send it 13 s
        /// after login.
        /// </summary>
        const string Join = "call PopupLayer/layer2/WarZonePopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel[1]/dynamicScrollPanel/gameLinkPrefabReference_0/rightPlayerPanel OnJoinClick";

        /// <summary>Taps the piece that started on one square (pieces keep their index: the FEN order, a8 first) and then a square (a1 = 0, h8 = 63).</summary>
        static string[] Move(int piece, int square)
        {
            // Three commands: press the piece, pause 0.3 s, click the target square. Traced with
            // the FEN indexing, Move(20, 28) moves piece 20 (White's e-pawn, after the 16 black
            // pieces and the a2 to d2 pawns) to square 28 (rank 4, file e, so 3 * 8 + 4), which is
            // 1. e4.
            return new[] { "call " + Board + "pawnsLayer/SinglePawn[" + piece + "] ProcessMouseDown", "wait 0.3", "call " + Board + "squaresHolder/Square[" + square + "] ProcessPointerClick" };
        }

        /// <summary>
        /// Lets a script mix single commands with helper arrays such as LogIn or Move results,
        /// keeping their order.
        /// </summary>
        static string[] Steps(params object[] steps)
        {
            // A string becomes a one-element array and a string[] is spliced in whole, so
            // Steps("wait 1", Move(20, 28)) gives four commands; any other argument type throws an
            // InvalidCastException at the cast.
            return steps.SelectMany(s => s is string[] many ? many : new[] { (string)s }).ToArray();
        }

        /// <summary>
        /// The marker has no regex metacharacters, so it is split on literally; an output with no
        /// screen gives a one-element array, and indexing past it throws.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>Riya (white) challenges the coach (black), who joins at 13 s; from then on each script's time runs about equal.</summary>
        static (string coach, string riya) Game(Programs programs, string[] coach, string[] riya)
        {
            // The coach's app keeps running in the background: after login it waits 13 s, joins
            // the listed game, waits 3 s, and then runs its own moves.
            Process coachApp = programs.Launch(programs.Device(), Steps(LogIn("coach@knights.test", "coach123"), "wait 13", Join, "wait 3", coach));
            // Blocks until the server console shows that line, for at most about 10 s; Until never
            // fails, so a timeout only shows up in the later asserts.
            Until(() => programs.ServerConsole.Contains("-> 1100011"));
            // The student runs synchronously: create a war, choose to fight a coach, search for
            // the coach, pick the first row, press play, wait 8 s, then run the student's own
            // commands.
            string riyaOutput = programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2", "call " + Panel + " FightACoachClicked", "wait 1",
                "call " + Selection + " OnSearch Vikram", "wait 0.5", "call " + Panel + "/panelHolder/TeamSelectionPanel[1]/teamSelectionPanelDynamicScroll/itemPrototype_0 OnRowClick true",
                "wait 1", "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 8", riya));
            // The coach's output is read only after the student's app has quit; Finish waits up to
            // 60 s more for the coach to exit.
            return (Finish(coachApp), riyaOutput);
        }

        /// <summary>
        /// The coach tries to move a white pawn and is refused, and then Black mates with 1. f3 e5
        /// 2. g4 Qh4#. Both result popups and the exported PGN are checked.
        /// </summary>
        [Fact]
        public void FoolsMateIsPlayedOnBothBoardsAndEndsTheGameWithTheRatingChange()
        {
            using (Programs programs = new Programs())
            {
                // Device registers the folder, so Dispose deletes it; it is created here because
                // the export writes into it.
                string folder = programs.Device();
                System.IO.Directory.CreateDirectory(folder);
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", folder); // the folder the export dialog answers with
                // The coach's Move(20, 28) tries White's e-pawn (not allowed for Black), then
                // Move(12, 36) is e7 to e5 and Move(3, 31) is the d8 queen to h4 (3 * 8 + 7 = 31).
                // The student plays f3 (piece 21 to square 21) and g4 (piece 22 to square 30),
                // hides the lose popup, and exports the PGN.
                var (coach, riya) = Game(programs,
                    Steps("wait 1", "show", Move(20, 28), "wait 1", "show", "wait 0.5", Move(12, 36), "wait 6", Move(3, 31), "wait 3", "show"),
                    Steps(Move(21, 21), "wait 0.3", "show", "wait 5.4", Move(22, 30), "wait 9", "show", "call PopupLayer/layer2/LosePopup hidePopup", "wait 1",
                        "call GameTableController/layer1/TeamGameChat/pgnHolder OnExportClick", "wait 0.5", "show"));
                // Start copies the test process's environment into each app, so the variable is
                // cleared to keep later apps in this process from inheriting it.
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                // Coach screens: 1 after f3, 2 after the refused pawn tap, 3 after the mate.
                // Student screens: 1 after f3, 2 the lose popup, 3 after the export.
                string[] coachScreens = Screens(coach), riyaScreens = Screens(riya);
                // Riya's move is on both boards; the coach cannot move her pieces
                Assert.Contains("notationItem(Clone)/description  \"1. f3\"", riyaScreens[1]);
                Assert.Contains("notationItem(Clone)/description  \"1. f3\"", coachScreens[1]);
                // Square 28 is e4, the target of the coach's refused tap on White's pawn.
                Assert.DoesNotContain("Square(Clone)[28]/highlight", coachScreens[2]);
                // A second notation item would mean the refused tap was recorded as a move.
                Assert.DoesNotContain("notationItem(Clone)[1]", coachScreens[2]);
                Assert.Matches("Timer\\(Clone\\)/timerText/countDownText  \"00:0[0-5]:\\d\\d\"", coachScreens[1]);
                // the coach's clock runs between two screens 1.3 s apart (TimeSyncs come every 10 s)
                const string CoachsClock = "Timer\\(Clone\\)\\[1\\]/timerText/countDownText  \"[^\"]*\"";
                // The first match in each screen is compared; if neither screen had the clock,
                // both values would be empty and the check would fail.
                Assert.NotEqual(Regex.Match(coachScreens[1], CoachsClock).Value, Regex.Match(coachScreens[2], CoachsClock).Value);
                Assert.Contains("winTypeText  \"Won by Checkmate\"", coachScreens[3]);
                Assert.Contains("winnerProfileList/ratingChangeText  \"(1850 + 10)\"", coachScreens[3]);
                Assert.Contains("winTypeText  \"Lost by Checkmate\"", riyaScreens[2]);
                Assert.Contains("winnerProfileList/ratingChangeText  \"(1210 - 10)\"", riyaScreens[2]);
                // The game's PGN, exported from the analysis view
                Assert.Contains("Toast/messageText  \"PGN file exported successfully.\"", riyaScreens[3]);
                // The export names the file after the two players, and it lands in the folder the
                // dialog variable pointed at.
                string pgn = System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Riya Sharma vs Vikram Rao.pgn"));
                Assert.Contains("[Result \"0-1\"]", pgn);
                Assert.Contains("[ResultReason \"Checkmate\"]", pgn);
                Assert.Contains("Qh4#", pgn);
            }
        }

        /// <summary>
        /// The coach offers a draw when it is not the coach's turn and is refused. The student's
        /// offer is declined, a second offer hits the limit, and the student resigns.
        /// </summary>
        [Fact]
        public void ADrawOfferIsDeclinedAndTheGameEndsByResignation()
        {
            using (Programs programs = new Programs())
            {
                // Coach screens: 1 the not-your-turn notice, 2 the student's offer, 3 the result
                // after declining. Student screens: 1 the rejection, 2 the limit notice, 3 the
                // resignation result.
                var (coach, riya) = Game(programs,
                    Steps("wait 1", Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnOfferDraw", "wait 0.5", "show",
                        "call PopupLayer/layer1/InformationPopup OnButtonClick", "wait 3", "show", "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 10", "show"),
                    Steps("wait 2", Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnOfferDraw", "wait 0.5", "call PopupLayer/layer1/ConfirmationPopup OnYesClick",
                        "wait 5", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                        Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnOfferDraw", "wait 0.5", "show", "call PopupLayer/layer1/InformationPopup OnButtonClick",
                        "wait 0.5", Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnResign", "wait 0.5", "call PopupLayer/layer1/ConfirmationPopup OnYesClick", "wait 3", "show"));
                string[] coachScreens = Screens(coach), riyaScreens = Screens(riya);
                Assert.Contains("\"Not Your Turn\"", coachScreens[1]);
                // The \n in the C# literal leaves a backslash and an n in the expected text,
                // matching the escaped newline as the screen prints it.
                Assert.Contains("\"Your opponent is offering a Draw.\\nWould you like to accept it?\"", coachScreens[2]);
                Assert.Contains("\"Your opponent rejected the draw offer.\"", riyaScreens[1]);
                Assert.Contains("\"Limit Reached\"", riyaScreens[2]);
                Assert.Contains("winTypeText  \"Lost by Resignation\"", riyaScreens[3]);
                Assert.Contains("winTypeText  \"Won by Resignation\"", coachScreens[3]);
            }
        }
    

        /// <summary>
        /// Three apps play at once: the coach joins, a watcher opens the game from the watch list,
        /// and the student plays f3 and sends chat. The watcher sees both moves live, finds no draw
        /// or resign in its menu, then goes back and logs out.
        /// </summary>
        [Fact]
        public void AChatLineReachesTheOpponentAndAWatcherSeesTheMovesLiveThenLeavesForTheWarZone()
        {
            using (Programs programs = new Programs())
            {
                const string chat = "PopupLayer/layer2/GameChattingPanel";
                const string input = "type " + chat + "/BasePopupPrefab/popupView/chatInput ";
                // Coach screens: 1 after joining (unread chat badge), 2 with the chat panel open,
                // 3 after playing e5 (piece 12 to square 36).
                Process coachApp = programs.Launch(programs.Device(), Steps(LogIn("coach@knights.test", "coach123"), "wait 13", Join, "wait 6", "show",
                    "call GameTableController/layer1/GameBottomBar OnChatClick", "wait 0.5", "show", Move(12, 36), "wait 6", "show"));
                // The watcher starts 17 s after login, later than the coach's 13 s, and opens the
                // war zone in watch mode. Its screens: 1 the watch list, 2 the live board, 3 the
                // menu after e5, 4 after going back and logging out.
                Process meenaApp = programs.Launch(programs.Device(), Steps(LogIn("kabir@knights.test", "student1"), "wait 17",
                    "call LobbyController/layer2/Player_buttons OnWarZoneClick", "wait 0.5", "call PopupLayer/layer2/WarZonePopup SelectedWatchWar", "wait 1", "show",
                    "call PopupLayer/layer2/WarZonePopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel[2]/dynamicScrollPanel/gameLinkPrefabReference_0 OnWatchClick",
                    "wait 2", "show", "wait 3", Menu, "wait 0.5", "show", "call GameTableController OnBackButtonClicked", "wait 0.5", "call PopupLayer/layer1/MenuPopUp OnLogoutClick", "wait 3", "show"));
                // Waits for the second occurrence of the console line rather than the first, as
                // Game does, before the student starts.
                Until(() => Regex.Matches(programs.ServerConsole, "-> 1100011").Count == 2);
                // The student picks the second row of the team opponent panel and plays f3. Two
                // messages are sent: one of only spaces, then "Good luck!".
                string riya = programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2",
                    "call " + Panel + "/panelHolder/TeamOpponentSelectionPanel/teamSelectionPanel/teamSelectionPanelDynamicScroll/itemPrototype_1 OnRowClick true", "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 8", Move(21, 21), "wait 0.5",
                    "call GameTableController/layer1/GameBottomBar OnChatClick", "wait 0.5", input + "  ", "call " + chat + " OnSendChatClick",
                    input + "Good luck!", "call " + chat + " OnSendChatClick", "wait 1", "show"));
                string[] coachScreens = Screens(Finish(coachApp)), meenaScreens = Screens(Finish(meenaApp));
                // Two sends were made, yet the console line must appear exactly once.
                Assert.Single(Regex.Matches(programs.ServerConsole, "<- 1400012"));
                Assert.Contains("myChatView(Clone)/messageText  \"Good luck!\"", riya);
                // The badge counts the one message that reached the coach before the chat panel
                // was opened.
                Assert.Contains("GameBottomBar(Clone)/chatNotifText  \"1\"", coachScreens[1]);
                Assert.Contains("opponentsChatView(Clone)/messageText  \"Good luck!\"", coachScreens[2]);

                Assert.Contains("WarsScrollPanel(Clone)[2]/dynamicScrollPanel/gameLinkPrefabReference_0", meenaScreens[1]);
                Assert.Contains("notationItem(Clone)/description  \"1. f3\"", meenaScreens[2]);
                Assert.DoesNotContain("GameBottomBar(Clone)/chatButton", meenaScreens[2]);
                Assert.Contains("notationItem(Clone)[1]/description  \"1... e5\"", meenaScreens[3]);
                Assert.Contains("GameMenuPopup(Clone)", meenaScreens[3]);
                Assert.DoesNotContain("offerDraw", meenaScreens[3]);
                Assert.DoesNotContain("/resign", meenaScreens[3]);
                Assert.Contains("notationItem(Clone)[1]/description  \"1... e5\"", coachScreens[3]);
                Assert.Contains("PopupLayer/layer2/WarZonePopup(Clone)", meenaScreens[4]);
                // The surrounding newlines match the bare LobbyController line, not a longer path
                // that contains the name.
                Assert.Contains("\nLobbyController\n", meenaScreens[4]);
                Assert.Contains("<- 1400023", programs.ServerConsole);
            }
        }
    

        /// <summary>
        /// On an empty board, solving is refused and all four castling options are greyed. On the
        /// full starting board, solving is refused as the initial setup, castling is offered, and
        /// the en passant list holds only its "none" row.
        /// </summary>
        [Fact]
        public void TheBoardEditorChecksThePuzzleAndOffersOnlyTheCastlingAndEnPassantThatThePiecesAllow()
        {
            using (Programs programs = new Programs())
            {
                const string editor = "call GameTableController/layer2/Board ";
                const string solve = "call GameTableController/layer2/PuzzleCreator OnSolveClick";
                const string okay = "call PopupLayer/layer1/InformationPopup OnButtonClick";
                // Screens: 1 empty-board solve, 2 empty-board castling, 3 full-board solve, 4
                // full-board castling, 5 en passant list.
                string[] screens = Screens(programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnPuzzleClick", "wait 1", "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnEmptyBoardClick", "wait 0.5", solve, "wait 0.5", "show", okay, "wait 0.3",
                    editor + "OnCastlingClick", "wait 0.5", "show", "call PopupLayer/layer2/CastlingOptionsPopup hidePopup", "wait 0.3",
                    editor + "OnFullBoardClick true", "wait 0.5", solve, "wait 0.5", "show", okay, "wait 0.3",
                    editor + "OnCastlingClick", "wait 0.5", "show", "call PopupLayer/layer2/CastlingOptionsPopup hidePopup", "wait 0.3",
                    editor + "OnEnPassantClick", "wait 0.5", "show")));
                Assert.Contains("headerText  \"Improper Puzzle\"", screens[1]);
                Assert.Contains("\"Please create a puzzle to continue.\"", screens[1]);
                // Each greyed-out marker must be present on the empty board and absent on the full
                // board.
                foreach (string greyed in new[] { "whiteKingGreyout", "whiteQueenGreyout", "blackKingGreyout", "blackQueenGreyout" })
                {
                    Assert.Contains("popupView/" + greyed, screens[2]);
                    Assert.DoesNotContain("popupView/" + greyed, screens[4]);
                }
                Assert.Contains("\"The Puzzle should not be the Initial Board Setup. Please create a proper puzzle to continue.\"", screens[3]);
                Assert.Contains("enPassantList/rowText  \"No En Passant\"", screens[5]);
                Assert.DoesNotContain("enPassantList[1]", screens[5]);
            }
        }
    

        /// <summary>
        /// Plays against the computer row, walks the h-pawn up, captures twice, and picks a knight
        /// in the promotion popup.
        /// </summary>
        [Fact]
        public void APawnReachingTheLastRankIsPromotedToTheKnightChosenInThePopup()
        {
            using (Programs programs = new Programs())
            {
                const string computer = Panel + "/panelHolder/TeamSelectionPanel[2]/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true";
                // The h-pawn walks up and takes on g7 while the computer, playing its first legal move, pushes its a-pawn
                string[] screens = Screens(programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2", "call " + Panel + " FightAComputerClicked", "wait 1", "call " + computer, "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 3",
                    Move(23, 31), "wait 1.5", Move(23, 39), "wait 1.5", Move(23, 47), "wait 1.5", Move(23, 54), "wait 1.5", Move(23, 63), "wait 0.5", "show",
                    "call PopupLayer/layer1/PawnPromotionPopup OnKnightClick", "wait 2", "show")));
                Assert.Contains("PopupLayer/layer1/PawnPromotionPopup(Clone)", screens[1]);
                // Notation items are numbered from 0 with both colors' moves, so 1. h4 is item 0,
                // 4. hxg7 is item 6, and 5. gxh8=N is item 8.
                Assert.Contains("notationItem(Clone)[6]/description  \"4. hxg7\"", screens[1]);
                Assert.Contains("notationItem(Clone)[8]/description  \"5. gxh8=N\"", screens[2]);
                Assert.Contains("<- 1400006", programs.ServerConsole);
            }
        }

        /// <summary>
        /// The coach sets a move while White is to move. It shows only as highlights until the
        /// student plays f3, and then it is played. The student then opens the vacation prompt and
        /// declines it.
        /// </summary>
        [Fact]
        public void APremoveMadeOnTheOpponentsTurnIsPlayedOnTheirMoveAndAVacationIsAnnounced()
        {
            using (Programs programs = new Programs())
            {
                // Coach screen 1 comes 0.3 s after the early move at about 1 s, before the
                // student's f3 at about 3 s. Coach screen 2 comes 6 s later, after the premove has
                // run.
                var (coach, riya) = Game(programs,
                    Steps("wait 1", Move(12, 36), "wait 0.3", "show", "wait 6", "show"),
                    Steps("wait 3", Move(21, 21), "wait 3", "show", Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnVacation", "wait 0.5", "show",
                        "call PopupLayer/layer1/ConfirmationPopup OnNoClick", "wait 1"));
                string[] coachScreens = Screens(coach), riyaScreens = Screens(riya);
                // Square 52 is e7 (6 * 8 + 4) and square 36 is e5, the start and end of the
                // premove.
                Assert.Contains("Square(Clone)[52]/premoveHighlight", coachScreens[1]);
                Assert.Contains("Square(Clone)[36]/premoveHighlight", coachScreens[1]);
                Assert.DoesNotContain("notationItem(Clone)", coachScreens[1]);
                Assert.Contains("notationItem(Clone)[1]/description  \"1... e5\"", coachScreens[2]);
                Assert.Contains("notationItem(Clone)[1]/description  \"1... e5\"", riyaScreens[1]);
                // Away: the vacation's length is asked, and the line goes out
                Assert.Contains("ConfirmationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"On Vacation\"", riyaScreens[2]);
                Assert.Contains("popupView/customNoText  \"7 Days\"", riyaScreens[2]);
                Assert.Contains("<- 1100037", programs.ServerConsole);
            }
        }

        /// <summary>
        /// Places a white king on e1, a white rook on h1 and a black king on e8. White's kingside
        /// castling must be offered and kept through Solve, so 1. O-O is recorded.
        /// </summary>
        [Fact]
        public void PiecesPlacedFromThePickerMakeAPuzzleWhoseCastlingRightIsKept()
        {
            using (Programs programs = new Programs())
            {
                // Tap a picker, then a square; tap the picker left selected to drop it. Pickers: K Q R N B P (0-5); after Pick Black the king's is 6.
                static string[] Place(int picker, int square) { return new[] { "click " + Board + "pawnsLayer/SinglePawn[" + picker + "]", "wait 0.3", "click " + Board + "squaresHolder/Square[" + square + "]", "wait 0.3" }; }
                // Place(0, 4) puts a king on square 4 (e1), and Place(2, 7) puts a rook on square
                // 7 (h1). After Pick Black, Place(6, 60) puts the black king on square 60 (7 * 8 +
                // 4, e8). The final request plays e1g1 in the solved puzzle.
                string[] screens = Screens(programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnPuzzleClick", "wait 1", "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnEmptyBoardClick", "wait 0.5",
                    Place(0, 4), "click " + Board + "pawnsLayer/SinglePawn[6]", "wait 0.3", Place(2, 7), "click " + Board + "pawnsLayer/SinglePawn[7]", "wait 0.3",
                    "call GameTableController/layer2/Board OnPickPawnClick", "wait 0.3", Place(6, 60),
                    "call GameTableController/layer2/Board OnCastlingClick", "wait 0.5", "show", "call PopupLayer/layer2/CastlingOptionsPopup hidePopup", "wait 0.3",
                    "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 1", "call GameTableController/layer2/Board makeMovePawnRequest e1g1 false false true", "wait 1", "show")));
                Assert.Contains("popupView/whiteKingCheckmark", screens[1]);
                Assert.DoesNotContain("popupView/whiteKingGreyout", screens[1]);
                Assert.Contains("popupView/blackKingGreyout", screens[1]);
                Assert.DoesNotContain("Improper Puzzle", screens[2]);
                Assert.Contains("PuzzleVariationPanel(Clone)/whiteNotationText  \"1. O-O\\n\"", screens[2]);
            }
        }

        /// <summary>
        /// After e4 against the computer, the board is flipped from the game menu, and the game is
        /// resigned and reviewed. Text and a "!" annotation are added to the computer's reply, and
        /// a new move from the first position asks about a new variation.
        /// </summary>
        [Fact]
        public void TheBoardFlipsAndTheAnalysisViewAddsTextAndAnAnnotationAfterAMoveAndAsksBeforeAMoveMidGame()
        {
            using (Programs programs = new Programs())
            {
                const string holder = "call GameTableController/layer1/TeamGameChat/pgnHolder ";
                const string computer = Panel + "/panelHolder/TeamSelectionPanel[2]/teamSelectionPanelDynamicScroll/itemPrototype_2 OnRowClick true";
                // A "where" command prints a square's position; it is sent four times, and the x
                // values are checked below.
                const string a1 = "where " + Board + "squaresHolder/Square";
                string output = programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2", "call " + Panel + " FightAComputerClicked", "wait 1", "call " + computer, "wait 1",
                    "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 3", Move(20, 28), "wait 1.5",
                    a1, Menu, "wait 0.5", "call PopupLayer/layer1/GameMenuPopup OnFlipBoard", "wait 0.5", a1, Menu, "wait 0.5",
                    "call PopupLayer/layer1/GameMenuPopup OnResign", "wait 0.5", "call PopupLayer/layer1/ConfirmationPopup OnYesClick", "wait 3",
                    "call PopupLayer/layer2/LosePopup hidePopup", "wait 1", holder + "OnTextAfterClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/PGNAddTextPopup hidePopup", "wait 0.5", holder + "OnAnnotationClick", "wait 0.5",
                    "call PopupLayer/layer2/AnnotationPopup/BasePopupPrefab/popupView/listItem OnSelect", "wait 0.5", holder + "OnLeftArrowClick", "wait 0.5",
                    "call GameTableController/layer2/Board makeMovePawnRequest e7e5 false false true", "wait 1", "show", a1, holder + "OnFlipClick", "wait 0.5", a1));
                string[] screens = Screens(output);
                // a1 goes to the far corner by the game menu, stays there in the analysis view, whose flip brings it back
                MatchCollection at = Regex.Matches(output, "Square at \\((-?[\\d.]+), (-?[\\d.]+)");
                // The four positions in order: before the menu flip, after it, in the analysis
                // view after e7e5, and after the analysis view's own flip; a negative x is taken
                // as the a1 side.
                Assert.Equal(4, at.Count);
                Assert.StartsWith("-", at[0].Groups[1].Value);
                Assert.DoesNotMatch("^-", at[1].Groups[1].Value);
                Assert.DoesNotMatch("^-", at[2].Groups[1].Value);
                Assert.StartsWith("-", at[3].Groups[1].Value);
                Assert.Contains("PGNAddTextPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Text After the Move\"", screens[1]);
                // The computer's reply was a6, the last move when the text popup opened.
                Assert.Contains("PGNAddTextPopup(Clone)/BasePopupPrefab(Clone)/popupView/moveText  \"a6\"", screens[1]);
                Assert.Contains("ConfirmationPopup(Clone)/BasePopupPrefab(Clone)/headerText  \"New Variation?\"", screens[2]);
                Assert.Contains("1. e4</", screens[2]); // White's move, selected
                Assert.Contains("\">a6 !</link>", screens[2]); // Black's reply; the "!" picked in the annotation popup follows the move
            }
        }

        /// <summary>
        /// Reads a PGN whose single move follows 101 comments and checks that the move still
        /// reaches the puzzle view.
        /// </summary>
        [Fact]
        public void APgnGameKeepsItsMovesAfterMoreThanAHundredComments()
        {
            using (Programs programs = new Programs())
            {
                // The folder is the device path plus a suffix, so it is not among those Dispose
                // deletes; it is removed by hand below.
                string file = System.IO.Path.Combine(programs.Device() + "-pgn", "game.pgn");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                // Builds "{note 1} {note 2} ... {note 101}", one comment more than a hundred.
                string comments = string.Join(" ", Enumerable.Range(1, 101).Select(i => "{note " + i + "}"));
                // In the FEN position, Ra8 mates because the black king's own pawns block its
                // escape.
                System.IO.File.WriteAllText(file, "[Event \"Back rank\"]\n[Result \"1-0\"]\n[FEN \"6k1/5ppp/8/8/8/8/5PPP/R5K1 w - - 0 1\"]\n\n" + comments + " 1. Ra8# 1-0\n");
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", file);
                string screen = LastScreen(programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnPuzzleClick", "wait 1", "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadPGNClick", "wait 2",
                    "call PopupLayer/layer2/PGNListPopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel/dynamicScrollPanel/pgnLinkPrefabReference_0 OnCompletedGameClick", "wait 2", "show")));
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                // Cleanup happens before the assertions, so a failing check still leaves no folder
                // or variable behind.
                System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(file), true);
                Assert.Contains("PuzzleVariationPanel(Clone)/whiteNotationText  \"1. Ra8#\\n\"", screen);
            }
        }

        [Fact]
        public void APgnFileIsListedFromTheUploadMenuAndItsGameOpensAsAPuzzle()
        {
            using (Programs programs = new Programs())
            {
                // Same layout as the previous test: a suffixed folder outside the ones Dispose
                // removes.
                string file = System.IO.Path.Combine(programs.Device() + "-pgn", "game.pgn");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                System.IO.File.WriteAllText(file, "[Event \"Back rank\"]\n[White \"Riya Sharma\"]\n[Black \"Vikram Rao\"]\n[Result \"1-0\"]\n[FEN \"6k1/5ppp/8/8/8/8/5PPP/R5K1 w - - 0 1\"]\n\n1. Ra8# 1-0\n");
                // The file's White tag is the name the list row is expected to show.
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", file); // the file the open dialog answers with
                string[] screens = Screens(programs.Run(programs.Device(), Steps(LogIn("riya@knights.test", "student1"),
                    "call LobbyController/layer2/Player_buttons OnPuzzleClick", "wait 1", "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                    "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadPGNClick", "wait 2", "show",
                    "call PopupLayer/layer2/PGNListPopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel/dynamicScrollPanel/pgnLinkPrefabReference_0 OnCompletedGameClick", "wait 2", "show")));
                // Screen 1 is the PGN list, and screen 2 is the game opened as a puzzle.
                string screen = screens[1];
                System.Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(file), true);
                // The range text shows that the file gave exactly one game.
                Assert.Contains("PGNListPopup(Clone)/BasePopupPrefab(Clone)/popupView/rangeText  \"1-1 of 1\"", screen);
                Assert.Contains("pgnLinkPrefabReference_0/profilesHolder/PlayerViewNonGame(Clone)/playerName  \"Riya Sharma\"", screen);
                Assert.Contains("Board(Clone)/puzzleQuestionText  \"White to Play and Checkmate with Medium Difficulty.\"", screens[2]);
                Assert.Contains("PuzzleVariationPanel(Clone)/whiteNotationText  \"1. Ra8#\\n\"", screens[2]);
            }
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// Checks the move generator on hand-built FEN positions; moves are from-square and to-square
    /// names, with a piece letter added for promotion.
    /// </summary>
    public class ChessRulesTests
    {
        static List<string> Legal(string fen) { return ChessMoveUtils.GetLegalMoves(fen); }

        [Fact]
        public void CastlingEnPassantPromotionAndCheckFollowTheRules()
        {
            // Castling needs the right, empty squares and no attacked square on the king's way
            Assert.Contains("e1g1", Legal("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1"));
            Assert.Contains("e1c1", Legal("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1"));
            // Same position without K in the castling field: the kingside right is gone.
            Assert.DoesNotContain("e1g1", Legal("r3k2r/8/8/8/8/8/8/R3K2R w Qkq - 0 1"));
            // The black rook on f2 attacks f1, a square the king passes through.
            Assert.DoesNotContain("e1g1", Legal("r3k2r/8/8/8/8/8/5r2/R3K2R w KQkq - 0 1"));
            // A bishop on f1 blocks the king's path.
            Assert.DoesNotContain("e1g1", Legal("r3k2r/8/8/8/8/8/8/R3KB1R w KQkq - 0 1"));
            // En passant only right after the two-square step, and it is recorded by the move
            Assert.Contains("e5d6", Legal("4k3/8/8/3pP3/8/8/8/4K3 w - d6 0 1"));
            // Same position with no en passant square: the capture is not offered.
            Assert.DoesNotContain("e5d6", Legal("4k3/8/8/3pP3/8/8/8/4K3 w - - 0 1"));
            // Black's two-square step d7d5 must leave d6 as the en passant square of the new
            // position.
            Assert.Equal("d6", ChessMoveUtils.ApplyMove(ChessMoveUtils.ParseFEN("4k3/3p4/8/4P3/8/8/8/4K3 b - - 0 1"), "d7d5", false, false).enPassant);
            // A pawn on the last rank becomes the piece named, a plain name gives the queen
            Assert.Contains("e7e8n", Legal("8/4P3/8/8/8/8/k7/4K3 w - - 0 1"));
            // Given only from and to squares, the promotion defaults to a queen.
            Assert.Equal("e7e8q", ChessMoveUtils.FindMoveName(ChessMoveUtils.ParseFEN("8/4P3/8/8/8/8/k7/4K3 w - - 0 1"), "e7e8"));
            // A pinned piece may not leave its line; a king in check must get out of it
            Assert.DoesNotContain("e2d3", Legal("4r1k1/8/8/8/8/8/4B3/4K3 w - - 0 1"));
            // The e1 king is in check along the e-file, so e1e2 stays on the attacked line.
            Assert.All(Legal("4r1k1/8/8/8/8/8/8/4K3 w - - 0 1"), m => Assert.NotEqual("e1e2", m));
        }

        [Fact]
        public void NoLegalMoveIsMateInCheckAndStalemateOtherwise()
        {
            // The position after fool's mate: White is checkmated.
            ChessMoveUtils.Position mate = ChessMoveUtils.ParseFEN("rnb1kbnr/pppp1ppp/8/4p3/6Pq/5P2/PPPPP2P/RNBQKBNR w KQkq - 1 3");
            Assert.Empty(ChessMoveUtils.GetLegalMoves(mate));
            Assert.True(ChessMoveUtils.IsInCheck(mate, mate.whiteToMove));
            // Black's h8 king is not in check, but every square next to it is covered by the queen
            // or the king.
            ChessMoveUtils.Position stalemate = ChessMoveUtils.ParseFEN("7k/5Q2/6K1/8/8/8/8/8 b - - 0 1");
            Assert.Empty(ChessMoveUtils.GetLegalMoves(stalemate));
            Assert.False(ChessMoveUtils.IsInCheck(stalemate, false));
        }
    }
}
