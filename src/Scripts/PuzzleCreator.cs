/*
 * Builds the puzzle-setup panel. Two snap scrollers are filled from the stored feature lists for
 * result and difficulty, and any change to them or to the side to play rebuilds the statement
 * text. SetData must run first, because it creates the scrollers that SetSolverData and the
 * validation rely on. Solve and Friends both validate the board, writing the side, 1-based result
 * and difficulty indices, FEN and description into the held PostPuzzle message. They then pass the
 * FEN array to the upload-solution callback or submit with an empty variation list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class PuzzleCreator : MonoBehaviour
{
	private List<string> MOVE_COUNT_NAMES = new List<string>();

	[SerializeField] private Transform snapScrollerParent;
	[SerializeField] private Text puzzleStatement;
	SnapScroller result;
	SnapScroller difficulty;

	string[] currentFen;

	public delegate void UploadSolutionCallback(string[] fen);

	private UploadSolutionCallback uploadSolutionCallback;
	private CommonUtils.GenericCallbackWithData onSubmitCallback;

	private Messages.PostPuzzle postPuzzle;

	string whomToPlayText = "White";
	string resultText = "";
	string difficultyText = "";

	void Awake () {
		// Produces "1 Move", "2 Moves" up to "7 Moves", plus "Unlimited", for eight entries.
		for(int i = 0; i < 7; ++i) {
			MOVE_COUNT_NAMES.Add((i + 1) + " Move" + (i > 0 ? "s" : ""));
		}
		MOVE_COUNT_NAMES.Add("Unlimited");
	}

	// Use this for initialization
	void Start () {
		Vector2 size = ((RectTransform)transform).sizeDelta;
		// The width follows the bottom background, less 20 for a margin.
		size.x = GameTableController.Instance.BottomBG.sizeDelta.x - 20;
		((RectTransform)transform).sizeDelta = size;
		if(GlobalData.Instance.IsLandscape) {
			transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
		} else {
			// In portrait, the centre is set so the bottom edge sits 10 units above BOTTOM_END
			// (centre = bottom + half height + 10).
			transform.localPosition = new Vector3(transform.localPosition.x, GameConstants.BOTTOM_END + size.y * 0.5f + 10);
		}
	}

	public void SetData(Messages.PostPuzzle postPuzzleMessage, UploadSolutionCallback callback, CommonUtils.GenericCallbackWithData submitCallback) {
		postPuzzle = postPuzzleMessage;
		uploadSolutionCallback = callback;
		onSubmitCallback = submitCallback;
		addDataPoints();
    }

    private void addDataPoints() {
		result = PrefabHandler.Instance.getNewPrefab<SnapScroller>(snapScrollerParent, true);
		difficulty = PrefabHandler.Instance.getNewPrefab<SnapScroller>(snapScrollerParent, true);

		Messages.ABFeatures features = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();
		// Each selection stores the chosen text, which validatePuzzle later looks up to get the
		// index it sends.
		result.SetData(features.puzzleResult, (selectedItem, selectedIndex) => {
			resultText = selectedItem;
			createDisplayText();
		}, null, 200);

		difficulty.SetData(features.puzzleDifficultyLevel, (selectedItem, selectedIndex) => {
			difficultyText = selectedItem;
			createDisplayText();
		}, null, 200);

		float resultWidth = result.MaxWidth;
		float difficultyWidth = difficulty.MaxWidth;
		float totalWidth = resultWidth + difficultyWidth;

		float viewWidth = ((RectTransform)transform).sizeDelta.x;
		// The leftover width is split into three equal gaps: left, middle and right. For example,
		// a view 700 wide with scrollers 200 and 150 gives gaps of 116.67, with centres at -133.33
		// and 158.33.
		float remaining = (viewWidth - totalWidth) / 3;
		float currentX = -viewWidth * 0.5f + remaining;

		ViewUtils.SetXPos(result.transform, currentX + resultWidth * 0.5f);
		currentX += resultWidth + remaining;
		ViewUtils.SetXPos(difficulty.transform, currentX + difficultyWidth * 0.5f);
	}

	public void OnWhomToPlayChanged(bool isWhiteToPlay) {
		whomToPlayText = isWhiteToPlay ? "White" : "Black";
		createDisplayText();
	}

	/// <summary>
	/// Needs SetData to have run first, because result and difficulty are null until addDataPoints
	/// creates them.
	/// </summary>
	public void SetSolverData(bool isWhiteToPlay, string puzzleResult, int moveNumber, string difficulty = "Normal") {
		OnWhomToPlayChanged(isWhiteToPlay);
		this.result.SelectValue(puzzleResult);
		this.difficulty.SelectValue(difficulty);
	}

	void createDisplayText() {
		// For example, "White to Play and X with Normal Difficulty." where X is the selected
		// result text.
		puzzleStatement.text = whomToPlayText + " to Play and " + resultText;
		puzzleStatement.text += " with " + difficultyText + " Difficulty.";
	}

	public void OnAnalyzeClick() {
		AudioObject.Instance.PlayButtonClick();
		Toast.Instance.ShowToast("Coming Soon", 2);
    }

	public void OnFriendsClick() {
		AudioObject.Instance.PlayButtonClick();
		if(validatePuzzle()) {
			ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage("Solve it?", "Would you like to solve before challenging your friends?");
			popup.SetYesNoButtonText("Challenge\nFriends", "Let me\nSolve First", 30);
			// The first action submits at once with no variations; the second sends the validated
			// FEN array on to solving first.
			popup.SetCallback(() => {
				onSubmitCallback?.Invoke(new List<Messages.PuzzleVariation>());
				popup.hidePopup();
			}, () => {
				uploadSolutionCallback?.Invoke(currentFen);
				popup.hidePopup();
			});
			popup.showPopup();
		}
    }

	public void OnSolveClick() {
		AudioObject.Instance.PlayButtonClick();
		if(validatePuzzle() && uploadSolutionCallback != null) uploadSolutionCallback(currentFen);
	}

	bool validatePuzzle() {
		Board.Instance.SelectedPawn = null;
		bool isWhiteToPlay = whomToPlayText.Equals("White");
		currentFen = Board.Instance.GetCurrentBoardFENArray();
		// Field 1 of a FEN is the side to move, so it is overwritten from the toggle rather than
		// taken from the board.
		currentFen[1] = isWhiteToPlay ? "w" : "b";

		string errorMessage = Board.Instance.GetPuzzleError(currentFen);
		// An empty error string means the position passed the board's puzzle checks.
		if(errorMessage.Length == 0) {
			string puzzleFen = Board.Instance.GetCurrentBoardFENString(currentFen);

			Messages.ABFeatures features = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();
			postPuzzle.puzzle.isWhiteToPlay = isWhiteToPlay;
			// Positions are stored 1-based, so the third difficulty entry gives 3; a text missing
			// from the list, such as the initial empty string, gives -1 + 1 = 0.
			postPuzzle.puzzle.difficulty = features.puzzleDifficultyLevel.IndexOf(difficultyText) + 1;
			postPuzzle.puzzle.result = features.puzzleResult.IndexOf(resultText) + 1;
			postPuzzle.puzzle.fen = puzzleFen;
			postPuzzle.puzzle.moveCount = -1;
			postPuzzle.puzzle.description = Board.Instance.DescriptionInput;
			return true;
        } else {
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
            popup.SetMessage("Improper Puzzle", errorMessage, "Okay");
			popup.SetCallback(() => {
					popup.hidePopup();
				}, null);
			popup.showPopup();
			return false;
		}
	}
}
