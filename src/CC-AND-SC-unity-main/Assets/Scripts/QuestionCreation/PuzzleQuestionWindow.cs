/*
 * Edits a puzzle-style course question in one of two modes. In board-editing mode, pieces are
 * placed freely. In answer mode, moves played on the board are recorded as solution variations in
 * the puzzle solver. OnEditBoardClick enters edit mode and discards recorded answers, while
 * OnAddAnswerClick fixes the current position as the starting board and enters answer mode. The
 * question type decides the extras: single-side moves, board-option answers for
 * IdentifyBoardAfterMoves, or a selectable result text for the other types.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

public class PuzzleQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private GameObject addAnswerButton;
    [SerializeField]
    private GameObject editBoardButton;

    [SerializeField]
    private PuzzleSolver puzzleSolver;
    [SerializeField]
    private GameObject resultHolder;

    [SerializeField]
    private Text resultText;

    /// <summary>
    /// Registers only the submit callback, then starts in edit mode with no answers.
    /// </summary>
    void Awake()
    {
        puzzleSolver.IsCourseQuestion = true;
        puzzleSolver.SetCallbacks(onPuzzleSolverSubmit, null, null);

        ClearQuestion();
    }

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.RotateBoard = false;
        // The result selector is shown only for types other than MoveSingleSide and
        // IdentifyBoardAfterMoves, and AddPGNData saves the result only while it is shown.
        switch (questionType)
        {
            case CourseQuestionType.MoveSingleSide:
                Board.Instance.MoveSingleSideChessmen = true;
                resultHolder.SetActive(false);
                break;

            case CourseQuestionType.IdentifyBoardAfterMoves:
                puzzleSolver.SetAsBoardOptionsDisplay(null);
                resultHolder.SetActive(false);
                break;

            default:
                resultHolder.SetActive(true);
                break;
        }
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        if (questionData.QuestionType == CourseQuestionType.Puzzle)
        {
            resultText.text = questionData.ResultText;
        }

        // Saved answers switch the window to answer mode without sound, which also skips the
        // start-position check, before the variations are restored onto the solver.
        if (questionData.CourseAnswers.Count > 0)
        {
            OnAddAnswerClick(false);
            puzzleSolver.SetSavedData<BasePuzzleVariation>(questionData.CourseAnswers, 2, questionData.FEN, questionType == CourseQuestionType.IdentifyBoardAfterMoves, questionData.GenerateRecordedVariationList(), false);
        }
    }

    /// <summary>
    /// Checks run in order and a later failure overwrites an earlier message. So for
    /// IdentifyBoardAfterMoves, a missing correct board view is reported ahead of missing answers.
    /// </summary>
    public override string ValidateInputs()
    {
        string errorMsg = "";
        if (questionType != CourseQuestionType.Puzzle && !puzzleSolver.HasAnyVariation)
        {
            errorMsg = "Please Add Answers";
        }

        if (questionType == CourseQuestionType.IdentifyBoardAfterMoves)
        {
            if (!puzzleSolver.HasBoardViewData)
            {
                errorMsg = "Please Add Answer Board Views";
            }

            if (!puzzleSolver.HasCorrectAnswerBoardView)
            {
                errorMsg = "Please add Correct Answer Board View";
            }
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);

        pgnData.SetCourseAnswers(puzzleSolver.GetPuzzleVariations<CourseAnswerVariation>(true, questionType == CourseQuestionType.IdentifyBoardAfterMoves));
        // A Puzzle with no answers keeps the edited board as its position; otherwise the starting
        // board fixed when answer mode began is saved.
        pgnData.FEN = (questionType == CourseQuestionType.Puzzle && !puzzleSolver.HasAnyVariation) ? Board.Instance.GetCurrentBoardFENString(null) : Board.Instance.InitialFEN;
        
        if (resultHolder.gameObject.activeSelf) {
            pgnData.ResultText = resultText.text;
        }
    }

    public void OnResultClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // The result choices come from the stored feature message, and the chosen item replaces
        // the result text.
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        RangeSelectionPopup rSPopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        rSPopup.SetData("Puzzle Result", resultText.text, abFeatures.puzzleResult, delegate(string selectedItem, int selectedIndex)
        {
            resultText.text = selectedItem;
        });
        rSPopup.showPopup(0f);
    }

    public void OnAddAnswerClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();

            // Only on a user click, and not for IdentifyBoardAfterMoves: answers cannot start from
            // the standard starting position, compared by its piece-placement field alone.
            if (questionType != CourseQuestionType.IdentifyBoardAfterMoves && Board.Instance.GetCurrentBoardFENArray()[0].Equals("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION,System.StringSplitOptions.RemoveEmptyEntries)[0]))
            {
                Toast.Instance.ShowToast("The Puzzle should not be the Initial Board Setup. Please create a proper puzzle to continue.", 7f, Toast.DisplayPosition.Middle);
                return;
            }
        }

        editBoardButton.SetActive(true);
        addAnswerButton.SetActive(false);
        puzzleSolver.gameObject.SetActive(true);

        if (questionType == CourseQuestionType.IdentifyBoardAfterMoves)
        {
            puzzleSolver.SetAsBoardOptionsDisplay(null);
        }

        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();

        // The edited position becomes the initial board, with the side to move taken from the
        // second FEN field, so recorded moves start from it.
        string[] boardInitialSetup = Board.Instance.GetCurrentBoardFENArray();
        string boardInitialFEN = Utilities.GetFENStringFromArray(boardInitialSetup);

        Board.Instance.SelectedPawn = null;
        Board.Instance.SetupInitialBoard(boardInitialFEN, (boardInitialSetup[1].Equals("w")), 0, true, false);
        Board.Instance.setupBoard(boardInitialSetup, true, true);
    }

    public override void RecordMove(List<string[]> moveList)
    {
        puzzleSolver.RecordMove(moveList, false, "");
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    public void OnEditBoardClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        addAnswerButton.SetActive(true);
        editBoardButton.SetActive(false);

        // Move playback stops before the answers are dropped and the board returns to free
        // placement.
        AutoStopMovePlay();

        // Auto Clear Answers
        puzzleSolver.ClearAllVariations();
        puzzleSolver.gameObject.SetActive(false);

        Board.Instance.SelectedPawn = null;
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();
    }

    /// <summary>
    /// After a submit, an active board view keeps the solver open and the board locked with an
    /// empty setup; without one, the board goes back to free editing.
    /// </summary>
    private void onPuzzleSolverSubmit(object puzzleVariationList)
    {
        if (puzzleSolver.HasAnyActiveBoardView)
        {
            puzzleSolver.gameObject.SetActive(true);
            Board.Instance.FreeMovement = false;
            Board.Instance.RemovePuzzleCreatorView();
            Board.Instance.setupBoard(new string[0], true, true);
        }
        else
        {
            Board.Instance.SelectedPawn = null;
            Board.Instance.FreeMovement = true;
            Board.Instance.SetPuzzleCreatorView();
        }

        puzzleSolver.OnSuccessfullAnswerSubmit();
    }

    public override void ClearQuestion()
    {
        // Returns to edit mode, clearing the answers and unlocking the board, before the base
        // reset runs.
        OnEditBoardClick(false);
        base.ClearQuestion();
    }
}
