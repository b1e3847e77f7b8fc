/*
 * Shows the players of one tournament category so the user can search them and manage exclusions,
 * with an optional category switcher and an "add players" entry. SetData stores the tournament and
 * leaderboard data and picks a category: the one restored from local storage under
 * "TournamentCategory" plus the tournament ID, or the first category. changeToSelectedCategory
 * then adjusts the header layout and passes that category's leaderboard players to the list panel.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class PlayerListToExcludePopup : BasePopup
{
	[SerializeField]
	private GameObject categoryHolder = null;
	[SerializeField]
	private TMP_Text categoryText = null;
	[SerializeField]
	private GameObject addPlayersButton = null;
	[SerializeField]
	private InputField searchInput = null;
	[SerializeField]
	private ExcludePlayerListPanel playerListPanel = null;
	[SerializeField]
	private RectTransform inputTransform = null;
	[SerializeField]
	private RectTransform playerListTransform = null;

	private bool canRemovePlayers = false;
	private TournamentInfo tournamentInfo = null;
	private TournamentCategory selectedCategory = null;
	private TournamentLeaderboardResponse leaderboardResponse = null;

	//INITIALISATION
	public void SetData(TournamentInfo info, TournamentLeaderboardResponse leaderboardResponse, bool canRemovePlayers)
	{
		tournamentInfo = info;
		this.canRemovePlayers = canRemovePlayers;
		this.leaderboardResponse = leaderboardResponse;

		// The selected category survives later SetData calls, so the stored choice is only read on
		// the first call. The list must hold at least one category, because both fallbacks use
		// index 0.
		if (selectedCategory == null)
		{
			if (LocalStorageUtils.hasEntry("TournamentCategory" + info.tID))
			{
				int categoryId = LocalStorageUtils.getIntValue("TournamentCategory" + info.tID);
				foreach (TournamentCategory category in info.categoryList)
				{
					if (categoryId == category.categoryID)
					{
						selectedCategory = category;
						break;
					}
				}
			}
			else
			{
				selectedCategory = info.categoryList[0];
			}
			// This covers a stored ID that matches none of the current categories.
			if (selectedCategory == null)
			{
				selectedCategory = info.categoryList[0];
			}
		}
		// The category switcher is shown only when there is more than one category.
		categoryHolder.SetActive(info.categoryList.Count > 1);
		changeToSelectedCategory();
	}

	//HANDLING EVENTS
	public void OnCategoryClick()
	{
		AudioObject.Instance.PlayButtonClick();

		ViewUtils.OnCategoryClick(tournamentInfo, selectedCategory.categoryName, (selectedIndex) =>
		{
			// Reloading happens only when a different category is picked.
			if (selectedCategory.categoryID != tournamentInfo.categoryList[(int)selectedIndex].categoryID)
			{
				selectedCategory = tournamentInfo.categoryList[(int)selectedIndex];

				changeToSelectedCategory();
			}
		});
	}

	public void OnAddPlayersClick()
	{
		AudioObject.Instance.PlayButtonClick();

		TournamentAddParticipantsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentAddParticipantsPopup>(PopupLayer.Instance.Layer2, true);
		// The add popup receives the same tournament, leaderboard and removal permission, plus the
		// current category.
		popup.SetData(tournamentInfo, selectedCategory, leaderboardResponse, canRemovePlayers);
		popup.showPopup(0f);
	}

	public void OnSearchInput()
	{
		// Filtering is done by the list panel; the current text is also re-applied whenever the
		// category changes.
		playerListPanel.OnSearchInput(searchInput.text);
	}

	//HELPER FUNCTIONS
	private void changeToSelectedCategory()
	{
		categoryText.text = selectedCategory.categoryName;
		// Players can be added only while the category's current round is 3 or lower.
		addPlayersButton.SetActive(selectedCategory.currentRound <= 3);
		// When both header rows are hidden, the search input moves up to -30 and the list top to
		// -60; otherwise they sit at -120 and -150.
		if (!addPlayersButton.activeSelf && !categoryHolder.activeSelf)
		{
			inputTransform.anchoredPosition = new Vector2(inputTransform.anchoredPosition.x, -30f);
			playerListTransform.offsetMax = new Vector2(playerListTransform.offsetMax.x, -60f);
		}
		else
		{
			inputTransform.anchoredPosition = new Vector2(inputTransform.anchoredPosition.x, -120f);
			playerListTransform.offsetMax = new Vector2(playerListTransform.offsetMax.x, -150f);
		}		

		foreach (TournamentCategory category in tournamentInfo.categoryList)
		{
			// If the leaderboard has no entry for this category, the panel gets an empty list and
			// shows the "no players" message with the category name filled in.
			List<TournamentPlayer> playerList = new List<TournamentPlayer>();
			if (selectedCategory.categoryID == category.categoryID)
			{
				foreach (TournamentLeaderboardCategory leaderboard in leaderboardResponse.categoryList)
				{
					if (leaderboard.categoryID == selectedCategory.categoryID)
					{
						playerList = leaderboard.playerList;
						break;
					}
				}

				playerListPanel.SetData(playerList, "No Players are added in the Category : <0>".Replace("<0>", selectedCategory.categoryName), searchInput.text);
				break;
			}
		}
	}
}
