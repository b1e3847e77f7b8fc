/*
 * Shows one student's row: a name, a timer counting up toward the ideal solve time, and either the
 * submitted move variations while the student is solving or a status line otherwise. Move rows are
 * pooled the same way the parent pools student panels, and the row height becomes EMPTY_HEIGHT
 * plus the heights of the shown moves. Clicking any move stops playback on every move in the row,
 * and clicking a solved row opens score details unless the task is game-learn.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class StudentLiveTaskPanel : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI studentName;
    [SerializeField] CountDownTimer timeTakenText;
    [SerializeField] TextMeshProUGUI statusText;
    [SerializeField] RectTransform myTransform;

    [SerializeField] RectTransform moveListHolder;
    /// <summary>
    /// Index 0 is the template that is cloned when there are more variations than rows.
    /// </summary>
    [SerializeField] List<MoveSuggestion> movesList;

    OnlineCoachingPlayer myRunningTask;
    /// <summary>
    /// Height of a row with no moves shown.
    /// </summary>
    const int EMPTY_HEIGHT = 40;

    bool isWhiteMove, isGameLearn;

    public void SetSize(float panelWidth)
    {
        foreach (MoveSuggestion move in movesList)
        {
            // Move rows are 5 units narrower than the panel.
            ViewUtils.SetWidth(move.transform, panelWidth - 5);
        }
    }

    public void SetData(OnlineCoachingPlayer runningTask, bool isGameLearn, long idealTimeToSolveInSecs, bool isWhiteMove)
    {
        this.gameObject.SetActive(true);
        this.isWhiteMove = isWhiteMove;
        // SetData always restarts the timer by passing updateTime true.
        UpdateRunningTask(runningTask, isGameLearn, idealTimeToSolveInSecs, true);
    }

    public void UpdateRunningTask(OnlineCoachingPlayer runningTask, bool isGameLearn, long idealTimeToSolveInSecs, bool updateTime)
    {
        if (updateTime)
        {
            timeTakenText.ShowHours = false;
            // The ideal time is in seconds, so it is converted to milliseconds before formatting
            // the " / total" suffix.
            timeTakenText.Postfix = " / " + Utilities.GetLeftOverTimeDisplay(idealTimeToSolveInSecs * 1000);
            timeTakenText.CountUpTimeInMilli = runningTask.timeTaken;
            timeTakenText.StartDateTimeInMilli = runningTask.receivedTime;
            timeTakenText.StartCountdown();
        }
        myRunningTask = runningTask;
        studentName.text = runningTask.name;
        this.isGameLearn = isGameLearn;

        float totalHeight = 0;
        // For live answers,
        if (myRunningTask.status == (int)TaskSolutionStatus.Solving)
        {
            // fill moves in
            int iLimit = movesList.Count;
            int jLimit = myRunningTask.submittedVariations.Count;
            int lessLimit = iLimit < jLimit ? iLimit : jLimit;
            for (int i = 0; i < lessLimit; i++)
            {
                movesList[i].SetData(myRunningTask.submittedVariations[i], isWhiteMove, onMovePlayClick, false);
                // Heights add up per move; three 30-high moves give a row height of 40 + 90 = 130.
                totalHeight += ((RectTransform)movesList[i].transform).rect.height;
            }
            for (int i = iLimit; i < jLimit; i++)
            {
                MoveSuggestion move = Instantiate(movesList[0], movesList[0].transform.parent, false);
                move.SetData(myRunningTask.submittedVariations[i], isWhiteMove, onMovePlayClick, false);
                movesList.Add(move);
                totalHeight += ((RectTransform)move.transform).rect.height;
            }
            for (int i = jLimit; i < iLimit; i++)
            {
                movesList[i].gameObject.SetActive(false);
            }
        }
        else
        {
            // When the student is not solving, the timer stops and every move is hidden, so the
            // row height falls back to 40.
            timeTakenText.KillTimer(false);

            foreach (MoveSuggestion move in movesList)
            {
                move.gameObject.SetActive(false);
            }

            // The status text is written 0.1 s later and reads myRunningTask at that moment, so an
            // update arriving inside the delay shows its own status.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                string status = "Not Picked";
                if (myRunningTask.status != (int)TaskSolutionStatus.Picked)
                {
                    // Any status other than Picked shows "Submitted" for game-learn tasks and the
                    // score otherwise.
                    status = isGameLearn ? "Submitted" : "Score: " + myRunningTask.myScore;
                }
                statusText.text = status;
            });
        }
        ViewUtils.SetHeight(this.transform, EMPTY_HEIGHT + totalHeight);
    }

    public long PlayerID
    {
        get
        {
            // Returns 0 for inactive or never-filled rows, which keeps them from matching in the
            // parent's lookups.
            if (!this.gameObject.activeSelf || myRunningTask == null)
                return 0;
            return myRunningTask.playerId;
        }
    }

    /// <summary>
    /// Callback for every move row; the argument is ignored.
    /// </summary>
    void onMovePlayClick(object initialFenObj)
    {
        AutoStopMove();
    }

    public void AutoStopMove()
    {
        foreach (MoveSuggestion move in movesList)
        {
            move.StopMovePlay();
        }
    }

    public void ClickedOnMe()
    {
        // Score details open only for solved, non-game-learn answers; other clicks do nothing.
        if (myRunningTask != null && myRunningTask.status == (int)TaskSolutionStatus.Solved && !isGameLearn)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.ShowPuzzleScoreDetailsPopup(myRunningTask, TeamGameChat.Instance.PuzzleRatingCalculation);
        }
    }
}
