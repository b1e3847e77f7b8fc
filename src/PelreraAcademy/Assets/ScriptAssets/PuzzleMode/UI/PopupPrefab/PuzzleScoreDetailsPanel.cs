/*
 * Fills a score-details panel with one row per time bracket and its signed rating bonus, then
 * grows the panel's height to fit the text. The first SetData overload also sets the header and
 * score lines and activates the panel. The second overload only rewrites the time rows, and
 * MyHeight reports the resulting height.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleScoreDetailsPanel : MonoBehaviour
{
    /// <summary>
    /// Fixed height of the part outside the time rows; the final height adds
    /// timeDetails.preferredHeight.
    /// </summary>
    [SerializeField] private int BASE_HEIGHT = 270;
    [SerializeField] private RectTransform mySize = null;
    [SerializeField] private Text detailsHeader = null;
    [SerializeField] private Text scoreValue = null;
    [SerializeField] private Text timeDetails = null;
    [SerializeField] private Text timeValues = null;

    public void SetData(PuzzleRatingCalculation ratingCalculation, string difficultyName, bool isCoachingTask)
    {
        string details = "";
        string values = "";
        if (isCoachingTask)
        {
            // Coaching tasks show two fixed rows: the first bonus, then 0 for unsolved.
            details = "Given Time < =\nUnsolved < =";
            values = ratingCalculation.timeBonusList[0].ToString() + "\n0";
        }
        else
        {
            // For n entries the first n-1 become "< time =" rows and the last bonus goes on the
            // Unsolved row, so timeList[n-1] itself is never printed. Example: bonuses 5, 2, -3
            // give "+ 5", "+ 2", "- 3".
            int totalData = ratingCalculation.timeList.Count;
            for (int i = 0; i < totalData - 1; i++)
            {
                details = details + "< " + Utilities.GetTimeDisplay(ratingCalculation.timeList[i], false, true, true) + " =\n";
                values = values + (ratingCalculation.timeBonusList[i] < 0 ? "- " : "+ ") + Mathf.Abs(ratingCalculation.timeBonusList[i]).ToString() + "\n";
            }
            details += "Unsolved =";
            values = values + (ratingCalculation.timeBonusList[totalData - 1] < 0 ? "- " : "+ ") + Mathf.Abs(ratingCalculation.timeBonusList[totalData - 1]).ToString();
        }

        detailsHeader.text = difficultyName + " Difficulty";
        // Two lines: correctVariation above wrontAttempt.
        scoreValue.text = ratingCalculation.correctVariation.ToString() + "\n" + ratingCalculation.wrontAttempt.ToString();
        timeDetails.text = details;
        timeValues.text = values;
        gameObject.SetActive(true);
        // Set after the text is assigned so preferredHeight reflects the new rows.
        mySize.sizeDelta = new Vector2(mySize.sizeDelta.x, BASE_HEIGHT + timeDetails.preferredHeight);
    }

    /// <summary>
    /// Same row rules as the non-coaching branch, with n taken from timeValueList; the panel is not
    /// activated here.
    /// </summary>
    public void SetData(List<int> timeBonusList, List<long> timeValueList)
    {
        string details = "";
        string values = "";
        int totalData = timeValueList.Count;

        for (int i = 0; i < totalData - 1; i++)
        {
            details = details + "< " + Utilities.GetTimeDisplay(timeValueList[i], false, true, true) + " =\n";
            values = values + (timeBonusList[i] < 0 ? "- " : "+ ") + Mathf.Abs(timeBonusList[i]).ToString() + "\n";
        }
        details += "Unsolved =";
        values = values + (timeBonusList[totalData - 1] < 0 ? "- " : "+ ") + Mathf.Abs(timeBonusList[totalData - 1]).ToString();

        timeDetails.text = details;
        timeValues.text = values;

        mySize.sizeDelta = new Vector2(mySize.sizeDelta.x, BASE_HEIGHT + timeDetails.preferredHeight);
    }

    public float MyHeight
    {
        get { return mySize.sizeDelta.y; }
    }
}
