/*
 * Shows a tournament's pairings in one of two modes. The first is a virtualized DynamicScrollView
 * fed with PairingLinkData rows for individual events or TeamPairingData rows for team
 * championships. The second is a plain panel filled from a pool of TeamPairing views, one per
 * group of PairingItem. SetPairingList, RefreshView and SetArbiterCallHistoryList build the
 * scroll-view rows, while SetWatchAllList and SetIndividualStudentPairingData group items with
 * preparePairingList and hand them to the pooled views. Both paths share the current tournament
 * objects, roundList and a category/round start-time dictionary. Result, arbiter and mute messages
 * go to the scroll-view rows or the pooled views, and ExportGameResults turns the loaded results
 * into XML.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Mosframe;
using CommonLib;
using Messages;
public class TournamentPairing : MonoBehaviour {


	/// <summary>
	/// Virtualized list for the scroll-view mode. OnCompletedArbiterCallIDList and
	/// SetNewArbiterCallPairing treat an assigned DataList as the sign that this mode holds the
	/// data.
	/// </summary>
	[SerializeField]
	private DynamicScrollView dynamicScrollPanel;
	/// <summary>
	/// Hosts the pooled TeamPairing views. The setup methods activate either this panel or
	/// dynamicScrollPanel and deactivate the other.
	/// </summary>
	[SerializeField]
	private GameObject normalScrollPanel;
	[SerializeField]
	private ScrollRect dynamicScrollRect;
	/// <summary>
	/// Two viewport/content pairs. setDynamicScrollingViewPortAndContent points dynamicScrollRect
	/// at the team pair for team championships and at the individual pair otherwise.
	/// </summary>
	[SerializeField]
	private RectTransform teamViewPort;
	[SerializeField]
	private RectTransform teamContent;
	[SerializeField]
	private RectTransform individualViewPort;
	[SerializeField]
	private RectTransform individualContent;

	/// <summary>
	/// Its rect supplies the size of one game. It is the row template for individual lists, and its
	/// width and height become pairingItemWidth and pairingItemHeight in team rows.
	/// </summary>
	[SerializeField]
	private GameObject referencePairingLink;
	[SerializeField]
	private TeamPairing dynamicTeamReference;
	/// <summary>
	/// Pool of TeamPairing views sharing one parent. Entry 0 is cloned whenever more views are
	/// needed and is read by several methods, so the list must not be empty.
	/// </summary>
	[SerializeField]
	private List<TeamPairing> teamPairingList;

	/// <summary>
	/// These two messages replace the list when there is nothing to show; showMessages picks one
	/// and hideMessages clears both.
	/// </summary>
	[SerializeField]
	private CountDownTimer nextRoundStartsIn;
	[SerializeField]
	private Text roundYetToStart;
	[SerializeField]
	private RectTransform normalScrollContent;

	/// <summary>
	/// Per-category pairing lists read by RefreshView. It is null in call-history mode, so
	/// RefreshView then shows an empty list.
	/// </summary>
	private PairingListResponse pairingListResponse;
	private TournamentItem tournamentItem;
	private TournamentInfo tournamentInfo;

	private bool isCurrentRound;
	private bool isVideoWatch;
	private bool showCategory;
	private bool showRoundNo;
	/// <summary>
	/// Round used for start-time keys and PairingLinkData when isCurrentRound is false. A value of
	/// 0 or less makes getNewPairingLinkData look up the pairing's category round instead.
	/// </summary>
	private int currentRoundNo;
	private MessageDataConstants.ArbiterCallType arbiterCallType;
	private CommonUtils.GenericCallbackWithData onHistoryClickCallback;
	private CommonUtils.GenericCallback pairingDisplayCompleteCallback;
	private List<TournamentTeam> teamList;

	/// <summary>
	/// Start times keyed by Utilities.GetPairingCategoryRoundTimeKey(category, round). This class
	/// only adds keys that are absent, so the first time stored for a key stays. The same instance
	/// is handed to every row and view, so they see later additions.
	/// </summary>
	private Dictionary<string, DateTime> categoryRoundStartDictionary = new Dictionary<string, DateTime>();
	/// <summary>
	/// Round numbers per group. In the pooled path entry i belongs to pairingDataList[i] and is
	/// read as i % Count. Team rows in the scroll view read only entry 0.
	/// </summary>
	private List<List<int>> roundList = new List<List<int>>();

	/// <summary>
	/// Each full row list is paired with the search-filtered list that is actually given to the
	/// scroll view. Both hold the same row objects, so an in-place edit to a row appears in both.
	/// </summary>
	private List<PairingLinkData> individualPairingData = new List<PairingLinkData>();
	private List<PairingLinkData> individualPairingDisplayData = new List<PairingLinkData>();
	private List<TeamPairingData> teamPairingData = new List<TeamPairingData>();
	private List<TeamPairingData> teamPairingDisplayData = new List<TeamPairingData>();

	/// <summary>
	/// One list of items per pooled TeamPairing view. preparePairingList fills it, and it is also
	/// the first source checked by the XML export.
	/// </summary>
	private List<List<PairingItem>> pairingDataList = new List<List<PairingItem>>();

	/// <summary>
	/// When non-empty, showMessages shows this text instead of its own wait text or countdown.
	/// </summary>
	public string EmptyListMessage { private get; set; } = "";
	public TournamentCategory SelectedCategory { get; private set; }

	/// <summary>
	/// Rebuilds teamPairingList from every child of the first listed view's parent, so every such
	/// child must carry a TeamPairing. Views present in the scene but not listed still join the
	/// pool.
	/// </summary>
	private void Awake()
	{
		TeamPairing firstPairing = teamPairingList[0];
		teamPairingList.Clear();
		int childCount = firstPairing.transform.parent.childCount;
		for (int i = 0; i < childCount; i++)
		{
			teamPairingList.Add(firstPairing.transform.parent.GetChild(i).GetComponent<TeamPairing>());
		}
		HideAll();
		// The widths are set 0.1 s later rather than here, so they use the content rect as it is
		// by then, minus 10 units.
		Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
		{
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				ViewUtils.SetWidth(teamPairing.transform, normalScrollContent.rect.width -10);
			}

		});
	}
	
	/// <summary>
	/// Fits the panel between topPadding and bottomPadding and scales it. With useParent the
	/// reference height is the parent's rect and the top edge sits at half of it. Example: parent
	/// height 1000, top 200, bottom 0, scale 1 give adjustedHeight 800, topEnd 500 and Y = 500 -
	/// (200 + 400) = -100. The top edge therefore lands at 300, which is 500 - 200.
	/// </summary>
	public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue = 1f, bool useParent = false, float panelWidth = 710f, bool changeWidth = true)
	{
		transform.localScale = new Vector3(scaleValue, scaleValue);
		float height = GameConstants.TOTAL_SCREEN_HEIGHT;
		float topEnd = GameConstants.TOP_END;
		if (useParent)
		{
			height = ((RectTransform)transform.parent).rect.height;
			topEnd = height /2;
		}
		// Dividing by scaleValue makes the scaled panel exactly fill the gap. For example, a gap
		// of 800 at scale 0.8 needs an unscaled height of 1000.
		float adjustedHeight = (height - (topPadding + bottomPadding)) / scaleValue;

		if (changeWidth)
		{
			ViewUtils.SetSize(transform, panelWidth, adjustedHeight);
			ViewUtils.SetWidth(dynamicTeamReference.transform, panelWidth - 10);
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				ViewUtils.SetWidth(teamPairing.transform, panelWidth -10);
			}
		}
		else
		{
			ViewUtils.SetHeight(transform, adjustedHeight);
		}
		// The last term moves the panel up by half the height lost to scaling. With adjustedHeight
		// 1000 and scale 0.8 that is 100, which centres it in a symmetric 100/100 gap of a
		// 1000-high parent (Y = 500 - 600 + 100 = 0).
		ViewUtils.SetYPos(transform, topEnd - (topPadding + (adjustedHeight * 0.5f)) + (adjustedHeight * (1f - scaleValue) * 0.5f));
		dynamicScrollPanel.ParentSizeChanged();
	}

	/// <summary>
	/// Scroll-view entry point for per-category pairings. Fields are assigned first because
	/// setDynamicScrollingViewPortAndContent reads tournamentItem, and the start-time setup reads
	/// isCurrentRound and currentRoundNo. For each response category it records the matching info
	/// category's current round, sorts the pairings by table then board, and registers their start
	/// times. RefreshView then picks the selected category.
	/// </summary>
	public void SetPairingList(PairingListResponse pairingListResponse, TournamentItem tournamentItem, TournamentInfo tournamentInfo,
		bool showRoundNo, TournamentCategory selectedCategory, bool isCurrentRound, int roundNo, List<TournamentTeam> teamList,
		MessageDataConstants.ArbiterCallType arbiterCallType = MessageDataConstants.ArbiterCallType.None, CommonUtils.GenericCallbackWithData onHistoryClickCallback = null,
		CommonUtils.GenericCallback pairingDisplayCompleteCallback = null, string searchString = "")
	{
		this.pairingListResponse = pairingListResponse;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		isVideoWatch = false;
		showCategory = false;
		this.showRoundNo = showRoundNo;
		this.isCurrentRound = isCurrentRound;
		currentRoundNo = roundNo;
		this.teamList = teamList;
		this.arbiterCallType = arbiterCallType;
		this.onHistoryClickCallback = onHistoryClickCallback;

		this.pairingDisplayCompleteCallback = pairingDisplayCompleteCallback;
		setDynamicScrollingViewPortAndContent();
		this.roundList.Clear();
		pairingDataList.Clear();

		int listCount = this.pairingListResponse.categoryList.Count;
		for (int i = 0; i < listCount; i++)
		{
			TournamentPairingCategory currentCategory = this.pairingListResponse.categoryList[i];
			// A response category missing from tournamentInfo adds no roundList entry, and a
			// duplicated ID adds two. roundList indices therefore need not line up with response
			// categories.
			foreach (TournamentCategory category in this.tournamentInfo.categoryList)
			{
				if (category.categoryID == currentCategory.categoryID)
				{
					roundList.Add(new List<int>() { category.currentRound });
				}
			}
			// Sorts the response's own list in place, so later reads of the response see this
			// order.
			currentCategory.pairingList.Sort(this.sortTableList);
			setupCategoryRoundStartTimeDictionary(currentCategory.pairingList);
		}
		RefreshView(selectedCategory, searchString);
	}

	/// <summary>
	/// Switches to the scroll view and shows the pairings of the category whose ID matches
	/// selectedCategory. With no response or no match, an empty list is shown, which brings up the
	/// wait message or countdown. The list passed on is the response's instance, not a copy.
	/// </summary>
	public void RefreshView(TournamentCategory selectedCategory, string searchString)
	{
		SelectedCategory = selectedCategory;
		normalScrollPanel.SetActive(false);
		dynamicScrollPanel.gameObject.SetActive(true);

		List<PairingItem> pairingList = new List<PairingItem>();

		if (pairingListResponse != null && pairingListResponse.categoryList != null)
		{
			int listCount = pairingListResponse.categoryList.Count;

			for (int i = 0; i < listCount; i++)
			{
				if (pairingListResponse.categoryList[i].categoryID == selectedCategory.categoryID)
				{
					pairingList = pairingListResponse.categoryList[i].pairingList;
					break;
				}
			}
		}
		showDynamicScrollPairing(pairingList, searchString);
	}

	/// <summary>
	/// Scroll-view entry point for arbiter call history across categories. roundList gets one
	/// entry: the highest value in currentCategoryRound, starting from 0, so rounds [2, 5, 3] give
	/// 5 and an empty array gives 0. Because isCurrentRound is true, start-time keys still use each
	/// category's own current round.
	/// </summary>
	public void SetArbiterCallHistoryList(List<PairingItem> pairingList, TournamentItem tournamentItem, TournamentInfo tournamentInfo, 
		List<TournamentTeam> teamList, CommonUtils.GenericCallbackWithData historyClickCallback)
	{
		normalScrollPanel.SetActive(false);
		dynamicScrollPanel.gameObject.SetActive(true);
		pairingListResponse = null;
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		isVideoWatch = false;
		showCategory = true;
		showRoundNo = false;
		isCurrentRound = true;
		this.teamList = teamList;
		this.arbiterCallType  = MessageDataConstants.ArbiterCallType.CallHistory;
		this.onHistoryClickCallback = historyClickCallback;

		pairingDisplayCompleteCallback = null;

		setDynamicScrollingViewPortAndContent();

		int teamCurrentRound = 0;
		foreach (int round in tournamentItem.currentCategoryRound)
		{
			if (teamCurrentRound < round)
			{
				teamCurrentRound = round;
			}
		}
		roundList.Clear();
		roundList.Add(new List<int>() { teamCurrentRound });
		setupCategoryRoundStartTimeDictionary(pairingList);
		showDynamicScrollPairing(pairingList, "");
	}

	/// <summary>
	/// Points dynamicScrollRect and the row template at the layout for the tournament type. It must
	/// run before DataList is assigned, because Initialize receives the template. Individual events
	/// stretch teamContent over its parent and use referencePairingLink rows. Team championships
	/// anchor teamContent to the top edge across the full width, so it grows downward, and use
	/// dynamicTeamReference.
	/// </summary>
	private void setDynamicScrollingViewPortAndContent()
	{
		if (tournamentItem.tType != (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
		{
			teamContent.anchorMax = new Vector2(1, 1);
			teamContent.anchorMin = new Vector2(0, 0);
			teamContent.offsetMax = new Vector2(0f, 0f);
			teamContent.offsetMin = new Vector2(0f, 0f);

			dynamicScrollRect.content = individualContent;
			dynamicScrollRect.viewport = individualViewPort;
			dynamicScrollRect.movementType = ScrollRect.MovementType.Clamped;

			dynamicTeamReference.transform.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
			dynamicTeamReference.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
			dynamicTeamReference.transform.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
			dynamicTeamReference.transform.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
			dynamicTeamReference.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
			dynamicTeamReference.IsTeamChampionship = false;
			dynamicScrollPanel.Initialize(referencePairingLink.transform as RectTransform);
		}
		else
		{
			teamContent.anchorMax = new Vector2(1, 1);
			teamContent.anchorMin = new Vector2(0, 1);

			dynamicScrollRect.content = teamContent;
			dynamicScrollRect.viewport = teamViewPort;
			dynamicScrollRect.movementType = ScrollRect.MovementType.Clamped;
			dynamicTeamReference.IsTeamChampionship = true;
			dynamicScrollPanel.Initialize(dynamicTeamReference.transform as RectTransform);
		}
	}

	/// <summary>
	/// Pooled-view entry point for watching many games, optionally with video. Items are grouped by
	/// table, and an empty list shows the wait message and returns before any start time is
	/// registered. An active object loads the views through displayCoroutinePairingList with
	/// loadDelay and refreshRate. Arbiter-call UI is on only when the tournament enables it and
	/// video is on. An inactive object goes through FilterPairing instead.
	/// </summary>
	public void SetWatchAllList(int busyCursorID, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<PairingItem> pairingList,
		List<TournamentTeam> teamList, bool withVideo, float loadDelay, int refreshRate,
		MessageDataConstants.ArbiterCallType arbiterCallType, CommonUtils.GenericCallbackWithData onHistoryClickCallback = null,
		CommonUtils.GenericCallback pairingLoadCompleteCallback = null)
	{
		HideAll();
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		this.teamList = teamList;
		this.arbiterCallType = arbiterCallType;
		this.onHistoryClickCallback = onHistoryClickCallback;
		normalScrollPanel.SetActive(true);
		dynamicScrollPanel.gameObject.SetActive(false);

		// currentRoundNo is not reset first, so it ends as the larger of its previous value and
		// every category round. For example, a previous 4 with rounds [2, 3] stays 4.
		foreach (int round in tournamentItem.currentCategoryRound)
		{
			if (currentRoundNo < round)
			{
				currentRoundNo = round;
			}
		}

		// Only one round is passed, so in team championships only the first table group gets a
		// roundList entry. The other groups reuse it through the i % roundList.Count lookup.
		preparePairingList(pairingList, new List<int> { currentRoundNo }, false);

		// preparePairingList reads only the tournament type, so these flags can be set after
		// grouping. They must be set before any view is filled or any start time is registered.
		isVideoWatch = withVideo;
		showCategory = true;
		showRoundNo = false;
		isCurrentRound = false;
		pairingDisplayCompleteCallback = pairingLoadCompleteCallback;
		if (pairingList == null || pairingList.Count <= 0)
		{
			showMessages();
			return;
		}
		setupCategoryRoundStartTimeDictionary(pairingList);
		if (gameObject.activeSelf)
		{
			displayCoroutinePairingList(busyCursorID, pairingDataList, "", loadDelay, refreshRate, this.tournamentInfo.isArbiterCallEnabled && isVideoWatch);
		}
		else
		{
			FilterPairing("");
		}
	}

	/// <summary>
	/// Pooled-view entry point for one player's games across rounds. The round pairings are sorted
	/// by round, then split into parallel lists, so displayRoundList[k] is the round of
	/// pairingList[k]. With isIndividualRoundPairing true, team championships keep each item in its
	/// own group with its own round even when tables repeat. Individual events put all items in one
	/// group with the whole round list.
	/// </summary>
	public void SetIndividualStudentPairingData(int busyCursorID, TournamentItem tournamentItem, TournamentInfo tournamentInfo,
		List<TournamentRoundPairing> roundPairingList, List<TournamentTeam> teamList, string searchString = "")
	{
		// Cleared here too, so the early return on an empty list does not leave rounds from an
		// earlier call.
		roundList.Clear();
		HideAll();
		this.tournamentItem = tournamentItem;
		this.tournamentInfo = tournamentInfo;
		this.teamList = teamList;
		this.arbiterCallType = MessageDataConstants.ArbiterCallType.None;
		this.onHistoryClickCallback = null;
		isVideoWatch = false;
		showCategory = false;
		showRoundNo = true;
		isCurrentRound = false;
		pairingDisplayCompleteCallback = null;
		if (roundPairingList == null || roundPairingList.Count <= 0)
		{
			showMessages();
			return;
		}
		setupCategoryRoundStartTimeDictionary(roundPairingList);
		roundPairingList.Sort(delegate (TournamentRoundPairing item1, TournamentRoundPairing item2) { return item1.round.CompareTo(item2.round); });

		List<PairingItem> pairingList = new List<PairingItem>();
		List<int> displayRoundList = new List<int>();

		int rndPairingCount = roundPairingList.Count;
		for (int i = 0; i < rndPairingCount; i++)
		{
			TournamentRoundPairing roundPairing = roundPairingList[i];
			displayRoundList.Add(roundPairing.round);
			pairingList.Add(roundPairing.pairingItem);
		}
		preparePairingList(pairingList, displayRoundList, true);
		if (gameObject.activeSelf)
		{
			// Loads immediately, with a refresh rate of 25 and arbiter UI off.
			displayCoroutinePairingList(busyCursorID, pairingDataList, searchString, 0, 25, false);
		}
		else
		{
			FilterPairing(searchString);
		}
	}

	/// <summary>
	/// Registers the start time of each pairing's category and round. The value comes from
	/// roundsTime[round - 1], so rounds are 1-based and round 1 reads entry 0. Each category ID
	/// must appear in tournamentInfo.categoryList, because IndexOf returns -1 otherwise and the
	/// lookup fails. Existing keys are left unchanged.
	/// </summary>
	private void setupCategoryRoundStartTimeDictionary(List<TournamentRoundPairing> roundPairingList)
	{
		List<int> categoryIdList = new List<int>();
		foreach (TournamentCategory category in tournamentInfo.categoryList)
		{
			categoryIdList.Add(category.categoryID);
		}

		foreach (TournamentRoundPairing roundPairing in roundPairingList)
		{
			int round = roundPairing.round;
			int categoryId = roundPairing.pairingItem.categoryID;
			int index = categoryIdList.IndexOf(categoryId);
			string categoryRoundId = Utilities.GetPairingCategoryRoundTimeKey(categoryId, round);
			if (!categoryRoundStartDictionary.ContainsKey(categoryRoundId))
			{
				categoryRoundStartDictionary.Add(categoryRoundId, Utilities.GetDateTime(tournamentInfo.categoryList[index].roundsTime[round - 1]));
			}
		}
	}

	/// <summary>
	/// Same registration for items that carry no round. The round is currentRoundNo, or with
	/// isCurrentRound the category's entry in tournamentItem.currentCategoryRound, which is indexed
	/// like tournamentInfo.categoryList. Example: categories [7, 9] and rounds [3, 2] give an item
	/// of category 9 round 2 and roundsTime[1].
	/// </summary>
	private void setupCategoryRoundStartTimeDictionary(List<PairingItem> pairingList)
	{
		List<int> categoryIdList = new List<int>();
		foreach (TournamentCategory category in tournamentInfo.categoryList)
		{
			categoryIdList.Add(category.categoryID);
		}

		foreach (PairingItem pairingItem in pairingList)
		{
			int round = currentRoundNo;
			int categoryId = pairingItem.categoryID;
			int index = categoryIdList.IndexOf(categoryId);
			if (isCurrentRound)
			{
				round = tournamentItem.currentCategoryRound[index];
			}
			string categoryRoundId = Utilities.GetPairingCategoryRoundTimeKey(categoryId, round);
			if (!categoryRoundStartDictionary.ContainsKey(categoryRoundId))
			{
				categoryRoundStartDictionary.Add(categoryRoundId, Utilities.GetDateTime(tournamentInfo.categoryList[index].roundsTime[round - 1]));
			}
		}
	}
	/// <summary>
	/// Rebuilds the scroll view's DataList from the full rows filtered by the lower-cased search
	/// string. Callers also use it to refresh after editing rows in place, passing startIndex -1. A
	/// null search is treated as empty. Only the individual path uses a positive startIndex, and an
	/// empty search then scrolls to the local player's row.
	/// </summary>
	public void OnSearchInput(string searchString, int startIndex)
	{
		if (tournamentItem == null)
		{
			return;
		}
		if (searchString == null)
		{
			searchString = "";
		}
		else
		{
			searchString = searchString.ToLower();
		}
		if (tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
		{
			teamPairingDisplayData.Clear();
			foreach (TeamPairingData pairingData in teamPairingData)
			{
				if (pairingData.HasSearchMatch(searchString))
				{
					teamPairingDisplayData.Add(pairingData);
				}
			}
			dynamicScrollPanel.DataList = getData(teamPairingDisplayData);

		}
		else
		{
			if (searchString.Length > 0)
			{
				individualPairingDisplayData = new List<PairingLinkData>();
				foreach (PairingLinkData pairingData in individualPairingData)
				{
					if (pairingData.HasSearchMatch(searchString))
					{
						individualPairingDisplayData.Add(pairingData);
					}
				}
			}
			else
			{
				individualPairingDisplayData = new List<PairingLinkData>(individualPairingData);
			}
			dynamicScrollPanel.DataList = getData(individualPairingDisplayData);
			if (startIndex > 0)
			{
				dynamicScrollPanel.scrollByItemIndex(startIndex);
			}
		}
		if (searchString.Length == 0)
		{
			SnapToMyPosition();
		}
	}
	/// <summary>
	/// Fills pairingDataList with groups for the pooled views and roundList with their rounds. In
	/// team championships, items sharing a table join the first group with that table unless
	/// isIndividualRoundPairing keeps them apart. A new group takes pairingRoundList[iteration]
	/// only if that index exists, and iteration counts every item. Example: tables [1, 1, 2] with
	/// rounds [5] give groups {1, 1} and {2} but roundList [5]. Null or empty input leaves both
	/// lists empty.
	/// </summary>
	private void preparePairingList(List<PairingItem> pairingList, List<int> pairingRoundList, bool isIndividualRoundPairing)
	{
		roundList.Clear();
		pairingDataList.Clear();
		if (pairingList != null && pairingList.Count > 0)
		{
			if (tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
			{
				bool isTableFound;
				int iteration = 0;
				foreach (PairingItem pairingItem in pairingList)
				{
					isTableFound = false;
					if (!isIndividualRoundPairing)
					{
						foreach (List<PairingItem> itemList in pairingDataList)
						{
							if (itemList[0].tableNumber == pairingItem.tableNumber)
							{
								isTableFound = true;
								itemList.Add(pairingItem);
								break;
							}
						}
					}
					if (!isTableFound)
					{
						if (pairingRoundList.Count > iteration)
						{
							roundList.Add(new List<int> { pairingRoundList[iteration] });
						}
						pairingDataList.Add(new List<PairingItem> { pairingItem });
					}
					iteration++;
				}
			}
			else
			{
				// Individual events get one group; both lists store the caller's list objects
				// themselves, not copies.
				roundList.Add(pairingRoundList);
				pairingDataList.Add(pairingList);
			}
		}
	}

	/// <summary>
	/// Shows pairingDataList in the pooled views. It clones view 0 under the same parent until
	/// there is one view per group. View i then gets group i and roundList[i % roundList.Count] and
	/// moves to sibling index i, so screen order follows the groups. Views beyond the group count
	/// stay as HideAll left them. With no groups the loop never runs, so the modulo cannot divide
	/// by zero.
	/// </summary>
	public void FilterPairing(string searchString)
	{
		normalScrollPanel.SetActive(true);
		dynamicScrollPanel.gameObject.SetActive(false);
		HideAll();
		int pardingCount = pairingDataList.Count;
		for (int i = teamPairingList.Count; i < pardingCount; i++)
		{
			TeamPairing teamPairing = Instantiate(teamPairingList[0], teamPairingList[0].transform.parent, false);
			teamPairing.HideAll(true);
			teamPairingList.Add(teamPairing);
		}
		for (int i = 0; i < pardingCount; i++)
		{
			CommonUtils.GenericCallback completeCallback = null;
			// Only the last view gets the completion callback, so completion is reported once per
			// fill.
			if (i == pardingCount - 1)
			{
				completeCallback = onPairingDisplayCompleteCallback;
			}
			teamPairingList[i].TeamList = this.teamList;
			teamPairingList[i].SetFilterData(this, pairingDataList[i], tournamentItem, tournamentInfo,
				roundList[i % roundList.Count], categoryRoundStartDictionary, showRoundNo, isCurrentRound, isVideoWatch, showCategory,
				completeCallback, searchString, true);
			teamPairingList[i].transform.SetSiblingIndex(i);
		}
		// In video mode, sound stays only on the first view's first game.
		if (isVideoWatch)
		{
			MuteAllExceptFirst();
		}
	}

	/// <summary>
	/// Same layout as FilterPairing but through SetCoroutineData, which also receives the
	/// busy-cursor ID, delay, refresh rate and arbiter settings; only view 0 gets true for the flag
	/// after busyCursorID. The view count comes from the pairingList argument while each view reads
	/// pairingDataList[i]. The argument must therefore be pairingDataList, as both callers here
	/// pass, or no longer than it.
	/// </summary>
	private void displayCoroutinePairingList(int busyCursorID, List<List<PairingItem>> pairingList, string searchString, float waitSeconds, 
		int refreshRate, bool showForArbiterCalls)
	{
		normalScrollPanel.SetActive(true);
		dynamicScrollPanel.gameObject.SetActive(false);
		HideAll();
		int pardingCount = pairingList.Count;
		for (int i = teamPairingList.Count; i < pardingCount; i++)
		{
			TeamPairing teamPairing = Instantiate(teamPairingList[0], teamPairingList[0].transform.parent, false);
			teamPairing.HideAll(true);
			teamPairingList.Add(teamPairing);
		}
		for (int i = 0; i < pardingCount; i++)
		{
			CommonUtils.GenericCallback completeCallback = null;
			if(i == pardingCount - 1)
			{
				completeCallback = onPairingDisplayCompleteCallback;
			}
			teamPairingList[i].TeamList = this.teamList;
			teamPairingList[i].SetCoroutineData(this, pairingDataList[i], tournamentItem, tournamentInfo,
				roundList[i % roundList.Count], categoryRoundStartDictionary, showRoundNo, isCurrentRound, isVideoWatch, showCategory,
				searchString, busyCursorID, i == 0, completeCallback, waitSeconds, refreshRate, showForArbiterCalls,
				this.arbiterCallType, this.onHistoryClickCallback);
			teamPairingList[i].transform.SetSiblingIndex(i);
		}
	}

	/// <summary>
	/// Builds the full rows for the tournament type and assigns them to the scroll view. A
	/// non-empty search then filters them through OnSearchInput. The view then scrolls to the local
	/// player's row in whatever list is displayed. An empty list shows the wait message and yields
	/// no rows.
	/// </summary>
	private void showDynamicScrollPairing(List<PairingItem> pairingList, string searchString)
	{
		if (pairingList == null || pairingList.Count <= 0)
		{
			showMessages();
		}
		else
		{
			hideMessages();
		}
		if(tournamentItem != null)
		{
			if (tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
			{
				prepareTeamPairingData(pairingList, searchString);
				dynamicScrollPanel.DataList = getData(teamPairingData);
			}
			else
			{
				prepareIndividualPairingData(pairingList);
				dynamicTeamReference.gameObject.SetActive(true);
				dynamicScrollPanel.DataList = getData(individualPairingData);
			}
		}
		if(searchString != null && searchString.Length > 0)
		{
			OnSearchInput(searchString, 0);
		}
		SnapToMyPosition();
	}

	/// <summary>
	/// Creates one row per pairing and adds the same row object to both the full and display lists.
	/// </summary>
	private void prepareIndividualPairingData(List<PairingItem> pairingList)
	{
		individualPairingData.Clear();
		individualPairingDisplayData.Clear();
		foreach (PairingItem pairing in pairingList)
		{
			PairingLinkData newLinkData = getNewPairingLinkData(pairing);
			individualPairingData.Add(newLinkData);
			individualPairingDisplayData.Add(newLinkData);
		}
	}

	/// <summary>
	/// Builds a row from the current settings. Its round is currentRoundNo, or when that is 0 or
	/// less, the value in tournamentItem.currentCategoryRound at the position of the pairing's
	/// category in tournamentInfo.categoryList. An unknown category keeps the original value. The
	/// start-time dictionary is shared by reference, so rows see later additions.
	/// </summary>
	private PairingLinkData getNewPairingLinkData(PairingItem pairing)
	{
		int currentRound = currentRoundNo;
		if (currentRound <= 0)
		{
			int categoryCount = tournamentInfo.categoryList.Count;
			for (int i = 0; i < categoryCount; i++)
			{
				if (pairing.categoryID == tournamentInfo.categoryList[i].categoryID)
				{
					currentRound = tournamentItem.currentCategoryRound[i];
					break;
				}
			}
		}
		return new PairingLinkData()
		{
			currentRound = currentRound,
			isCurrentRound = isCurrentRound,
			showRoundNo = showRoundNo,
			isVideoWatch = isVideoWatch,
			myParent = this,
			pairingItem = pairing,
			showCategory = showCategory,
			categoryRoundStartTimeList = categoryRoundStartDictionary,
			tournamentInfo = tournamentInfo,
			tournamentItem = tournamentItem,
			arbiterCallType = arbiterCallType,
			OnHistoryClickCallback = onHistoryClickCallback
		};
	}

	/// <summary>
	/// Builds one team row per table. The caller's list is sorted by table in place, grouped by
	/// table, and each group is then sorted by board. That last sort still applies to the rows
	/// because each row holds its group's list. Example: tables [2, 1, 1] with boards [1, 2, 1]
	/// give rows for table 1 (boards 1, 2) and table 2.
	/// </summary>
	private void prepareTeamPairingData(List<PairingItem> pairingList, string searchString)
	{
		teamPairingData.Clear();
		teamPairingDisplayData.Clear();
		if (pairingList != null && pairingList.Count > 0)
		{
			List<List<PairingItem>> tempDataList = new List<List<PairingItem>>();
			pairingList.Sort(delegate (PairingItem pairing1, PairingItem pairing2) { return pairing1.tableNumber.CompareTo(pairing2.tableNumber); });
			bool isTableFound;
			foreach (PairingItem pairingItem in pairingList)
			{
				isTableFound = false;
				foreach (List<PairingItem> itemList in tempDataList)
				{
					if (itemList[0].tableNumber == pairingItem.tableNumber)
					{
						isTableFound = true;
						itemList.Add(pairingItem);
						break;
					}
				}
				if (!isTableFound)
				{
					List<PairingItem> newPairingList = new List<PairingItem>() { pairingItem };
					tempDataList.Add(newPairingList);
					// A row is the local player's when the first team-A or team-B player of the
					// group's first item belongs to a team whose players include
					// PlayerInfo.Instance.playerId. teamList must not be null here.
					bool isMyTeam = false;
					foreach (TournamentTeam team in teamList)
					{
						if (team.players.Contains(PlayerInfo.Instance.playerId))
						{
							if ((pairingItem.teamAPlayers != null && pairingItem.teamAPlayers.Count > 0 && pairingItem.teamAPlayers[0].teamID == team.teamID)
								||
								(pairingItem.teamBPlayers != null && pairingItem.teamBPlayers.Count > 0 && pairingItem.teamBPlayers[0].teamID == team.teamID))
							{
								isMyTeam = true;
								break;
							}
						}
					}

					TeamPairingData newPairing = getNewTeamPairingData(newPairingList, searchString, isMyTeam);
					teamPairingData.Add(newPairing);
					teamPairingDisplayData.Add(newPairing);
				}
			}
			foreach (List<PairingItem> itemList in tempDataList)
			{
				itemList.Sort(delegate (PairingItem board1, PairingItem board2) { return board1.boardNumber.CompareTo(board2.boardNumber); });
			}
		}
	}

	/// <summary>
	/// Every team row gets roundList[0] as its round list, so roundList must hold at least one
	/// entry when team rows are built.
	/// </summary>
	private TeamPairingData getNewTeamPairingData(List<PairingItem> newPairingList, string searchString, bool isMyTeam)
	{
		return new TeamPairingData()
		{
			currentRoundList = roundList[0],
			isCurrentRound = isCurrentRound,
			showRoundNo = showRoundNo,
			myParent = this,
			pairingList = newPairingList,
			searchString = searchString,
			categoryRoundStartTimeList = categoryRoundStartDictionary,
			tournamentItem = tournamentItem,
			tournamentInfo = tournamentInfo,
			teamList = teamList,
			isMyTeam = isMyTeam,
			arbiterCallType = this.arbiterCallType,
			OnHistoryClickCallback = onHistoryClickCallback
		};
	}

	/// <summary>
	/// Runs once the last pooled view reports completion. The caller's callback fires at once. 0.1
	/// s later the scroll content is switched off and on, which makes Unity call OnDisable and
	/// OnEnable on it and its components.
	/// </summary>
	private void onPairingDisplayCompleteCallback()
	{
		Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
		{
			normalScrollContent.gameObject.SetActive(false);
			normalScrollContent.gameObject.SetActive(true);

		});
		pairingDisplayCompleteCallback?.Invoke();
	}

	/// <summary>
	/// Applies a game result. In scroll-view mode it replaces the stored item with the same
	/// boardId, in the first team row holding it or on the matching individual row. It then
	/// rebuilds the list with the given search and returns null. Otherwise each pooled view is
	/// offered the update, and the first PairingLink returned is passed back.
	/// </summary>
	public PairingLink OnResultUpdate(TournamentResultUpdate resultUpdate, string searchString, bool removeView = false)
	{
		if (dynamicScrollPanel.gameObject.activeSelf)
		{
			if(tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
			{
				foreach(TeamPairingData data in teamPairingData)
				{
					bool isFound = false;
					int listCount = data.pairingList.Count;
					for(int i = 0; i < listCount; i++)
					{
						PairingItem pairing = data.pairingList[i];
						if(pairing.boardId == resultUpdate.pairing.pairingItem.boardId)
						{
							isFound = true;
							data.pairingList[i] = resultUpdate.pairing.pairingItem;
							break;
						}
					}
					if(isFound)
					{
						break;
					}
				}
			}
			else
			{
				foreach(PairingLinkData data in individualPairingData)
				{
					if(data.pairingItem.boardId == resultUpdate.pairing.pairingItem.boardId)
					{
						data.pairingItem = resultUpdate.pairing.pairingItem;
						break;
					}
				}
			}
			OnSearchInput(searchString, -1);
			
		}
		else
		{
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				PairingLink link = teamPairing.OnResultUpdate(resultUpdate, searchString, removeView);
				if (link != null)
				{
					return link; 
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Adds a finished game to the pooled views. Individual events send it to view 0. Team
	/// championships use the view already showing that table, otherwise the first view whose
	/// TableNumber is 0 or less, otherwise a new clone of view 0. All views are then re-sorted by
	/// table and their sibling order updated.
	/// </summary>
	public void AddCompletedGameAndSort(PairingLink pairingLink)
	{
		if (tournamentItem.tType != (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
		{
			teamPairingList[0].AddCompletedGameAndSort(pairingLink, tournamentItem, tournamentInfo);
		}
		else
		{
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				if (teamPairing.TableNumber == pairingLink.PairingData.tableNumber)
				{
					teamPairing.AddCompletedGameAndSort(pairingLink, tournamentItem, tournamentInfo);
					return;
				}
			}
			TeamPairing currentTeamPairing = null;
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				if (teamPairing.TableNumber <= 0)
				{
					currentTeamPairing = teamPairing;
					break;
				}
			}
			if (currentTeamPairing == null)
			{
				currentTeamPairing = GameObject.Instantiate(teamPairingList[0], teamPairingList[0].transform.parent, false);
				teamPairingList.Add(currentTeamPairing);
			}
			currentTeamPairing.TeamList = this.teamList;
			currentTeamPairing.AddCompletedGameAndSort(pairingLink, tournamentItem, tournamentInfo);
			teamPairingList.Sort(sortTeamPairing);
			int viewIndex = 0;
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				teamPairing.transform.SetSiblingIndex(viewIndex++);
			}
		}
	}

	/// <summary>
	/// Orders views by table number, with views at table 0 or less after assigned ones. For
	/// example, tables [3, 0, 1] sort to [1, 3, 0].
	/// </summary>
	private int sortTeamPairing(TeamPairing pairing1, TeamPairing pairing2)
	{
		if (pairing1.TableNumber <= 0)
		{
			return 1;
		}
		if(pairing2.TableNumber <= 0)
		{
			return -1;
		}
		return pairing1.TableNumber.CompareTo(pairing2.TableNumber);
	}

	/// <summary>
	/// Shows the empty-list state. The round named is the selected category's current round, or the
	/// first entry of currentCategoryRound when none is selected. A set EmptyListMessage takes
	/// precedence. Otherwise joined players, or players who cannot register, see a wait text, and
	/// everyone else sees a countdown of tournamentItem.startsIn milliseconds. A round of 0 or less
	/// is named the trial round.
	/// </summary>
	private void showMessages()
	{
		int roundNo = 0;
		if (SelectedCategory != null)
		{
			roundNo = SelectedCategory.currentRound;
		}
		else
		{
			roundNo = tournamentItem.currentCategoryRound[0];
		}
		if(EmptyListMessage.Length > 0)
		{
			roundYetToStart.gameObject.SetActive(true);
			roundYetToStart.text = EmptyListMessage;
		}
		else if (tournamentItem == null || tournamentItem.joined || (!tournamentItem.canRegister))
		{
			roundYetToStart.gameObject.SetActive(true);
			if (roundNo > 0)
			{
				roundYetToStart.text = "Please wait for the Round " + roundNo + " Pairing.";
			}
			else
			{
				roundYetToStart.text = "Please wait for the Trial Round Pairing.";
			}
		}
		else
		{
			nextRoundStartsIn.gameObject.SetActive(true);
			if (roundNo > 0)
			{
				nextRoundStartsIn.Prefix = "Round " + roundNo + " starts in ";
			}
			else
			{
				nextRoundStartsIn.Prefix = "Trial Round starts in ";
			}
			nextRoundStartsIn.CountdownTimeInMilli = tournamentItem.startsIn;
			nextRoundStartsIn.StartCountdown();
		}
	}

	/// <summary>
	/// Stops the countdown before hiding it, then hides the wait text too.
	/// </summary>
	private void hideMessages()
	{
		nextRoundStartsIn.KillTimer(false);
		nextRoundStartsIn.gameObject.SetActive(false);
		roundYetToStart.gameObject.SetActive(false);
	}

	/// <summary>
	/// Orders by table number and, within a table, by board number.
	/// </summary>
	private int sortTableList(PairingItem item1, PairingItem item2)
	{
		if(item1.tableNumber != item2.tableNumber)
		{
			return item1.tableNumber.CompareTo(item2.tableNumber);
		}
		return item1.boardNumber.CompareTo(item2.boardNumber);
	}

	/// <summary>
	/// Hides every pooled view and both empty-list messages.
	/// </summary>
	public void HideAll()
	{
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			teamPairing.HideAll(true);
		}
		hideMessages();
	}

	/// <summary>
	/// Scrolls the dynamic view to the first displayed row involving the local player: isMyTeam for
	/// team championships, amIPartOfTheGame otherwise. Indices come from the filtered display list,
	/// which matches what the scroll view holds. Nothing moves when no row matches.
	/// </summary>
	public void SnapToMyPosition()
	{
		if (tournamentItem != null)
		{
			if (tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
			{
				int listCount = teamPairingDisplayData.Count;
				for (int i = 0; i < listCount; i++)
				{
					TeamPairingData listData = teamPairingDisplayData[i];
					if (listData.isMyTeam)
					{
						dynamicScrollPanel.scrollByItemIndex(i);
						return;
					}
				}
			}
			else
			{
				int listCount = individualPairingDisplayData.Count;
				for (int i = 0; i < listCount; i++)
				{
					PairingLinkData listData = individualPairingDisplayData[i];
					if (listData.amIPartOfTheGame)
					{
						dynamicScrollPanel.scrollByItemIndex(i);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// When DataList has been assigned, the rows are only rebuilt with an empty search. Otherwise
	/// the list goes to the active pooled views.
	/// </summary>
	public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
	{
		if (dynamicScrollPanel.DataList != null)
		{
			OnSearchInput("", -1);
		}
		else
		{
			foreach (TeamPairing teamPairing in teamPairingList)
			{
				if (teamPairing.gameObject.activeSelf)
				{
					teamPairing.OnCompletedArbiterCallIDList(completedList);
				}
			}
		}
	}

    /// <summary>
    /// This handler and the three after it offer the message to the pooled views in order and stop
    /// at the first view that reports handling it.
    /// </summary>
    public void OnArbiterCallResponse(ArbiterCallResponse callResponse)
    {
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			if (teamPairing.OnArbiterCallResponse(callResponse))
			{
				break;
			}
		}
	}

    public void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			if (teamPairing.OnOnGoindArbiterCall(onGoingCall))
			{
				break;
			}
		}
	}

    public void OnArbiterCallEnd(ArbiterEndCall endCall)
    {
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			if (teamPairing.OnArbiterCallEnd(endCall))
			{
				break;
			}
		}
	}

	public void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
	{
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			if (teamPairing.OnMuteTournamentPlayer(mutePlayer))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Removes a call from the pooled views. The loop stops once some view has removed it and some
	/// view has been seen active, with activity checked after that view's removal. If no view is
	/// active, the empty-list message appears. Example: with views A (active, without the call) and
	/// B (holding it), the loop stops after B.
	/// </summary>
	public void RemoveArbiterCallPairing(int callID)
    {
		bool isActive = false;
		bool isRemoved = false;
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			if (teamPairing.RemoveArbiterCallPairing(callID))
            {
				isRemoved = true;
            }
			if (teamPairing.gameObject.activeSelf)
			{
				isActive = true;
			}
			if(isRemoved && isActive)
            {
				break;
            }
		}
		if(!isActive)
		{
			showMessages();
		}
	}

	/// <summary>
	/// Inserts or replaces an arbiter-call pairing. Scroll-view mode, where DataList is assigned,
	/// edits the row lists and rebuilds through OnSearchInput. Otherwise the pooled views are asked
	/// to take the item, and a free or cloned view is used when none does. sortAscending orders by
	/// call ID in the scroll view and by EarliestTimeSlot in the pooled views.
	/// </summary>
	public void SetNewArbiterCallPairing(PairingItem pairingItem, bool replaceOld, bool sortAscending, string searchString)
    {
		if(dynamicScrollPanel.DataList != null)
        {
			// Only INDIVIDUAL_CHAMPIONSHIP takes this branch; every other type uses the team-row
			// branch.
			if(tournamentItem.tType == (int)TournamentDefines.TournamentType.INDIVIDUAL_CHAMPIONSHIP)
            {
				// The start time is registered first because the new row reads the shared
				// dictionary.
				setupCategoryRoundStartTimeDictionary(new List<PairingItem> { pairingItem });
				bool isFound = false;
				if (replaceOld)
				{
					foreach (PairingLinkData data in individualPairingData)
					{
						if (data.pairingItem.boardId == pairingItem.boardId)
						{
							isFound = true;
							data.pairingItem = pairingItem;
							break;
						}
					}
				}
				// A new row goes into the full list only and that list is re-sorted. OnSearchInput
				// then rebuilds the display list from it.
				if (!isFound)
				{
					PairingLinkData newLinkData = getNewPairingLinkData(pairingItem);
					individualPairingData.Add(newLinkData);
					if (sortAscending)
					{
						individualPairingData.Sort(this.sortDynamicPairingBasedOnCallIDInAscending);
					}
					else
					{
						individualPairingData.Sort(this.sortDynamicPairingBasedOnCallIDInDescending);
					}
				}
				OnSearchInput(searchString, -1);
			}
			else
			{
				bool isBoardFound = false;
				TeamPairingData foundTeamPairingData = null;
				// The scan stops at the first row holding the same board, where the item is
				// replaced, or after that row's list at the first row holding the same table.
				// Without replaceOld nothing is searched, so the item always gets a new row.
				if (replaceOld)
				{
					foreach (TeamPairingData data in teamPairingData)
					{
						if (data.pairingList != null)
						{
							int listCount = data.pairingList.Count;
							for (int i = 0; i < listCount; i++)
							{
								PairingItem oldPairing = data.pairingList[i];
								if (oldPairing.tableNumber == pairingItem.tableNumber)
								{
									foundTeamPairingData = data;
								}
								if (oldPairing.boardId == pairingItem.boardId)
								{
									isBoardFound = true;
									data.pairingList[i] = pairingItem;
									break;
								}
							}
							if (isBoardFound)
							{
								break;
							}
							if(foundTeamPairingData != null)
							{
								break;
							}
						}
					}
				}

				if (foundTeamPairingData != null)
				{
					// A table match without a board match appends the item and sorts that row by
					// call ID, then board number.
					if (!isBoardFound)
					{
						foundTeamPairingData.pairingList.Add(pairingItem);
						if (sortAscending)
						{
							foundTeamPairingData.pairingList.Sort(this.sortTeamPairingOnCallIDInAscending);
						}
						else
						{
							foundTeamPairingData.pairingList.Sort(this.sortTeamPairingOnCallIDInDescending);
						}
					}
				}
				else
				{
					List<PairingItem> newPairingList = new List<PairingItem>() { pairingItem };
					teamPairingData.Add(getNewTeamPairingData(newPairingList, "", false));
				}
				// Rows are then ordered by the sum of their items' call IDs, with empty rows last.
				// For example, rows with IDs [3, 4] (sum 7) and [5] (sum 5) put [5] first when
				// ascending.
				if (sortAscending)
				{
					teamPairingData.Sort(this.sortDynamicTeamPairingBasedOnCallIDInAscending);
				}
				else
				{
					teamPairingData.Sort(this.sortDynamicTeamPairingBasedOnCallIDInDescending);
				}
				OnSearchInput(searchString, -1);
			}
        }
        else
        {
			// Pooled mode: the start time is registered before any view reads the shared
			// dictionary.
			setupCategoryRoundStartTimeDictionary(new List<PairingItem> { pairingItem });
			foreach (TeamPairing teamPairingView in teamPairingList)
			{
				if (teamPairingView.SetNewArbiterCallPairing(arbiterCallType, pairingItem, tournamentItem, tournamentInfo, teamList,
					replaceOld, sortAscending, isVideoWatch, "", categoryRoundStartDictionary))
				{
					OnSearchInput(searchString, -1);
					hideMessages();
					return;
				}
			}

			// No view accepted the item, so the first view with table 0 or less takes it, or a
			// clone of view 0 when none is free. Views are then reordered by EarliestTimeSlot with
			// empty slots last, and their sibling order is updated.
			TeamPairing currentTeamPairing = null;
			foreach (TeamPairing teamPairingView in teamPairingList)
			{
				if (teamPairingView.TableNumber <= 0)
				{
					currentTeamPairing = teamPairingView;
					break;
				}
			}
			if (currentTeamPairing == null)
			{
				currentTeamPairing = GameObject.Instantiate(teamPairingList[0], teamPairingList[0].transform.parent, false);
				teamPairingList.Add(currentTeamPairing);
			}
			currentTeamPairing.TeamList = this.teamList;
			currentTeamPairing.SetNewArbiterCallPairing(arbiterCallType, pairingItem, tournamentItem, tournamentInfo, teamList,
					replaceOld, sortAscending, isVideoWatch, "", categoryRoundStartDictionary);
			if (sortAscending)
			{
				teamPairingList.Sort(this.sortTeamPairingBasedOnSelectedTimeInAscending);
			}
			else
			{
				teamPairingList.Sort(this.sortTeamPairingBasedOnSelectedTimeInDescending);
			}
			int viewIndex = 0;
            foreach (TeamPairing teamPairingView in teamPairingList)
            {
				teamPairingView.transform.SetSiblingIndex(viewIndex++);
            }
			OnSearchInput(searchString, -1);
		}
		hideMessages();
	}

	/// <summary>
	/// Orders items within a team row by call ID, ascending here and descending below. Ties fall
	/// back to board number ascending.
	/// </summary>
	private int sortTeamPairingOnCallIDInAscending(PairingItem pairing1, PairingItem pairing2)
	{
		if (pairing1.callID != pairing2.callID)
		{
			return pairing1.callID.CompareTo(pairing2.callID);
		}
		return pairing1.boardNumber.CompareTo(pairing2.boardNumber);
	}
	private int sortTeamPairingOnCallIDInDescending(PairingItem pairing1, PairingItem pairing2)
	{
		if (pairing1.callID != pairing2.callID)
		{
			return pairing2.callID.CompareTo(pairing1.callID);
		}
		return pairing1.boardNumber.CompareTo(pairing2.boardNumber);
	}

	/// <summary>
	/// Rows without a call (callID 0 or less) sort after those with one, and equal IDs fall back to
	/// table number.
	/// </summary>
	private int sortDynamicPairingBasedOnCallIDInAscending(PairingLinkData pairing1, PairingLinkData pairing2)
	{
		if(pairing1.pairingItem.callID <= 0)
        {
			return 1;
        }
		if (pairing2.pairingItem.callID <= 0)
		{
			return -1;
		}
		if(pairing1.pairingItem.callID != pairing2.pairingItem.callID)
        {
			return pairing1.pairingItem.callID.CompareTo(pairing2.pairingItem.callID);
		}
		return pairing1.pairingItem.tableNumber.CompareTo(pairing2.pairingItem.tableNumber);
	}
	/// <summary>
	/// The descending variant puts rows with callID 0 or less first instead of last.
	/// </summary>
	private int sortDynamicPairingBasedOnCallIDInDescending(PairingLinkData pairing1, PairingLinkData pairing2)
	{
		if (pairing1.pairingItem.callID <= 0)
		{
			return -1;
		}
		if (pairing2.pairingItem.callID <= 0)
		{
			return 1;
		}
		if (pairing1.pairingItem.callID != pairing2.pairingItem.callID)
		{
			return pairing2.pairingItem.callID.CompareTo(pairing1.pairingItem.callID);
		}
		return pairing1.pairingItem.tableNumber.CompareTo(pairing2.pairingItem.tableNumber);
	}

	/// <summary>
	/// Compares rows by the sum of their items' call IDs; a null or empty row sorts after the
	/// other.
	/// </summary>
	private int sortDynamicTeamPairingBasedOnCallIDInAscending(TeamPairingData pairing1, TeamPairingData pairing2)
	{
		if (pairing1.pairingList == null || pairing1.pairingList.Count <= 0)
		{
			return 1;
		}
		if (pairing2.pairingList == null || pairing2.pairingList.Count <= 0)
		{
			return -1;
		}
		int pairing1CallID = 0;
		foreach (PairingItem items in pairing1.pairingList)
		{
			pairing1CallID += items.callID;
		}
		int pairing2CallID = 0;
		foreach (PairingItem items in pairing2.pairingList)
		{
			pairing2CallID += items.callID;
		}
		return pairing1CallID.CompareTo(pairing2CallID);
	}
	private int sortDynamicTeamPairingBasedOnCallIDInDescending(TeamPairingData pairing1, TeamPairingData pairing2)
	{
		if (pairing1.pairingList == null || pairing1.pairingList.Count <= 0)
		{
			return 1;
		}
		if (pairing2.pairingList == null || pairing2.pairingList.Count <= 0)
		{
			return -1;
		}
		int pairing1CallID = 0;
		foreach (PairingItem items in pairing1.pairingList)
		{
			pairing1CallID += items.callID;
		}
		int pairing2CallID = 0;
		foreach (PairingItem items in pairing2.pairingList)
		{
			pairing2CallID += items.callID;
		}
		return pairing2CallID.CompareTo(pairing1CallID);
	}

	/// <summary>
	/// A view with EarliestTimeSlot 0 or less sorts last in both directions.
	/// </summary>
	private int sortTeamPairingBasedOnSelectedTimeInAscending(TeamPairing pairing1, TeamPairing pairing2)
	{
		if(pairing1.EarliestTimeSlot <= 0)
        {
			return 1;
		}
		if (pairing2.EarliestTimeSlot <= 0)
		{
			return -1;
		}
		return pairing1.EarliestTimeSlot.CompareTo(pairing2.EarliestTimeSlot);
	}
	private int sortTeamPairingBasedOnSelectedTimeInDescending(TeamPairing pairing1, TeamPairing pairing2)
	{
		if (pairing1.EarliestTimeSlot <= 0)
		{
			return 1;
		}
		if (pairing2.EarliestTimeSlot <= 0)
		{
			return -1;
		}
		return pairing2.EarliestTimeSlot.CompareTo(pairing1.EarliestTimeSlot);
	}

	/// <summary>
	/// Keeps sound only on the first game of view 0, so that view must have a FirstPairing.
	/// </summary>
	public void MuteAllExceptFirst()
    {
		MuteAll(teamPairingList[0].FirstPairing);
	}

	/// <summary>
	/// Volume is restored only after every view has been muted, so exceptMe ends at full volume
	/// even when it belongs to one of the views.
	/// </summary>
	public void MuteAll(PairingLink exceptMe)
	{
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			teamPairing.MuteAll();
		}
		exceptMe.SetVolume(1f);
	}

	/// <summary>
	/// Every pooled view receives the change and decides for itself whether it applies.
	/// </summary>
	public void SetResultChanges(ChangeTableResultRequest changeResult)
	{
		foreach (TeamPairing teamPairing in teamPairingList)
		{
			teamPairing.SetResultChanges(changeResult);
		}
	}

	/// <summary>
	/// Asks for confirmation, then writes a Results document. Team championships use
	/// getTeamResultsXML, which writes player IDs, and other types use getIndividualResultsXML,
	/// which writes initial standings. Round 3, category Open and tournament Cup give the name
	/// Results_Round3_Open_Cup.xml. The toast appears from the save prompt's callback.
	/// </summary>
	public void ExportGameResults(int round, string categoryName)
	{
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
		confirmation.SetMessage("Export Results", "Do you want to export the results of Round: " + round + " of Category:" + categoryName + "?");
		confirmation.SetCallback(() =>
		{
			confirmation.hidePopup();
			string xmlData = "<Results>\n";
			if(tournamentItem.tType == (int)TournamentDefines.TournamentType.TEAM_CHAMPIONSHIP)
			{
				xmlData += getTeamResultsXML(round);
			}
			else
			{
				xmlData += getIndividualResultsXML(round);
			}
			
			xmlData += "</Results>";
			string fileName = "Results_Round" + round + "_" + categoryName + "_" + tournamentItem.name + ".xml";
			UtilsLayer.Instance.ShowSaveFilePrompt(fileName, xmlData, (object data) =>
			{
				Toast.Instance.ShowToast("Result Exported Successfully.\n" + fileName, 2f, Toast.DisplayPosition.Bottom);
			});
		}, confirmation.hidePopup);
		confirmation.showPopup(0f);
	}

	/// <summary>
	/// Reads the first non-empty source: pooled groups, then individual rows, then team rows. Each
	/// item needs at least one team-A player. A missing team B passes 0, which drops the black
	/// attribute.
	/// </summary>
	private string getTeamResultsXML(int round)
	{
		string xmlRows = "";
		if (pairingDataList != null && pairingDataList.Count > 0)
		{
			foreach (List<PairingItem> itemList in pairingDataList)
			{
				foreach (PairingItem item in itemList)
				{
					xmlRows += getResultRow(round, item.teamAPlayers[0].playerId,
						item.teamBPlayers != null && item.teamBPlayers.Count > 0 ? item.teamBPlayers[0].playerId : 0, item.gameStatus);
				}
			}
		}
		else if (individualPairingData != null && individualPairingData.Count > 0)
		{
			foreach (PairingLinkData item in individualPairingData)
			{
				xmlRows += getResultRow(round, item.pairingItem.teamAPlayers[0].playerId, 
					item.pairingItem.teamBPlayers != null && item.pairingItem.teamBPlayers.Count > 0 ? item.pairingItem.teamBPlayers[0].playerId : 0,
					item.pairingItem.gameStatus);
			}
		}
		else if (teamPairingData != null && teamPairingData.Count > 0)
		{
			foreach (TeamPairingData datas in teamPairingData)
			{
				foreach (PairingItem item in datas.pairingList)
				{
					xmlRows += getResultRow(round, item.teamAPlayers[0].playerId,
						item.teamBPlayers != null && item.teamBPlayers.Count > 0 ? item.teamBPlayers[0].playerId : 0, item.gameStatus);
				}
			}
		}
		return xmlRows;
	}

	/// <summary>
	/// Same source order as the team export, but writes initialStanding numbers instead of player
	/// IDs.
	/// </summary>
	private string getIndividualResultsXML(int round)
	{
		string xmlRows = "";
		if (pairingDataList != null && pairingDataList.Count > 0)
		{
			foreach (List<PairingItem> itemList in pairingDataList)
			{
				foreach (PairingItem item in itemList)
				{
					xmlRows += getResultRow(round, item.teamAPlayers[0].initialStanding,
						item.teamBPlayers != null && item.teamBPlayers.Count > 0 ? item.teamBPlayers[0].initialStanding : 0, item.gameStatus);
				}
			}
		}
		else if (individualPairingData != null && individualPairingData.Count > 0)
		{
			foreach (PairingLinkData item in individualPairingData)
			{
				xmlRows += getResultRow(round, item.pairingItem.teamAPlayers[0].initialStanding,
					item.pairingItem.teamBPlayers != null && item.pairingItem.teamBPlayers.Count > 0? item.pairingItem.teamBPlayers[0].initialStanding : 0,
					item.pairingItem.gameStatus);
			}
		}
		else if (teamPairingData != null && teamPairingData.Count > 0)
		{
			foreach (TeamPairingData datas in teamPairingData)
			{
				foreach (PairingItem item in datas.pairingList)
				{
					xmlRows += getResultRow(round, item.teamAPlayers[0].initialStanding,
						item.teamBPlayers != null && item.teamBPlayers.Count > 0 ? item.teamBPlayers[0].initialStanding : 0, item.gameStatus);
				}
			}
		}
		return xmlRows;
	}

	/// <summary>
	/// Writes one Result element using starting numbers. Any status other than the five listed is
	/// written as a draw, 1/2. Example: round 3, white 12, black 0 and status White give &lt;Result
	/// Round="3" PlayerWhiteSNo="12" Res="1-0" /&gt;, because a black number of 0 or less omits
	/// that attribute.
	/// </summary>
	private string getResultRow(int round, int whiteSNo, int blackSNo, int gameStatus)
	{
		string resultOutput = "\"1/2\"";
		switch (gameStatus)
		{
			case (int)ResultDefines.White:
				resultOutput = "\"1-0\"";
				break;
			case (int)ResultDefines.Black:
				resultOutput = "\"0-1\"";
				break;
			case (int)ResultDefines.ForfeitBlack:
				resultOutput = "\"0-1F\"";
				break;
			case (int)ResultDefines.ForfeitWhite:
				resultOutput = "\"1-0F\"";
				break;
			case (int)ResultDefines.ForfeitBoth:
				resultOutput = "\"0-0F\"";
				break;
		}

		string xmlRow = "<Result Round=\"" + round + "\" PlayerWhiteSNo=\"" + whiteSNo + "\" ";
		if (blackSNo > 0)
		{
			xmlRow += "PlayerBlackSNo=\"" + blackSNo + "\" ";
		}
		xmlRow += "Res=" + resultOutput + " />\n";
		return xmlRow;
	}

	/// <summary>
	/// Same result mapping and omission rule, but the players are written as PlayerWhiteUniqueId
	/// and PlayerBlackUniqueId.
	/// </summary>
	private string getResultRow(int round, long whitePlayerID, long blackPlayerID, int gameStatus)
	{
		string resultOutput = "\"1/2\"";
		switch (gameStatus)
		{
			case (int)ResultDefines.White:
				resultOutput = "\"1-0\"";
				break;
			case (int)ResultDefines.Black:
				resultOutput = "\"0-1\"";
				break;
			case (int)ResultDefines.ForfeitBlack:
				resultOutput = "\"0-1F\"";
				break;
			case (int)ResultDefines.ForfeitWhite:
				resultOutput = "\"1-0F\"";
				break;
			case (int)ResultDefines.ForfeitBoth:
				resultOutput = "\"0-0F\"";
				break;
		}

		string xmlRow = "<Result Round=\"" + round + "\" PlayerWhiteUniqueId=\"" + whitePlayerID + "\" ";
		if (blackPlayerID > 0)
		{
			xmlRow += "PlayerBlackUniqueId=\"" + blackPlayerID + "\" ";
		}
		xmlRow += "Res=" + resultOutput + " />\n";
		return xmlRow;
	}

	/// <summary>
	/// Lets each row compute its size and returns the rows themselves as scroll-view items.
	/// </summary>
	private List<DynamicScrollViewData> getData(List<PairingLinkData> dataList)
	{
		List<DynamicScrollViewData> viewDataList = new List<DynamicScrollViewData>();
		foreach (PairingLinkData pairing in dataList)
		{
			pairing.SetItemSize();
			viewDataList.Add(pairing);
		}
		return viewDataList;
	}

	/// <summary>
	/// Before sizing, each team row takes its panel width from pooled view 0 and its per-game size
	/// from referencePairingLink. Both are truncated to whole units, so 699.6 becomes 699. These
	/// rects must be laid out before the list is built.
	/// </summary>
	private List<DynamicScrollViewData> getData(List<TeamPairingData> dataList)
	{
		List<DynamicScrollViewData> viewDataList = new List<DynamicScrollViewData>();
		foreach (TeamPairingData pairing in dataList)
		{
			pairing.panelWidth = (int)teamPairingList[0].transform.GetComponent<RectTransform>().rect.width;
			pairing.pairingItemWidth = (int)referencePairingLink.transform.GetComponent<RectTransform>().rect.width;
			pairing.pairingItemHeight = (int)referencePairingLink.transform.GetComponent<RectTransform>().rect.height;
			pairing.SetItemSize();
			viewDataList.Add(pairing);
		}
		return viewDataList;
	}
}
