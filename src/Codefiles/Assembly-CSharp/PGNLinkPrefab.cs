/*
 * A pooled scroll-list row that shows one PGNLinkData entry in one of two layouts. The course
 * layout covers question, theory, video or identify-chessmen items, with title, hint and assigned
 * groups. The game layout covers completed games and puzzles, with time control, result and player
 * profiles. The scroll view calls onUpdateItem, which passes through SetPGNLink into RefreshView;
 * RefreshView resets the row with clearAll before building either layout, so nothing from the item
 * previously bound to this instance stays visible. Clicks either toggle the item's selection and
 * notify the owner, or clone the data and hand it to the game table, the course creator or the
 * socket message parser.
 */
using CommonLib;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Mosframe;
using System;
using TMPro;
using Messages;

public class PGNLinkPrefab : UIBehaviour, IDynamicScrollViewItem
{
	[SerializeField] RectTransform myTransform;
	[SerializeField] private Transform boardHolder;
	[SerializeField] private Image boardImage;
	[SerializeField] Text gameTimeText;
	[SerializeField] Text whomToPlayText;
	[SerializeField] Text resultText;
	[SerializeField] private GameObject nonSelectedBG;
	[SerializeField] Image rightMark;
	[SerializeField] Image drawIcon;
	[SerializeField] Image winIcon;
	[SerializeField] private Button completedGamesButton;
	[SerializeField] private GameObject loadButton;
	[SerializeField] private GameObject statisticsButton;
	[SerializeField] private RectTransform bulletIcon;
	[SerializeField] private RectTransform blitzIcon;
	[SerializeField] private RectTransform rapidIcon;
	[SerializeField] private RectTransform classicIcon;
	[SerializeField] private RectTransform dailyIcon;
	[SerializeField] private Transform profilesHolder;
	[SerializeField] private GameObject computerIcon;
	[SerializeField] Text computerName;
	[SerializeField] private RectTransform courseQuestionHolder;
	[SerializeField] private TextMeshProUGUI courseQuestionText;
	[SerializeField] private GameObject assignedHolder;
	[SerializeField] private TextMeshProUGUI assignedText;
	[SerializeField] Text eventName;
	[SerializeField] Text eventDate;
	[SerializeField] private Image oneVOne;
	[SerializeField] private Image oneVFour;
	[SerializeField] Image fourVFour;
	[SerializeField] private Image pawnImage;
	[SerializeField] private GameObject pawnsLayer;
	[SerializeField] private Image markSquareImage;
	[SerializeField] private GameObject markSquareLayer;
	[SerializeField] private GameObject identifyChessmen;
	[SerializeField] private Image whiteIdentifyPiece;
	[SerializeField] private Image blackIdentifyPiece;
	[SerializeField] private GameObject forceSelectButton;

	/// <summary>
	/// Trophy and score positions for a Team B win; AddProfiles' sibling setNonCourseQuestionView
	/// negates both for a Team A win, putting the trophy at -50 and the score at 20.
	/// </summary>
	private const int WIN_TROPHY_X_POS = 50;
	private const int WIN_TEXT_X_POS = -20;
	/// <summary>
	/// Each time-control icon's design-time local Y, captured once in Awake so the icon can be
	/// placed relative to the time text on every refresh without offsets building up.
	/// </summary>
	private float bulletYPos;
	private float blitzYPos;
	private float rapidYPos;
	private float classicYPos;
	private float dailyYPos;
	/// <summary>
	/// Profile layout: single-player sides sit at ±195, multi-player sides use two columns at ±250
	/// and ±140 with rows at ±65, and multi-player profiles are scaled to 0.8.
	/// </summary>
	private const int SINGLE_PROFILE_X = 195;
	private const float FOUR_PROFILE_SCALE = 0.8f;
	private const int COL_ONE_PROFILE_X = 250;
	private const int COL_TWO_PROFILE_X = 140;
	private const int ROW_PROFILE_Y = 65;
	private const int COURSE_QUESTION_X = 210;
	private const int COURSE_QUESTION_Y = 35;
	private const int NON_ASSIGNED_COURSE_QUESTION_Y = 45;

