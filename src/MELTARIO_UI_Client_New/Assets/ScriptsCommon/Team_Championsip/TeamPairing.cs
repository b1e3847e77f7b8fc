/*
 * Shows one group of pairings, either a single table of a team championship or a list of
 * individual boards, as rows of PairingLink views under the parent of pairingLinkSample. Awake
 * gathers the sibling views already in the scene into a pool. setData then stores the tournament
 * context, and the pool is filled in order by displayPairingList (a coroutine started by
 * SetCoroutineData that pauses every refreshRate rows) or by filterPairing (synchronous, reached
 * through SetFilterData or onUpdateItem); both clone the sample when the pool runs short. Arbiter
 * call responses, ongoing calls and call ends go to the first view whose board or call id matches,
 * returning true so a caller can stop searching other groups. Height is recomputed after changes
 * through delayed setMyHeight calls.
 */
using CommonLib;
using Messages;
using Mosframe;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using static Messages.MessageDataConstants;
using TournamentType = Messages.MessageDataConstants.TournamentType;

/// <summary>
/// for team or individual pairing display
/// </summary>
public class TeamPairing : UIBehaviour, IDynamicScrollViewItem
{
	/// <summary>
	/// Teams searched by teamID to name the two sides in the team-championship header; when null,
	/// both header names are blanked.
	/// </summary>
	public List<TournamentTeam> TeamList { get; set; }
	/// <summary>
	/// Chooses which sibling views Awake pools (only PairingLinkForGameResultUpdate when true,
	/// every other PairingLink when false) and gives the grid the taller 350 cell height.
	/// </summary>
	[SerializeField] bool changeResultPairingLink = false;
	[SerializeField] RectTransform myTransform;
	[SerializeField] GameObject teamBackground;
	[SerializeField] GameObject myTeamBackground;
	[SerializeField] TextMeshProUGUI tableNumberText;
	[SerializeField] TextMeshProUGUI teamAText;
	[SerializeField] TextMeshProUGUI teamBText;
	[SerializeField] GridLayoutGroup gridLayout;
	[SerializeField] RectTransform listHolder;
	/// <summary>
	/// Template view: Awake leaves it out of the pool, and every extra row is cloned from it under
	/// the same parent.
	/// </summary>
	[SerializeField] PairingLink pairingLinkSample;
	/// <summary>
	/// Pool of row views; indexes 0..n-1 are filled from the pairing list in order, and views past
	/// the list length stay cleared.
	/// </summary>
	List<PairingLink> pairingViewList = new List<PairingLink>();
	//placed multiple players under one boardnumber
	List<PairingItem> pairingDataList = new List<PairingItem>();
	/// <summary>
	/// Round numbers handed to rows cyclically by row index, so it must hold at least one entry
	/// (the index is taken modulo its count).
	/// </summary>
	List<int> currentRoundList = new List<int>();
	bool isCurrentRound = false;
	bool isVideoWatch = false;
	bool showCategory = false;
	bool showRoundNo = true;
	Dictionary<string, DateTime> categoryRoundStartTimeList;
	TournamentItem tournamentItem;
	TournamentInfo tournamentInfo;
	bool isTeamChampionship = false;
	/// <summary>
	/// True when rows show arbiter-call controls; drives cell height and the panel size of every
	/// view, including clones.
	/// </summary>
	bool showArbiterCallOptions = false;
	TournamentPairing myParent;
	ArbiterCallType arbiterCallType = ArbiterCallType.CallRequest;
    GenericCallbackWithData onHistoryClickCallback;
	/// <summary>
	/// Scroll-view entry point: the item is refilled synchronously with video watch, category
	/// display and anchor repositioning all off, and with no completion callback.
	/// </summary>
	public void onUpdateItem(int index, DynamicScrollViewData data)
	{
		TeamPairingData tData = (TeamPairingData)data;

		TeamList = tData.teamList;
		arbiterCallType = tData.arbiterCallType;
		onHistoryClickCallback = tData.OnHistoryClickCallback;

		SetFilterData(tData.myParent, tData.pairingList, tData.tournamentItem, tData.tournamentInfo, tData.currentRoundList, tData.categoryRoundStartTimeList,
					tData.showRoundNo, tData.isCurrentRound, false, false, null, tData.searchString, false);

		myTeamBackground.SetActive(tData.isMyTeam);
	}

