/*
 * Fills one team's entry in a dynamic scroll view. onUpdateItem sorts the item's players in place
 * by their order in the team's player id list, writes them into rank rows, sets the header texts
 * and then sizes itself in setMyHeight from the active rows. teamData is stored first because the
 * sort comparison reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Mosframe;
using Messages;
using TMPro;

public class TeamLeaderboard : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private GameObject myTeamBackground = null;
    [SerializeField] private TextMeshProUGUI teamNameText = null;
    [SerializeField] private TextMeshProUGUI scoreText = null;
    [SerializeField] private RectTransform listHolder = null;
    [SerializeField] private List<RankRow> rankList = null;
    [SerializeField] private UnityEngine.UI.VerticalLayoutGroup verticalLayout = null;
    TeamLeaderboardData teamData;

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        teamData = (TeamLeaderboardData)data;
        if (teamData.playersList != null) teamData.playersList.Sort(sortPlayers);
        myTeamBackground.SetActive(teamData.isMyTeam);
        teamData.searchString = teamData.searchString.ToLower();
        verticalLayout.spacing = 10.0f;
        int availableRowCount = rankList.Count;
        int playersCount = teamData.playersList != null ? teamData.playersList.Count : 0;
        // Rows filled in place number the smaller of the two counts; e.g. 3 rows and 5 players
        // fill 3 here, clone 2 below and clear none.
        int count = availableRowCount < playersCount ? availableRowCount : playersCount;
        for (int i = 0; i < count; ++i)
        {
            rankList[i].SetData(teamData.playersList[i], teamData.tournamentItem.tID, i + 1);
        }
        for (int i = availableRowCount; i < playersCount; ++i)
        {
            // Clones copy rankList[0] under the same parent, so the list needs at least one row;
            // new rows are appended and reused on later updates.
            RankRow newRow = Instantiate(rankList[0], rankList[0].transform.parent, false);
            newRow.SetData(teamData.playersList[i], teamData.tournamentItem.tID, i + 1);
            rankList.Add(newRow);
        }

        for (int i = playersCount; i < availableRowCount; ++i)
        {
            rankList[i].ClearData();
        }
        teamNameText.text = teamData.team.currentStanding.ToString() + ": " + teamData.team.teamName;
        scoreText.text = teamData.team.points.ToString()??"";
        listHolder.anchoredPosition = new Vector2(listHolder.anchoredPosition.x, -65.0f);
        setMyHeight();
    }

    int sortPlayers(TournamentPlayer player1, TournamentPlayer player2)
    {
        // A player id missing from team.players gives -1 and sorts before all listed players.
        int index1 = teamData.team.players.IndexOf(player1.playerId);
        int index2 = teamData.team.players.IndexOf(player2.playerId);
        return index1.CompareTo(index2);
    }

    private void setMyHeight()
    {
        int playerListHolderTop = 75;
        float totalPlayersHeight = 0;
        foreach(RankRow rankRow in rankList)
        {
            if(rankRow.gameObject.activeSelf)
            {
                // Each active row adds its height plus the spacing, and one spacing is removed
                // after; e.g. three 80-high rows give 3*90-10 = 260, so height 75+260 = 335.
                totalPlayersHeight += rankRow.transform.GetComponent<RectTransform>().rect.height + TeamLeaderboardData.VERTICAL_LAYOUT_SPACING;
            }
        }
        if(totalPlayersHeight > 0)
        {
            totalPlayersHeight -= TeamLeaderboardData.VERTICAL_LAYOUT_SPACING;
        }
        ViewUtils.SetHeight(transform, playerListHolderTop + totalPlayersHeight);
    }

    /// <summary>
    /// Clears every row; with disable false the item itself stays active.
    /// </summary>
    public void HideAll(bool disable = true)
    {
        foreach(RankRow rankRow in rankList)
        {
            rankRow.ClearData();
        }
        if(disable)
        {
            gameObject.SetActive(false);
        }
    }
}