	/// <summary>
	/// playerList is a pool whose views are hidden rather than destroyed. pawnList and
	/// markSquareList keep their template image at index 0, and clearAllPawns destroys every entry
	/// after it.
	/// </summary>
	private List<PlayerViewNonGame> playerList = new List<PlayerViewNonGame>();
	private List<Image> pawnList = new List<Image>();
	private List<Image> markSquareList = new List<Image>();
	private PGNLinkData pgnLinkData;
	private CommonLib.CommonUtils.GenericCallback selectCallback;
	private CommonLib.CommonUtils.GenericCallbackWithData assignListClickCallback;
	/// <summary>
	/// Original template pawn size, restored by clearAll after a video thumbnail has resized the
	/// same image.
	/// </summary>
	private Vector2 pawnSize;
	private bool isCourseWindow;
	private bool isCourseQuestion;
	private bool isOnlineCoaching;
	private bool isTaskWindowOpen;

	#region IDynamicScrollViewItem methods
	public void onUpdateItem(int index, DynamicScrollViewData data)
	{
		// The cast throws InvalidCastException if the scroll view passes any other data type.
		var pgnItem = (PGNScrollLinkData)data;
		SetPGNLink(pgnItem.pgnLinkData, pgnItem.selectCallback, pgnItem.isCourseList, pgnItem.assignClickCallback);
	}
	#endregion


	protected override void Awake()
	{
		base.Awake();
		// Read before any refresh moves the icons, so these are the design positions.
		bulletYPos = bulletIcon.localPosition.y;
		blitzYPos = blitzIcon.localPosition.y;
		rapidYPos = rapidIcon.localPosition.y;
		classicYPos = classicIcon.localPosition.y;
		dailyYPos = dailyIcon.localPosition.y;
		// Seeds the template at index 0. markSquareList receives its template only when
		// clearAllPawns runs, which RefreshView triggers through clearAll before PrepareBoard.
		pawnList.Add(pawnImage);
		pawnSize = new Vector2(pawnImage.rectTransform.sizeDelta.x, pawnImage.rectTransform.sizeDelta.y);
	}

	public void SetPGNLink(PGNLinkData pgnLinkData, CommonLib.CommonUtils.GenericCallback selectCallback, bool isCourseList, CommonLib.CommonUtils.GenericCallbackWithData assignClickCallback)
	{
		this.pgnLinkData = pgnLinkData;
		this.selectCallback = selectCallback;
		assignListClickCallback = assignClickCallback;

		// The puzzle creator always gets the game layout. Elsewhere the course layout is used when
		// the caller passes a course list or the item has any question type other than None; for
		// example, isCourseList false with type Video still gives the course layout.
		if(BaseController.Instance is GameTableController && GameTableController.Instance.IsPuzzleCreator)
		{
			RefreshView(false);
		}
		else
		{
			RefreshView(isCourseList || pgnLinkData.QuestionType != MessageDataConstants.CourseQuestionType.None); 
		}
	}

	public void RefreshView(bool isCourseList)
	{
		// With no data, the public ClearAll also nulls the stored item and hides the row.
		if(pgnLinkData == null)
		{
			ClearAll();
			return;
		}

		// Must run before either layout method, because those methods mostly switch elements on
		// and rely on this reset to hide what the previous item showed.
		clearAll();

		// In online coaching, video and theory (None) items are not shown at all; the row is left
		// reset and inactive.
		if(BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching &&
			(pgnLinkData.QuestionType == MessageDataConstants.CourseQuestionType.Video || pgnLinkData.QuestionType == MessageDataConstants.CourseQuestionType.None))
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		isCourseQuestion = isCourseList;
		isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;
		// The task-window flag comes from local storage and can only be true during online
		// coaching.
		isTaskWindowOpen = isOnlineCoaching && LocalStorageUtils.getBooleanValue("AssigningTaskPanel");
		isCourseWindow = BaseController.Instance is GameTableController && GameTableController.Instance.IsCourseWindow;
		// The non-short-circuit & on two bools gives the same result as &&.
		rightMark.gameObject.SetActive(!isCourseWindow & isCourseList);
		// Fills the pawn and mark images from the FEN and selected squares; the layout methods
		// below may hide these layers again.
		ViewUtils.PrepareBoard(pawnList, pgnLinkData.FEN, markSquareList, pgnLinkData.SelectedSquares);
		completedGamesButton.gameObject.SetActive(!isTaskWindowOpen);
		identifyChessmen.SetActive(false);
		pawnsLayer.SetActive(true);
		markSquareLayer.SetActive(true);
		boardImage.gameObject.SetActive(true);

		if(isCourseQuestion)
		{
			setCourseQuestionView();
		}
		else
		{
			setNonCourseQuestionView();
		}

		// The selection state lives on the data, so a reused row reapplies it for whichever item
		// it now shows.
		if(pgnLinkData.IsSelected)
		{
			SelectPGN();
		}
		else
		{
			DeselectPGN();
		}
	}

