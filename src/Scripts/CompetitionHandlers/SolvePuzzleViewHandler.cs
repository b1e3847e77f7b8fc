/*
 * Lets a player solve a received puzzle. BoardIsReady reads the "PuzzleStart" response from the
 * scene load data, looks up the puzzle in GameData and builds the solver panel. It sets up the
 * board only when the puzzle is found. Board moves go to the solver, validation replies set its
 * answer state, and save and submit send the same request with different submitType values.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SolvePuzzleViewHandler : BasePuzzleViewHandler
{
    private PuzzleSolver puzzleSolver;
    private Puzzle puzzleQuestion;
    private SolvePuzzleResponse puzzleResponse;
    /// <summary>
    /// Set when the solver deletes moves, so the next validation reply skips the board's best-move
    /// handling. That reply or a newly recorded move clears it.
    /// </summary>
    private bool validatedDueToDelete;

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        puzzleResponse = (SolvePuzzleResponse)sceneLoadData["PuzzleStart"];
        puzzleQuestion = GameData.Instance.GetPuzzle(puzzleResponse.puzzleId);
        puzzleSolver = PrefabHandler.Instance.getNewPrefab<PuzzleSolver>(layer2.transform);
        puzzleSolver.SetAsPuzzleSolver();
        puzzleSolver.SetPuzzleQuestion(puzzleQuestion);
        puzzleSolver.SetPanelSizeToBottomBG();
        // With no puzzle found, the solver panel exists but the board, callbacks and timer are
        // never set up.
        if (puzzleQuestion != null)
        {
            setupPuzzleSolverView();
        }
    }

    private void setupPuzzleSolverView()
    {
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        string[] fen = puzzleQuestion.fen.Split(' ');
        Board.Instance.ShowPuzzleQuestion(puzzleQuestion);
        Board.Instance.SetupInitialBoard(puzzleQuestion.fen, puzzleQuestion.isWhiteToPlay);
        Board.Instance.setupBoard(fen, true);

        PuzzleLink puzzleLink = GameData.Instance.GetPuzzleLink(puzzleQuestion.puzzleId);

        // Restores the player's saved variations and the link status, then wires the submit and
        // save handlers.
        puzzleSolver.SetSavedData(puzzleResponse.variations, puzzleLink.status);
        puzzleSolver.SetCallbacks(onSubmitClick, onSaveClick);
        puzzleSolver.OnDeleteMovesCallback = () =>
        {
            validatedDueToDelete = true;
        };
        // Measures the milliseconds since GameData's PuzzleReceivedTime as ticks divided by
        // TicksPerMillisecond (10,000); 2.5 s is 25,000,000 ticks, or 2500 ms. The timer gets the
        // server's elapsed time, this local delay, and elapsed plus expiry as the limit.
        long timeReceived = (DateTime.Now.Subtract(GameData.Instance.PuzzleReceivedTime).Ticks) / TimeSpan.TicksPerMillisecond;
        Board.Instance.ShowTimeElapsed(puzzleLink.timeElapsed, timeReceived, puzzleLink.timeElapsed + puzzleLink.expiryTime);
    }

    /// <summary>
    /// isValid and the end of waiting are applied on every reply; only the board's best-move
    /// display depends on the delete flag.
    /// </summary>
    public override void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse)
    {
        if (!validatedDueToDelete)
        {
            Board.Instance.ValidateMoveResponse(moveResponse.bestMove, true, true);
        }
        validatedDueToDelete = false;
        puzzleSolver.IsValidAnswer = moveResponse.isValid;
        puzzleSolver.WaitingForValidateResponse = false;
    }

    public override void RecordMove(List<string[]> recordList)
    {
        validatedDueToDelete = false;
        puzzleSolver.RecordMove(recordList, true);
    }

    public override void AutoCallRemoveLastMove()
    {
        puzzleSolver.AutoCallRemoveLastMove();
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    private void onSaveClick(object puzzleVariationList)
    {
        sendPuzzleSubmitRequest(MessageDataConstants.PuzzleVariationSubmitType.Save, (List<PuzzleVariation>)puzzleVariationList);
    }

    private void onSubmitClick(object puzzleVariationList)
    {
        sendPuzzleSubmitRequest(MessageDataConstants.PuzzleVariationSubmitType.Submit, (List<PuzzleVariation>)puzzleVariationList);

    }

    /// <summary>
    /// Shared by save and submit. submitType goes as its integer value, and the solver is told of
    /// success right after the send.
    /// </summary>
    private void sendPuzzleSubmitRequest(MessageDataConstants.PuzzleVariationSubmitType submitType, List<PuzzleVariation> puzzleVariations)
    {
        PuzzleVariationSubmitRequest puzzleVariationSubmit = new PuzzleVariationSubmitRequest();
        puzzleVariationSubmit.puzzleId = puzzleQuestion.puzzleId;
        puzzleVariationSubmit.solutions = puzzleVariations;
        puzzleVariationSubmit.submitType = (int)submitType;

        MessageHandler.Instance.SendMessage(puzzleVariationSubmit, true);
        puzzleSolver.OnSuccessfullAnswerSubmit();
    }

    public override MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get
        {
            return MessageDataConstants.CourseQuestionType.Puzzle;
        }
    }

    /// <summary>
    /// Asks for confirmation only when the solver reports unsaved variations; both paths go to the
    /// MyPuzzles list.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        if (puzzleSolver.HasAnyUnsavedVariation)
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            confirmationPopup.SetMessage("Confirm?", "You will lose all the unsaved variations.\nAre you sure you want to go back?");
            confirmationPopup.SetCallback(() =>
            {
                Dictionary<string, object> uploadGameData = new Dictionary<string, object>();
                uploadGameData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
                Scene0Controller.SwitchScene(SwitchScene.PuzzleListPopup, uploadGameData);
                confirmationPopup.hidePopup();
            }, confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
        else
        {
            Dictionary<string, object> uploadGameData = new Dictionary<string, object>();
            uploadGameData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
            Scene0Controller.SwitchScene(SwitchScene.PuzzleListPopup, uploadGameData);
        }
    }
}
