/*
 * Displays one completed coaching task. It sets the shared board to the task's position, fills a
 * chat box with answers and discussion, and refills the game's participant dictionary. SetData is
 * the entry point and runs fixed steps: task data (FEN, side to move, rating calculation,
 * participant sort), then board, answers, chat, and finally sizing. The chat box and text entry
 * are cloned from TeamGameChat references in Awake, so they exist before SetData uses them. Later
 * chat, variation and running-task events update the chat box, and move suggestions are sent as a
 * TaskDiscussionVariation for the task shown.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;

public class CompletedTaskPanel : MonoBehaviour {
	private ChatBox chatBox;
	private TextEnter textEnter;
	private TaskDiscussion discussionData;
	private bool isWhiteToPlay;
	private string []currentFen;
	/// <summary>
	/// Also set on TeamGameChat.Instance, so the chat side uses the same calculation as the board's
	/// solve status.
	/// </summary>
	private PuzzleRatingCalculation puzzleRatingCalculation;
	public bool IsHistoryPanel {
		get;
		set;
	}
	private void Awake () {
		if (chatBox == null) {
			chatBox = Instantiate (TeamGameChat.Instance.ChatBoxReference, transform,false);
			chatBox.gameObject.SetActive (true);
		}
		if (textEnter == null) {
			textEnter = Instantiate (TeamGameChat.Instance.TextEnterReference, transform,false);
			textEnter.gameObject.SetActive (true);
		}
	}
	private void setSize () {
		// Chat box height is the panel height minus 14; for example, 600 gives 586. Width 250 is
		// passed to the chat box, and the text entry's right edge is set to width minus 255, so a
		// width of 400 gives 145.
		int totalHeight = 7;
		Vector2 currentSize = ((RectTransform)transform).rect.size;
		// This local variable hides the field. It is true when puzzleResult equals the WhiteToPlay
		// or BlackToPlay status code, which is not the FEN side-to-move flag.
		bool isWhiteToPlay = discussionData.task.puzzleResult == MessageDataConstants.PuzzleCompletionStatus.WhiteToPlay.GetHashCode () ||
			discussionData.task.puzzleResult == MessageDataConstants.PuzzleCompletionStatus.BlackToPlay.GetHashCode ();
		ViewUtils.SetSize (chatBox.transform, currentSize.x, currentSize.y - totalHeight * 2);
		chatBox.transform.localPosition = new Vector3 (0, 0);
		chatBox.SetSize (currentSize.x, 250, isWhiteToPlay, true,IsHistoryPanel);
		textEnter.SetPlaceHolder ("Discuss");
		textEnter.SetRightEdgeValue (currentSize.x - 250 - 5);
	}
	public void SetData (TaskDiscussion taskDiscussion) {
		// Forces the AssigningTaskPanel preference to true while the setup steps run, then
		// restores the earlier value before sizing.
		bool currentPrefState = LocalStorageUtils.getBooleanValue ("AssigningTaskPanel");
		LocalStorageUtils.storeLocally ("AssigningTaskPanel", true);
		discussionData = taskDiscussion;
		textEnter.gameObject.SetActive (!IsHistoryPanel);
		// setupTaskData must run first. It fills currentFen, isWhiteToPlay and
		// puzzleRatingCalculation, which setupBoard and setupAnswers read, and it sorts
		// participants before the board looks for the current player.
		setupTaskData ();
		setupBoard ();
		setupAnswers ();
		setupChatList ();
		LocalStorageUtils.storeLocally ("AssigningTaskPanel", currentPrefState);
		setSize ();
	}
	private void setupTaskData () {
		// The second FEN field gives the side to move. For example, "... b KQkq - 0 1" means
		// black, and a FEN with no second field defaults to white.
		currentFen = discussionData.task.fen.Split (ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
		isWhiteToPlay = currentFen.Length > 1 ? "w".Equals (currentFen [1]) : true;
		GameTableController.Instance.IdealTimeToSolveInSeconds = discussionData.task.idealTimeToSolve;
		puzzleRatingCalculation = Utilities.GetPuzzleRatingCalculation (discussionData.task);
		TeamGameChat.Instance.PuzzleRatingCalculation = puzzleRatingCalculation;
		sortPlayerData ();
	}
	private void setupAnswers () {
		bool isExplanation = discussionData.task.type == MessageDataConstants.CourseQuestionType.ExplanatoryAlgo.GetHashCode ();
		if (!isExplanation) {
			chatBox.UpdateTaskDiscussion (discussionData, isWhiteToPlay);
		}
		Dictionary<long, BasePlayer> participants = GameTableController.Instance.Participants;
		// The shared participants dictionary is cleared and refilled with this task's players.
		// Dictionary.Add throws if a playerId appears twice.
		participants.Clear ();
		if (discussionData.participants != null) {
			foreach (OnlineCoachingPlayer player in discussionData.participants) {
				participants.Add (player.playerId, player);
			}
		}
	}

	private void setupBoard () {
		CoachingTaskMessage task = discussionData.task;
		Board.Instance.AlwaysDisableBoard = false;
		Board.Instance.IsBoardVisible = true;
		Board.Instance.HideBothTimers ();
		Board.Instance.ShowQuestionAndHint (task.taskID + ": " + task.title, task.hint);
		Board.Instance.IsRecording = true;
		Board.Instance.FreeMovement = false;
		Board.Instance.RemovePuzzleCreatorView ();
		// Finds the viewing player among the participants and shows their solve status. If the
		// viewer is not found, the non-explanatory path labels them "Question Owner" instead.
		int playerCount = discussionData.participants.Count;
		bool foundMe = false;
		for (int i = 0; i < playerCount; i++) {
			if (discussionData.participants [i].playerId == CommonLib.PlayerInfo.Instance.playerId) {
				foundMe = true;
				Board.Instance.SetSolveStatus (discussionData.participants [i], puzzleRatingCalculation, (MessageDataConstants.CourseQuestionType)discussionData.task.type);
				break;
			}
		}
		// Explanatory tasks show a video from the first answer's moveNames on a full-screen
		// background instead of a position.
		if (discussionData.task.type == MessageDataConstants.CourseQuestionType.ExplanatoryAlgo.GetHashCode ()) {
			GameTableController.Instance.SetSingleFullScreenBG ();
			Board.Instance.SetBoardPosition (0, 0);
			Board.Instance.SetVideoHolder (discussionData.task.answerList [0].moveNames, true, false);
		} else {
			if (task.fen != null && task.fen.Length > 0) {
				Board.Instance.SetupInitialBoard (task.fen, isWhiteToPlay);
				Board.Instance.setupBoard (currentFen, false, true);
			}
			Board.Instance.EnableMarkSquaresButton = false;
			Board.Instance.RotateBoard = task.rotateBoard;
			// Task type codes numerically below VideoQuestion keep the board permanently disabled.
			Board.Instance.AlwaysDisableBoard = task.type < MessageDataConstants.CourseQuestionType.VideoQuestion.GetHashCode ();
			Board.Instance.DisabledBoardAlpha (0);
			Board.Instance.IsBoardSquareSelection = false;
			Board.Instance.SelectSquares (task.selectedSquares);
			Board.Instance.DrawArrows (task.arrowList);
			// IdentifyPiece tasks take the pieces to identify from the first answer's
			// moveNotations.
			if (discussionData.task.type == MessageDataConstants.CourseQuestionType.IdentifyPiece.GetHashCode ()) {
				Board.Instance.SetIdentifyChessmen (discussionData.task.answerList [0].moveNotations);
			}
			if (!foundMe) {
				Board.Instance.ShowMeAsPuzzleOwner ("Question Owner");
			}
		}
	}
	private void setupChatList () {
		// A null chat list is replaced by an empty list stored on the discussion, so the chat box
		// always gets a list.
		if (discussionData.chatList == null) {
			discussionData.chatList = new List<OnlineCoachingChat> ();
		}
		chatBox.ReceivedChatList<OnlineCoachingChat> (discussionData.chatList, true, true);
	}
	private void sortPlayerData () {
		discussionData.participants.Sort (ViewUtils.SortSolvePlayer);
	}
	public void AutoStopMovePlay () {
		chatBox.AutoStopMovePlay ();
	}
	public void OnTaskChat (OnlineCoachingTaskChat taskChat) {
		chatBox.ReceivedDiscussionChat (taskChat.chat);
	}
	public void OnTryingTaskAnswerRequest (TryingTaskAnswerRequest answerRequest) {
		// Only the first participant whose ID matches the playing player is updated.
		foreach (OnlineCoachingPlayer player in discussionData.participants) {
			if (player.playerId == answerRequest.playingPlayer) {
				chatBox.UpdateRunningTaskOfAPlayer (player, false);
				break;
			}
		}
	}

	public void OnRunningTaskOfAPlayer (OnlineCoachingPlayer runningTask) {
		chatBox.UpdateRunningTaskOfAPlayer (runningTask);
	}
	public void OnTaskDiscussionVariation (TaskDiscussionVariation discussionVariation) {
		chatBox.OnTaskDiscussionVariation (discussionVariation, isWhiteToPlay);
	}
	public int TaskID {
		get {
			// Returns -1 before any data has been set.
			return discussionData != null ? discussionData.task.taskID : -1;
		}
	}
	public void SendTaskMoveSuggestion (int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove) {
		MessageHandler.Instance.SendMessage (new TaskDiscussionVariation () {
			coachingID = GameTableController.Instance.CoachingID,
			taskID = discussionData.task.taskID,
			variation = new Messages.DiscussionVariation () {
				sendingPlayer = CommonLib.PlayerInfo.Instance.playerId,
				variation = new TaskAnswerVariation () { moveNames = moveNames, moveNotations = moveNotations }
			}
		});
	}
}
