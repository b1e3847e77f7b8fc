/*
 * Shows a tournament's leaderboard for one category in a dynamic scroll view: as ranked individual
 * players, or, when the tournament's tType is 1, as teams with their players.
 * SetLeaderboardResponse stores the response, the tournament and the team list, and it picks the
 * row template. RefreshView then pulls the chosen category's players, groups them into teams
 * through createData when needed, and hands the rows to the scroll view through getDataList.
 * OnSearchInput narrows the same lists into display lists, and SnapToMyPosition scrolls to the
 * local player's row or team in whichever display list is current. SetLeaderboardResponse must run
 * first, because the other methods read the tournament and response it stores.
 */
using System.Collections.Generic;
using Messages;
using Mosframe;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLeaderboard : MonoBehaviour
{
    [SerializeField]
    private GameObject referenceRank;

    [SerializeField]
    private GameObject referenceTeam;

    [SerializeField]
    private GameObject noUsersMessage;

    [SerializeField]
    private RectTransform contentPanel;

    [SerializeField]
    private DynamicScrollView leaderboardDynamicScroll;

    /// <summary>
    /// Working copy of the selected category's players. In team mode, createData removes each
    /// player who belongs to a team of that category, which leaves only the players without one.
    /// </summary>
    private List<TournamentPlayer> playerList = new List<TournamentPlayer>();

    private Messages.TournamentItem tournamentItem;
    /// <summary>
    /// Players currently shown after search filtering. SnapToMyPosition takes its scroll index from
    /// this list, so its order must match the scroll view's rows.
    /// </summary>
    private List<TournamentPlayer> displayDataList = new List<TournamentPlayer>();
    private List<TournamentTeam> teamList;

    /// <summary>
    /// Holds one entry per team of the selected category, sorted by standing; displayTeamDataList
    /// is the search-filtered subset that is actually shown.
    /// </summary>
    private List<TeamLeaderboardData> teamPlayerList = new List<TeamLeaderboardData>();
    private List<TeamLeaderboardData> displayTeamDataList = new List<TeamLeaderboardData>();

    public TournamentLeaderboardResponse LeaderboardResponse { get; private set; }

    public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue)
    {
        transform.localScale = new Vector3(scaleValue, scaleValue);

        // Dividing by the scale makes the scaled panel exactly fill the gap between the paddings.
        // For a screen height of 1920, paddings of 200 and 100 and a scale of 0.9, the height is
        // 1620 / 0.9 = 1800, which shows as 1620.
        var height = (GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding)) / scaleValue;
        ViewUtils.SetHeight(transform, height);

        // Places the panel topPadding plus half its height below TOP_END, then shifts it by half
        // of the height lost to scaling. With scale 1 that shift is zero.
        ViewUtils.SetYPos(transform, GameConstants.TOP_END - (topPadding + height * 0.5f) + (height * (1 - scaleValue) * 0.5f));
    }

    /// <summary>
    /// To set the data of leaderboard and returns number of players in the given category
    /// </summary>
    public int SetLeaderboardResponse(TournamentLeaderboardResponse leaderboardResponse, TournamentItem tournamentItem,
        TournamentCategory selectedCategory, List<TournamentTeam> teamList, string searchString)
    {
        // All three values are kept in fields, because RefreshView, OnSearchInput and
        // SnapToMyPosition read them on later calls.
        this.teamList = teamList;
        this.tournamentItem = tournamentItem;
        LeaderboardResponse = leaderboardResponse;

        // initialize leaderboard reference
        if (this.tournamentItem.tType == 1)
        {
            leaderboardDynamicScroll.Initialize(referenceTeam.transform as RectTransform);
        }
        else
        {
            leaderboardDynamicScroll.Initialize(referenceRank.transform as RectTransform);
        }

        return RefreshView(selectedCategory, searchString);
    }

    public int RefreshView(TournamentCategory selectedCategory, string searchString)
    {
        playerList.Clear();

        // find the category
        foreach (var category in LeaderboardResponse.categoryList)
        {
            if (category.categoryID == selectedCategory.categoryID)
            {
                // set the player list
                playerList = new List<TournamentPlayer>(category.playerList);
                break;
            }
        }

        var playerCount = playerList.Count;
        // The empty message depends on the whole category, counted before any team members are
        // moved out.
        noUsersMessage.SetActive(playerCount <= 0);

        if (tournamentItem.tType == 1)
        {
            createData(playerList, selectedCategory, searchString);
            leaderboardDynamicScroll.DataList = getDataList(teamPlayerList);
            // The display list starts unfiltered; a non-empty search below replaces it with a
            // filtered one.
            displayTeamDataList = new List<TeamLeaderboardData>(teamPlayerList);
        }
        else
        {
            leaderboardDynamicScroll.DataList = getDataList(playerList);
            displayDataList = new List<TournamentPlayer>(playerList);
        }

        if (searchString != null && searchString.Length > 0)
        {
            // OnSearchInput refilters and rebinds the rows. Because the string is non-empty it
            // does not snap, and the call below does that instead.
            OnSearchInput(searchString);
        }

        SnapToMyPosition();
        // Hides the row templates used to initialize the scroll view, so they do not appear among
        // the rows.
        referenceRank.gameObject.SetActive(false);
        referenceTeam.gameObject.SetActive(false);
        return playerCount; // counted before createData takes the team players out of playerList
    }

    /// <summary>
    /// Parse and create team wise player list if tournament type is team and separate individual player list also
    /// </summary>
    private void createData(List<TournamentPlayer> playerList, TournamentCategory selectedCategory, string searchString)
    {
        teamPlayerList.Clear();
        if (teamList != null && teamList.Count > 0)
        {
            // parse data category wise
            foreach (var team in teamList)
            {
                if (team.categoryID == selectedCategory.categoryID)
                {
                    // parse sub list of players in the team
                    bool isMyTeam = false;
                    List<TournamentPlayer> teamPlayers = new List<TournamentPlayer>();
                    // j caches the count. After each removal, both i and j step back by one: the
                    // element that slid into index i is then examined, and the bound still matches
                    // the shorter list.
                    for (int i = 0, j = playerList.Count; i < j; i++)
                    {
                        if (playerList[i].teamID == team.teamID)
                        {
                            // separate player list per team
                            teamPlayers.Add(playerList[i]);
                            if (playerList[i].playerId == CommonLib.PlayerInfo.Instance.playerId)
                            {
                                isMyTeam = true;
                            }

                            playerList.Remove(playerList[i]);
                            i--;
                            j--;
                        }
                    }

                    // sort player list per team by team performance
                    teamPlayers.Sort((player1, player2) =>
                    {
                        // sort with team.players list
                        int playerIndex1 = team.players.IndexOf(player1.playerId);
                        int playerIndex2 = team.players.IndexOf(player2.playerId);
                        return playerIndex1.CompareTo(playerIndex2);
                    });

                    // add data
                    teamPlayerList.Add(new TeamLeaderboardData() { playersList = teamPlayers, searchString = searchString, team = team, tournamentItem = tournamentItem, isMyTeam = isMyTeam });
                }
            }

            // sort team by standings
            teamPlayerList.Sort((team1, team2) =>
            {
                // The lower currentStanding comes first, with ties broken by the lower
                // initialStanding. For example, standings (2,1), (1,3), (1,2) end up ordered
                // (1,2), (1,3), (2,1).
                if (team1.team.currentStanding == team2.team.currentStanding)
                {
                    return team1.team.initialStanding.CompareTo(team2.team.initialStanding);
                }

                return team1.team.currentStanding.CompareTo(team2.team.currentStanding);

            });
        }
    }

    public void OnSearchInput(string searchString)
    {
        if (searchString == null)
        {
            searchString = "";
        }

        // Lowercased once, so the name comparison below ignores case.
        searchString = searchString.ToLower();

        if (tournamentItem.tType == 1)
        {
            displayTeamDataList = new List<TeamLeaderboardData>();
            foreach (var teamInfo in teamPlayerList)
            {
                // Team matching, including for an empty string, is left entirely to
                // TeamLeaderboardData.HasSearchMatch.
                if (teamInfo.HasSearchMatch(searchString))
                {
                    displayTeamDataList.Add(teamInfo);
                }
            }

            leaderboardDynamicScroll.DataList = getDataList(displayTeamDataList);
        }
        else
        {
            if (searchString.Length > 0)
            {
                displayDataList = new List<TournamentPlayer>();
                foreach (var playerInfo in playerList)
                {
                    // A player matches when the text appears in the lowercased name or in the
                    // decimal text of points or currentStanding, so "12" matches standing 112 as
                    // well as 12.
                    if (playerInfo.name.ToLower().Contains(searchString)
                        || (playerInfo.points.ToString() ?? "").Contains(searchString)
                        || (playerInfo.currentStanding.ToString() ?? "").Contains(searchString))
                    {
                        displayDataList.Add(playerInfo);
                    }
                }
            }
            else
            {
                displayDataList = new List<TournamentPlayer>(playerList);
            }

            leaderboardDynamicScroll.DataList = getDataList(displayDataList);
        }

        // Only an empty search snaps back to the local player; a non-empty one leaves the scroll
        // position where it is.
        if (searchString.Length == 0)
        {
            SnapToMyPosition();
        }
    }

    /// <summary>
    /// Scrolls to the first display row that holds the local player's team or the local player. If
    /// there is no such row, or no tournament has been set yet, the scroll position stays
    /// unchanged.
    /// </summary>
    public void SnapToMyPosition()
    {
        if (tournamentItem != null)
        {
            if (tournamentItem.tType == 1)
            {
                var teamCount = displayTeamDataList.Count;
                for (int i = 0; i < teamCount; i++)
                {
                    if (displayTeamDataList[i].isMyTeam)
                    {
                        leaderboardDynamicScroll.scrollByItemIndex(i);
                        break;
                    }
                }
                return;
            }
            else
            {
                var playerCount = displayDataList.Count;
                for (int i = 0; i < playerCount; i++)
                {
                    if (displayDataList[i].playerId == CommonLib.PlayerInfo.Instance.playerId)
                    {
                        leaderboardDynamicScroll.scrollByItemIndex(i);
                        break;
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Parses the player list to the dynamic scroll Data list
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<TeamLeaderboardData> teamList)
    {
        // Team entries are themselves scroll data, so each one is added directly once its item
        // size is computed; a null list gives an empty one.
        var list = new List<DynamicScrollViewData>();
        if (teamList != null)
        {
            foreach (var team in teamList)
            {
                team.SetItemSize();
                list.Add(team);
            }
        }

        return list;
    }

    /// <summary>
    /// Parses the player list to the dynamic scroll Data list
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<TournamentPlayer> playerList)
    {
        // Each player is wrapped in a new TournamentPlayerData whose size is set before it goes to
        // the scroll view; a null list yields no rows.
        var list = new List<DynamicScrollViewData>();
        if (playerList != null)
        {
            foreach (var player in playerList)
            {
                var playerData = new TournamentPlayerData();
                playerData.playerData = player;
                playerData.SetItemSize();
                list.Add(playerData);
            }
        }

        return list;
    }
}
