/*
 * Fills a chat panel with one move list and its controls: a chat suggestion with voting, a puzzle
 * variation, a course or task answer, or plain PGN text. Every public entry point first calls
 * clearAll, then fills one of the data fields (suggestionChat, submittedVariation,
 * submittedAnswer, taskAnswer, courseAnswer). Which field is set decides the ChatID value and
 * which view ShowInfo opens. Playback goes through playMove: the first play passes the initial FEN
 * to the callback and starts Board.PlayMoveList, later plays resume it, and StopMovePlay ends the
 * run. showPlayButtons gates all playback, and setCourseAnswer turns it on only for some question
 * types.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class MoveSuggestion : MonoBehaviour
{
    [SerializeField]
    private Text senderName;

    [SerializeField]
    private Text whiteMoves;

    [SerializeField]
    private Text blackMoves;

    [SerializeField]
    private Text fullText;

    [SerializeField]
    private Text voteCount;

    [SerializeField]
    private Toggle voteButton;

    [SerializeField]
    private Toggle playButton;

    [SerializeField]
    private Button stopButton;

    [SerializeField]
    private Button infoButton;

    [SerializeField]
    private Image playImage;

    [SerializeField]
    private Image pauseImage;

    [SerializeField]
    private GameObject validVariation;

    [SerializeField]
    private GameObject invalidVariation;

    [SerializeField]
    private List<Image> pawnList;

    [SerializeField]
    private GameObject boardView;

    [SerializeField]
    private RectTransform allItemsHolder;

    /// <summary>
    /// Read by ShowInfo and playback. setPuzzleVariation and some setCourseAnswer branches set it;
    /// clearAll does not reset it.
    /// </summary>
    private bool isWhiteMove = true;

    /// <summary>
    /// True once a run has started through playMove and until StopMovePlay clears it. While true,
    /// play resumes instead of restarting, and the stop button is shown.
    /// </summary>
    private bool isResume;

    /// <summary>
    /// Set while RefreshVote assigns voteButton.isOn. If that assignment fires the toggle's
    /// value-changed event into OnVoteClicked, the method returns early and sends no vote request.
    /// </summary>
    private bool autoVoteChange;

    /// <summary>
    /// Only SetData(GameChat) fills this. Voting, RefreshVote and ChatID all depend on it.
    /// </summary>
    private GameChat suggestionChat;

    /// <summary>
    /// Whichever of these three submission fields is non-null picks the participants view that
    /// ShowInfo opens.
    /// </summary>
    private SubmittedPuzzleVariation submittedVariation;

    private SubmittedCourseAnswer submittedAnswer;

    private SubmittedTaskAnswer taskAnswer;

    /// <summary>
    /// Supplies initialFen to playback and the board code to OnBoardViewClick. It stays null on the
    /// chat and puzzle paths.
    /// </summary>
    private BasePuzzleVariation courseAnswer;

    private List<string> moveNames;

    private List<string> moveNotations;

    /// <summary>
    /// Invoked once with the initial FEN at the start of each fresh playback run.
    /// </summary>
    private CommonUtils.GenericCallbackWithData playMoveCallback;

    /// <summary>
    /// Extra panel height added to the text's preferred height. clearAll resets it to 55, and
    /// SetVariationData may override it.
    /// </summary>
    private int BARE_PANEL_HEIGHT = 55;

    private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    /// <summary>
    /// When false, playMove and StopMovePlay hide the play and stop buttons instead of playing.
    /// </summary>
    private bool showPlayButtons = true;

    /// <summary>
    /// Shows a team chat suggestion with voting. clearAll hides the play button, and
    /// enableSuggestion shows it again.
    /// </summary>
    public void SetData(GameChat suggestion, CommonUtils.GenericCallbackWithData playMoveCallback)
    {
        clearAll();
        gameObject.SetActive(true);
        this.playMoveCallback = playMoveCallback;
        suggestionChat = suggestion;

        questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;
        enableSuggestion();
        playImage.gameObject.SetActive(true);
        pauseImage.gameObject.SetActive(false);

        senderName.text = suggestionChat.chatOwner.name;
        RefreshVote();
        // Split(' ') keeps empty entries, so two spaces in a row give an empty element; the course
        // path uses RemoveEmptyEntries.
        moveNames = new List<string>(suggestionChat.moveNames.Split(' '));
        moveNotations = new List<string>(suggestionChat.moveNotations.Split(' '));
        // The last argument comes from the board here, while the variation paths derive it from
        // the question type.
        ViewUtils.SetWhiteAndBlackMoves(moveNotations, suggestion.isWhiteMove, suggestion.startingMoveNumber,
            whiteMoves, blackMoves, Board.Instance.MoveSingleSideChessmen);

        // The panel height follows the wrapped move text, for example a preferred height of 120
        // plus 55 gives 175.
        RectTransform rect = (RectTransform)transform;
        rect.sizeDelta =
            new Vector2(rect.sizeDelta.x, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);

        // Vote controls appear only when the suggestion allows voting, and the info button stays
        // hidden on this path.
        bool canVote = suggestion.canVote;
        voteButton.gameObject.SetActive(canVote);
        voteCount.gameObject.SetActive(canVote);
        infoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// showInfoButton is false here. The name is set after setCourseAnswer because its non-Game
    /// branch clears and hides senderName.
    /// </summary>
    public void SetData(DiscussionVariation variation, string playerName, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback)
    {
        clearAll();
        setCourseAnswer(variation.variation, isWhiteMove, playMoveCallback, false);
        senderName.text = playerName;
        senderName.gameObject.SetActive(true);
    }

    /// <summary>
    /// Storing the submission makes ShowInfo open the puzzle participants view. Passing None means
    /// the single-side flag is false.
    /// </summary>
    public void SetData(SubmittedPuzzleVariation submitted, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true)
    {
        clearAll();
        submittedVariation = submitted;
        setPuzzleVariation(submitted.variation, isWhiteMove, MessageDataConstants.CourseQuestionType.None,
            playMoveCallback, showInfoButton);
    }

    /// <summary>
    /// Storing the answer routes ShowInfo to the course participants view.
    /// </summary>
    public void SetData(SubmittedCourseAnswer submitted, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true)
    {
        clearAll();
        submittedAnswer = submitted;
        setCourseAnswer(submitted.answer, isWhiteMove, playMoveCallback, showInfoButton);
    }

    /// <summary>
    /// Storing the answer routes ShowInfo to the task participants view.
    /// </summary>
    public void SetData(SubmittedTaskAnswer submitted, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true)
    {
        clearAll();
        taskAnswer = submitted;
        setCourseAnswer(submitted.answer, isWhiteMove, playMoveCallback, showInfoButton);
    }

    /// <summary>
    /// No submission is stored, so ShowInfo finds no branch to open beyond the click sound.
    /// </summary>
    public void SetData(TaskAnswerVariation answerVariation, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true)
    {
        clearAll();
        setCourseAnswer(answerVariation, isWhiteMove, playMoveCallback, showInfoButton);
    }

    /// <summary>
    /// Shows raw PGN text at font size 23, with no buttons, because clearAll already hid them.
    /// </summary>
    public void SetGameLearnData(string pgnData)
    {
        clearAll();
        gameObject.SetActive(true);

        fullText.fontSize = 23;
        fullText.text = pgnData;

        ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
    }

    /// <summary>
    /// The height override is assigned after clearAll because clearAll resets it to 55. A type
    /// other than the three checked leaves the panel cleared and does not activate it.
    /// </summary>
    public void SetVariationData<T>(T variation, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true,
        MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None,
        int barePanelHeight = 55)
        where T : BasePuzzleVariation
    {
        clearAll();
        BARE_PANEL_HEIGHT = barePanelHeight;
        if (variation is PuzzleVariation)
        {
            // questionType reaches setPuzzleVariation only as the single-side flag, because that
            // method stores None as the panel's question type.
            setPuzzleVariation(variation, isWhiteMove, questionType, playMoveCallback, showInfoButton);
        }
        else if (variation is CourseAnswerVariation || variation is TaskAnswerVariation)
        {
            setCourseAnswer(variation, isWhiteMove, playMoveCallback, showInfoButton, questionType);
        }
    }

    /// <summary>
    /// Puzzle variations always get play controls. The badge shows valid when invalidMoveNo is 0
    /// and invalid when it is above 0.
    /// </summary>
    private void setPuzzleVariation(BasePuzzleVariation puzzleVariation, bool isWhiteMove,
        MessageDataConstants.CourseQuestionType questionType,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true)
    {
        gameObject.SetActive(true);
        this.playMoveCallback = playMoveCallback;

        this.questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;

        boardView.SetActive(false);

        this.isWhiteMove = isWhiteMove;
        moveNames = new List<string>(puzzleVariation.moveNames.Split(' '));
        moveNotations = new List<string>(puzzleVariation.moveNotations.Split(' '));
        validVariation.SetActive(puzzleVariation.invalidMoveNo == 0);
        invalidVariation.SetActive(puzzleVariation.invalidMoveNo > 0);
        // The third argument is 0 when white starts and 1 when black starts.
        ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1,
            whiteMoves, blackMoves, questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide);

        RectTransform rect = (RectTransform)transform;
        rect.sizeDelta =
            new Vector2(rect.sizeDelta.x, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);

        // The null checks let panel layouts without vote or play controls reuse this code.
        if (voteButton != null)
        {
            voteButton.gameObject.SetActive(false);
            voteCount.gameObject.SetActive(false);
            infoButton.gameObject.SetActive(showInfoButton);
        }

        if (playButton != null)
        {
            stopButton.gameObject.SetActive(false);
            pauseImage.gameObject.SetActive(false);
            playImage.gameObject.SetActive(showPlayButtons);
            playButton.gameObject.SetActive(showPlayButtons);
        }
    }

    /// <summary>
    /// By default this shows the answer as text, and turns on move playback only for the move-based
    /// question types. It writes "" into the passed object's null move strings, so later Split and
    /// Contains calls work.
    /// </summary>
    private void setCourseAnswer(BasePuzzleVariation baseVariation, bool isWhiteMove,
        CommonUtils.GenericCallbackWithData playMoveCallback, bool showInfoButton = true,
        MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None)
    {
        gameObject.SetActive(true);
        boardView.SetActive(false);
        fullText.fontSize = 30;

        this.playMoveCallback = playMoveCallback;
        courseAnswer = baseVariation;
        if (courseAnswer.moveNames == null)
        {
            courseAnswer.moveNames = "";
        }

        if (courseAnswer.moveNotations == null)
        {
            courseAnswer.moveNotations = "";
        }

        if (validVariation != null)
        {
            validVariation.SetActive(courseAnswer.invalidMoveNo == 0);
            invalidVariation.SetActive(courseAnswer.invalidMoveNo > 0);
        }

        if (voteButton != null)
        {
            voteButton.gameObject.SetActive(false);
            voteCount.gameObject.SetActive(false);
            infoButton.gameObject.SetActive(showInfoButton);
            playButton.gameObject.SetActive(false);
        }

        // An explicit type wins. Otherwise the type comes from the current course question on the
        // game table.
        this.questionType = questionType == MessageDataConstants.CourseQuestionType.None
            ? (MessageDataConstants.CourseQuestionType) GameTableController.Instance.CourseQuestion.type
            : questionType;
        // Cleared here so that only the switch cases below can enable playback.
        showPlayButtons = false;

        // A question type with no case leaves fullText empty and the panel height unchanged.
        switch (this.questionType)
        {
            case MessageDataConstants.CourseQuestionType.YesNo:
            case MessageDataConstants.CourseQuestionType.MultipleChoice:
            case MessageDataConstants.CourseQuestionType.WriteNotation:
            case MessageDataConstants.CourseQuestionType.MarkOnBoard:
                fullText.text = courseAnswer.moveNames + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.IdentifyChessmen:
                fullText.text = "Name : " + courseAnswer.moveNames + "\n";
                // The notation shows as "-" when it is empty or exactly "P", for example "N" gives
                // "Notation : N" and "P" gives "Notation : -".
                fullText.text += "Notation : " +
                                 (courseAnswer.moveNotations != null && courseAnswer.moveNotations.Length > 0 &&
                                  !"P".Equals(courseAnswer.moveNotations)
                                     ? courseAnswer.moveNotations
                                     : "-") + "\n";

                // For this type variationName carries the piece value.
                fullText.text += "Value : " + courseAnswer.variationName + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
                // For this type moveNames holds the white side and moveNotations holds the black
                // side.
                fullText.text = "White : " + courseAnswer.moveNames + "\n";
                fullText.text += "Black : " + courseAnswer.moveNotations + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves:
                // A "/" in moveNames marks the board code that PrepareBoard draws on pawnList. The
                // height is the board height + 15 + bare height, for example 300 gives 370.
                if (courseAnswer.moveNames.Contains("/"))
                {
                    boardView.SetActive(true);
                    ViewUtils.PrepareBoard(pawnList, courseAnswer.moveNames, null, null, true);
                    ViewUtils.SetHeight(transform, ((RectTransform) boardView.transform).sizeDelta.y + 15 +
                                                   BARE_PANEL_HEIGHT);
                }
                else
                {
                    //it is normal fen notation with colors not pawn code. Display it as play move
                    showPlayButtons = true;
                    this.isWhiteMove = isWhiteMove;
                    // RemoveEmptyEntries drops blank tokens, so an empty answer gives empty lists.
                    moveNames = new List<string>(((string) courseAnswer.moveNames)
                        .Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));
                    moveNotations = new List<string>(((string) courseAnswer.moveNotations)
                        .Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));
                    ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1,
                        whiteMoves, blackMoves);
                    ViewUtils.SetHeight(transform,
                        whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);
                    if (validVariation != null)
                    {
                        // Validity badges and vote/info controls are hidden because this is shown
                        // only as a playable move list.
                        validVariation.SetActive(false);
                        invalidVariation.SetActive(false);
                    }

                    if (voteButton != null)
                    {
                        voteButton.gameObject.SetActive(false);
                        voteCount.gameObject.SetActive(false);
                        infoButton.gameObject.SetActive(false);
                    }
                }

                break;
            case MessageDataConstants.CourseQuestionType.MoveSingleSide:
            case MessageDataConstants.CourseQuestionType.Puzzle:
            case MessageDataConstants.CourseQuestionType.Game:
                showPlayButtons = true;
                this.isWhiteMove = isWhiteMove;
                moveNames = new List<string>(((string) courseAnswer.moveNames).Split(ValueConstants.SPACE_SPLIT_OPTION,
                    StringSplitOptions.RemoveEmptyEntries));
                moveNotations = new List<string>(((string) courseAnswer.moveNotations)
                    .Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));
                ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1,
                    whiteMoves, blackMoves,
                    this.questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide);
                // Game answers show the variation name as a title above the moves.
                if (this.questionType == MessageDataConstants.CourseQuestionType.Game)
                {
                    //make room at the top for showing the name, so move it down
                    if (senderName != null)
                    {
                        // showPlayButtons is already true here, so the 45 px offset depends only
                        // on the play button existing. For example, a preferred height of 100
                        // gives 100 + 55 + 45 = 200.
                        int heightAdd = showPlayButtons && playButton != null ? 45 : 0;
                        if (allItemsHolder != null)
                        {
                            allItemsHolder.anchoredPosition = new Vector2(allItemsHolder.anchoredPosition.x,
                                -heightAdd);
                        }
                        
                        senderName.gameObject.SetActive(true);
                        senderName.text = baseVariation.variationName;
                        // These layout changes persist on a reused panel, so the non-Game branch
                        // below puts back the 150 offset and the right alignment.
                        senderName.alignment = TextAnchor.UpperLeft;
                        ((RectTransform) senderName.transform).offsetMin = new Vector2(30,
                            ((RectTransform) senderName.transform).offsetMin.y);
                        ViewUtils.SetHeight(transform, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT + heightAdd);
                        // Pulls the validity badges 45 px in from the right edge.
                        if (validVariation != null)
                        {
                            //also move validity information
                            ((RectTransform) validVariation.transform).offsetMax =
                                new Vector2(-45, ((RectTransform) validVariation.transform).offsetMax.y);
                            ((RectTransform) invalidVariation.transform).offsetMax =
                                new Vector2(-45, ((RectTransform) invalidVariation.transform).offsetMax.y);
                        }
                    }
                    else
                    {
                        // Resets the holder offset that a previous Game layout may have left.
                        if (allItemsHolder != null)
                        {
                            allItemsHolder.anchoredPosition = new Vector2(allItemsHolder.anchoredPosition.x,
                                0);
                        }
                        ViewUtils.SetHeight(transform, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);
                    }
                }
                else
                {
                    if (allItemsHolder != null)
                    {
                        allItemsHolder.anchoredPosition = new Vector2(allItemsHolder.anchoredPosition.x,
                            0);
                    }
                    // Hides and restores senderName to its non-Game layout.
                    if (senderName != null)
                    {
                        senderName.gameObject.SetActive(false);
                        senderName.text = "";
                        senderName.alignment = TextAnchor.UpperRight;
                        ((RectTransform) senderName.transform).offsetMin = new Vector2(150,
                            ((RectTransform) senderName.transform).offsetMin.y);
                    }
                    ViewUtils.SetHeight(transform, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);
                }

                break;
        }

        // Play controls follow showPlayButtons, and stop stays hidden until a run starts.
        if (playButton != null)
        {
            stopButton.gameObject.SetActive(false);
            pauseImage.gameObject.SetActive(false);
            playImage.gameObject.SetActive(showPlayButtons);
            playButton.gameObject.SetActive(showPlayButtons);
        }
    }

    /// <summary>
    /// Shows a puzzle or course discussion message without voting. suggestionChat stays null, so
    /// ChatID is -1 and OnVoteClicked does nothing.
    /// </summary>
    public void SetData(BaseDiscussionChat suggestion, bool isWhiteMove)
    {
        clearAll();
        gameObject.SetActive(true);
        senderName.gameObject.SetActive(true);

        questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;

        // Other subtypes leave moveNames and moveNotations as they were before this call.
        if (suggestion is PuzzleChat)
        {
            PuzzleChat puzzleSuggestion = (PuzzleChat) suggestion;
            senderName.text = puzzleSuggestion.chatOwner.name;
            moveNames = new List<string>(puzzleSuggestion.variation.moveNames.Split(' '));
            moveNotations = new List<string>(puzzleSuggestion.variation.moveNotations.Split(' '));
        }
        else if (suggestion is CourseChat)
        {
            CourseChat courseSuggestion = (CourseChat) suggestion;
            senderName.text = courseSuggestion.chatOwner.name;
            moveNames = new List<string>(courseSuggestion.variation.moveNames.Split(' '));
            moveNotations = new List<string>(courseSuggestion.variation.moveNotations.Split(' '));
        }

        boardView.SetActive(false);
        validVariation.SetActive(false);
        invalidVariation.SetActive(false);
        // Uses the isWhiteMove parameter and does not store it in the field.
        ViewUtils.SetWhiteAndBlackMoves(moveNotations, isWhiteMove, isWhiteMove ? 0 : 1, whiteMoves, blackMoves);

        RectTransform rect = (RectTransform) transform;
        rect.sizeDelta =
            new Vector2(rect.sizeDelta.x, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);

        // Unlike the variation paths, this assumes voteButton and playButton exist.
        voteButton.gameObject.SetActive(false);
        voteCount.gameObject.SetActive(false);

        if (playButton != null)
        {
            stopButton.gameObject.SetActive(false);
            pauseImage.gameObject.SetActive(false);
            playImage.gameObject.SetActive(showPlayButtons);
            playButton.gameObject.SetActive(showPlayButtons);
        }
    }

    /// <summary>
    /// Returns -1 when the panel does not hold a GameChat suggestion.
    /// </summary>
    public long ChatID => suggestionChat != null ? suggestionChat.chatId : -1;

    /// <summary>
    /// Locks voting and hides playback. enableSuggestion reverses this.
    /// </summary>
    public void DisableSuggestion()
    {
        voteButton.interactable = false;
        playButton.gameObject.SetActive(false);
    }

    private void enableSuggestion()
    {
        voteButton.interactable = true;
        playButton.gameObject.SetActive(true);
    }

    //click event on vote button
    public void OnVoteClicked(bool vote)
    {
        if (autoVoteChange || suggestionChat == null)
        {
            return;
        }

        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.SendVoteRequest(suggestionChat.chatId, vote);
    }

    /// <summary>
    /// Replaces the local voter list with the server's list before redrawing.
    /// </summary>
    public void OnVoteResponse(ChatVoteResponse voteResponse)
    {
        suggestionChat.votedPlayers = voteResponse.votedPlayers;
        RefreshVote();
    }

    /// <summary>
    /// The toggle is set false first, so it ends on only if the local player's id is in the list.
    /// With 2 voters and a team of 5, the count reads "2/5".
    /// </summary>
    public void RefreshVote()
    {
        autoVoteChange = true;
        voteButton.isOn = false;
        int playerCount = suggestionChat.votedPlayers.Count;
        for (int i = 0; i < playerCount; i++)
        {
            if (suggestionChat.votedPlayers[i] == PlayerInfo.Instance.playerId)
            {
                voteButton.isOn = true;
                break;
            }
        }

        voteCount.text = playerCount + "/" + GameTableController.Instance.MyTeamStrength;
        autoVoteChange = false;
    }

    //click event on info button
    public void ShowInfo()
    {
        // The info button's visibility is the gate, so a panel set up without info ignores the
        // click.
        if (!infoButton.gameObject.activeSelf)
        {
            return;
        }

        AudioObject.Instance.PlayButtonClick();
        // At most one submission field is set, because each SetData call clears them all first.
        // Any running move playback is stopped before a participants view opens.
        if (submittedVariation != null)
        {
            AudioObject.Instance.PlayButtonClick();
            TeamGameChat.Instance.AutoStopMovePlay();
            TeamGameChat.Instance.ShowPuzzleParticipantsView(submittedVariation, isWhiteMove);
        }
        else if (submittedAnswer != null)
        {
            AudioObject.Instance.PlayButtonClick();
            TeamGameChat.Instance.AutoStopMovePlay();
            TeamGameChat.Instance.ShowCourseParticipantsView(submittedAnswer, isWhiteMove);
        }
        else if (taskAnswer != null)
        {
            AudioObject.Instance.PlayButtonClick();
            TeamGameChat.Instance.AutoStopMovePlay();
            TeamGameChat.Instance.ShowTaskParticipantsView(taskAnswer, isWhiteMove);
        }
    }

    //click event on stop button
    public void OnStopClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        StopMovePlay();
    }

    /// <summary>
    /// Ends playback and restores the full move text. With showPlayButtons false, it only hides the
    /// controls.
    /// </summary>
    public void StopMovePlay()
    {
        // The play icon showing while no run is in progress means nothing is playing.
        if (playImage.gameObject.activeSelf && !isResume) //stopped already
        {
            return;
        }

        // KillAll(true) completes and then kills every DOTween tween in the app, not only this
        // panel's.
        DOTween.KillAll(true);
        if (showPlayButtons)
        {
            // isResume is cleared before playMove(false), so setPlayButtonImages hides the stop
            // button and the next play starts fresh.
            isResume = false;
            playMove(false);
            // The incremental text built during playback is replaced by the full move list.
            ViewUtils.SetWhiteAndBlackMoves(moveNotations, whiteMoves, blackMoves);
            Board.Instance.StopMoveList();
        }
        else
        {
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(false);
        }
    }

    //click event on play(pause) button
    public void OnPlayClicked(bool play)
    {
        AudioObject.Instance.PlayButtonClick();
        playMove(play);
    }

    /// <summary>
    /// The first play after a stop starts a new run, and later plays resume the paused one.
    /// </summary>
    private void playMove(bool play)
    {
        if (!showPlayButtons)
        {
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(false);
            return;
        }
        setPlayButtonImages(play);

        if (play)
        {
            if (isResume)
            {
                //resume from where it was stopped
                Board.Instance.ResumeMoveList();
            }
            else
            {
                //start the play
                string initialFen = courseAnswer != null ? courseAnswer.initialFen : "";
                playMoveCallback?.Invoke(initialFen);
                // isResume is set before the second setPlayButtonImages call, so the stop button
                // appears. The earlier call ran while it was still false.
                isResume = true;
                setPlayButtonImages(play);
                whiteMoves.text = "";
                blackMoves.text = "";
                // The move texts start empty and grow as the board reports each played white and
                // black notation.
                Board.Instance.PlayMoveList(initialFen, moveNames, moveNotations, (whiteNotation, blackNotation) =>
                {
                    whiteMoves.text += whiteNotation;
                    blackMoves.text += blackNotation;
                });
            }
        }
        else
        {
            //pause the play
            Board.Instance.PauseMoveList();
        }
    }

    /// <summary>
    /// While playing, the pause icon shows. The stop button shows only after a run has started.
    /// </summary>
    private void setPlayButtonImages(bool play)
    {
        playImage.gameObject.SetActive(!play);
        pauseImage.gameObject.SetActive(play);
        stopButton.gameObject.SetActive(isResume);
    }

    //when a pawn based board is shown on chat, clicking on it shows it on the full board
    public void OnBoardViewClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Needs courseAnswer, which is set only on the setCourseAnswer path that shows the board
        // view.
        Board.Instance.setupBoard(
            courseAnswer.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries),
            true, true);
    }

    /// <summary>
    /// Drops all bound data, empties the texts, and hides every control and pawn. Each caller then
    /// re-enables what it needs. The null checks and ?. allow layouts that lack some elements.
    /// </summary>
    private void clearAll()
    {
        // Resets the height override that SetVariationData may have changed.
        BARE_PANEL_HEIGHT = 55;
        suggestionChat = null;
        submittedVariation = null;
        submittedAnswer = null;
        taskAnswer = null;
        courseAnswer = null;
        if (senderName != null)
        {
            senderName.text = "";
        }

        if (whiteMoves != null)
        {
            whiteMoves.text = "";
            blackMoves.text = "";
        }

        if (fullText != null)
        {
            fullText.text = "";
        }

        if (voteButton != null)
        {
            voteCount.text = "";
        }

        voteButton?.gameObject.SetActive(false);
        playButton?.gameObject.SetActive(false);
        stopButton?.gameObject.SetActive(false);
        infoButton?.gameObject.SetActive(false);
        playImage?.gameObject.SetActive(false);
        if (validVariation != null)
        {
            validVariation.SetActive(false);
            invalidVariation.SetActive(false);
        }

        boardView?.SetActive(false);
        if (pawnList != null)
        {
            foreach (Image pawn in pawnList)
            {
                pawn.gameObject.SetActive(false);
            }
        }
    }
}