	private void setCourseQuestionView()
	{
		// courseQuestionType is indexed by the enum's integer value. QuestionDifficulty is read as
		// 1-based, so difficulty 1 reads element 0.
		ABFeatures tableData = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
		statisticsButton.SetActive(!isOnlineCoaching && !isCourseWindow);

		if(pgnLinkData.QuestionType != MessageDataConstants.CourseQuestionType.None)
		{
			eventName.text = tableData.courseQuestionType[(int)pgnLinkData.QuestionType];
		}

		eventDate.text = tableData.puzzleDifficultyLevel[pgnLinkData.QuestionDifficulty - 1] + " Difficulty";

		// In online coaching the label shows the question's ID; everywhere else it shows the list
		// index.
		int index = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching ? (int)pgnLinkData.QuestionID : pgnLinkData.Index;
		string titleText = "<b>Question - " + index + " :</b> " + pgnLinkData.QuestionTitle;
		ViewUtils.SetXPos(completedGamesButton.transform, COURSE_QUESTION_X);
		// The board moves right to x 210 to make room for the text, and is raised by 35 unless the
		// task window is open.
		boardHolder.localPosition = new Vector3(COURSE_QUESTION_X, isTaskWindowOpen ? 0 : COURSE_QUESTION_Y);
		boardImage.transform.localRotation = Quaternion.Euler(0, 0, pgnLinkData.RotateBoard ? 90 : 0);

		// For identify-chessmen items the board, pieces, marks and completed-games button are
		// hidden, and the two identify pieces are set from the first answer's move notation. The
		// 9x scale on the template pawn is undone by clearAll on the next refresh.
		if(pgnLinkData.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
		{
			pawnsLayer.SetActive(false);
			markSquareLayer.SetActive(false);
			boardImage.gameObject.SetActive(false);
			completedGamesButton.gameObject.SetActive(false);
			// This Y of 30 is overwritten with 0 further down when the row is in the course window
			// or online coaching.
			ViewUtils.SetYPos(identifyChessmen.transform, 30);
			pawnList[0].transform.localScale = new Vector3(9, 9);
			boardHolder.localPosition = new Vector3(COURSE_QUESTION_X, 0);
			string moveNotation = pgnLinkData.CourseAnswers[0].moveNotations;
			identifyChessmen.SetActive(true);
			ViewUtils.SetIdentifyChessmenView(moveNotation, whiteIdentifyPiece, blackIdentifyPiece);
		}
		else
		{
			if(pgnLinkData.QuestionType == MessageDataConstants.CourseQuestionType.None)
			{
				// Theory items show the board layers only when the first answer's invalidMoveNo is
				// 0.
				pawnsLayer.SetActive(pgnLinkData.CourseAnswers[0].invalidMoveNo == 0);
				markSquareLayer.SetActive(pawnsLayer.activeSelf);
				boardImage.gameObject.SetActive(pawnsLayer.activeSelf);
				titleText = "<b>Theory - " + pgnLinkData.Index + " :</b> " + pgnLinkData.QuestionTitle;
			}
			else if(pgnLinkData.QuestionType == MessageDataConstants.CourseQuestionType.Video)
			{
				boardImage.gameObject.SetActive(false);
				string videoURL = ViewUtils.GetYouTubeVideoID(pgnLinkData.CourseAnswers[0].moveNames);
				titleText = "<b>Video - " + pgnLinkData.Index + " :</b> " + pgnLinkData.QuestionTitle;
				// The row may be rebound to another item before the download finishes, so the
				// callback compares against the item captured here and drops stale thumbnails.
				PGNLinkData requestedData = pgnLinkData;
				BaseController.Instance.StartCoroutine(ImageHandler.Instance.DownloadImage("https://img.youtube.com/vi/" + videoURL + "/default.jpg", (Sprite sprite) => {
					if(pgnLinkData != requestedData)
					{
						return;
					}
					// Removes the extra board pieces so only the template image remains to display
					// the thumbnail.
					clearAllPawns();
					pawnImage.sprite = sprite;
					Vector2 pawnSize = new Vector2(sprite.rect.width, sprite.rect.height);
					float aspectRatio = pawnSize.x / pawnSize.y;
					bool isRectHorizontal = pawnSize.x > pawnSize.y;

					// Fits the longer side to the board width and keeps the aspect ratio. For a
					// 120x90 sprite and a board width of 300, the aspect is 1.333, so the size
					// becomes 300x225; a 90x120 sprite becomes 225x300.
					if(isRectHorizontal)
					{
						pawnSize.x = boardImage.rectTransform.sizeDelta.x;
						pawnSize.y = pawnSize.x / aspectRatio;
					}
					else
					{
						pawnSize.y = boardImage.rectTransform.sizeDelta.x;
						pawnSize.x = pawnSize.y * aspectRatio;
					}

					pawnImage.gameObject.SetActive(true);
					pawnImage.rectTransform.sizeDelta = pawnSize;
					ViewUtils.SetPosition(pawnImage.transform, 0, 0);
				}));
			}

			identifyChessmen.SetActive(false);
			// The load button appears in the course window, or in coaching when the task window is
			// closed.
			loadButton.SetActive(isCourseWindow || (isOnlineCoaching && !isTaskWindowOpen));
		}

		// The hint is appended only when it is non-empty.
		if(pgnLinkData.QuestionHint.Length > 0)
		{
			titleText += "\n\n<b>Hint :</b> " + pgnLinkData.QuestionHint;
		}

		// In the course window or coaching, the row shrinks to height 230 when the load button is
		// hidden, and stays at 320 when it is shown. Everywhere else the assigned-groups line is
		// built and the text holder keeps a bottom offset of 100.
		if(isCourseWindow || isOnlineCoaching)
		{
			forceSelectButton.SetActive(isTaskWindowOpen);
			completedGamesButton.gameObject.SetActive(!isTaskWindowOpen);
			ViewUtils.SetYPos(identifyChessmen.transform, 0);
			courseQuestionHolder.offsetMin = new Vector2(courseQuestionHolder.offsetMin.x, 10.0f);
			myTransform.sizeDelta = new Vector2(myTransform.sizeDelta.x, loadButton.activeSelf ? 320 : 230);
		}
		else
		{
			courseQuestionHolder.offsetMin = new Vector2(courseQuestionHolder.offsetMin.x, 100.0f);
			RefreshAssignedGroup();
		}

		courseQuestionHolder.gameObject.SetActive(true);
		courseQuestionText.text = titleText;
	}

	/// <summary>
	/// Lists the names of the current institution's multi-user chat groups whose ID appears in
	/// SharedGroups. With groups A and B matched, the text reads "Assigned to : A, B" once the
	/// trailing ", " is cut. With no match, the Substring cuts the two spaces after the label
	/// instead. The statistics button shows only when a group matched, and the board Y and the
	/// holder's right offset change to match.
	/// </summary>
	public void RefreshAssignedGroup()
	{
		string textStr = "<b>Assigned to :</b>  ";
		bool isAnyGroupAssigned = false;
		List<ChatGroup> chatList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);

		if(chatList != null)
		{
			foreach(ChatGroup group in chatList)
			{
				if(pgnLinkData.SharedGroups.Contains(group.groupId))
				{
					isAnyGroupAssigned = true;
					textStr += group.groupName + ", ";
				}
			}
		}

		assignedHolder.SetActive(true);
		assignedText.text = textStr.Substring(0, textStr.Length - 2);
		RectTransform rt = (RectTransform)assignedHolder.transform;

		if(isAnyGroupAssigned)
		{
			statisticsButton.SetActive(true);
			ViewUtils.SetYPos(boardHolder, 35);
			rt.offsetMax = new Vector2(-200, rt.offsetMax.y);
		}
		else
		{
			statisticsButton.SetActive(false);
			ViewUtils.SetYPos(boardHolder, NON_ASSIGNED_COURSE_QUESTION_Y);
			rt.offsetMax = new Vector2(-10, rt.offsetMax.y);
		}
	}

