/*
 * Shows tournament prize winners in one DynamicScrollRect that is switched between two
 * content/viewport pairs: a category view, with one TournamentCategoryData entry per team or per
 * prize category, and an individual view, with one row per prize. Each RefreshView overload
 * rebuilds a full list and a display list, points the scroll rect at the matching content, and
 * initiates the matching DynamicScroll. It then filters the lists by any search text, scrolls to
 * the current player's row or category, and invokes the load callback. The setup methods set
 * isCategoryPrizeView, which FilterResults and snapToMyPosition read to choose their lists and
 * scroller, so a RefreshView must run before either of them.
 */
using System.Collections.Generic;
using CommonLib;
using dynamicscroll;
using Messages;
using TournamentLobby;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWinnersDisplay : MonoBehaviour
{
	[SerializeField]
	DynamicScrollRect dynamicScrollPanel;

	[SerializeField]
	RectTransform categoryContent;

	[SerializeField]
	RectTransform categoryViewPort;

	[SerializeField]
	RectTransform individualContent;

	[SerializeField]
	RectTransform individualViewPort;

	[SerializeField]
	TournamentDynamicPrizeWinner dynamicPrizeWinnerReference; //for individual module, row reference

	[SerializeField]
	TournamentCategoryWinners tournamentCategoryWinnerReference; //for category reference

	private DynamicScroll<TournamentCategoryData, TournamentCategoryWinners> categoryScroll;

	List<TournamentWinnerRowData> individualWinnerDataList = new List<TournamentWinnerRowData>();
	List<TournamentWinnerRowData> individualDisplayDataList = new List<TournamentWinnerRowData>();
	private DynamicScroll<TournamentWinnerRowData, TournamentDynamicPrizeWinner> individualScroll;

	List<TournamentCategoryData> categoryDataList = new List<TournamentCategoryData>();
	List<TournamentCategoryData> categoryDisplayList = new List<TournamentCategoryData>();

	bool isCategoryPrizeView;
	/// <summary>
	/// Design width of the panel; a narrower panel keeps this width and is scaled down uniformly
	/// instead.
	/// </summary>
	private const float PANEL_WIDTH = 710;

	public void SetSizeAndPosition(float topPadding, float bottomPadding, float panelWidth = PANEL_WIDTH)
	{
		if (panelWidth < PANEL_WIDTH)
		{
			// The scale factor leaves a 5 unit margin, e.g. panelWidth 600 gives 595/710 ≈ 0.838.
			float ratio=(panelWidth-5)/PANEL_WIDTH;
			transform.localScale=new Vector3(ratio,ratio);

			float maxHeight=GameConstants.TOTAL_SCREEN_HEIGHT;
			float yPos=GameConstants.TOP_END;
			
			// Dividing by the ratio makes the scaled panel fill the gap between the paddings, e.g.
			// 1000 available at ratio 0.838 gives an unscaled height of about 1193, which shows as
			// 1000.
			float height=(maxHeight-(topPadding+bottomPadding))/ratio;
			transform.SetSize(PANEL_WIDTH,height);
			// Places the panel topPadding below TOP_END by its unscaled half-height, then adds
			// half of the height lost to scaling, height*(1-ratio)*0.5.
			transform.SetYPos(yPos-(topPadding+(height*0.5f))+(height*(1-ratio)*0.5f));
		}
		else
		{
			transform.SetHeight(GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding));
			// Reads sizeDelta after SetHeight so that the centre sits half the new height below
			// the top padding.
			transform.SetYPos(GameConstants.TOP_END - (topPadding + (transform as RectTransform).sizeDelta.y * 0.5f));
		}
	}

	/// <summary>
	/// Team tournaments use the category scroller with one entry per team; every other type uses
	/// the individual scroller. Filtering runs only for non-empty search text, and snapToMyPosition
	/// runs before the callback either way.
	/// </summary>
	public void RefreshView(PrizeCategory selectedCategory, List<TournamentTeam> teamList, TournamentItem tournamentItem,
		CommonUtils.GenericCallback loadCallback, string searchString)
	{
		gameObject.SetActive(true);
		if (tournamentItem.tType == TournamentType.TeamTournament)
		{
			//team wise ......
			createTeamWinners(selectedCategory, teamList, tournamentItem, searchString);
		}
		else
		{
			//individual result
			createIndividualWinners(selectedCategory, tournamentItem);
		}

		if ((searchString != null) && (searchString.Length > 0))
		{
			FilterResults(searchString);
		}

		snapToMyPosition();
		loadCallback?.Invoke();
	}

	private void createTeamWinners(PrizeCategory selectedCategory, List<TournamentTeam> teamList, TournamentItem tournamentItem,
		string searchString)
	{
		categoryDataList.Clear();
		categoryDisplayList.Clear();
		
		// A copy, because getTeamPlayerList removes each matched prize. This leaves
		// selectedCategory.prizeList untouched and lets each prize go to at most one team.
		List<PrizeItem> prizeItemList = new List<PrizeItem>(selectedCategory.prizeList);
		int len2 = teamList.Count;
		for (int i = 0; i < len2; i++)
		{
			List<PrizeItem> teamPrizeList = getTeamPlayerList(prizeItemList, teamList[i]);
			// The list holds a team record plus one item per matched player, so a team is kept
			// when at most one player has no prize. For example, 4 players with 3 matches gives 4
			// >= 4 and the team is kept, but 2 matches gives 3 < 4 and it is dropped.
			if (teamPrizeList.Count >= teamList[i].players.Count)
			{
				TournamentCategoryData catgData = new TournamentCategoryData()
				{
					headerRowData = null,
					prizeList = teamPrizeList,
					searchString = searchString,
					tournamentItem = tournamentItem,
					tournamentTeam = teamList[i]
				};
				categoryDataList.Add(catgData);
				categoryDisplayList.Add(catgData);
			}
		}

        // Both lists are sorted by ascending team standing so that the display list starts in the
        // same order as the full list.
        categoryDataList.Sort((team1, team2) => team1.tournamentTeam.currentStanding.CompareTo(team2.tournamentTeam.currentStanding));
        categoryDisplayList.Sort((team1, team2) => team1.tournamentTeam.currentStanding.CompareTo(team2.tournamentTeam.currentStanding));

        setupCategoryScroller();
	}

	/// <summary>
	/// Returns a list with a synthetic team record at index 0, followed by one item per player
	/// found in prizeList. The record takes its prize fields from the player whose id equals
	/// team.c_vc[0]; if that player has no prize, the record stays a default PrizeItem.
	/// </summary>
	List<PrizeItem> getTeamPlayerList(List<PrizeItem> prizeList, TournamentTeam team)
	{
		PrizeItem teamRecord = new PrizeItem();
		List<PrizeItem> teamPrizeList = new List<PrizeItem>();
		teamPrizeList.Add(teamRecord);

		//find players
		foreach (long playerId in team.players)
		{
			foreach (PrizeItem prize in prizeList)
			{
				if (prize.player != null && prize.player.playerId == playerId)
				{
					if (team.c_vc[0] == playerId)
					{
						teamRecord.trophy = prize.trophy;
						teamRecord.cashPrize = prize.cashPrize;
						teamRecord.certificate = prize.certificate;
						teamRecord.goodiesName = prize.goodiesName;
						teamRecord.goodiesImage = prize.goodiesImage;
						teamRecord.position = team.currentStanding;
						teamRecord.player = new TournamentPlayer()
						{
							currentStanding = team.currentStanding,
							initialStanding = team.initialStanding,
							name = team.teamName,
							playerId = team.teamID,
							points = team.points,
							categoryName = prize.player.categoryName
						};
					}

					// Player rows keep position, certificate and player but clear trophy, cash and
					// goodies, so the team's prize appears only on the team record.
					PrizeItem playerPrize = new PrizeItem() { position = prize.position, certificate = prize.certificate, player = prize.player };
					playerPrize.trophy = false;
					playerPrize.cashPrize = 0;
					playerPrize.goodiesName = "";
					playerPrize.goodiesImage = "";

					teamPrizeList.Add(playerPrize);
					// Removing from the list being enumerated is allowed here only because the
					// break below leaves the inner foreach at once.
					prizeList.Remove(prize);
					break;
				}
			}
		}

		return teamPrizeList;
	}

	private void createIndividualWinners(PrizeCategory selectedCategory, TournamentItem tournamentItem)
	{
		// Marks the individual view and stretches the category content to full anchors before the
		// scroll rect is switched to the individual content.
		isCategoryPrizeView = false;
		tournamentCategoryWinnerReference.IsCategoryResults = false;
		categoryContent.anchorMax = new Vector2(1, 1);
		categoryContent.anchorMin = new Vector2(0, 0);

		dynamicScrollPanel.content = individualContent;
		dynamicScrollPanel.viewport = individualViewPort;
		dynamicScrollPanel.movementType = ScrollRect.MovementType.Elastic;

		individualWinnerDataList.Clear();
		individualDisplayDataList.Clear();

		int len = selectedCategory.prizeList.Count;
		for (int i = 0; i < len; i++)
		{
			PrizeItem item = selectedCategory.prizeList[i];
			// showTrophy covers positions 1 to 3, and isLastItem is true only for the final index,
			// e.g. i = 4 when len = 5.
			TournamentWinnerRowData rowData = new TournamentWinnerRowData()
			{
				isHeader = false,
				headerName = "",
				boardNo = 0,
				prizeItem = item,
				showPrize = true,
				showTrophy = item.position <= 3,
				tournamentItem = tournamentItem,
				isLastItem=(i>=(len-1)),
			};
			individualWinnerDataList.Add(rowData);
			individualDisplayDataList.Add(rowData);
		}

		if (individualScroll == null)
		{
			individualScroll = new DynamicScroll<TournamentWinnerRowData, TournamentDynamicPrizeWinner>();
		}

		individualScroll.spacing = 0;
		// Initiate receives the full list, which at this point holds the same rows as the display
		// list.
		individualScroll.Initiate(dynamicScrollPanel, individualWinnerDataList, 0, dynamicPrizeWinnerReference.gameObject,
            true);
		// The row template is hidden once the scroll has been initiated from it.
		dynamicPrizeWinnerReference.gameObject.SetActive(false);
	}
    
	/// <summary>
	/// Builds one category entry per prize category, each with a header row named after the
	/// category and the category's full prize list, with no team attached.
	/// </summary>
	public void RefreshView(List<PrizeCategory> categoryList, TournamentItem tournamentItem,
		CommonUtils.GenericCallback loadCallback, string searchString)
	{
		categoryDataList.Clear();
		categoryDisplayList.Clear();
		int len = categoryList.Count;
		for (int i = 0; i < len; i++)
		{
			PrizeCategory category = categoryList[i];

			TournamentCategoryData catgData = new TournamentCategoryData()
			{
				headerRowData = new TournamentWinnerRowData()
				{
					boardNo = 0,
					headerName = category.prizeListName,
					isHeader = true,
					isLastItem = false,
					prizeItem = null,
					showPrize = false,
					showTrophy = false,
					tournamentItem = tournamentItem
				},
				prizeList = category.prizeList,
				searchString = searchString,
				tournamentItem = tournamentItem,
				tournamentTeam = null
			};
			categoryDataList.Add(catgData);
			categoryDisplayList.Add(catgData);
		}

		setupCategoryScroller();

		if ((searchString != null) && (searchString.Length > 0))
		{
			FilterResults(searchString);
		}

		snapToMyPosition();
		loadCallback?.Invoke();
	}
	
	/// <summary>
	/// Shared by both category paths: it marks the category view, centres the category content's
	/// anchors and initiates the category scroll, reusing the scroll object across refreshes.
	/// </summary>
	void setupCategoryScroller()
	{
		gameObject.SetActive(true);
		isCategoryPrizeView = true;
		tournamentCategoryWinnerReference.IsCategoryResults = true;
		categoryContent.anchorMax = new Vector2(0.5f, 0.5f);
		categoryContent.anchorMin = new Vector2(0.5f, 0.5f);

		dynamicScrollPanel.content = categoryContent;
		dynamicScrollPanel.viewport = categoryViewPort;
		dynamicScrollPanel.movementType = ScrollRect.MovementType.Elastic;

		if (categoryScroll == null)
		{
			categoryScroll = new DynamicScroll<TournamentCategoryData, TournamentCategoryWinners>();
		}

		categoryScroll.spacing = 0;
		categoryScroll.Initiate(dynamicScrollPanel, categoryDataList, 0, tournamentCategoryWinnerReference.gameObject,
            true);
		tournamentCategoryWinnerReference.gameObject.SetActive(false);
	}
    
	/// <summary>
	/// Lowercases the search text once, rebuilds the display list from the full list using each
	/// item's HasSearchMatch, and hands the display list to the active scroller through ChangeList.
	/// Null text is treated as empty.
	/// </summary>
	public void FilterResults(string searchString)
	{
		if (searchString == null)
		{
			searchString = "";
		}

		searchString = searchString.ToLower();

		if (isCategoryPrizeView)
		{
			//category view
			categoryDisplayList.Clear();
			foreach (TournamentCategoryData categoryData in categoryDataList)
			{
				if (categoryData.HasSearchMatch(searchString))
				{
					categoryDisplayList.Add(categoryData);
				}
			}

			// categoryScroll exists only after setupCategoryScroller has run, so the category
			// branch needs an earlier category refresh.
			categoryScroll.ChangeList(categoryDisplayList,0,false);
		}
		else
		{
			//individual view
			individualDisplayDataList.Clear();
			foreach (TournamentWinnerRowData rowData in individualWinnerDataList)
			{
				if (rowData.HasSearchMatch(searchString))
				{
					individualDisplayDataList.Add(rowData);
				}
			}

			individualScroll.ChangeList(individualDisplayDataList,0, false);
		}

		// Only an empty search scrolls back to the player's position.
		if (searchString.Length == 0)
		{
			//move to my position
			snapToMyPosition();
		}
	}

	/// <summary>
	/// Works out the scroll offset of the target item by adding up the heights of the items before
	/// it. For example, heights of 120 and 80 before a match at index 2 give yPos 200.
	/// </summary>
	void snapToMyPosition()
    {
	    if (isCategoryPrizeView)
	    {
	        
		    int len=categoryDisplayList.Count;
		    float yPos=0;
		    for (int i = 0; i < len; i++)
			    {
				    float height=tournamentCategoryWinnerReference.GetHeight(categoryDisplayList[i]);
				    // Stops at the first category flagged as the player's own.
				    if(categoryDisplayList[i].isMyCategory)
				    {
					    categoryScroll.MoveToYPosition(yPos, height * 0.7f, i, 0.5f); //move to my category
                    return;//return as only one category will be there
				    }
				    yPos+=height;
			    }
	    }
	    else
	    {
		    int len=individualDisplayDataList.Count;
		    float yPos=0;
		    for (int i = 0; i < len; i++)
		    {
			    float height=dynamicPrizeWinnerReference.GetHeight(false, false, individualDisplayDataList[i].prizeItem.position, (i>=len));
			    // Compares each row's player id with the current PlayerInfo player id and stops at
			    // the first match, so every displayed row needs a prizeItem with a non-null
			    // player.
			    if(individualDisplayDataList[i].prizeItem.player.playerId==PlayerInfo.Instance.playerId)
			    {
				    individualScroll.MoveToYPosition(yPos, height * 0.7f, i, 0.5f); //move to my row
				    break;
			    }
			    yPos+=height;
		    }
	    }
    }
}
