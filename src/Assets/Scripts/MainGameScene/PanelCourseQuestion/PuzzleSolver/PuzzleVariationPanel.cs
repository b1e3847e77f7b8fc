/*
 * Drives one variation panel in the puzzle solver. The panel holds a recorded line of moves and
 * shows it as white and black notation text. It can replay the line on the shared Board, let the
 * user edit it, trim its last moves or delete it, and save it through PuzzleSolver. moveList is
 * the central state: each entry is a white/black pair of space-separated move records, and "..."
 * in the white slot marks a line that starts with Black. Only one panel at a time is
 * MyPuzzleSolver.CurrentVariation. Becoming editable sets that, and RemoveMe clears it; several
 * steps compare against it to decide whether to rebuild the board.
 */
using System.Collections.Generic;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleVariationPanel : MonoBehaviour
{
	[SerializeField] private RectTransform myDimension;
	[SerializeField] private Text whiteNotationText;
	[SerializeField] private Text blackNotationText;

	[SerializeField] private Toggle playButton;
	[SerializeField] private Image playImage;
	[SerializeField] private Image pauseImage;
	[SerializeField] private Button stopButton;
	[SerializeField] private Button saveButton;
	[SerializeField] private Button editButton;
	[SerializeField] private Button deleteMoveButton;
	[SerializeField] private Button deleteVariationButton;

	[SerializeField] private Text variationName;
	[SerializeField] private Image greyout;
	[SerializeField] private GameObject validAnswer;
	[SerializeField] private GameObject invalidAnswer;

	private string moveNameList="";
	private string moveNotationList="";
	/// <summary>
	/// Entry pairs: [0] is White's record and [1] is Black's, null until Black moves. Only the last
	/// entry may lack a Black record, which setMoveNameNotationList and removeLastMove both rely
	/// on.
	/// </summary>
	private List<string[]> moveList;
	private bool isResume;
	/// <summary>
	/// Empty means "not yet captured": RecordMove then takes Board.Instance.InitialFEN. RemoveMe
	/// resets it so the next recording captures it again.
	/// </summary>
	private string variationInitialFen = "";
	public bool IsBoardViewDisplay { get; set; }
	public bool IsCourseQuestion { get; set; }

	public PuzzleSolver MyPuzzleSolver { private get; set; }

	const int BASE_HEIGHT = 105;
	Vector2 mySize;
	bool validateMyMoves = false;
	private long puzzleID = 0;
	private void Awake()
	{
		ClearAnswerValidation ();
	}
	void Start () 
	{
		// mySize stays (0,0) until here, and resizePanel does nothing while its width is zero.
		mySize = myDimension.sizeDelta;
		resizePanel ();
	}
	public float MyWidth{
		set{
			mySize.x = value;
			myDimension.sizeDelta = mySize;
		}
	}
	/// <summary>
	/// The default puzzleID of -1 fails the puzzleID &gt; 0 check in sendValidatePuzzleMove, so
	/// calls that omit it never ask the server to validate.
	/// </summary>
	public void RecordMove(List<string []> recordList, bool validate, long puzzleID = -1)
	{
		if (variationInitialFen != null && variationInitialFen.Equals(""))
		{
			variationInitialFen = Board.Instance.InitialFEN;
		}
		gameObject.SetActive (true);
		// This also makes this panel the solver's current variation.
		makeItEditable (false);
		moveList=recordList;
		this.puzzleID = puzzleID;
		validateMyMoves = validate;
		ViewUtils.SetWhiteAndBlackMoves(Utilities.GetMoveNameNotations(moveList)[1], whiteNotationText, blackNotationText);
		resizePanel ();
		sendValidatePuzzleMove ();

		if (IsBoardViewDisplay) {
			editButton.gameObject.SetActive(false);
			saveButton.gameObject.SetActive(false);
			deleteVariationButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sends only when the controller allows it, validation was requested and a real puzzle id is
	/// set. Setting WaitingForValidateResponse afterwards lets the solver know a reply is pending.
	/// </summary>
	private void sendValidatePuzzleMove()
	{
		if (GameTableController.Instance.SendValidateMove && validateMyMoves && puzzleID > 0) {
			string moveString = MoveValueListString;
			if (moveString.Length > 0) {
				PuzzleVariation variation = new PuzzleVariation ();
				variation.moveNames = moveString;
				variation.moveNotations = MoveNotationListString;
			
				ValidatePuzzleMove msg = new ValidatePuzzleMove ();
				msg.puzzleId = puzzleID;
				msg.puzzleVariation = variation;

				MessageHandler.Instance.SendMessage (msg);
				MyPuzzleSolver.WaitingForValidateResponse = true;
			}
		}
	}

	public bool IsValidAnswer
	{
		get{
			// Reads true whenever the invalid marker is hidden, including after
			// ClearAnswerValidation hides both markers.
			return !invalidAnswer.activeSelf;
		}
		set
		{
			validAnswer.SetActive (value);
			invalidAnswer.SetActive (!value);
		}
	}
	public void ClearAnswerValidation()
	{
		validAnswer.SetActive (false);
		invalidAnswer.SetActive (false);
	}
	public string MoveValueListString
	{
		get{
			// The guard on the first White record keeps an empty or uninitialised line from
			// producing a string. List [0] of GetMoveNameNotations is the move names, which are
			// joined with single spaces.
			if (moveList.Count > 0 && moveList [0][0] != null && moveList [0][0].Length > 0) {
				List<List<string>> moveNameNotationList = Utilities.GetMoveNameNotations (moveList);
				string moveValues = "";
				int moveCount = moveNameNotationList [0].Count;
				for (int i = 0; i < moveCount; i++) {
					moveValues += moveNameNotationList [0][i] + " ";
				}
				// Drops the trailing space added by the loop.
				return moveValues.Substring (0, moveValues.Length - 1);
			}
			return "";
		}
	}
	public string MoveNotationListString
	{
		get{
			if (moveList.Count > 0 && moveList [0][0] != null && moveList [0][0].Length > 0) {
				List<List<string>> moveNameNotationList = Utilities.GetMoveNameNotations (moveList);
				string moveValues = "";
				// Same joining as MoveValueListString, but over list [1], the notations.
				int moveCount = moveNameNotationList [1].Count;
				for (int i = 0; i < moveCount; i++) {
					moveValues += moveNameNotationList [1][i] + " ";
				}
				return moveValues.Substring (0, moveValues.Length - 1);
			}
			return "";
		}
	}
	/// <summary>
	/// Shows a read-only, valid answer with no moves. ContinueSave(false) saves it locally without
	/// sending a save message.
	/// </summary>
	public void SetPracticeGameAnswerData(BasePuzzleVariation answerVariation)
	{
		gameObject.SetActive (true);
		makeItEditable (false);
		moveNameList = "";
		moveNotationList = "";
		IsValidAnswer = true;
		VariationName = answerVariation.variationName;
		// A null initialFen becomes "", which RecordMove treats as "capture from the board".
		variationInitialFen = (answerVariation.initialFen == null)? "" : answerVariation.initialFen;

		if (moveList == null) {
			moveList = new List<string[]> ();
		} else {
			moveList.Clear ();
		}
		deleteVariationButton.gameObject.SetActive (false);
		ContinueSave (false);
	}
	public void SetData(BasePuzzleVariation puzzleVariation, bool canEdit, List<string []> recordList = null)
	{
		gameObject.SetActive (true);
		makeItEditable (false);
		moveNameList=puzzleVariation.moveNames;
		moveNotationList=puzzleVariation.moveNotations;
		// A stored invalidMoveNo of 0 means every move was accepted.
		IsValidAnswer = (puzzleVariation.invalidMoveNo == 0);
		VariationName = puzzleVariation.variationName;
		variationInitialFen = puzzleVariation.initialFen;
		if (recordList != null && recordList.Count > 0) {
			moveList = recordList;
			ViewUtils.SetWhiteAndBlackMoves(Utilities.GetMoveNameNotations(moveList)[1], whiteNotationText, blackNotationText);
		} else {
			// Without a live record list, the saved names are replayed on a fresh board to rebuild
			// the moves.
			List<string> moveNames=new List<string>(puzzleVariation.moveNames.Split(' '));
			resetMoveNotations(moveNames);
		}
		resizePanel ();
		if (IsBoardViewDisplay) {
			// In board view only the name and notation strings are rebuilt. Otherwise the panel is
			// saved at once, which also greys it out.
			setMoveNameNotationList ();
		} else {
			ContinueSave(false);
		}
		if (!canEdit) {
			editButton.gameObject.SetActive (false);
			saveButton.gameObject.SetActive (false);
			deleteMoveButton.gameObject.SetActive (false);
			deleteVariationButton.gameObject.SetActive (false);
		}
		if (IsBoardViewDisplay && !IsCourseQuestion) {
			playButton.gameObject.SetActive (false);
			stopButton.gameObject.SetActive (false);
			ClearAnswerValidation ();
		}
	}

	private void resizePanel()
	{
		if (moveList == null) {
			moveList = new List<string[]> ();
		}
		if (moveList.Count > 1 && mySize.x > 0) {
			// The height grows with the wrapped notation text, e.g. a preferredHeight of 40 gives
			// 105 + 40 = 145.
			mySize.y = (BASE_HEIGHT + whiteNotationText.preferredHeight);
			myDimension.sizeDelta = mySize;
		}
	}
	public void OnEditClick()
	{
		AudioObject.Instance.PlayButtonClick ();
		// Another variation is still open. The user must save it first, and only the Save branch
		// goes on to make this one editable.
		if (MyPuzzleSolver.CurrentVariation != null) {
			string title = "Unsaved Variation";
			string message = "Variation '<0>' is not saved.\nPlease save it before editing Variation '<1>'.".Replace("<0>", MyPuzzleSolver.CurrentVariation.VariationName);
			message = message.Replace ("<1>", variationName.text);
			ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer1);
			confirmationPopup.SetMessage (title, message);
			confirmationPopup.SetYesNoButtonText("Save", "Go Back", 40);
			confirmationPopup.SetCallback (delegate {
				MyPuzzleSolver.CurrentVariation.OnSaveClick ();
				makeItEditable (true);
				confirmationPopup.hidePopup ();
				},delegate {
					confirmationPopup.hidePopup ();
				});
			confirmationPopup.showPopup (0.0F);
		} else {
			makeItEditable (true);
		}
	}
	private void makeItEditable(bool fromEditClick){
		greyout.gameObject.SetActive (false);
		// The delete-move button shows outside board view, or inside it for course questions.
		deleteMoveButton.gameObject.SetActive (!IsBoardViewDisplay || IsCourseQuestion);
		saveButton.gameObject.SetActive (true);
		editButton.gameObject.SetActive (false);
		// Must be set before OnContinueStop below, which rebuilds the board only for the current
		// variation.
		MyPuzzleSolver.CurrentVariation = this;
		if (fromEditClick) {
			// Loads this line into the board's record and force-stops any playback so the board is
			// replayed to the line's end.
			Board.Instance.SetRecordList (moveList);
			OnContinueStop (true);
		}
	}
	public void MakeItNonEditable()
	{
		greyout.gameObject.SetActive (true);
		saveButton.gameObject.SetActive (false);
		editButton.gameObject.SetActive (true);
	}

	public void OnPlayClick(bool play)
	{
		AudioObject.Instance.PlayButtonClick ();
		playImage.gameObject.SetActive (!play);
		pauseImage.gameObject.SetActive (play);
		if (play) {
			// After the first play, pressing play again just resumes the paused playback.
			if (isResume) {
				Board.Instance.ResumeMoveList ();
			} else {
				MyPuzzleSolver.StopAllOtherVariations (this);
				MyPuzzleSolver.EnableButtonsOnPlay(true);
				stopButton.gameObject.SetActive (true);
				whiteNotationText.text = "";
				blackNotationText.text = "";

				List<List<string>> moveNameNotationList = Utilities.GetMoveNameNotations (moveList);
				// the variation may still be playing on another alts
				List<string[]> tempMoveList = new List<string[]> (moveList);

				MyPuzzleSolver.OnVariationPlayClick (variationInitialFen);
				moveList = tempMoveList;
				Board.Instance.SetRecordList (moveList);
				Board.Instance.PlayMoveList (variationInitialFen, 
					moveNameNotationList [0], moveNameNotationList [1],
					delegate (string whiteNotation, string blackNotation) {
						whiteNotationText.text += whiteNotation;
						blackNotationText.text += blackNotation;
					});
				isResume = true;
			}
		} else {
			Board.Instance.PauseMoveList ();
		}
	}

	public void OnStopButtonClick(){
		AudioObject.Instance.PlayButtonClick ();
		// A greyed-out panel is not being edited, so stop stops every variation instead of
		// rebuilding this one.
		if (greyout.gameObject.activeSelf) {
			// clicked by the odd stop button
			MyPuzzleSolver.StopAllOtherVariations (null);
		} else {
			OnContinueStop (true);
		}
	}

	public void OnContinueStop(bool forceStop = false) {
		// Without forceStop, a panel that shows the play icon and has never started playback has
		// nothing to stop.
		if (!forceStop && playImage.gameObject.activeSelf && !isResume) {
			return;
		}
		// Ends all running tweens, including those of any move animation in progress.
		DOTween.KillAll (true);
		MyPuzzleSolver.EnableButtonsOnPlay(false);

		isResume = false;
		playButton.isOn = false;
		// The play, stop and delete buttons follow the current visibility of the play button.
		EnablePlayButtons = playButton.gameObject.activeSelf;
		playImage.gameObject.SetActive (true);
		pauseImage.gameObject.SetActive (false);
		List<List<string>> moveNameNotationList = Utilities.GetMoveNameNotations (moveList);
		ViewUtils.SetWhiteAndBlackMoves (moveNameNotationList [1], whiteNotationText, blackNotationText);

		Board.Instance.StopMoveList ();
		if (this.Equals (MyPuzzleSolver.CurrentVariation)) {
			resetMoveNotations (moveNameNotationList [0]);
		}
	}
	private void resetMoveNotations(List<string> moveNames)
	{
		// Validation is switched off while saved moves are replayed, so the replayed moves send no
		// ValidatePuzzleMove messages. It is switched back on after the last move.
		GameTableController.Instance.SendValidateMove = false;
		if (moveList != null) {
			moveList.Clear ();
		}
		Board.Instance.ClearRecordList ();
		Board.Instance.setupBoard (new string[0], true);
		Board.Instance.IsRecording = true;
		int count = moveNames.Count;
		for (int i = 0; i < count; i++) {
			// The third argument is true only for the last move of the replay.
			Board.Instance.makeMovePawnRequest (moveNames[i], false, (i == count - 1), true);
		}
		GameTableController.Instance.SendValidateMove = true;
	}

	public void EnableButtonsOnPlay(bool isPlaying)
	{
		if (isPlaying) {
			saveButton.gameObject.SetActive (false);
			editButton.gameObject.SetActive (false);
			deleteMoveButton.gameObject.SetActive (false);
			stopButton.gameObject.SetActive (false);
		} else {
			// Save shows only on the current variation. Edit is set after it because IsSaved reads
			// the save button's new state.
			saveButton.gameObject.SetActive (this.Equals (MyPuzzleSolver.CurrentVariation));
			editButton.gameObject.SetActive (IsSaved);
			deleteMoveButton.gameObject.SetActive (!IsBoardViewDisplay || IsCourseQuestion);
			stopButton.gameObject.SetActive (true);
		}
	}

	public void OnDeleteClick()
	{
		AudioObject.Instance.PlayButtonClick ();

		string[] previousBoard = removeLastMove ();

		// While solving, a second move may be removed so the line ends on the opponent's move. For
		// example, a White player with [[e4,e5],[Nf3,Nc6]] loses Nc6, then the Black-less Nf3
		// entry, leaving the board at e5's record.
		if (GameTableController.Instance.IsPuzzleSolving) {
			int listCount = moveList.Count;
			if (listCount > 0) {
				if ((Board.Instance.AmIWhite && moveList [listCount - 1] [1] == null) ||
					(!Board.Instance.AmIWhite && moveList [listCount - 1] [1] != null)) {
					previousBoard = removeLastMove ();
				}
			}
		}
		if (MyPuzzleSolver.OnDeleteMovesCallback != null)
		{
			MyPuzzleSolver.OnDeleteMovesCallback();
		}
		// This runs before setupBoardToCurrentMoves because that method's RecordMove call resets
		// puzzleID to -1 and turns validation off.
		sendValidatePuzzleMove ();
		setupBoardToCurrentMoves (previousBoard);
	}
		
	public void AutoCallRemoveLastMove()
	{
		setupBoardToCurrentMoves (removeLastMove ());
	}

	/// <summary>
	/// Returns the tokens of the record that now ends the line, for Board.setupBoard, or an empty
	/// array when none remains.
	/// </summary>
	private string[] removeLastMove()
	{
		int moveListCount = moveList.Count;
		string[] currentBoard = moveList[moveListCount-1];
		string[] previousBoard = new string[0];
		if (currentBoard [1] != null) {
			//existing that index with black move removed
			currentBoard [1] = null;
			// A "..." White slot means the entry only existed for Black's move, so the whole entry
			// goes.
			if ("...".Equals(currentBoard[0])) {
				moveList.RemoveAt (moveListCount - 1);
			} else {
				//to clear last with both white and black only
				previousBoard = currentBoard [0].Split (' ');
				moveList [moveListCount - 1] [1] = null;
			}
		} else {//removing whole index if black is empty
			//to clear last with both white and black only
			if (moveListCount > 1) {
				// The previous entry is never last, so its Black record is set.
				previousBoard = moveList [moveListCount - 2] [1].Split (' ');
			}
			moveList.RemoveAt (moveListCount - 1);
		}
		return previousBoard;
	}

	public void OnRemoveClick()
	{
		AudioObject.Instance.PlayButtonClick ();
		MyPuzzleSolver.StopAllOtherVariations (null);
		string title = "Delete '<0>'".Replace("<0>", variationName.text);
		string message = "Are you sure you want to delete the variation '<0>'?\nYou cannot retrieve it.".Replace("<0>", variationName.text);

		ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
		confirmationPopup.SetMessage(title, message);
		// After deleting, the remaining state is saved automatically through the current
		// variation, or through the solver when no variation is current.
		confirmationPopup.SetCallback (delegate {
			RemoveMe();
			confirmationPopup.hidePopup();
			//Autosave when deleting a variation from the Solution Maker mode.
			if(MyPuzzleSolver.CurrentVariation != null) {
				MyPuzzleSolver.CurrentVariation.OnSaveClick();
			} else {
				MyPuzzleSolver.SaveCurrentVariation (true);
			}
		}, delegate {
			confirmationPopup.hidePopup();
		});
		confirmationPopup.showPopup(0.0F);
	}
	private void setupBoardToCurrentMoves(string[] newBoard)
	{
		Board.Instance.setupBoard (newBoard, true);
		RecordMove (moveList, false, -1);
		// A line trimmed to nothing removes its panel.
		if (moveList.Count <= 0) {
			RemoveMe ();
		}
	}

	public void RemoveMe()
	{
		// Practice questions never remove their panels.
		if (GameTableController.Instance.GetGameQuestionType != MessageDataConstants.GameQuestionType.Practice) {
			if (this.Equals (MyPuzzleSolver.CurrentVariation)) {
				moveList.Clear ();
				// clearBoard calls RecordMove, which makes this panel current again, so
				// CurrentVariation is cleared only afterwards.
				clearBoard ();
				MyPuzzleSolver.CurrentVariation = null;
			}
			variationInitialFen = "";
			gameObject.SetActive (false);
			MyPuzzleSolver.CheckForVariationMessage ();
		}
	}

	public void OnSaveClick()
	{
		AudioObject.Instance.PlayButtonClick ();
		ContinueSave (true);
	}

	public void ContinueSave(bool sendSaveMessage)
	{
		setMoveNameNotationList ();
		// A fresh list object is kept, so clearing the board's record below cannot reach the
		// entries the panel keeps.
		moveList= new List<string[]>(moveList);
		// clearing boardmovenames
		Board.Instance.ClearRecordList ();
		MakeItNonEditable ();
		// emptying the board and corresponding boardPieces
		Board.Instance.setupBoard (new string[0], true);
		MyPuzzleSolver.SaveCurrentVariation (sendSaveMessage);
	}

	public string CheckValidity(Puzzle puzzle)
	{
		// Counts full moves from the names, e.g. 3 names give (3-1)/2+1 = 2, and 4 names give
		// (4-1)/2+1 = 2.
		int moveCount = (MoveNames.Split (ValueConstants.SPACE_SPLIT_OPTION).Length - 1) / 2 + 1;

		if (puzzle.moveCount > 0 && puzzle.moveCount < moveCount) {
			return "A solution should not contain more than <0>".Replace("<0>", 
				puzzle.moveCount.ToString() + ((puzzle.moveCount > 1)? " moves." : " move."));
		} else if (moveList == null || moveList.Count <= 0) {
			return "The variation '<0>' is incomplete. Please Complete it before submitting.".Replace("<0>", VariationName);
		}
		string[] lastMove = moveList [moveList.Count - 1];
		// Token 6 of the last record is its notation, and a "#" in it marks checkmate.
		string[] notations = ((lastMove[1] == null )? lastMove[0] : lastMove[1]).Split(' ');
		if (puzzle.result == (int)MessageDataConstants.GameQuestionResult.Checkmate) {
			if (!notations [6].Contains ("#")) {
				return "A solution should end with a Checkmate";
			} else if ((puzzle.isWhiteToPlay && lastMove [1] != null) || (!puzzle.isWhiteToPlay && lastMove [1] == null)) {
				return "A solution should end with <0>'s move.".Replace("<0>", (puzzle.isWhiteToPlay ? "White" : "Black"));
			}
		} else if(puzzle.result == (int)MessageDataConstants.GameQuestionResult.NotCheckmate) {
			if (notations [6].Contains ("#")) {
				return "A solution should not end with a Checkmate";
			}
		}
		return "";
	}

	private void setMoveNameNotationList()
	{
		moveNameList = "";
		moveNotationList = "";
		int listCount = moveList.Count;
		string moveValue = "";
		for (int i = 0; i < listCount; i++) {
			// The White slot is skipped only for a leading "...". The Black slot is read for every
			// entry but the last, where it may be null.
			if (i>0 || !"...".Equals(moveList [0][0])) {
				moveValue = moveList [i] [0];
				// Token 7 of each record is the move name and token 6 is the notation.
				moveNameList += moveValue.Split (ValueConstants.SPACE_SPLIT_OPTION) [7] + " ";
				moveNotationList += moveValue.Split (ValueConstants.SPACE_SPLIT_OPTION) [6] + " ";
			}
			if (i < listCount - 1 || moveList [i] [1] != null) {
				moveValue = moveList [i] [1];
				moveNameList += moveValue.Split (ValueConstants.SPACE_SPLIT_OPTION) [7] + " ";
				moveNotationList += moveValue.Split (ValueConstants.SPACE_SPLIT_OPTION) [6] + " ";
			}
		}
		if (moveNameList.Length > 0) {
			moveNameList = moveNameList.Substring (0, moveNameList.Length - 1);
		}
		if (moveNotationList.Length > 0) {
			moveNotationList = moveNotationList.Substring (0, moveNotationList.Length - 1);
		}
	}

	public string VariationName
	{
		get{
			return variationName.text;
		}
		set{
			variationName.text = value;
		}
	}

	public string MoveNames
	{
		get{
			// Unsaved lines and board-view lines are rebuilt from moveList on each read. Other
			// saved lines return the strings stored at save or load.
			if (!IsSaved) {
				setMoveNameNotationList ();
			} else if(IsBoardViewDisplay){
				setMoveNameNotationList ();
			}
			return moveNameList;
		}
	}
	public string MoveNotations
	{
		get{
			return moveNotationList;
		}
	}

	public bool IsSaved
	{
		get{
			// A panel counts as saved exactly when its save button is hidden.
			return !saveButton.gameObject.activeSelf;
		}
	}
	public bool EnablePlayButtons
	{
		set{
			playButton?.gameObject.SetActive (value);
			stopButton?.gameObject.SetActive (value);
			deleteMoveButton?.gameObject.SetActive (value);
		}
	}

	private void clearBoard()
	{
		Board.Instance.setupBoard (new string[0], true);
		RecordMove (moveList,false,-1);
	}
}