	private void setNonCourseQuestionView()
	{
		statisticsButton.SetActive(false);

		// The time control is shown only for timed, non-puzzle games; rt and yy are chosen by
		// sub-variation.
		if(pgnLinkData.Duration > 0 && !pgnLinkData.IsPuzzle)
		{
			RectTransform rt = null;
			float yy = 0;

			switch (pgnLinkData.SubVariation)
			{
				case MessageDataConstants.GameSubVariation.Bullet:
					rt = bulletIcon;
					yy = bulletYPos;
					break;
				case MessageDataConstants.GameSubVariation.Blitz:
					rt = blitzIcon;
					yy = blitzYPos;
					break;
				case MessageDataConstants.GameSubVariation.Rapid:
					rt = rapidIcon;
					yy = rapidYPos;
					break;
				case MessageDataConstants.GameSubVariation.Classic:
					rt = classicIcon;
					yy = classicYPos;
					break;
				case MessageDataConstants.GameSubVariation.DailyChess:
					rt = dailyIcon;
					yy = dailyYPos;
					break;
			}

			gameTimeText.text = Utilities.GetGameTimeDisplay(pgnLinkData.Duration, pgnLinkData.IncrementTime, (int)pgnLinkData.SubVariation);
			rt.gameObject.SetActive(true);
			// The icon's Y is its design Y plus the text's current Y offset.
			yy += gameTimeText.transform.localPosition.y;
			// Centres the icon and text as one unit. With icon width 40 and text width 100, xx
			// starts at -70, the icon centre goes to -50, and the text X is set to -30.
			float xx = - (rt.sizeDelta.x + gameTimeText.preferredWidth)/2f;
			ViewUtils.SetPosition(rt, xx + rt.sizeDelta.x * 0.5f, yy);
			xx += rt.sizeDelta.x;
			ViewUtils.SetXPos(gameTimeText.transform, xx);
		}

		// A draw shows only the draw icon. Any other result shows the trophy and "0 - 1" on the
		// Team B side, mirrored to "1 - 0" for Team A.
		if(pgnLinkData.Result == MessageDataConstants.WinTeam.Draw)
		{
			drawIcon.gameObject.SetActive(true);
		}
		else
		{
			winIcon.gameObject.SetActive(true);
			resultText.text = "0 - 1";
			int trophyXPos = WIN_TROPHY_X_POS;
			int resultXPos = WIN_TEXT_X_POS;

			if(pgnLinkData.Result == MessageDataConstants.WinTeam.TeamA)
			{
				trophyXPos = -trophyXPos;
				resultXPos = -resultXPos;
				resultText.text = "1 - 0";
			}

			ViewUtils.SetXPos(winIcon.transform, trophyXPos);
			ViewUtils.SetXPos(resultText.transform, resultXPos);
		}

		AddProfiles();
	}