	/// <summary>
	/// Pools the sibling views before any data arrives, then clears them all and hides this group
	/// until it is filled.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		pairingViewList.Clear();
		pairingLinkSample.ClearData();
		int totalChild = pairingLinkSample.transform.parent.childCount;
		//in arbiter board page we use pairingviewlink.
		//in resutupdateask page we use split version of pairing view link
		//left and right part have both button as well as player information
		if (changeResultPairingLink)
		{
			// Only result-update views are pooled here; the GetComponent null check skips siblings
			// without that component.
			for (int i = 0; i < totalChild; i++)
			{
				PairingLinkForGameResultUpdate child = pairingLinkSample.transform.parent.GetChild(i).GetComponent<PairingLinkForGameResultUpdate>();
				if (child != null && !child.Equals(pairingLinkSample))
				{
					if (!pairingViewList.Contains(child))
					{
						pairingViewList.Add(child);
					}
				}
			}
		}
		else
		{
			// Result-update views are excluded in this mode so one parent can host both kinds
			// while each mode uses only its own.
			for (int i = 0; i < totalChild; i++)
			{
				PairingLink child = pairingLinkSample.transform.parent.GetChild(i).GetComponent<PairingLink>();
				if (!(child is PairingLinkForGameResultUpdate) && !child.Equals(pairingLinkSample))
				{
					if (!pairingViewList.Contains(child))
					{
						pairingViewList.Add(child);
					}
				}
			}
		}
		HideAll();
	}

	/// <summary>
	/// Stores arbiter and history settings before setData so that every row filled later by the
	/// coroutine uses them, and resizes the grid first so pooled views already have the right panel
	/// size.
	/// </summary>
	public void SetCoroutineData(TournamentPairing myParent,
			List<PairingItem> pairingItemList, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<int> currentRoundList,
			Dictionary<string, DateTime> categoryRoundStartTimeList,
			bool showRoundNo, bool isCurrentRound, bool isVideoWatch, bool showCategory,
			string searchString, int busyCursorID, bool isFirstElement, GenericCallback pairingDisplayCompleteCallback, float waitSeconds, int refreshRate, bool showForArbiterCalls, ArbiterCallType arbiterCallType, GenericCallbackWithData onHistoryClickCallback)
	{
		gameObject.SetActive(true);
		this.arbiterCallType = arbiterCallType;
        this.onHistoryClickCallback = onHistoryClickCallback;
        setGridViews(showForArbiterCalls);

		setData(myParent, pairingItemList, tournamentItem, tournamentInfo, currentRoundList, categoryRoundStartTimeList, showRoundNo, isCurrentRound, isVideoWatch, showCategory);

		StartCoroutine(displayPairingList(busyCursorID, isFirstElement, pairingDisplayCompleteCallback, pairingItemList, searchString, waitSeconds, refreshRate));
	}

	/// <summary>
	/// Example: with neither flag set, a cell keeps its width and becomes 250 high; with either
	/// flag set it becomes 350 high.
	/// </summary>
	private void setGridViews(bool showForArbiterCalls)
	{
		showArbiterCallOptions = showForArbiterCalls;
		if (changeResultPairingLink || showArbiterCallOptions)
		{
			gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, 350);
		}
		else
		{
			gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, 250);
		}
		pairingLinkSample.SetPanelSize(showArbiterCallOptions);
		foreach (PairingLink view in pairingViewList)
		{
			view.SetPanelSize(showArbiterCallOptions);
		}
	}

	/// <summary>
	/// busyCursorID pairs the cursor shown by the first element with the hide done by the element
	/// that carries the completion callback.
	/// </summary>
	IEnumerator displayPairingList(int busyCursorID, bool isFirstElement, GenericCallback pairingDisplayCompleteCallback, List<PairingItem> pairingList, string searchString, float waitSeconds, int refreshRate)
	{
		if (isFirstElement)
		{
			PopupLayer.Instance.ShowBusyCursor(0, busyCursorID);
		}
		// Waits one frame after showing the busy cursor before any rows are filled.
		yield return null;
		// Clears every pooled view but keeps this group active so it can be refilled.
		HideAll(false);
		int totalPairingItems = pairingList.Count;
		int pairingViewSize = pairingViewList.Count;
		int min = totalPairingItems < pairingViewSize ? totalPairingItems : pairingViewSize;
		// 10 units of padding, plus 100 for the team header, which matches the 100 that listHolder
		// is shifted down in setTeamPairingData.
		float baseHeight = 10 + (isTeamChampionship ? 100 : 0);


		int currentRoundListCount = currentRoundList.Count;
		bool hasSetHeight = false;
		int i = 0;
		int currentRoundsIndex = 0;


		while (i < min)
		{
			hasSetHeight = setPairingData(i, hasSetHeight, totalPairingItems, pairingList[i], currentRoundList[currentRoundsIndex], baseHeight, searchString);

			// The pause also fires at row 0; with refreshRate 5 it waits after rows 0, 5, 10… A
			// refreshRate of 0 would divide by zero.
			if (i % refreshRate == 0)
			{
				yield return new WaitForSeconds(waitSeconds);
			}

			// Example: with currentRoundList [3, 5], rows 0, 1, 2, 3 get rounds 3, 5, 3, 5.
			currentRoundsIndex = (++i) % currentRoundListCount;
		}
		// Rows beyond the pool get new clones of the sample, sized for the current arbiter mode
		// before being filled.
		while (i < totalPairingItems)
		{
			PairingLink newLink = Instantiate(pairingLinkSample, pairingLinkSample.transform.parent, false);
			newLink.ClearData();

			newLink.SetPanelSize(showArbiterCallOptions);
			pairingViewList.Add(newLink);
			hasSetHeight = setPairingData(i, hasSetHeight, totalPairingItems, pairingList[i], currentRoundList[currentRoundsIndex], baseHeight, searchString);

			if (i % refreshRate == 0)
			{
				yield return new WaitForSeconds(waitSeconds);
			}

			currentRoundsIndex = (++i) % currentRoundListCount;
		}
		onPairingDisplayComplete(pairingDisplayCompleteCallback);
		// Only the call that carries the callback hides the busy cursor and, in video mode, asks
		// the parent to mute all but the first stream.
		if (pairingDisplayCompleteCallback != null) //last coroutine to load
		{
			if (isVideoWatch)
			{
				myParent.MuteAllExceptFirst();
			}
			PopupLayer.Instance.HideBusyCursor(busyCursorID);
		}
	}

	/// <summary>
	/// Fills view i and returns whether the group height has been estimated; callers pass the
	/// result back in so only the first row sets the height.
	/// </summary>
	private bool setPairingData(int i, bool hasSetHeight, int totalPairingItems, PairingItem pairingItem,
		int currentRound, float baseHeight, string searchString)
	{
		pairingViewList[i].SetData(myParent, pairingItem, tournamentItem, tournamentInfo, showRoundNo,
							currentRound,
							categoryRoundStartTimeList,
							isCurrentRound, isVideoWatch, showCategory, isTeamChampionship ? "" : searchString, /*change search string&table number requirement to team name or name*/
							arbiterCallType, onHistoryClickCallback);

		if (!hasSetHeight)
		{
			// Estimate from the first row's height. Example: non-team, 250-high rows, 3 items
			// gives 10 + 750 + 10 = 770. setMyHeight later replaces this with the measured
			// listHolder height.
			ViewUtils.SetHeight(transform, baseHeight + ((RectTransform)pairingViewList[i].transform).rect.height * totalPairingItems + 10 * (totalPairingItems - 2));
			hasSetHeight = true;
		}
		return hasSetHeight;
	}
	/// <summary>
	/// setAnchoredPos false leaves listHolder where it is, which onUpdateItem uses for scroll-view
	/// items.
	/// </summary>
	public void SetFilterData(TournamentPairing myParent,
		List<PairingItem> pairingItemList, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<int> currentRoundList,
			Dictionary<string, DateTime> categoryRoundStartTimeList,
			bool showRoundNo, bool isCurrentRound, bool isVideoWatch, bool showCategory, GenericCallback pairingDisplayCompleteCallback,
			string searchString, bool setAnchoredPos = true)
	{
		setData(myParent, pairingItemList, tournamentItem, tournamentInfo, currentRoundList, categoryRoundStartTimeList,
					showRoundNo, isCurrentRound, isVideoWatch, showCategory, setAnchoredPos);
		filterPairing(searchString, pairingDisplayCompleteCallback);
	}
	/// <summary>
	/// Same fill as displayPairingList, but in one frame and from the stored pairingDataList; the
	/// clones made here get no SetPanelSize call.
	/// </summary>
	private void filterPairing(string searchString, GenericCallback pairingDisplayCompleteCallback)
	{
		HideAll(false);
		int pairingListSize = pairingDataList.Count;
		int pairingViewSize = pairingViewList.Count;
		int min = pairingListSize < pairingViewSize ? pairingListSize : pairingViewSize;
		float baseHeight = 10 + (isTeamChampionship ? 100 : 0);


		int currentRoundListCount = currentRoundList.Count;
		bool hasSetHeight = false;
		int i, currentRoundsIndex;
		// currentRoundsIndex is recomputed after i++, so row i always gets currentRoundList[i %
		// count].
		for (i = 0, currentRoundsIndex = 0; i < min; i++, currentRoundsIndex = (i % currentRoundListCount))
		{
			hasSetHeight = setPairingData(i, hasSetHeight, pairingListSize, pairingDataList[i], currentRoundList[currentRoundsIndex], baseHeight, searchString);
		}
		while (i < pairingListSize)
		{
			PairingLink newLink = Instantiate(pairingLinkSample, pairingLinkSample.transform.parent, false);
			newLink.ClearData();
			pairingViewList.Add(newLink);
			hasSetHeight = setPairingData(i, hasSetHeight, pairingListSize, pairingDataList[i], currentRoundList[currentRoundsIndex], baseHeight, searchString);
			i++;
			currentRoundsIndex = (i % currentRoundListCount);
		}
		onPairingDisplayComplete(pairingDisplayCompleteCallback);
	}

	/// <summary>
	/// After 0.1 s the height is re-measured, with no further delay, and then the caller's
	/// callback, if any, runs.
	/// </summary>
	private void onPairingDisplayComplete(GenericCallback pairingDisplayCompleteCallback)
	{
		Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
		{
			setMyHeight(0f);
			pairingDisplayCompleteCallback?.Invoke();
		});
	}

	//cases:
	//not changed
	//category changed
	//category&time changed
	//time changed
	//changed all
	private void setData(TournamentPairing myParent,
		List<PairingItem> pairingItemList, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<int> currentRoundList,
		Dictionary<string, DateTime> categoryRoundStartTimeList,
		bool showRoundNo, bool isCurrentRound, bool isVideoWatch, bool showCategory, bool setAnchoredPos = true)
	{
		gameObject.SetActive(true);
		this.myParent = myParent;
		// pairingDataList becomes the caller's own list object, so later Remove and Clear calls
		// here change that list too.
		pairingDataList = pairingItemList;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		this.currentRoundList = currentRoundList;
		this.categoryRoundStartTimeList = categoryRoundStartTimeList;
		this.isCurrentRound = isCurrentRound;
		this.isVideoWatch = isVideoWatch;
		this.showCategory = showCategory;
		this.showRoundNo = showRoundNo;
		// Computed straight into the field, so the IsTeamChampionship setter's layout changes do
		// not run here; tournamentItem must be non-null.
		isTeamChampionship = this.tournamentItem.tType == (int)TournamentType.TeamChampionship;
		setTeamPairingData(setAnchoredPos);
	}
	/// <summary>
	/// Acts only when the first view belongs to the update's category; returns the matched view, or
	/// null.
	/// </summary>
	public PairingLink OnResultUpdate(TournamentResultUpdate resultUpdate, string searchString, bool removeView = false)
	{
		PairingLink selectedLink = null;
		if (pairingViewList.Count > 0 && pairingViewList[0].PairingData.categoryID == resultUpdate.pairing.pairingItem.categoryID)
		{
			foreach (PairingLink view in pairingViewList)
			{
				try
				{
					// Matching is by boardId among active views; the view is refreshed with the
					// update's pairing item and round.
					if (view.gameObject.activeSelf && view.PairingData.boardId == resultUpdate.pairing.pairingItem.boardId)
					{
						if (removeView)
						{
							// With removeView, the view leaves both lists and is hidden, but it is
							// still refreshed and returned to the caller.
							pairingDataList.Remove(view.PairingData);
							pairingViewList.Remove(view);
							view.gameObject.SetActive(false);
						}
						view.SetData(myParent, resultUpdate.pairing.pairingItem,
							tournamentItem, tournamentInfo, showRoundNo,
							resultUpdate.pairing.round,
							categoryRoundStartTimeList,
							isCurrentRound, isVideoWatch, showCategory, searchString,
							arbiterCallType, onHistoryClickCallback);
						selectedLink = view;
						// Stopping right after the removal also ends the foreach over the list
						// just modified, which would otherwise throw on the next step.
						break;
					}
				}
				catch (Exception ex)
				{
					// A failure on one view is logged, and the loop moves on to the next view.
					Debug.LogError(ex.Message + "\n" + ex.StackTrace);
				}
			}

		}
		// An emptied group hides itself; otherwise the height is re-measured only when a view was
		// removed.
		if (pairingViewList.Count == 0)
		{
			gameObject.SetActive(false);
		}
		else if (removeView)
		{
			setMyHeight();
		}
		return selectedLink;
	}

	/// <summary>
	/// Adopts a view from elsewhere, re-parents it under this group's container, and re-sorts it in
	/// among the existing rows.
	/// </summary>
	public void AddCompletedGameAndSort(PairingLink pairingLink, TournamentItem tournamentItem, TournamentInfo tournamentInfo)
	{
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		isTeamChampionship = this.tournamentItem.tType == (int)TournamentType.TeamChampionship;
		gameObject.SetActive(true);
		pairingLink.transform.SetParent(pairingLinkSample.transform.parent, false);
		pairingLink.gameObject.SetActive(true);
		pairingViewList.Add(pairingLink);
		// Order: round, category name (case-insensitive), table, board; views with null
		// PairingData go last.
		pairingViewList.Sort(sortPairingLink);

		// One more than the old data count, to cover the added view; only active views in that
		// range go back into pairingDataList.
		int listSize = pairingDataList.Count + 1;
		pairingDataList.Clear();
		for (int i = 0; i < listSize; i++)
		{
			if (pairingViewList[i].gameObject.activeSelf)
			{
				pairingDataList.Add(pairingViewList[i].PairingData);
				// Sibling order is set to the sorted index so the grid shows rows in sorted order.
				pairingViewList[i].transform.SetSiblingIndex(i);
			}

		}
		setTeamPairingData(true);
		setMyHeight(0.2f);
	}

	/// <summary>
	/// Does nothing for an empty or null data list, so the header and listHolder keep their
	/// previous state.
	/// </summary>
	private void setTeamPairingData(bool setAnchoredPos)
	{
		if (pairingDataList != null && pairingDataList.Count > 0)
		{
			if (isTeamChampionship)
			{
				// Team names come from the first player on each side of the first pairing; an id
				// missing from TeamList leaves the old text. If both ids match the same team, only
				// side A is set.
				if (pairingDataList.Count > 0 && pairingDataList[0].teamAPlayers != null && pairingDataList[0].teamAPlayers.Count > 0
					&& pairingDataList[0].teamBPlayers != null && pairingDataList[0].teamBPlayers.Count > 0)
				{
					TournamentPlayer playerTeamA = pairingDataList[0].teamAPlayers[0];
					TournamentPlayer playerTeamB = pairingDataList[0].teamBPlayers[0];
					if (TeamList != null)
					{
						foreach (TournamentTeam team in TeamList)
						{
							if (playerTeamA.teamID == team.teamID)
							{
								teamAText.text = team.teamName;
							}
							else if (playerTeamB.teamID == team.teamID)
							{
								teamBText.text = team.teamName;
							}
						}
					}
					else//in case something messed up
					{
						teamAText.text = "";
						teamBText.text = "";
					}
				}
				teamBackground.SetActive(true);
				// The header shows the first pairing's table number, which
				// SetNewArbiterCallPairing requires every pairing in a team group to share.
				tableNumberText.text = "Table Number : " + pairingDataList[0].tableNumber;
				if (setAnchoredPos)
				{
					// Moves the list 100 down, below the team header; the non-team branch puts it
					// back at 0.
					listHolder.anchoredPosition = new Vector2(listHolder.anchoredPosition.x, -100);
				}
			}
			else
			{
				teamBackground.SetActive(false);
				if (setAnchoredPos)
				{
					listHolder.anchoredPosition = new Vector2(listHolder.anchoredPosition.x, 0);
				}
			}
		}
	}

	/// <summary>
	/// Unlike the assignments inside this class, setting the property also rebuilds the layout.
	/// </summary>
	public bool IsTeamChampionship
	{
		get
		{
			return isTeamChampionship;
		}

		set
		{
			isTeamChampionship = value;
			listHolder.offsetMin = new Vector2(0, 0);
			if (value)
			{
				// Team mode reserves the top 100 units of listHolder for the header and anchors
				// this item to the top edge, stretched horizontally, with a top pivot so height
				// changes grow downward.
				listHolder.offsetMax = new Vector2(0, -100);
				teamBackground.SetActive(true);
				gridLayout.enabled = true;
				myTransform.anchorMax = new Vector2(1, 1);
				myTransform.anchorMin = new Vector2(0, 1);
				myTransform.offsetMax = new Vector2(0, myTransform.offsetMax.y);
				myTransform.offsetMin = new Vector2(0, myTransform.offsetMin.y);
				myTransform.pivot = new Vector2(0.5f, 1);
			}
			else
			{
				listHolder.offsetMax = new Vector2(0, 0);
				teamBackground.SetActive(false);
				// Individual mode turns off the grid and stretches this item over its parent; each
				// pooled row is anchored at top centre instead.
				gridLayout.enabled = false;
				myTransform.anchorMax = new Vector2(1, 1);
				myTransform.anchorMin = new Vector2(0, 0);
				myTransform.offsetMax = new Vector2(0, 0);
				myTransform.offsetMin = new Vector2(0, 0);
				myTransform.pivot = new Vector2(0.5f, 0.5f);

				int totalChild = pairingLinkSample.transform.parent.childCount;
				for (int i = 0; i < totalChild; i++)
				{
					RectTransform child = pairingLinkSample.transform.parent.GetChild(i).GetComponent<RectTransform>();
					child.anchorMax = new Vector2(0.5f, 1);
					child.anchorMin = new Vector2(0.5f, 1);
				}
			}
		}
	}

	/// <summary>
	/// Higher callID first, then round, category, table and board ascending; views without data go
	/// last.
	/// </summary>
	private int sortArbiterCallPairingLinkInDescendingOrder(PairingLink pairing1, PairingLink pairing2)
	{
		if (pairing1.PairingData == null)
		{
			return 1;
		}
		if (pairing2.PairingData == null)
		{
			return -1;
		}
		if (pairing1.PairingData.callID != pairing2.PairingData.callID)
		{
			return pairing2.PairingData.callID.CompareTo(pairing1.PairingData.callID);
		}
		if (pairing1.CurrentRound != pairing2.CurrentRound)
		{
			return pairing1.CurrentRound.CompareTo(pairing2.CurrentRound);
		}
		if (!pairing1.CategoryName.Equals(pairing2.CategoryName))
		{
			return string.Compare(pairing1.CategoryName, pairing2.CategoryName, StringComparison.OrdinalIgnoreCase);
		}
		if (pairing1.PairingData.tableNumber != pairing2.PairingData.tableNumber)
		{
			return pairing1.PairingData.tableNumber.CompareTo(pairing2.PairingData.tableNumber);
		}
		return pairing1.PairingData.boardNumber.CompareTo(pairing2.PairingData.boardNumber);
	}
	/// <summary>
	/// Same keys as the descending comparer, except that callID is also ascending.
	/// </summary>
	private int sortArbiterCallPairingLinkInAscendingOrder(PairingLink pairing1, PairingLink pairing2)
	{
		if (pairing1.PairingData == null)
		{
			return 1;
		}
		if (pairing2.PairingData == null)
		{
			return -1;
		}
		if (pairing1.PairingData.callID != pairing2.PairingData.callID)
		{
			return pairing1.PairingData.callID.CompareTo(pairing2.PairingData.callID);
		}
		if (pairing1.CurrentRound != pairing2.CurrentRound)
		{
			return pairing1.CurrentRound.CompareTo(pairing2.CurrentRound);
		}
		if (!pairing1.CategoryName.Equals(pairing2.CategoryName))
		{
			return string.Compare(pairing1.CategoryName, pairing2.CategoryName, StringComparison.OrdinalIgnoreCase);
		}
		if (pairing1.PairingData.tableNumber != pairing2.PairingData.tableNumber)
		{
			return pairing1.PairingData.tableNumber.CompareTo(pairing2.PairingData.tableNumber);
		}
		return pairing1.PairingData.boardNumber.CompareTo(pairing2.PairingData.boardNumber);
	}
	/// <summary>
	/// Used for result lists; callID plays no part in this order.
	/// </summary>
	private int sortPairingLink(PairingLink pairing1, PairingLink pairing2)
	{
		if (pairing1.PairingData == null)
		{
			return 1;
		}
		if (pairing2.PairingData == null)
		{
			return -1;
		}
		if (pairing1.CurrentRound != pairing2.CurrentRound)
		{
			return pairing1.CurrentRound.CompareTo(pairing2.CurrentRound);
		}
		if (!pairing1.CategoryName.Equals(pairing2.CategoryName))
		{
			return string.Compare(pairing1.CategoryName, pairing2.CategoryName, StringComparison.OrdinalIgnoreCase);
		}
		if (pairing1.PairingData.tableNumber != pairing2.PairingData.tableNumber)
		{
			return pairing1.PairingData.tableNumber.CompareTo(pairing2.PairingData.tableNumber);
		}
		return pairing1.PairingData.boardNumber.CompareTo(pairing2.PairingData.boardNumber);
	}

	/// <summary>
	/// Throws when the pool is empty.
	/// </summary>
	public PairingLink FirstPairing { get { return pairingViewList[0]; } }

	/// <summary>
	/// Each link applies the search itself; the group stays visible only if at least one link
	/// remains active afterwards.
	/// </summary>
	public void OnSearchInput(string searchString)
	{
		bool hasVisibleItem = false;
		foreach (PairingLink link in pairingViewList)
		{
			link.OnSearchInput(searchString);
			if (link.gameObject.activeSelf)
			{
				hasVisibleItem = true;
			}

		}
		gameObject.SetActive(hasVisibleItem);
		if (hasVisibleItem)
		{
			setMyHeight();
		}
	}

	/// <summary>
	/// Measures listHolder after the delay, so changes to the rows are applied before its rect is
	/// read; height = padding (plus header) + list height.
	/// </summary>
	void setMyHeight(float delay = 0.1f)
	{
		Scene0Controller.Instance.CallAfterDelay(delay, () =>
		{
			float baseHeight = 10 + (isTeamChampionship ? 100 : 0);
			ViewUtils.SetHeight(transform, baseHeight + listHolder.rect.height);
		});
	}

	public bool AmIPartOfGame
	{
		get
		{
			foreach (PairingLink view in pairingViewList)
			{
				if (view.AmIPartOfGame)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// -1 when the group is hidden; otherwise the first view's table, so the first view must have
	/// data.
	/// </summary>
	public int TableNumber
	{
		get
		{
			if (gameObject.activeSelf)
				return pairingViewList[0].PairingData.tableNumber;
			else
				return -1;
		}
	}

	/// <summary>
	/// Smallest selectedTimeSlot among views with data. Example: slots 4, 2, 7 give 2; a hidden
	/// group or one with no data gives -1.
	/// </summary>
	public int EarliestTimeSlot
	{
		get
		{
			int selectedTimeSlot = -1;
			if (gameObject.activeSelf)
			{
				foreach (PairingLink view in pairingViewList)
				{
					if (view.PairingData != null &&
						(selectedTimeSlot < 0 || view.PairingData.selectedTimeSlot < selectedTimeSlot))
					{
						selectedTimeSlot = view.PairingData.selectedTimeSlot;
					}
				}
			}
			return selectedTimeSlot;
		}
	}
	/// <summary>
	/// Every view with data receives the list; unlike the calls below, this does not stop at a
	/// match.
	/// </summary>
	public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
	{
		foreach (PairingLink view in pairingViewList)
		{
			if (view.PairingData != null)
				view.OnCompletedArbiterCallIDList(completedList);
		}
	}

	/// <summary>
	/// Matched by boardId; only the first matching view is updated.
	/// </summary>
	public bool OnArbiterCallResponse(ArbiterCallResponse callResponse)
	{
		foreach (PairingLink view in pairingViewList)
		{
			if (view.PairingData != null && view.PairingData.boardId == callResponse.boardId)
			{
				view.OnArbiterCallResponse(callResponse);
				return true;
			}
		}
		return false;
	}

	public bool OnOnGoindArbiterCall(OnGoingArbiterCall onGoingCall)
	{
		foreach (PairingLink view in pairingViewList)
		{
			if (view.PairingData != null && view.PairingData.boardId == onGoingCall.callResponse.boardId)
			{
				view.OnOnGoingArbiterCall(onGoingCall);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Matched by callID instead of boardId, as the end message carries a resolution's call id.
	/// </summary>
	public bool OnArbiterCallEnd(ArbiterEndCall endCall)
	{
		foreach (PairingLink view in pairingViewList)
		{
			if (view.PairingData != null && view.PairingData.callID == endCall.resolutionSelection.callID)
			{
				view.OnArbiterCallEnd(endCall);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each view decides whether the mute concerns it; the search stops at the first view that
	/// reports handling it.
	/// </summary>
	public bool OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
	{
		foreach (PairingLink view in pairingViewList)
		{
			if (view.OnMuteTournamentPlayer(mutePlayer))
			{
				return true;
			}
		}
		return false;
	}

	//arbiter call callback
	public bool RemoveArbiterCallPairing(int callID)
	{
		bool removeSuccessful = false;
		// The matching view is cleared but stays in pairingViewList, so SetNewArbiterCallPairing
		// can later reuse it as an empty slot.
		foreach (PairingLink view in pairingViewList)
		{
			if (view.PairingData != null && view.PairingData.callID == callID)
			{
				removeSuccessful = true;
				view.ClearData();
				foreach (PairingItem pairingData in pairingDataList)
				{
					if (pairingData.callID == callID)
					{
						// Only the first data entry with this callID is removed; breaking right
						// away avoids continuing a foreach over the modified list.
						pairingDataList.Remove(pairingData);
						break;
					}
				}
				break;
			}
		}

		// The group hides itself once no pairing data is left; the height is re-measured either
		// way.
		if (pairingDataList.Count == 0)
		{
			gameObject.SetActive(false);
		}
		setMyHeight(0.2f);
		return removeSuccessful;


	}

	/// <summary>
	/// Returns false without changes when a team-championship group already holds a different
	/// table, so the caller can try another group.
	/// </summary>
	public bool SetNewArbiterCallPairing(ArbiterCallType arbiterCallType, PairingItem pairingItem, TournamentItem tournamentItem, TournamentInfo tournamentInfo,
		List<TournamentTeam> teamList, bool replaceOld, bool sortAscending, bool isVideoWatch, string searchString, Dictionary<string, DateTime> roundStartTimes = null)
	{
		categoryRoundStartTimeList = roundStartTimes ?? categoryRoundStartTimeList; // a list shown empty got none from setData
		if (tournamentItem.tType == (int)TournamentType.TeamChampionship &&
			pairingDataList != null && pairingDataList.Count > 0 &&
			pairingItem.tableNumber != pairingDataList[0].tableNumber)
		{
			return false;
		}
		gameObject.SetActive(true);
		TeamList = teamList;
		this.isVideoWatch = isVideoWatch;
		this.arbiterCallType = arbiterCallType;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;

		isTeamChampionship = this.tournamentItem.tType == (int)TournamentType.TeamChampionship;

		// Arbiter-call controls are shown only for call requests.
		setGridViews(arbiterCallType == ArbiterCallType.CallRequest);
		PairingLink selectedView = null;
		int indexCount = 0;
		// With replaceOld, an active view showing the same board is reused; indexCount ends at its
		// position.
		if (replaceOld)
		{
			foreach (PairingLink view in pairingViewList)
			{
				if (view.gameObject.activeSelf && view.PairingData != null && view.PairingData.boardId == pairingItem.boardId)
				{
					selectedView = view;
					break;
				}
				indexCount++;
			}
		}
		if (selectedView == null)
		{
			indexCount = 0;
			// Otherwise the first inactive or empty view is taken. When none exists, a clone is
			// appended and indexCount equals the old count, which is the clone's index. Example: 3
			// filled views give index 3.
			foreach (PairingLink view in pairingViewList)
			{
				if (!view.gameObject.activeSelf || view.PairingData == null)
				{
					selectedView = view;
					break;
				}
				indexCount++;
			}
			if (selectedView == null)
			{
				selectedView = Instantiate(pairingLinkSample, pairingLinkSample.transform.parent, false);
				selectedView.ClearData();
				//NOTE: this required because cloned view needs proper setting inside split
				selectedView.SetPanelSize(showArbiterCallOptions);
				pairingViewList.Add(selectedView);
			}
		}

		float baseHeight = 10 + (isTeamChampionship ? 100 : 0);
		// Starts from the tournament's first category round; the parent's selected category, when
		// present, overrides it.
		int currentRound = tournamentItem.currentCategoryRound[0];
		if (myParent != null && myParent.SelectedCategory != null)
		{
			currentRound = myParent.SelectedCategory.currentRound;
		}
		// Passes false so the height is estimated from the full pool size; the delayed setMyHeight
		// below replaces it.
		setPairingData(indexCount, false, pairingViewList.Count, pairingItem, currentRound, baseHeight, searchString);
		if (sortAscending)
		{
			pairingViewList.Sort(sortArbiterCallPairingLinkInAscendingOrder);
		}
		else
		{
			pairingViewList.Sort(sortArbiterCallPairingLinkInDescendingOrder);
		}
		// Rebuilds pairingDataList in sorted order from active views and syncs sibling order, so
		// data order matches what is displayed.
		int listSize = pairingViewList.Count;
		pairingDataList.Clear();
		for (int i = 0; i < listSize; i++)
		{
			if (pairingViewList[i].gameObject.activeSelf)
			{
				pairingDataList.Add(pairingViewList[i].PairingData);
				pairingViewList[i].transform.SetSiblingIndex(i);
			}
		}
		gameObject.SetActive(true);
		setTeamPairingData(true);
		setMyHeight(0.2f);

		return true;
	}

	public void MuteAll()
	{
		foreach (PairingLink view in pairingViewList)
		{
			view.SetVolume(0);
		}
	}

	public void SetResultChanges(ChangeTableResultRequest changeResult)
	{
		// Casts each view to PairingLinkForGameResultUpdate, so every view must be of that type,
		// as Awake pools only that kind in changeResultPairingLink mode; any other view throws
		// InvalidCastException.
		foreach (PairingLink view in pairingViewList)
		{
			((PairingLinkForGameResultUpdate)view).SetResultChanges(changeResult);
		}
	}

	/// <summary>
	/// hideMe false clears the rows but keeps the group active, which is how both fill routines
	/// start.
	/// </summary>
	public void HideAll(bool hideMe = true)
	{
		for (int i = 0, count = pairingViewList.Count; i < count; i++)
		{
			pairingViewList[i].ClearData();
		}
		gameObject.SetActive(!hideMe);
	}
}
