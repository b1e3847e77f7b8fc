/*
 * Shows solve participants of puzzles, course questions and coaching tasks as ranked rows in one
 * popup, switching between a plain list, a course list filtered by chat group, an aggregated task
 * history per player, one student's questions and one question's participants. Each entry point
 * first hides every row pool, sets the header texts and the group-selector layout, then starts a
 * coroutine that fills a pooled row list: it reuses existing rows, clones the list's first row for
 * overflow and hides the spare ones, yielding a frame every 25 rows. The course entry point only
 * stores its data, and its rows are filled later by RefreshCourseListView. CurrentPopupState
 * decides what a row click or a user close does. Moving between history views hides this popup
 * and, from its close callback, reopens the singleton popup on Layer2 with the next view's data
 * after a 0.1 second delay.
 */
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Views;
using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Uses HeaderText, popupSize, PopupCloseCallback, SlidePopup, showPopup and hidePopup from
/// BasePopup.
/// </summary>
public class PuzzleParticipantsPopup : BasePopup
{
    /// <summary>
    /// Group selector, visible only for course data whose assigned group list is non-empty.
    /// </summary>
    [SerializeField]
    private QuestionBatchesView batchesView;
    /// <summary>
    /// Scroll content whose top inset showBatchesView moves to leave room for the group selector.
    /// </summary>
    [SerializeField]
    private RectTransform contentTransform;
    [SerializeField]
    private RectTransform headerTransform;
    /// <summary>
    /// Row pool for plain puzzle and single-question coaching lists. In every pool, element 0 is
    /// the template cloned when the data outgrows the pool, so a pool must hold at least one row
    /// before it overflows.
    /// </summary>
    [SerializeField]
    private List<PuzzleParticipantRow> puzzleParticipantList;
    /// <summary>
    /// Row pool for course questions that are neither theory, video nor game-learn.
    /// </summary>
    [SerializeField]
    private List<PuzzleParticipantRow> courseParticipantList;
    /// <summary>
    /// Row pool for theory, video and game-learn course questions, shown under the time headers.
    /// </summary>
    [SerializeField]
    private List<PuzzleParticipantRow> videoTheoryParticipantList;
    /// <summary>
    /// Row pool for the aggregated task history, one row per player.
    /// </summary>
    [SerializeField]
    private List<PuzzleParticipantRow> coachingParticipantList;
    /// <summary>
    /// Row pool for one student's history. Past task rows come first and running task rows are
    /// appended after them.
    /// </summary>
    [SerializeField]
    private List<PuzzleParticipantRow> coachingQuestionList;
    /// <summary>
    /// The four column titles, retitled by setHeaders and hidden in video/theory mode.
    /// </summary>
    [SerializeField]
    private Text firstHeader;
    [SerializeField]
    private Text secondHeader;
    [SerializeField]
    private Text thirdHeader;
    [SerializeField]
    private Text fourthHeader;
    /// <summary>
    /// Time headers shown in place of the four column titles when enableVideoTheoryHeader(true) is
    /// called.
    /// </summary>
    [SerializeField]
    private Text timeTaken;
    [SerializeField]
    private Text pickedAfter;
    /// <summary>
    /// Column separators that are hidden together with the four titles.
    /// </summary>
    [SerializeField]
    private GameObject line2;
    [SerializeField]
    private GameObject line4;

    /// <summary>
    /// Set only by the course SetData, so that RefreshCourseListView can refilter the same data
    /// whenever a different group is chosen.
    /// </summary>
    private List<PlayerCourse> participantsData;
    private PuzzleRatingCalculation ratingCalculation;
    private bool isGameLearn;

    private const string UNIQUE_VARIATIONS_HEADER = "Unique\nVariations";
    private const string WRONG_ATTEMPTS_HEADER = "Wrong\nAttempts";
    private const string TIME_BONUS_HEADER = "Time\nBonus";
    private const string PICK_TIME_BONUS_HEADER = "Pick-Time\nBonus";
    private const string TOTAL_SCORE_HEADER = "Total\nScore";
    private const string QUESTIONS_VS_SOLVED_HEADER = "Solved vs\nAssigned";
    private const string TOTAL_TIME_TAKEN_HEADER = "Total\nTime";

    /// <summary>
    /// Stays None until a course or coaching SetData stores a type. RefreshCourseListView reads it
    /// to pick the row pool.
    /// </summary>
    private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    /// <summary>
    /// Stored so that row clicks and user closes can hand the same lists to the next view.
    /// </summary>
    private List<TaskDiscussion> taskHistory;
    private List<CoachingTaskMessage> runningTaskList;

