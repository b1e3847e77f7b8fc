/*
 * Runs the chat scene: it builds the group list, the message list, the group info view and their
 * three headers, and lays them out side by side in landscape or as full-screen slides in portrait.
 * Server callbacks for group changes, dissolved groups, new messages and icon changes update the
 * group list and, when they concern the open group, the chat panel and info view. The
 * ChangeScreenTo methods move the scene between the states of CurrentScreenStates, and
 * `currentChatGroup` is the group they all act on. In landscape the info panel slides in from the
 * right through Update, driven by `groupInfoSlideType`.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class ChatController : BaseController
{
	public enum CurrentScreenStates
	{
		AcademyGroupList,
		GlobalGroupList,
		ChatPanel,
		GroupInfo
	}
	/// <summary>
	/// Casts the shared base `instance`, so it is only valid while the active controller is a
	/// ChatController.
	/// </summary>
	public static ChatController Instance
	{
		get
		{
			return (ChatController)instance;
		}
	}

	[SerializeField]
	private Transform divider1, divider2;

	/// <summary>
	/// Update reads this every frame: Open and Close start a slide of the landscape info panel, and
	/// None means no slide is running. Update resets it to None when the slide ends.
	/// </summary>
	private ValueConstants.AnimationDirection groupInfoSlideType = ValueConstants.AnimationDirection.None;

	private readonly float SLIDE_DURATION = 0.1f;
	/// <summary>
	/// Set in onSceneLoad so that a full slide lasts about SLIDE_DURATION. With a 300-wide info
	/// view the rate is 300 / 0.1 = 3000 units per second, so each frame at 0.016 s moves it 48
	/// units.
	/// </summary>
	private float SLIDE_RATE;

	private float groupListWindowWidth;
	private float singleChatListWindowWidth;
	private float chatGroupInfoViewWidth;

	private ChatHeaderGroups chatHeaderGroups;
	private ChatHeaderSingleChat chatHeaderSingleChat;
	private ChatHeaderGroupInfo chatHeaderGroupInfo;

	private ChatGroupListWindow academyGroupListWindow;
	private SingleChatListWindow chatListWindow;
	private ChatGroupInfoView chatGroupInfoView;

	private RectTransform chatListWindowTransform;
	private RectTransform chatGroupInfoTransform;
	private RectTransform chatHeaderSingleTransform;
	private RectTransform chatHeaderGroupInfoTransform;

	private CurrentScreenStates currentScreen;
	public CurrentScreenStates CurrentScreen
	{
		get { return currentScreen; }
	}

	private ChatGroup currentChatGroup;
	public ChatGroup CurrentChatGroup
	{
		get { return currentChatGroup; }

		set { currentChatGroup = value; }
	}

	/// <summary>
	/// Filled only in portrait with the three windows that ViewUtils.SlidePanels switches between.
	/// Landscape leaves it empty.
	/// </summary>
	private List<Transform> windowList = new List<Transform>();

	/// <summary>
	/// Every prefab, width and transform used by the other methods is set here, so the controller
	/// must not get callbacks before this runs.
	/// </summary>
	public override void onSceneLoad(Dictionary<string, object> loadData)
	{
		base.onSceneLoad(loadData);

		chatHeaderGroups = PrefabHandler.Instance.getNewPrefab<ChatHeaderGroups>(layer2.transform);
		chatHeaderSingleChat = PrefabHandler.Instance.getNewPrefab<ChatHeaderSingleChat>(layer2.transform);
		chatHeaderGroupInfo = PrefabHandler.Instance.getNewPrefab<ChatHeaderGroupInfo>(layer2.transform);

		academyGroupListWindow = PrefabHandler.Instance.getNewPrefab<ChatGroupListWindow>(layer2.transform);
		chatListWindow = PrefabHandler.Instance.getNewPrefab<SingleChatListWindow>(layer2.transform);
		chatGroupInfoView = PrefabHandler.Instance.getNewPrefab<ChatGroupInfoView>(layer2.transform);

		chatListWindowTransform = chatListWindow.transform as RectTransform;
		chatGroupInfoTransform = chatGroupInfoView.transform as RectTransform;
		chatHeaderSingleTransform = chatHeaderSingleChat.transform as RectTransform;
		chatHeaderGroupInfoTransform = chatHeaderGroupInfo.transform as RectTransform;

		float DIVIDER_WIDTH = 5;

		groupListWindowWidth = academyGroupListWindow.transform.GetComponent<RectTransform>().sizeDelta.x;
		// For example, a total width of 1280 and a 400-wide group list leave 1280 - 405 = 875 for
		// the chat list.
		singleChatListWindowWidth = GameConstants.TOTAL_SCREEN_WIDTH - (groupListWindowWidth + DIVIDER_WIDTH);

		chatGroupInfoViewWidth = chatGroupInfoView.transform.GetComponent<RectTransform>().sizeDelta.x;
		SLIDE_RATE = chatGroupInfoViewWidth / SLIDE_DURATION;

		if (GlobalData.Instance.IsLandscape)
		{
			float middlePoint = GameConstants.LEFT_END + groupListWindowWidth * 0.5f;

			//Setting Academy List
			ViewUtils.SetXPos(academyGroupListWindow.transform, middlePoint);
			ViewUtils.SetWidth(chatHeaderGroups.transform, groupListWindowWidth);
			ViewUtils.SetXPos(chatHeaderGroups.transform, middlePoint);

			//Setting Single chat window
			chatListWindow.transform.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
			chatHeaderSingleChat.transform.GetComponent<RectTransform>().pivot = new Vector2(0f, 1);

			ViewUtils.SetWidth(chatListWindow.transform, singleChatListWindowWidth);
			ViewUtils.SetXPos(chatListWindow.transform, GameConstants.LEFT_END + groupListWindowWidth);
			ViewUtils.SetWidth(chatHeaderSingleChat.transform, singleChatListWindowWidth);
			ViewUtils.SetXPos(chatHeaderSingleChat.transform, GameConstants.LEFT_END + groupListWindowWidth);

			//Chat Group Info View and header
			ViewUtils.SetXPos(chatGroupInfoView.transform, GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f);
			ViewUtils.SetWidth(chatHeaderGroupInfo.transform, chatGroupInfoViewWidth);
			ViewUtils.SetXPos(chatHeaderGroupInfo.transform, GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f);

			//Setting divider
			divider1.gameObject.SetActive(true);
			// Centres the 5-unit divider in the gap between the group list and the chat list.
			ViewUtils.SetXPos(divider1, GameConstants.LEFT_END + groupListWindowWidth + DIVIDER_WIDTH * 0.5f);
			divider2.gameObject.SetActive(false);
			ViewUtils.SetXPos(divider2, GameConstants.RIGHT_END);
		}
		else
		{
			windowList.Add(academyGroupListWindow.transform);
			windowList.Add(chatListWindow.transform);
			windowList.Add(chatGroupInfoView.transform);

			ViewUtils.SetWidth(chatHeaderGroups.transform, GameConstants.TOTAL_SCREEN_WIDTH);
			ViewUtils.SetWidth(chatHeaderSingleChat.transform, GameConstants.TOTAL_SCREEN_WIDTH);
			ViewUtils.SetWidth(chatHeaderGroupInfo.transform, GameConstants.TOTAL_SCREEN_WIDTH);
			
			divider1.gameObject.SetActive(false);
			divider2.gameObject.SetActive(false);
		}

		loadChatGroupData();

		// The stored value is unboxed with a `(long)` cast, so it has to be boxed as a long; a
		// boxed int would throw InvalidCastException. Both branches open their screen without
		// animation.
		if(loadData.ContainsKey("ChatGroupID"))
		{
			ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup((long)loadData["ChatGroupID"]);
			ChangeScreenToChatPanel(chatGroup, false);
		}
		else
		{
			ChangeScreenToMainScreen(true, false);
			if (GlobalData.Instance.IsLandscape)
			{
				academyGroupListWindow.SelectFirstChatGroup();
			}
		}
	}

	/// <summary>
	/// Copies the institution's groups into a new list and passes it, with the latest single chats,
	/// to the group list window.
	/// </summary>
	private void loadChatGroupData()
	{
		List<ChatGroup> allChatGroups = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.AllGroups, GlobalData.Instance.CurrentInstitutionID);

		List<ChatGroup> chatGroups = new List<ChatGroup>();

		for (int i = 0, iMax = allChatGroups.Count; i < iMax; i++)
		{
			chatGroups.Add(allChatGroups[i]);
		}

		List<SingleChat> singleChatList = SQLConnection.Instance.GetLatestSingleChatList();

		academyGroupListWindow.SetChatGroups(chatGroups, singleChatList);
	}

	/// <summary>
	/// Removes the dissolved group from the list. If that group is open, landscape selects the
	/// first remaining group, and portrait goes back to the group list when the chat or info window
	/// is showing.
	/// </summary>
	public override void OnDissolveChatGroup(DissolveChatGroupRes dissolveChatGroup)
	{
		base.OnDissolveChatGroup(dissolveChatGroup);

		academyGroupListWindow.DeleteGroup(dissolveChatGroup.groupId);

		if (currentChatGroup != null && currentChatGroup.groupId == dissolveChatGroup.groupId)
		{
			if (GlobalData.Instance.IsLandscape)
			{
				academyGroupListWindow.SelectFirstChatGroup();
			}
			else
			{
				if (chatGroupInfoView.gameObject.activeSelf || chatListWindow.gameObject.activeSelf)
				{
					ChangeScreenToMainScreen(currentChatGroup.institutionId > 0);
				}
			}
		}
	}

	/// <summary>
	/// When `initiateSingleChatPlayerID` is positive, everything is left to the base handler.
	/// Otherwise the group is removed or added depending on whether the local player is among its
	/// members.
	/// </summary>
	protected override void handleChatGroup(ChatGroup chatGroup)
	{
		if (initiateSingleChatPlayerID > 0)
		{
			base.handleChatGroup(chatGroup);
			return;
		}

		bool isAMember = false;
		// Linear search of the member list for the local player's id.
		for (int i = 0, iMax = chatGroup.membersList.Count; i < iMax; i++)
		{
			if (chatGroup.membersList[i].playerId == PlayerInfo.Instance.playerId)
			{
				isAMember = true;
				break;
			}
		}

		if (!isAMember)
		{
			academyGroupListWindow.DeleteGroup(chatGroup.groupId);
			if (currentChatGroup != null && currentChatGroup.groupId == chatGroup.groupId)
			{
				if (GlobalData.Instance.IsLandscape)
				{
					academyGroupListWindow.SelectFirstChatGroup();
				}
				else
				{
					if (chatGroupInfoView.gameObject.activeSelf || chatListWindow.gameObject.activeSelf)
					{
						ChangeScreenToMainScreen(chatGroup.institutionId > 0);
					}
				}
			}
		}
		else
		{
			// A group update for a member closes the user menu popup if it is open. If a
			// create-group popup exists, it is hidden and the new group's chat panel is opened.
			ChatUserMenuPopup chatUserMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>();
			if (chatUserMenuPopup.IsOpen)
			{
				chatUserMenuPopup.hidePopup();
			}

			if (initiateSingleChatPlayerID > 0)
			{
				ChangeScreenToChatPanel(chatGroup);
			}
			else if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateGroupPopup>())
			{
				PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup>().hidePopup();
				ChangeScreenToChatPanel(chatGroup);
			}

			academyGroupListWindow.AddNewChatGroup(chatGroup);

			// The headers and info view are refreshed only when no group is open or the update is
			// for the open group, so an update for another group never replaces what is on screen.
			if (currentChatGroup == null || currentChatGroup.groupId == chatGroup.groupId)
			{
				currentChatGroup = chatGroup;

				if (chatGroupInfoView.gameObject.activeSelf)
				{
					chatHeaderGroupInfo.LoadingChatGroupInfoView(chatGroup);
					chatGroupInfoView.SetData(chatGroup);
				}

				if (chatHeaderSingleChat.gameObject.activeSelf)
				{
					chatHeaderSingleChat.LoadingChatWindow(chatGroup);
				}
			}
		}

		base.handleChatGroup(chatGroup);
	}

	protected override void handleSingleChatView(SingleChat singleChat)
	{
		base.handleSingleChatView(singleChat);

		if (singleChat != null)
		{
			int institutionID = SQLConnection.Instance.GetInstitutionId(singleChat.groupId);

			// Only messages from groups of the current institution or with institution id 0 reach
			// the list. Of these, only messages for the open group are added to the chat window.
			if (institutionID == GlobalData.Instance.CurrentInstitutionID || institutionID == 0)
			{
				academyGroupListWindow.SetLatestChat(singleChat);

				if (currentChatGroup != null && currentChatGroup.groupId == singleChat.groupId)
				{
					chatListWindow.AddChat(singleChat);
				}
			}
		}
	}

	/// <summary>
	/// Landscape always leaves for the lobby. In portrait each screen steps back one level: info to
	/// chat, chat to the group list, group list to the lobby. The chat and info cases need
	/// `currentChatGroup` to be non-null.
	/// </summary>
	public override void OnBackButtonClicked()
	{
		if (GlobalData.Instance.IsLandscape)
		{
			TakeUserToLobby();
		}
		else
		{
			switch (currentScreen)
			{
				case CurrentScreenStates.AcademyGroupList:
					TakeUserToLobby();
					break;
				case CurrentScreenStates.GlobalGroupList:
					TakeUserToLobby();
					break;
				case CurrentScreenStates.ChatPanel:
					ChangeScreenToMainScreen(currentChatGroup.institutionId > 0);
					break;
				case CurrentScreenStates.GroupInfo:
					ChangeScreenToChatPanel(currentChatGroup);
					break;
			}
		}
	}

	/// <summary>
	/// Loads the group's stored messages, marks them as read, highlights its row and fills the
	/// header. In landscape it also starts closing the info panel instead of sliding windows. Ends
	/// by hiding the busy cursor.
	/// </summary>
	public void ChangeScreenToChatPanel(ChatGroup chatGroup, bool slideAnimate = true)
	{
		List<SingleChat> singlechatList = SQLConnection.Instance.GetSingleChatList(chatGroup.groupId, 0, 100);

		currentChatGroup = chatGroup;

		if (!GlobalData.Instance.IsLandscape)
		{
			chatHeaderGroups.gameObject.SetActive(false);
			chatHeaderGroupInfo.gameObject.SetActive(false);
			chatHeaderSingleChat.gameObject.SetActive(true);

			ViewUtils.SlidePanels(windowList, chatListWindow.transform, slideAnimate);
		}
		else
		{
			CloseGroupInfoPanel();
		}

		chatListWindow.SetChats(singlechatList);

		SQLConnection.Instance.MarkSingleChatAsRead(chatGroup.groupId);

		academyGroupListWindow.SelectChatRow(chatGroup);

		chatHeaderSingleChat.LoadingChatWindow(currentChatGroup);
		currentScreen = CurrentScreenStates.ChatPanel;

		PopupLayer.Instance.HideBusyCursor();
	}

	/// <summary>
	/// In landscape this only sets the slide flag, and Update animates the panel over the following
	/// frames. Portrait swaps the headers and slides straight to the info window. Both fill the
	/// view from `currentChatGroup`.
	/// </summary>
	public void ChangeScreenToGroupInfo(bool slideAnimate = true)
	{
		currentScreen = CurrentScreenStates.GroupInfo;

		if (GlobalData.Instance.IsLandscape)
		{
			groupInfoSlideType = ValueConstants.AnimationDirection.Open;
		}
		else
		{
			chatHeaderGroups.gameObject.SetActive(false);
			chatHeaderGroupInfo.gameObject.SetActive(true);
			chatHeaderSingleChat.gameObject.SetActive(false);

			ViewUtils.SlidePanels(windowList, chatGroupInfoView.transform, slideAnimate);
		}

		chatHeaderGroupInfo.LoadingChatGroupInfoView(currentChatGroup);
		chatGroupInfoView.SetData(currentChatGroup);
	}

	/// <summary>
	/// Clears the selection and the open group, so later callbacks no longer treat any group as
	/// open.
	/// </summary>
	public void ChangeScreenToMainScreen(bool selectAcademy, bool slideAnimate = true)
	{
		if (!GlobalData.Instance.IsLandscape)
		{
			chatHeaderGroups.gameObject.SetActive(true);
			chatHeaderGroupInfo.gameObject.SetActive(false);
			chatHeaderSingleChat.gameObject.SetActive(false);
		}

		academyGroupListWindow.ClearAllSelection();
		currentChatGroup = null;

		selectAcademy = true;

		if (selectAcademy)
		{
			currentScreen = CurrentScreenStates.AcademyGroupList;
			chatHeaderGroups.SelectAcademyIcon();

			if (!GlobalData.Instance.IsLandscape)
			{
				// The return skips the rest in portrait once the slide to the group list has
				// started.
				ViewUtils.SlidePanels(windowList, academyGroupListWindow.transform, slideAnimate);
				return;
			}
		}
		else
		{
			currentScreen = CurrentScreenStates.GlobalGroupList;
			chatHeaderGroups.SelectGlobalIcon();
		}
	}

	/// <summary>
	/// Has no effect in portrait. In landscape, if the panel is already closed, Update clamps the
	/// width back to full on its next frame and returns to None.
	/// </summary>
	public void CloseGroupInfoPanel()
	{
		if (GlobalData.Instance.IsLandscape)
		{
			groupInfoSlideType = ValueConstants.AnimationDirection.Close;
		}
	}

	/// <summary>
	/// Normalises the query. For example, "  Team A " becomes "team a", and null becomes an empty
	/// string.
	/// </summary>
	public void OnChatGroupSearch(string searchString)
	{
		if (searchString == null)
		{
			searchString = "";
		}
		else
		{
			searchString = searchString.Trim().ToLower();
		}

		academyGroupListWindow.OnSearchInput(searchString);
	}

	/// <summary>
	/// The icon change goes to both the chat header and the group list, so both show the new icon.
	/// </summary>
	protected override void onChatGroupIconChange(long groupID)
	{
		chatHeaderSingleChat.UpdateNewChatGroupIcon(groupID);
		academyGroupListWindow.UpdateNewChatGroupIcon(groupID);
	}

	/// <summary>
	/// Sends the message to the open group. Any exception while building or sending it is logged
	/// and not rethrown.
	/// </summary>
	public void OnSendChat(string message)
	{
		try
		{
			SendChat sendChat = new SendChat();
			sendChat.message = message;
			sendChat.groupId = currentChatGroup.groupId;

			MessageHandler.Instance.SendMessage(sendChat);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Each frame of a landscape slide changes the chat list width and the info view position by
	/// the same amount, so the info view's left edge follows the list's right edge. Open uses a
	/// negative delta: the list shrinks and the info view moves left.
	/// </summary>
	private void Update()
	{
		if (groupInfoSlideType != ValueConstants.AnimationDirection.None)
		{
			divider2.gameObject.SetActive(true);

			float delta = Time.deltaTime * SLIDE_RATE;

			if (groupInfoSlideType == ValueConstants.AnimationDirection.Open)
			{
				delta = -delta;
			}

			Vector2 listSize = chatListWindowTransform.sizeDelta;
			Vector2 listHeaderSize = chatHeaderSingleTransform.sizeDelta;
			Vector2 groupInfoPos = chatGroupInfoTransform.localPosition;
			Vector2 groupInfoHeaderPos = chatHeaderGroupInfoTransform.localPosition;
			Vector2 dividerPos = divider2.localPosition;

			listSize.x += delta;
			groupInfoPos.x += delta;

			// Opening stops once the list is narrower than its full width minus the info width.
			// For example, a width of 875 and a 300-wide panel clamp it at 575, with the panel
			// centred 150 inside RIGHT_END.
			if (groupInfoSlideType == ValueConstants.AnimationDirection.Open && listSize.x < (singleChatListWindowWidth - chatGroupInfoViewWidth))
			{
				listSize.x = singleChatListWindowWidth - chatGroupInfoViewWidth;
				groupInfoPos.x = GameConstants.RIGHT_END - chatGroupInfoViewWidth * 0.5f;
				groupInfoSlideType = ValueConstants.AnimationDirection.None;
			}
			else if (groupInfoSlideType == ValueConstants.AnimationDirection.Close && listSize.x > singleChatListWindowWidth)
			{
				listSize.x = singleChatListWindowWidth;
				groupInfoPos.x = GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f;
				divider2.gameObject.SetActive(false);
				groupInfoSlideType = ValueConstants.AnimationDirection.None;
			}

			listHeaderSize.x = listSize.x;
			groupInfoHeaderPos.x = groupInfoPos.x;
			// Puts the divider half of (info width + 5) left of the panel's centre, which is the
			// middle of a 5-unit gap at the panel's left edge.
			dividerPos.x = (groupInfoPos.x - (chatGroupInfoViewWidth + 5f) * 0.5f);

			chatListWindowTransform.sizeDelta = listSize;
			chatHeaderSingleTransform.sizeDelta = listHeaderSize;
			chatGroupInfoTransform.localPosition = groupInfoPos;
			chatHeaderGroupInfoTransform.localPosition = groupInfoHeaderPos;
			divider2.localPosition = dividerPos;
		}
	}
}
