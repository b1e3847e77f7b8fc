/*
 * Fills one dynamic-scroll item with a category's or a team's prize winners, drawn as a vertical
 * stack of TournamentDynamicPrizeWinner rows. UpdateScrollObject stores the data and picks the
 * team or category layout. Both layouts reuse the rows already in winnerList and clone
 * winnerList[0] when more are needed. They clear surplus rows and size the panel to the sum of the
 * heights the rows return. GetHeight predicts that same height from the data alone, using row 0 as
 * a measuring template. IsCategoryResults switches between a top-anchored layout-group mode and a
 * stretched manual mode. FilterResults hides the whole item when a search leaves no row visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class TournamentCategoryWinners : dynamicscroll.DynamicScrollObject<TournamentCategoryData>
{
    const int PANEL_WIDTH = 700;

    [SerializeField]
    private RectTransform           myTransform;
    [SerializeField]
    private VerticalLayoutGroup         verticalLayout;
    [SerializeField]
    private RectTransform           viewPort;
    [SerializeField]
    private RectTransform               contentHolder;
    [SerializeField]
    private List<TournamentDynamicPrizeWinner> winnerList;

    private TournamentCategoryData categoryData;

    public override void UpdateScrollObject(TournamentCategoryData data, int index)
    {
        base.UpdateScrollObject(data, index);
        gameObject.SetActive(true);
        categoryData = data;

        if (categoryData.tournamentTeam != null)
            setTeamPrizes();
        else
            setCategoryPrizes();
    }

    private void setTeamPrizes()
    {
        float totalHeight = 0f;

        int count = categoryData.prizeList.Count;
        // The sort starts at 1, so the first prize stays in place as the header row. Each later
        // slot gets the remaining prize whose player comes earliest in the team's players list;
        // IndexOf gives -1 for a player not in the list, which sorts that prize first. With
        // players [A,B,C] and prizes [X,C,A,B], slot 1 swaps C for A, then slot 2 swaps C for B,
        // giving [X,A,B,C].
        for (int i = 1; i < count; i++) // sort the list based on the team list
        {
            PrizeItem tempPrize = categoryData.prizeList[i];
            int firstIndex = categoryData.tournamentTeam.players.IndexOf(tempPrize.playerId);

            for (int k = i + 1; k < count; k++)
            {
                PrizeItem nextPrize = categoryData.prizeList[k];
                int secondIndex = categoryData.tournamentTeam.players.IndexOf(nextPrize.playerId);

                if (firstIndex > secondIndex)
                {
                    PrizeItem swapPrize = tempPrize;
                    tempPrize = categoryData.prizeList[i] = nextPrize;
                    categoryData.prizeList[k] = swapPrize;

                    firstIndex = secondIndex;
                }
            }
        }

        // set the existing winnerList
        int prizeNo = 0;
        int winnerCount = winnerList.Count;
        // Only min(existing rows, prizes) rows are refilled here; the loops below handle the
        // difference either way.
        int last = winnerCount < count ? winnerCount : count;
        for (; prizeNo < last; prizeNo++)
        {
            totalHeight += winnerList[prizeNo].SetData(
                getTeamRowData(categoryData.prizeList[prizeNo], prizeNo == 0, prizeNo >= count - 1, prizeNo));
        }

        // Create the rows if not enough
        for (int k = winnerCount; k < count; k++)
        {
            // winnerList must hold at least one row, since row 0 is the clone template; clones go
            // under the same parent and are kept in the list for reuse on the next update.
            TournamentDynamicPrizeWinner obj = Instantiate(winnerList[0], winnerList[0].transform.parent, false);
            totalHeight += obj.SetData(
                getTeamRowData(categoryData.prizeList[k], k == 0, k >= count - 1, k));
            winnerList.Add(obj);
        }

        // Hide if there are extra rows
        for (int i = count; i < winnerCount; i++)
        {
            // Surplus rows are cleared but stay in winnerList so a larger list later can reuse
            // them.
            winnerList[i].ClearAll(true);
        }

        // The panel is 10 taller than the content, matching the 10 that GetHeight adds.
        ViewUtils.SetSize(transform, PANEL_WIDTH, totalHeight + 10f);
        ViewUtils.SetSize(contentHolder, PANEL_WIDTH, totalHeight);
    }

    /// <summary>
    /// In team mode only the first row is a header, and a trophy shows only on that header for
    /// positions 1 to 3; boardNo carries the row index.
    /// </summary>
    private TournamentWinnerRowData getTeamRowData(PrizeItem prizeItem, bool isHeader, bool isLastItem, int boardNo)
    {
        return new TournamentWinnerRowData()
        {
            boardNo = boardNo,
            headerName = "",
            isHeader = isHeader,
            isLastItem = isLastItem,
            isTeam = true,
            prizeItem = prizeItem,
            showPrize = true,
            showTrophy = (isHeader && prizeItem.position <= 3),
            tournamentItem = categoryData.tournamentItem
        };
    }

    private void setCategoryPrizes()
    {
        float totalHeight = 0f;
        int dataIndex = 0;

        // Here count is the number of existing rows, not the number of prizes as in the team
        // layout.
        int count = winnerList.Count;
        int prizeNo = 0;

        // add category header
        if (categoryData.headerRowData != null)
        {
            // A header takes row 0, so prize rows start at 1 while dataIndex still indexes
            // prizeList from 0.
            prizeNo = 1;
            totalHeight += winnerList[0].SetData(categoryData.headerRowData);
        }

        // totalData counts rows including the header: 5 prizes plus a header give 6. With 4
        // existing rows, rows 1 to 3 take prizes 0 to 2 and two clones are made for prizes 3 and
        // 4.
        int totalData = categoryData.prizeList.Count + prizeNo;
        int last = count < totalData ? count : totalData;

        while (prizeNo < last)
        {
            totalHeight += winnerList[prizeNo].SetData(getWinnerRowData(dataIndex, totalData));
            prizeNo++;
            dataIndex++;
        }

        // Create the rows if not enough
        for (int i = prizeNo; i < totalData; i++)
        {
            TournamentDynamicPrizeWinner obj = Instantiate(winnerList[0], winnerList[0].transform.parent, false);
            totalHeight += obj.SetData(getWinnerRowData(dataIndex, totalData));
            winnerList.Add(obj);
            prizeNo++;
            dataIndex++;
        }

        // Hide if there are extra rows
        for (; prizeNo < count; prizeNo++)
        {
            winnerList[prizeNo].ClearAll(true);
        }

        ViewUtils.SetSize(transform, PANEL_WIDTH, totalHeight + 10f);
        ViewUtils.SetSize(contentHolder, PANEL_WIDTH, totalHeight);
    }

    private TournamentWinnerRowData getWinnerRowData(int dataIndex, int totalData)
    {
        return new TournamentWinnerRowData()
        {
            boardNo = 0,
            headerName = "",
            isTeam = false,
            isHeader = false,
            isLastItem = dataIndex >= totalData - 1,
            prizeItem = categoryData.prizeList[dataIndex],
            showPrize = true,
            showTrophy = categoryData.prizeList[dataIndex].position <= 3,
            tournamentItem = categoryData.tournamentItem
        };
    }

    /// <summary>
    /// The height is computed by asking row 0 for each row's height with the same flags the layouts
    /// pass, so the scroll list can size the item before it is filled. The parameter hides the
    /// field of the same name.
    /// </summary>
    public float GetHeight(TournamentCategoryData categoryData)
    {
        float height = 0f;

        // add category header
        if (categoryData.headerRowData != null)
            height += winnerList[0].GetHeight(false, true, 0, false);

        int count = categoryData.prizeList.Count;
        for (int i = 0; i < count; i++)
        {
            height += winnerList[0].GetHeight(categoryData.tournamentTeam != null, categoryData.tournamentTeam != null && i == 0,
                categoryData.prizeList[i].position, i >= count - 1);
        }

        return height + 10f;
    }

    /// <summary>
    /// True anchors and pivots the item at top centre and lets the vertical layout stack the rows.
    /// False stretches the item over its parent, turns the layout off, insets the viewport top by
    /// 10 and anchors every child of the rows' parent at top centre.
    /// </summary>
    public bool IsCategoryResults
    {
        set
        {
            if (value)
            {
                verticalLayout.enabled = true;
                myTransform.anchorMax = new Vector2(0.5f, 1f);
                myTransform.anchorMin = new Vector2(0.5f, 1f);
                myTransform.pivot = new Vector2(0.5f, 1f);
                viewPort.offsetMax = new Vector2(0f, 0f);
            }
            else
            {
                verticalLayout.enabled = false;
                myTransform.anchorMax = new Vector2(1f, 1f);
                myTransform.anchorMin = new Vector2(0f, 0f);
                myTransform.pivot = new Vector2(0.5f, 0.5f);
                viewPort.offsetMax = new Vector2(0f, -10f);

                var winnerRow = winnerList[0];
                var parentTransform = winnerRow.transform.parent;
                int count = parentTransform.childCount;
                for (int i = 0; i < count; i++)
                {
                    RectTransform rect = parentTransform.GetChild(i).GetComponent<RectTransform>();
                    rect.anchorMax = new Vector2(0.5f, 1f);
                    rect.anchorMin = new Vector2(0.5f, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Each row applies the search to itself; the item stays active if at least one row is still
    /// active afterwards.
    /// </summary>
    public void FilterResults(string searchString)
    {
        bool containsMatch = false;
        foreach (var tournamentRow in winnerList)
        {
            tournamentRow.OnSearchInput(searchString);
            if (tournamentRow.gameObject.activeSelf)
                containsMatch = true;
        }

        gameObject.SetActive(containsMatch);
    }
}