    /// <summary>
    /// The student whose history view is reopened when an IndividualQuestion view is closed by the
    /// user.
    /// </summary>
    private BaseSolvePlayer previousSelectedPlayer;
    /// <summary>
    /// When this is set in the IndividualQuestion state, row clicks compute the score details from
    /// this task's rating calculation.
    /// </summary>
    private CoachingTaskMessage currIndividualQuestion;

    public PuzzleParticipantsPopupState CurrentPopupState { get; private set; }

    /// <summary>
    /// None is the plain or course list, FullTaskHistory has one aggregated row per player,
    /// IndividualPersonHistory has one student's tasks, and IndividualQuestion has every
    /// participant of one task.
    /// </summary>
    public enum PuzzleParticipantsPopupState
    {
        FullTaskHistory,
        IndividualPersonHistory,
        IndividualQuestion,
        None
    }

    /// <summary>
    /// Plain puzzle list with an ideal solve time of 0 and the None state.
    /// </summary>
    public void SetData(List<PlayerPuzzle> participantsData, PuzzleRatingCalculation ratingCalculation) => SetData(participantsData, ratingCalculation, 0);
    /// <summary>
    /// Fills puzzleParticipantList with the four standard headers and no group selector. The
    /// question type is passed to the rows as None and game-learn as false.
    /// </summary>
    public void SetData(List<PlayerPuzzle> participantsData, PuzzleRatingCalculation ratingCalculation, int idealTimeToSolve, PuzzleParticipantsPopupState popupState = PuzzleParticipantsPopupState.None)
    {
        clearAllLists();
        CurrentPopupState = popupState;
        this.ratingCalculation = ratingCalculation;
        enableVideoTheoryHeader(false);
        setHeaders(UNIQUE_VARIATIONS_HEADER, WRONG_ATTEMPTS_HEADER, TIME_BONUS_HEADER, TOTAL_SCORE_HEADER);
        showBatchesView(false);

        StartCoroutine(SetDataCoroutine(participantsData, ratingCalculation, idealTimeToSolve, puzzleParticipantList, MessageDataConstants.CourseQuestionType.None, false));
    }
    /// <summary>
    /// Stores the course data and sets the header mode and the group selector, but fills no rows.
    /// Rows appear only when RefreshCourseListView is called. assignedGroup is read for Count, so
    /// it must not be null.
    /// </summary>
    public void SetData(List<PlayerCourse> participantsData, PuzzleRatingCalculation ratingCalculation, MessageDataConstants.CourseQuestionType questionType, bool isGameLearn, ChatGroup selectedGroup, List<ChatGroup> assignedGroup, CommonUtils.GenericCallbackWithData groupChangeCallback, PuzzleParticipantsPopupState popupState = PuzzleParticipantsPopupState.None)
    {
        clearAllLists();
        CurrentPopupState = popupState;
        this.participantsData = participantsData;
        this.ratingCalculation = ratingCalculation;
        this.isGameLearn = isGameLearn;
        this.questionType = questionType;

        // Theory, video and game-learn questions use the time headers instead of the score
        // columns.
        if (questionType == MessageDataConstants.CourseQuestionType.Theory || questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearn)
        {
            enableVideoTheoryHeader(true);
        }
        else
        {
            enableVideoTheoryHeader(false);
        }

        if (assignedGroup.Count > 0)
        {
            showBatchesView(true);
            batchesView.SetBatchList(assignedGroup, groupChangeCallback, selectedGroup);
        }
        else
        {
            showBatchesView(false);
        }
    }

    /// <summary>
    /// Coaching players for a single task. It uses the same pool and headers as the plain puzzle
    /// list, but passes the real question type and the game-learn flag to each row.
    /// </summary>
    public void SetData(List<OnlineCoachingPlayer> participantsData, PuzzleRatingCalculation ratingCalculation, int idealTimeToSolve, MessageDataConstants.CourseQuestionType questionType, bool isGameLearn, PuzzleParticipantsPopupState popupState = PuzzleParticipantsPopupState.None)
    {
        clearAllLists();

        CurrentPopupState = popupState;
        this.questionType = questionType;
        this.isGameLearn = isGameLearn;
        this.ratingCalculation = ratingCalculation;

        enableVideoTheoryHeader(false);
        setHeaders(UNIQUE_VARIATIONS_HEADER, WRONG_ATTEMPTS_HEADER, TIME_BONUS_HEADER, TOTAL_SCORE_HEADER);

        showBatchesView(false);
        StartCoroutine(SetDataCoroutine(participantsData, ratingCalculation, idealTimeToSolve, puzzleParticipantList, questionType, this.isGameLearn));
    }

