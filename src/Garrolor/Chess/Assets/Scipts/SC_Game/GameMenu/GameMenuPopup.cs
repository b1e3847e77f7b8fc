/*
 * Sets up the in-game menu each time it slides in. It picks the visible buttons from the
 * controller's state (puzzle view, spectator, finished game, and the tournament rules for draw and
 * resign), sizes the popup from how many are shown, then slides in and refreshes the chat badge.
 * Each button handler plays the click and hides the popup, and all except OnAnalyze pass the
 * choice on to GameTableController.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class GameMenuPopup : BasePopup {

	//the 56 is height of the topmost button. We only adjust height for all
	//others since Puzzle view only has one fixed button. 
	private const int POPUP_HEIGHT = 56;
	/// <summary>
	/// Height added for each counted visible button.
	/// </summary>
	private const int INCREMENT = 90;

	[SerializeField]
	private GameObject offerDraw;
	[SerializeField]
	private GameObject resign;
	[SerializeField]
	private GameObject flipBoard;
	[SerializeField]
	private GameObject onVacation;
	[SerializeField]
	private GameObject iAmBack;

	[SerializeField]
	private GameObject analyze;
	[SerializeField]
	private GameObject chatWithOpponents;
	[SerializeField]
	private GameObject endDiscussion;
	[SerializeField]
	private GameObject participants;

	[SerializeField]
	private GameObject chatNotifIcon;
	[SerializeField]
	private Text chatNotifText;

	[SerializeField]
	private Text endDiscussionText;

	public override void SlidePopup (int slidePlace) {
		int buttonCount = 0;//(+1 for flip board).
		// Analyze, end discussion and participants are hidden in every state, and so is chat with
		// opponents, through the branches below.
		analyze.SetActive (false);//unused menu option.
		endDiscussion.SetActive (false);
		participants.SetActive(false);
		// Puzzle view shows only Flip Board, counted as one button.
		if (GameTableController.Instance.IsPuzzleView) {
			buttonCount = 1;
			flipBoard.SetActive (true);
			offerDraw.SetActive (false);
			resign.SetActive (false);
			iAmBack.SetActive (false);
			onVacation.SetActive (false);
			chatWithOpponents.SetActive (false);
		} else {
			flipBoard.SetActive (false);
			// Spectators get no action buttons, so the height stays at 56.
			if (GameTableController.Instance.IsSpectator) {
				offerDraw.SetActive (false);
				resign.SetActive (false);
				onVacation.SetActive (false);
				iAmBack.SetActive (false);
				chatWithOpponents.SetActive (false);
			} else {
				// A finished game also shows no draw, resign or availability buttons.
				if (GameTableController.Instance.IsGameComplete) {
					offerDraw.SetActive (false);
					resign.SetActive (false);
					onVacation.SetActive (false);
					iAmBack.SetActive (false);
				} else {
					Messages.TournamentGameInfo tournamentGameInfo = GameTableController.Instance.TournamentGameInfo;
					// A null TournamentGameInfo means no tournament limits, so draw and resign
					// both show.
					if (tournamentGameInfo == null || tournamentGameInfo.allowDraw) {
						buttonCount++;
						offerDraw.SetActive (true);
					} else {
						offerDraw.SetActive (false);
					}
					if (tournamentGameInfo == null || tournamentGameInfo.allowResign) {
						buttonCount++;
						resign.SetActive (true);
					} else {
						resign.SetActive (false);
					}
					iAmBack.SetActive (false);
					onVacation.SetActive (false);
				}
				chatWithOpponents.SetActive (false);
			}
		}
		// For example, a running non-tournament game shows draw and resign, giving 56 + 90 × 2 =
		// 236, while puzzle view gives 56 + 90 = 146. The height is assigned before updateView and
		// base.SlidePopup are called.
		popupSize.y = POPUP_HEIGHT + (INCREMENT * buttonCount);
		updateView ();
		base.SlidePopup (slidePlace);
		UpdateGameChatNotification ();
	}

	/*OFFER MENU ITEMS*/

	public void OnOfferDraw() {
		// OnGameEndClick gets true for a draw offer and false for a resignation.
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.OnGameEndClick(true);
	}

	public void OnResign() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.OnGameEndClick(false);
	}

	public void OnFlipBoard() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.OnFlipBoardClick ();
	}

	public void OnVacation() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.OnAvailabilityChange(false);
	}

	public void OnIAmBack() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.OnAvailabilityChange(true);
	}

	/*ANALYZE MENU ITEMS*/

	public void OnAnalyze() {
		// Only closes the popup.
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
	}

	public void OnChatWithOpponents() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.ShowOpponentsChatWindow ();
	}

	public void OnEndDiscussion() {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.RequestPuzzleDiscussionEnd ();
	}

	public void OnPuzzleParticipants () {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		GameTableController.Instance.ShowPuzzleParticipantsPopup ();
	}

	/// <summary>
	/// Shows the unread count on the chat badge, capped at 999, so 1500 unread shows "999"; zero or
	/// less hides the badge and clears its text.
	/// </summary>
	public void UpdateGameChatNotification () {
		int unreadMessages = GameTableController.Instance.TotalUnreadMessages;
		if (unreadMessages > 0) {
			if (unreadMessages > 999) {
				unreadMessages = 999;
			}
			chatNotifIcon.SetActive (true);
			chatNotifText.text = "" + unreadMessages;
		} else {
			chatNotifIcon.SetActive (false);
			chatNotifText.text = "";
		}
	}
}
