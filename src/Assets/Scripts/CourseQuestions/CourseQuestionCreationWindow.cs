/*
 * Builds one course question for a coach: picks a question type and difficulty from the stored
 * ABFeatures message, puts a matching type-specific sub-window under listHolder, and fits its top,
 * middle and bottom panels around the board. questionWindow, currentQuestion and savingFile are
 * the shared state. generateQuestion copies the board description, hint and sub-window answers
 * into currentQuestion. OnSaveClicked validates and then either edits currentQuestion, appends to
 * savingFile, or requests the DB structure. Server replies come back through
 * OnAppendCourseQuestionResponse. Online coaching changes the layout, hides the difficulty text,
 * renumbers assigned questions and rebuilds currentQuestion whenever the window is disabled.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using CommonLib;
using CommonLib.Parsers;
using Messages;
using UnityEngine.UI;

public class CourseQuestionCreationWindow : MonoBehaviour 
{
	/// <summary>
	/// Both labels always get the same text in setQTypeText; Awake sets their right offsets 2 units
	/// apart (-85/-83 or -140/-138).
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI actualQTypeText;
	[SerializeField]
	private TextMeshProUGUI shadowQTypeText;
	/// <summary>
	/// Its Description is copied into QuestionHint by generateQuestion and written back from a
	/// loaded question; Awake hides it in online coaching.
	/// </summary>
	[SerializeField]
	private PuzzleDescriptionDisplayHolder hintInput;
	[SerializeField]
	private RectTransform editButton;
	[SerializeField]
	private GameObject explanationRightMark;
	[SerializeField]
	private GameObject explanationOption;

	[Space(10)]
	[SerializeField]
	private RectTransform topPanel;
	[SerializeField]
	private RectTransform middlePanel;
	[SerializeField]
	private RectTransform bottomPanel;

	[Space(10)]
	[SerializeField]
	private Transform listHolder;

	/// <summary>
	/// Awake shows exactly one of the two button holders, picked by IsOnlineCoaching.
	/// </summary>
	[Space(10)]
	[SerializeField]
	private GameObject courseQuestionButtonsHolder;
	[SerializeField]
	private GameObject buttonsListHolder;

	/// <summary>
	/// Hidden for Theory and Video questions and shown for every other type when the sub-window is
	/// swapped.
	/// </summary>
	[SerializeField]
	private GameObject loadPGNButton;

	/// <summary>
	/// Holds the display name from abFeatures.courseQuestionType, not the enum.
	/// onQuestionTypeChanged compares against it to tell a re-selection from a real change.
	/// </summary>
	public string QuestionType { get; private set; }

	/// <summary>
	/// Holds an entry of abFeatures.puzzleDifficultyLevel. generateQuestion turns it back into a
	/// 1-based index with IndexOf + 1, so a value missing from the list becomes 0.
	/// </summary>
	public string QuestionDifficulty { get; private set; }

	/// <summary>
	/// Current type-specific sub-window. Most forwarding methods use it without a null check, so a
	/// type must have been chosen first.
	/// </summary>
	private BaseQuestionWindow questionWindow;
	/// <summary>
	/// When non-null, OnSaveClicked edits this question instead of appending a new one.
	/// </summary>
	private PGNLinkData currentQuestion;
	/// <summary>
	/// File that OnSaveClicked appends to when there is no currentQuestion; also used in the
	/// success message and CurrentFileID.
	/// </summary>
	private FileStructureNode savingFile;

	void Awake () 
	{
		// Setup runs only when BoardID is not positive; otherwise the serialized layout is left
		// unchanged.
		if (GameTableController.Instance.BoardID <= 0L) 
		{
			if (GameTableController.Instance.IsOnlineCoaching) 
			{
				hintInput.gameObject.SetActive (false);
				editButton.anchoredPosition = new Vector2 (-50, editButton.anchoredPosition.y);

				actualQTypeText.rectTransform.offsetMax = new Vector2 (-85f, actualQTypeText.rectTransform.offsetMax.y);
				shadowQTypeText.rectTransform.offsetMax = new Vector2 (-83f, shadowQTypeText.rectTransform.offsetMax.y);
			} 
			else 
			{
				hintInput.gameObject.SetActive (true);
				editButton.anchoredPosition = new Vector2 (-100f, editButton.anchoredPosition.y);

				actualQTypeText.rectTransform.offsetMax = new Vector2 (-140f, actualQTypeText.rectTransform.offsetMax.y);
				shadowQTypeText.rectTransform.offsetMax = new Vector2 (-138f, shadowQTypeText.rectTransform.offsetMax.y);
			}

			ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
			hintInput.Editable = true;
			// Online coaching on a GameTableController starts at difficulty index 0, anything else
			// at index 1.
			this.QuestionDifficulty = abFeatures.puzzleDifficultyLevel [BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching ? 0 : 1];
			int len = abFeatures.courseQuestionType.Count;
			int index = 0;
			// Looks for the Puzzle entry by name. If none is found, index stays 0. The index is
			// then cast to the enum, so the list order must match the enum order.
			for (int i = 0; i < len; i++)
			{
				if (abFeatures.courseQuestionType [i].Equals (MessageDataConstants.CourseQuestionType.Puzzle.ToString())) 
				{
					index = i;
					break;
				}
			}
			onQuestionTypeChanged (abFeatures.courseQuestionType [index], (MessageDataConstants.CourseQuestionType)index);

			// Aligns with the bottom background, then SetPanelSize(0f) falls back to that
			// background's height minus 20.
			this.transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
			SetPanelSize (0f);
			setQTypeText ();
			if (GameTableController.Instance.IsOnlineCoaching) 
			{
				courseQuestionButtonsHolder.SetActive (false);
				buttonsListHolder.SetActive (true);
			} 
			else 
			{
				courseQuestionButtonsHolder.SetActive (true);
				buttonsListHolder.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Does nothing in online coaching. In portrait, the height is TOTAL_SCREEN_HEIGHT minus 75
	/// when the board allows free movement (plus 75 otherwise) minus the top bar. For example, 1280
	/// - 75 - 100 = 1105. Full screen in landscape changes nothing.
	/// </summary>
	public void SetPanelSize(bool fullScreen)
	{
		if (!GameTableController.Instance.IsOnlineCoaching) 
		{
			if (!fullScreen) 
			{
				if (GlobalData.Instance.IsLandscape)
					SetPanelSize ();
				else
				{
					float height = GameConstants.TOTAL_SCREEN_HEIGHT - (Board.Instance.FreeMovement ? 75 : -75) - GameTableController.Instance.TopBG.sizeDelta.y;
					SetPanelSize (height);
				}
			} 
			else 
			{
				if (!GlobalData.Instance.IsLandscape)
					SetPanelSize ((float)(GameConstants.TOTAL_SCREEN_HEIGHT - 100));
			}
		}
	}

	/// <summary>
	/// Same heights as the bool overload, but passes an explicit bottom panel state. Landscape
	/// keeps the current height and only applies the state.
	/// </summary>
	public void SetPanelSize (bool fullScreen, BottomPanelState panelState)
	{
		if (!GameTableController.Instance.IsOnlineCoaching) 
		{
			if (!GlobalData.Instance.IsLandscape) {
				float height;
				if (fullScreen)
					height = GameConstants.TOTAL_SCREEN_HEIGHT - 100;
				else
					height = GameConstants.TOTAL_SCREEN_HEIGHT - (Board.Instance.FreeMovement ? 75 : -75) - GameTableController.Instance.TopBG.sizeDelta.y;
				SetPanelSize (height, topPanel.gameObject.activeSelf, panelState);
			} else 
			{
				SetPanelSize (panelState);
			}
		}
	}

	/// <summary>
	/// Remembered across calls so that overloads without a state argument reuse the last one.
	/// </summary>
	private BottomPanelState currentBottomPanelState = BottomPanelState.ShowBottomPanelWithExplanation;
	/// <summary>
	/// HideBottomPanel hides the bottom panel. DontShowExplanation shows it but gives it no height
	/// from the middle panel. ShowBottomPanelWithExplanation reserves the bottom panel's height.
	/// </summary>
	public enum BottomPanelState
	{
		HideBottomPanel,
		DontShowExplanation,
		ShowBottomPanelWithExplanation
	}

	/// <summary>
	/// A height of 0 (the default) makes the next overload use the bottom background's height minus
	/// 20.
	/// </summary>
	public void SetPanelSize(float height = 0f)
	{
		SetPanelSize (height, topPanel.gameObject.activeSelf, currentBottomPanelState);
	}

	/// <summary>
	/// Keeps the window's current height and changes only the bottom panel state.
	/// </summary>
	public void SetPanelSize(BottomPanelState panelState)
	{
		SetPanelSize (base.transform.GetComponent<RectTransform> ().sizeDelta.y, topPanel.gameObject.activeSelf, panelState);
	}

	/// <summary>
	/// Width is the bottom background's width minus 20; portrait adds the 20 back for full width.
	/// Portrait also places the centre so the bottom edge sits 10 above BOTTOM_END. For example,
	/// BOTTOM_END -640 with height 1000 gives y = -640 + 500 + 10 = -130.
	/// </summary>
	public void SetPanelSize(float height, bool showTopPanel, BottomPanelState panelState) 
	{
		RectTransform bottomBG = GameTableController.Instance.BottomBG;
		Vector2 panelSize = new Vector2 (bottomBG.sizeDelta.x - 20f, height > 0 ? height : bottomBG.sizeDelta.y - 20f);
		Vector2 panelPos = bottomBG.localPosition;
		panelPos.x = this.transform.localPosition.x;

		if (!GlobalData.Instance.IsLandscape) 
		{
			panelPos.y = GameConstants.BOTTOM_END + panelSize.y * 0.5f + 10f;
			panelSize.x += 20f;
		}

		SetPanelSize (panelSize, panelPos, showTopPanel, panelState);
	}
		
	/// <summary>
	/// Sizes the window first, then reads its sizeDelta back to fit the middle panel. The middle
	/// panel loses the top panel's height if shown, and the bottom panel's height only with
	/// explanation. For example, total 1000, top 100, bottom 200 gives height 700 and y offset (200
	/// - 100) / 2 = 50, placing it between the two.
	/// </summary>
	public void SetPanelSize(Vector2 panelSize, Vector2 panelPosition, bool showTopPanel, BottomPanelState panelState = BottomPanelState.DontShowExplanation)
	{
		currentBottomPanelState = panelState;
		ViewUtils.SetSize (this.transform, panelSize);
		this.transform.localPosition = panelPosition;
		topPanel.gameObject.SetActive (showTopPanel);
		middlePanel.gameObject.SetActive (true);
		bottomPanel.gameObject.SetActive (currentBottomPanelState != BottomPanelState.HideBottomPanel);
		// The explanation option is hidden again on every resize.
		explanationOption.SetActive (false);

		float heightToReduce = showTopPanel ? topPanel.rect.height : 0f;
		float heightToAdd = currentBottomPanelState == BottomPanelState.ShowBottomPanelWithExplanation ? bottomPanel.rect.height : 0f;
		Vector2 panelSizeDelta = this.transform.GetComponent<RectTransform> ().sizeDelta;
		ViewUtils.SetHeight (middlePanel, panelSizeDelta.y - heightToReduce - heightToAdd);
		ViewUtils.SetYPos (middlePanel, (heightToAdd - heightToReduce) * 0.5f);
	}

	/// <summary>
	/// Slides horizontally to the bottom background's x, or off to TOTAL_SCREEN_WIDTH to hide; it
	/// animates over 0.2 s with DOTween when requested.
	/// </summary>
	public void ShowPanel(bool show, bool animate) 
	{
		float destination = show ? GameTableController.Instance.BottomBG.localPosition.x : GameConstants.TOTAL_SCREEN_WIDTH;
		if (animate) 
		{
			this.transform.DOLocalMoveX (destination, .2f);
		} 
		else 
		{
			ViewUtils.SetXPos (this.transform, destination);
		}
	}
		
	public void SavingInAFile(FileStructureNode savingFile)
	{
		this.savingFile = savingFile;
	}

	/// <summary>
	/// Loads the PGN contents and then forgets both the question and the target file. A later save
	/// therefore takes the request-structure path instead of editing.
	/// </summary>
	public void LoadQuestionFromPGN(PGNLinkData questionData) 
	{
		this.LoadQuestionData (questionData);
		currentQuestion = null;
		savingFile = null;
	}

	/// <summary>
	/// Activates the object for the duration of the load so the sub-window is set up while active,
	/// then restores the earlier active state.
	/// </summary>
	public void LoadQuestionData(PGNLinkData questionData, bool setupBoard = true, CommonUtils.GenericCallback onLoadCallback = null) 
	{
		bool isActive = this.gameObject.activeSelf;
		this.gameObject.SetActive (true);

		currentQuestion = questionData;
		if (currentQuestion != null) 
		{
			// Clearing the name guarantees onQuestionTypeChanged builds a fresh sub-window instead
			// of taking its same-type shortcut.
			QuestionType = "";
			ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
			Board.Instance.DescriptionInput = currentQuestion.QuestionTitle;
			hintInput.Description = currentQuestion.QuestionHint;
			// Stored difficulty is 1-based, so 1 maps to puzzleDifficultyLevel[0].
			this.QuestionDifficulty = abFeatures.puzzleDifficultyLevel [currentQuestion.QuestionDifficulty - 1];
			BaseQuestion question = questionData.LoadedCourseQuestion;
			// The enum value indexes courseQuestionType directly, relying on matching order.
			onQuestionTypeChanged (abFeatures.courseQuestionType [(int)currentQuestion.QuestionType], currentQuestion.QuestionType);

			// An attached BaseQuestion is copied into the link data and its move list is built
			// before the sub-window reads it.
			if (question != null) 
			{
				questionData.SetData (question);
				questionData.GenerateMovesListFromCourse (PGNLinkData.NodeVisitState.VisitedForCoaches);
			}
			questionWindow.LoadQuestionData (currentQuestion, setupBoard);

			this.gameObject.SetActive (isActive);

			if (onLoadCallback != null)
				onLoadCallback ();

			setQTypeText ();
		}
	}

	/// <summary>
	/// The popup opens preselected with the current type and difficulty. Its confirm callback
	/// applies the difficulty first, then the type, so the type change sees the new difficulty.
	/// </summary>
	public void OnQuestionTypeClick(bool playSound)
	{
		if (playSound)
			AudioObject.Instance.PlayButtonClick ();
		CourseQuestionTypePopup questionTypePopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseQuestionTypePopup> (PopupLayer.Instance.Layer2, true);
		questionTypePopup.SetSelected (QuestionType, QuestionDifficulty, () => {
			this.QuestionDifficulty = questionTypePopup.SelectedDifficulty;
			this.onQuestionTypeChanged (questionTypePopup.SelectedQuestionName, questionTypePopup.SelectedQuestionType);
		});
		questionTypePopup.showPopup ();
	}

	/// <summary>
	/// Choosing the same name again re-runs OnDisable and LoadQuestionOnEnable, which act only in
	/// online coaching, instead of rebuilding the sub-window.
	/// </summary>
	private void onQuestionTypeChanged(string questionTypeText, MessageDataConstants.CourseQuestionType questionType) 
	{
		if (questionTypeText.Equals (this.QuestionType)) 
		{
			this.OnDisable ();
			this.LoadQuestionOnEnable ();
			return;
		}

		this.QuestionType = questionTypeText;
		setQTypeText ();

		// The old sub-window is destroyed only after the new one has been created under the same
		// holder.
		GameObject previousQuestionUI = null;
		if (questionWindow != null)
			previousQuestionUI = questionWindow.gameObject;

		loadPGNButton.SetActive (true);

		switch(questionType)
		{
		case MessageDataConstants.CourseQuestionType.Theory:
			loadPGNButton.SetActive (false);
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<TheoryQuestionWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.Video:
			loadPGNButton.SetActive (false);
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<VideoQuestionWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.YesNo:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<YesNoQuestionWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.MultipleChoice:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<MultipleChoiceQuestionWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.WriteNotation:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<WriteBoardNotationWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.MarkOnBoard:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<MarkOnTheBoardWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.IdentifyChessmen:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<IdentifyChessmenWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<RelativeValueQuestionWindow> (this.listHolder, true);
			break;
		// MoveSingleSide, IdentifyBoardAfterMoves and Puzzle share the puzzle sub-window;
		// unmatched types fall back to the game sub-window.
		case MessageDataConstants.CourseQuestionType.MoveSingleSide:
		case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves:
		case MessageDataConstants.CourseQuestionType.Puzzle:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<PuzzleQuestionWindow> (this.listHolder, true);
			break;
		case MessageDataConstants.CourseQuestionType.Game:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<GameQuestionWindow> (this.listHolder, true);
			break;
		default:
			this.questionWindow = PrefabHandler.Instance.getNewPrefab<GameQuestionWindow> (this.listHolder, true);
			break;
		}

		if (previousQuestionUI != null)
			Destroy (previousQuestionUI);

		this.questionWindow.gameObject.SetActive (true);
		// Both the back-reference and the enum type must be set before SetupBoard, which reads
		// questionWindow.QuestionType.
		this.questionWindow.CourseQuestionCreationWindow = this;
		this.questionWindow.QuestionType = questionType;

		SetupBoard ();
	}

	public void SetupBoard()
	{
		if (questionWindow != null) 
		{
			questionWindow.SetBoard ();

			// Keeps the bottom panel's current visibility. IdentifyBoardAfterMoves always drops
			// the explanation space, and IdentifyChessmen uses the full-screen height.
			BottomPanelState panelState = bottomPanel.gameObject.activeSelf ? BottomPanelState.ShowBottomPanelWithExplanation : BottomPanelState.HideBottomPanel;
			panelState = questionWindow.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves ? BottomPanelState.DontShowExplanation : panelState;
			SetPanelSize (questionWindow.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen, panelState);
		}
	}

	/// <summary>
	/// The next three methods forward board events to the sub-window and need one to exist.
	/// </summary>
	public void RecordMove(List<string[]> moveList)
	{
		this.questionWindow.RecordMove (moveList);
	}

	public void AutoStopMovePlay()
	{
		this.questionWindow.AutoStopMovePlay ();
	}

	public void OnSelectedSquareChange(Square square)
	{
		this.questionWindow.OnSelectedSquareChange (square);
	}

	/// <summary>
	/// After validation passes, online coaching always requests the DB structure. Otherwise an
	/// existing question is edited, then a chosen file is appended to, and only then is the
	/// structure requested.
	/// </summary>
	public void OnSaveClicked()
	{
		AudioObject.Instance.PlayButtonClick ();

		string errorMessage = validateQuestion ();
		if (errorMessage.Length <= 0) 
		{
			if (GameTableController.Instance.IsOnlineCoaching) 
			{
				BaseController.Instance.RequestMyDBStructure (MessageDataConstants.DBFileType.CourseQuestion);
			} 
			else if (currentQuestion != null) 
			{
				this.UpdateQuestion ();
			}
			else if (savingFile != null) 
			{
				this.AppendCourseQuestion (savingFile.fileID);
			} else 
			{
				BaseController.Instance.RequestMyDBStructure (MessageDataConstants.DBFileType.CourseQuestion);
			}
		}
	}

	/// <summary>
	/// Acts only in online coaching: rebuilds the board when there is no question yet, otherwise
	/// reloads the stored one.
	/// </summary>
	public void LoadQuestionOnEnable()
	{
		if (GameTableController.Instance.IsOnlineCoaching) 
		{
			if (currentQuestion == null)
				this.SetupBoard ();
			else
				this.LoadQuestionData (currentQuestion);
		}
	}

	/// <summary>
	/// Also called directly from onQuestionTypeChanged. generateQuestion(null) always replaces
	/// currentQuestion, so the dereferences below cannot see null.
	/// </summary>
	public void OnDisable()
	{
		if (GameTableController.Instance.IsOnlineCoaching) 
		{
			this.generateQuestion (null);

			// For these four types, inputs that fail validation leave the question with no answers
			// instead of partial ones.
			switch (currentQuestion.QuestionType) 
			{
			case MessageDataConstants.CourseQuestionType.YesNo:
			case MessageDataConstants.CourseQuestionType.MarkOnBoard:
			case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
			case MessageDataConstants.CourseQuestionType.WriteNotation:
				{
					string error = questionWindow.ValidateInputs ();
					if (error.Length > 0) 
					{
						currentQuestion.CourseAnswers.Clear ();
					} 
					break;
				}
			}

			// A puzzle with no recorded answers keeps the current board position as its FEN.
			if (currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.Puzzle 
			     && currentQuestion.CourseAnswers.Count == 0)
			{
				currentQuestion.FEN = Board.Instance.GetCurrentBoardFENString (null);
			}
		}
	}
		
	/// <summary>
	/// Generates before validating so the sub-window's current inputs are captured in a fresh
	/// currentQuestion.
	/// </summary>
	public void OnAssignClick()
	{
		AudioObject.Instance.PlayButtonClick ();

		this.generateQuestion (null);
		string errorMessage = validateQuestion ();
		if (errorMessage.Length <= 0) 
		{
			CourseAssignPopup courseAssignPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup> (PopupLayer.Instance.Layer2, true);

			List<PGNLinkData> pgnQuestions = getPGNQuestionList ();

			if (GameTableController.Instance.IsOnlineCoaching) 
			{
				// Numbers questions on from the latest task ID. For example, latest 7 with three
				// questions gives Index and QuestionID 8, 9 and 10.
				int taskID = GameTableController.Instance.LatestTaskID;

				int n = pgnQuestions.Count;
				for (int i = 0; i < n; i++) 
				{
					taskID++;

					pgnQuestions [i].Index = taskID;
					pgnQuestions [i].QuestionID = taskID;
				}
			}

			courseAssignPopup.SetData (null, false, pgnQuestions);
			courseAssignPopup.showPopup ();
		} 
	}

	public void OnLoadPGN()
	{
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.OnUploadPGNClick (false, false);
	}

	public void OnLoadMyCourse()
	{
		AudioObject.Instance.PlayButtonClick ();
		BaseController.Instance.RequestMyDBStructure (MessageDataConstants.DBFileType.LoadForCoaching);
	}

	/// <summary>
	/// Returns an empty string when the question is valid. IdentifyChessmen skips the title check
	/// because generateQuestion gives it a fixed title. Any error is also shown in a popup.
	/// </summary>
	private string validateQuestion()
	{
		string errorMessage;
		if(questionWindow.QuestionType != MessageDataConstants.CourseQuestionType.IdentifyChessmen &&  Board.Instance.DescriptionInput.Length <= 0)
		{
			errorMessage = "Please enter the Question Title.";
		}
		else
		{
			errorMessage = questionWindow.ValidateInputs ();
		}

		if (errorMessage.Length > 0) 
		{
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
			informationPopup.SetMessage ("Error", errorMessage, "Okay");
			informationPopup.showPopup ();
		}
		return errorMessage;
	}

	/// <summary>
	/// Reuses currentQuestion, clearing only its answers, so fields the form does not set stay on
	/// the edited record.
	/// </summary>
	public void UpdateQuestion()
	{
		generateQuestion (currentQuestion);
		EditCourseQuestionRequest request = new EditCourseQuestionRequest ();
		request.courseQuestion = currentQuestion.GetCoachCourseQuestion ();
		MessageHandler.Instance.SendMessage (request);
	}

	/// <summary>
	/// Sends every question built from the form in a single message marked as the last one.
	/// </summary>
	public void AppendCourseQuestion(long fileID)
	{
		generateQuestion (null);

		List<CoachCourseQuestion> allQuestions = getQuestionList ();
		AppendCourseQuestionRequest request = new AppendCourseQuestionRequest ();
		request.fileID = fileID;
		request.courseQuestionList = allQuestions;
		request.isLastMessage = true;
		request.isLoadingFromPGN = false;
		MessageHandler.Instance.SendMessage (request);
	}

	/// <summary>
	/// With null, a new PGNLinkData replaces currentQuestion. With a given question, its answers
	/// are cleared so AddPGNData repopulates them instead of appending to old ones.
	/// </summary>
	private void generateQuestion(PGNLinkData questionData = null)
	{
		ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();

		if (questionData == null) 
		{
			currentQuestion = new PGNLinkData ();
		} 
		else 
		{
			currentQuestion = questionData;
			currentQuestion.CourseAnswers.Clear ();
		}

		if (questionWindow.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
		{
			currentQuestion.QuestionTitle = "Identify the Chessman, it's value and the notation.";
		} 
		else 
		{
			currentQuestion.QuestionTitle = Board.Instance.DescriptionInput;
		}

		currentQuestion.QuestionHint = hintInput.Description;
		// Converts the difficulty name back to its 1-based stored number.
		currentQuestion.QuestionDifficulty = abFeatures.puzzleDifficultyLevel.IndexOf (QuestionDifficulty) + 1;
		currentQuestion.QuestionType = questionWindow.QuestionType;

		// The chessmen sub-window's question index is reset before the first AddPGNData, so the
		// extra questions built later follow on from the start.
		if (questionWindow.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
		{
			((IdentifyChessmenWindow)questionWindow).ResetQuestionIndex ();
		}

		questionWindow.AddPGNData (currentQuestion);
	}

	/// <summary>
	/// The first entry is always currentQuestion. IdentifyChessmen adds five more blank questions
	/// sharing its title, hint, difficulty and time, each filled by AddPGNData, giving six in all.
	/// </summary>
	private List<CoachCourseQuestion> getQuestionList()
	{
		List<CoachCourseQuestion> allQuestion = new List<CoachCourseQuestion> ();

		allQuestion.Add (currentQuestion.GetCoachCourseQuestion());

		if (currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen) 
		{
			for (int i = 0; i < 5; i++) 
			{
				PGNLinkData pgnData = new PGNLinkData ();

				pgnData.QuestionTitle = currentQuestion.QuestionTitle;
				pgnData.QuestionDifficulty = currentQuestion.QuestionDifficulty;
				pgnData.QuestionType = currentQuestion.QuestionType;
				pgnData.IdealTimeToSolveInSeconds = currentQuestion.IdealTimeToSolveInSeconds;
				pgnData.QuestionHint = currentQuestion.QuestionHint;
				questionWindow.AddPGNData (pgnData);

				allQuestion.Add (pgnData.GetCoachCourseQuestion ());
			}
		} 
		else if(currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.Game)
		{
			// For Game, each selected game type gets one entry. For types A, B and C, titles
			// become "T - A", "T - B" and "T - C". The suffix is added to the message copy, so
			// clones of currentQuestion keep the bare title.
			List<MessageDataConstants.GameQuestionType> selectedGameTypes = questionWindow.SelectedGameQuestionTypes;
			int count = selectedGameTypes.Count;
			allQuestion [0].title += " - " + selectedGameTypes [0].ToString ();

			if (count > 0) 
			{
				for (int i = 1; i < count; i++) 
				{
					PGNLinkData pgnData = this.currentQuestion.Clone ();

					questionWindow.AddPGNData (pgnData);
					pgnData.GameLearnType = selectedGameTypes [i];

					CoachCourseQuestion coachCourseQuestion = pgnData.GetCoachCourseQuestion ();
					coachCourseQuestion.title += " - " + selectedGameTypes [i].ToString ();

					allQuestion.Add (coachCourseQuestion);
				}
			}
		}

		return allQuestion;
	}

	/// <summary>
	/// Mirrors getQuestionList but returns the link objects themselves, which OnAssignClick passes
	/// on to the assign popup.
	/// </summary>
	private List<PGNLinkData> getPGNQuestionList()
	{
		List<PGNLinkData> allQuestion = new List<PGNLinkData> ();

		allQuestion.Add (currentQuestion);

		if (currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen) 
		{
			for (int i = 0; i < 5; i++) 
			{
				PGNLinkData pgnData = new PGNLinkData ();

				pgnData.QuestionTitle = currentQuestion.QuestionTitle;
				pgnData.QuestionDifficulty = currentQuestion.QuestionDifficulty;
				pgnData.QuestionType = currentQuestion.QuestionType;
				pgnData.IdealTimeToSolveInSeconds = currentQuestion.IdealTimeToSolveInSeconds;
				pgnData.QuestionHint = currentQuestion.QuestionHint;

				questionWindow.AddPGNData (pgnData);
				allQuestion.Add (pgnData);
			}
		} 
		else if (currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.Game) 
		{
			List<MessageDataConstants.GameQuestionType> selectedGameTypes = questionWindow.SelectedGameQuestionTypes;
			int count = selectedGameTypes.Count;
			if (count > 0) 
			{
				for (int i = 1; i < count; i++) 
				{
					PGNLinkData pgnData = this.currentQuestion.Clone();

					questionWindow.AddPGNData (pgnData);
					pgnData.GameLearnType = selectedGameTypes [i];
					pgnData.QuestionTitle += " - " + selectedGameTypes [i].ToString();

					allQuestion.Add (pgnData);
				}
			}
			// Added after cloning, so the clones do not carry the first type's suffix; this
			// changes currentQuestion's own title.
			allQuestion [0].QuestionTitle += " - " + selectedGameTypes [0].ToString();
		}

		return allQuestion;
	}

	/// <summary>
	/// Any open course list popup gets the response and is closed before the result is shown. A
	/// null or blank errorMessage counts as success.
	/// </summary>
	public void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
	{
		if (PrefabHandler.Instance.IsOpen<CourseListPopup> ())
		{
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> ().OnAppendCourseQuestionResponse (response);
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> ().hidePopup ();
		}

		if (response.errorMessage == null || response.errorMessage.Trim().Length == 0) 
		{
			string uploadingMessage = "Question Uploaded Successfully.";
			if (savingFile != null)
				uploadingMessage = "Question Successfully Uploaded to\n'" + savingFile.nodeName + "'.";

			bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
			ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2, true);
			confirmationPopup.SetMessage ("Success", uploadingMessage);
			confirmationPopup.SetYesNoButtonText ("Add Another Question", isOnlineCoaching ? "Assign" : "Go Back");
			// The success popup can only be left through its two buttons. "Add Another Question"
			// clears the form and reopens the type picker. The other button assigns in online
			// coaching or goes back otherwise.
			confirmationPopup.CloseWithBackButton = false;
			confirmationPopup.CloseWithOutsideClick = false;
			confirmationPopup.ShowCloseButton = false;
			confirmationPopup.SetCallback (() => {
				AudioObject.Instance.PlayButtonClick ();
				this.ClearQuestion ();
				this.OnQuestionTypeClick(false);
				confirmationPopup.hidePopup ();
			}, () => {
				if (isOnlineCoaching)
					this.OnAssignClick ();
				else
					BaseController.Instance.OnBackButtonClicked ();
				confirmationPopup.hidePopup ();
			});
			confirmationPopup.showPopup ();
		} 
		else 
		{
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2, true);
			informationPopup.SetMessage ("Failure", response.errorMessage, "Okay");
			informationPopup.showPopup ();

			// A question without a positive FileID is dropped after a failure, so the next save
			// does not take the edit path for it.
			if (currentQuestion.FileID <= 0)
				currentQuestion = null;
		}
	}

	/// <summary>
	/// For example, type "Puzzle" and difficulty "Easy" give "Puzzle with Easy Difficulty"; online
	/// coaching shows just "Puzzle".
	/// </summary>
	private void setQTypeText()
	{
		bool isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
		actualQTypeText.text = shadowQTypeText.text = this.QuestionType + (isOnlineCoaching ? "" : " with " + this.QuestionDifficulty + " Difficulty");
	}

	/// <summary>
	/// Prefers the edited question's file, then the chosen saving file, and returns -1 when neither
	/// exists.
	/// </summary>
	public long CurrentFileID {
		get 
		{
			if (currentQuestion == null) 
			{
				if (savingFile == null)
					return -1;
				else
					return savingFile.fileID;
			}
			else
			{
				return currentQuestion.FileID;
			}

		}
	}

	public void ResetQuestionObject()
	{
		currentQuestion = null;
	}

	/// <summary>
	/// Both flags are false when no sub-window exists yet.
	/// </summary>
	public bool HasAnalysisMove
	{
		get 
		{
			if (questionWindow != null) 
			{
				return questionWindow.HasAnalysisMove;
			}
			return false;
		}
	}
	public bool HasSelectedAboveFirstMove
	{
		get 
		{
			if (questionWindow != null) 
			{
				return questionWindow.HasSelectedAboveFirstMove;
			}
			return false;
		}
	}

	/// <summary>
	/// Clears the title, hint and sub-window inputs and forgets the question, so the next save no
	/// longer edits it; it needs an existing sub-window.
	/// </summary>
	public void ClearQuestion()
	{
		Board.Instance.DescriptionInput = "";
		hintInput.Description = "";
		questionWindow.ClearQuestion ();
		currentQuestion = null;
	}
}
