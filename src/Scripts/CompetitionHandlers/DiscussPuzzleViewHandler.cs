/*
 * Runs the discussion screen for a posted puzzle. The "DiscussPuzzle" entry of the scene load data
 * supplies the puzzle, its participants and submitted variations, which fill the team chat, the
 * board and the participants popup. Both CreateOtherPeripherals and BoardIsReady call
 * setupPuzzleData, and it must run before either uses puzzleResponse. Chats and move suggestions
 * are sent tagged with this puzzle's id. Incoming chats and submissions for other puzzles are
 * ignored, and a new submission for this one requests the discussion data again.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using Newtonsoft.Json;
using UnityEngine;

public class DiscussPuzzleViewHandler : TeamGameViewHandler
{
    private Puzzle puzzleQuestion;
    private DiscussPuzzleResponse puzzleResponse;
    /// <summary>
    /// Holds the rating entry whose difficultyLevel matches the puzzle's difficulty. It stays null
    /// when no entry matches and is passed as it is to the chat, the board and the popup.
    /// </summary>
    private PuzzleRatingCalculation puzzleRatingCalculation;
    /// <summary>
    /// Set after the first setupPuzzleData run, so the cast, rating lookup and sort happen once,
    /// whichever entry point comes first.
    /// </summary>
    private bool hasSetupData = false;
    public override void CreateNotationsView()
    {

    }
    public override void CreateOtherPeripherals()
    {
        base.CreateOtherPeripherals();
        setupPuzzleData();
        TeamGameChat.Instance.UpdatePuzzleSolutions(puzzleResponse.submittedVariations, puzzleResponse.puzzleLink.puzzle.isWhiteToPlay, puzzleRatingCalculation);
        PrefabHandler.Instance.getNewPrefab<ParticipantsButton>(layer1.transform);
    }
    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        setupPuzzleData();
        setupBoard();
    }

    private void setupPuzzleData()
    {
        if (hasSetupData == false)
        {
            puzzleResponse = (DiscussPuzzleResponse)sceneLoadData["DiscussPuzzle"];
            puzzleQuestion = puzzleResponse.puzzleLink.puzzle;
            ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
            int ratingCount = abFeatures.puzzleRating.Count;
            // The first matching difficulty level wins; the loop stops there.
            for (int i = 0; i < ratingCount; i++)
            {
                if (abFeatures.puzzleRating[i].difficultyLevel == puzzleQuestion.difficulty)
                {
                    puzzleRatingCalculation = abFeatures.puzzleRating[i];
                    break;
                }
            }
            sortPlayerData();
            hasSetupData = true;
        }
    }

    private void setupBoard()
    {
        // Here the FEN is split on single spaces only, before the question and starting position
        // are shown.
        string[] fen = puzzleQuestion.fen.Split(' ');
        Board.Instance.ShowPuzzleQuestion(puzzleQuestion);
        Board.Instance.SetupInitialBoard(puzzleQuestion.fen, puzzleQuestion.isWhiteToPlay);
        Board.Instance.setupBoard(fen, true);

        // A current player found among the participants sees their own solve status. Otherwise the
        // board labels them as the question owner.
        int participantCount = puzzleResponse.participants.Count;
        bool hasFoundPlayer = false;
        for (int i = 0; i < participantCount; i++)
        {
            if (puzzleResponse.participants[i].playerId == PlayerInfo.Instance.playerId)
            {
                hasFoundPlayer = true;
                Board.Instance.SetSolveStatus(puzzleResponse.participants[i], puzzleRatingCalculation, MessageDataConstants.CourseQuestionType.None);
                break;
            }
        }
        if (hasFoundPlayer == false)
        {
            Board.Instance.ShowMeAsPuzzleOwner("Question Owner");
        }
    }

    /// <summary>
    /// Wraps the suggested move names and notations in a variation, tagged with this puzzle's id
    /// and the given reply chat id.
    /// </summary>
    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        PuzzleVariation puzzleVariation = new PuzzleVariation();
        puzzleVariation.moveNames = moveNames;
        puzzleVariation.moveNotations = moveNotations;
        SendPuzzleChatVariation variationChat = new SendPuzzleChatVariation();
        variationChat.puzzleId = puzzleQuestion.puzzleId;
        variationChat.variation = puzzleVariation;
        variationChat.replyChatId = replyChatId;
        MessageHandler.Instance.SendMessage(variationChat, true);
    }

    /// <summary>
    /// Sends a chat with reply id 0, tied to this puzzle's id.
    /// </summary>
    public override void OnSendGameChat(string message, long chatTeamID)
    {
        SendPuzzleChat sendPuzzleChat = new SendPuzzleChat();
        sendPuzzleChat.puzzleId = puzzleQuestion.puzzleId;
        sendPuzzleChat.chatMessage = message;
        sendPuzzleChat.replyChatId = 0;
        MessageHandler.Instance.SendMessage(sendPuzzleChat, true);
    }

    /// <summary>
    /// Chats for other puzzles are dropped. Matching ones go to the base handling and to the team
    /// chat along with the side to move.
    /// </summary>
    public override void OnDiscussionChat(BaseDiscussionChat discussionChat)
    {
        if (discussionChat.sourceID == puzzleQuestion.puzzleId)
        {
            base.OnDiscussionChat(discussionChat);
            TeamGameChat.Instance.ReceivedDiscussionChat(discussionChat, puzzleQuestion.isWhiteToPlay);
        }
    }

    public override void CreatePlayers()
    {
    }

    /// <summary>
    /// Replaces the participant list and re-sorts it. The popup is refreshed only if it is already
    /// open.
    /// </summary>
    public override void OnPuzzleParticipants(PuzzleParticipants participants)
    {
        puzzleResponse.participants = participants.participants;
        sortPlayerData();
        if (PrefabHandler.Instance.IsOpen<PuzzleParticipantsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>().SetData(puzzleResponse.participants, puzzleRatingCalculation);
        }
    }

    /// <summary>
    /// Only a submission for this puzzle triggers a fresh discussion request through
    /// BaseController.
    /// </summary>
    public override void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission)
    {
        if (puzzleSubmission.puzzleId == puzzleQuestion.puzzleId)
        {
            BaseController.Instance.SendPuzzleDiscussRequest(puzzleQuestion.puzzleId);
        }
    }

    public override void ShowPuzzleParticipantsPopup()
    {
        var participantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        participantsPopup.SlidePopup(2);
        participantsPopup.showPopup();
        participantsPopup.SetData(puzzleResponse.participants, puzzleRatingCalculation);
    }

    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> uploadGameData = new Dictionary<string, object>();
        uploadGameData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
        Scene0Controller.SwitchScene(SwitchScene.PuzzleListPopup, uploadGameData);
    }

    /// <summary>
    /// Asks for confirmation; confirming sends an end-discussion request for this puzzle.
    /// </summary>
    public override void RequestPuzzleDiscussionEnd()
    {
        var confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Confirm?", "End Discussion?");
        confirmationPopup.SetCallback(() =>
        {
            EndDiscussionRequest endDiscussionRequest = new EndDiscussionRequest();
            endDiscussionRequest.puzzleId = puzzleQuestion.puzzleId;
            MessageHandler.Instance.SendMessage(endDiscussionRequest, true);
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    /// <summary>
    /// Sorts in place with ViewUtils.SortSolvePlayer, so every holder of this list sees the new
    /// order.
    /// </summary>
    private void sortPlayerData()
    {
        puzzleResponse.participants.Sort(ViewUtils.SortSolvePlayer);
    }
}
