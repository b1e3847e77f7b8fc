/*
 * Shows the question cell of the course dashboard: its title, a board set up from the question's
 * FEN with marked squares, the accepted answer lines, and extras that depend on the type, such as
 * a piece pair or a video thumbnail. SetData resets the cell through clearAll, records the
 * question and its game question type, and then setQuestionView filters the answers and lays the
 * cell out by type. SetDashboardView, called afterwards, resizes the cell and shows or hides the
 * board and answers for the detailed or compact view, reading the questionType that
 * setQuestionView stored.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DashboardQuestionView : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI questionText;
    [SerializeField] Image questionBoard;
    [SerializeField] List<Image> questionPawnList;
    [SerializeField] List<Image> questionMarkSquareList;
    [SerializeField] List<MoveSuggestion> givenAnswers;

    [SerializeField] GameObject answersHolder;
    [SerializeField] GameObject identifyChessmen;
    [SerializeField] Image whiteIdentifyPiece;
    [SerializeField] Image blackIdentifyPiece;
    [SerializeField] Image videoThumbnail;

    CourseQuestion question;
    MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    /// <summary>
    /// Taken from puzzleResult only when questionItem.type is 11 and otherwise left at the enum
    /// default; setMoveSuggestion checks it against Learn and Analyze.
    /// </summary>
    MessageDataConstants.GameQuestionType gameQuestionType;

    public void SetData(DashboardQuestion question, bool isWhiteToPlay)
    {
        gameObject.SetActive(true);
        clearAll();
        this.question = question.question;
        if(this.question.questionItem.type == 11)
        {
            gameQuestionType  = (MessageDataConstants.GameQuestionType)question.question.puzzleResult;
        }
        else
        {
            gameQuestionType = default(MessageDataConstants.GameQuestionType);
        }
        questionText.text = this.question.title;
        setQuestionView(isWhiteToPlay);
    }

    void setQuestionView(bool isWhiteToPlay)
    {
        questionType = (MessageDataConstants.CourseQuestionType)question.type;

        List<CourseAnswerVariation> variations = new List<CourseAnswerVariation>();
        if (question.answerList != null)
        {
            foreach (CourseAnswerVariation ans in question.answerList)
            {
                // Puzzle, MoveSingleSide and Game keep every answer, IdentifyBoardAfterMoves also
                // keeps answers whose moveNames has no slash, and every other type keeps only
                // answers whose invalidMoveNo is 0.
                if (((questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves) && ((ans.invalidMoveNo == 0) || (!ans.moveNames.Contains("/")))) ||
                    (questionType == MessageDataConstants.CourseQuestionType.Puzzle || questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide) ||
                    (questionType == MessageDataConstants.CourseQuestionType.Game) ||
                    (ans.invalidMoveNo == 0))
                {
                    variations.Add(ans);
                }
            }
        }
        setMoveSuggestion(givenAnswers, variations, isWhiteToPlay, questionType);

        ViewUtils.PrepareBoard(questionPawnList, question.fen, questionMarkSquareList,
            question.courseSelectedSquare, true);

        // The IdentifyChessmen, Video and Reading branches read answerList[0], so these types need
        // at least one answer.
        if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
        {
            string moveNotation = question.answerList[0].moveNotations;
            identifyChessmen.SetActive(true);
            ViewUtils.SetIdentifyChessmenView(moveNotation, whiteIdentifyPiece, blackIdentifyPiece);
        }
        else if (questionType == MessageDataConstants.CourseQuestionType.Video)
        {
            string videoId = ViewUtils.GetYouTubeVideoID(question.answerList[0].moveNames);
            questionBoard.enabled = false;
            ViewUtils.SetXPos(questionBoard.transform, 0);
            // The captured question lets the callback drop a thumbnail that arrives after the cell
            // has been reused for another question.
            CourseQuestion requestedQuestion = this.question;
            // The coroutine runs on BaseController rather than on this view, so the download does
            // not depend on this cell being active.
            BaseController.Instance.StartCoroutine(ImageHandler.Instance.DownloadImage("https://img.youtube.com/vi/" + videoId + "/default.jpg", (Sprite sprite) =>
            {
                if (this.question != requestedQuestion)
                {
                    return;
                }
                // Scales the thumbnail to the board's height while keeping the sprite's aspect
                // ratio. Example: a 120x90 sprite with a board height of 300 becomes 400x300.
                Vector2 v = new Vector2(sprite.rect.width, sprite.rect.height);
                float size = v.x / v.y;
                v.y = questionBoard.rectTransform.sizeDelta.y;
                v.x = v.y * size;

                videoThumbnail.sprite = sprite;
                videoThumbnail.gameObject.SetActive(true);
                videoThumbnail.rectTransform.sizeDelta = v;
            }));
        }
        else if (questionType == MessageDataConstants.CourseQuestionType.Reading)
        {
            answersHolder.SetActive(false);
            ViewUtils.SetXPos(questionBoard.transform, 0);
            // invalidMoveNo 0 on the first answer means the board is shown: a bottom text offset
            // of 190 leaves room for it, and 10 lets the text fill the cell.
            if (question.answerList[0].invalidMoveNo == 0)
            {
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
            else
            {
                questionBoard.gameObject.SetActive(false);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
            }
        }
    }

    /// <summary>
    /// Learn and Analyze game questions keep slot 0 for the game's PGN move list, so counter, the
    /// data index, trails t, the slot index, by one. Analyze adds one to the count for that slot;
    /// Learn sets minCount to 1, so every existing slot after the first is hidden. Example for
    /// Analyze: 2 variations and 2 slots give a count of 3; slot 0 gets the moves, slot 1 gets
    /// data[0], and one clone is made for data[1].
    /// </summary>
    void setMoveSuggestion<T>(List<MoveSuggestion> variationViews, List<T> variationData, bool isWhiteMove,
    MessageDataConstants.CourseQuestionType questionType) where T : BasePuzzleVariation
    {
        if (questionType == MessageDataConstants.CourseQuestionType.Reading || questionType == MessageDataConstants.CourseQuestionType.Video)
        {
            return;
        }
        int variationCount = variationData.Count;
        if(gameQuestionType == MessageDataConstants.GameQuestionType.Analyze)
        {
            variationCount += 1;
        }
        int prevCount = variationViews.Count;
        int minCount = gameQuestionType == MessageDataConstants.GameQuestionType.Learn ? 1 : (variationCount < prevCount ? variationCount : prevCount);
        int counter = 0;
        int t = 0;
        if(gameQuestionType == MessageDataConstants.GameQuestionType.Learn || gameQuestionType == MessageDataConstants.GameQuestionType.Analyze)
        {
            // Writing slot 0 needs givenAnswers to hold at least one element.
            PGNLinkData pgnLinkData = new PGNLinkData();
            pgnLinkData.SetData(question);
            string moveList = pgnLinkData.GetPGNMoveListString(pgnLinkData.MovesList, false);
            variationViews[0].SetGameLearnData(moveList);
            t = 1;
        }
        while (t < minCount)
        {
            variationViews[t].gameObject.SetActive(true);
            variationViews[t].SetVariationData(variationData[counter], isWhiteMove, null, false, questionType);
            t++;
            counter++;
        }

        for (int idx = prevCount; idx < variationCount; idx++)
        {
            MoveSuggestion newMs = Instantiate(variationViews[0]);
            newMs.transform.SetParent(variationViews[0].transform.parent, false);
            variationViews.Add(newMs);
            newMs.gameObject.SetActive(true);
            newMs.SetVariationData(variationData[counter], isWhiteMove, null, false, questionType);
            counter++;
        }

        for (int idx = minCount; idx < prevCount; idx++)
        {
            variationViews[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The detailed view enlarges the cell and shows the board, plus the answers except for Reading
    /// and Video; every other view shrinks the cell to the title alone. Reading repeats
    /// setQuestionView's board rule, so switching back to the detailed view restores it.
    /// </summary>
    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        if(view == CourseDashboardPopup.DashboardView.FileDetailedDashboard)
        {
            ViewUtils.SetSize(transform, 450, 350);
            if (questionType == MessageDataConstants.CourseQuestionType.Reading)
            {
                answersHolder.SetActive(false);
                if (question.answerList[0].invalidMoveNo == 0)
                {
                    questionBoard.gameObject.SetActive(true);
                    questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
                }
                else
                {
                    questionBoard.gameObject.SetActive(false);
                    questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
                }
            }
            else if (questionType == MessageDataConstants.CourseQuestionType.Video)
            {
                answersHolder.SetActive(false);
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
            else
            {
                answersHolder.SetActive(true);
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
        }
        else
        {
            ViewUtils.SetSize(transform, 255, 270);
            questionBoard.gameObject.SetActive(false);
            answersHolder.SetActive(false);
            questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
        }
    }

    /// <summary>
    /// Undoes what a Video question changes: the board Image is enabled again and moved back to its
    /// side position after Video disabled and centred it. The pools are hidden, not destroyed, so
    /// they can be reused.
    /// </summary>
    void clearAll()
    {
        questionText.text = "";
        questionBoard.gameObject.SetActive(false);
        questionBoard.enabled = true;
        ViewUtils.SetXPos(questionBoard.transform, -127);
        answersHolder.SetActive(false);

        if (questionPawnList != null)
        {
            foreach (Image img in questionPawnList)
            {
                img.gameObject.SetActive(false);
            }
        }

        if (questionMarkSquareList != null)
        {
            foreach (Image img in questionMarkSquareList)
            {
                img.gameObject.SetActive(false);
            }
        }

        if (givenAnswers != null)
        {
            foreach (MoveSuggestion ms in givenAnswers)
            {
                ms.gameObject.SetActive(false);
            }
        }

        identifyChessmen.SetActive(false);
        videoThumbnail.gameObject.SetActive(false);
    }
}
