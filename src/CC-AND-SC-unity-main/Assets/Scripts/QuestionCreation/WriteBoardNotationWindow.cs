/*
 * Edits a question answered by writing notation, taken either from moves played on the board or
 * from squares selected on it. OnEditBoardClick enters free editing and drops the answers.
 * HandleAddAnswerView fixes the current position and switches the board to move recording or
 * square selection. RecordMove and OnSelectedSquareChange both feed the answer holder. Answers are
 * saved as one space-joined string, with moveNotations holding "Square" or "Notation" so loading
 * can restore the mode.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class WriteBoardNotationWindow : BaseQuestionWindow
{
    [SerializeField]
    private GameObject layoutPanel;
    [SerializeField]
    private GameObject addAnswerButton;
    [SerializeField]
    private GameObject editBoardButton;

    [SerializeField]
    private NotationAnswerHolder notationAnswerHolder;

    /// <summary>
    /// True only in square-selection answer mode, so square changes made while editing or recording
    /// moves are ignored.
    /// </summary>
    private bool trackSquareSelectionChange = false;

    void Awake()
    {
        notationAnswerHolder.IsQuestion = true;
        OnEditBoardClick(false);
    }

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.RotateBoard = false;
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        if (questionData.CourseAnswers.Count > 0)
        {
            string notationType = questionData.FirstAnswer.moveNotations;
            // Stored answers are split on spaces and trimmed, so "e4 Nf3" gives two answers.
            string[] answerList = questionData.FirstAnswer.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            int answerCount = answerList.Length;
            List<string> answers = new List<string>();
            for (int i = 0; i < answerCount; i++)
            {
                answers.Add(answerList[i].Trim());
            }

            // A moveNotations value containing "Notation" restores move mode; "Square" restores
            // square selection.
            HandleAddAnswerView(notationType.Contains("Notation"));
            notationAnswerHolder.AddAnswerList(answers);
            inactivateAndActivateScroller();
        }
    }

    public override string ValidateInputs()
    {
        string errorMsg = "";
        if (notationAnswerHolder.AnswerList.Count == 0)
        {
            errorMsg = "Please Add Notation Answers";
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);

        List<string> answerList = notationAnswerHolder.AnswerList;
        int answerCount = answerList.Count;
        if (answerCount > 0)
        {
            CourseAnswerVariation courseAnswer = new CourseAnswerVariation();
            // The mode is read from the board so loading can restore it. Answers are joined with
            // single spaces, so ["e4", "Nf3"] becomes "e4 Nf3".
            courseAnswer.moveNotations = (Board.Instance.IsBoardSquareSelection ? "Square" : "Notation");
            courseAnswer.moveNames = answerList[0];
            courseAnswer.invalidMoveNo = 0;
            for (int i = 1; i < answerCount; i++)
            {
                courseAnswer.moveNames += " " + answerList[i];
            }

            pgnData.FirstAnswer = courseAnswer;
        }
        
        pgnData.FEN = Board.Instance.InitialFEN;
    }

    public void OnAddAnswerClick(bool isMoveNotation)
    {
        AudioObject.Instance.PlayButtonClick();
        HandleAddAnswerView(isMoveNotation);
    }

    public void HandleAddAnswerView(bool isMoveNotation)
    {
        editBoardButton.SetActive(true);
        addAnswerButton.SetActive(false);
        notationAnswerHolder.gameObject.SetActive(true);

        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        Board.Instance.IsBoardSquareSelection = !isMoveNotation;

        // Square mode starts tracking, hides the mark squares button and loads the squares already
        // selected at once.
        if (!isMoveNotation)
        {
            trackSquareSelectionChange = true;
            Board.Instance.EnableMarkSquaresButton = false;
            OnSelectedSquareChange(null);
        }

        // The edited position becomes the starting board for answers.
        string[] fenArray = Board.Instance.GetCurrentBoardFENArray();
        string fenString = Utilities.GetFENStringFromArray(fenArray);
        Board.Instance.SetupInitialBoard(fenString, true, 0, true, false);
        Board.Instance.setupBoard(fenArray, true, true);
        inactivateAndActivateScroller();
    }

    public override void OnSelectedSquareChange(Square square)
    {
        if (trackSquareSelectionChange)
        {
            updateNotationAnswer(Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>().squareNameList);
        }
    }

    public override void RecordMove(List<string[]> moveList)
    {
        List<string> notationList = new List<string>();
        int moveCount = moveList.Count;
        for (int i = 0; i < moveCount; i++)
        {
            int providedMoveCount = moveList[i].Length;
            for (int j = 0; j < providedMoveCount; j++)
            {
                string move = moveList[i][j];
                if (move != null && move.Length > 0)
                {
                    // Skips null or empty entries, and takes the seventh space-separated field of
                    // each move string as its notation.
                    notationList.Add(move.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[6]);
                }
            }
        }

        updateNotationAnswer(notationList);
    }

    private void updateNotationAnswer(List<string> notationList)
    {
        notationAnswerHolder.AddAnswerList(notationList);
        inactivateAndActivateScroller();
    }

    public void OnEditBoardClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        addAnswerButton.SetActive(true);
        editBoardButton.SetActive(false);

        notationAnswerHolder.ClearAll();
        notationAnswerHolder.gameObject.SetActive(false);

        // Restores the mark squares button only when leaving square mode, undoing what
        // HandleAddAnswerView set.
        if (Board.Instance.IsBoardSquareSelection)
        {
            Board.Instance.EnableMarkSquaresButton = true;
            Board.Instance.IsBoardSquareSelection = false;
        }

        Board.Instance.SelectedPawn = null;
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();

        trackSquareSelectionChange = false;
        inactivateAndActivateScroller();
    }

    /// <summary>
    /// Turning the layout panel off and on again after 0.1 seconds makes Unity lay it out again
    /// with the new answer rows.
    /// </summary>
    private void inactivateAndActivateScroller()
    {
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            layoutPanel.SetActive(false);
            layoutPanel.SetActive(true);
        });
    }

    public override void ClearQuestion()
    {
        OnEditBoardClick(false);
        base.ClearQuestion();
    }
}
