/*
 * Runs the puzzle authoring screen, with a creator panel for placing pieces and a solver panel for
 * recording answer variations. BoardIsReady builds the top-right menu and both panels, and every
 * other method here relies on those fields, so it must run first. One postPuzzle request object is
 * shared by the creator, the submit path and the upload path. loadedData carries PGN input from
 * OnPGNData into the solver view, and isPuzzleSolverView tells the back button which panel is in
 * front. Finished puzzles leave either as a socket message to chosen players and groups, or
 * through an HTTP admin upload.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using Newtonsoft.Json;
using UnityEngine;

public class CreatePuzzleViewHandler : BasePuzzleViewHandler
{
    private PuzzleCreator puzzleCreator;
    private PuzzleSolver puzzleSolver;
    /// <summary>
    /// True while the solver panel is in front; OnBackButtonClicked uses it to choose between
    /// returning to the creator and leaving the scene.
    /// </summary>
    private bool isPuzzleSolverView;
    /// <summary>
    /// Holds the creator, then the solver, in the order added in BoardIsReady; the slide helpers
    /// receive the whole list plus the panel to bring forward.
    /// </summary>
    private List<Transform> viewList = new List<Transform>();
    /// <summary>
    /// Built once in the constructor and given to the creator in BoardIsReady, so the creator's
    /// edits and the solution lists set by submit and upload all land on this same instance.
    /// </summary>
    private PostPuzzle postPuzzle;
    private TopRightMenuButton topRightMenu;
    /// <summary>
    /// Holds PGN data waiting to be shown in the solver. OnPGNData sets it, showPuzzleSolverView
    /// reads it, and it is reset to null whenever the creator view is shown.
    /// </summary>
    private PGNLinkData loadedData = null;

    /// <summary>
    /// Creates the nested puzzle and the group-id and solution lists up front, so the creator never
    /// meets null collections; selectedPlayerIds is created later by onSubmitClick.
    /// </summary>
    public CreatePuzzleViewHandler() : base()
    {
        postPuzzle = new PostPuzzle();
        postPuzzle.puzzle = new Puzzle();
        postPuzzle.selectedGroupIds = new List<long>();
        postPuzzle.puzzle.actualSolutions = new List<PuzzleVariation>();
    }
    /// <summary>
    /// Turns on move recording and hides timers, and forwards each side-to-move change to the
    /// creator. It then spawns the menu on layer1 and both panels on layer2, wires their callbacks,
    /// and slides to the creator panel with animation.
    /// </summary>
    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        Board.Instance.MoveColorChangedCallback = () =>
        {
            puzzleCreator.OnWhomToPlayChanged(Board.Instance.AmIWhite);
        };
        topRightMenu = PrefabHandler.Instance.getNewPrefab<TopRightMenuButton>(layer1.transform);
        puzzleCreator = PrefabHandler.Instance.getNewPrefab<PuzzleCreator>(layer2.transform);
        puzzleSolver = PrefabHandler.Instance.getNewPrefab<PuzzleSolver>(layer2.transform);
        puzzleCreator.SetData(postPuzzle, showPuzzleSolverView, onSubmitClick);
        puzzleSolver.SetPanelSizeToBottomBG();
        puzzleSolver.SetAsPuzzleUploader();
        // The second callback slot, which SolvePuzzleViewHandler fills with its save handler, is
        // left null here; the third runs the system-puzzle upload.
        puzzleSolver.SetCallbacks(onSubmitClick, null, onUploadAsSystemPuzzle);

        viewList.Add(puzzleCreator.transform);
        viewList.Add(puzzleSolver.transform);
        showPuzzleCreatorView(true);
        GameTableController.Instance.ShowUploadGamesMenuPopup(false);
    }

    /// <summary>
    /// Splits the FEN on ValueConstants.SPACE_SPLIT_OPTION with empty parts dropped, and lays it
    /// out on the board. A non-empty error string from setupBoard stops the load and shows an error
    /// popup. Otherwise the creator gets side to move, result text, move count and a fixed "Normal"
    /// string. After a half-second delay under a busy cursor, the creator's solve action is
    /// triggered.
    /// </summary>
    public override void OnPGNData(PGNLinkData pgnData)
    {        
        string exceptionMessage = Board.Instance.setupBoard(pgnData.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true);
        // Resets to the creator panel without sliding. This also clears loadedData, which is why
        // the assignment below must come after it.
        showPuzzleCreatorView(false);
        if (exceptionMessage != null && exceptionMessage.Length > 0)
        {
            var information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            information.SetMessage("Error", exceptionMessage, "Okay");
            information.showPopup();
            return;
        }
        this.loadedData = pgnData;
        puzzleCreator.SetSolverData(loadedData.IsWhiteToPlay, loadedData.ResultText, loadedData.TotalMovesMade, "Normal");
        PopupLayer.Instance.ShowBusyCursor(1);
        Scene0Controller.Instance.CallAfterDelay(0.5f, () =>
        {
            puzzleCreator.OnSolveClick();
            PopupLayer.Instance.HideBusyCursor();
        });
    }

    /// <summary>
    /// Returns to editing: forgets any loaded PGN data, shows the top-right menu, clears the
    /// selected piece, hides the question and enables free piece placement. Landscape slides the
    /// panels vertically, portrait horizontally.
    /// </summary>
    private void showPuzzleCreatorView(bool slideAnimate)
    {
        loadedData = null;
        isPuzzleSolverView = false;
        topRightMenu.gameObject.SetActive(true);
        Board.Instance.SelectedPawn = null;
        Board.Instance.HidePuzzleQuestion();
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();

        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SlidePanelsVertically(viewList, puzzleCreator.transform, slideAnimate);
        }
        else
        {
            ViewUtils.SlidePanels(viewList, puzzleCreator.transform, slideAnimate);
        }
    }

    /// <summary>
    /// Receives the creator's current FEN fields and switches to the solver: hides the menu, turns
    /// off free movement and shows postPuzzle's question in both the solver and the board.
    /// </summary>
    private void showPuzzleSolverView(string[] currentFen)
    {
        isPuzzleSolverView = true;
        topRightMenu.gameObject.SetActive(false);
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        string freshFen = Utilities.GetFENStringFromArray(currentFen);

        puzzleSolver.SetPuzzleQuestion(postPuzzle.puzzle);
        Board.Instance.ShowPuzzleQuestion(postPuzzle.puzzle);
        // The rejoined FEN string seeds the initial position with the current AmIWhite side, and
        // the raw array then places the pieces.
        Board.Instance.SetupInitialBoard(freshFen, Board.Instance.AmIWhite, 0, true);
        Board.Instance.setupBoard(currentFen, true);

        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SlidePanelsVertically(viewList, puzzleSolver.transform, true);
        }
        else
        {
            ViewUtils.SlidePanels(viewList, puzzleSolver.transform, true);
        }

        // Only PGN-loaded data that has course answers is replayed into the solver; a puzzle built
        // by hand reaches here with loadedData null.
        if (loadedData != null && loadedData.CourseAnswers.Count > 0)
        {
            puzzleSolver.SetSavedData(loadedData.CourseAnswers, 2, freshFen);
        }
    }

    /// <summary>
    /// Board move recordings are passed straight to the solver panel.
    /// </summary>
    public override void RecordMove(List<string[]> recordList)
    {
        puzzleSolver.RecordMove(recordList);
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    public override void OnTopRightMenuClick()
    {
        GameTableController.Instance.ShowUploadGamesMenuPopup(false);
    }

    /// <summary>
    /// In the solver, back resets the board with an empty FEN array and returns to the creator. If
    /// variations exist, it first asks for confirmation because they will be cleared. In the
    /// creator, back leaves for the puzzle list on the MyPuzzles tab.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        if (isPuzzleSolverView)
        {
            if (puzzleSolver.HasAnyVariation)
            {
                ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
                confirmationPopup.SetMessage("Confirm?", "You will lose all the variations.\nAre you sure you want to go back?");
                confirmationPopup.SetCallback(() =>
                {
                    puzzleSolver.ClearAllVariations();
                    Board.Instance.setupBoard(new string[] { });
                    showPuzzleCreatorView(true);
                    confirmationPopup.hidePopup();
                }, confirmationPopup.hidePopup);
                confirmationPopup.showPopup();
            }
            else
            {
                Board.Instance.setupBoard(new string[] { });
                showPuzzleCreatorView(true);
            }
        }
        else
        {
            Dictionary<string, object> uploadGameData = new Dictionary<string, object>();
            uploadGameData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
            Scene0Controller.SwitchScene(SwitchScene.PuzzleListPopup, uploadGameData);
        }
    }

    /// <summary>
    /// Stores the solver's variations as the answer and replaces both recipient lists, so a
    /// repeated submit carries no old ids. It then opens the participant picker.
    /// </summary>
    private void onSubmitClick(object puzzleVariationList)
    {
        postPuzzle.puzzle.actualSolutions = (List<PuzzleVariation>)puzzleVariationList;
        postPuzzle.selectedGroupIds = new List<long>();
        postPuzzle.selectedPlayerIds = new List<long>();
        var puzzleParticipantsSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsSelectionPopup>(PopupLayer.Instance.Layer2);
        // Each returned row adds a player id if it has a player, otherwise a group id if it has a
        // group; rows with neither are skipped. The institution is then stamped, the puzzle sent,
        // and the solver told of success right after SendMessage returns.
        puzzleParticipantsSelectionPopup.SetData((object returnData) =>
        {
            List<GroupSelectionRowData> selectedGroupRowDataList = (List<GroupSelectionRowData>)returnData;
            int count = selectedGroupRowDataList.Count;
            for (int i = 0; i < count; i++)
            {
                if (selectedGroupRowDataList[i].basePlayer != null)
                {
                    postPuzzle.selectedPlayerIds.Add(selectedGroupRowDataList[i].basePlayer.playerId);
                }
                else if (selectedGroupRowDataList[i].chatGroup != null)
                {
                    postPuzzle.selectedGroupIds.Add(selectedGroupRowDataList[i].chatGroup.groupId);
                }
            }
            postPuzzle.puzzle.institutionId = GlobalData.Instance.CurrentInstitutionID;
            MessageHandler.Instance.SendMessage(postPuzzle, true);
            puzzleSolver.OnSuccessfullAnswerSubmit();
        });
        puzzleParticipantsSelectionPopup.showPopup();
    }

    /// <summary>
    /// Uploads through an HTTP admin endpoint instead of the socket message, under a busy cursor
    /// that is hidden in the reply callback after either popup.
    /// </summary>
    private void onUploadAsSystemPuzzle(object puzzleVariationList)
    {
        PopupLayer.Instance.ShowBusyCursor(1);
        postPuzzle.puzzle.actualSolutions = (List<PuzzleVariation>)puzzleVariationList;

        List<Dictionary<string, string>> solutions = new List<Dictionary<string, string>>();
        var variationCount = postPuzzle.puzzle.actualSolutions.Count;
        // Each variation becomes a string dictionary of name, move names and notations; two
        // variations give a two-element JSON array in the "solutions" field.
        for (int i = 0; i < variationCount; i++)
        {
            Dictionary<string, string> newVarData = new Dictionary<string, string>();
            newVarData.Add("variationName", postPuzzle.puzzle.actualSolutions[i].variationName);
            newVarData.Add("moveNames", postPuzzle.puzzle.actualSolutions[i].moveNames);
            newVarData.Add("moveNotations", postPuzzle.puzzle.actualSolutions[i].moveNotations);
            solutions.Add(newVarData);
        }

        Dictionary<string, object> sendStr = new Dictionary<string, object>();
        sendStr.Add("fen", postPuzzle.puzzle.fen);
        sendStr.Add("moveCount", postPuzzle.puzzle.moveCount);
        sendStr.Add("result", postPuzzle.puzzle.result);
        sendStr.Add("isWhiteToPlay", postPuzzle.puzzle.isWhiteToPlay);
        sendStr.Add("difficulty", postPuzzle.puzzle.difficulty);
        sendStr.Add("solutions", JsonConvert.SerializeObject(solutions));
        HTTPCall.Instance.MakeHTTPCall(sendStr, "http://203.0.113.22:9090/admin-module/savePuzzle", (returnData) =>
        {
            // Any non-empty reply is treated as an error and shown with the reply text; a null or
            // empty reply means success.
            if (returnData != null && !string.IsNullOrEmpty(returnData.ToString()))
            {
                var information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                information.SetMessage("Failure", "Couldn't upload the puzzle. Send this screenshot to support@evtefen.com !!\n" + returnData, "Okay");
                information.showPopup();
            }
            else
            {
                InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                information.SetMessage("Success", "Puzzle uploaded successfully.\nYou can upload another puzzle.", "Okay");
                // Confirming the success popup clears variations and pieces and returns to the
                // creator, ready for another puzzle.
                information.SetCallback(() =>
                {
                    puzzleSolver.ClearAllVariations();
                    Board.Instance.clearAllPawns();
                    showPuzzleCreatorView(true);
                    information.hidePopup();
                }, null);
                information.showPopup();
            }
            PopupLayer.Instance.HideBusyCursor();
        });
    }
}
