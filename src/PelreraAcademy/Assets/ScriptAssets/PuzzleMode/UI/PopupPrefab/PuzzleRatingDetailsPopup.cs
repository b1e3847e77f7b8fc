/*
 * Fills a popup with score calculation rows for one question type and difficulty, then sizes the
 * popup to fit. SetData picks the source list: general puzzle ratings for a negative question
 * type, or the matching course entry otherwise. It keeps only the rows for the requested
 * difficulty and passes them to a coroutine. Over several frames, the coroutine reuses or clones
 * detail panels, then calls setMyPanelHeight to compute the height and call updateView.
 */
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleRatingDetailsPopup : BasePopup
{
    [SerializeField] private VerticalLayoutGroup layoutGroup = null;
    [SerializeField] private PuzzleScoreDetailsPanel publishTimePanel = null;
    [SerializeField] private List<PuzzleScoreDetailsPanel> puzzleScoreList = null;

    public void SetData(int questionType, int difficultyLevel, bool hasPublishTime, bool isCoachingTask)
    {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        List<PuzzleRatingCalculation> ratingCalculationList = null;

        publishTimePanel.gameObject.SetActive(hasPublishTime);
        if (questionType <= -1)
        {
            ratingCalculationList = abFeatures.puzzleRating;
            HeaderText = "Puzzle Score Calculation";
        }
        else
        {
            CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
            int listCount = courseScoreCalculation.scoreCalculationList.Count;
            for (int i = 0; i < listCount; i++)
            {
                if (courseScoreCalculation.scoreCalculationList[i].questionType == questionType)
                {
                    ratingCalculationList = courseScoreCalculation.scoreCalculationList[i].scoreCalculation;
                    break;
                }
            }
            HeaderText = abFeatures.courseQuestionType[questionType];
            publishTimePanel.SetData(courseScoreCalculation.pickTimeBonusList, courseScoreCalculation.pickTimeList);
        }

        if (PlayerInfo.Instance.userType == 1)
            HeaderText = "Score Calculation Details";

        // Filtering out difficulty
        ratingCalculationList = new List<PuzzleRatingCalculation>(ratingCalculationList);
        for (int i = 0, count = ratingCalculationList.Count; i < count; i++)
        {
            if (ratingCalculationList[i].difficultyLevel != difficultyLevel)
            {
                ratingCalculationList.RemoveAt(i);
                // Stepping i and count back rechecks the item that just moved into slot i.
                // Example: levels [1,2,1] with difficulty 1: i=1 removes the 2, i goes back to 0
                // and then to 1, and the last 1 is kept.
                i--;
                count--;
            }
        }

        StartCoroutine(setPuzzleScoreDetailsPanel(ratingCalculationList, isCoachingTask));
    }

    private IEnumerator setPuzzleScoreDetailsPanel(List<PuzzleRatingCalculation> ratingCalculationList, bool isCoachingTask)
    {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int totalPanels = puzzleScoreList.Count;
        for (int i = 0; i < totalPanels; i++)
        {
            // All panels start hidden, so panels left over from a longer earlier list stay hidden.
            puzzleScoreList[i].gameObject.SetActive(false);
        }

        int totalData = ratingCalculationList.Count;
        int min = totalPanels < totalData ? totalPanels : totalData;
        for (int i = 0; i < min; i++)
        {
            // Each panel is filled one frame after the previous one.
            yield return null;
            puzzleScoreList[i].SetData(ratingCalculationList[i],
                abFeatures.puzzleDifficultyLevel[ratingCalculationList[i].difficultyLevel - 1], isCoachingTask);
        }

        for (int i = totalPanels; i < totalData; i++)
        {
            yield return null;
            // Extra panels are cloned from the first panel under the same parent and added to the
            // list, so later calls reuse them.
            PuzzleScoreDetailsPanel newPanel = Instantiate(puzzleScoreList[0]);
            newPanel.transform.SetParent(puzzleScoreList[0].transform.parent, false);
            newPanel.SetData(ratingCalculationList[i],
                abFeatures.puzzleDifficultyLevel[ratingCalculationList[i].difficultyLevel - 1], isCoachingTask);
            puzzleScoreList.Add(newPanel);
        }
        setMyPanelHeight();
    }

    private void setMyPanelHeight()
    {
        int minHeight = 100;
        // The height is a 100 base, plus the publish-time panel and one spacing when that panel is
        // shown, plus each active score panel and one spacing.
        float height = minHeight + (publishTimePanel.gameObject.activeSelf ? publishTimePanel.MyHeight + layoutGroup.spacing : 0);
        int totalPanels = puzzleScoreList.Count;
        for (int i = 0; i < totalPanels; i++)
        {
            if (puzzleScoreList[i].gameObject.activeSelf)
                height += puzzleScoreList[i].MyHeight + layoutGroup.spacing;
        }

        if (height > minHeight)
        {
            // This drops the trailing spacing. Example: spacing 10, two active 200-high panels and
            // the publish panel hidden give 100+210+210=520, minus 10, which is 510.
            height -= layoutGroup.spacing;
        }

        // The height is capped at 1280 before updateView applies it.
        popupSize.y = height > 1280f ? 1280f : height;
        updateView();
    }
}
