/*
 * Answers game questions in one of three modes taken from the question's PGN data. Learn shows
 * only the PGN viewer for free analysis, Practice shows only the puzzle solver and checks
 * variations against the correct answers, and Analyze shows both side by side. SetCourseQuestion
 * lays out the panels for the mode before the base call, so restored answers land in the right
 * widget, and afterwards it unlocks the board the base locked. Recorded moves, stop requests and
 * validity responses then go to the PGN holder, the solver or both, depending on the mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class GameAnswerWindow : CourseBaseAnswerWindow {

	[SerializeField]
	PGNHolder pgnHolder;

	[SerializeField]
	PuzzleSolver puzzleSolver;

	/// <summary>
	/// Parsed question data. Its GameLearnType is the mode that almost every method branches on.
	/// </summary>
	PGNLinkData questionData = new PGNLinkData();

	void Awake(){
		// The solver's submit and save buttons both go through onSubmitWithSoundOption without a
		// click sound.
		puzzleSolver.SetCallbacks (onSubmitClick, onSaveClick);
		puzzleSolver.SetAsPuzzleSolver ();
	}

	/// <summary>
	/// Unlike the base, this always moves the window back to the local origin, not only for
	/// coaching tasks.
	/// </summary>
	public override void SetWindowSize () {
		base.SetWindowSize ();
		transform.localPosition = new Vector3(0f, 0f);
	}

	public override void SetCourseQuestion(BaseQuestion question){
		
		// Must run first, because the layout below and setSavedAnswers (reached through the base
		// call) both read GameLearnType.
		questionData.SetData (question);
		pgnHolder.SetAsCourseGameAnswer (true, questionData.GameLearnType,delegate {
			// The callback re-reads currentQuestion, which the base call at the end of this method
			// assigns.
			questionData.SetData(currentQuestion);
			pgnHolder.SetPGNData(questionData, true);
		});

		RectTransform pgnRect = pgnHolder.transform as RectTransform;
		RectTransform puzzleRect = puzzleSolver.transform as RectTransform;

		if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Learn){
			pgnRect.offsetMin = new Vector2(0, 0);
			pgnRect.offsetMax = new Vector2(0, 0);
			Board.Instance.IsAnalysis = true;
			Board.Instance.IsRecording = false;
			pgnHolder.gameObject.SetActive (true);
			puzzleSolver.gameObject.SetActive (false);
			pgnHolder.SetPGNData(questionData, true);
			Scene0Controller.Instance.CallAfterDelay(0.5f, delegate{
				pgnHolder.DisablePGNHolder = false;
			});
		}
		else{
			Puzzle gamePuzzle = new Puzzle{
				difficulty = question.difficulty,
				result = question.puzzleResult,
				fen = question.fen,
				isWhiteToPlay = "w".Equals(question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1], System.StringComparison.OrdinalIgnoreCase),
				moveCount = questionData.TotalMovesMade
			};
			puzzleSolver.gameObject.SetActive (true);
			puzzleSolver.SetPuzzleQuestion (gamePuzzle);
			if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Practice){
				puzzleRect.offsetMin = new Vector2(10, 0);
				puzzleRect.offsetMax = new Vector2(-10, 0);
				pgnHolder.gameObject.SetActive (false);
				puzzleSolver.PrepareGameAnsweringOptions<BasePuzzleVariation>(questionData.CourseAnswers, MessageDataConstants.GameQuestionType.Practice);
			}
			else if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Analyze){
				// Example: with a parent width of 500, the PGN panel spans x 0 to 198 and the
				// solver spans x 202 to 490, leaving a 4-unit gap between them.
				float boardSize = (transform.parent as RectTransform).sizeDelta.x;
				pgnRect.offsetMin = new Vector2(0, 0);
				pgnRect.offsetMax = new Vector2(-(boardSize * 0.6f + 2), 0);
				puzzleRect.offsetMin = new Vector2(boardSize * 0.4f + 2, 0);
				puzzleRect.offsetMax = new Vector2(-10, 0);
				pgnHolder.gameObject.SetActive (true);
				puzzleSolver.PrepareGameAnsweringOptions<BasePuzzleVariation>(new List<BasePuzzleVariation> (), MessageDataConstants.GameQuestionType.Analyze, onAnalyzeVariationPlay);
				questionData.CreateMoveListForGameAnalyze ();
				pgnHolder.SetPGNData(questionData, true, PGNHolder.SelectionType.SelectNone, onPgnNotationChange);
				Scene0Controller.Instance.CallAfterDelay(0.5f, delegate{
					pgnHolder.DisablePGNHolder = false;
				});
			}
			// Deleting moves in Practice or Analyze marks the validation as delete-triggered and
			// sends the shortened answer for validation again.
			puzzleSolver.OnDeleteMovesCallback = delegate {
				ValidatedDueToDelete = true;
				validateAnswerInput();
			};

		}

		// The base call locks the board (AlwaysDisableBoard = true), so it must come before the
		// two lines that unlock it.
		base.SetCourseQuestion (question);

		Board.Instance.AlwaysDisableBoard = false;
		Board.Instance.EnableBoardAccess = true;
	}

	/// <summary>
	/// Saves every solver variation, then resets the board only when its initial FEN differs from
	/// the question FEN, taking the side to move from the second FEN field.
	/// </summary>
	void onPgnNotationChange(){
		puzzleSolver.SaveAllVariations (true);

		if(!Board.Instance.InitialFEN.Equals(questionData.FEN)){
            bool isWhiteToPlay = questionData.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
            Board.Instance.SetupInitialBoard(questionData.FEN, isWhiteToPlay);
		}
	}

	void onAnalyzeVariationPlay(object initialFenObj){
		// Flips the side to move in the FEN before selecting the notation. For example,
		// "K7/8/8/8/8/8/8/7k w - - 0 1" becomes "K7/8/8/8/8/8/8/7k b - - 0 1". A null FEN becomes
		// "" and is passed on unchanged.
		string initialFen = initialFenObj != null ? initialFenObj.ToString () : null;
		if (initialFen == null) {
			initialFen = "";
		}

		string initialFenWithOpponentTurn = initialFen;
		if (initialFenWithOpponentTurn.Contains (" w ")) {
			initialFenWithOpponentTurn = initialFenWithOpponentTurn.Replace (" w ", " b ");
		} else {
			initialFenWithOpponentTurn = initialFenWithOpponentTurn.Replace (" b ", " w ");
		}
		pgnHolder.SelectNotation(initialFenWithOpponentTurn, false);
	}

	/// <summary>
	/// Practice hands saved variations straight to the solver. Analyze first restores each one's
	/// initial FEN from the matching correct answer. Learn restores nothing.
	/// </summary>
	protected override void setSavedAnswers<T> (List<T> myAnswers)
	{
		//Set the saved answers into GUI appropriately
		if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Practice)
			puzzleSolver.SetGameSavedData<T>(myAnswers, 2);
		else if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Analyze){
			// Captured before SetSavedData so the board can be put back to this position
			// afterwards.
			string initialFen = Board.Instance.InitialFEN;
            bool isWhite = Board.Instance.AmIWhite;

			foreach (T item in myAnswers) {
				// Matches on the text before the first "-". For example, "Line A - 2" matches the
				// correct answer "Line A", ignoring case. Every saved name must contain "-", or
				// Substring throws.
				string variationName = item.variationName.Substring (0, item.variationName.IndexOf ("-")).Trim ();
				if (currentQuestion is CourseQuestion) {
					foreach (CourseAnswerVariation curAnswer in (currentQuestion as CourseQuestion).answerList) {
						if (variationName.Equals (curAnswer.variationName, System.StringComparison.OrdinalIgnoreCase)) {
							item.initialFen = curAnswer.initialFen;
							break;
						}
					}
				} else if (currentQuestion is CoachingTaskMessage) {
					foreach (TaskAnswerVariation curAnswer in (currentQuestion as CoachingTaskMessage).answerList) {
						if (variationName.Equals (curAnswer.variationName, System.StringComparison.OrdinalIgnoreCase)) {
							item.initialFen = curAnswer.initialFen;
							break;
						}
					}
				}
			}

			puzzleSolver.SetSavedData(myAnswers, 2);
			Board.Instance.SetupInitialBoard(initialFen, isWhite, 0);
		}
	}

	/// <summary>
	/// Runs only on the Submit path in Practice. Every player variation's moveNames must equal
	/// those of some correct answer. The first one that does not match clears isValidAnswer and
	/// returns a message naming that variation.
	/// </summary>
	protected override string checkForErrors(){
		if (isValidAnswer && questionData.GameLearnType == MessageDataConstants.GameQuestionType.Practice) {
			List<BasePuzzleVariation> allCorrectAnswers = answerList;
			List<CourseAnswerVariation> myAnswers = puzzleSolver.GetPuzzleVariations<CourseAnswerVariation> (false, false);
			if (myAnswers != null) {
				foreach (CourseAnswerVariation item in myAnswers) {
					bool foundOne = false;
					if (allCorrectAnswers != null) {
						foreach (BasePuzzleVariation oneCorrectAnswer in allCorrectAnswers) {
							if (item.moveNames.Equals (oneCorrectAnswer.moveNames)) {
								foundOne = true;
								break;
							}
						}
					}
					if (!foundOne) {
                        isValidAnswer = false;
						return "The variation '<0>' is incomplete. Please Complete it before submitting.".Replace ("<0>", item.variationName);
					}
				}
			}
		}

		return base.checkForErrors ();
	}

	protected override List<T> collectAnswer<T>(){
		return puzzleSolver.GetPuzzleVariations<T> (false);
	}

	protected override T currentAnswerToValidate<T>(){
		return puzzleSolver.GetCurrentVariation<T> ();
	}

	private void onSaveClick(object puzzleVariationList){
		onSubmitWithSoundOption (false, MessageDataConstants.PuzzleVariationSubmitType.Save);
	}

	private void onSubmitClick(object puzzleVariationList){
		onSubmitWithSoundOption (false, MessageDataConstants.PuzzleVariationSubmitType.Submit);
	}

	protected override void onSuccessfullAnswerSubmit(){
		puzzleSolver.OnSuccessfullAnswerSubmit ();
	}

	/// <summary>
	/// Learn records into the PGN holder. The other modes record into the solver unless a move is
	/// being played. Validation runs after every call in all modes.
	/// </summary>
	public override void RecordMove(List<string[]> moveList){
		if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Learn)
			pgnHolder.AddAnalysisMove(moveList);
		else{
			if (!Board.Instance.IsPlayingMove) {
				string alertInto = "";
				if (questionData.GameLearnType == MessageDataConstants.GameQuestionType.Analyze) {
					// With no named current variation in Analyze, the alert is built from fields
					// 5, 1 and 6 of the selected link. For example, fields "7", "b" and "x" give
					// "When 7... x", and "w" gives "When 7.x". The link needs at least seven
					// fields.
					if (puzzleSolver.CurrentVariation == null || puzzleSolver.CurrentVariation.VariationName == null || puzzleSolver.CurrentVariation.VariationName.Equals("")) {
						string[] questionValues = pgnHolder.CoachingSelectedLink.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
						alertInto = "When " + questionValues[5] + (questionValues[1].Equals("w") ? "." : "... ") + questionValues[6];
					}
				}
				puzzleSolver.RecordMove (moveList, false, alertInto);
			}
		}
		validateAnswerInput ();
	}
	public override void AutoCallRemoveLastMove () {
		puzzleSolver.AutoCallRemoveLastMove ();
	}
	/// <summary>
	/// Each panel is stopped only in the modes where it is shown: the PGN holder is hidden in
	/// Practice, and the solver is hidden in Learn.
	/// </summary>
	public override void AutoStopMovePlay () {
		if(questionData.GameLearnType != MessageDataConstants.GameQuestionType.Practice)
			pgnHolder.AutoStopMovePlay();
		if (questionData.GameLearnType != MessageDataConstants.GameQuestionType.Learn)
			puzzleSolver.StopAllOtherVariations (null);
	}

	/// <summary>
	/// Learn has no solver answer to mark.
	/// </summary>
	public override void OnTryingCourseAnswerResponse(bool isValid){
		if (questionData.GameLearnType != MessageDataConstants.GameQuestionType.Learn)
			puzzleSolver.IsValidAnswer = isValid;
	}

	public override bool HasAnalysisMove{
		get{ 
			if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Learn)
				return pgnHolder.HasAnalysisMove;
			return TeamGameChat.Instance != null && TeamGameChat.Instance.HasAnalysisMove;
		}
	}

	public override bool HasSelectedAboveFirstMove{
		get{ 
			if(questionData.GameLearnType == MessageDataConstants.GameQuestionType.Learn)
				return pgnHolder.HasSelectedAboveFirstMove;
			// Outside Learn this is also false while a task is running.
			return !GameTableController.Instance.IsTaskRunning && TeamGameChat.Instance != null && TeamGameChat.Instance.HasSelectedAboveFirstMove;
		}
	}

	public override bool HasAnyUnsavedVariation{
		get{
			// Non-Practice modes always report unsaved work. Practice asks the solver.
			return (questionData.GameLearnType != MessageDataConstants.GameQuestionType.Practice || puzzleSolver.HasAnyUnsavedVariation);
		}
	}

	public override bool IsInGameVariationAnalysis{
		get{
			// Only Analyze depends on the PGN holder being in a sub-variation. The other modes
			// report true.
			return questionData.GameLearnType!=MessageDataConstants.GameQuestionType.Analyze || pgnHolder.IsSubVariation();
		}
	}

	public override void SaveAllVariations(){
		// Passes false here, whereas onPgnNotationChange passes true.
		if(questionData.GameLearnType!=MessageDataConstants.GameQuestionType.Learn)
			puzzleSolver.SaveAllVariations (false);
	}
}
