/*
 * Runs a tabbed academy popup with info, members, coaches and batches tabs. SetData splits the
 * player list by userType (1 or below go to members, above 1 to coaches), sorts each part by name
 * and clears the search. It then fills the lists and quietly opens the info tab. Later update,
 * delete and chat-group calls are passed to the matching lists together with the current search
 * text, so a filter already typed stays in force. The four tab methods share one pattern: ignore a
 * tab that is already selected, clear every highlight, slide the chosen panel in, then mark its
 * button.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class AcademyDetailsPopup : BasePopup {
	[SerializeField] private List<Transform> panelList = new List<Transform>();
	[SerializeField] private Button infoButton, membersButton, coachesButton, batchesButton;
	[SerializeField] private GameObject infoSelectedImage, membersSelectedImage, coachesSelectedImage, batchesSelectedImage;
	[SerializeField] private InputField searchInput;
	[SerializeField] private AcademyInfoPanel infoPanel;
	[SerializeField] private UsersScrollPanel membersList, coachesList;
	[SerializeField] private BatchesScrollList batchesList;
	private bool isPreselecting;

	/// <summary>
	/// Panel types are set and the batch list is initialized before base.Awake runs.
	/// </summary>
	protected override void Awake () {
		membersList.SetPanelType (MessageDataConstants.PuzzleListType.MyPuzzles);
		coachesList.SetPanelType (MessageDataConstants.PuzzleListType.PuzzleRequests);
		batchesList.Initialize ();
		base.Awake ();
	}

	public void SetData (PlayerListResponse listResponse) {
		List<BasicPlayerProfile> membersData = new List<BasicPlayerProfile> (), coachesData = new List<BasicPlayerProfile> ();

		// i holds the count and j walks upward; for example, userType 2 lands in coaches and
		// userType 0 or 1 in members.
		for (int i = listResponse.playerList.Count, j = 0; j < i; j++) {
			if (listResponse.playerList [j].userType <= 1) {
				membersData.Add (listResponse.playerList [j]);
			} else {
				coachesData.Add (listResponse.playerList [j]);
			}
		}

		// The search is cleared first, so every list below is filled unfiltered with an empty
		// search string.
		searchInput.text = "";
		membersData.Sort (sortProfiles);
		coachesData.Sort (sortProfiles);
		membersList.SetUsersList (membersData, searchInput.text);
		coachesList.SetUsersList (coachesData, searchInput.text);
		batchesList.RefreshView (null, true, GroupSelectionRow.OnlineCheckboxDisplay.NONE, searchInput.text, onGroupClick);
		// While this flag is set, SelectedInfo plays no click sound and passes false as the third
		// argument to SlidePanels; it is reset after the info panel is filled.
		isPreselecting = true;
		SelectedInfo ();
		infoPanel.SetData ();
		isPreselecting = false;
	}

	/// <summary>
	/// The row's IsSelected flag is reset and a BatchInfoPopup is opened for that row's chat group.
	/// </summary>
	private void onGroupClick (object selected) {
		GroupSelectionRowData groupData = (GroupSelectionRowData) selected;
		groupData.IsSelected = false;
		BatchInfoPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<BatchInfoPopup> (PopupLayer.Instance.Layer2, true);
		popup.SetData (groupData.chatGroup);
		popup.showPopup ();
	}

	public void OnChatGroupIconChange (long groupID) {
		batchesList.OnChatGroupIconChange (groupID);
	}

	/// <summary>
	/// All three lists get the change, but only the batch list is given the search text.
	/// </summary>
	public void HandleSingleChatGroup (ChatGroup chatGroup) {
		membersList.HandleChatGroup (chatGroup);
		coachesList.HandleChatGroup (chatGroup);
		batchesList.HandleChatGroup (chatGroup, searchInput.text);
	}

	/// <summary>
	/// Compares names by ordinal value, ignoring case, so "alice" and "Alice" sort as equal.
	/// </summary>
	private int sortProfiles (BasicPlayerProfile player1, BasicPlayerProfile player2) {
		return string.Compare (player1.name, player2.name, System.StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Uses the same split as SetData: userType above 1 means coaches, anything else means members.
	/// </summary>
	public void UpdateUserInfo (BasicPlayerProfile profile, bool addNewUser) {
		if (profile.userType > 1) {
			coachesList.UpdateUserInfo (profile, addNewUser, searchInput.text);
		} else {
			membersList.UpdateUserInfo (profile, addNewUser, searchInput.text);
		}
	}

	public void DeleteUser (long userId, int userType) {
		if (userType > 1) {
			coachesList.RemoveUser (userId, searchInput.text);
		} else {
			membersList.RemoveUser (userId, searchInput.text);
		}
	}

	public void OnSearch (string searchString) {
		membersList.OnSearchUser (searchString);
		coachesList.OnSearchUser (searchString);
		batchesList.OnSearchInput (searchString);
	}

	public void SelectedInfo () {
		// Clicking the tab that is already selected does nothing and plays no sound.
		if (!infoSelectedImage.activeSelf) {
			if (!isPreselecting)
				AudioObject.Instance.PlayButtonClick ();
			clearAllSelection ();
			ViewUtils.SlidePanels (panelList, infoPanel.transform, !isPreselecting, false, true);
			infoSelectedImage.SetActive (true);
			// Moving the button to last sibling draws it above the other tab buttons.
			infoButton.transform.SetAsLastSibling ();
		}
	}

	public void SelectedMembers () {
		if (!membersSelectedImage.activeSelf) {
			if (!isPreselecting)
				AudioObject.Instance.PlayButtonClick ();
			clearAllSelection ();
			ViewUtils.SlidePanels (panelList, membersList.transform, !isPreselecting, false, true);
			membersSelectedImage.SetActive (true);
			membersButton.transform.SetAsLastSibling ();
		}
	}

	public void SelectedCoaches () {
		if (!coachesSelectedImage.activeSelf) {
			if (!isPreselecting)
				AudioObject.Instance.PlayButtonClick ();
			clearAllSelection ();
			ViewUtils.SlidePanels (panelList, coachesList.transform, !isPreselecting, false, true);
			coachesSelectedImage.SetActive (true);
			coachesButton.transform.SetAsLastSibling ();
		}
	}

	public void SelectedBatches () {
		if (!batchesSelectedImage.activeSelf) {
			if (!isPreselecting)
				AudioObject.Instance.PlayButtonClick ();
			clearAllSelection ();
			ViewUtils.SlidePanels (panelList, batchesList.transform, !isPreselecting, false, true);
			batchesSelectedImage.SetActive (true);
			batchesButton.transform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// The batches tab opens chat group creation; every other tab opens FetchUserDetailsPopup.
	/// </summary>
	public void OnAddUsers () {
		AudioObject.Instance.PlayButtonClick ();
		if (batchesSelectedImage.activeSelf) {
			BaseController.Instance.ShowCreateChatGroupPopup ();
		} else {
			PrefabHandler.Instance.getSingleTonPrefabs<FetchUserDetailsPopup> (PopupLayer.Instance.Layer2, true).showPopup ();
		}
	}

	/// <summary>
	/// Clears all four highlights so that the calling tab method can mark exactly one.
	/// </summary>
	private void clearAllSelection () {
		infoSelectedImage.SetActive (false);
		membersSelectedImage.SetActive (false);
		coachesSelectedImage.SetActive (false);
		batchesSelectedImage.SetActive (false);
	}
}
