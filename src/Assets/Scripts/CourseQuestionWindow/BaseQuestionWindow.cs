/*
 * A MonoBehaviour base for course question editor windows that drives the shared Board singleton.
 * SetBoard puts the board into an editable recording state, LoadQuestionData writes a stored
 * PGNLinkData's position, selected squares and arrows onto the board, AddPGNData reads them back
 * into the data, and ClearQuestion resets them. Every other virtual member defaults to a no-op, an
 * empty string, false or an empty list. The creation window reference is held for subclasses
 * through a write-only property.
 */
using System;
using UnityEngine;
using Messages;
using System.Collections.Generic;
using CommonLib;

public class BaseQuestionWindow : MonoBehaviour
{
    public MessageDataConstants.CourseQuestionType QuestionType
    {
        get
        {
            return questionType;
        }
        set
        {
            questionType = value;
        }
    }

    protected MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    protected CourseQuestionCreationWindow courseQuestionCreationWindow = null;

    /// <summary>
    /// Clears the pawn selection, puzzle question, video holder and marked squares, then enables
    /// free movement and square marking in creator view, with recording on and analysis off.
    /// </summary>
    public virtual void SetBoard()
    {
        Board.Instance.gameObject.SetActive(true);
        Board.Instance.IsBoardVisible = true;
        Board.Instance.AlwaysDisableBoard = false;
        Board.Instance.RemoveVideoHolder();
        Board.Instance.SelectedPawn = null;
        Board.Instance.HidePuzzleQuestion();
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();
        Board.Instance.EnableMarkSquaresButton = true;
        Board.Instance.ClearAllMarkedSquares();
        Board.Instance.MoveSingleSideChessmen = false;

        Board.Instance.IsAnalysis = false;
        Board.Instance.IsRecording = true;
    }

    public CourseQuestionCreationWindow CourseQuestionCreationWindow
    {
        set
        {
            courseQuestionCreationWindow = value;
        }
    }

    public virtual void RecordMove(List<string[]> moveList)
    {
       
    }

    public virtual void AutoStopMovePlay()
    {
        
    }

    public virtual void OnSelectedSquareChange(Square square)
    {

    }

    public virtual void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        if(setupBoard)
        {
            string fen = questionData.FEN;
            // The second FEN field is the side to move, so for "8/8/8/8/8/8/8/K6k b - - 0 1"
            // fenParts[1] is "b" and black moves first; a FEN with no space skips board setup.
            string[] fenParts = fen.Split(ValueConstants.SPACE_SPLIT_OPTION);
            // Setup errors are only logged, so squares and arrows are still applied after a failed
            // setup.
            try
            {
                if (fenParts.Length > 1)
                {
                    bool isWhitesMove = "w".Equals(fenParts[1], StringComparison.OrdinalIgnoreCase);
                    Board.Instance.SetupInitialBoard(fen, isWhitesMove, 0);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }

            Board.Instance.SelectSquares(questionData.SelectedSquares);
            Board.Instance.DrawArrows<BaseArrow>(questionData.ArrowList);
        }

        // Creator view is reapplied even when setupBoard is false.
        Board.Instance.SetPuzzleCreatorView();
    }

   
    public virtual string ValidateInputs()
    {
        return "";
    }

    public virtual void AddPGNData(PGNLinkData pgnData)
    {
        // An inactive board leaves pgnData unchanged.
        if (Board.Instance.gameObject.activeSelf)
        {
            
            Board.Instance.SelectedPawn = null;
            pgnData.RotateBoard = false;
            // A hidden board keeps the stored FEN, while arrows and squares are still replaced.
            if (Board.Instance.IsBoardVisible)
            {
                pgnData.FEN = Board.Instance.GetCurrentBoardFENString();
            }

            //Update Arrows
            pgnData.ArrowList.Clear();
            // The list is cleared first, so arrows removed from the board are dropped, and a null
            // result leaves it empty.
            List<CourseArrow> arrowList = Board.Instance.GetAllArrows<CourseArrow>();
            if (null != arrowList)
            {
                foreach (CourseArrow arrow in arrowList)
                {
                  pgnData.ArrowList.Add(arrow);  
                }
            }

            //Update Selected Squares
            pgnData.SelectedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
        }
    }

    public virtual bool HasAnalysisMove
    {
        get
        {
            return false;
        }
    }

    public virtual bool HasSelectedAboveFirstMove
    {
        get
        {
            return false;
        }
    }

    public virtual List<MessageDataConstants.GameQuestionType> SelectedGameQuestionTypes
    {
        get
        {
            return new List<MessageDataConstants.GameQuestionType>();
        }
    }

    public virtual void ClearQuestion()
    {
        Board.Instance.SelectedPawn = null;
        Board.Instance.RotateBoard = false;
        // Passing null clears the selected squares; the position itself is left on the board.
        Board.Instance.SelectSquares(null);
        Board.Instance.ClearAllArrows();
    }
}
