using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>The start's typed input on a board set up by the app: same-named squares by their printed paths, presses and drags where they land, a list's rows.</summary>
    public class StartTests
    {
        const string Board = "GameTableController/layer2/Board/";
        /// <summary>
        /// The printed path carries "(Clone)" and a full panel path, unlike the paths the commands
        /// type.
        /// </summary>
        const string Notation = "GameTableController/layer2/PuzzleSolver(Clone)/variationParent/PuzzleVariationPanel(Clone)/whiteNotationText";

        // A coach's new puzzle: the board is set up (its pieces from PawnSprites) with a rook on a1, recording its solution
        static string[] RookOnA1()
        {
            return Then(LogIn("coach@knights.test", "coach123"),
                "call LobbyController/layer2/Player_buttons OnPuzzleClick", "wait 2",
                "call PopupLayer/layer2/PuzzlePopup OnCreatePuzzleClick", "wait 3",
                "call PopupLayer/layer2/UploadGamesMenuPopup OnUploadFENClick", "wait 1",
                "type PopupLayer/layer2/FenUploadPopup/BasePopupPrefab/popupView/inputField 6k1/5ppp/8/8/8/8/5PPP/R5K1 w - - 0 1",
                "call PopupLayer/layer2/FenUploadPopup OnUpdateClick", "wait 2",
                "call GameTableController/layer2/PuzzleCreator OnSolveClick", "wait 2");
        }

        [Fact]
        public void ATypedPressOnAPieceAndASquareMovesIt()
        {
            using (Programs programs = new Programs())
            {
                string output = programs.Run(programs.Device(), Then(RookOnA1(),
                    "click " + Board + "pawnsLayer/SinglePawn[7]", "wait 0.5", "show",
                    "click " + Board + "squaresHolder/Square[56]", "wait 1", "show",
                    "call GameTableController/layer2/PuzzleSolver OnSubmitClick", "wait 2", "show"));
                string[] screens = output.Split("--- screen ---");
                // the rook's squares are highlighted, each reached by the indexed path that show prints
                Assert.Contains("squaresHolder/Square(Clone)[56]/highlight", screens[1]);
                // Shows that only squares the rook can reach are lit.
                Assert.DoesNotContain("squaresHolder/Square(Clone)[9]/highlight", screens[1]);
                Assert.Contains(Notation + "  \"1. Ra8#\\n\"", screens[2]);
                // the share list's prototype carries its row component (a GroupSelectionRow): one row a group or player
                Assert.Contains("dynamicScrollView/itemPrototype_1/groupName  \"Evening Batch\"", screens[3]);
            }
        }

        [Fact]
        public void ADragReleasesOnTheSquareUnderThePointer()
        {
            using (Programs programs = new Programs())
            {
                string screen = LastScreen(programs.Run(programs.Device(), Then(RookOnA1(),
                    "drag " + Board + "pawnsLayer/SinglePawn[7] " + Board + "squaresHolder/Square[48]", "wait 1", "show")));
                Assert.Contains(Notation + "  \"1. Ra7\\n\"", screen);
            }
        }
    }
}