    /// <summary>
    /// Builds one row per player across all past and running tasks, sorts the rows with
    /// ViewUtils.SortCoachingSolvePlayer and fills coachingParticipantList under the
    /// solved/assigned, total time, wrong attempts and total score headers.
    /// </summary>
    public void SetHistoryData(List<TaskDiscussion> historyList, List<CoachingTaskMessage> runningList)
    {
        clearAllLists();
        taskHistory = historyList;
        runningTaskList = runningList;

        CurrentPopupState = PuzzleParticipantsPopupState.FullTaskHistory;

        enableVideoTheoryHeader(false);
        setHeaders(QUESTIONS_VS_SOLVED_HEADER, TOTAL_TIME_TAKEN_HEADER, WRONG_ATTEMPTS_HEADER, TOTAL_SCORE_HEADER);

        showBatchesView(false);
        // Keyed by playerId, so a player who appears in several tasks ends up as one merged entry.
        Dictionary<long, OnlineCoachingPlayer> playersCollectiveDict = new Dictionary<long, OnlineCoachingPlayer>();
        for (int i = 0; i < historyList.Count; i++)
        {
            TaskDiscussion taskItem = historyList[i];
            for (int j = 0; j < taskItem.participants.Count; j++)
            {
                OnlineCoachingPlayer player = taskItem.participants[j];
                addParticipantCollectiveData(player, playersCollectiveDict);
            }
        }

        // Each running task contributes its mySolution entry as one more participation.
        for (int i = 0; i < runningList.Count; i++)
        {
            addParticipantCollectiveData(runningList[i].mySolution, playersCollectiveDict);
        }

        // Copies the merged values into a list, because the dictionary cannot be sorted.
        List<OnlineCoachingPlayer> playersList = new List<OnlineCoachingPlayer>();
        foreach (var player in playersCollectiveDict.Values)
        {
            playersList.Add(player);
        }

        playersList.Sort(ViewUtils.SortCoachingSolvePlayer);

        StartCoroutine(setHistoryDataCoroutine(playersList));
    }

    /// <summary>
    /// Builds a new player object rather than changing the participant it is given, then either
    /// stores it or adds it into the entry already kept for that playerId. receivedTime starts at 1
    /// and counts the tasks seen, and status is 1 when submittedVariations is non-empty, so the two
    /// act as assigned and solved counts. wrongAttempts is copied with GetRange so that appending
    /// to the merged entry leaves the source list unchanged. The source wrongAttempts must not be
    /// null.
    /// </summary>
    private void addParticipantCollectiveData(OnlineCoachingPlayer participant, Dictionary<long, OnlineCoachingPlayer> playersCollectiveDict)
    {
        OnlineCoachingPlayer player = new OnlineCoachingPlayer()
        {
            appNo = participant.appNo,
            coachingID = participant.coachingID,
            fbId = participant.fbId,
            institutionIdList = participant.institutionIdList,
            isCoach = participant.isCoach,
            myScore = participant.myScore,
            name = participant.name,
            packageType = participant.packageType,
            playerId = participant.playerId,
            profilePicType = participant.profilePicType,
            rating = participant.rating,
            receivedTime = 1,
            sessionId = participant.sessionId,
            status = (participant.submittedVariations != null && participant.submittedVariations.Count > 0 ? 1 : 0),
            submittedVariations = participant.submittedVariations,
            timeTaken = participant.timeTaken,
            wrongAttempts = participant.wrongAttempts.Count > 0 ? participant.wrongAttempts.GetRange(0, participant.wrongAttempts.Count) : new List<TaskAnswerVariation>()
        };

        // Merge step: timeTaken, myScore, status and receivedTime are summed, and wrong attempts
        // are appended. The other fields keep the values of the first occurrence. For example,
        // entries of (time 40, score 10, solved) and (time 25, score 6, unsolved) become time 65,
        // score 16, status 1, receivedTime 2.
        if (playersCollectiveDict.ContainsKey(player.playerId))
        {
            OnlineCoachingPlayer existingPlayer = playersCollectiveDict[player.playerId];
            existingPlayer.timeTaken += player.timeTaken;
            existingPlayer.myScore += player.myScore;
            existingPlayer.status += player.status;
            existingPlayer.receivedTime = existingPlayer.receivedTime + 1;

            foreach (var wrongAttempt in player.wrongAttempts)
            {
                existingPlayer.wrongAttempts.Add(wrongAttempt);
            }
        }
        else
        {
            playersCollectiveDict.Add(player.playerId, player);
        }
    }

