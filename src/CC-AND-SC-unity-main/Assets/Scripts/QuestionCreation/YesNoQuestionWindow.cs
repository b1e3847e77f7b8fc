/*
 * Edits a yes/no question with an optional rotated board. Both marks start cleared, and choosing
 * one clears the other. The answer is saved as two variations: the correct choice with
 * invalidMoveNo 0 first, then the other with invalidMoveNo 1. Loading reads back the first entry
 * with invalidMoveNo 0.
 */
using Messages;
using UnityEngine;

public class YesNoQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private GameObject noRightMark;
    [SerializeField]
    private GameObject yesRightMark;
    [SerializeField]
    private GameObject rotateRightMark;

    void Awake()
    {
        noRightMark.SetActive(false);
        yesRightMark.SetActive(false);
        rotateRightMark.SetActive(false);
    }

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.RotateBoard = rotateRightMark.activeSelf;
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        rotateBoard(questionData.RotateBoard);

        // Defaults to yes when no entry has invalidMoveNo 0; otherwise the first such entry
        // decides, matching "Y" case-insensitively.
        bool hasYes = true;
        System.Collections.Generic.List<BasePuzzleVariation> courseAnswers = questionData.CourseAnswers;
        int courseAnswerCount = courseAnswers.Count;
        for (int i = 0; i < courseAnswerCount; i++)
        {
            if (courseAnswers[i].invalidMoveNo == 0)
            {
                hasYes = "Y".Equals(courseAnswers[i].moveNames, System.StringComparison.CurrentCultureIgnoreCase);
                break;
            }
        }

        yesRightMark.SetActive(hasYes);
        noRightMark.SetActive(!hasYes);
    }

    public void OnRotateBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();

        rotateBoard(!rotateRightMark.activeSelf);
    }

    /// <summary>
    /// Keeps the mark and the board's rotation in step.
    /// </summary>
    private void rotateBoard(bool rotate)
    {
        rotateRightMark.SetActive(rotate);
        Board.Instance.RotateBoard = rotate;
    }

    public void OnYesClick()
    {
        AudioObject.Instance.PlayButtonClick();

        yesRightMark.SetActive(true);
        noRightMark.SetActive(false);
    }

    public void OnNoClick()
    {
        AudioObject.Instance.PlayButtonClick();

        noRightMark.SetActive(true);
        yesRightMark.SetActive(false);
    }

    public override string ValidateInputs()
    {
        string errorMsg = "";
        // Valid only once yes or no is chosen, since both start cleared.
        if (!yesRightMark.activeSelf && !noRightMark.activeSelf)
        {
            errorMsg = "Please select an Answer.";
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);

        pgnData.RotateBoard = rotateRightMark.activeSelf;
        // With yes chosen, the list is [Y with 0, N with 1]; with no chosen, it is [N with 0, Y
        // with 1].
        CourseAnswerVariation yesAnswer = new CourseAnswerVariation();
        yesAnswer.moveNames = (yesRightMark.activeSelf ? "Y" : "N");
        yesAnswer.invalidMoveNo = 0;

        CourseAnswerVariation noAnswer = new CourseAnswerVariation();
        noAnswer.moveNames = (yesRightMark.activeSelf ? "N" : "Y");
        noAnswer.invalidMoveNo = 1;

        System.Collections.Generic.List<CourseAnswerVariation> answerVariationList = new System.Collections.Generic.List<CourseAnswerVariation>();
        answerVariationList.Add(yesAnswer);
        answerVariationList.Add(noAnswer);
        pgnData.SetCourseAnswers(answerVariationList);
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        rotateRightMark.SetActive(false);
        yesRightMark.SetActive(false);
        noRightMark.SetActive(false);
    }
}
