/*
 * Shows one player's result as a dashboard cell, either the answer to a single course question or
 * the player's overall progress row. Each SetData overload first wipes the cell through ClearAll,
 * then stores a PlayerCourse in answerData and writes the label texts while they may still be
 * hidden. SetDashboardView must run afterwards: it starts from clearPartial and then shows and
 * positions only the pieces that fit the view, the stored status and the question type.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DashboardAnswerView : MonoBehaviour
{
    [SerializeField] GameObject isMyBG;
    [SerializeField] TextMeshProUGUI pickTimeText;
    [SerializeField] TextMeshProUGUI timeTakenText;
    [SerializeField] TextMeshProUGUI totalScoreText;

    [SerializeField] GameObject wrongAttemptsHolder;
    [SerializeField] TextMeshProUGUI wrongAttemptsHeader;
    /// <summary>
    /// Pool of reusable rows; the first entry is the template that gets cloned when there are more
    /// attempts than rows, so the list must hold at least one element then.
    /// </summary>
    [SerializeField] List<MoveSuggestion> wrongAttempts;
    [SerializeField] TextMeshProUGUI wrongAttemptsCountText;

    [SerializeField] GameObject submittedVariationsHolder;
    [SerializeField] TextMeshProUGUI submittedVariationsHeader;
    [SerializeField] List<MoveSuggestion> submittedVariations;
    [SerializeField] TextMeshProUGUI submittedCountText;

    [SerializeField] GameObject progressHolder;
    [SerializeField] TextMeshProUGUI percentCoveredText;
    [SerializeField] Image percentCoveredImage;


    [SerializeField] TextMeshProUGUI errorText;

    /// <summary>
    /// Reset to None by ClearAll; Reading, Video and isGameLearnType all turn off the per-move
    /// breakdown and the move rows.
    /// </summary>
    MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;
    PlayerCourse answerData;
    bool isGameLearnType;
    /// <summary>
    /// The score breakdown and move rows are built only when publishTime is positive and status is
    /// 3 or more; otherwise only the stored data remains, and SetDashboardView turns it into a
    /// status label.
    /// </summary>
    public void SetData(PlayerCourse answerData, PuzzleRatingCalculation ratingCalculation, bool isWhiteToMove, MessageDataConstants.CourseQuestionType questionType, bool isGameLearn)
    {
        ClearAll();
        isMyBG.SetActive(answerData.playerId == PlayerInfo.Instance.playerId);
        this.answerData = answerData;
        this.questionType = questionType;
        isGameLearnType = isGameLearn;
        gameObject.SetActive(true);
        wrongAttemptsHolder.SetActive(true);
        submittedVariationsHolder.SetActive(true);
        if (this.answerData.publishTime > 0 && this.answerData.status >= 3)
        {
            fillTimeAndScoreData(ratingCalculation);
            setMoveSuggestion(wrongAttempts, answerData.wrongAttempts, isWhiteToMove);
            setMoveSuggestion(submittedVariations, answerData.submittedVariations, isWhiteToMove);
        }
    }

    /// <summary>
    /// answerData is built from the summary, with publishTime 1 marking a player who has questions,
    /// or -1 when questionsAssigned is zero, which makes SetDashboardView print Not Assigned and
    /// avoids dividing by zero below.
    /// </summary>
    public void SetData(DashboardPlayerCourse playerCourse, int questionsAssigned)
    {
        ClearAll();
        gameObject.SetActive(true);
        isMyBG.SetActive(playerCourse.playerId == PlayerInfo.Instance.playerId);
        answerData = new PlayerCourse()
        {
            playerId = playerCourse.playerId,
            appNo = playerCourse.appNo,
            fbId = playerCourse.fbId, 
            institutionIdList = playerCourse.institutionIdList,
            isCoach = playerCourse.isCoach, 
            myScore = playerCourse.myScore, 
            name = playerCourse.name, 
            packageType = playerCourse.packageType,
            profilePicType = playerCourse.profilePicType,
            publishTime = 1
        };
        if (questionsAssigned > 0)
        {
            // Example: 3 solved of 8 assigned gives a fill of 0.375 and the text 37%, because the
            // cast truncates.
            float finalProgress = (((float)playerCourse.questionsSolved) / (questionsAssigned * 1f));
            percentCoveredImage.fillAmount = finalProgress;
            percentCoveredText.text = ((int)(finalProgress * 100f)).ToString() + "%";

            totalScoreText.gameObject.SetActive(false);
            totalScoreText.text = "Total Score\n" + playerCourse.myScore.ToString();
        }
        else
        {
            answerData.publishTime = -1;
        }
    }

    /// <summary>
    /// Bonuses come from paired threshold and bonus lists read by the same index: timeList and
    /// timeBonusList from ratingCalculation, pickTimeList and pickTimeBonusList from the stored
    /// CourseScoreCalculation.
    /// </summary>
    void fillTimeAndScoreData(PuzzleRatingCalculation ratingCalculation)
    {
        totalScoreText.text = "Total Score\n" + answerData.myScore.ToString();

        string timeTakenDisplay;
        if (answerData.timeTaken <= 3600000)
        {
            timeTakenDisplay = Utilities.GetTimeDisplay(answerData.timeTaken, true, true, true);
        }
        else
        {
            timeTakenDisplay = Utilities.GetLeftOverTimeDisplay(answerData.timeTaken, true, false, true);
        }

        // Time Bonus
        int answerTimeBonus = 0;
        int answerTimeTakenCount = ratingCalculation.timeList.Count;
        // Takes the bonus of the first threshold the time fits under, scanning every entry but the
        // last, and leaves 0 if none fits. Example: thresholds 30000, 60000, 120000 with bonuses
        // 10, 5, 0 and a timeTaken of 45000 stop at index 1 and give 5.
        for (int idx = 0; idx < answerTimeTakenCount - 1; idx++)
        {
            if (answerData.timeTaken <= ratingCalculation.timeList[idx])
            {
                answerTimeBonus = ratingCalculation.timeBonusList[idx];
                break;
            }
        }

        // Pick Time
        int pickTimeBonus = 0;
        // Needs a CourseScoreCalculation already stored in GlobalData with a non-empty
        // pickTimeList, since its last index is read below.
        CourseScoreCalculation scoreData = GlobalData.Instance.GetStoredSocketMessage <CourseScoreCalculation>();

        string pickTimeDisplay;
        if (answerData.publishTime <= 3600000)
        {
            pickTimeDisplay = Utilities.GetTimeDisplay(answerData.publishTime, true, true, true);
        }
        else
        {
            pickTimeDisplay = Utilities.GetLeftOverTimeDisplay(answerData.publishTime, true, false, true);
        }

        int pickTimeCount = scoreData.pickTimeList.Count;
        // The last pick threshold matches only on exact equality; any other value scans the
        // earlier thresholds the same way as the time bonus.
        if (answerData.publishTime == scoreData.pickTimeList[pickTimeCount - 1])
        {
            pickTimeBonus = scoreData.pickTimeBonusList[pickTimeCount - 1];
        }
        else
        {
            for (int idx = 0; idx < pickTimeCount - 1; idx++)
            {
                if (answerData.publishTime <= scoreData.pickTimeList[idx])
                {
                    pickTimeBonus = scoreData.pickTimeBonusList[idx];
                    break;
                }
            }
        }


        // Reading, Video and game-learn questions get plain PT and TT only.
        bool showExtraDetails = questionType == MessageDataConstants.CourseQuestionType.Reading || questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearnType;
        pickTimeText.text = "PT : " + pickTimeDisplay;
        timeTakenText.text = "TT : " + timeTakenDisplay;

        if (!showExtraDetails)
        {
            int wrongAttemptsCount = Utilities.GetTotalWrongAttempts(answerData.wrongAttempts, answerData.submittedVariations, questionType);
            int wrongAttemptsMarks = wrongAttemptsCount * ratingCalculation.wrontAttempt;

            // The sign is written by hand and the size through Mathf.Abs, so a zero bonus shows as
            // (+0).
            pickTimeText.text += " (" + (pickTimeBonus < 0 ? "-" : "+") + Mathf.Abs(pickTimeBonus).ToString() + ")";
            timeTakenText.text += " (" + (answerTimeBonus < 0 ? "-" : "+") + Mathf.Abs(answerTimeBonus).ToString() + ")";

            // The number of unique variations is worked back from myScore. Example: score 47, time
            // bonus 5, pick bonus 2 and no wrong attempts leave 40; with correctVariation 15,
            // integer division gives 2 variations worth 30, and the other 10 is not shown.
            int remainingScore = answerData.myScore - answerTimeBonus - pickTimeBonus - wrongAttemptsMarks;
            int uniqueVariationCount = remainingScore / ratingCalculation.correctVariation;
            int uniqueVarationMarks = uniqueVariationCount * ratingCalculation.correctVariation;

            // The same text goes to the header in the detailed holder and to the compact count
            // label, and SetDashboardView decides which one is visible.
            submittedVariationsHeader.text = submittedCountText.text = "UV : " + uniqueVariationCount.ToString() +
                 " (" + uniqueVarationMarks.ToString() + ")";
            wrongAttemptsHeader.text = wrongAttemptsCountText.text = "WA : " + wrongAttemptsCount.ToString() +
                " (" + (wrongAttemptsMarks).ToString() + ")";
        }
    }

    /// <summary>
    /// Refills the first min(data, rows) rows. Each extra item gets a clone of the first row,
    /// placed under the same parent and added to the list so later calls reuse it, and any leftover
    /// rows are hidden. Example: 5 attempts with 3 rows refill 3 and add 2; a later call with 1
    /// attempt refills 1 and hides 4.
    /// </summary>
    void setMoveSuggestion<T>(List<MoveSuggestion> variationViews, List<T> variationData, bool isWhiteMove)
            where T : BasePuzzleVariation
    {
        if (questionType == MessageDataConstants.CourseQuestionType.Reading || questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearnType)
        {
            return;
        }

        int variationCount = variationData.Count;
        int prevCount = variationViews.Count;
        int minCount = variationCount < prevCount ? variationCount : prevCount;
        for (int idx = 0; idx < minCount; idx++)
        {
            variationViews[idx].gameObject.SetActive(true);
            variationViews[idx].SetVariationData(variationData[idx], isWhiteMove, null, false, questionType);
        }

        for (int idx = prevCount; idx < variationCount; idx++)
        {
            MoveSuggestion newMs = Instantiate(variationViews[0]);
            newMs.transform.SetParent(variationViews[0].transform.parent, false);
            newMs.gameObject.SetActive(true);
            newMs.SetVariationData(variationData[idx], isWhiteMove, null, false, questionType);
            variationViews.Add(newMs);
        }

        for (int idx = minCount; idx < prevCount; idx++)
        {
            variationViews[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every call starts by hiding everything through clearPartial. A null answerData hides the
    /// whole cell, and publishTime at or below zero leaves only Not Assigned. Statuses other than
    /// NotPicked, Picked and Submitted leave just the empty errorText.
    /// </summary>
    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        clearPartial();
        if(answerData == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        if (answerData.publishTime <= 0)
        {
            errorText.text = "Not Assigned";
            return;
        }

        if (view == CourseDashboardPopup.DashboardView.OverAllProgress)
        {
            totalScoreText.gameObject.SetActive(true);
            progressHolder.SetActive(true);
            ViewUtils.SetXPos(totalScoreText.transform, 0);
        }
        else
        {
            if (answerData.publishTime <= 0)
            {
                errorText.text = "Not Assigned";
                return;
            }
            switch ((MessageDataConstants.PlayerPuzzleStatus)answerData.status)
            {
                case MessageDataConstants.PlayerPuzzleStatus.NotPicked:
                    errorText.text = "Not Picked";
                    break;
                case MessageDataConstants.PlayerPuzzleStatus.Picked:
                    if (questionType == MessageDataConstants.CourseQuestionType.Reading)
                    {
                        errorText.text = "Reading";
                    }
                    else if (questionType == MessageDataConstants.CourseQuestionType.Video)
                    {
                        errorText.text = "Watching";
                    }
                    else if (isGameLearnType)
                    {
                        errorText.text = "Learning";
                    }
                    else
                    {
                        errorText.text = "Solving";
                    }
                    break;
                // For a submitted answer, PT and TT replace the status label, and errorText stays
                // active but empty.
                case MessageDataConstants.PlayerPuzzleStatus.Submitted:
                    pickTimeText.gameObject.SetActive(true);
                    timeTakenText.gameObject.SetActive(true);

                    if (questionType == MessageDataConstants.CourseQuestionType.Video || questionType == MessageDataConstants.CourseQuestionType.Reading || isGameLearnType)
                    {
                        ViewUtils.SetYPos(pickTimeText.transform, 15);
                        ViewUtils.SetYPos(timeTakenText.transform, -20);
                        ViewUtils.SetXPos(totalScoreText.transform, 0);
                        break;
                    }

                    totalScoreText.gameObject.SetActive(true);
                    // The detailed view opens the full holders with their move rows, moves PT and
                    // TT down and shifts the score right; the other views show only the UV and WA
                    // count labels.
                    if (view == CourseDashboardPopup.DashboardView.FileDetailedDashboard)
                    {
                        wrongAttemptsHolder.SetActive(true);
                        submittedVariationsHolder.SetActive(true);

                        ViewUtils.SetYPos(pickTimeText.transform, -110);
                        ViewUtils.SetYPos(timeTakenText.transform, -145);
                        ViewUtils.SetXPos(totalScoreText.transform, 190);
                    }
                    else
                    {
                        wrongAttemptsCountText.gameObject.SetActive(true);
                        submittedCountText.gameObject.SetActive(true);

                        ViewUtils.SetYPos(pickTimeText.transform, 15);
                        ViewUtils.SetYPos(timeTakenText.transform, -20);
                        ViewUtils.SetXPos(totalScoreText.transform, 0);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Drops answerData, so a later SetDashboardView hides the cell, and hides the pooled rows
    /// without destroying them.
    /// </summary>
    public void ClearAll()
    {
        clearPartial();
        answerData = null;
        questionType = MessageDataConstants.CourseQuestionType.None;

        if (submittedVariations != null)
        {
            foreach (MoveSuggestion ms in submittedVariations)
            {
                ms.gameObject.SetActive(false);
            }
        }

        if (wrongAttempts != null)
        {
            foreach (MoveSuggestion ms in wrongAttempts)
            {
                ms.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves errorText as the only active piece, with empty text; SetDashboardView builds on this
    /// state.
    /// </summary>
    void clearPartial()
    {
        wrongAttemptsHolder.SetActive(false);
        wrongAttemptsCountText.gameObject.SetActive(false);
        submittedVariationsHolder.SetActive(false);
        submittedCountText.gameObject.SetActive(false);

        pickTimeText.gameObject.SetActive(false);
        timeTakenText.gameObject.SetActive(false);
        totalScoreText.gameObject.SetActive(false);
        progressHolder.SetActive(false);

        errorText.gameObject.SetActive(true);
        errorText.text = "";
    }
}