    /// <summary>
    /// Pooled fill in three passes: reuse the first min rows, clone row 0 for each item beyond the
    /// pool, then hide the rows beyond the data. Row ranks are the sorted index plus 1. It yields
    /// one frame at index 0 and at every multiple of 25. For example, 30 players and 10 rows give
    /// updates to rows 0–9 (yield at 0), 20 clones at indices 10–29 (yield at 25), and an empty
    /// hide pass.
    /// </summary>
    private IEnumerator setHistoryDataCoroutine(List<OnlineCoachingPlayer> participantsData)
    {
        int totalRowData = participantsData.Count;
        int totalRowViews = coachingParticipantList.Count;

        int min = (totalRowData < totalRowViews ? totalRowData : totalRowViews);
        int i = 0;
        for (; i < min; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }

            coachingParticipantList[i].SetData(i + 1, participantsData[i], new CommonUtils.GenericCallbackWithData(onRowClick));
        }

        // Clones start at the pool size. This loop runs only when the data outnumbers the rows,
        // and then it begins exactly where the reuse loop stopped. Clones stay in the list for
        // later reuse.
        for (i = totalRowViews; i < totalRowData; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }
            PuzzleParticipantRow tempCopy = Instantiate(coachingParticipantList[0], coachingParticipantList[0].transform.parent, false);
            tempCopy.SetData(i + 1, participantsData[i], new CommonUtils.GenericCallbackWithData(onRowClick));
            coachingParticipantList.Add(tempCopy);
        }

        // Runs only when the rows outnumber the data, and hides each row from index min up to the
        // end of the pool.
        for (i = min; i < totalRowViews; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }
            coachingParticipantList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows one student's tasks in coachingQuestionList, titled with the student's name: first the
    /// past tasks the student took part in, then the running tasks. Each row gets its task, that
    /// task's participant entry and a rating calculation built from the task.
    /// </summary>
    public void SetIndividualStudentData(List<TaskDiscussion> historyList, List<CoachingTaskMessage> runningList, BaseSolvePlayer selectedStudent)
    {
        clearAllLists();
        taskHistory = historyList;
        runningTaskList = runningList;

        CurrentPopupState = PuzzleParticipantsPopupState.IndividualPersonHistory;

        enableVideoTheoryHeader(false);
        setHeaders(UNIQUE_VARIATIONS_HEADER, WRONG_ATTEMPTS_HEADER, TIME_BONUS_HEADER, TOTAL_SCORE_HEADER);

        showBatchesView(false);

        HeaderText = selectedStudent.name;
        Coroutine historyRoutine = null;

        // Either list may be null, and then its part of the view is skipped.
        if (taskHistory != null)
        {
            List<TaskDiscussion> playerQuestionList = new List<TaskDiscussion>();
            List<OnlineCoachingPlayer> playerGameList = new List<OnlineCoachingPlayer>();
            List<PuzzleRatingCalculation> ratingCalculationList = new List<PuzzleRatingCalculation>();
            foreach (var q in taskHistory)
            {
                foreach (var p in q.participants)
                {
                    if (p.playerId == selectedStudent.playerId)
                    {
                        playerQuestionList.Add(q);
                        playerGameList.Add(p);
                        ratingCalculationList.Add(Utilities.GetPuzzleRatingCalculation(q.task));
                        // Only the first matching entry per task is used, so each task yields at
                        // most one row.
                        break;
                    }
                }
            }

            // The Coroutine handle is kept so that the running-task rows start only after this
            // fill has finished.
            historyRoutine = StartCoroutine(setIndividualPlayerDiscussionCoroutine(playerQuestionList, playerGameList, ratingCalculationList));
        }

        if (runningTaskList != null)
        {
            List<OnlineCoachingPlayer> playerGameList = new List<OnlineCoachingPlayer>();
            List<PuzzleRatingCalculation> ratingCalculationList = new List<PuzzleRatingCalculation>();
            // Every running task adds its mySolution entry without a playerId check, unlike the
            // history loop above.
            foreach (var q in runningTaskList)
            {
                playerGameList.Add(q.mySolution);
                ratingCalculationList.Add(Utilities.GetPuzzleRatingCalculation(q));
            }

            // With a null handle, because no history exists, runAfter starts the running-task fill
            // at once.
            StartCoroutine(runAfter(historyRoutine, setIndividualPlayerUnsolvedCoroutine(runningTaskList, playerGameList, ratingCalculationList)));
        }
    }

    /// <summary>
    /// Waits for the previous coroutine, then runs the next one nested. The order matters because
    /// the unsolved fill claims the rows that are inactive when it starts. If it ran alongside the
    /// history fill, it would take rows that the history fill had not yet reached.
    /// </summary>
    private IEnumerator runAfter(Coroutine previous, IEnumerator next)
    {
        if (previous != null)
        {
            yield return previous;
        }
        yield return StartCoroutine(next);
    }

    /// <summary>
    /// Same three-pass pooled fill as the history coroutine. The three lists are indexed together
    /// and must have equal lengths, which is how SetIndividualStudentData builds them.
    /// </summary>
    private IEnumerator setIndividualPlayerDiscussionCoroutine(List<TaskDiscussion> playerQuestionList, List<OnlineCoachingPlayer> playerGameList, List<PuzzleRatingCalculation> ratingCalculationList)
    {
        int totalRowData = playerGameList.Count;
        int totalRowViews = coachingQuestionList.Count;

        int min = (totalRowData < totalRowViews ? totalRowData : totalRowViews);
        int i = 0;
        for (; i < min; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }

            coachingQuestionList[i].SetData(playerQuestionList[i], playerGameList[i], ratingCalculationList[i], new CommonUtils.GenericCallbackWithData(onRowClick));
        }

        for (i = totalRowViews; i < totalRowData; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }
            PuzzleParticipantRow tempCopy = Instantiate(coachingQuestionList[0], coachingQuestionList[0].transform.parent, false);
            tempCopy.SetData(playerQuestionList[i], playerGameList[i], ratingCalculationList[i], new CommonUtils.GenericCallbackWithData(onRowClick));
            coachingQuestionList.Add(tempCopy);
        }

        for (i = min; i < totalRowViews; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }
            coachingQuestionList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Appends running-task rows after the history rows by first collecting the rows still inactive
    /// and filling those. It then clones row 0 for any remaining tasks. No hide pass is needed,
    /// because leftover rows are already inactive. For example, with 12 rows, 5 used by history and
    /// 3 running tasks, 3 of the 7 inactive rows are filled. With 9 running tasks, all 7 are filled
    /// and 2 clones are added.
    /// </summary>
    private IEnumerator setIndividualPlayerUnsolvedCoroutine(List<CoachingTaskMessage> playerQuestionList, List<OnlineCoachingPlayer> playerGameList, List<PuzzleRatingCalculation> ratingCalculationList)
    {
        List<PuzzleParticipantRow> nonActiveViewList = new List<PuzzleParticipantRow>();
        foreach (var row in coachingQuestionList)
        {
            if (!row.gameObject.activeSelf)
            {
                nonActiveViewList.Add(row);
            }
        }

        int totalRowData = playerGameList.Count;
        int totalRowViews = nonActiveViewList.Count;

        int min = (totalRowData < totalRowViews ? totalRowData : totalRowViews);
        int i = 0;
        for (; i < min; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }

            nonActiveViewList[i].SetData(playerQuestionList[i], playerGameList[i], ratingCalculationList[i], new CommonUtils.GenericCallbackWithData(onRowClick));
        }

        for (i = totalRowViews; i < totalRowData; i++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }
            PuzzleParticipantRow tempCopy = Instantiate(coachingQuestionList[0], coachingQuestionList[0].transform.parent, false);
            tempCopy.SetData(playerQuestionList[i], playerGameList[i], ratingCalculationList[i], new CommonUtils.GenericCallbackWithData(onRowClick));
            coachingQuestionList.Add(tempCopy);
        }
    }

    /// <summary>
    /// Switches to the IndividualQuestion view of one past task. It remembers the student to return
    /// to, titles the popup "taskID. title" and derives the question type by casting task.type.
    /// Game-learn means a Game task whose puzzleResult is GameLearn. It then delegates to the
    /// coaching-player SetData, which clears the pools. The sort reorders the task's participant
    /// list in place.
    /// </summary>
    public void SetIndividualQuestionData(List<TaskDiscussion> historyList, List<CoachingTaskMessage> runningList, TaskDiscussion selectedQuestion, PuzzleRatingCalculation ratingCalculation, BaseSolvePlayer previousSelectedPlayer)
    {
        taskHistory = historyList;
        runningTaskList = runningList;
        currIndividualQuestion = selectedQuestion.task;
        this.previousSelectedPlayer = previousSelectedPlayer;

        HeaderText = selectedQuestion.task.taskID + ". " + selectedQuestion.task.title;
        MessageDataConstants.CourseQuestionType questionType = (MessageDataConstants.CourseQuestionType)selectedQuestion.task.type;
        bool isGameLearn = questionType == MessageDataConstants.CourseQuestionType.Game && selectedQuestion.task.puzzleResult == MessageDataConstants.PuzzleResult.GameLearn;
        selectedQuestion.participants.Sort(ViewUtils.SortSolvePlayer);
        SetData(selectedQuestion.participants, ratingCalculation, selectedQuestion.task.idealTimeToSolve, questionType, isGameLearn, PuzzleParticipantsPopupState.IndividualQuestion);
    }

    /// <summary>
    /// Handles a row click according to CurrentPopupState. The plain and IndividualQuestion views
    /// open score details. FullTaskHistory and IndividualPersonHistory close this popup and reopen
    /// it one level deeper.
    /// </summary>
    private void onRowClick(object row)
    {
        PuzzleParticipantRow selectedRow = (PuzzleParticipantRow)row;
        if (CurrentPopupState == PuzzleParticipantsPopupState.None || CurrentPopupState == PuzzleParticipantsPopupState.IndividualQuestion)
        {
            // Theory, video and game-learn rows open nothing.
            if (!selectedRow.IsTheoryOrVideoOrGameLearn)
            {
                // In a single-task view, score details are always shown, using the rating
                // calculation derived from that task.
                if (CurrentPopupState == PuzzleParticipantsPopupState.IndividualQuestion && currIndividualQuestion != null)
                {
                    AudioObject.Instance.PlayButtonClick();
                    GameTableController.Instance.ShowPuzzleScoreDetailsPopup(selectedRow.SolvePlayer, Utilities.GetPuzzleRatingCalculation(currIndividualQuestion), currIndividualQuestion);
                }
                else
                {
                    // Otherwise details open only for a negative timeTaken, or for a positive
                    // timeTaken with at least one submitted variation. A timeTaken of 0, or a
                    // positive one with no variations, ignores the click.
                    if (selectedRow.SolvePlayer.timeTaken < 0 || (selectedRow.SolvePlayer.timeTaken > 0 && selectedRow.SubmittedVariations.Count > 0))
                    {
                        AudioObject.Instance.PlayButtonClick();
                        GameTableController.Instance.ShowPuzzleScoreDetailsPopup(selectedRow.SolvePlayer, ratingCalculation, null);
                    }
                }
            }
        }
        else if (CurrentPopupState == PuzzleParticipantsPopupState.FullTaskHistory)
        {
            // Copied into locals so that the callback uses the values from this click, even if the
            // fields change before the delayed reopen runs.
            BaseSolvePlayer selectedPlayer = selectedRow.SolvePlayer;
            List<TaskDiscussion> historyList = taskHistory;
            List<CoachingTaskMessage> runningList = runningTaskList;
            // The next view is opened from the close callback, after a 0.1 second delay, instead
            // of directly from here. Each reopen slides the Layer2 popup to 0 and shows it before
            // filling it.
            PopupCloseCallback = () =>
            {
                Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
                {
                    PuzzleParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2, true);
                    popup.SlidePopup(0);
                    popup.showPopup(0);
                    popup.SetIndividualStudentData(historyList, runningList, selectedPlayer);
                });
            };
            hidePopup();
        }
        else if (CurrentPopupState == PuzzleParticipantsPopupState.IndividualPersonHistory && selectedRow.CurrentDiscussionQuestion != null)
        {
            BaseSolvePlayer selectedPlayer = selectedRow.SolvePlayer;
            List<TaskDiscussion> historyList = taskHistory;
            List<CoachingTaskMessage> runningList = runningTaskList;
            PuzzleRatingCalculation currentRatingCalculation = selectedRow.RatingCalculation;
            TaskDiscussion currentQuestion = selectedRow.CurrentDiscussionQuestion;
            PopupCloseCallback = () =>
            {
                Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
                {
                    PuzzleParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2, true);
                    popup.SlidePopup(0);
                    popup.showPopup(0);
                    popup.SetIndividualQuestionData(historyList, runningList, currentQuestion, currentRatingCalculation, selectedPlayer);
                });
            };
            hidePopup();
        }
    }

    /// <summary>
    /// Handles back navigation on user dismissal only (back key, close button or outside press).
    /// IndividualQuestion returns to the previous student's history, and IndividualPersonHistory
    /// returns to the full history. For other close types, and for the None and FullTaskHistory
    /// states, the callback is left untouched.
    /// </summary>
    protected override void popupClosed(CloseType closeType)
    {
        if (closeType == CloseType.BackKey || closeType == CloseType.CloseBtn || closeType == CloseType.OutsidePress)
        {
            if (CurrentPopupState == PuzzleParticipantsPopupState.IndividualQuestion)
            {
                BaseSolvePlayer selectedPlayer = previousSelectedPlayer;
                List<TaskDiscussion> historyList = taskHistory;
                List<CoachingTaskMessage> runningList = runningTaskList;
                PopupCloseCallback = () =>
                {
                    Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
                    {
                        PuzzleParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2, true);
                        popup.SlidePopup(0);
                        popup.showPopup(0);
                        popup.SetIndividualStudentData(historyList, runningList, selectedPlayer);
                    });
                };
            }
            else if (CurrentPopupState == PuzzleParticipantsPopupState.IndividualPersonHistory)
            {
                List<TaskDiscussion> historyList = taskHistory;
                List<CoachingTaskMessage> runningList = runningTaskList;
                PopupCloseCallback = () =>
                {
                    Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
                    {
                        PuzzleParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2, true);
                        popup.SlidePopup(0);
                        popup.showPopup(0);
                        popup.SetHistoryData(historyList, runningList);
                    });
                };
            }
        }
    }

    /// <summary>
    /// The defaults are the standard score headers.
    /// </summary>
    private void setHeaders(string first = UNIQUE_VARIATIONS_HEADER, string second = WRONG_ATTEMPTS_HEADER, string third = TIME_BONUS_HEADER, string fourth = TOTAL_SCORE_HEADER)
    {
        firstHeader.text = first;
        secondHeader.text = second;
        thirdHeader.text = third;
        fourthHeader.text = fourth;
    }

    /// <summary>
    /// Places the header 85 units below the popup's top edge and moves it and the content down when
    /// the group selector is shown. For example, with popupSize.y = 1000, headerYpos is 415: the
    /// header sits at 355 with the selector and at 420 without it, and the content's top inset
    /// becomes 140 or 80.
    /// </summary>
    private void showBatchesView(bool show)
    {
        batchesView.gameObject.SetActive(show);
        float headerYpos = (popupSize.y * 0.5f) - 85f;
        if (show)
        {
            headerTransform.localPosition = new Vector2(headerTransform.localPosition.x, headerYpos - 60f);
            contentTransform.offsetMax = new Vector2(contentTransform.offsetMax.x, -140);
        }
        else
        {
            headerTransform.localPosition = new Vector2(headerTransform.localPosition.x, headerYpos + 5f);
            contentTransform.offsetMax = new Vector2(contentTransform.offsetMax.x, -80);
        }
    }

    /// <summary>
    /// Rebuilds the course rows for the chosen group from the data stored by the course SetData.
    /// Only non-coach participants who are members of selectedGroup are kept. A null group or null
    /// stored data gives an empty list, and then the fill hides every row of the chosen pool.
    /// Theory, video and game-learn questions use the video/theory pool, and other questions use
    /// the course pool with Pick-Time Bonus as the fourth header.
    /// </summary>
    public void RefreshCourseListView(ChatGroup selectedGroup, int idealTimeToSolve)
    {
        List<PlayerCourse> tempParticipants = new List<PlayerCourse>();
        List<long> changedGroupPlayerIds = new List<long>();
        if (selectedGroup != null)
        {
            if (selectedGroup.membersList != null)
            {
                foreach (BasePlayer player in selectedGroup.membersList)
                {
                    changedGroupPlayerIds.Add(player.playerId);
                }
            }

            if (participantsData != null)
            {
                foreach (var participant in participantsData)
                {
                    if (!participant.isCoach && changedGroupPlayerIds.Contains(participant.playerId))
                    {
                        tempParticipants.Add(participant);
                    }
                }
            }
        }

        if (questionType == MessageDataConstants.CourseQuestionType.Theory || questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearn)
        {
            enableVideoTheoryHeader(true);
            setHeaders(UNIQUE_VARIATIONS_HEADER, WRONG_ATTEMPTS_HEADER, TIME_BONUS_HEADER, TOTAL_SCORE_HEADER);
            StartCoroutine(SetDataCoroutine(tempParticipants, ratingCalculation, idealTimeToSolve, videoTheoryParticipantList, questionType, isGameLearn));
        }
        else
        {
            enableVideoTheoryHeader(false);
            setHeaders(UNIQUE_VARIATIONS_HEADER, WRONG_ATTEMPTS_HEADER, TIME_BONUS_HEADER, PICK_TIME_BONUS_HEADER);
            StartCoroutine(SetDataCoroutine(tempParticipants, ratingCalculation, idealTimeToSolve, courseParticipantList, questionType, isGameLearn));
        }
    }

    /// <summary>
    /// Shared pooled fill for the puzzle, course and coaching lists. Coaching players are always
    /// kept. Other players are kept only when status is 1 or timeTaken is positive. For example, a
    /// player with status 0 and timeTaken 0 gets no row. Ranks come from the index in the filtered
    /// list plus 1, so they stay consecutive. The reuse, clone and hide passes and the yield every
    /// 25 rows follow the same pattern as the history coroutine.
    /// </summary>
    private IEnumerator SetDataCoroutine<T>(List<T> participantsData, PuzzleRatingCalculation ratingCalculation, int idealTimeToSolve, List<PuzzleParticipantRow> participantRows, MessageDataConstants.CourseQuestionType questionType, bool isGameLearn) where T : BaseSolvePlayer
    {
        int totalRowData = participantsData.Count;
        List<T> newParticipantsList = new List<T>();
        for (int i = 0; i < totalRowData; i++)
        {
            if (participantsData[i] is OnlineCoachingPlayer || participantsData[i].status == 1 || participantsData[i].timeTaken > 0)
            {
                newParticipantsList.Add(participantsData[i]);
            }
        }
        totalRowData = newParticipantsList.Count;
        int totalRowViews = participantRows.Count;

        int min = (totalRowData < totalRowViews ? totalRowData : totalRowViews);
        int rowIndex = 0;
        for (; rowIndex < min; rowIndex++)
        {
            if (rowIndex % 25 == 0)
            {
                yield return null;
            }

            participantRows[rowIndex].SetData(rowIndex + 1, newParticipantsList[rowIndex], ratingCalculation, idealTimeToSolve, questionType, isGameLearn, new CommonUtils.GenericCallbackWithData(onRowClick));
        }

        for (rowIndex = totalRowViews; rowIndex < totalRowData; rowIndex++)
        {
            if (rowIndex % 25 == 0)
            {
                yield return null;
            }
            PuzzleParticipantRow tempCopy = Instantiate(participantRows[0], participantRows[0].transform.parent, false);
            tempCopy.SetData(rowIndex + 1, newParticipantsList[rowIndex], ratingCalculation, idealTimeToSolve, questionType, isGameLearn, new CommonUtils.GenericCallbackWithData(onRowClick));
            participantRows.Add(tempCopy);
        }

        for (rowIndex = min; rowIndex < totalRowViews; rowIndex++)
        {
            if (rowIndex % 25 == 0)
            {
                yield return null;
            }
            participantRows[rowIndex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// true shows the two time headers and hides the four column titles and their separators, and
    /// false does the reverse.
    /// </summary>
    private void enableVideoTheoryHeader(bool enable)
    {
        firstHeader.gameObject.SetActive(!enable);
        secondHeader.gameObject.SetActive(!enable);
        thirdHeader.gameObject.SetActive(!enable);
        fourthHeader.gameObject.SetActive(!enable);
        line2.SetActive(!enable);
        line4.SetActive(!enable);
        timeTaken.gameObject.SetActive(enable);
        pickedAfter.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Hides every row in every pool without destroying any, so clones made earlier stay available
    /// for reuse. Each entry point calls this first so that rows from a previous view do not show
    /// through.
    /// </summary>
    private void clearAllLists()
    {
        if (puzzleParticipantList != null)
        {
            foreach (var row in puzzleParticipantList)
            {
                row.gameObject.SetActive(false);
            }
        }

        if (courseParticipantList != null)
        {
            foreach (var row in courseParticipantList)
            {
                row.gameObject.SetActive(false);
            }
        }

        if (videoTheoryParticipantList != null)
        {
            foreach (var row in videoTheoryParticipantList)
            {
                row.gameObject.SetActive(false);
            }
        }

        if (coachingParticipantList != null)
        {
            foreach (var row in coachingParticipantList)
            {
                row.gameObject.SetActive(false);
            }
        }

        if (coachingQuestionList != null)
        {
            foreach (var row in coachingQuestionList)
            {
                row.gameObject.SetActive(false);
            }
        }
    }
}
