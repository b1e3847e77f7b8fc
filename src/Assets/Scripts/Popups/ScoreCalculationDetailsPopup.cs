/*
 * Builds a popup that explains how a player's solve score was made up for a puzzle, course
 * question or online coaching task. SetData first fills the wrong-attempt and submitted-variation
 * rows from the player subclass, which also fills the data lists that the wrong-attempt count
 * reads. It then works out the time bonus, plus a pick time bonus for course players, and
 * back-derives the number of scored variations from the final score. Two aligned texts show the
 * labels and values, with a summed formula below them. OnMoreClick passes the stored question
 * type, difficulty and flags on to a rating details popup.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class ScoreCalculationDetailsPopup : BasePopup
{
    [SerializeField] private Text scoreDetails;
    [SerializeField] private Text scoreValue;
    [SerializeField] private Text totalScore;

    [SerializeField] private PlayerViewGame playerProfile;

    /// <summary>
    /// Row views for wrong attempts; entry 0 is the template that setMoveSuggestion clones when
    /// there are more attempts than rows, so the list must not be empty in that case.
    /// </summary>
    [SerializeField] private List<MoveSuggestion> wrongAttempts;
    /// <summary>
    /// Holds the attempts shown in the rows, refilled on each SetData and passed to
    /// Utilities.GetTotalWrongAttempts.
    /// </summary>
    private List<BasePuzzleVariation> wrongAttemptsData = new List<BasePuzzleVariation>();

    [SerializeField] private List<MoveSuggestion> submittedVariations;
    private List<BasePuzzleVariation> submittedVariationsData = new List<BasePuzzleVariation>();

    /// <summary>
    /// Stays -1 until SetData runs, so OnMoreClick before SetData passes -1 on.
    /// </summary>
    private int questionType = -1;
    private int difficultyLevel = -1;
    private bool isCoachingTask = false;

    private bool hasPickTimeBonus = false;

    public void SetData(BaseSolvePlayer baseSolvePlayer, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation, int questionType)
    {
        playerProfile.SetPlayerData(baseSolvePlayer, "", false, false);
        playerProfile.ResetProfileWidth(550);

        this.questionType = questionType;
        this.isCoachingTask = false;

        difficultyLevel = ratingCalculation.difficultyLevel;

        ABFeatures aBFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        // Only course players get the pick time bonus lines and term in the formula.
        hasPickTimeBonus = baseSolvePlayer is PlayerCourse;

        // These branches must run before the wrong-attempt count below, because they fill
        // wrongAttemptsData and submittedVariationsData.
        if (baseSolvePlayer is PlayerPuzzle)
        {
            setPuzzleView((PlayerPuzzle) baseSolvePlayer, isWhiteMove);
        }
        else if (baseSolvePlayer is PlayerCourse)
        {
            setCourseView((PlayerCourse) baseSolvePlayer, isWhiteMove);
        }
        else if (baseSolvePlayer is OnlineCoachingPlayer)
        {
            isCoachingTask = true;
            setCoachingPlayerView((OnlineCoachingPlayer) baseSolvePlayer, isWhiteMove);
        }

        int timeBonus = 0;
        string timeTaken;
        int count = ratingCalculation.timeList.Count;
        if (baseSolvePlayer is OnlineCoachingPlayer)
        {
            // timeTaken is compared against the ideal time multiplied by 1000, so it is in
            // milliseconds; within the limit the first bonus tier applies.
            if (baseSolvePlayer.timeTaken <= GameTableController.Instance.IdealTimeToSolveInSeconds * 1000)
            {
                timeTaken = Utilities.GetTimeDisplay(baseSolvePlayer.timeTaken);
                timeBonus = ratingCalculation.timeBonusList[0];
            }
            else
            {
                timeTaken = "Not Submitted";
                timeBonus = 0;
            }
            
        }
        else if (baseSolvePlayer.timeTaken == ratingCalculation.timeList[count - 1])
        {
            timeTaken = "Unsolved";
            timeBonus = ratingCalculation.timeBonusList[count - 1];
        }
        else
        {
            timeTaken = Utilities.GetTimeDisplay(baseSolvePlayer.timeTaken);
            // Picks the first threshold the time does not exceed, e.g. timeList [30000, 60000,
            // 90000] and 45000 ms gives index 1; if no threshold matches, timeBonus stays 0.
            for (int i = 0; i < count - 1; ++i)
            {
                if (baseSolvePlayer.timeTaken <= ratingCalculation.timeList[i])
                {
                    timeBonus = ratingCalculation.timeBonusList[i];
                    break;
                }
            }
        }
        
        //Pick Time Bonus
        int pickTimeBonus = 0;
        string pickTime = "";
        if (hasPickTimeBonus)
        {
            CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
            int maxPickCount = courseScoreCalculation.pickTimeList.Count;

            PlayerCourse playerCourse = (PlayerCourse) baseSolvePlayer;
            // A publishTime of zero or less means the question was never picked, which earns the
            // last pick bonus tier.
            if (playerCourse.publishTime <= 0)
            {
                pickTime = "Not Picked";
                pickTimeBonus = courseScoreCalculation.pickTimeBonusList[maxPickCount - 1];
            }
            else
            {
                pickTime = Utilities.GetTimeDisplay(playerCourse.publishTime);
                // Needs at least two pick thresholds; a time past the second-to-last one falls
                // into the last tier without scanning.
                if (playerCourse.publishTime > courseScoreCalculation.pickTimeList[maxPickCount - 2])
                {
                    pickTimeBonus = courseScoreCalculation.pickTimeBonusList[maxPickCount - 1];
                }
                else
                {
                    for (int i = 0; i < maxPickCount - 1; ++i)
                    {
                        if (playerCourse.publishTime <= courseScoreCalculation.pickTimeList[i])
                        {
                            pickTimeBonus = courseScoreCalculation.pickTimeBonusList[i];
                            break;
                        }
                    }
                }
            }
        }

        int wrongAttemptsCount = Utilities.GetTotalWrongAttempts(wrongAttemptsData, submittedVariationsData, (MessageDataConstants.CourseQuestionType) this.questionType);
        int deduction = wrongAttemptsCount * ratingCalculation.wrontAttempt;
        // In online coaching with no submitted variations the time bonus is dropped, though the
        // time text already chosen still shows.
        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            if (submittedVariationsData == null || submittedVariationsData.Count == 0)
            {
                timeBonus = 0;
            }
        }

        // Recovers how many variations were scored by taking every other term off the total and
        // dividing with integer division, e.g. myScore 85, timeBonus 10, no pick bonus, deduction
        // -5 and correctVariation 20 gives (85-10-0+5)/20 = 4.
        int varitionScore = (baseSolvePlayer.myScore - timeBonus - pickTimeBonus - deduction)/ ratingCalculation.correctVariation;
        // Rebuilds the variation part from the count, so any remainder lost in the division above
        // is left out here.
        int solvedScore = (varitionScore) * ratingCalculation.correctVariation;
        string scoreDetailTemp = "";
        string scoreValueTemp = "";

        // Each label line here pairs with a value line in scoreValueTemp, so blank lines and the
        // order of lines must match in both strings.
        if (!hasPickTimeBonus)
        {
            scoreDetailTemp = scoreDetailTemp + "Puzzle Difficulty =\n\n" +
                              "Unique Valid Variations =\n" +
                              "Score for each Variation =\n" +
                              "Submitted Variations Score =\n\n" +
                              "Wrong Attempts =\n" +
                              "Score for each Wrong Attempt =\n" +
                              "Wrong Attempt Score =\n\n" +
                              "Total time taken =\n" +
                              "Time bonus =";
        }
        else
        {
            scoreDetailTemp = scoreDetailTemp + "Question Difficulty =\n\n" +
                              "Unique Valid Answers =\n" +
                              "Score for each Answer =\n" +
                              "Submitted Answer Score =\n\n" +
                              "Wrong Attempts =\n" +
                              "Score for each Wrong Attempt =\n" +
                              "Wrong Attempt Score =\n\n" +
                              "Question Pick Time =\n" +
                              "Pick Time Bonus =\n\n" +
                              "Total time taken =\n" +
                              "Time bonus =";
        }

        // difficultyLevel is treated as starting at 1 when indexing the difficulty names.
        scoreValueTemp = scoreValueTemp + aBFeatures.puzzleDifficultyLevel[ratingCalculation.difficultyLevel - 1] + "\n" +
                         "\n" + varitionScore.ToString() +
                         "\n" + ratingCalculation.correctVariation.ToString() +
                         "\n" + varitionScore.ToString() + " * " + ratingCalculation.correctVariation.ToString() + " = " + solvedScore.ToString() + "\n" +
                         "\n" + wrongAttemptsCount.ToString() +
                         "\n" + ratingCalculation.wrontAttempt.ToString() +
                         "\n" + wrongAttemptsCount.ToString() + " * " + ratingCalculation.wrontAttempt.ToString() + " = " + deduction.ToString() + "\n";

        if (!hasPickTimeBonus)
        {
            // The deduction is shown as its absolute value after a minus sign, and the time bonus
            // sign picks plus or minus, e.g. "80 - 5 + 10 = 85".
            totalScore.text = solvedScore.ToString() + " - " + Mathf.Abs(deduction).ToString() + (timeBonus >= 0 ? " + " : " - ") + Mathf.Abs(timeBonus).ToString() + " = " + baseSolvePlayer.myScore.ToString();
        }
        else
        {
            // Pick time values go before the time lines, matching the course label order.
            scoreValueTemp = scoreValueTemp + "\n" + pickTime +
                             "\n" + pickTimeBonus.ToString() + "\n";
            totalScore.text = solvedScore.ToString() + " - " + Mathf.Abs(deduction).ToString() + (timeBonus >= 0 ? " + " : " - ") + Mathf.Abs(timeBonus).ToString() + 
                              (pickTimeBonus >= 0 ? " + " : " - ") + Mathf.Abs(pickTimeBonus).ToString() +
                              " = " + baseSolvePlayer.myScore.ToString();
        }

        scoreValueTemp = scoreValueTemp + "\n" + timeTaken +
                                   "\n" + timeBonus.ToString();

        scoreValue.text = scoreValueTemp;
        scoreDetails.text = scoreDetailTemp;
    }

    private void setPuzzleView(PlayerPuzzle playerPuzzle, bool isWhiteMove)
    {
        setMoveSuggestion(wrongAttempts, playerPuzzle.wrongAttempts, isWhiteMove, wrongAttemptsData);
        setMoveSuggestion(submittedVariations, playerPuzzle.submittedVariations, isWhiteMove, submittedVariationsData);
    }

    private void setCourseView(PlayerCourse playerCourse, bool isWhiteMove)
    {
        setMoveSuggestion(wrongAttempts, playerCourse.wrongAttempts, isWhiteMove, wrongAttemptsData);
        setMoveSuggestion(submittedVariations, playerCourse.submittedVariations, isWhiteMove, submittedVariationsData);
    }
    
    private void setCoachingPlayerView(OnlineCoachingPlayer coachingPlayer, bool isWhiteMove)
    {
        setMoveSuggestion(wrongAttempts, coachingPlayer.wrongAttempts, isWhiteMove, wrongAttemptsData);
        setMoveSuggestion(submittedVariations, coachingPlayer.submittedVariations, isWhiteMove, submittedVariationsData);
    }

    /// <summary>
    /// Shows one row per variation, reusing existing rows first, and copies the shown data into
    /// fillInData so it always matches what is visible.
    /// </summary>
    private void setMoveSuggestion<T>(List<MoveSuggestion> variationViews, List<T> variationData, bool isWhiteMove, List<BasePuzzleVariation> fillInData) where T : BasePuzzleVariation
    {   
        fillInData.Clear();

        int dataLength = variationData.Count;
        int viewsLength = variationViews.Count;
        // Rows up to the shorter of the two counts are reused as they are.
        int minLength = dataLength < viewsLength ? dataLength : viewsLength;

        for (int i = 0; i < minLength; ++i)
        {
            variationViews[i].gameObject.SetActive(true);
            variationViews[i].SetVariationData(variationData[i], isWhiteMove, null, false, (MessageDataConstants.CourseQuestionType) questionType, 55);
            fillInData.Add(variationData[i]);
        }

        // viewsLength is read before the list grows, so this loop makes exactly one clone for each
        // item beyond the existing rows.
        for (int i = viewsLength; i < dataLength; ++i)
        {
            // Clones the first row as a template and parents it beside that row, so clones share
            // its layout container; clones stay in the list for later calls.
            MoveSuggestion variationView = Instantiate<MoveSuggestion>(variationViews[0]);
            variationViews.Add(variationView);
            variationView.transform.SetParent(variationViews[0].transform.parent, false);
            variationView.gameObject.SetActive(true);
            variationView.SetVariationData(variationData[i], isWhiteMove, null, false, (MessageDataConstants.CourseQuestionType)questionType, 55);
            fillInData.Add(variationData[i]);
        }

        // Hides spare rows left over from an earlier, longer list instead of destroying them.
        for (int i = minLength; i < viewsLength; ++i)
        {
            variationViews[i].gameObject.SetActive(false);
        }
    }

    public void OnMoreClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The popup is shown before SetData and receives the values stored by the last SetData
        // call.
        PuzzleRatingDetailsPopup puzzleRatingDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleRatingDetailsPopup>(PopupLayer.Instance.Layer2);
        puzzleRatingDetailsPopup.showPopup();
        puzzleRatingDetailsPopup.SetData(questionType, difficultyLevel, hasPickTimeBonus, isCoachingTask);
    }
}
