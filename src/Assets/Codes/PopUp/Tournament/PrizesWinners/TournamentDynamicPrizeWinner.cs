/*
 * Renders one row of the tournament prize-winner scroll list by choosing one of nine preconfigured
 * row views, filling it and sizing itself to that view's height plus a gap. The scroll list calls
 * UpdateScrollObject, which routes into SetData; GetHeight repeats the same choice without filling
 * anything, so sizes can be computed before rows are shown. OnSearchInput shows or hides a filled
 * player row for a query, and ClearAll empties every view.
 */
using UnityEngine;

public class TournamentDynamicPrizeWinner : dynamicscroll.DynamicScrollObject<TournamentWinnerRowData>
{
    /// <summary>
    /// Spacing added under each row; the last row of the list gets LAST_GAP instead.
    /// </summary>
    const int GAP = 10;
    const int LAST_GAP = 25;

    [SerializeField]
    private TournamentWinnerRow teamFirstWinnerHeader;
    [SerializeField]
    private TournamentWinnerRow teamSecondWinnerHeader;
    [SerializeField]
    private TournamentWinnerRow teamThirdWinnerHeader;
    [SerializeField]
    private TournamentWinnerRow teamOtherHeader;
    [SerializeField]
    private TournamentWinnerRow categoryHeader;
    [SerializeField]
    private TournamentWinnerRow firstPrizeWinner;
    [SerializeField]
    private TournamentWinnerRow secondPrizeWinner;
    [SerializeField]
    private TournamentWinnerRow thirdPrizeWinner;
    [SerializeField]
    private TournamentWinnerRow otherPrizeWinner;

    /// <summary>
    /// The data last shown by SetData, or null after ClearAll; OnSearchInput reads it.
    /// </summary>
    public TournamentWinnerRowData RowData { get; private set; }

    public override void UpdateScrollObject(TournamentWinnerRowData data, int index)
    {
        base.UpdateScrollObject(data, index);
        SetData(data);
    }

    public float SetData(TournamentWinnerRowData rowData)
    {
        // Clearing every view first means only the view chosen in this call holds data; passing
        // false also makes this object active again.
        ClearAll(false);
        RowData = rowData;

        float height;
        // A non-team header is a category title and uses categoryHeader with just its name.
        if(!rowData.isTeam && rowData.isHeader)
        {
            categoryHeader.SetData(rowData.headerName);
            height = ((RectTransform)categoryHeader.transform).rect.height;
        }
        else
        {
            TournamentWinnerRow row;
            if (rowData.isTeam)
            {
                if (rowData.isHeader)
                {
                    // Team headers pick a view by prize position: 1, 2 and 3 have their own, and
                    // any other position uses teamOtherHeader.
                    switch (rowData.prizeItem.position)
                    {
                        case 1:
                            row = teamFirstWinnerHeader;
                            break;

                        case 2:
                            row = teamSecondWinnerHeader;
                            break;

                        case 3:
                            row = teamThirdWinnerHeader;
                            break;

                        default:
                            row = teamOtherHeader;
                            break;
                    }
                }
                else
                {
                    // Team member rows always use otherPrizeWinner whatever their position.
                    row = otherPrizeWinner;
                }
            }
            else
            {
                // Individual winners pick by position the same way, with otherPrizeWinner for any
                // position other than 1 to 3.
                switch (rowData.prizeItem.position)
                {
                    case 1:
                        row = firstPrizeWinner;
                        break;

                    case 2:
                        row = secondPrizeWinner;
                        break;

                    case 3:
                        row = thirdPrizeWinner;
                        break;

                    default:
                        row = otherPrizeWinner;
                        break;
                }
            }

            row.SetData(rowData.prizeItem, 
                        rowData.tournamentItem,
                        rowData.showTrophy,
                        rowData.showPrize,
                        rowData.boardNo);
            height = ((RectTransform)row.transform).rect.height;
        }

        // Example: a view 80 units tall gives 105 for the last item and 90 otherwise; that total
        // is applied to this transform and returned.
        height += rowData.isLastItem ? LAST_GAP : GAP;
        ViewUtils.SetHeight(transform, height);
        return height;
    }

    /// <summary>
    /// Mirrors the view selection in SetData but only reads heights, so the two must change
    /// together to keep row sizes consistent.
    /// </summary>
    public float GetHeight(bool isTeam, bool isHeader, int prizePosition, bool isLastItem)
    {
        if (!isTeam && isHeader)
            return ((RectTransform)categoryHeader.transform).rect.height + 10f;

        TournamentWinnerRow row;
        if (isTeam)
        {
            if (isHeader)
            {
                switch (prizePosition)
                {
                    case 1:
                        row = teamFirstWinnerHeader;
                        break;

                    case 2:
                        row = teamSecondWinnerHeader;
                        break;

                    case 3:
                        row = teamThirdWinnerHeader;
                        break;

                    default:
                        row = teamOtherHeader;
                        break;
                }
            }
            else
            {
                row = otherPrizeWinner;
            }
        }
        else
        {
            switch (prizePosition)
            {
                case 1:
                    row = firstPrizeWinner;
                    break;

                case 2:
                    row = secondPrizeWinner;
                    break;

                case 3:
                    row = thirdPrizeWinner;
                    break;

                default:
                    row = otherPrizeWinner;
                    break;
            }
        }

        float height = ((RectTransform)row.transform).rect.height;
        height += isLastItem ? LAST_GAP : GAP;
        return height;
    }

    public void OnSearchInput(string searchString)
    {
        // Headers and empty rows are left untouched by the search.
        if (RowData == null || RowData.isHeader)
            return;

        var player = RowData.prizeItem.player;
        // Matching follows the per-player checks of TournamentCategoryData.HasSearchMatch; an
        // entry with no player is hidden, and an empty query shows every row that has one.
        if (player != null && (player.points.ToString().Contains(searchString) ||
            player.currentStanding.ToString().Contains(searchString) ||
            player.name.ToLower().Contains(searchString)))
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);
    }

    public void ClearAll(bool hideMe = false)
    {
        RowData = null;

        teamFirstWinnerHeader.ClearData();
        teamSecondWinnerHeader.ClearData();
        teamThirdWinnerHeader.ClearData();
        teamOtherHeader.ClearData();
        categoryHeader.ClearData();
        firstPrizeWinner.ClearData();
        secondPrizeWinner.ClearData();
        thirdPrizeWinner.ClearData();
        otherPrizeWinner.ClearData();
        // Deactivates this object only when hideMe is true; otherwise it is switched on.
        gameObject.SetActive(!hideMe);
    }
}
