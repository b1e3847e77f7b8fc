/*
 * Popup whose buttons remove board annotations, either arrows or marked squares. Each button
 * clears all of them or only one color. Every handler plays the click sound and passes a color
 * constant to Board.Instance. Only the two delete-all handlers close the popup; the single-color
 * ones leave it open so several colors can be removed in turn.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeleteArrowPopup : BasePopup
{
    [SerializeField] private Image greenArrowHead;
    [SerializeField] private Image greenArrowLine;
    [SerializeField] private Image blueArrowHead;
    [SerializeField] private Image blueArrowLine;
    [SerializeField] private Image yellowArrowHead;
    [SerializeField] private Image yellowArrowLine;
    [SerializeField] private Image redArrowHead;
    [SerializeField] private Image redArrowLine;
    [SerializeField] private Image whiteArrowHead;
    [SerializeField] private Image whiteArrowLine;

    [SerializeField] private Image greenMark;
    [SerializeField] private Image blueMark;
    [SerializeField] private Image yellowMark;
    [SerializeField] private Image redMark;
    [SerializeField] private Image majentaMark;

    /// <summary>
    /// Clears every arrow regardless of color, then closes the popup.
    /// </summary>
    public void OnDeleteAllArrowsClicks()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows();
        hidePopup();
    }

    public void OnDeleteGreenArrows()
    {
        AudioObject.Instance.PlayButtonClick();
        // Green, blue and yellow use arrow-specific color constants, while red and white use the
        // shared COLOR_ constants.
        Board.Instance.ClearAllArrows(ValueConstants.ARROW_COLOR_GREEN);
    }

    public void OnDeleteBlueArrows()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.ARROW_COLOR_BLUE);
    }

    public void OnDeleteYellowArrows()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.ARROW_COLOR_YELLOW);
    }

    public void OnDeleteRedArrows()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_RED);
    }

    public void OnDeleteWhiteArrows()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_WHITE);
    }


    /// <summary>
    /// Clears every marked square regardless of color, then closes the popup.
    /// </summary>
    public void OnDeleteAllMarksClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares();
        hidePopup();
    }

    public void OnDeleteGreenMarks()
    {
        AudioObject.Instance.PlayButtonClick();
        // Green, blue and yellow use square-specific constants, while red and magenta use the
        // shared COLOR_ constants.
        Board.Instance.ClearAllMarkedSquares(ValueConstants.SQUARE_COLOR_GREEN);
    }

    public void OnDeleteBlueMarks()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.SQUARE_COLOR_BLUE);
    }

    public void OnDeleteYellowMarks()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.SQUARE_COLOR_YELLOW);
    }

    public void OnDeleteRedMarks()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_RED);
    }

    public void OnDeleteMagentaMarks()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_MAGENTA);
    }
}
