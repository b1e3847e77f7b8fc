/*
 * Shows an answered course question for discussion, using the DiscussCourseQuestionResponse stored
 * under "DiscussCourse" in the scene load data. It sets up the board (position, arrows, selected
 * squares, solve status, or a video for full-screen video questions). It also sets up the chat
 * panel according to the question type, and lists the batches the question is shared with.
 * Outgoing chat and move suggestions are tagged with the question ID, and incoming discussion chat
 * for any other question is ignored. Prev/next navigation opens the neighbouring question's
 * discussion if it was solved, or its solve view if not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using Messages;
using UnityEngine;
using TMPro;
using static CommonLib.CommonUtils;
using static Messages.MessageDataConstants;
using static ViewUtils;
using static GameConstants;

public class DiscussCourseViewHandler : TeamGameViewHandler
{
    /// <summary>
    /// Reloaded from the scene load data on every setupCourseData call.
    /// </summary>
    private DiscussCourseQuestionResponse courseResponse;
    /// <summary>
    /// Computed once from the question, then passed to the board, chat panel and participants
    /// popup.
    /// </summary>
    private PuzzleRatingCalculation puzzleRatingCalculation;
    /// <summary>
    /// Makes the rating calculation and the participant sort run only once, although
    /// setupCourseData can be called twice.
    /// </summary>
    private bool hasSetupData;
    /// <summary>
    /// Taken from the second FEN field, and defaults to true when the FEN has only one field.
    /// </summary>
    private bool isWhiteToPlay;
    private string[] currentFen;
    /// <summary>
    /// Rebuilt on each CreateOtherPeripherals call from the groups the question is shared with.
    /// </summary>
    private List<ChatGroup> assignedChatGroupList = new List<ChatGroup>();

    /// <summary>
    /// Stays null until onBatchChange sets it from the chat panel or the participants popup.
    /// </summary>
    private ChatGroup selectedBatch;

    public override void CreateBoardView()
    {
        base.CreateBoardView();
        // The board is drawn at 1.5x scale in landscape.
        Board.Instance.SetScale(GlobalData.Instance.IsLandscape ? 1.5f : 1f);
    }

    public override void CreateNotationsView()
    {
    }

    public override void CreateOtherPeripherals()
    {
        // Loaded here as well, because this method reads courseResponse and cannot rely on
        // BoardIsReady having run first.
        setupCourseData();
        assignedChatGroupList.Clear();
        
        // Only groups that are not single-user groups in the current institution are fetched; a
        // null result leaves the batch list empty.
        List<ChatGroup> groupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);
        if(groupList != null){
            foreach(ChatGroup each in groupList){
                // A group is kept only if its ID is in the question's sharedBatches.
                if(courseResponse.question.sharedBatches.Contains(each.groupId)){
                    assignedChatGroupList.Add(each);
                }
            }
        }
        
        bool isFullscreenVideoEquestrian = courseResponse.question.type == (int)CourseQuestionType.FullScreenVideoEquestrian;
        bool isTheory = courseResponse.question.type == (int)CourseQuestionType.Theory;

        // Full-screen video questions skip the base peripherals and all chat panel setup, but
        // still get the participants button and the chat history.
        if(!isFullscreenVideoEquestrian)
        {
            base.CreateOtherPeripherals();
            bool isGame = courseResponse.question.type == (int)CourseQuestionType.Game;
            GameQuestionType gameQuestionType = (GameQuestionType)courseResponse.question.puzzleResult;
            if(isTheory)
            {
                GenericCallback prevCallback = null, nextCallback = null;
                // For theory questions, prev/next buttons in the chat panel appear only when the
                // first answer's invalidMoveNo is positive, and each one only when its neighbour
                // ID is positive. This assumes answerList has at least one entry.
                if(courseResponse.question.answerList[0].invalidMoveNo > 0){
                    if(courseResponse.prevQuesID > 0){
                        prevCallback = new GenericCallback(onPrevClick);
                    }
                    if(courseResponse.nextQuesID > 0){
                        nextCallback = new GenericCallback(onNextClick);
                    }
                }
                TeamGameChat.Instance.SetCourseTheoryView(courseResponse.question, prevCallback, nextCallback);
            }
            else if(isGame && gameQuestionType == GameQuestionType.Learn)
            {
                TeamGameChat.Instance.UpdateGameLearnSolutions(courseResponse.question, puzzleRatingCalculation);
            }
            else if(isGame && gameQuestionType == GameQuestionType.Analyze)
            {
                // Holds the base variation names already handled, so each base name is handled
                // only once.
                List<string> variationNames = new List<string>();
                string whiteToPlay = " w ", blackToPlay = " b ";
                foreach (CourseAnswerVariation eachVariation in courseResponse.question.answerList)
                {
                    // The base name is the text before the first "-", trimmed. For example, "Main
                    // - 2" gives "Main", and a name with no dash is used whole.
                    string fullVariationName = eachVariation.variationName.Contains("-") ? eachVariation.variationName.Substring(0, eachVariation.variationName.IndexOf("-")).Trim() : eachVariation.variationName;
                    if (!variationNames.Contains(fullVariationName))
                    {
                        variationNames.Add(fullVariationName);
                        foreach(SubmittedCourseAnswer each in courseResponse.submittedAnswers)
                        {
                            string submittedVariationFullName = each.answer.variationName.Contains("-") ? each.answer.variationName.Substring(0, each.answer.variationName.IndexOf("-")).Trim() : each.answer.variationName;
                            if (fullVariationName.Equals(submittedVariationFullName))
                            {
                                // Every submitted answer with the same base name gets this
                                // variation's initial FEN with the side to move swapped: " w "
                                // becomes " b ", otherwise " b " becomes " w ". Only the first
                                // variation for each base name sets it.
                                each.answer.initialFen = eachVariation.initialFen.Contains(whiteToPlay) ? eachVariation.initialFen.Replace(whiteToPlay, blackToPlay) : eachVariation.initialFen.Replace(blackToPlay, whiteToPlay);
                            }
                        }
                    }
                }
                TeamGameChat.Instance.UpdateGameAnalyzeCourseSolutions(courseResponse.submittedAnswers, courseResponse.question, puzzleRatingCalculation);
            }else
            {
                // All remaining question types show the submitted answers from the side to move in
                // the question's FEN.
                TeamGameChat.Instance.UpdateCourseSolutions(courseResponse.submittedAnswers, isWhiteToPlay, puzzleRatingCalculation);
            }
            // The two flags say whether this is theory with a positive invalidMoveNo and whether
            // it is a game analysis. The batch callback is onBatchChange.
            TeamGameChat.Instance.UpdateDiscussCourseBatches(assignedChatGroupList, isTheory && courseResponse.question.answerList[0].invalidMoveNo > 0, isGame && gameQuestionType == GameQuestionType.Analyze, onBatchChange);
        }

        ParticipantsButton button = PrefabHandler.Instance.getNewPrefab<ParticipantsButton>(layer1.transform);
        // The participants button is moved to the top right only in landscape, and only for
        // full-screen video or theory with a positive invalidMoveNo.
        if(isFullscreenVideoEquestrian || (isTheory && courseResponse.question.answerList[0].invalidMoveNo > 0))
        {
            if(GlobalData.Instance.IsLandscape){
                button.SetButtonAtTopRight();
            }
        }
        OnCourseChatList(courseResponse.chatList);
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        setupCourseData();
        setupBoard();
    }

    private void setupCourseData()
    {
        courseResponse = (DiscussCourseQuestionResponse)sceneLoadData["DiscussCourse"];
        // Splitting on spaces with empty entries removed turns "... w - - 0 1" into the board
        // field, then "w", and so on.
        currentFen = courseResponse.question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        isWhiteToPlay = currentFen.Length > 1 ? "w".Equals(currentFen[1]) : true;
        if (!hasSetupData)
        {
            puzzleRatingCalculation = Utilities.GetPuzzleRatingCalculation(courseResponse.question);
            sortPlayerData();
            hasSetupData = true;
        }
    }

    private void setupBoard()
    {
        CourseQuestion question = courseResponse.question;
        Board.Instance.HideBothTimers();
        // The title is prefixed with the question's index, for example "3: Title".
        Board.Instance.ShowQuestionAndHint(question.questionItem.indexValue + ": " + question.title, question.hint);
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        int numberOfParticipants = courseResponse.participants.Count;
        bool isParticipant = false;
        // The current player's first matching participant entry sets the board's solve status; if
        // there is no match, the question-owner label is shown later.
        for (int i = 0; i < numberOfParticipants; i++)
        {
            if (courseResponse.participants[i].playerId == PlayerInfo.Instance.playerId)
            {
                isParticipant = true;
                Board.Instance.SetSolveStatus(courseResponse.participants[i], puzzleRatingCalculation, (CourseQuestionType)courseResponse.question.type);
                break;
            }
        }
        bool isFullscreenVideo = courseResponse.question.type == (int)CourseQuestionType.FullScreenVideoEquestrian;
        if (isFullscreenVideo)
        {
            GameTableController.Instance.SetSingleFullScreenBG();
            Board.Instance.SetBoardPosition(0, 0);
            // The first answer's moveNames are passed to the video holder.
            Board.Instance.SetVideoHolder(courseResponse.question.answerList[0].moveNames, true, false);
        }
        else
        {
            // The board position is set up only when the FEN is present and non-empty.
            if (question.fen != null && question.fen.Length > 0)
            {
                Board.Instance.SetupInitialBoard(question.fen, isWhiteToPlay, 0, true);
                Board.Instance.setupBoard(currentFen);
            }
            Board.Instance.EnableMarkSquaresButton = false;
            Board.Instance.RotateBoard = question.rotateBoard;
            Board.Instance.AlwaysDisableBoard = question.type < (int)CourseQuestionType.Exchange; // client should not be able to play on the board.
            Board.Instance.DisabledBoardAlpha(0);
            // Square selection, marked squares and arrows are applied after a 0.1-second delay,
            // with square selection turned off first.
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate {
                Board.Instance.IsBoardSquareSelection = false;
                Board.Instance.SelectSquares(question.courseSelectedSquare);
                Board.Instance.DrawArrows(question.arrowList);
            });

            if (courseResponse.question.type == (int)CourseQuestionType.Identification)
            {
                Board.Instance.SetIdentifyChessmen(courseResponse.question.answerList[0].moveNotations);
            }
            if (!isParticipant)
            {
                Board.Instance.ShowMeAsPuzzleOwner("Question Owner");
            }
        }
        // The buttons are enabled only when the neighbour ID is positive, but the callbacks are
        // assigned either way.
        Board.Instance.EnablePrevButton = courseResponse.prevQuesID > 0;
        Board.Instance.EnableNextButton = courseResponse.nextQuesID > 0;
        Board.Instance.PrevClickCallback = new GenericCallback(onPrevClick);
        Board.Instance.NextClickCallback = new GenericCallback(onNextClick);
    }

    private void onPrevClick()
    {
        // A solved neighbour opens its discussion within the same file, and an unsolved one opens
        // the solve view instead.
        if(courseResponse.prevQuesSolved){
            BaseController.Instance.SendDiscussCourseAnswerRequest(courseResponse.prevQuesID, courseResponse.fileID);
        }
        else{
            BaseController.Instance.SendSolveCourseQuestionRequest(courseResponse.prevQuesID);
        }
    }

    private void onNextClick()
    {
        if(courseResponse.nextQuesSolved){
            BaseController.Instance.SendDiscussCourseAnswerRequest(courseResponse.nextQuesID, courseResponse.fileID);
        }
        else{
            BaseController.Instance.SendSolveCourseQuestionRequest(courseResponse.nextQuesID);
        }
    }

    public override List<CourseAnswerVariation> GetCorrectAnswerList()
    {
        return courseResponse.question.answerList;
    }

    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        // Only the move names and notations are sent, wrapped as a variation reply to the chat
        // with ID replyChatId.
        CourseAnswerVariation courseAnswerVariation = new CourseAnswerVariation();
        courseAnswerVariation.moveNames = moveNames;
        courseAnswerVariation.moveNotations = moveNotations;

        SendCourseChatVariation sendCourseChatVariation = new SendCourseChatVariation();
        sendCourseChatVariation.qID = courseResponse.question.questionItem.qID;
        sendCourseChatVariation.variation = courseAnswerVariation;
        sendCourseChatVariation.replyChatId = replyChatId;
        MessageHandler.Instance.SendMessage(sendCourseChatVariation);
    }

    public override void OnSendGameChat(string message, long chatTeamID)
    {
        // Chat is tied to the question ID and sent as a top-level message with replyChatId 0;
        // chatTeamID does not affect the message.
        SendCourseChat sendCourseChat = new SendCourseChat();
        sendCourseChat.qID = courseResponse.question.questionItem.qID;
        sendCourseChat.chatMessage = message;
        sendCourseChat.replyChatId = 0;
        MessageHandler.Instance.SendMessage(sendCourseChat);
    }

    public override void OnDiscussionChat(BaseDiscussionChat discussionChat)
    {
        // Chat whose source is not the current question's qID is ignored.
        if (discussionChat.sourceID == courseResponse.question.questionItem.qID)
        {
            base.OnDiscussionChat(discussionChat);
            TeamGameChat.Instance.ReceivedDiscussionChat(discussionChat, isWhiteToPlay);
        }
    }

    public override void CreatePlayers()
    {
    }

    public override void ShowPuzzleParticipantsPopup()
    {
        CourseQuestionType questionType = (CourseQuestionType)courseResponse.question.type;
        // A game question counts as an assessment when its puzzleResult is Assess.
        bool isGameAssessment = (questionType == CourseQuestionType.Game) && (courseResponse.question.puzzleResult == (int)GameQuestionType.Assess);
        PuzzleParticipantsPopup puzzleParticipantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        puzzleParticipantsPopup.SlidePopup(ParticipantsPopupSlidePos.slideLeft);
        puzzleParticipantsPopup.showPopup(0);
        // The popup gets the current batch and the batch list, and its batch changes come back
        // through onBatchChange.
        puzzleParticipantsPopup.SetData(courseResponse.participants, puzzleRatingCalculation, questionType, isGameAssessment, selectedBatch, assignedChatGroupList, new GenericCallbackWithData(onBatchChange), PuzzleParticipantsPopup.PuzzleParticipantsPopupState.None);
    }

    private void onBatchChange(object newSelection)
    {
        // The chat panel and an open participants popup are both refreshed with the new batch; the
        // popup also gets the question's ideal solve time.
        selectedBatch = (ChatGroup)newSelection;
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.OnBatchChange(selectedBatch);
        }
        if (PrefabHandler.Instance.IsOpen<PuzzleParticipantsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(null).RefreshCourseListView(selectedBatch, courseResponse.question.idealTimeToSolve);
        }
    }

    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> newLoadData = new Dictionary<string, object>();
        // The file ID for scene 3 comes from the question item, not from the response's fileID.
        newLoadData.Add("CourseListPopup", courseResponse.question.questionItem.fileID);
        Scene0Controller.SwitchScene(3, newLoadData);
    }

    private void sortPlayerData()
    {
        // Participants are sorted in place with SortSolvePlayer, and only once because of
        // hasSetupData.
        courseResponse.participants.Sort(delegate (PlayerCourse p1, PlayerCourse p2)
        {
            return SortSolvePlayer(p1, p2);
        });
    }
}
