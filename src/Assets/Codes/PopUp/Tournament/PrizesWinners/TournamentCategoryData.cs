/*
 * Holds one tournament prize category: its header row, its prize list and the last search text.
 * Assigning prizeList recomputes whether the signed-in player appears in it. HasSearchMatch
 * decides whether the category survives a search by checking the header name and each player's
 * points, standing and name.
 */
using System.Collections.Generic;
using Messages;

public class TournamentCategoryData
{
    private List<PrizeItem> _prizeList;

    public TournamentWinnerRowData      headerRowData { get; set; }

    public TournamentItem           tournamentItem { get; set; }
    public bool isMyCategory { get; private set; }

    public string                     searchString { get; set; } = "";
    public TournamentTeam           tournamentTeam { get; set; }
    public List<PrizeItem>              prizeList {

        get { return _prizeList; }
        set
        {
            _prizeList = value;
            // The flag is reset first so a reassigned list never keeps the result from an earlier
            // one; the loop stops at the first entry whose player id equals the current player's,
            // and entries without a player are logged and skipped.
            isMyCategory = false;
            foreach (var prizeItem in value)
            {
                if (prizeItem.player == null)
                {
                    UnityEngine.Debug.Log("Null Object : " + prizeItem.toJSON());
                    continue;
                }

                if (prizeItem.player.playerId == CommonLib.PlayerInfo.Instance.playerId)
                {
                    isMyCategory = true;
                    return;
                }
            }
        }
    }

    public bool HasSearchMatch(string searchString)
    {
        // An empty or null query matches every category and leaves the stored searchString
        // unchanged.
        if (searchString == null || searchString.Length < 1)
            return true;

        this.searchString = searchString;
        // check category name
        if (headerRowData != null && headerRowData.headerName.ToLower().Contains(this.searchString))
            return true;

        // check player name
        foreach (var prizeItem in prizeList)
        {
            TournamentPlayer player = prizeItem.player;
            if (player == null)
                continue;

            // Numbers match as substrings, so "12" finds 120 points or standing 12; names are
            // lowercased but the query is used as passed.
            if (player.points.ToString().Contains(this.searchString) ||
                    player.currentStanding.ToString().Contains(this.searchString) ||
                    player.name.ToLower().Contains(this.searchString))
                return true;
        }

        return false;
    }
}
