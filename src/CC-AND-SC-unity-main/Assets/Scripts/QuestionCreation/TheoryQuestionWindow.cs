/*
 * Edits a theory question made of free text plus a choice of whether to show the board beside it.
 * The showRightMark toggle drives both board visibility and the creation window's panel size. It
 * is saved in the first answer as invalidMoveNo 0 for shown and 1 for hidden, with the text in
 * moveNames.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TheoryQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private InputField theoryField;

    [SerializeField]
    private GameObject showBoardField;
    [SerializeField]
    private GameObject showRightMark;

    void Awake()
    {
        showRightMark.SetActive(true);
    }

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.RotateBoard = false;
        // The show-board toggle is hidden during online coaching.
        showBoardField.SetActive(!GameTableController.Instance.IsOnlineCoaching);
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        // The mark is set before checkForshowRightMark runs, so board visibility and panel size
        // follow the loaded value.
        showRightMark.SetActive(questionData.FirstAnswer.invalidMoveNo == 0);
        theoryField.text = questionData.FirstAnswer.moveNames;

        checkForshowRightMark();
    }

    public void OnShowRightBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();

        showRightMark.SetActive(!showRightMark.activeSelf);
        checkForshowRightMark();
    }

    private void checkForshowRightMark()
    {
        Board.Instance.IsBoardVisible = showRightMark.activeSelf;
        // The panel-size flag is the inverse of board visibility.
        courseQuestionCreationWindow.SetPanelSize(!showRightMark.activeSelf);
    }

    public override string ValidateInputs()
    {
        string errorMsg = "";
        if (theoryField.text.Length == 0)
        {
            errorMsg = "Please write the subject theory.";
        }

        return errorMsg;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        pgnData.FirstAnswer = new CourseAnswerVariation()
        {
            invalidMoveNo = (showRightMark.activeSelf ? 0 : 1),
            moveNames = theoryField.text
        };
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        showRightMark.SetActive(true);
        theoryField.text = "";
        checkForshowRightMark();
    }
}
