/*
 * Runs the member roster of a coaching session. Coach and student IDs are split into profile
 * lists, and those lists are mapped onto pooled CoachingPlayerView clones of hidden template
 * views. The active views are then handed to a VideoCallHandler as video parents. SetData builds
 * the roster once, and UpdateMembers later diffs against it, reusing free views and refreshing the
 * call's players. Mute, video-off, raise-hand and highlight updates are routed to the matching
 * views and, for the local user, to the call handler. Awake must run before the other methods
 * because it creates the call handler.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoachingMembersPanel : MonoBehaviour
{
	[SerializeField] private RectTransform coachesPanel;
	[SerializeField] private RectTransform membersPanel;
	[SerializeField] private RectTransform membersHighlightPanel;
	[SerializeField] private RectTransform membersGridLayout;
	/// <summary>
	/// Template views are kept inactive; every roster view is an Instantiate clone placed under the
	/// template's own parent.
	/// </summary>
	[SerializeField] private CoachingPlayerView dummyCoachView;
	[SerializeField] private CoachingPlayerView dummyMemberView;
	/// <summary>
	/// Coach-only controls. The active state of muteIcon and videoOffIcon doubles as the current
	/// mute-all and video-off-all flags, read by ToggleMute, ToggleVideoOff, UpdateMembers and
	/// OnUnmuteUser.
	/// </summary>
	[SerializeField] private GameObject volumeHolder;
	[SerializeField] private GameObject muteIcon;
	[SerializeField] private GameObject videoHolder;
	[SerializeField] private GameObject videoOffIcon;

	/// <summary>
	/// The coach column keeps this fixed width and SetPanelSize gives the members panel the rest,
	/// e.g. 1000 wide leaves 750.
	/// </summary>
	public const int COACH_PANEL_WIDTH = 250;
	/// <summary>
	/// View pools only grow: surplus views are cleared and deactivated, not destroyed, so after
	/// UpdateMembers their order need not match the data lists.
	/// </summary>
	private List<CoachingPlayerView> coachesViewList = new List<CoachingPlayerView>();
	private List<CoachingPlayerView> membersViewList = new List<CoachingPlayerView>();
	
	/// <summary>
	/// Both lists are cleared and refilled by separateCoachAndMembersList on every SetData and
	/// UpdateMembers.
	/// </summary>
	private List<BasePlayer> coachDataList = new List<BasePlayer>();
	private List<BasePlayer> studentsDataList = new List<BasePlayer>();
	
	/// <summary>
	/// Set to the active view showing the local player; it keeps its last match if no later view
	/// matches.
	/// </summary>
	private BasePlayerView myVideoParent = null;
	private VideoCallHandler videoCall = null;

	private void Awake()
    {
		dummyCoachView.gameObject.SetActive(false);
		dummyMemberView.gameObject.SetActive(false);
		videoCall = new VideoCallHandler();
	}

	public List<BasePlayer> GetStudentDataList()
    {
		return studentsDataList;
    }

	/// <summary>
	/// Returns a new list with students first, then coaches, so callers can modify it without
	/// touching the panel's own lists.
	/// </summary>
	public List<BasePlayer> GetAllMembers()
	{
		List<BasePlayer> memberDataList = studentsDataList.GetRange(0, studentsDataList.Count);
		memberDataList.AddRange(coachDataList.GetRange(0, coachDataList.Count));
		return memberDataList;
	}

	/// <summary>
	/// The call holders are shown only to the online coach. In coaching history the video call is
	/// skipped, but videoCreateCallback still fires.
	/// </summary>
	public void SetData(List<long> coachList, List<long> studentsList, CommonUtils.GenericCallback videoCreateCallback)
	{
		videoHolder.SetActive(GameTableController.Instance.AmIOnlineCoach);
		volumeHolder.SetActive(GameTableController.Instance.AmIOnlineCoach);
		gameObject.SetActive(true);

		List<BasePlayerView> videoParentList = setupUsersAndVideoCallParent(coachList, studentsList);
		if (GameTableController.Instance.IsCoachingHistory)
        {
			if (videoCreateCallback!=null)
				videoCreateCallback();
			return;
        }

		// No permission callback is passed here, so only videoCreateCallback can run.
		setupVideoWatch(videoParentList, null, videoCreateCallback);
	}

	/// <summary>
	/// The call is cleared before each view is told the session ended; the coach controls are then
	/// hidden.
	/// </summary>
	public void OnCompletedCoachingSession()
	{
		videoCall.ClearCall();
		foreach (CoachingPlayerView player in coachesViewList)
		{
			player.OnCompletedCoachingSession();
		}
		foreach (CoachingPlayerView player in membersViewList)
        {
			player.OnCompletedCoachingSession();
		}
		videoHolder.SetActive(false);
		volumeHolder.SetActive(false);
	}

	/// <summary>
	/// Data must be filled before the views are set, and parents are collected afterwards because
	/// setVideoParentList only picks views that are already active.
	/// </summary>
	private List<BasePlayerView> setupUsersAndVideoCallParent(List<long> coachList, List<long> studentsList)
	{
		separateCoachAndMembersList(coachList, studentsList, coachDataList, studentsDataList);
		setPlayerView(coachesViewList, coachDataList, dummyCoachView, null, null, true);
		setPlayerView(membersViewList, studentsDataList, dummyMemberView, membersHighlightPanel, membersGridLayout, false);

		List<BasePlayerView> videoParentList = new List<BasePlayerView>();
		setVideoParentList(coachesViewList, videoParentList);
		setVideoParentList(membersViewList, videoParentList);

		return videoParentList;
	}

	/// <summary>
	/// Only players returned by the profile query appear, in query order. An ID in both lists
	/// counts as a coach because that check comes first. IDs with no profile are dropped, and a
	/// null result leaves both lists empty.
	/// </summary>
	private void separateCoachAndMembersList(List<long> coachIDList, List<long> studentIDList, List<BasePlayer> coachDataList, List<BasePlayer> studentDataList)
    {
		coachDataList.Clear();
		studentDataList.Clear();
		List<BasePlayer> allDataList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true, true);
		if (allDataList != null)
        {
			foreach (BasePlayer player in allDataList)
            {
				if (coachIDList.Contains(player.playerId))
                {
					coachDataList.Add(player);
				} else if (studentIDList.Contains(player.playerId))
                {
					studentDataList.Add(player);
                }
            } 
        }
	}

	/// <summary>
	/// Inactive pooled views are skipped; each active one gets StretchVideo and is appended in pool
	/// order.
	/// </summary>
	private void setVideoParentList(List<CoachingPlayerView> playerViewList, List<BasePlayerView> parentList)
    {
		foreach (CoachingPlayerView player in playerViewList)
		{
			if (player.gameObject.activeSelf)
			{
				player.StretchVideo = true;
				if (player.PlayerID == PlayerInfo.Instance.playerId)
				{
					myVideoParent = player;
				}
				parentList.Add(player);
			}
		}
	}

	/// <summary>
	/// Reconciles the pool with the data by index. With 3 views and 5 players, views 0–2 are reused
	/// and 2 clones are added. With 5 views and 2 players, views 0–1 are reused and views 2–4 are
	/// cleared and hidden. Coaches pass null panels and big profiles.
	/// </summary>
	private void setPlayerView(List<CoachingPlayerView> viewList, List<BasePlayer> dataList, CoachingPlayerView dummyView, Transform highlightPanel, Transform nonHighlightPanel, bool isBigProfile)
	{
		int viewCount = viewList.Count;
		int dataCount = dataList.Count;
		int count = viewCount < dataCount ? viewCount : dataCount;

		for (int i = 0; i < count; i++)
		{
			viewList[i].gameObject.SetActive(true);
			viewList[i].SetPlayerData(dataList[i], "", false, isBigProfile);
			viewList[i].SetParentPanel(highlightPanel, nonHighlightPanel);
		}

		for (int i = viewCount; i < dataCount; i++)
		{
			CoachingPlayerView player = Instantiate(dummyView, dummyView.transform.parent, false);
			player.SetPlayerData(dataList[i], "", false, isBigProfile);
			player.SetParentPanel(highlightPanel, nonHighlightPanel);
			player.gameObject.SetActive(true);
			viewList.Add(player);
		}

		for (int i = dataCount; i < viewCount; i++)
		{
			viewList[i].ClearPlayer();
			viewList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The call starts only for a positive CoachingID, joining the room "Coaching-" plus that ID.
	/// Otherwise both callbacks are invoked directly, permission first.
	/// </summary>
	private void setupVideoWatch(List<BasePlayerView> videoParentList, CommonUtils.GenericCallback videoPermissionCallback, CommonUtils.GenericCallback videoCreateCallback)
	{
		if (GameTableController.Instance.CoachingID > 0)
		{
			videoCall.SetupVideoWatch(videoParentList, videoPermissionCallback, videoCreateCallback, transform, myVideoParent, "Coaching-" + GameTableController.Instance.CoachingID.ToString(), MessageDataConstants.VideoCallPlace.CoachingSession);
		}
		else
        {
			if (videoPermissionCallback != null)
				videoPermissionCallback();
			if (videoCreateCallback != null)
				videoCreateCallback();
        }
	}

	/// <summary>
	/// Departed players are cleared first, then only newcomers take free views, so views of players
	/// who stay keep their state. New coach views start muted, while new student views follow
	/// muteIcon.
	/// </summary>
	public void UpdateMembers(List<long> coachList, List<long> studentsList)
	{
		updateRemovedPlayers(coachesViewList, coachList);
		updateRemovedPlayers(membersViewList, studentsList);

		separateCoachAndMembersList(coachList, studentsList, coachDataList, studentsDataList);

		refreshPlayerView(coachesViewList, coachDataList, dummyCoachView, null, null, true, true);
		refreshPlayerView(membersViewList, studentsDataList, dummyMemberView, membersHighlightPanel, membersGridLayout, false, muteIcon.activeSelf);

		List<BasePlayerView> videoParentList = new List<BasePlayerView>();
		setVideoParentList(coachesViewList, videoParentList);
		setVideoParentList(membersViewList, videoParentList);
		videoCall.RefreshPlayers(videoParentList);
	}

    /// <summary>
    /// A highlighted view is unmuted and unhighlighted before being cleared and hidden, so it
    /// returns to the pool without a highlight.
    /// </summary>
    private void updateRemovedPlayers(List<CoachingPlayerView> viewList, List<long> currentPlayers)
    {
		foreach (CoachingPlayerView player in viewList)
		{
			if (player.gameObject.activeSelf && !currentPlayers.Contains(player.PlayerID))
			{
				if (player.IsHighlightedPlayer)
				{
					player.UnmuteUser(false, false);
					player.OnHighlightPlayer(false, false, null);
				}
				player.ClearPlayer();
				player.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Active views consume their matching entries from a copy of the data. The entries left over
    /// are newcomers, and the inactive views are the free slots. Example: A active for p1, B
    /// inactive, data p1,p2,p3: p1 is consumed, B takes p2, and a clone is made for p3.
    /// </summary>
    private void refreshPlayerView(List<CoachingPlayerView> viewList, List<BasePlayer> dataList, CoachingPlayerView dummyView, Transform highlightPanel, Transform nonHighlightPanel, bool isBigProfile, bool isMute)
	{
		List<CoachingPlayerView> dummyViewList = new List<CoachingPlayerView>();
		List<BasePlayer> refreshedDataList = dataList.GetRange(0, dataList.Count);
		foreach (CoachingPlayerView player in viewList)
        {
			if (player.gameObject.activeSelf)
            {
				foreach (BasePlayer data in refreshedDataList)
                {
					if (data.playerId == player.PlayerID)
                    {
						// The break right after Remove is required, since continuing a foreach
						// over a modified List throws.
						refreshedDataList.Remove(data);
						break;
                    }
                }
				continue;
            } 
			dummyViewList.Add(player);
        }

		int viewCount = dummyViewList.Count;
		int dataCount = refreshedDataList.Count;
		int count = viewCount < dataCount ? viewCount : dataCount;

		for (int i = 0; i < count; i++)
		{
			dummyViewList[i].gameObject.SetActive(true);
			dummyViewList[i].SetPlayerData(refreshedDataList[i], "", false, isBigProfile);
			dummyViewList[i].SetParentPanel(highlightPanel, nonHighlightPanel);
			dummyViewList[i].MutePlayer(isMute);
		}

		for (int i = viewCount; i < dataCount; i++)
		{
			CoachingPlayerView player = Instantiate(dummyView, dummyView.transform.parent, false);
			player.SetPlayerData(refreshedDataList[i], "", false, isBigProfile);
			player.SetParentPanel(highlightPanel, nonHighlightPanel);
			player.gameObject.SetActive(true);
			player.MutePlayer(isMute);
			viewList.Add(player);
		}

		// Free slots beyond the newcomers are cleared again and stay hidden.
		for (int i = dataCount; i < viewCount; i++)
		{
			dummyViewList[i].ClearPlayer();
			dummyViewList[i].gameObject.SetActive(false);
		}
	}

	public void SetPanelSize(float width)
	{
		float membersPanelWidth = width - COACH_PANEL_WIDTH;
		ViewUtils.SetWidth(coachesPanel, COACH_PANEL_WIDTH);
		ViewUtils.SetWidth(membersPanel, membersPanelWidth);
	}

	/// <summary>
	/// Direction 1 places the members panel on the right side.
	/// </summary>
	public void ToggleMembersPanel(bool animate)
    {
		togglePanel(membersPanel, "OpenMembersPanel", 1, animate);
	}

	/// <summary>
	/// Direction -1 places the coaches panel on the left side.
	/// </summary>
	public void ToggleCoachesPanel(bool animate)
	{
		togglePanel(coachesPanel, "OpenCoachesPanel", -1, animate);
	}

	/// <summary>
	/// Acts only in portrait. It applies the stored open flag without changing it. Example:
	/// container 1000, panel 300, direction 1 gives open x 350 and closed x 1000*0.5+300+30 = 830.
	/// When animating, the panel jumps to the opposite position and tweens over 0.2 s.
	/// </summary>
	private void togglePanel(RectTransform panel, string panelName, int direction, bool animate)
    {
		if (!GlobalData.Instance.IsLandscape)
		{
			bool open = LocalStorageUtils.getBooleanValue(panelName);
			float width = ((RectTransform)transform).rect.width;
			float openXpos = direction * (width - panel.rect.width) * 0.5f;
			float closeXPos = direction * (width * 0.5f + panel.rect.width + 30);

			float xPos = open ? openXpos : closeXPos;
			if (!animate)
			{
				ViewUtils.SetXPos(panel, xPos);
				return;
			}

			float initialXPos = open ? closeXPos : openXpos;
			ViewUtils.SetXPos(panel, initialXPos);
			panel.DOLocalMoveX(xPos, 0.2f);
		}
	}

	/// <summary>
	/// Only member views are searched, and only the first view with that ID animates.
	/// </summary>
	public void OnRaiseHand(RaiseHand raiseHand)
    {
		if(membersViewList != null)
        {
            foreach (CoachingPlayerView playerView in membersViewList)
            {
                if (playerView.PlayerID == raiseHand.raisedHandUser)
                {
                    playerView.StartRaiseHandAnimation(raiseHand.raiseStatus);
					return;
                }
            }
        }
    }
	
	/// <summary>
	/// Only coach views are searched; when the coach is the local user, the call's own audio is
	/// muted too.
	/// </summary>
	public void OnCoachMute(long coachID, bool mute)
    {
        if (coachesViewList != null)
        {
            foreach (BasePlayerView coachView in coachesViewList)
            {
                if (coachView.PlayerID == coachID)
                {
                    coachView.MutePlayer(mute);
					if (coachID == PlayerInfo.Instance.playerId)
					{
						videoCall.SetMute(mute);
					}
					break;
                }
            }
        }
    }

    public void OnCoachVideoOff(long coachID, bool videoOff)
    {
        if (coachesViewList != null)
        {
            foreach (CoachingPlayerView coachView in coachesViewList)
            {
                if (coachView.PlayerID == coachID)
                {
					coachView.OnCoachVideoOff(videoOff);
					if (coachID == PlayerInfo.Instance.playerId)
					{
						videoCall.SetVideoOff(videoOff);
					}
					break;
                }
            }
        }
		// This runs even when no coach view matched the ID.
		videoCall.HandleSwitchOffView(videoOff, coachID);
    }

	/// <summary>
	/// The new state is the inverse of the icon. The message is sent first, then applied locally
	/// with changeOnlyIcon true, so the coach's own call video is left alone.
	/// </summary>
	public void ToggleVideoOff()
    {
		if(GameTableController.Instance.AmIOnlineCoach)
        {
			AudioObject.Instance.PlayButtonClick();
			bool videoOff = !videoOffIcon.activeSelf;

			SwitchOffAllStudentsVideo switchOffAll = new SwitchOffAllStudentsVideo();
			switchOffAll.coachingID = GameTableController.Instance.CoachingID;
			switchOffAll.isVideoOff = videoOff;
			MessageHandler.Instance.SendMessage(switchOffAll);

			OnSwitchOffAllVideos(videoOff, true);
        }
    }

    /// <summary>
    /// Non-coach receivers switch their own call video unless only the icon should change; every
    /// member view and its call view is updated either way.
    /// </summary>
    public void OnSwitchOffAllVideos(bool switchOffVideo, bool changeOnlyIcon)
    {
        videoOffIcon.SetActive(switchOffVideo);
		if (!changeOnlyIcon && !GameTableController.Instance.AmIOnlineCoach)
        {
            videoCall.SetVideoOff(switchOffVideo);
        }

        if (membersViewList != null)
        {
            foreach (CoachingPlayerView memberView in membersViewList)
            {
                memberView.OnCoachVideoOff(switchOffVideo);
                videoCall.HandleSwitchOffView(switchOffVideo, memberView.PlayerID);
            }
        }
    }

    public void OnAllCoachUnmuteAndVideoOn()
    {
        if (coachesViewList != null)
        {
            foreach (CoachingPlayerView coachView in coachesViewList)
            {
                coachView.MutePlayer(false);
                coachView.OnCoachVideoOff(false);
            }
        }
    }

    /// <summary>
    /// setMute runs first, so the message and GameTableController read the already-updated icon
    /// state.
    /// </summary>
    public void ToggleMute()
    {
		if (GameTableController.Instance.AmIOnlineCoach)
        {
			AudioObject.Instance.PlayButtonClick();
			setMute(!muteIcon.activeSelf);

			MuteAllUsers muteAll = new MuteAllUsers();
			muteAll.coachingID = GameTableController.Instance.CoachingID;
			muteAll.mute = muteIcon.activeSelf;
			MessageHandler.Instance.SendMessage(muteAll);
			GameTableController.Instance.MuteAllUsers = muteIcon.activeSelf;
		}
	}

	/// <summary>
	/// A student mutes its own call audio; the coach only updates the icon and views.
	/// </summary>
	public void OnMuteAllUsers(bool muteAll)
	{
		if (!GameTableController.Instance.AmIOnlineCoach)
        {
			videoCall.SetMute(muteAll);
		}
		setMute(muteAll);
    }

	private void setMute(bool mute)
    {
		muteIcon.SetActive(mute);
		if (membersViewList != null)
		{
			foreach (CoachingPlayerView memberView in membersViewList)
			{
				memberView.MutePlayer(mute);
			}
		}
	}

	public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
		// When the selected player is unmuted, the callback calls UnmuteUser(false, true) on each
		// other highlighted member view.
		videoCall.HighlightPlayer(unmuteUser.selectedPlayerId, !unmuteUser.mute, videoOffIcon.activeSelf, () =>
		{
			if (!unmuteUser.mute)
			{
				foreach (CoachingPlayerView memberView in membersViewList)
				{
					if (memberView.IsHighlightedPlayer && memberView.PlayerID != unmuteUser.selectedPlayerId)
					{
						memberView.UnmuteUser(false, true);
					}
				}
			}
		});
	}

	public void UpdateAllStudentsVolume(float volume)
	{
		if(membersViewList != null)
        {
            foreach (CoachingPlayerView memberView in membersViewList)
            {
				memberView.SetVolume(volume);
            }
        }
	}

	/// <summary>
	/// Returns false for unknown IDs and for coaches, since only member views are searched.
	/// </summary>
	public bool IsHandRaisedUser(long playerID)
    {
        if (membersViewList != null)
        {
            foreach (CoachingPlayerView playerView in membersViewList)
            {
                if (playerView.PlayerID == playerID)
                {
					return playerView.IsHandRaisedUser;
                }
            }
        }
		return false;
    }

	/// <summary>
	/// Only the call layer is removed; the roster views and their state are left as they are.
	/// </summary>
	public void OnSocketDisconnect()
    {
		videoCall.RemoveCallLayer();
    }
}
