/*
 * Lets the user choose which rounds of a tournament player's category the player sits out, using
 * one checkbox row per round plus an "all rounds" toggle. SetData reuses the serialized round
 * rows, clones the first row when there are more rounds than rows, and hides the extra rows. Each
 * row calls back into updateAllRoundsCheckbox, which sets the all, partial or none icon state.
 * OnUpdateClick turns unselected active rows into the new excluded list and sends an exclude
 * request only when that set differs from the stored one.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using static CommonLib.CommonUtils;

public class SinglePlayerExcludePopup : BasePopup
{
	[SerializeField]
	private TMP_Text categoryText = null;
	[SerializeField]
	private GameObject selectedAllRoundsIcon = null;
	[SerializeField]
	private GameObject selectedOnlyAFewRoundsIcon = null;
	[SerializeField]
	private List<RoundsCheckboxButton> roundButtonList = null;

	private TournamentPlayer player = null;
	private GenericCallback updateCallback = null;

	//INITIALISATION
	public void SetData(TournamentPlayer player, GenericCallback updateCallback = null)
	{
		this.player = player;
		this.updateCallback = updateCallback;
		// The rest of the popup calls Contains on this list, so a null list is replaced with an
		// empty one first.
		if (this.player.excludedRounds == null)
		{
			this.player.excludedRounds = new List<int>();
		}
		HeaderText = player.name;
		categoryText.text = "Category : <color=#F9DE77>" + player.categoryName.categoryName + "</color>";

		bool isNextRoundPairingDone = TournamentLobbyController.Instance.IsPairingDone(player.categoryName.currentRound, player.categoryName.categoryID);
		int childrenLimitForEditing = roundButtonList.Count;
		int roundsToActivate = player.categoryName.totalRounds;
		int i = 0;
		// Only min(existing rows, totalRounds) rows are edited in place; the two loops below add
		// or hide rows for the remainder.
		for (int count = childrenLimitForEditing < roundsToActivate ? childrenLimitForEditing : roundsToActivate; i < count; i++)
		{
			int editingRoundNumber = i + 1;
			bool shouldSelectThis = !player.excludedRounds.Contains(editingRoundNumber);
			// Rounds already played are locked. With currentRound 3, rounds 1 to 3 are blocked
			// once the next pairing is done (n - 1 < 3); otherwise only rounds 1 and 2 are.
			bool shouldBlockThis = isNextRoundPairingDone ? editingRoundNumber - 1 < player.categoryName.currentRound : editingRoundNumber < player.categoryName.currentRound;
			roundButtonList[i].SetData(editingRoundNumber, shouldSelectThis, shouldBlockThis, updateAllRoundsCheckbox);
		}
		i = childrenLimitForEditing;
		for (int count = roundsToActivate; i < count; i++)
		{
			int newRoundNumber = i + 1;
			bool shouldSelectThis = !player.excludedRounds.Contains(newRoundNumber);
			bool shouldBlockThis = isNextRoundPairingDone ? newRoundNumber - 1 < player.categoryName.currentRound : newRoundNumber < player.categoryName.currentRound;
			// Clones are made from the first row, so the list needs at least one serialized row.
			// They are added to the list, so a later SetData sees a larger
			// childrenLimitForEditing.
			RoundsCheckboxButton newRound = Instantiate(roundButtonList[0], roundButtonList[0].transform.parent, false);
			newRound.SetData(newRoundNumber, shouldSelectThis, shouldBlockThis, updateAllRoundsCheckbox);
			roundButtonList.Add(newRound);
		}
		i = roundsToActivate;
		// This loop runs only when there are more rows than rounds.
		for (int count = childrenLimitForEditing; i < count; i++)
		{
			roundButtonList[i].gameObject.SetActive(false);
		}
		updateAllRoundsCheckbox();

		// Each round adds 70 to a base of 400, capped at 1230. For example, 11 rounds give 1170,
		// while 12 rounds give 1240, which is clamped to 1230.
		popupSize.y = 400 + (player.categoryName.totalRounds * 70);
		if (popupSize.y > 1230f)
		{
			popupSize.y = 1230f;
		}
		updateView();
	}

	//HANDLING EVENTS
	public void AllRoundsClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// A partial or empty selection becomes "select all", and a full selection becomes
		// "deselect all". Blocked rows are left as they are.
		bool shouldSelectThis = selectedOnlyAFewRoundsIcon.activeSelf || !selectedAllRoundsIcon.activeSelf;
		selectedAllRoundsIcon.SetActive(shouldSelectThis);
		selectedOnlyAFewRoundsIcon.SetActive(false);

		foreach (RoundsCheckboxButton roundChildButton in roundButtonList)
		{
			if (!roundChildButton.IsBlocked)
			{
				roundChildButton.IsSelected = shouldSelectThis;
			}
		}
	}

	private void updateAllRoundsCheckbox()
	{
		bool isSelectedPresent = false;
		bool isNonSelectedPresent = false;
		foreach (RoundsCheckboxButton roundChildButton in roundButtonList)
		{
			// Hidden surplus rows are skipped so they do not affect the summary.
			if (roundChildButton.gameObject.activeSelf)
			{
				if (!isSelectedPresent)
				{
					isSelectedPresent = roundChildButton.IsBlockedOrSelected;
				}
				if (!isNonSelectedPresent)
				{
					isNonSelectedPresent = !roundChildButton.IsBlockedOrSelected;
				}
			}
		}
		// Mixed rows show the partial icon, no selections show neither icon, and all selected
		// shows the all icon. With no active rows at all, the last branch applies.
		if (isSelectedPresent && isNonSelectedPresent)
		{
			selectedAllRoundsIcon.SetActive(false);
			selectedOnlyAFewRoundsIcon.SetActive(true);
		}
		else if (isNonSelectedPresent)
		{
			selectedAllRoundsIcon.SetActive(false);
			selectedOnlyAFewRoundsIcon.SetActive(false);
		}
		else
		{
			selectedAllRoundsIcon.SetActive(true);
			selectedOnlyAFewRoundsIcon.SetActive(false);
		}
	}

	public void OnUpdateClick()
	{
		AudioObject.Instance.PlayButtonClick();
		List<int> newExcludedRounds = new List<int>();
		foreach (RoundsCheckboxButton roundChildButton in roundButtonList)
		{
			// Blocked rows that start unselected also stay in the excluded list, because their
			// state was loaded from excludedRounds.
			if (roundChildButton.gameObject.activeSelf && !roundChildButton.IsSelected)
			{
				newExcludedRounds.Add(roundChildButton.RoundNo);
			}
		}

		// When both lists are empty, nothing changed and the comparison is skipped.
		bool shouldUpdateRounds = player.excludedRounds.Count > 0 || newExcludedRounds.Count > 0;

		if (shouldUpdateRounds)
		{
			List<int> currentExcludedRounds = new List<int>(player.excludedRounds);
			List<int> editedExcludedRounds = new List<int>(newExcludedRounds);
			// Matching entries are removed pairwise from both copies, and i and j are stepped back
			// after each removal. Example: current [2, 4] and new [4] leave [2] and [], so the
			// lists differ and the update is sent.
			int j = currentExcludedRounds.Count;
			for (int i = 0; i < j; i++)
			{
				if (editedExcludedRounds.Contains(currentExcludedRounds[i]))
				{
					editedExcludedRounds.Remove(currentExcludedRounds[i]);
					currentExcludedRounds.RemoveAt(i);
					i--;
					j--;
				}
			}
			shouldUpdateRounds = currentExcludedRounds.Count > 0 || editedExcludedRounds.Count > 0;
		}

		if (shouldUpdateRounds)
		{
			player.excludedRounds = newExcludedRounds;
			ExcludePlayerRequest request = new ExcludePlayerRequest();
			request.player = player;
			request.tID = BaseController.Instance.TournamentID;

			MessageHandler.Instance.SendMessage(request, true, 1f);

			updateCallback?.Invoke();
		}

		// The popup closes whether or not anything was sent.
		hidePopup();
	}
}
