/*
 * Creates piece-identification questions with the board hidden, giving each successive question
 * the next of six fixed answers, from pawn through king.
 */
using static CommonLib.CommonUtils;
using Messages;
using System;
using UnityEngine;
using UnityEngine.UI;

public class IdentifyChessmenWindow : BaseQuestionWindow
{
    /// <summary>
    /// Each entry is a letter, a name and a piece value separated by commas, split apart in
    /// AddPGNData.
    /// </summary>
    private string[] chessmenAnswer = new string[6]
    {
        "P,Pawn," + GameConstants.PIECE_VALUE["P"],
        "N,Knight," + GameConstants.PIECE_VALUE["N"],
        "B,Bishop," + GameConstants.PIECE_VALUE["B"],
        "R,Rook," + GameConstants.PIECE_VALUE["R"],
        "Q,Queen," + GameConstants.PIECE_VALUE["Q"],
        "K,King," + GameConstants.PIECE_VALUE["K"]
    };

    private int questionIndex;

    public override void SetBoard()
    {
        base.SetBoard();
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            Board.Instance.IsBoardVisible = false;
        }
        else
        {
            Board.Instance.gameObject.SetActive(false);
        }
        Board.Instance.FreeMovement = false;
    }

    public void ResetQuestionIndex()
    {
        questionIndex = 0;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        // questionIndex advances on every call and is valid only from 0 to 5, so at most six
        // questions can be added between ResetQuestionIndex calls; the letter, name and value go
        // to moveNotations, moveNames and variationName.
        string[] array = chessmenAnswer[questionIndex++].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        pgnData.FirstAnswer = new CourseAnswerVariation
        {
            moveNotations = array[0],
            moveNames = array[1],
            variationName = array[2],
            invalidMoveNo = 0
        };
    }
}
