/*
 * Drives a two-column chat view, with player messages in a left scroll list and move suggestions,
 * game-end proposals, info notices and move separators in a right one. Incoming game chats,
 * discussion chats and task discussions are routed to helpers that take an inactive row from a
 * pool list or clone the inspector template when none is free. The helper fills that row and
 * scrolls its list to the bottom. The three pool lists are the shared state: Awake hides the
 * templates and seeds the pools with them, SetSize resizes pooled rows, and vote, refresh and stop
 * calls walk them. Solution updates instead tie each data index to the same list index.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using UnityEngine.UI;
using CommonLib;

public class ChatBox : MonoBehaviour {

    [SerializeField]
    private ChatText chatText;
    [SerializeField]
    private MoveSuggestion moveSuggestion;
    [SerializeField]
    private MoveBreak chatMoveBreak, suggestionMoveBreak;
    [SerializeField]
    private GameChatInfoPanel chatInfoPanel;
    [SerializeField]
    private GameEndSuggestionPanel endSuggestionPanel;
    [SerializeField]
    private LiveTaskSolutionsPanel liveSolutionsPanel;
    [SerializeField]
    private GameAnalysisQuestionPanel gameAnalysisQuestionPanel;
    [SerializeField]
    private Transform chatHolder, suggestionHolder;
    [SerializeField]
    private ScrollRect chatScroller, suggestionScroller;

    /// <summary>
    /// Pools of rows. Each one starts with its inspector template, added in Awake, so the template
    /// is reused as the first free row while also serving as the Instantiate source.
    /// </summary>
    List<ChatText> currentChatList = new List<ChatText> ();
    List<MoveSuggestion> currentSuggestionList = new List<MoveSuggestion>();
    List<GameEndSuggestionPanel> currentGameEndList = new List<GameEndSuggestionPanel>();

    /// <summary>
    /// Everything starts hidden because the pool searches treat an inactive row as free. This makes
    /// each template the first row handed out.
    /// </summary>
    private void Awake() {
        chatText.gameObject.SetActive(false);
        moveSuggestion.gameObject.SetActive(false);
        chatMoveBreak.gameObject.SetActive(false);
        suggestionMoveBreak.gameObject.SetActive(false);
        chatInfoPanel.gameObject.SetActive(false);
        endSuggestionPanel.gameObject.SetActive(false);
        liveSolutionsPanel.gameObject.SetActive(false);
        gameAnalysisQuestionPanel.gameObject.SetActive(false);

        currentChatList.Add(chatText);
        currentSuggestionList.Add(moveSuggestion);
        currentGameEndList.Add(endSuggestionPanel);
    }

    /// <summary>
    /// Splits parentWidth into a left chat column and a right suggestion column, with 3 units of
    /// margin on each side of each column. For example, parentWidth 800 with the default left width
    /// gives 400 and 400, x positions -197 and 197, and holder widths of 394.
    /// </summary>
    public void SetSize (float parentWidth, float leftPanelWidth = -1f, bool isGameLearnOrAnalysis = false, bool isTask = false, bool isTaskHistory = false) {
        // In coaching history, unless it is task history, the chat column takes the whole width
        // and the right column gets zero.
        if (GameTableController.Instance.IsCoachingHistory && !isTaskHistory) {
            leftPanelWidth = parentWidth;
        } else if (leftPanelWidth < 1f) {
            leftPanelWidth = parentWidth * 0.5f;
        }

        float rightPanelWidth = parentWidth - leftPanelWidth;
        float startPosX = (leftPanelWidth - parentWidth) * 0.5f + 3f;
        float endPosX = (parentWidth - rightPanelWidth) * 0.5f - 3f;
        ViewUtils.SetXPos(chatHolder.parent.transform, startPosX);
        ViewUtils.SetWidth(chatHolder.parent.transform, leftPanelWidth - 6f);
        // Keeps 83 units at the bottom of the chat column for the chat input during live online
        // coaching, and 10 units in coaching history. Otherwise the existing offset is left
        // unchanged.
        if (!GameTableController.Instance.IsCoachingHistory && GameTableController.Instance.IsOnlineCoaching && (!isTask || !isTaskHistory)) {
                // For getting a default input field space's for chat
                ((RectTransform)chatHolder.parent.transform).offsetMin = new Vector2(((RectTransform)chatHolder.parent.transform).offsetMin.x, 83f);
        } else if (GameTableController.Instance.IsCoachingHistory) {
            ((RectTransform)chatHolder.parent.transform).offsetMin = new Vector2(((RectTransform)chatHolder.parent.transform).offsetMin.x, 10f);
        }

        ViewUtils.SetXPos(suggestionHolder.parent.transform, endPosX);
        ViewUtils.SetWidth(suggestionHolder.parent.transform, rightPanelWidth - 6f);
        // Task mode reserves 70 units under the suggestion list, or 140 when the analysis panel is
        // also shown, and sizes the live solutions panel to the right column.
        if (isTask) {
            ((RectTransform)suggestionHolder.parent.transform).offsetMin = new Vector2(((RectTransform)suggestionHolder.parent.transform).offsetMin.x, (isGameLearnOrAnalysis ? 140 : 70));
            liveSolutionsPanel.gameObject.SetActive(true);
            ViewUtils.SetXPos(liveSolutionsPanel.transform, endPosX);
            ViewUtils.SetWidth(liveSolutionsPanel.transform, rightPanelWidth - 6f);
            liveSolutionsPanel.SetSize(rightPanelWidth - 6f, isTaskHistory);
        } else {
            if (isGameLearnOrAnalysis) {
                ((RectTransform)suggestionHolder.parent.transform).offsetMin = new Vector2(((RectTransform)suggestionHolder.parent.transform).offsetMin.x, 70);
            }
            liveSolutionsPanel.gameObject.SetActive(false);
        }
        if (isGameLearnOrAnalysis) {
            gameAnalysisQuestionPanel.gameObject.SetActive(true);
            ViewUtils.SetXPos(gameAnalysisQuestionPanel.transform, endPosX);
            ViewUtils.SetWidth(gameAnalysisQuestionPanel.transform, rightPanelWidth - 6f);
            ((RectTransform)gameAnalysisQuestionPanel.transform).offsetMin = new Vector2(((RectTransform)gameAnalysisQuestionPanel.transform).offsetMin.x, (isTask ? 55 : 0));
            gameAnalysisQuestionPanel.SetSize(rightPanelWidth - 6f, isTaskHistory);
        } else {
            gameAnalysisQuestionPanel.gameObject.SetActive(false);
        }

        // Rows are inset inside their columns. With the 400/400 example, chat rows become 390 wide
        // and suggestion rows 395.
        leftPanelWidth -= 10f;
        rightPanelWidth -= 5f;
        List<ChatText> chatTexts = new List<ChatText>();
        // Passing true includes inactive children, so chat rows under the holder that are not yet
        // in the pool get enrolled and resized too.
        chatTexts.AddRange(chatHolder.GetComponentsInChildren<ChatText>(true));
        for (int i = 0; i < chatTexts.Count; i++) {
            if (!currentChatList.Contains(chatTexts[i])) {
                currentChatList.Add(chatTexts[i]);
            }
        }
        foreach (ChatText chat in currentChatList) {
            ViewUtils.SetWidth(chat.transform, leftPanelWidth);
        }
        foreach (MoveSuggestion chat in currentSuggestionList) {
            ViewUtils.SetWidth(chat.transform, rightPanelWidth);
        }
        foreach (GameEndSuggestionPanel chat in currentGameEndList) {
            ViewUtils.SetWidth(chat.transform, rightPanelWidth);
        }

        // Templates are resized as well. Separators and info panels cloned later copy the template
        // and so start at these widths.
        ViewUtils.SetWidth(chatMoveBreak.transform, leftPanelWidth);
        ViewUtils.SetWidth(chatInfoPanel.transform, rightPanelWidth);
        ViewUtils.SetWidth(suggestionMoveBreak.transform, rightPanelWidth -5);
    }

    /// <summary>
    /// Dispatches on chatType. Any type not listed here is ignored.
    /// </summary>
    public void ReceivedGameChat (GameChat gameChat) {
        switch (gameChat.chatType) {
            case (int)MessageDataConstants.GameChatType.SimpleChat: {
                    showChat(gameChat.chatOwner, gameChat.chatMessage);
                    break;
                }
            case (int)MessageDataConstants.GameChatType.Available:
            case (int)MessageDataConstants.GameChatType.OnVacation:
                showGameChatInfo(gameChat);
                break;
            case (int)MessageDataConstants.GameChatType.Suggestion: {
                    showSuggestion(gameChat);
                    break;
                }
            case (int)MessageDataConstants.GameChatType.MoveDisplay: {
                    makeAMove(gameChat);
                    break;
                }
            case (int)MessageDataConstants.GameChatType.Draw:
            case (int)MessageDataConstants.GameChatType.Resign:
            case (int)MessageDataConstants.GameChatType.DrawAccept: {
                    showGameEndSuggestion(gameChat);
                    break;
                }
        }
    }

    /// <summary>
    /// Clearing only deactivates rows, which returns them to their pools for reuse. A null list
    /// performs just the clearing.
    /// </summary>
    public void ReceivedChatList<T> (List<T> discussionChatList, bool isWhiteMove, bool clearChats, bool clearSuggestions = false) where T: BaseDiscussionChat {
        if (clearSuggestions) {
            foreach (MoveSuggestion chat in currentSuggestionList) {
                chat.gameObject.SetActive(false);
            }
        }
        if (clearChats) {
            List<ChatText> chatTextList = new List<ChatText>();
            // Inactive children are included so every chat row under the holder is hidden and
            // tracked, even rows that were not in the pool.
            chatTextList.AddRange(chatHolder.GetComponentsInChildren<ChatText>(true));
            foreach (ChatText chatText in chatTextList) {
                chatText.gameObject.SetActive(false);
                if (!currentChatList.Contains(chatText)) {
                    currentChatList.Add(chatText);
                }
            }
        }
        if (discussionChatList != null) {
            foreach (T chat in discussionChatList) {
                ReceivedDiscussionChat(chat, isWhiteMove);
            }
        }
    }

    /// <summary>
    /// The owner is read from one of three concrete chat subtypes. Any other subtype leaves it
    /// null, and the message is then dropped.
    /// </summary>
    public void ReceivedDiscussionChat(BaseDiscussionChat discussionChat, bool isWhiteMove = true) {
        switch (discussionChat.chatType) {
            case (int)MessageDataConstants.PuzzleChatType.SimpleChat: {
                    BasePlayer chatOwner = null;
                    if (discussionChat is PuzzleChat) {
                        chatOwner = ((PuzzleChat)discussionChat).chatOwner;
                    } else if (discussionChat is CourseChat) {
                        chatOwner = ((CourseChat)discussionChat).chatOwner;
                    } else if (discussionChat is OnlineCoachingChat) {
                        chatOwner = ((OnlineCoachingChat)discussionChat).chatOwner;
                    }

                    if (chatOwner != null) {
                        showChat(chatOwner, discussionChat.chatMessage);
                    }
                    break;
                }
            case (int)MessageDataConstants.PuzzleChatType.Variation: {
                    // Variations from this path are filled without the move-play callback.
                    showSuggestion(discussionChat, isWhiteMove);
                    break;
                }
        }
    }

    public void UpdateRunningTaskOfAPlayer (OnlineCoachingPlayer runningTask, bool updateTime = true) {
        liveSolutionsPanel.UpdateRunningTaskOfAPlayer(runningTask, updateTime);
    }

    /// <summary>
    /// Appends one variation to the suggestion list, with the sender's name looked up in the
    /// current institution's user profiles.
    /// </summary>
    public void OnTaskDiscussionVariation(TaskDiscussionVariation discussionVariation, bool isWhiteMove) {
        List<BasePlayer> userProfiles = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, true);
        getMoveSuggestion().SetData(discussionVariation.variation, getSenderName(userProfiles, discussionVariation.variation.sendingPlayer), isWhiteMove,
            onMovePlayCallback);
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// The task's puzzleResult selects the solution path: 10 feeds only the question panel, and 12
    /// fills answer FENs before the analysis path. Discussion variations are always appended
    /// afterwards, and the live solutions panel always gets the discussion.
    /// </summary>
    public void UpdateTaskDiscussion (TaskDiscussion discussion, bool isWhiteMove) {
        if (discussion.task.puzzleResult == 10) {
            UpdateGameLearnSolutions(discussion.task);
        } else if (discussion.task.puzzleResult == 12) {
            foreach (SubmittedTaskAnswer submittedAnswer in discussion.submittedAnswers) {
                // The variation name is cut at its first hyphen and trimmed, so "Line A - 2"
                // matches an answer named "Line A", ignoring case. The first match supplies
                // initialFen; an answer with no match keeps its own.
                string answerVariationName = submittedAnswer.answer.variationName.Contains("-") ? submittedAnswer.answer.variationName.Substring(0, submittedAnswer.answer.variationName.IndexOf("-")).Trim() : submittedAnswer.answer.variationName.Trim();
                foreach (TaskAnswerVariation answer in discussion.task.answerList) {
                    if (answerVariationName.Equals(answer.variationName, System.StringComparison.OrdinalIgnoreCase)) {
                        submittedAnswer.answer.initialFen = answer.initialFen;
                        break;
                    }
                }
            }
            UpdateGameAnalysisSolutions(discussion.submittedAnswers, discussion.task);
        } else {
            updateTaskSolutions(discussion.submittedAnswers, isWhiteMove);
        }

        updateTaskDiscussionVariations(discussion.variationList, isWhiteMove);
        liveSolutionsPanel.SetData(discussion, isWhiteMove);
    }

    /// <summary>
    /// Free (inactive) suggestion rows are filled first and moved to the bottom. New clones cover
    /// any remaining variations. For example, 3 variations with 1 free row reuse that row and
    /// create 2 clones.
    /// </summary>
    private void updateTaskDiscussionVariations (List<DiscussionVariation> variationList, bool isWhiteMove) {
        List<MoveSuggestion> unusedSuggestionList = new List<MoveSuggestion>();
        foreach (MoveSuggestion suggestion in currentSuggestionList) {
            if (!suggestion.gameObject.activeSelf) {
                unusedSuggestionList.Add(suggestion);
            }
        }
        List<BasePlayer> userProfiles = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true, true);
        int total = variationList.Count;
        int unusedSuggestionCount = unusedSuggestionList.Count;
        int count = total < unusedSuggestionCount ? total : unusedSuggestionCount;
        for (int i = 0; i < count; i++) {
            unusedSuggestionList[i].transform.SetAsLastSibling();
            unusedSuggestionList[i].SetData(variationList[i], getSenderName(userProfiles, variationList[i].sendingPlayer), isWhiteMove, onMovePlayCallback);
        }
        // Starting at the free-row count means this loop runs only when variations outnumber free
        // rows.
        for (int i = unusedSuggestionCount; i < total; i++) {
            MoveSuggestion suggestion = Instantiate(moveSuggestion, suggestionHolder, false);
            suggestion.SetData(variationList[i], getSenderName(userProfiles, variationList[i].sendingPlayer), isWhiteMove, onMovePlayCallback);
            currentSuggestionList.Add(suggestion);
        }
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// Linear search that returns the first matching player's name, or an empty name when no id
    /// matches.
    /// </summary>
    private string getSenderName (List<BasePlayer> playerList, long playerID) {
        foreach(BasePlayer player in playerList) {
            if (player.playerId == playerID) {
                return player.name;
            }
        }
        return "";
    }

    /// <summary>
    /// Each solution updater hands updateSolutions a delegate that receives the boxed row index and
    /// fills the row at the same index from the data list.
    /// </summary>
    public void UpdatePuzzleSolutions(List<SubmittedPuzzleVariation> puzzleSolutions, bool isWhiteMove) {
        updateSolutions(puzzleSolutions.Count, delegate (object index) {
            int ind = (int)index;
            currentSuggestionList[ind].SetData(puzzleSolutions[ind], isWhiteMove, onMovePlayCallback, showInfoButton: true);
        });
    }

    public void UpdateCourseSolutions(List<SubmittedCourseAnswer> courseAnswers, bool isWhiteMove) {
        updateSolutions(courseAnswers.Count, delegate (object index) {
            int ind = (int)index;
            currentSuggestionList[ind].SetData(courseAnswers[ind], isWhiteMove, onMovePlayCallback, showInfoButton: true);
        });
    }

    public void UpdateGameLearnSolutions (BaseQuestion question) {
        gameAnalysisQuestionPanel.SetData(question);
    }

    public void UpdateGameAnalysisSolutions(List<SubmittedCourseAnswer> gameAnswers, BaseQuestion question) {
        updateSolutions(gameAnswers.Count, delegate (object index) {
            int ind = (int)index;
            // FEN fields are split on spaces, and field 1 is the side to move. The flag passed is
            // true when that field is "w", so every answer FEN needs at least two fields.
            string[] initialFENInfo = gameAnswers[ind].answer.initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            currentSuggestionList[ind].SetData(gameAnswers[ind], initialFENInfo[1].Equals("w", System.StringComparison.OrdinalIgnoreCase), onMovePlayCallback, showInfoButton: true);
        });
        gameAnalysisQuestionPanel.SetData(question, delegate () {
            onPgnNotationChange(question);
        });
    }

    public void UpdateGameAnalysisSolutions(List<SubmittedTaskAnswer> gameAnswers, BaseQuestion question) {
        updateSolutions(gameAnswers.Count, delegate (object index) {
            int ind = (int)index;
            string[] initialFENInfo = gameAnswers[ind].answer.initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            // This overload passes true when the side-to-move field is "b".
            currentSuggestionList[ind].SetData(gameAnswers[ind], initialFENInfo[1].Equals("b", System.StringComparison.OrdinalIgnoreCase), onMovePlayCallback, showInfoButton: true);
        });
        gameAnalysisQuestionPanel.SetData(question, delegate () {
            onPgnNotationChange(question);
        });
    }

    private void updateTaskSolutions(List<SubmittedTaskAnswer> taskAnswers, bool isWhiteMove) {
        updateSolutions(taskAnswers.Count, delegate (object index) {
            int ind = (int)index;
            currentSuggestionList[ind].SetData(taskAnswers[ind], isWhiteMove, onMovePlayCallback, showInfoButton: true);
        });
    }

    /// <summary>
    /// Rows 0 to min(totalData, pool size)-1 are refilled in place, missing rows are cloned, and
    /// surplus rows are hidden. For example, 5 pooled rows and 3 answers refill rows 0 to 2 and
    /// hide rows 3 and 4.
    /// </summary>
    private void updateSolutions(int totalData, CommonUtils.GenericCallbackWithData dataFillCallback) {
        int currentDataInserted = currentSuggestionList.Count;
        int count = totalData < currentDataInserted ? totalData : currentDataInserted;
        for (int i = 0; i < count; i++) {
            // Sibling order is forced to data order, so solutions stay above variations that are
            // later appended with SetAsLastSibling.
            currentSuggestionList[i].transform.SetSiblingIndex(i);
            if (dataFillCallback != null) {
                dataFillCallback(i);
            }
        }
        for (int i = currentDataInserted; i < totalData; i++) {
            MoveSuggestion suggestion = Instantiate(moveSuggestion, suggestionHolder, false);
            // The clone is added before the callback runs, so currentSuggestionList[i] inside the
            // callback already exists.
            currentSuggestionList.Add(suggestion);
            if (dataFillCallback != null) {
                dataFillCallback(i);
            }
        }
        // Surplus rows are hidden, not destroyed, so they become free for later suggestions.
        for (int i = totalData; i < currentDataInserted; i++) {
            currentSuggestionList[i].gameObject.SetActive(false);
        }
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// The board is rebuilt only when its initial FEN differs from the question's. The side to move
    /// comes from FEN field 1.
    /// </summary>
    private void onPgnNotationChange(BaseQuestion question) {
        AutoStopMovePlay();
        if (!Board.Instance.InitialFEN.Equals(question.fen)) {
            bool isWhiteMove = question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
            Board.Instance.SetupInitialBoard(question.fen, isWhiteMove, -1, true);
        }
    }

    /// <summary>
    /// The side-to-move field is flipped before the notation is selected in the analysis panel:
    /// "... w KQkq - 0 1" becomes "... b KQkq - 0 1". A FEN with neither " w " nor " b " passes
    /// through unchanged, and null becomes empty.
    /// </summary>
    private void onMovePlayCallback(object initialFenObj) {
        AutoStopMovePlay();
        if (gameAnalysisQuestionPanel != null && gameAnalysisQuestionPanel.gameObject.activeSelf) {
            string initialFen = initialFenObj!= null? initialFenObj.ToString(): null;
            initialFen = initialFen ?? "";

            if (initialFen.Contains(" w ")) {
                initialFen = initialFen.Replace(" w ", " b ");
            } else {
                initialFen = initialFen.Replace(" b ", " w ");
            }

            gameAnalysisQuestionPanel.SelectNotation(initialFen);
        }
    }

    /// <summary>
    /// The first row with a matching ChatID, searched among suggestions and then game-end panels,
    /// takes the response. Unknown ids are ignored.
    /// </summary>
    public void ReceivedVote (ChatVoteResponse voteResponse) {
        int count = currentSuggestionList.Count;
        for (int i = 0; i < count; i++) {
            if (currentSuggestionList[i].ChatID == voteResponse.chatId) {
                currentSuggestionList[i].OnVoteResponse(voteResponse);
                return;
            }
        }
        count = currentGameEndList.Count;
        for (int i = 0; i < count; i++) {
            if (currentGameEndList[i].ChatID == voteResponse.chatId) {
                currentGameEndList[i].OnVoteResponse(voteResponse);
                return;
            }
        }
    }

    /// <summary>
    /// Only visible rows recount their votes; hidden pool rows are skipped.
    /// </summary>
    public void TeamPlayersUpdated () {
        int count = currentSuggestionList.Count;
        for (int i = 0; i < count; i++) {
            if (currentSuggestionList[i].gameObject.activeSelf) {
                currentSuggestionList[i].RefreshVote();
            }
        }
        count = currentGameEndList.Count;
        for (int i = 0; i < count; i++) {
            if (currentGameEndList[i].gameObject.activeSelf) {
                currentGameEndList[i].RefreshVote();
            }
        }
    }

    /// <summary>
    /// When the live solutions panel is in live-answers mode it handles the stop. Otherwise each
    /// pooled suggestion row is stopped one by one.
    /// </summary>
    public void AutoStopMovePlay() {
        if (liveSolutionsPanel != null && liveSolutionsPanel.IsLiveAnswersPanel) {
            liveSolutionsPanel.AutoStopMove();
        } else {
            int count = currentSuggestionList.Count;
            for (int i = 0; i < count; i++) {
                currentSuggestionList[i].StopMovePlay();
            }
        }

        if (gameAnalysisQuestionPanel != null && gameAnalysisQuestionPanel.IsGameAnalysisQuestionPanel) {
            gameAnalysisQuestionPanel.AutoStopMove();
        }
    }
    
    public void DisableAllSuggestions() {
        int count = currentSuggestionList.Count;
        for (int i = 0; i < count; i++) {
            currentSuggestionList[i].DisableSuggestion();
        }
    }

    private void showSuggestion(GameChat gameChat) {
        getMoveSuggestion().SetData(gameChat, onMovePlayCallback);
        scrollDown(suggestionScroller);
    }

    private void showSuggestion(BaseDiscussionChat discussionChat, bool isWhiteMove) {
        getMoveSuggestion().SetData(discussionChat, isWhiteMove);
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// Returns the first inactive suggestion row, moved to the bottom, or a new clone added to the
    /// pool. The caller's SetData then fills it.
    /// </summary>
    private MoveSuggestion getMoveSuggestion () {
        MoveSuggestion suggestion = null;
        foreach (MoveSuggestion suggest in currentSuggestionList) {
            if (!suggest.gameObject.activeSelf) {
                suggestion = suggest;
                suggestion.transform.SetAsLastSibling();
                break;
            }
        }
        if(suggestion == null) {
            suggestion = Instantiate(moveSuggestion, suggestionHolder, false);
            currentSuggestionList.Add(suggestion);
        }
        return suggestion;
    }

    private void showGameEndSuggestion(GameChat gameChat) {
        GameEndSuggestionPanel chat = null;
        foreach (GameEndSuggestionPanel ch in currentGameEndList) {
            if (!ch.gameObject.activeSelf) {
                chat = ch;
                chat.transform.SetAsLastSibling();
                break;
            }
        }
        if (chat == null) {
            chat = Instantiate(endSuggestionPanel, suggestionHolder, false);
            currentGameEndList.Add(chat);
        }
        chat.SetData(gameChat);
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// Info notices are always new clones and are never pooled. This means SetSize does not resize
    /// them after creation.
    /// </summary>
    private void showGameChatInfo(GameChat gameChat) {
        GameChatInfoPanel panel = Instantiate(chatInfoPanel);
        panel.transform.SetParent(suggestionHolder, false);
        panel.gameObject.SetActive(true);
        panel.SetData(gameChat);
        scrollDown(suggestionScroller);
    }

    void showChat(BasePlayer chatOwner, string chatMessage) {
        ChatText chat = null;
        foreach (ChatText ch in currentChatList) {
            if (!ch.gameObject.activeSelf) {
                chat = ch;
                chat.transform.SetAsLastSibling();
                break;
            }
        }
        if (chat == null) {
            chat = Instantiate(chatText, chatHolder, false);
            currentChatList.Add(chat);
        }
        chat.SetChat(chatOwner, chatMessage);
        scrollDown(chatScroller);
    }

    /// <summary>
    /// Ends voting on every tracked suggestion and game-end row, then empties both pools. The old
    /// rows stay in the holder but are no longer reused, voted on or refreshed, so later
    /// suggestions start from new clones below the separator.
    /// </summary>
    void makeAMove(GameChat gameChat) {
        int count = currentGameEndList.Count;
        for (int i = 0; i < count; i++) {
            currentGameEndList[i].DisableSuggestion();
        }
        DisableAllSuggestions();
        
        currentGameEndList.Clear();
        currentSuggestionList.Clear();

        // Example: startingMoveNumber 12 with moveNotations "e4 e5" gives "13. e4" when
        // isWhiteMove is true and "12.  ...  e4" when it is false. Only the first space-separated
        // move is shown.
        int moveNumber = gameChat.startingMoveNumber;
        if (gameChat.isWhiteMove) {
            moveNumber++;
        }
        string moveName = moveNumber.ToString() + "." + (gameChat.isWhiteMove ? " " : "  ...  ") + gameChat.moveNotations.Split(' ')[0];
        MoveBreak suggestMoveBreak = Instantiate(suggestionMoveBreak);
        suggestMoveBreak.transform.SetParent(suggestionHolder, false);
        suggestMoveBreak.gameObject.SetActive(true);
        suggestMoveBreak.SetMoveName(moveName);

        scrollDown(chatScroller);
        scrollDown(suggestionScroller);
    }

    /// <summary>
    /// The scroll is deferred 0.1 s through Scene0Controller so the newly added row is laid out
    /// first. Position 0 is the bottom of a ScrollRect.
    /// </summary>
    void scrollDown (ScrollRect scroller) {
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate () {
            scroller.verticalNormalizedPosition = 0;
        });
    }
}
