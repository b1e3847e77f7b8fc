/*
 * Creates questions answered by marking squares: validation needs at least one square selected on
 * the board, and the answer stores the square names as one string.
 */
using static CommonLib.CommonUtils;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class MarkOnTheBoardWindow : BaseQuestionWindow
{
    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.RotateBoard = false;
    }

    public override string ValidateInputs()
    {
        string result = "";
        if (Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>().squareNameList.Count == 0)
        {
            result = "Please select the answer squares.";
        }
        return result;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        string moveNames = "";
        int count = pgnData.SelectedSquares.squareNameList.Count;
        for (int i = 0; i < count; i++)
        {
            // Each name is followed by a space, so squares e4 and d5 give "e4 d5 " with a trailing
            // space.
            moveNames = moveNames + pgnData.SelectedSquares.squareNameList[i] + " ";
        }
        pgnData.FirstAnswer = new CourseAnswerVariation
        {
            moveNames = moveNames,
            invalidMoveNo = 0
        };
    }
}
