/*
 * Shows a collapsible list of per-student answer panels for one task discussion. SetSize stores
 * the width and history flag and sizes every child panel; 0.1 s later it fits the button and list
 * heights and snaps the list to its stored open or closed position. SetData must run before the
 * update and rank handlers, because they dereference taskDiscussion. SetData reuses existing child
 * panels, clones the first one for extra participants, hides leftovers, then sorts.
 * UpdateRunningTaskOfAPlayer passes one player's update to the panel whose PlayerID matches and
 * re-sorts. The open state is a locally stored boolean that the switch button flips and
 * IsLiveAnswersPanel reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;
using CommonLib;
using DG.Tweening;

public class LiveTaskSolutionsPanel : MonoBehaviour
{
    /// <summary>
    /// The mask graphic is shown only while the list is open.
    /// </summary>
    [SerializeField] Mask panelBG;
    [SerializeField] GameObject listHolder;

    [SerializeField] RectTransform liveTaskPanel;
    /// <summary>
    /// Pool of child panels in which index 0 is the clone template, so the list needs at least one
    /// entry before participants outnumber panels.
    /// </summary>
    [SerializeField] List<StudentLiveTaskPanel> studentPanelList;
    [SerializeField] RectTransform buttonBG;
    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] List<Image> arrowList;

    TaskDiscussion taskDiscussion;
    bool isWhiteMove;

    /// <summary>
    /// Kept so that every re-sort can re-apply the width, including to panels cloned after SetSize.
    /// </summary>
    float panelWidth;
    bool isHistory;

    public void SetSize(float panelWidth, bool isHistory)
    {
        this.panelWidth = panelWidth;
        this.isHistory = isHistory;
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
         {
             // The button background's height is set from its parent's width, not its height.
             ViewUtils.SetHeight(buttonBG, ((RectTransform)buttonBG.parent.transform).rect.width);
             ViewUtils.SetHeight(liveTaskPanel, ((RectTransform)liveTaskPanel.parent.transform).rect.height);
             setLiveAnswerView(false);
         });
        foreach (StudentLiveTaskPanel panel in studentPanelList)
        {
            ViewUtils.SetWidth(panel.transform, panelWidth);
            panel.SetSize(panelWidth);
        }
    }


    public void SetData(TaskDiscussion discussion, bool isWhiteMove)
    {
        this.gameObject.SetActive(true);
        this.isWhiteMove = isWhiteMove;
        taskDiscussion = discussion;
        bool isGameLearn = taskDiscussion.task.type == (int)MessageDataConstants.CourseQuestionType.Game && taskDiscussion.task.puzzleResult == (int)MessageDataConstants.QuestionResult.BlackWinGameLearn;
        setLiveAnswerView(false);
        int iLimit = studentPanelList.Count;
        int jLimit = taskDiscussion.participants.Count;
        // With 3 panels and 5 participants, panels 0 to 2 are refilled and two clones take
        // participants 3 and 4; with 5 panels and 3 participants, panels 3 and 4 are hidden.
        int lessLimit = iLimit < jLimit ? iLimit : jLimit;
        for (int i = 0; i < lessLimit; i++)
        {
            studentPanelList[i].SetData(taskDiscussion.participants[i], isGameLearn, taskDiscussion.task.idealTimeToSolve, this.isWhiteMove);
        }
        for (int i = iLimit; i < jLimit; i++)
        {
            // Clones go under the template's parent with worldPositionStays false, so they take
            // the parent's local layout.
            StudentLiveTaskPanel panel = Instantiate(studentPanelList[0], studentPanelList[0].transform.parent, false);
            panel.SetData(taskDiscussion.participants[i], isGameLearn, taskDiscussion.task.idealTimeToSolve, this.isWhiteMove);
            studentPanelList.Add(panel);
        }
        for (int i = jLimit; i < iLimit; i++)
        {
            studentPanelList[i].gameObject.SetActive(false);
        }
        sortAndinactivateAndActivate();
    }

    public void UpdateRunningTaskOfAPlayer(OnlineCoachingPlayer runningTask, bool updateTime)
    {
        // A null update skips the panel refresh but still re-sorts.
        if (runningTask != null)
        {
            bool isGameLearn = taskDiscussion.task.type == (int)MessageDataConstants.CourseQuestionType.Game && taskDiscussion.task.puzzleResult == (int)MessageDataConstants.QuestionResult.BlackWinGameLearn;
            foreach (StudentLiveTaskPanel studentPanel in studentPanelList)
            {
                // Only the first panel with a matching id is updated; hidden panels report
                // PlayerID 0.
                if (studentPanel.PlayerID == runningTask.playerId)
                {
                    studentPanel.UpdateRunningTask(runningTask, isGameLearn, taskDiscussion.task.idealTimeToSolve, updateTime);
                    break;
                }
            }
        }
        sortAndinactivateAndActivate();
    }

    void sortAndinactivateAndActivate(float delay = 0.01f)
    {
        // Sorts taskDiscussion.participants in place, so the list later passed to the rank popup
        // is in this order too.
        taskDiscussion.participants.Sort(ViewUtils.SortSolvePlayer);
        // Walking from last to first and moving each match to the end reverses the order: sorted
        // [A,B,C] ends as siblings C, B, A, with hidden panels kept ahead of them.
        for (int i = taskDiscussion.participants.Count - 1; i >= 0; i--)
        {
            foreach (StudentLiveTaskPanel studentPanel in studentPanelList)
            {
                if (studentPanel.PlayerID == taskDiscussion.participants[i].playerId)
                {
                    studentPanel.transform.SetAsLastSibling();
                    ViewUtils.SetWidth(studentPanel.transform, panelWidth);
                    studentPanel.SetSize(panelWidth);
                    break;
                }
            }
        }
        // After the delay, which defaults to 0.01 s, the holder is turned off and on, and again
        // after a second delay.
        if (listHolder != null)
        {
            Scene0Controller.Instance.CallAfterDelay(delay, () =>
            {
                listHolder.SetActive(false);
                listHolder.SetActive(true);
                Scene0Controller.Instance.CallAfterDelay(delay, () =>
                 {
                     listHolder.SetActive(false);
                     listHolder.SetActive(true);
                 });
            });
        }
    }

    public void OnSwitchButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Flips the persisted flag that IsLiveAnswersPanel reads, so the chosen state survives
        // into later sessions.
        LocalStorageUtils.storeLocally("LiveAnswersPanel", !LocalStorageUtils.getBooleanValue("LiveAnswersPanel"));
        // Any automatic move playback stops before the view changes.
        GameTableController.Instance.AutoStopMovePlay();
        setLiveAnswerView(true);
    }

#pragma warning disable 762
    public void OnRankButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        MessageDataConstants.CourseQuestionType questionType = (MessageDataConstants.CourseQuestionType)taskDiscussion.task.type;
        bool isGameLearn = questionType == MessageDataConstants.CourseQuestionType.Game && taskDiscussion.task.puzzleResult == (int)MessageDataConstants.QuestionResult.BlackWinGameLearn;

        // A single popup instance on Layer2 receives the whole sorted participant list.
        PuzzleParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        popup.SlidePopup();
        popup.showPopup();
        popup.SetData(taskDiscussion.participants, TeamGameChat.Instance.PuzzleRatingCalculation, taskDiscussion.task.idealTimeToSolve, questionType, isGameLearn);
    }
#pragma warning restore 762

    void setLiveAnswerView(bool animate)
    {
        float yPos = 0f;
        // The closed label depends on isHistory; the open label is always "SUBMITTED".
        string btnText = isHistory ? "PARTICIPANTS" : "LIVE  ANSWERS";
        float btnRotation = -90;
        // When closed, the list sits its own height plus 60 below zero, for example -460 for a
        // 400-high panel.
        float listYPos = -(liveTaskPanel.rect.height + 60);
        panelBG.showMaskGraphic = false;
        if (IsLiveAnswersPanel)
        {
            listYPos = 0f;
            yPos = -2f;
            // Arrows point at +90 degrees and shift down 2 when open, and point at -90 degrees
            // when closed.
            btnRotation = 90;
            btnText = "SUBMITTED";
            panelBG.showMaskGraphic = true;
        }
        buttonText.text = btnText;
        foreach (Image arrowImg in arrowList)
        {
            ViewUtils.SetYPos(arrowImg.transform, yPos);
            arrowImg.rectTransform.localRotation = Quaternion.Euler(0, 0, btnRotation);
        }
        if (animate)
        {
            // Animated with a 0.2 s DOTween move on local Y; otherwise the position is set at
            // once.
            liveTaskPanel.DOLocalMoveY(listYPos, 0.2f);
        }
        else
        {
            ViewUtils.SetYPos(liveTaskPanel, listYPos);
        }
    }

    public bool IsLiveAnswersPanel
    {
        get
        {
            // False while this object is inactive, even if the stored flag is true.
            return this.gameObject.activeSelf && LocalStorageUtils.getBooleanValue("LiveAnswersPanel");
        }
    }

    /// <summary>
    /// Stops move playback in every student panel, hidden ones included.
    /// </summary>
    public void AutoStopMove()
    {
        foreach (StudentLiveTaskPanel studentPanel in studentPanelList)
        {
            studentPanel.AutoStopMove();
        }
    }
}
