/*
 * Holds the current question and its correct answers, runs submit, save and in-progress
 * validation, and leaves answer gathering, error checks and GUI restore to subclasses through
 * virtual hooks. SetCourseQuestion must run first, since submitting and validating read
 * currentQuestion and answerList. Both paths branch on whether the question is a CourseQuestion or
 * a CoachingTaskMessage and send the matching request through MessageHandler. isValidAnswer and
 * WaitingForValidateResponse are the shared state: a Submit starts with isValidAnswer true, Save
 * and validation set it false, and a pending validation blocks a real Submit.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class CourseBaseAnswerWindow : MonoBehaviour {
	[SerializeField]
	protected RectTransform listHolder;

	protected BaseQuestion currentQuestion;

	protected const string ERROR_TAG = "Error:";

	/// <summary>
	/// Correct answers copied from the question. SetCourseQuestion rebuilds it on each call, and it
	/// stays empty when the question has no answers or is neither supported type.
	/// </summary>
	protected List<BasePuzzleVariation> answerList;

	/// <summary>
	/// When false, validateAnswerInput does nothing. It can only be changed through the write-only
	/// EvaluateAnswerInput property.
	/// </summary>
	private bool evaluateAnswerInput = true;

	/// <summary>
	/// Set true when a trying-answer request is sent. While it is true, sendSubmitMessage drops
	/// Submit requests but still sends Save. validateAnswerInput clears it at its start, and other
	/// code can clear it through the setter.
	/// </summary>
	public bool WaitingForValidateResponse{ get; set; }

	public bool ValidatedDueToDelete{ get; set; }

	public CourseAnswerWindow AnswerWindowHolder{ get; set; }

	/// <summary>
	/// Reset for each action. It is true at the start of a Submit and false for Save and during
	/// validation. Subclass checkForErrors overrides compare answers only while it is true, and
	/// they set it false on a mismatch.
	/// </summary>
	protected bool isValidAnswer = true;

	/// <summary>
	/// Sizes the window to its parent. For coaching tasks it also moves the window back to the
	/// local origin.
	/// </summary>
	public virtual void SetWindowSize(){
		if(GameTableController.Instance.IsCoachingTask)
			transform.localPosition = Vector2.zero;
		
		(transform as RectTransform).sizeDelta = (transform.parent as RectTransform).sizeDelta;	
	}

	public void SetCourseQuestion(BaseQuestion question, bool IsEvaluation) => SetCourseQuestion(question);
	/// <summary>
	/// Copies the correct answers and calls setSavedAnswers only when at least one variation was
	/// previously submitted. It then locks the board and hides it at alpha 0, so subclasses that
	/// need the board must re-enable it after calling this.
	/// </summary>
	public virtual void SetCourseQuestion(BaseQuestion question){
		currentQuestion = question;
		answerList = new List<BasePuzzleVariation>();
		if(question is CourseQuestion){
			CourseQuestion courseQuestion = question as CourseQuestion;
			if(courseQuestion.answerList != null){
				foreach (var item in courseQuestion.answerList) {
					answerList.Add(item);
				}
			}
			PlayerCourse mySavedSolution = (courseQuestion).questionItem.mySolution;
			if (mySavedSolution != null && mySavedSolution.submittedVariations != null && mySavedSolution.submittedVariations.Count > 0) {
				setSavedAnswers<CourseAnswerVariation>(mySavedSolution.submittedVariations);
			}
		}
		else if(question is CoachingTaskMessage){
			CoachingTaskMessage coachingTaskMessage = question as CoachingTaskMessage;
			if(coachingTaskMessage.answerList != null){
				foreach (var item in coachingTaskMessage.answerList) {
					answerList.Add(item);
				}
			}
			OnlineCoachingPlayer mySolution = (coachingTaskMessage).mySolution;
			if (mySolution != null && mySolution.submittedVariations != null && mySolution.submittedVariations.Count > 0) {
				setSavedAnswers<TaskAnswerVariation>(mySolution.submittedVariations);
			}
		}
		Board.Instance.AlwaysDisableBoard = true;
		Board.Instance.DisabledBoardAlpha(0);
	}

	/// <summary>
	/// No-op hook that subclasses override to put saved variations back into their GUI. It runs
	/// after answerList has been filled.
	/// </summary>
	protected virtual void setSavedAnswers<T>(List<T> myAnswers) where T : BasePuzzleVariation {
		
	}

	public bool EvaluateAnswerInput{
		set{ evaluateAnswerInput = value; }
	}
		
	public void OnSubmitClick(){
		onSubmitWithSoundOption(true, MessageDataConstants.PuzzleVariationSubmitType.Submit);
	}

	/// <summary>
	/// Example: Save sets isValidAnswer false, so checkForErrors skips the correctness check and
	/// only missing input can block sending. On Submit, a checkForErrors that returns "" but clears
	/// isValidAnswer produces the wrong-answer popup instead of a send.
	/// </summary>
	protected void onSubmitWithSoundOption(bool playSound, MessageDataConstants.PuzzleVariationSubmitType submitType){
		
		if(playSound)
			AudioObject.Instance.PlayButtonClick();

        bool isSubmit = submitType == MessageDataConstants.PuzzleVariationSubmitType.Submit;
        isValidAnswer = isSubmit;
		string errors = checkForErrors ();
		if (errors.Length == 0 && submitType == MessageDataConstants.PuzzleVariationSubmitType.Submit && !isValidAnswer) {
			errors = "You have given a wrong answer.\n\nTry Again!!";
		}
		if (errors.Length == 0) {
            sendSubmitMessage(submitType);
		}
		else{
			//show error
			InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2,true);
			infoPopup.SetMessage("Error", errors,"Okay");
			infoPopup.showPopup();
		}
	}

    private void sendSubmitMessage(MessageDataConstants.PuzzleVariationSubmitType submitType)
    {
        bool isSubmit = submitType == MessageDataConstants.PuzzleVariationSubmitType.Submit;
        // A Submit is dropped silently while a validation response is pending. No popup appears
        // and onSuccessfullAnswerSubmit is not called.
        if(isSubmit && WaitingForValidateResponse)
            return;
        
        if (currentQuestion is CourseQuestion)
        {
            CourseQuestion currentCourseQuestion = currentQuestion as CourseQuestion;
            SubmitCourseAnswerRequest submitCourseAnswerRequest = new SubmitCourseAnswerRequest();
            submitCourseAnswerRequest.qID = currentCourseQuestion.questionItem.qID;
            submitCourseAnswerRequest.fileID = currentCourseQuestion.questionItem.fileID;
            submitCourseAnswerRequest.answer = getAllValidAnswers<CourseAnswerVariation>();
            submitCourseAnswerRequest.submitType = (int)submitType;
            // Tells the server whether a CourseScoreCalculation socket message is currently
            // stored.
            submitCourseAnswerRequest.hasScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>() != null;
            MessageHandler.Instance.SendMessage(submitCourseAnswerRequest, isSubmit);
        }
        else if (currentQuestion is CoachingTaskMessage)
        {
            SubmitTaskAnswerRequest submitTaskAnswerRequest = new SubmitTaskAnswerRequest();
            submitTaskAnswerRequest.coachingID = GameTableController.Instance.CoachingID;
            submitTaskAnswerRequest.taskID = (currentQuestion as CoachingTaskMessage).taskID;
            submitTaskAnswerRequest.submitType = (int)submitType;
            submitTaskAnswerRequest.answer = getAllValidAnswers<TaskAnswerVariation>();
            MessageHandler.Instance.SendMessage(submitTaskAnswerRequest, isSubmit);
            // Only saves of coaching-task answers are also passed to GameTableController.
            if(submitType == MessageDataConstants.PuzzleVariationSubmitType.Save){
                GameTableController.Instance.OnMyTaskAnswersSave(submitTaskAnswerRequest.answer);
            }
        }
        // Runs after sending for both Submit and Save.
        onSuccessfullAnswerSubmit();
    }
    /// <summary>
    /// Collects the answers and resets invalidMoveNo to 0, except for EndGame, BestMove, Replay,
    /// FreeStyle and Game questions, which keep the recorded value.
    /// </summary>
    private List<T> getAllValidAnswers<T>() where T : BasePuzzleVariation, new(){
        List<T> answerList = collectAnswer<T>();
        MessageDataConstants.CourseQuestionType questionType = (MessageDataConstants.CourseQuestionType)currentQuestion.type;
        if (questionType != MessageDataConstants.CourseQuestionType.EndGame && questionType != MessageDataConstants.CourseQuestionType.BestMove 
            && questionType != MessageDataConstants.CourseQuestionType.Replay && questionType != MessageDataConstants.CourseQuestionType.FreeStyle
            && questionType != MessageDataConstants.CourseQuestionType.Game)
        {
            foreach (T item in answerList)
            {
                item.invalidMoveNo = 0;
            }
        }
        return answerList;
    }

    protected void validateAnswerInput(){
		// Skipped when validation is switched off, when GameTableController does not want validate
		// moves, or while a move is being played. isValidAnswer is forced false so that subclass
		// checkForErrors reports only missing input and does not judge correctness.
		if (evaluateAnswerInput && GameTableController.Instance.SendValidateMove && !Board.Instance.IsPlayingMove) {
		
			bool isValidate = false;
            isValidAnswer = false;
			WaitingForValidateResponse = false;
			MessageDataConstants.CourseQuestionType questionType = (MessageDataConstants.CourseQuestionType)currentQuestion.type;
			// These two types bypass checkForErrors, so partial selections are also sent for
			// validation.
			if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen || questionType == MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen) {
				isValidate = true;
			}
			if (isValidate || checkForErrors ().Length == 0) {
				//collect this variation
				if (currentQuestion is CourseQuestion) {
					CourseQuestion currentCourseQuestion = currentQuestion as CourseQuestion;
					TryingCourseAnswerRequest tryingCourseAnswerRequest = new TryingCourseAnswerRequest ();
					tryingCourseAnswerRequest.qID = currentCourseQuestion.questionItem.qID;
					tryingCourseAnswerRequest.fileID = currentCourseQuestion.questionItem.fileID;
					tryingCourseAnswerRequest.tryingAnswer = currentAnswerToValidate<CourseAnswerVariation> ();
					// Null means nothing has been entered yet. In that case no request is sent and
					// WaitingForValidateResponse stays false.
					if (tryingCourseAnswerRequest.tryingAnswer != null) {
						WaitingForValidateResponse = true;
						MessageHandler.Instance.SendMessage (tryingCourseAnswerRequest, false);
					}
				}
				else if (currentQuestion is CoachingTaskMessage) {
					TryingTaskAnswerRequest tryingTaskAnswerRequest = new TryingTaskAnswerRequest ();
					tryingTaskAnswerRequest.coachingID = GameTableController.Instance.CoachingID;
					tryingTaskAnswerRequest.taskID = (currentQuestion as CoachingTaskMessage).taskID;
					tryingTaskAnswerRequest.playingPlayer = PlayerInfo.Instance.playerId;
					tryingTaskAnswerRequest.tryingAnswer = currentAnswerToValidate<TaskAnswerVariation> ();
					if (tryingTaskAnswerRequest.tryingAnswer != null) {
						WaitingForValidateResponse = true;
						MessageHandler.Instance.SendMessage (tryingTaskAnswerRequest, false);
					}
				}
			}
		}
	}

	protected virtual string checkForErrors(){
		
		return "";
	}

	//this is for just validate the user input even if he/she has not submitted, server might need to know the student status
	protected virtual T currentAnswerToValidate<T>() where T : BasePuzzleVariation, new(){
		// The default takes the first collected answer, or null when there is none.
		List<T> answerList = collectAnswer<T> ();
		if (answerList != null && answerList.Count > 0)
			return answerList [0];
		else
			return default(T);
	}

    /**
     * This method should collect the user input. 
     * Each subclass needs to override this appropriately
     * */
    protected virtual List<T> collectAnswer<T>() where T : BasePuzzleVariation, new(){
		return null;
	}

	/// <summary>
	/// Public access to the subclass's collectAnswer, returning the current GUI input.
	/// </summary>
	public List<T> GetSavedAnswerList<T>() where T : BasePuzzleVariation, new(){
		return collectAnswer<T>();
	}

	protected virtual void onSuccessfullAnswerSubmit(){
		
	}

	/// <summary>
	/// Turns listHolder off and on again after one delay, then repeats this after a second delay.
	/// It does nothing when no listHolder is assigned.
	/// </summary>
	protected void InactivateAndActivate(float delay = 0.01f){
		if (listHolder != null) {
			Scene0Controller.Instance.CallAfterDelay(delay, delegate {
				listHolder.gameObject.SetActive(false);
				listHolder.gameObject.SetActive(true);
				Scene0Controller.Instance.CallAfterDelay(delay, delegate {
					listHolder.gameObject.SetActive(false);
					listHolder.gameObject.SetActive(true);
				});
			});
		}
	}

	/// <summary>
	/// No-op defaults for board and server events. Windows that record moves override them.
	/// </summary>
	public virtual void RecordMove(List<string[]> moveList){}

	public virtual void AutoCallRemoveLastMove(){}

	public virtual void AutoStopMovePlay(){}

	public virtual void OnSelectedSquareChange(Square square){}

	public virtual void OnTryingCourseAnswerResponse(bool isValid){}

	/// <summary>
	/// Defaults for windows without move analysis: no analysis moves, no selection above the first
	/// move, nothing unsaved, and treated as already in variation analysis.
	/// </summary>
	public virtual bool HasAnalysisMove{
		get{ return false; }
	}

	public virtual bool HasSelectedAboveFirstMove{
		get{ return false; }
	}

	public virtual bool HasAnyUnsavedVariation{
		get{
			return false;
		}
	}

	public virtual bool IsInGameVariationAnalysis{
		get{ return true; }
	}

	public virtual void SaveAllVariations(){}
}
