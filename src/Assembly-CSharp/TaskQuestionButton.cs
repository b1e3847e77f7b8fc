/*
 * Shows one coaching task as a selectable card, either as a question the local player can pick and
 * solve or as a finished discussion with scores. SetData for a task hides every optional view and
 * makes sure the local player's solution record exists. It then shows either a pick button or a
 * board, video or piece preview with a countdown. SetData for a discussion also fills participant
 * records from the local player store, groups submitted answers and writes a score line. The
 * question and discussion fields are shared state that the message handlers below update in place,
 * and ClearTask drops both and hides the card.
 */
using Messages;
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TaskQuestionButton : MonoBehaviour
{
    /// <summary>
    /// selectedBG alone holds the selection state read by IsSelected, and completedBG is shown only
    /// for discussions.
    /// </summary>
    [SerializeField] TextMeshProUGUI questionTitle, scoreText;
    [SerializeField] CountDownTimer timerText;
    [SerializeField] GameObject scorePanel, timerPanel, pickButton;
    [SerializeField] GameObject boardHolder;
    [SerializeField] Image boardImage;
    [SerializeField] List<Image> pawnList;
    [SerializeField] List<Image> markSquareList;
    [SerializeField] GameObject selectedBG;
    [SerializeField] GameObject completedBG;

    [SerializeField] Image videoThumbnail;
    [SerializeField] GameObject identifyChessmen;
    [SerializeField] Image whiteIdentifyPiece, blackIdentifyPiece;

    /// <summary>
    /// Card widths passed to ViewUtils.SetWidth: SMALL for unpicked tasks and for quizzes whose
    /// board is hidden, MEDIUM for board and video previews, BIG for identify-chessmen tasks.
    /// </summary>
    const int MEDIUM_WIDTH = 360;
    const int BIG_WIDTH = 400;
    const int SMALL_WIDTH = 250;

    /// <summary>
    /// For a discussion this is the same object as discussion.task, so changes through either field
    /// are seen by both.
    /// </summary>
    CoachingTaskMessage question;
    /// <summary>
    /// Stays null while a plain task is shown, which makes IsDiscussion false and sends selection
    /// through the pick flow.
    /// </summary>
    TaskDiscussion discussion;
    /// <summary>
    /// Replaced only when a non-null callback is passed, so calling SetData again without one, as
    /// SelectQuestion does, keeps the earlier callback.
    /// </summary>
    CommonUtils.GenericCallbackWithData selectCallback;

    void Awake()
    {
        // The setter deactivates selectedBG, so every card starts unselected.
        IsSelected = false;
    }

    public void SetData(CoachingTaskMessage taskMessage, CommonUtils.GenericCallbackWithData selectCallback = null)
    {
        // The card may be reused for another task, so every optional panel, piece and mark is
        // reset before the new data is drawn.
        hideAll();
        this.gameObject.SetActive(true);
        discussion = null;
        question = taskMessage;

        // Picked is used only when no solution record exists yet, so a fresh task takes the
        // pick-button branch and a started task keeps its own status.
        setMySolution((int)TaskSolutionStatus.Picked);
        if (taskMessage.mySolution.status == (int)TaskSolutionStatus.Picked)
        {
            ViewUtils.SetWidth(this.transform, SMALL_WIDTH);
            pickButton.SetActive(true);
        }
        else
        {
            setBoardView();
            timerPanel.SetActive(true);
            // Remaining time in milliseconds: idealTimeToSolve is scaled by 1000 and timeTaken is
            // subtracted. For example, 120 and 45000 give 75000. The value is negative once
            // timeTaken exceeds the ideal time.
            timerText.CountdownTimeInMilli = taskMessage.idealTimeToSolve * 1000 - taskMessage.mySolution.timeTaken;
            timerText.StartCountdown();
        }

        // Produces titles such as "12: Mate in two".
        questionTitle.text = question.taskID + ": " + question.title;

        if (selectCallback != null)
            this.selectCallback = selectCallback;
    }

    /// <summary>
    /// Set data for dscussions
    /// </summary>
    public void SetData(TaskDiscussion discussion, CommonUtils.GenericCallbackWithData selectCallback = null)
    {
        hideAll();
        // A discussion without a task or title hides the card and leaves the method before any
        // field is assigned.
        if (discussion.task == null || discussion.task.title == null || discussion.task.title.Length == 0)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);

        this.discussion = discussion;
        question = discussion.task;

        // setBoardView splits the FEN on spaces, so an empty FEN is replaced with the empty-board
        // constant first.
        if (this.discussion.task.fen == null || this.discussion.task.fen.Length == 0)
        {
            this.discussion.task.fen = GameConstants.EMPTY_BOARD;
        }
        // Solved is the status given only if the task carries no solution record for the local
        // player.
        setMySolution((int)TaskSolutionStatus.Solved);
        // Must run before the scoring below, because it creates the participants list and adds the
        // assigned users who are missing from it.
        setupDiscussionMessage();
        setBoardView();
        scorePanel.SetActive(true);
        completedBG.SetActive(true);

        // An assigned local player sees their own score. If they are not found among the
        // participants, scoreText keeps its previous text.
        if (question.assignedUsers.Contains(PlayerInfo.Instance.playerId))
        {
            foreach (OnlineCoachingPlayer participant in this.discussion.participants)
            {
                if (participant.playerId == PlayerInfo.Instance.playerId)
                {
                    scoreText.text = "Score : " + participant.myScore;
                }
            }
        }
        else
        {
            // The total counts assigned users, not participants. With 5 assigned and 3
            // participants at Solved, the text is "Solved : 3 / 5".
            int total = this.discussion.task.assignedUsers.Count;
            int solved = 0;
            int solving = 0;
            if (this.discussion.participants != null)
            {
                foreach (OnlineCoachingPlayer plr in this.discussion.participants)
                {
                    if (plr.status == (int)TaskSolutionStatus.Solved)
                    {
                        solved++;
                    }
                    else if (plr.status == (int)TaskSolutionStatus.Solving)
                    {
                        solving++;
                    }
                }
            }
            scoreText.text = "Solved : " + solved + " / " + total;
        }

        questionTitle.text = this.discussion.task.taskID + ": " + this.discussion.task.title;

        if (selectCallback != null)
            this.selectCallback = selectCallback;
    }

    /// <summary>
    /// When no record exists, creates one with the given status, zero score and time, and empty
    /// lists. The status argument has no effect on an existing record. Identity fields are then
    /// overwritten from PlayerInfo and the current coaching ID on every call.
    /// </summary>
    void setMySolution(int status)
    {
        if (question.mySolution == null)
        {
            question.mySolution = new OnlineCoachingPlayer()
            {
                myScore = 0,
                timeTaken = 0,
                status = status,
                wrongAttempts = new List<TaskAnswerVariation>(),
                submittedVariations = new List<TaskAnswerVariation>()
            };
        }

        PlayerInfo myInfo = PlayerInfo.Instance;
        question.mySolution.playerId = myInfo.playerId;
        question.mySolution.name = myInfo.name;
        question.mySolution.profilePicType = myInfo.profileImageType;
        question.mySolution.packageType = myInfo.packageType;
        question.mySolution.coachingID = GameTableController.Instance.CoachingID;
        question.mySolution.fbId = myInfo.fbID;
        question.mySolution.institutionIdList = myInfo.myInstitutionList;
        // A userType above 1 counts as coach.
        question.mySolution.isCoach = myInfo.userType > 1;
    }

    /// <summary>
    /// Normalises a discussion received from the server. It makes sure the participant, variation
    /// and chat lists exist and refreshes participant profiles from the SQL player store. It adds
    /// Picked, zero-score entries for assigned users who are not yet participants, and rebuilds
    /// discussion.submittedAnswers.
    /// </summary>
    void setupDiscussionMessage()
    {
        if (discussion.participants == null)
        {
            discussion.participants = new List<OnlineCoachingPlayer>();
        }
        List<long> playerIds = new List<long>();
        foreach (OnlineCoachingPlayer plr in discussion.participants)
        {
            // Every existing participant gets a fresh UTC tick stamp, including those not found in
            // the store.
            plr.receivedTime = System.DateTime.UtcNow.Ticks;
            playerIds.Add(plr.playerId);
            BasePlayer player = SQLConnection.Instance.GetPlayer(plr.playerId);
            // Players absent from the store keep the fields the server sent.
            if (player == null) continue;
            plr.playerId = player.playerId;
            plr.name = player.name;
            plr.profilePicType = player.profilePicType;
            plr.packageType = player.packageType;
            plr.coachingID = GameTableController.Instance.CoachingID;
            plr.fbId = player.fbId;
            plr.institutionIdList = player.institutionIdList;
            plr.isCoach = player.isCoach;
        }
        // Assigned users not found in the store are skipped, so they never appear as participants.
        foreach (long playerId in discussion.task.assignedUsers)
        {
            if (!playerIds.Contains(playerId))
            {
                BasePlayer player = SQLConnection.Instance.GetPlayer(playerId);
                if (player == null) continue;
                discussion.participants.Add(new OnlineCoachingPlayer()
                {
                    playerId = player.playerId,
                    name = player.name,
                    appNo = player.appNo,
                    fbId = player.fbId,
                    institutionIdList = player.institutionIdList,
                    isCoach = player.isCoach,
                    packageType = player.packageType,
                    profilePicType = player.profilePicType,
                    rating = player.rating,
                    coachingID = GameTableController.Instance.CoachingID,
                    myScore = 0,
                    status = (int)TaskSolutionStatus.Picked,
                    submittedVariations = new List<TaskAnswerVariation>(),
                    timeTaken = 0,
                    wrongAttempts = new List<TaskAnswerVariation>()
                });
            }
        }

        if (discussion.variationList == null)
        {
            discussion.variationList = new List<DiscussionVariation>();
        }
        if (discussion.chatList == null)
        {
            discussion.chatList = new List<OnlineCoachingChat>();
        }

        // One group is seeded per official answer with no submitters, so official answers lead the
        // list and player submissions can join them.
        List<SubmittedTaskAnswer> submittedAnswers = new List<SubmittedTaskAnswer>();
        foreach (TaskAnswerVariation taskAnswer in discussion.task.answerList)
        {
            submittedAnswers.Add(new SubmittedTaskAnswer()
            {
                answer = new TaskAnswerVariation()
                {
                    moveNames = taskAnswer.moveNames,
                    moveNotations = taskAnswer.moveNotations,
                    invalidMoveNo = taskAnswer.invalidMoveNo,
                    variationName = taskAnswer.variationName
                },
                submittedPlayers = new List<long>()
            });
        }

        foreach (OnlineCoachingPlayer plr in discussion.participants)
        {
            if (plr.submittedVariations != null)
            {
                foreach (TaskAnswerVariation taskAnswer in plr.submittedVariations)
                {
                    bool playerAlreadySubmittedASimilarAnswer = false;
                    foreach (SubmittedTaskAnswer submittedAnswer in submittedAnswers)
                    {
                        // Each field matches if the group's value is null, empty or equal to the
                        // submission's. A group with both fields empty therefore absorbs any
                        // submission. A group with moveNames equal to the submission's and null
                        // notations matches whatever notations the submission has.
                        if ((submittedAnswer.answer.moveNames == null || submittedAnswer.answer.moveNames.Length == 0 || submittedAnswer.answer.moveNames.Equals(taskAnswer.moveNames))
                            && (submittedAnswer.answer.moveNotations == null || submittedAnswer.answer.moveNotations.Length == 0 || submittedAnswer.answer.moveNotations.Equals(taskAnswer.moveNotations)))
                        {
                            playerAlreadySubmittedASimilarAnswer = true;
                            submittedAnswer.submittedPlayers.Add(plr.playerId);
                            // Only the first matching group takes the submission. A player whose
                            // several variations match one group is added to it once per
                            // variation.
                            break;
                        }
                    }
                    // An unmatched submission starts a new group with this player as first
                    // submitter, and later submissions can match that group.
                    if (!playerAlreadySubmittedASimilarAnswer)
                    {
                        submittedAnswers.Add(new SubmittedTaskAnswer()
                        {
                            answer = new TaskAnswerVariation()
                            {
                                moveNames = taskAnswer.moveNames,
                                moveNotations = taskAnswer.moveNotations,
                                invalidMoveNo = taskAnswer.invalidMoveNo,
                                variationName = taskAnswer.variationName
                            },
                            submittedPlayers = new List<long>() { plr.playerId }
                        });
                    }
                }
            }
        }
        // Replaces the grouped list built by any earlier call.
        discussion.submittedAnswers = submittedAnswers;
    }

    /// <summary>
    /// Needs a discussion set through the discussion SetData, since discussion is used without a
    /// null check.
    /// </summary>
    public void OnTaskChat(OnlineCoachingTaskChat taskChat)
    {
        if (discussion.chatList == null)
        {
            discussion.chatList = new List<OnlineCoachingChat>();
        }
        discussion.chatList.Add(taskChat.chat);
    }

    /// <summary>
    /// Appends the received variation to the discussion, creating the list on first use. Like the
    /// chat handler, it requires a discussion to be set.
    /// </summary>
    public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation)
    {
        if (discussion.variationList == null)
        {
            discussion.variationList = new List<DiscussionVariation>();
        }
        discussion.variationList.Add(discussionVariation.variation);
    }

    /// <summary>
    /// Picks the preview by question type. Identify-chessmen tasks show two pieces on a big card,
    /// and video tasks load a thumbnail asynchronously. Every other type draws the FEN position,
    /// except a quiz whose first answer has a positive invalidMoveNo, which hides the board again
    /// on a small card.
    /// </summary>
    void setBoardView()
    {
        if (question.type == (int)MessageDataConstants.CourseQuestionType.IdentifyChessmentTrainer)
        {
            ViewUtils.SetWidth(this.transform, BIG_WIDTH);
            identifyChessmen.SetActive(true);
            // Both this and the video and quiz branches read answerList[0], so the task needs at
            // least one answer.
            string chessMentCheck = question.answerList[0].moveNotations;
            identifyChessmen.SetActive(true);
            ViewUtils.SetIdentifyChessmenView(chessMentCheck, whiteIdentifyPiece, blackIdentifyPiece);
        }
        else
        {
            ViewUtils.SetWidth(this.transform, MEDIUM_WIDTH);
            if (question.type == (int)MessageDataConstants.CourseQuestionType.Videos)
            {
                string videoId = ViewUtils.GetYouTubeVideoID(question.answerList[0].moveNames);
                // The coroutine runs on BaseController, so deactivating this card does not stop
                // the download, and ImageDownloaded applies the result when it arrives.
                BaseController.Instance.StartCoroutine(ImageHandler.Instance.DownloadImage("https://img.youtube.com/vi/" + videoId + "/default.jpg", ImageDownloaded));
            }
            else
            {
                boardHolder.SetActive(true);
                // The second space-separated FEN field is the side to move. For example,
                // "8/8/8/8/8/8/8/8 w - - 0 1" gives isWhite true. A FEN with fewer than two fields
                // cannot be split this way.
                bool isWhite = question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
                // Discussion games get a null mark list, so their selected squares are not drawn
                // as marks.
                if (question.type == (int)MessageDataConstants.CourseQuestionType.PlayerDiscussionGames)
                {
                    ViewUtils.PrepareBoard(pawnList, question.fen, null, question.selectedSquares, isWhite, null);
                }
                else
                {
                    ViewUtils.PrepareBoard(pawnList, question.fen, markSquareList, question.selectedSquares, isWhite, null);
                }
                // Rotates the board image 90 degrees about Z when rotateBoard is set, and resets
                // it to 0 otherwise, so a reused card does not stay rotated.
                boardImage.transform.localRotation = Quaternion.Euler(0, 0, (question.rotateBoard ? 90 : 0));
                if (question.type == (int)MessageDataConstants.CourseQuestionType.Quiz && question.answerList[0].invalidMoveNo > 0)
                {
                    boardHolder.SetActive(false);
                    ViewUtils.SetWidth(this.transform, SMALL_WIDTH);
                }
            }
        }
    }

    /// <summary>
    /// Fits the thumbnail into a box whose longer side equals the board image width, keeping the
    /// aspect ratio. With a 300-wide board, a 120x90 sprite (ratio 1.333) becomes 300x225. A 90x120
    /// sprite becomes 225 wide and 300 high, and a square sprite takes the second branch.
    /// </summary>
    void ImageDownloaded(Sprite sprite)
    {
        videoThumbnail.sprite = sprite;
        Vector2 dimension = new Vector2(sprite.rect.width, sprite.rect.height);
        float ratio = dimension.x / dimension.y;
        bool isHorizontal = dimension.x > dimension.y;
        if (isHorizontal)
        {
            dimension.x = boardImage.rectTransform.sizeDelta.x;
            dimension.y = dimension.x / ratio;
        }
        else
        {
            dimension.y = boardImage.rectTransform.sizeDelta.x;
            dimension.x = dimension.y * ratio;
        }
        videoThumbnail.gameObject.SetActive(true);
        videoThumbnail.rectTransform.sizeDelta = dimension;
    }

    /// <summary>
    /// Clicks on an already selected card are ignored. A discussion or a started task is opened at
    /// once. An unpicked task first asks for confirmation, where Yes selects and closes the popup
    /// and No only closes it.
    /// </summary>
    public void OnQuestionSelect()
    {
        if (!IsSelected)
        {
            AudioObject.Instance.PlayButtonClick();
            if (IsDiscussion || (question.mySolution != null && question.mySolution.status != (int)TaskSolutionStatus.Picked))
            {
                SelectQuestion();
            }
            else // pick the question
            {
                ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
                confirmation.SetMessage("Pick the Question?", "Are you sure you want to open this question? Your timer starts running immediately.");
                confirmation.SetYesNoButtonText("Pick and Start Timer", "Pick Later", 30);
                confirmation.SetCallback(() =>
                {
                    SelectQuestion();
                    confirmation.hidePopup();
                }, confirmation.hidePopup);
                confirmation.showPopup();
            }
        }
    }

    /// <summary>
    /// Does nothing without a task. A discussion or started task announces itself with
    /// CurrentlyActiveTask and then invokes the select callback with this card. Otherwise the task
    /// is picked and the card redrawn, and the callback is not invoked in that branch.
    /// </summary>
    public void SelectQuestion()
    {
        if (TaskQuestion != null)
        {
            if (IsDiscussion || (question.mySolution != null && question.mySolution.status != (int)TaskSolutionStatus.Picked))
            {
                CurrentlyActiveTask set = new CurrentlyActiveTask();
                set.coachingID = GameTableController.Instance.CoachingID;
                set.taskID = TaskQuestion.taskID;
                set.playingPlayer = PlayerInfo.Instance.playerId;
                MessageHandler.Instance.SendMessage(set);

                selectCallback?.Invoke(this);
            }
            else
            {
                // Task hasn't been picked yet, so the user can start pick this task
                PickTask pick = new PickTask();
                pick.coachingID = GameTableController.Instance.CoachingID;
                pick.taskID = TaskQuestion.taskID;
                pick.pickedPlayer = PlayerInfo.Instance.playerId;
                MessageHandler.Instance.SendMessage(pick);
                // The solution record exists here because SetData created it through
                // setMySolution.
                TaskQuestion.mySolution.submittedVariations = new List<TaskAnswerVariation>();
                TaskQuestion.mySolution.wrongAttempts = new List<TaskAnswerVariation>();
                TaskQuestion.mySolution.status = (int)TaskSolutionStatus.Solving;

                // Redraws with status Solving, so the card switches to board and timer, and the
                // next selection takes the first branch. The existing callback is kept.
                SetData(TaskQuestion);
            }
        }
    }

    /// <summary>
    /// Records another player's in-progress answer in the discussion. It requires discussion to be
    /// set and finds the participant by playingPlayer.
    /// </summary>
    public void OnTryingTaskAnswerRequest(TryingTaskAnswerRequest answerRequest)
    {
        OnlineCoachingPlayer playerSolution = null;
        foreach (OnlineCoachingPlayer player in discussion.participants)
        {
            if (player.playerId == answerRequest.playingPlayer)
            {
                playerSolution = player;
                break;
            }
        }
        // An unknown player is added from the store as Solving, with this attempt as their only
        // submission. If the store has no such player, the attempt is dropped.
        if (playerSolution == null)
        {
            BasePlayer player = SQLConnection.Instance.GetPlayer(answerRequest.playingPlayer);
            if (player != null)
            {
                discussion.participants.Add(new OnlineCoachingPlayer()
                {
                    playerId = player.playerId,
                    fbId = player.fbId,
                    appNo = player.appNo,
                    institutionIdList = player.institutionIdList,
                    isCoach = player.isCoach,
                    name = player.name,
                    packageType = player.packageType,
                    profilePicType = player.profilePicType,
                    rating = player.rating,
                    status = (int)TaskSolutionStatus.Solving,
                    timeTaken = 0,
                    receivedTime = System.DateTime.UtcNow.Ticks,
                    submittedVariations = new List<TaskAnswerVariation>() { answerRequest.tryingAnswer },
                    wrongAttempts = new List<TaskAnswerVariation>(),
                    coachingID = GameTableController.Instance.CoachingID
                });
            }
        }
        else
        {
            if (playerSolution.submittedVariations == null)
            {
                playerSolution.submittedVariations = new List<TaskAnswerVariation>();
            }
            if (playerSolution.submittedVariations.Count == 0)
            {
                playerSolution.submittedVariations.Add(answerRequest.tryingAnswer);
            }
            else
            {
                // Opening drills keep one submission per variationName. A matching name is updated
                // in place, and a new name is appended. Other types keep a single submission and
                // replace index 0.
                if (question.type == (int)MessageDataConstants.CourseQuestionType.OpeningDrill)
                {
                    bool sameVariationExist = false;
                    foreach (TaskAnswerVariation answerVariation in playerSolution.submittedVariations)
                    {
                        // Stored entries with a null variationName never match, so a new attempt
                        // with that name is appended instead.
                        if (answerVariation.variationName != null && answerVariation.variationName.Equals(answerRequest.tryingAnswer.variationName))
                        {
                            sameVariationExist = true;
                            answerVariation.moveNames = answerRequest.tryingAnswer.moveNames;
                            answerVariation.moveNotations = answerRequest.tryingAnswer.moveNotations;
                            answerVariation.invalidMoveNo = answerRequest.tryingAnswer.invalidMoveNo;
                            break;
                        }
                    }
                    if (!sameVariationExist)
                    {
                        playerSolution.submittedVariations.Add(answerRequest.tryingAnswer);
                    }
                }
                else
                {
                    playerSolution.submittedVariations[0] = answerRequest.tryingAnswer;
                }
            }
        }
    }

    /// <summary>
    /// Marks the matching participant as Solving with zero time and a fresh stamp, and returns it.
    /// Returns null without adding anyone when the player is not a participant.
    /// </summary>
    public OnlineCoachingPlayer OnOthersPickTask(PickTask pick)
    {
        foreach (OnlineCoachingPlayer player in discussion.participants)
        {
            if (player.playerId == pick.pickedPlayer)
            {
                player.timeTaken = 0;
                player.receivedTime = System.DateTime.UtcNow.Ticks;
                player.status = (int)TaskSolutionStatus.Solving;
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Copies the running player's elapsed time and assigns the message's savedTaskList as their
    /// submissions. Returns null when the player is not a participant.
    /// </summary>
    public OnlineCoachingPlayer OnRunningTaskOfAPlayer(RunningTaskOfAPlayer runningTask)
    {
        OnlineCoachingPlayer playerSolution = null;
        foreach (OnlineCoachingPlayer player in discussion.participants)
        {
            if (player.playerId == runningTask.playingPlayer)
            {
                playerSolution = player;
                player.receivedTime = System.DateTime.UtcNow.Ticks;
                player.timeTaken = runningTask.timeTaken;
                player.submittedVariations = runningTask.savedTaskList;
                break;
            }
        }
        return playerSolution;
    }

    /// <summary>
    /// A record created here has none of the identity fields that setMySolution fills.
    /// </summary>
    public void OnMyTaskAnswersSave(List<TaskAnswerVariation> myAnswers)
    {
        if (question.mySolution == null)
        {
            question.mySolution = new OnlineCoachingPlayer();
        }
        question.mySolution.submittedVariations = myAnswers;
    }

    /// <summary>
    /// Reads activeSelf of selectedBG, which reflects its own active flag regardless of parents.
    /// </summary>
    public bool IsSelected // if this is the question on which set
    {
        get
        {
            return selectedBG.activeSelf;
        }

        set
        {
            selectedBG.SetActive(value);
        }
    }

    /// <summary>
    /// False while the card is inactive even if a discussion is stored, for example after a
    /// discussion without a title hid the card.
    /// </summary>
    public bool IsDiscussion // if this is the discussion on which set
    {
        get
        {
            return this.gameObject.activeSelf && this.discussion != null;
        }
    }

    public TaskDiscussion TaskDiscussion
    {
        get
        {
            return this.discussion;
        }
    }

    public CoachingTaskMessage TaskQuestion
    {
        get
        {
            return question;
        }
    }

    public int TaskID
    {
        get
        {
            if (question == null)
            {
                // -1 stands for no task, as after ClearTask.
                return -1;
            }
            return question.taskID;
        }
    }

    void hideAll()
    {
        scorePanel.SetActive(false);
        timerPanel.SetActive(false);
        pickButton.SetActive(false);
        videoThumbnail.gameObject.SetActive(false);
        identifyChessmen.SetActive(false);
        boardHolder.SetActive(false);
        completedBG.SetActive(false);
        // Each piece and mark image is hidden one by one, and a null list is skipped.
        if (pawnList != null)
        {
            foreach (Image pawn in pawnList)
            {
                pawn.gameObject.SetActive(false);
            }
        }
        if (markSquareList != null)
        {
            foreach (Image mark in markSquareList)
            {
                mark.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Afterwards IsDiscussion is false and TaskID returns -1. selectCallback is kept for the next
    /// SetData.
    /// </summary>
    public void ClearTask()
    {
        this.question = null;
        this.discussion = null;
        this.gameObject.SetActive(false);
    }
}
