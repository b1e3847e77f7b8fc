/*
 * Runs the answer panel for a course question or coaching task on the shared Board. BoardIsReady
 * sizes the panel and replaces the answer window for the question type (see addQuestionView). It
 * then sets up the Board singleton: recording, timers, FEN position, rotation, title and hint.
 * Last, it hands the question to that child window. Board events reach the child only while
 * isResettingQuestion is false. Validation results come back through OnTryingAnswerResponse, which
 * returns the child's saved variations.
 */
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using Messages;
using static Messages.MessageDataConstants;
using System.Collections.Generic;

public class CourseAnswerWindow : MonoBehaviour
{
    /// <summary>
    /// Parent transform under which the answer window prefab for the question type is created.
    /// </summary>
    [SerializeField] private Transform windowHolder;
    
    /// <summary>
    /// Set by BoardIsReady. The properties and OnTryingAnswerResponse read it without a null check,
    /// so they need BoardIsReady to have run first.
    /// </summary>
    private BaseQuestion question;

    /// <summary>
    /// Current child answer window, or null before the first BoardIsReady or when the question type
    /// has no case in addQuestionView. Only HasAnalysisMove and HasSelectedAboveFirstMove check it
    /// for null.
    /// </summary>
    private CourseBaseAnswerWindow window;

    /// <summary>
    /// True while BoardIsReady changes the board, so the forwarding methods below drop the events
    /// that setup raises.
    /// </summary>
    private bool isResettingQuestion = false;

    /// <summary>
    /// In online coaching the panel fills its parent's rect. Otherwise it copies BottomBG's size
    /// and local position, which puts it over the bottom background.
    /// </summary>
    private void setPanelSize()
    {
        if(GameTableController.Instance.IsOnlineCoaching)
        {
            ((RectTransform)transform).sizeDelta = ((RectTransform)transform.parent.transform).rect.size;
        }
        else
        {
            float width = GameTableController.Instance.BottomBG.sizeDelta.x;
            float height = GameTableController.Instance.BottomBG.sizeDelta.y;
            ((RectTransform)transform).sizeDelta = new Vector2(width, height);
            transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
        }
    }

