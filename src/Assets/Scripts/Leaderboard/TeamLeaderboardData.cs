/*
 * Carries one team's leaderboard data for the scroll view, tests it against search text and
 * estimates the item's height before layout.
 */
using System.Collections.Generic;
using Messages;

public class TeamLeaderboardData : Mosframe.DynamicScrollViewData
{
    public const int LIST_HOLDER_TOP = 65;
    public const int VERTICAL_LAYOUT_SPACING = 10;
    public List<TournamentPlayer> playersList { get; set; }
    public TournamentItem tournamentItem { get; set; }
    public TournamentTeam team { get; set; }
    public bool isMyTeam { get; set; }
    public string searchString { get; set; } = "";

    /// <summary>
    /// Null or empty text matches all; otherwise the lowercased text is kept in searchString and
    /// matched as a substring of the team name, then of each player name.
    /// </summary>
    public bool HasSearchMatch(string searchString)
    {
        if (searchString == null || searchString.Length <= 0)
        {
            this.searchString = "";
            return true;
        }
        this.searchString = searchString.ToLower();
        if (team.teamName.ToLower().Contains(this.searchString))
        {
            return true;
        }

        if (playersList != null)
        foreach (TournamentPlayer rec in playersList)
        {
            if (rec.name.ToLower().Contains(this.searchString))
            {
                return true;
            }
        }
        return false;
    }

    public override void SetItemSize()
    {
        int playerListHolderTop = 75;
        // Assumes 90 per player; e.g. 4 players give 360-10 = 350 and itemSize 425, while no
        // players give 75.
        float totalPlayersHeight = playersList != null ? playersList.Count * 90 : 0;
        if (totalPlayersHeight > 0)
        {
            totalPlayersHeight -= TeamLeaderboardData.VERTICAL_LAYOUT_SPACING;
        }
        itemSize = (int)(playerListHolderTop + totalPlayersHeight);
    }
}
