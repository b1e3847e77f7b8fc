/*
 * Fills one leaderboard row for a single player: rank, name, profile picture, a preview of the
 * question (chess board, identify-chessmen pieces or a YouTube thumbnail) and a score breakdown.
 * Callers use one of the SetData overloads. The question overloads record which question is shown,
 * then pass through setQuestionData into the rank-based SetData, which runs setCommonData to reset
 * the row before copying attempt lists. For a submitted puzzle the row splits the player's total
 * into correct-variation, wrong-attempt, time-bonus and, for course players, pick-time parts,
 * using the RatingCalculation tables. Clicks go back through the stored callback or open the
 * player's profile.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using System.Collections.Generic;
using DG.Tweening;

public class PuzzleParticipantRow : MonoBehaviour
{
	[SerializeField]
    GameObject myProfileBG;

	[SerializeField]
	Text rankText;
	[SerializeField]
	Image profilePic;
	[SerializeField]
	Text playerName;

	[SerializeField]
	Text totalScore;
	[SerializeField]
	Text variationCount;
	[SerializeField]
	Text variationScore;
	[SerializeField]
	Text wrongAttemptCount;
	[SerializeField]
	Text wrongAttemptScore;
	[SerializeField]
	Text timeCount;
	[SerializeField]
	Text timeScore;
	[SerializeField]
	Text timeTakenSign;
	[SerializeField]
	Text pickTimeCount;
	[SerializeField]
	Text pickTimeScore;
	[SerializeField]
	Text pickTimeSign;
	[SerializeField]
	GameObject scoreHolder;
    [SerializeField]
	Text notSolvedText;

	public PuzzleRatingCalculation RatingCalculation { get; private set; }

    [SerializeField]
    GameObject boardHolder;
    [SerializeField]
    Image boardImage;
    [SerializeField]
    List<Image> pawnList;
    [SerializeField]
    List<Image> markSquareList;

	[SerializeField]
	Image videoThumbnail;

	[SerializeField]
    GameObject identifyChessmen;
    [SerializeField]
    Image whiteIdentifyPiece;
    [SerializeField]
    Image blackIdentifyPiece;

    private long playerID;


	/// <summary>
	/// Set by setCommonData, so it always holds the player from the latest SetData call.
	/// </summary>
	public BaseSolvePlayer SolvePlayer { get; private set; }
	/// <summary>
	/// After a question overload runs, at most one of these two is non-null; the thumbnail callback
	/// compares against them to detect that the row was reused.
	/// </summary>
	public CoachingTaskMessage CurrentRunningQuestion { get; private set; }
	public TaskDiscussion CurrentDiscussionQuestion { get; private set; }

	/// <summary>
	/// Cleared by setCommonData and refilled only for non-theory/video/game-learn questions, so it
	/// stays empty for those types.
	/// </summary>
	public List<BasePuzzleVariation> SubmittedVariations { get; } = new List<BasePuzzleVariation>();

	List<BasePuzzleVariation> wrongAttempts = new List<BasePuzzleVariation>();
	CommonUtils.GenericCallbackWithData rowClickCallback;

	public bool IsTheoryOrVideoOrGameLearn { get; private set; }

	/// <summary>
	/// Coaching overload without a question: the score labels are reused to show status and
	/// received time, the wrong-attempt count, and the time taken. The time uses SolvePlayer, which
	/// setCommonData has just assigned.
	/// </summary>
	public void SetData(int rank, OnlineCoachingPlayer solvePlayer, CommonUtils.GenericCallbackWithData rowClickCallback)
	{
		this.rowClickCallback = rowClickCallback;
		setCommonData(rank, solvePlayer);

		totalScore.text = solvePlayer.myScore.ToString();

		variationCount.text = "";
		variationScore.text = solvePlayer.status.ToString() + " / " + solvePlayer.receivedTime.ToString();
		timeCount.text = "";
		timeScore.text = solvePlayer.wrongAttempts.Count.ToString();
		wrongAttemptCount.text = "";
		// 60 * 60 * 1000 is 3,600,000, one hour in milliseconds. Up to that the short time display
		// is used, and past it the left-over-time display.
		if  (SolvePlayer.timeTaken <= (60 * 60 * 1000)) {
            wrongAttemptScore.text = Utilities.GetTimeDisplay(SolvePlayer.timeTaken, true, true, true);
        } else {
            wrongAttemptScore.text = Utilities.GetLeftOverTimeDisplay(SolvePlayer.timeTaken, true, false, true);
        }
	}

	public void SetData(TaskDiscussion discussion, OnlineCoachingPlayer solvePlayer, PuzzleRatingCalculation
	                    ratingCalculation, CommonUtils.GenericCallbackWithData rowClickCallback)
	{
		CurrentRunningQuestion = null;
		CurrentDiscussionQuestion = discussion;
		// The discussion's inner task supplies the board and title; CurrentRunningQuestion is
		// nulled first so the thumbnail check sees only this question.
		setQuestionData(discussion.task, solvePlayer, ratingCalculation, rowClickCallback);
	}

    public void SetData(CoachingTaskMessage running, OnlineCoachingPlayer solvePlayer, PuzzleRatingCalculation
                        ratingCalculation, CommonUtils.GenericCallbackWithData rowClickCallback)
    {
		CurrentDiscussionQuestion = null;
        CurrentRunningQuestion = running;
		setQuestionData(running, solvePlayer, ratingCalculation, rowClickCallback);
	}
    
    private void setQuestionData(CoachingTaskMessage task, OnlineCoachingPlayer solvePlayer, PuzzleRatingCalculation
                                 ratingCalculation, CommonUtils.GenericCallbackWithData rowClickCallback)
    {
		// isGameLearn is true only for a Game question whose puzzleResult equals 10. It is passed
		// on so the status text and the submitted view differ from ordinary games.
		var type = (MessageDataConstants.CourseQuestionType)task.type;
        var isGameLearn = type == MessageDataConstants.CourseQuestionType.Game && task.puzzleResult == 10;
        // taskID is passed as the rank argument, so the rank label shows the task ID followed by a
        // dot.
        SetData(task.taskID, solvePlayer, ratingCalculation, task.idealTimeToSolve, type, isGameLearn, rowClickCallback);

        var runningTask = task;
        // Overwrites the player name set in setCommonData with the question title.
        playerName.text = runningTask.title;
        // All three preview areas are hidden first, and exactly one is re-enabled below according
        // to the question type.
        boardHolder.SetActive(false);
        identifyChessmen.SetActive(false);
        videoThumbnail.gameObject.SetActive(false);

        if (type == MessageDataConstants.CourseQuestionType.Identify_Chesman) {
            // Reads only the first answer; answerList must be non-empty for Identify_Chesman,
            // Video and Explore questions.
            var moveNotations = runningTask.answerList[0].moveNotations;

            identifyChessmen.SetActive(true);
            ViewUtils.SetIdentifyChessmenView(moveNotations, whiteIdentifyPiece, blackIdentifyPiece);

        } else if (type == MessageDataConstants.CourseQuestionType.Video) {
            var videoURLID = ViewUtils.GetYouTubeVideoID(runningTask.answerList[0].moveNames);
            // The coroutine runs on BaseController.Instance, so the download finishes even if this
            // row is hidden meanwhile.
            BaseController.Instance.StartCoroutine(ImageHandler.Instance.DownloadImage("https://img.youtube.com/vi/" +
                                                                                       videoURLID + "/default.jpg", sprite => {
                // The download is asynchronous and the row may have been given another question by
                // then. The captured task reference is compared with the current one, and the
                // sprite is applied only if they still match.
                if ((CurrentRunningQuestion ?? CurrentDiscussionQuestion?.task) == runningTask) setTumbnail(sprite);
            }));

        } else {
            boardHolder.SetActive(true);


            // The second space-separated FEN field is the side to move; "w" makes playerColor
            // true.
            var playerColor = runningTask.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
            if (type == MessageDataConstants.CourseQuestionType.Position) {
                ViewUtils.PrepareBoard(pawnList, runningTask.fen, null, runningTask.selectedSquares, playerColor, null);
            } else {
                ViewUtils.PrepareBoard(pawnList, runningTask.fen, markSquareList, runningTask.selectedSquares, playerColor, null);
            }

            // Rotates the board image a quarter turn when the task asks for a rotated board.
            boardImage.transform.localRotation = Quaternion.Euler(0, 0, (runningTask.rotateBoard ? 90 : 0));

            // Explore questions with a positive invalidMoveNo keep the board hidden even though it
            // was just prepared.
            if (type == MessageDataConstants.CourseQuestionType.Explore && runningTask.answerList[0].invalidMoveNo > 0) {
                boardHolder.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Scales the thumbnail so its longer side matches the board image's width. For example, a
    /// 120×90 sprite with a board width of 300 becomes 300×225, and a 90×120 sprite becomes
    /// 225×300.
    /// </summary>
    private void setTumbnail(Sprite sprite)
    {
        videoThumbnail.sprite = sprite;
        var spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);
        var videoAspectRatio = spriteSize.x/spriteSize.y;
        var isLandscape = spriteSize.x > spriteSize.y;

        if (isLandscape) {
            spriteSize.x = boardImage.rectTransform.sizeDelta.x;
            spriteSize.y = spriteSize.x / videoAspectRatio;

        } else {
            spriteSize.y = boardImage.rectTransform.sizeDelta.x;
            spriteSize.x = spriteSize.y * videoAspectRatio;
        }

        videoThumbnail.gameObject.SetActive(true);
        videoThumbnail.rectTransform.sizeDelta = spriteSize;
    }
    
    public void SetData(int rank, BaseSolvePlayer solvePlayer, PuzzleRatingCalculation
                            ratingCalculation, int idealTimeToSolve, MessageDataConstants.CourseQuestionType questionType,
                        bool isGameLearn, CommonUtils.GenericCallbackWithData rowClickCallback)
    {
		this.rowClickCallback = rowClickCallback;

		RatingCalculation = ratingCalculation;
		// Theory, Video and game-learn questions have no attempt lists and show a time-only view
		// when submitted.
		IsTheoryOrVideoOrGameLearn = questionType == MessageDataConstants.CourseQuestionType.Theory ||
			questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearn;
        setCommonData(rank, solvePlayer);

		//For Non theory or video and game-learn data
		if (!IsTheoryOrVideoOrGameLearn) {
			//Puzzle attempt data
			if (solvePlayer is PlayerPuzzle) {
				var puzzlePlayer = (PlayerPuzzle)solvePlayer;
				// setList copies each derived list into the base-typed lists shared with the score
				// code below.
				setList(puzzlePlayer.wrongAttempts, wrongAttempts);
				setList(puzzlePlayer.submittedVariations, SubmittedVariations);
				
			} else if (solvePlayer is PlayerCourse) { //Course attempt data
				var coursePlayer = (PlayerCourse)solvePlayer;
				setList(coursePlayer.wrongAttempts, wrongAttempts);
				setList(coursePlayer.submittedVariations, SubmittedVariations);
				
			} else if (solvePlayer is OnlineCoachingPlayer) {//Online Coaching - Task attempt data
				var coachingViewer = (OnlineCoachingPlayer)solvePlayer;
				setList(coachingViewer.wrongAttempts, wrongAttempts);
				setList(coachingViewer.submittedVariations, SubmittedVariations);

			}
		}


        //Status based score setting
        scoreHolder.SetActive(false);
        notSolvedText.text = "";

        switch ((MessageDataConstants.PlayerPuzzleStatus)solvePlayer.status) {
			case MessageDataConstants.PlayerPuzzleStatus.NotPicked: notSolvedText.text = "Not Picked Yet"; break;
			//not submitted cases
			case MessageDataConstants.PlayerPuzzleStatus.Picked:
				// Checks run in order: game-learn first, then theory, then video, and any other
				// question type shows "Solving".
				if (isGameLearn) { notSolvedText.text = "Learning"; break; }
				if (questionType == MessageDataConstants.CourseQuestionType.Theory) { notSolvedText.text = "Reading"; break; }
				if (questionType == MessageDataConstants.CourseQuestionType.Video || isGameLearn) { notSolvedText.text = "Watching"; break; }
				notSolvedText.text = "Solving"; break;
			//submitted cases
			case MessageDataConstants.PlayerPuzzleStatus.Submitted:
				if (isGameLearn) { showGameLearnSubmittedView(); break; }
				if (IsTheoryOrVideoOrGameLearn) { showTheoryVideoView(); break; }
				showNonTheoryVideoView(questionType, idealTimeToSolve);
				break;
		}
    }

	private void setCommonData(int rank, BaseSolvePlayer solvePlayer) {
		gameObject.SetActive(true);
		SolvePlayer = solvePlayer;
		// The highlight background is shown only on the local player's own row.
		myProfileBG.SetActive(SolvePlayer.playerId == PlayerInfo.Instance.playerId);
		playerName.text = solvePlayer.name;
		playerID = solvePlayer.playerId;
		rankText.text = rank.ToString() + ".";
		if (profilePic != null) {
			ImageHandler.Instance.DownloadProfilePic(playerID, solvePlayer.fbId, solvePlayer.profilePicType, profilePic, true, true);
		}

		// Reset here on every SetData so a reused row never keeps the previous player's attempts.
		wrongAttempts.Clear();
		SubmittedVariations.Clear();
	}

    private void showGameLearnSubmittedView() {
        notSolvedText.text = "Time Taken : ";
        if (SolvePlayer.timeTaken <= (60 * 60 * 1000)) {
            notSolvedText.text += Utilities.GetTimeDisplay(SolvePlayer.timeTaken, true, true, true);
        } else {
            notSolvedText.text += Utilities.GetLeftOverTimeDisplay(SolvePlayer.timeTaken, true, false, true);
        }
    }
    
    private void showTheoryVideoView() {
        scoreHolder.SetActive(true);
        if (SolvePlayer.timeTaken <= (60 * 60 * 1000)) {
			timeCount.text = Utilities.GetTimeDisplay(SolvePlayer.timeTaken, true, true, true);
		} else {
			timeCount.text = Utilities.GetLeftOverTimeDisplay(SolvePlayer.timeTaken, true, false, true);
		}
		// Pick time (publishTime) is shown only for course players; for other players the label
		// keeps its previous text.
		if (SolvePlayer is PlayerCourse) {
            var coursePlayer = (PlayerCourse)SolvePlayer;
			if (coursePlayer.publishTime <= (60 * 60 * 1000)) {
				pickTimeCount.text = Utilities.GetTimeDisplay(coursePlayer.publishTime, true, true, true);
			} else {
				pickTimeCount.text = Utilities.GetLeftOverTimeDisplay(coursePlayer.publishTime, true, false, true);
			}
		}
    }
    
    private void showNonTheoryVideoView(MessageDataConstants.CourseQuestionType questionType, int idealTimeToSolve) {
        // This local shadows the Text field of the same name, which is why the label is set
        // through this.wrongAttemptCount below.
        var wrongAttemptCount = Utilities.GetTotalWrongAttempts(wrongAttempts, SubmittedVariations, questionType);
        var negativePoint = wrongAttemptCount * RatingCalculation.wrontAttempt;

        var bonusPoint = 0;
        var takenTime = "-";
        var count = RatingCalculation.timeList.Count;

        var pickPoint = 0;
        var pickTime = "-";

        scoreHolder.SetActive(true);

        // In online coaching the bonus is all or nothing. Submitting within idealTimeToSolve
        // seconds (times 1000 for milliseconds) earns timeBonusList[0], and anything later earns 0
        // and shows "Not Submitted".
        if (BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching) {
            if (SolvePlayer.timeTaken <= (idealTimeToSolve * 1000L)) {
                takenTime = Utilities.GetTimeDisplay(SolvePlayer.timeTaken, true, true, true);
                bonusPoint = RatingCalculation.timeBonusList[0]; //If submitted on time then full bonus point provided
            } else {// not submitted
                takenTime = "Not Submitted";
                bonusPoint = 0;
            }
        } else {
            // timeList must be non-empty or these index reads throw. An exact match with the last
            // threshold takes the last bonus and leaves the time label as "-".
            if (SolvePlayer.timeTaken == RatingCalculation.timeList[count - 1]) {
                bonusPoint = RatingCalculation.timeBonusList[count - 1];

            } else {
                if (SolvePlayer.timeTaken <= (60 * 60 * 1000)) {
                    takenTime = Utilities.GetTimeDisplay(SolvePlayer.timeTaken, true, true, true);
                } else {
                    takenTime = Utilities.GetLeftOverTimeDisplay(SolvePlayer.timeTaken, true, false, true);
                }

                // Takes the bonus of the first threshold at or above the time taken, skipping the
                // last entry. With timeList [30000, 60000, 120000] and bonuses [10, 5, 0], a time
                // of 45000 gives 5, and a time above 60000 that isn't exactly 120000 leaves the
                // bonus at 0.
                for (var i = 0; i < count - 1; i++) {
                    if (SolvePlayer.timeTaken <= RatingCalculation.timeList[i]) {
                        bonusPoint = RatingCalculation.timeBonusList[i];
                        break;
                    }
                }
            }
        }

        if (SolvePlayer is PlayerCourse) {
            totalScore.text = "TOTAL : " + SolvePlayer.myScore.ToString();
            // Pick-time thresholds come from the stored CourseScoreCalculation message and follow
            // the same lookup as the time bonus. pickTimeList must be non-empty.
            var totalCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
            var coursePlayer = (PlayerCourse)SolvePlayer;

            var pickTimeCount = totalCalculation.pickTimeList.Count;

            if (coursePlayer.publishTime == totalCalculation.pickTimeList[pickTimeCount - 1]) {
                pickPoint = totalCalculation.pickTimeBonusList[pickTimeCount - 1];

            } else {
                if (coursePlayer.publishTime <= (60 * 60 * 1000)) {
                    pickTime = Utilities.GetTimeDisplay(coursePlayer.publishTime, true, true, true);
                } else {
                    pickTime = Utilities.GetLeftOverTimeDisplay(coursePlayer.publishTime, true, false, true);
                }

                for (var i = 0; i < pickTimeCount - 1; i++) {
                    if (coursePlayer.publishTime <= totalCalculation.pickTimeList[i]) {
                        pickPoint = totalCalculation.pickTimeBonusList[i];
                        break;
                    }
                }
            }

            this.pickTimeCount.text = pickTime;
            pickTimeScore.text = Mathf.Abs(pickPoint).ToString();
            // Magnitudes are shown without sign, and the sign goes in a separate label.
            pickTimeSign.text = pickPoint < 0 ? "-" : "+";

        } else {
            totalScore.text = SolvePlayer.myScore.ToString();
        }

        // Correct variations are recovered from the total rather than stored. For example, score
        // 42, bonus 10, pick 0 and two wrong attempts at -4 (negativePoint -8) give (42 - 10 - 0 +
        // 8) / 10 = 4 when correctVariation is 10.
        var rightAttempt = (SolvePlayer.myScore - bonusPoint - pickPoint - negativePoint) / RatingCalculation.correctVariation;

        variationCount.text = "( " + rightAttempt + " * " + RatingCalculation.correctVariation + " )";
        variationScore.text = (rightAttempt * RatingCalculation.correctVariation).ToString();
        this.wrongAttemptCount.text = "( " + wrongAttemptCount + " * " + RatingCalculation.wrontAttempt + " )";
        wrongAttemptScore.text = Mathf.Abs(negativePoint).ToString();

        timeCount.text = takenTime;
        timeScore.text = Mathf.Abs(bonusPoint).ToString();
        timeTakenSign.text = bonusPoint < 0 ? "-" : "+";
    }

    /// <summary>
    /// The generic constraint lets a list of any variation subtype be copied into a
    /// List&lt;BasePuzzleVariation&gt;. The target is cleared first, so repeated calls don't
    /// duplicate entries.
    /// </summary>
    private void setList<T>(List<T> actualList, List<BasePuzzleVariation> variations) where T : BasePuzzleVariation
	{
		variations.Clear();
		var count = actualList.Count;
		for (var i = 0; i < count; i++) {
			variations.Add(actualList[i]);
		}
	}

	public void OnPlayerRowClick()
	{
		// Passes this row to the callback; a row set up without a callback ignores the click.
		rowClickCallback?.Invoke(this);
	}

	public void OnPlayerProfileClicked()
	{
		// Plays the click sound, then asks the controller to show the profile of this row's
		// player.
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendViewProfileRequest(SolvePlayer.playerId, false);
	}

}