    public void BoardIsReady(BaseQuestion question)
    {
        // Raised before any board change so events from the setup below are not passed to the old
        // or new child window.
        isResettingQuestion = true;

        setPanelSize();
        this.question = question;
        // The new child is created here but configured only at the end, after the flag is cleared.
        addQuestionView();
        Board.Instance.IsBoardVisible = true;
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();

        GameTableController.Instance.IdealTimeToSolveInSeconds = question.idealTimeToSolve;

        // A null or empty FEN leaves the board as it is. Otherwise the FEN needs at least two
        // space-separated fields, because field 1 is the side to move: "… w KQkq - 0 1" gives "w",
        // so white moves first.
        if (this.question.fen != null && this.question.fen.Length > 0)
        {
            string[] fenValues = this.question.fen.Split(' ');
            Board.Instance.SetupInitialBoard(this.question.fen, "w".Equals(fenValues[1]), 0, true);
            Board.Instance.setupBoard(fenValues, true, true);
        }

        Board.Instance.EnableMarkSquaresButton = false;

        Board.Instance.RotateBoard = this.question.rotateBoard;

        // Course questions prefix their item's index value and also show their stored time taken;
        // coaching tasks prefix their task ID. For example, index "3" and title "Fork" give "3:
        // Fork".
        string titleStr = "";
        
        if (this.question is CourseQuestion)
        {
            titleStr = ((CourseQuestion)this.question).questionItem.indexValue + ": ";
            Board.Instance.ShowTimeElapsed(((CourseQuestion)this.question).questionItem.mySolution.timeTaken, 0, 0);
        }
        else if (this.question is CoachingTaskMessage)
        {
            titleStr = ((CoachingTaskMessage)this.question).taskID + ": ";
        }

        titleStr = titleStr + this.question.title;

        Board.Instance.ShowQuestionAndHint(titleStr, this.question.hint);

        if(this.question.type != (int)CourseQuestionType.Evaluation && this.question.type != (int)CourseQuestionType.MarkOnBoard) // MarkOnTheBoardAnswerWindow clears the squares and turns selection on itself
        {
            // The lambda reads this.question when it runs 0.1 s later, not now. If BoardIsReady is
            // called again within that time, the newer question's squares and arrows are drawn.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                Board.Instance.IsBoardSquareSelection = false;

                if (this.question is CourseQuestion)
                {
                    CourseQuestion course = (CourseQuestion)this.question;
                    Board.Instance.SelectSquares(course.courseSelectedSquare);
                    Board.Instance.DrawArrows(course.arrowList);
                }
                else if(this.question is CoachingTaskMessage)
                {
                    CoachingTaskMessage task = (CoachingTaskMessage)this.question;
                    Board.Instance.SelectSquares(task.selectedSquares);
                    Board.Instance.DrawArrows(task.arrowList);
                }
            });
        }

        isResettingQuestion = false;

        // Input evaluation is switched off while SetCourseQuestion loads the question and switched
        // back on afterwards. IsEvaluation is true only for the Evaluation type.
        if(window != null)
        {
            window.AnswerWindowHolder = this;
            window.SetWindowSize();
            window.EvaluateAnswerInput = false;
            window.SetCourseQuestion(this.question, IsEvaluation: this.question.type == (int)CourseQuestionType.Evaluation);
            window.EvaluateAnswerInput = true;
        }
    }

    /// <summary>
    /// Destroys any previous child, then creates one for the type. MoveSingleSide,
    /// IdentifyBoardAfterMoves and Puzzle share PuzzleAnswerWindow. For Video, this panel's height
    /// is also set to 100. Any other type leaves window null.
    /// </summary>
    private void addQuestionView()
    {
        if (window != null)
        {
            Destroy(window.gameObject);
            window = null;
        }

        switch ((CourseQuestionType)question.type)
        {
            case CourseQuestionType.Theory:
                window = PrefabHandler.Instance.getNewPrefab<TheoryAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.Video:
                window = PrefabHandler.Instance.getNewPrefab<VideoAnswerWindow>(windowHolder.transform);
                ViewUtils.SetHeight(transform, 100);
                break;
            case CourseQuestionType.YesNo:
                window = PrefabHandler.Instance.getNewPrefab<YesNoAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.MultipleChoice:
                window = PrefabHandler.Instance.getNewPrefab<MultipleChoiceAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.WriteNotation:
                window = PrefabHandler.Instance.getNewPrefab<WriteBoardNotationAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.MarkOnBoard:
                window = PrefabHandler.Instance.getNewPrefab<MarkOnTheBoardAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.IdentifyChessmen:
                window = PrefabHandler.Instance.getNewPrefab<IdentifyChessmenAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.RelativeValueOfChessmen:
                window = PrefabHandler.Instance.getNewPrefab<RelativeValueAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.MoveSingleSide:
            case CourseQuestionType.IdentifyBoardAfterMoves:
            case CourseQuestionType.Puzzle:
                window = PrefabHandler.Instance.getNewPrefab<PuzzleAnswerWindow>(windowHolder.transform);
                break;
            case CourseQuestionType.Game:
                window = PrefabHandler.Instance.getNewPrefab<GameAnswerWindow>(windowHolder.transform);
                break;
        }
    }

    /// <summary>
    /// Each of these four forwarders passes the event to the child only when no question is being
    /// set up; they assume window is not null.
    /// </summary>
    public void OnSelectedSquareChange(Square square)
    {
        if (!isResettingQuestion)
        {
            window.OnSelectedSquareChange(square);
        }
    }

    public void RecordMove(List<string[]> recordList)
    {
        if (!isResettingQuestion)
        {
            window.RecordMove(recordList);
        }
    }

    public void AutoCallRemoveLastMove()
    {
        if (!isResettingQuestion)
        {
            window.AutoCallRemoveLastMove();
        }
    }

    public void AutoStopMovePlay()
    {
        if (!isResettingQuestion)
        {
            window.AutoStopMovePlay();
        }
    }
    /// <summary>
    /// Casts the raw int fields: type to CourseQuestionType, and puzzleResult to GameQuestionType.
    /// </summary>
    public CourseQuestionType GetCourseQuestionType
    {
        get
        {
            return (CourseQuestionType)question.type;
        }
    }
    public GameQuestionType GetGameQuestionType
    {
        get
        {
            return (GameQuestionType)question.puzzleResult;
        }
    }

    /// <summary>
    /// Delegates straight to the child window, so it needs a child to exist.
    /// </summary>
    public bool HasAnyUnsavedVariation
    {
        get
        {
            return window.HasAnyUnsavedVariation;
        }
    }

    public bool IsInGameVariationAnalysis
    {
        get
        {
            return window.IsInGameVariationAnalysis;
        }
    }

    public void SaveAllVariations()
    {
        window.SaveAllVariations();
    }

    /// <summary>
    /// Shows bestMove on the board only when the validation was not caused by a delete, and only
    /// for MoveSingleSide and IdentifyBoardAfterMoves. The child always receives isValid. Both
    /// pending flags are then cleared, and the child's saved variations are returned.
    /// </summary>
    public List<TaskAnswerVariation> OnTryingAnswerResponse(string bestMove, bool isValid)
    {
        if (!window.ValidatedDueToDelete)
        {
            //This is because the moving response is shown at the begining only for move single side, so answer response should show only for those cases
            
            if (question.type == (int)CourseQuestionType.MoveSingleSide || question.type == (int)CourseQuestionType.IdentifyBoardAfterMoves)
            {
                Board.Instance.ValidateMoveResponse(bestMove, true, true);
            }
        }

        window.OnTryingCourseAnswerResponse(isValid);
        window.WaitingForValidateResponse = false;
        window.ValidatedDueToDelete = false;

        return window.GetSavedAnswerList<TaskAnswerVariation>();
    }

    public long CurrentlySolvingFileID
    {
        get
        {
            // Coaching tasks have no file, so this gives 0 for them.
            return (question is CourseQuestion) ? ((CourseQuestion)question).questionItem.fileID : 0;
        }
    }

    public bool HasAnalysisMove
    {
        get
        {
            // False when there is no child window yet.
            return window != null ? window.HasAnalysisMove : false;
        }
    }

    public bool HasSelectedAboveFirstMove
    {
        get
        {
            return window != null ? window.HasSelectedAboveFirstMove : false;
        }
    }
}
