/*
 * Keeps a scrollable list of board views, one for each answer variation of a question.
 * boardList[0] is a template that stays in the list and is only hidden. Every extra view is an
 * instantiated copy of it, placed under the same parent, and ClearAll destroys those copies. Each
 * view gets callbacks back into this scroller for adding a view, turning off editing, deleting
 * itself and choosing the correct answer. The views coordinate only through this list.
 */
using CommonLib;
using static CommonLib.CommonUtils;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardViewScroller : MonoBehaviour
{
    [SerializeField] private List<BoardViewDisplay> boardList;
    [SerializeField] private ScrollRect scroll;

    private GenericCallback onAnswerSelect;
    /// <summary>
    /// The initial board string given to every view. AddingBoardView sets it from the live board,
    /// and SetBoardViewData sets it from the first variation with invalidMoveNo 0. If no variation
    /// matches, it keeps its earlier value.
    /// </summary>
    private string finalAnswerString = "";
    private bool isCourseQuestion;

    private void Awake()
    {
        ClearAll();
    }

    public bool IsCourseQuestion { get { return isCourseQuestion; } set { isCourseQuestion = value; } }
    /// <summary>
    /// Checks only the template, since ClearAll hides it and every copy is made from it.
    /// </summary>
    public bool HasAnyActiveBoardView { get { return boardList[0].gameObject.activeSelf; } }
    public GenericCallback OnAnswerSelect { set { onAnswerSelect = value; } }

    public void AddingBoardView()
    {
        ClearAll();
        // After ClearAll the template is shown again with the current board as both its initial
        // and current string. Delete is turned off because it is the only view.
        finalAnswerString = Board.Instance.GetCurrentBoardFENString();
        boardList[0].gameObject.SetActive(true);
        setBoardViewData(boardList[0], finalAnswerString, finalAnswerString);
        boardList[0].EnableDelete(false);
    }

    /// <summary>
    /// The list must hold at least one item, because boardViewList[0] is read without a check.
    /// </summary>
    public void SetBoardViewData<T>(List<T> boardViewList) where T : BasePuzzleVariation
    {
        int boardViewCount = boardViewList.Count;

        for (int i = 0; i < boardViewCount; i++)
        {
            if (boardViewList[i].invalidMoveNo == 0)
            {
                finalAnswerString = boardViewList[i].moveNames;
                break;
            }
        }

        boardList[0].EnableDelete(false);
        setBoardViewData(boardList[0], finalAnswerString, boardViewList[0].moveNames);

        // Each later variation adds a copy and makes the view before it non-editable, so only the
        // newest view keeps its own editable state. With three variations, views 1 and 2 become
        // non-editable.
        for (int i = 1; i < boardViewCount; i++)
        {
            addBoardView(boardViewList[i].moveNames, false);
            boardList[i - 1].EditableView = false;
        }
        scrollToBottom();
    }

    /// <summary>
    /// Views call this overload; a new view starts at the initial string for both its initial and
    /// current board.
    /// </summary>
    private void addBoardView()
    {
        addBoardView(finalAnswerString, true);
        scrollToBottom();
    }

    private void addBoardView(string currentFen, bool autoScroll)
    {
        // Delete is turned on for the template before copying, so once there are two views, both
        // can be deleted.
        boardList[0].EnableDelete(true);
        BoardViewDisplay boardView = Instantiate(boardList[0]);
        boardList.Add(boardView);

        // worldPositionStays false lets the copy take its layout under the shared parent.
        boardView.transform.SetParent(boardList[0].transform.parent, false);
        setBoardViewData(boardView, finalAnswerString, currentFen);
    }

    private void setBoardViewData(BoardViewDisplay boardView, string initialFen, string currentFen)
    {
        boardView.SetCallbacks(new GenericCallback(addBoardView), new GenericCallback(MakeAllViewsNonEditable), new GenericCallbackWithData(deleteBoardView), new GenericCallbackWithData(deselectAllViews));
        // The index passed is the list count; the view is already in the list, so this is its
        // 1-based position.
        boardView.SetBoardView(boardList.Count, initialFen, currentFen, isCourseQuestion);
    }

    private void deleteBoardView(object deleteObject)
    {
        int boardViewCount = boardList.Count;
        BoardViewDisplay boardView = (BoardViewDisplay)deleteObject;
        // When a match is removed, i and the count are decremented so the element that moves into
        // slot i is still checked. The other views are renumbered to i + 1. If the removed view
        // was editable, the view just before it gets OnEditBoard(false). For example, deleting
        // index 2 of 4 renumbers the rest to 1, 2, 3 and makes index 1 leave edit mode.
        for (int i = 0; i < boardViewCount; i++)
        {
            if (boardList[i].Equals(boardView))
            {
                bool isBoardEditable = boardView.EditableView;
                Destroy(boardList[i].gameObject);
                boardList.RemoveAt(i);
                i--;
                boardViewCount--;
                if (isBoardEditable && i >= 0 && i < boardViewCount)
                {
                    boardList[i].OnEditBoard(false);
                }
            }
            else
            {
                boardList[i].SetIndex(i + 1);
            }
        }

        // A single remaining view cannot be deleted.
        if (boardList.Count == 1)
        {
            boardList[0].EnableDelete(false);
        }
    }

    /// <summary>
    /// Appends to the given list, or to a new one if it is null. Only active views are added, so a
    /// hidden template adds nothing.
    /// </summary>
    public List<T> GetBoardViewData<T>(List<T> answerList) where T : BasePuzzleVariation, new()
    {
        if (answerList == null)
        {
            answerList = new List<T>();
        }
        for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
        {
            if (boardList[i].gameObject.activeSelf)
            {
                answerList.Add(boardList[i].GetBoardViewData<T>());
            }
        }
        return answerList;
    }

    public bool HasBoardViewData
    {
        get
        {
            for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
            {
                if (boardList[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool HasCorrectAnswerBoardView
    {
        get
        {
            for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
            {
                if (boardList[i].gameObject.activeSelf && boardList[i].IsCorrectAnswer)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public string GetCorrectAnswerBoardView()
    {
        for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
        {
            if (boardList[i].gameObject.activeSelf && boardList[i].IsCorrectAnswer)
            {
                return boardList[i].GetBoardViewFen();
            }
        }
        // Returns an empty string when no active view is marked correct.
        return "";
    }

    public void SetSelectedAnswer(string answerValue)
    {
        foreach (BoardViewDisplay boardView in boardList)
        {
            // Every active view whose board string equals answerValue is marked, so more than one
            // can match; all others are cleared.
            boardView.IsCorrectAnswer = boardView.gameObject.activeSelf && boardView.GetBoardViewFen().Equals(answerValue);
        }
    }

    public void MakeAllViewsNonEditable()
    {
        for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
        {
            boardList[i].EditableView = false;
        }
    }

    private void deselectAllViews(object selectedObject)
    {
        BoardViewDisplay boardView = (BoardViewDisplay)selectedObject;
        for (int i = 0, boardCount = boardList.Count; i < boardCount; i++)
        {
            // The chosen view becomes the only correct answer, and then onAnswerSelect is
            // notified.
            boardList[i].IsCorrectAnswer = boardList[i].Equals(boardView);
        }
        onAnswerSelect?.Invoke();
    }

    private void scrollToBottom()
    {
        // The scroll runs 0.1 s later through Scene0Controller; any exception in that delayed call
        // is logged.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            // This is reqired to prevent disposed error
            try
            {
                // On a vertical ScrollRect, 0 is the bottom.
                scroll.verticalNormalizedPosition = 0;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
        });
    }

    public void ClearAll()
    {
        // Works backwards and always removes index 1, so each copy is removed from Board's
        // FreeMovementBoardChangeCallback before it is destroyed.
        for (int i = boardList.Count - 1; i >= 1; i--)
        {
            Board.Instance.FreeMovementBoardChangeCallback -= boardList[1].OnBoardChange;
            Destroy(boardList[1].gameObject);
            boardList.RemoveAt(1);
        }
        // The template is also removed from the board callback but only hidden, so later views can
        // still be copied from it.
        Board.Instance.FreeMovementBoardChangeCallback -= boardList[0].OnBoardChange;
        boardList[0].gameObject.SetActive(false);
    }
}