	/// <summary>
	/// Starts from two-column positions; a single-player side uses slot 0 at ±195. OneVsTeam forces
	/// oneVFour's X scale positive and TeamVsOne forces it negative, so the image is mirrored
	/// between the two cases.
	/// </summary>
	private void AddProfiles()
	{
		clearAllPlayers();
		float[] xLeftPos = new float[]{-COL_ONE_PROFILE_X, -COL_TWO_PROFILE_X};
		float[] xRightPos = new float[]{COL_TWO_PROFILE_X, COL_ONE_PROFILE_X};

		switch (pgnLinkData.GameType)
		{
			case MessageDataConstants.GameType.OneVsOne: 
				xLeftPos[0] = -SINGLE_PROFILE_X; 
				xRightPos[0] = SINGLE_PROFILE_X; 
				oneVOne.gameObject.SetActive(true);
				break;

			case MessageDataConstants.GameType.OneVsTeam: 
				xLeftPos[0] = -SINGLE_PROFILE_X; 
				oneVFour.gameObject.SetActive(true);
				Vector2 scale = oneVFour.transform.localScale;
				scale.x = scale.x > 0 ? scale.x : -scale.x;
				oneVFour.transform.localScale = scale;
				break;

			case MessageDataConstants.GameType.TeamVsOne: 
				xRightPos[0] = SINGLE_PROFILE_X; 
				oneVFour.gameObject.SetActive(true);
				Vector2 scale1 = oneVFour.transform.localScale;
				scale1.x = scale1.x < 0 ? scale1.x : -scale1.x;
				oneVFour.transform.localScale = scale1;
				break;

			case MessageDataConstants.GameType.TeamVsTeam: 
				fourVFour.gameObject.SetActive(true);
				break;
		}

		if(pgnLinkData.IsPuzzle)
		{
			eventName.text = "Puzzle";
			// The plural "s" is added only when more than one move was made.
			eventDate.text = pgnLinkData.ResultText + " in " + pgnLinkData.TotalMovesMade + " Move" + (pgnLinkData.TotalMovesMade > 1 ? "s" : "");
			whomToPlayText.text = (pgnLinkData.IsWhiteToPlay ? "White" : "Black") + " to Play";
		}
		else
		{
			eventName.text = pgnLinkData.EventName;
			eventDate.text = pgnLinkData.Date;
		}

		// White players are placed on the left columns and Black players on the right.
		InitiateTeam(pgnLinkData.WhiteTeamPlayers, xLeftPos);
		InitiateTeam(pgnLinkData.BlackTeamPlayers, xRightPos);
	}

