/*
 * Builds a game-type question in two modes. In edit mode the author places pieces freely. In play
 * mode, moves made on the board go into pgnHolder as analysis moves, and the author toggles the
 * Learn, Practice and Analyze types through their selection backgrounds. The mode shows only
 * through which buttons are active, and ValidateInputs reads addGameMoveButton to tell whether the
 * author is still editing. Awake calls ClearQuestion, so a fresh question starts in edit mode.
 * AddPGNData writes the chosen type, the board's initial FEN and the moves into the outgoing data.
 */
using static CommonLib.CommonUtils;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameQuestionWindow : BaseQuestionWindow
{
    [SerializeField]
    private GameObject learnButton;
    [SerializeField]
    private GameObject learnSelectedBG;
    [SerializeField]
    private GameObject analyzeButton;
    [SerializeField]
    private GameObject analyzeSelectedBG;
    [SerializeField]
    private GameObject practiceButton;
    [SerializeField]
    private GameObject practiceSelectedBG;
    [SerializeField]
    private GameObject editBoardButton;
    [SerializeField]
    private GameObject addGameMoveButton;
    [SerializeField]
    private PGNHolder pgnHolder;

    /// <summary>
    /// Holds the moves being authored. SetPGNData binds pgnHolder to this same instance, and once
    /// it exists ClearQuestion clears it in place rather than replacing it.
    /// </summary>
    private PGNLinkData questionData;

    private void Awake()
    {
        ClearQuestion();
    }

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.IsAnalysis = true;
        Board.Instance.IsRecording = false;
        // pgnHolder is enabled again half a second after the board is set up, not straight away.
        Scene0Controller.Instance.CallAfterDelay(0.5f, delegate
        {
            pgnHolder.DisablePGNHolder = false;
        });
    }

    public override void RecordMove(List<string[]> moveList)
    {
        // Board moves go to pgnHolder as analysis moves instead of being recorded by the board,
        // which is why SetBoard turns IsRecording off.
        pgnHolder.AddAnalysisMove(moveList);
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);
        this.questionData = questionData;
        // Switches to play mode using whatever position the board holds after the base load, so
        // that position becomes the start of the game.
        OnStartGameClick(false);
        pgnHolder.SetPGNData(this.questionData, false, PGNHolder.SelectionType.SelectLast);
        // Only the single stored GameLearnType is shown as selected, since AddPGNData stores one
        // type even when several were selected.
        learnSelectedBG.SetActive(this.questionData.GameLearnType == MessageDataConstants.GameQuestionType.Learn);
        analyzeSelectedBG.SetActive(this.questionData.GameLearnType == MessageDataConstants.GameQuestionType.Analyze);
        practiceSelectedBG.SetActive(this.questionData.GameLearnType == MessageDataConstants.GameQuestionType.Practice);
    }

    public override string ValidateInputs()
    {
        // Returns the message of the first failing check in this order, or an empty string when
        // all checks pass; the variations check applies only when Analyze is selected.
        string text = "";
        if (addGameMoveButton.activeSelf)
        {
            text = "Please add a Game to save the question.";
        }
        else if (!learnSelectedBG.activeSelf && !practiceSelectedBG.activeSelf && !analyzeSelectedBG.activeSelf)
        {
            text = string.Concat("Please select at least\nOne Question Type.\n\nLearn  |  Practice  |  Analyze");
        }
        else if (!pgnHolder.HasAnalysisMove)
        {
            text = "Please make some moves.";
        }
        else if (analyzeSelectedBG.activeSelf && !pgnHolder.HasVariations)
        {
            text = "Please add variations, which acts as Analysis Points.";
        }
        return text;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        // Only one type is stored, chosen by priority Learn, then Practice, then Analyze; with
        // Learn off and both Practice and Analyze on, Practice is stored.
        pgnData.GameLearnType = ((!learnSelectedBG.activeSelf) ? ((!practiceSelectedBG.activeSelf) ? MessageDataConstants.GameQuestionType.Analyze : MessageDataConstants.GameQuestionType.Practice) : MessageDataConstants.GameQuestionType.Learn);
        pgnData.FEN = Board.Instance.InitialFEN;
        // The moves in questionData, the object pgnHolder was bound to, are passed to pgnData
        // through CloneMoveList.
        questionData.CloneMoveList(pgnData);
    }

    public override List<MessageDataConstants.GameQuestionType> SelectedGameQuestionTypes
    {
        get
        {
            // Lists every selected type in the fixed order Learn, Practice, Analyze, and is empty
            // when none is selected.
            List<MessageDataConstants.GameQuestionType> list = new List<MessageDataConstants.GameQuestionType>();
            if (learnSelectedBG.activeSelf)
            {
                list.Add(MessageDataConstants.GameQuestionType.Learn);
            }
            if (practiceSelectedBG.activeSelf)
            {
                list.Add(MessageDataConstants.GameQuestionType.Practice);
            }
            if (analyzeSelectedBG.activeSelf)
            {
                list.Add(MessageDataConstants.GameQuestionType.Analyze);
            }
            return list;
        }
    }

    public override void AutoStopMovePlay()
    {
        base.AutoStopMovePlay();
        pgnHolder.AutoStopMovePlay();
    }

    public void OnStartGameClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // Play mode: the type and edit buttons appear and the add-game button hides, which
        // ValidateInputs reads as the game having been added.
        learnButton.SetActive(true);
        analyzeButton.SetActive(true);
        practiceButton.SetActive(true);
        editBoardButton.SetActive(true);
        addGameMoveButton.SetActive(false);
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        // The board is rebuilt from its current position, so the pieces placed in edit mode become
        // the initial setup; element 1 of the FEN array is the side to move, and "w" means White
        // starts.
        string[] currentBoardFENArray = Board.Instance.GetCurrentBoardFENArray();
        string fEN = Utilities.GetFENStringFromArray(currentBoardFENArray);
        Board.Instance.SelectedPawn = null;
        Board.Instance.SetupInitialBoard(fEN, currentBoardFENArray[1].Equals("w"), 0L, true, false);
        Board.Instance.setupBoard(currentBoardFENArray, true, true);
    }

    public void OnEditBoardClick(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // Confirmation is asked only outside coaching tasks and only when moves exist; cancelling
        // just closes the popup and leaves play mode unchanged.
        if (!GameTableController.Instance.IsCoachingTask && pgnHolder.HasAnalysisMove)
        {
            ConfirmationPopup singleTonPrefabs = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            singleTonPrefabs.SetMessage("Clear the Moves?", "Editing the board will clear all the moves you made so far. Do you want to continue?");
            singleTonPrefabs.SetCallback(delegate
            {
                singleTonPrefabs.hidePopup();
                continueToEditBoardView();
            }, singleTonPrefabs.hidePopup);
            singleTonPrefabs.showPopup(0f);
        }
        else
        {
            continueToEditBoardView();
        }
    }

    private void continueToEditBoardView()
    {
        // Clearing the moves here is the loss the popup warns about, and it happens before the
        // board is unlocked for free piece placement.
        pgnHolder.DeleteVariation(true, "");
        learnButton.SetActive(false);
        analyzeButton.SetActive(false);
        practiceButton.SetActive(false);
        editBoardButton.SetActive(false);
        addGameMoveButton.SetActive(true);
        pgnHolder.AutoStopMovePlay();
        Board.Instance.SelectedPawn = null;
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();
    }

    public void OnLearnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Each type toggles on its own, so any combination, including none, can be selected.
        learnSelectedBG.SetActive(!learnSelectedBG.activeSelf);
    }

    public void OnPracticeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        practiceSelectedBG.SetActive(!practiceSelectedBG.activeSelf);
    }

    public void OnAnalyzeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        analyzeSelectedBG.SetActive(!analyzeSelectedBG.activeSelf);
    }

    public override bool HasAnalysisMove
    {
        get
        {
            // Returns false when no pgnHolder is assigned.
            if (pgnHolder != null)
            {
                return pgnHolder.HasAnalysisMove;
            }
            return false;
        }
    }

    public override bool HasSelectedAboveFirstMove
    {
        get
        {
            if (pgnHolder != null)
            {
                return pgnHolder.HasSelectedAboveFirstMove;
            }
            return false;
        }
    }

    public override void ClearQuestion()
    {
        // Resets to edit mode first; the default selection is Learn and Practice on, Analyze off.
        OnEditBoardClick(false);
        learnSelectedBG.SetActive(true);
        practiceSelectedBG.SetActive(true);
        analyzeSelectedBG.SetActive(false);
        // On the first call, from Awake, questionData is still null, so a new instance is made;
        // later calls clear the existing one and rebind pgnHolder to it.
        if (questionData == null)
        {
            questionData = new PGNLinkData();
        }
        else
        {
            questionData.ClearAll();
        }
        pgnHolder.SetPGNData(questionData, false, PGNHolder.SelectionType.SelectLast);
        base.ClearQuestion();
    }
}
