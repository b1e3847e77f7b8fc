/*
 * Edits a question whose answer is each side's relative value. The fields are prefilled from the
 * board and refreshed whenever the board changes during free movement. White's value is saved in
 * the first answer's moveNames and Black's in moveNotations.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class RelativeValueQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private InputField whiteValue;
    [SerializeField]
    private InputField blackValue;

    /// <summary>
    /// Subscribes to board changes and fills the fields once at start. OnDestroy removes the
    /// handler, so the shared board stops calling into a destroyed window.
    /// </summary>
    void Awake()
    {
        Board.Instance.FreeMovementBoardChangeCallback += boardChangeCallback;
        boardChangeCallback();
    }

    private void boardChangeCallback()
    {
        int[] value = Board.Instance.GetRelativeValue();
        whiteValue.text = value[0].ToString() ?? "";
        // Black's value is shown negated, so -5 from the board appears as 5.
        blackValue.text = ((-value[1]).ToString()) ?? "";
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        whiteValue.text = questionData.FirstAnswer.moveNames;
        blackValue.text = questionData.FirstAnswer.moveNotations;
    }

    public override string ValidateInputs()
    {
        string errorMsg = "";
        if (whiteValue.text.Length == 0)
        {
            errorMsg = "Please enter White's Value.";
        }
        else if (blackValue.text.Length == 0)
        {
            errorMsg = "Please enter Black's Value.";
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);

        pgnData.FirstAnswer = new CourseAnswerVariation()
        {
            moveNames = whiteValue.text,
            moveNotations = blackValue.text,
            invalidMoveNo = 0
        };
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        whiteValue.text = "";
        blackValue.text = "";
    }

    void OnDestroy()
    {
        Board.Instance.FreeMovementBoardChangeCallback -= boardChangeCallback;
    }
}