	/// <summary>
	/// Places one side's profiles, with width 220 for a lone player and 130 otherwise. With left
	/// columns {-250,-140}: one player goes to -250 at y 0, and two go to -250 and -140 at y 0.
	/// Three players put the first at the midpoint -195 with y 65, then the others at -250 and -140
	/// with y -65. Four players fill both columns at 65, then both at -65. Each move is a 0.1
	/// second tween.
	/// </summary>
	private void InitiateTeam(List<PlayerGameLobby> playerData, float[] xPos)
	{
		int playerCount = playerData.Count;
		float width = playerCount > 1 ? 130 : 220;
		float yPos = playerCount < 3 ? 0 : ROW_PROFILE_Y;
		float scale = playerCount > 1 ? FOUR_PROFILE_SCALE : 1.0f;

		for (int i = 0; i < playerCount; i++)
		{
			// The view is activated below before the next request, otherwise GetPlayerView would
			// return the same inactive view again.
			var newPlayer = GetPlayerView();
			newPlayer.ClearPlayer();
			newPlayer.SetPlayerData(playerData[i]);
			newPlayer.gameObject.SetActive(true);
			newPlayer.transform.localScale = new Vector3(scale, scale);

			if(playerCount == 3)
			{
				if(i == 0)
				{
					newPlayer.transform.DOLocalMove(new Vector3((xPos[0] + xPos[1])/2f, yPos), 0.1f);
					yPos = -yPos;
				}
				else
				{
					newPlayer.transform.DOLocalMove(new Vector3(xPos[(i+1) % xPos.Length], yPos), 0.1f);
				}
			}
			else
			{
				newPlayer.transform.DOLocalMove(new Vector3(xPos[i % xPos.Length], yPos), 0.1f);

				if(i == 1)
				{
					yPos = -yPos;
				}
			}

			ViewUtils.SetWidth(newPlayer.transform, width);
		}
	}

	/// <summary>
	/// Returns the first inactive pooled view, or creates one under profilesHolder and adds it to
	/// the pool.
	/// </summary>
	private PlayerViewNonGame GetPlayerView()
	{
		int playerListCount = playerList.Count;

		for (int i = 0; i < playerListCount; i++)
		{
			if(!playerList[i].gameObject.activeSelf)
			{
				return playerList[i];
			}
		}

		PlayerViewNonGame playerView = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(profilesHolder);
		playerList.Add(playerView);
		return playerView;
	}

	/// <summary>
	/// Clears and hides every pooled view, freeing all of them for GetPlayerView.
	/// </summary>
	private void clearAllPlayers()
	{
		int playerListCount = playerList.Count;

		for (int i = 0; i < playerListCount; i++)
		{
			playerList[i].ClearPlayer();
			playerList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Both methods ignore the animate flag and only switch the row off or on, with Expand also
	/// restoring unit scale.
	/// </summary>
	public void ShrinkMe(bool animate)
	{
		gameObject.SetActive(false);
	}
	public void ExpandMe(bool animate)
	{
		gameObject.SetActive(true);
		transform.localScale = new Vector3(1, 1);
	}

	/// <summary>
	/// Restores the default layout: height 320, centred and unrotated board, every optional element
	/// hidden and every label blank. Unlike ClearAll, it keeps the bound data.
	/// </summary>
	private void clearAll()
	{
		clearAllPlayers();
		myTransform.sizeDelta = new Vector2(myTransform.sizeDelta.x, 320);
		boardHolder.localPosition = new Vector3(0, 0, 0);
		boardImage.transform.localRotation = Quaternion.Euler(0, 0, 0);
		ViewUtils.SetXPos(completedGamesButton.transform, 0);

		bulletIcon.gameObject.SetActive(false);
		blitzIcon.gameObject.SetActive(false);
		rapidIcon.gameObject.SetActive(false);
		classicIcon.gameObject.SetActive(false);
		dailyIcon.gameObject.SetActive(false);
		gameTimeText.text = "";
		whomToPlayText.text = "";

		courseQuestionHolder.offsetMin = new Vector2(courseQuestionHolder.offsetMin.x, 100.0f);
		courseQuestionHolder.gameObject.SetActive(false);
		assignedHolder.SetActive(false);
		resultText.text = "";
		winIcon.gameObject.SetActive(false);
		drawIcon.gameObject.SetActive(false);
		loadButton.SetActive(false);
		completedGamesButton.gameObject.SetActive(false);
		eventName.text = "";
		eventDate.text = "";
		computerIcon.SetActive(false);
		computerName.text = "";
		isCourseQuestion = false;
		oneVOne.gameObject.SetActive(false);
		oneVFour.gameObject.SetActive(false);
		fourVFour.gameObject.SetActive(false);

		clearAllPawns();
		pawnImage.gameObject.SetActive(false);
		pawnImage.transform.localScale = new Vector3(1, 1);
		pawnImage.transform.localPosition = new Vector3(0, 0);
		pawnImage.rectTransform.sizeDelta = new Vector2(pawnSize.x, pawnSize.y);
		forceSelectButton.SetActive(false);
	}

	/// <summary>
	/// Destroys every entry past index 0 and leaves each list holding only its template image, so
	/// the templates themselves are never destroyed.
	/// </summary>
	private void clearAllPawns()
	{
		int pawnCount = pawnList.Count;

		for (int i = 1; i < pawnCount; i++)
		{
			Destroy(pawnList[i].gameObject);
		}
		pawnList.Clear();
		pawnList.Add(pawnImage);

		int markCount = markSquareList.Count;

		for (int i = 1; i < markCount; i++)
		{
			Destroy(markSquareList[i].gameObject);
		}
		markSquareList.Clear();
		markSquareList.Add(markSquareImage);
	}

	/// <summary>
	/// Course-window rows and plain game rows open the board. Course questions and task-window rows
	/// toggle selection instead, reading the visible non-selected background as "currently
	/// unselected", and then notify the owner.
	/// </summary>
	public void OnPGNSelect()
	{
		if(isCourseWindow) // Navigate user to board window
		{
			OnCompletedGameClick();
		}
		else if(isCourseQuestion || isTaskWindowOpen)
		{
			AudioObject.Instance.PlayButtonClick();
			
			if(nonSelectedBG.activeSelf)
			{
				SelectPGN();
			}
			else
			{
				DeselectPGN();
			}

			selectCallback?.Invoke();
		}
		else // Navigate user to board window
		{
			OnCompletedGameClick();
		}
	}

	/// <summary>
	/// Stores the state on the data as well, so it survives rebinding; the check mark is drawn at
	/// full alpha when selected and at 0.3 otherwise.
	/// </summary>
	public void SelectPGN()
	{
		if(pgnLinkData != null)
		{
			nonSelectedBG.SetActive(false);
			ViewUtils.SetAlpha(rightMark, 1);
			pgnLinkData.IsSelected = true;
		}
	}

	public void DeselectPGN()
	{
		if(pgnLinkData != null)
		{
			nonSelectedBG.SetActive(true);
			ViewUtils.SetAlpha(rightMark, 0.3f);
			pgnLinkData.IsSelected = false;
		}
	}

	public void OnStatisticsClick()
	{
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendDiscussCourseAnswerRequest(pgnLinkData.QuestionID, pgnLinkData.FileID);
	}

	public void OnAssignedClick()
	{
		AudioObject.Instance.PlayButtonClick();
		assignListClickCallback?.Invoke(this.pgnLinkData);
	}

	/// <summary>
	/// Builds the move FEN list first, then routes by context; each branch passes a clone rather
	/// than the row's own instance. The busy cursor is shown and hidden within this call, so it
	/// covers only the synchronous work.
	/// </summary>
	public void OnCompletedGameClick()
	{
		AudioObject.Instance.PlayButtonClick();
		PopupLayer.Instance.ShowBusyCursor();
		pgnLinkData.GenerateMoveFenList(PGNLinkData.NodeVisitState.NotVisited);

		if(isCourseWindow) // Navigate user to board window
		{
			GameTableController.Instance.LoadQuestionFromPGN(pgnLinkData.Clone());
		}
		else if(isCourseQuestion)
		{
			if(isOnlineCoaching)
			{
				pgnLinkData.GenerateMovesListFromCourse(PGNLinkData.NodeVisitState.VisitedForCoaches);
				GameTableController.Instance.OnPGNData(pgnLinkData.Clone());
			}
			else
			{
				BaseController.Instance.OpenCourseQuestionCreator(pgnLinkData.Clone());
			}
		}
		else
		{
			// Raw PGN goes straight to the game table; other data is turned into a completed-game
			// response.
			if(pgnLinkData.LoadedDataType == PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN)
			{
				GameTableController.Instance.OnPGNData(pgnLinkData.Clone());
			}
			else
			{
				sendCompleteGameResponse(pgnLinkData.Clone());
			}
		}

		PopupLayer.Instance.HideBusyCursor();
	}

	/// <summary>
	/// Stores the clone as the current PGN and builds a space-separated move string from MovesList.
	/// Row 0 holds entry kinds and row 1 holds notation strings, and for each "Moves" entry the
	/// token at index 7 of the space-split notation is taken. The response's JSON is passed to
	/// SocketMessageParser.messageReceiver locally.
	/// </summary>
	void sendCompleteGameResponse(PGNLinkData currentPGN)
	{
		GameData.Instance.CurrentPGN = currentPGN;

		List<List<object>> moveList = currentPGN.MovesList;
		int moveCount = moveList[0].Count;
		string movesString = "";
		
		for (int i = 0; i < moveCount; i++)
		{
			if("Moves".Equals(moveList[0][i]))
			{
				string moveNotation = moveList[1][i].ToString();
				movesString += moveNotation.Split(' ')[7] + " ";
			}
		}
		
		if(movesString.Length > 0)
		{
			// Drops the trailing space; an empty move list stays empty.
			movesString = movesString.Substring(0, movesString.Length - 1);
		}
		
		CompletedGameInfoResponse gameResponse = new CompletedGameInfoResponse();
		gameResponse.moveList = movesString;
		// The fixed team IDs let winnerId pick a side: TeamB gives 11, and any other result,
		// including a draw, gives 10. winState is 2 for a draw and 1 otherwise.
		gameResponse.whiteTeamId = 10;
		gameResponse.whiteTeamPlayers = currentPGN.WhiteTeamPlayers;
		gameResponse.blackTeamId = 11;
		gameResponse.blackTeamPlayers = currentPGN.BlackTeamPlayers;
		gameResponse.gameTime = currentPGN.Duration;
		gameResponse.incrementTime = currentPGN.IncrementTime;
		gameResponse.isMoveTimeConsidered = currentPGN.SubVariation == MessageDataConstants.GameSubVariation.DailyChess;
		gameResponse.gameType = (int)currentPGN.GameType;
		gameResponse.gameVariation = (int)currentPGN.GameVariant;
		gameResponse.gameSubVariation = (int)currentPGN.SubVariation;
		gameResponse.isMyColorWhite = currentPGN.IsMyColorWhite;
		// The team size comes from whichever colour IsMyColorWhite selects.
		gameResponse.maxPlayersInMyTeam = currentPGN.IsMyColorWhite ? currentPGN.WhiteTeamPlayers.Count : currentPGN.BlackTeamPlayers.Count;
		gameResponse.initialFen = currentPGN.FEN;
		gameResponse.chatList = "";
		gameResponse.winnerId = currentPGN.Result == MessageDataConstants.WinTeam.TeamB ? gameResponse.blackTeamId : gameResponse.whiteTeamId;
		gameResponse.winState = currentPGN.Result == MessageDataConstants.WinTeam.Draw ? 2 : 1;
		gameResponse.winType = (int)currentPGN.ResultReason;
		
		// On a draw, White's rating is reported as the winner's.
		if(currentPGN.Result == MessageDataConstants.WinTeam.TeamB)
		{
			gameResponse.winnerTeamRating = currentPGN.BlackResultRating;
			gameResponse.loserTeamRating = currentPGN.WhiteResultRating;
		}
		else
		{
			gameResponse.winnerTeamRating = currentPGN.WhiteResultRating;
			gameResponse.loserTeamRating = currentPGN.BlackResultRating;
		}
		
		gameResponse.computerLevel = 0;
		gameResponse.tID = currentPGN.EventID;
		gameResponse.tName = currentPGN.EventName;
		gameResponse.tRoundNo = currentPGN.RoundFirstValue;
		gameResponse.tTableNo = currentPGN.TableNumber;
		gameResponse.tBoardNo = currentPGN.BoardNumber;
		gameResponse.tTeamA = currentPGN.TeamAName;
		gameResponse.tTeamB = currentPGN.TeamBName;
		
		SocketMessageParser.Instance.messageReceiver(gameResponse.toJSON());
	}

	/// <summary>
	/// Nulls the data first, so later SelectPGN and DeselectPGN calls do nothing until new data is
	/// bound.
	/// </summary>
	public void ClearAll()
	{
		pgnLinkData = null;
		clearAll();
		gameObject.SetActive(false);
	}
}
