/*
 * Shows the waiting screen for a created game while players join. SetData resets the view, stores
 * the game details, shows the matching game type icon and the number of player slots per side,
 * fills in team names from locally stored chat groups, and picks a watermark by institution.
 * GotPlayers later fills the visible slots with joined players. The owner sees a cancel button and
 * everyone else a withdraw button, and both act on the stored game link id. hidePopup(long) closes
 * the popup only for the game it is showing.
 */
using Messages;
using System;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSearchPopup : BasePopup
{
    [SerializeField] GameObject academyWaterMark;
    [SerializeField] GameObject globeWaterMark;
    [SerializeField] GameObject oneVsOneIcon;
    [SerializeField] GameObject oneVsTeamIcon;
    [SerializeField] GameObject teamVsTeamIcon;
    [SerializeField] Text team1Text;
    [SerializeField] Text team2Text;
    /// <summary>
    /// Slot lists for the two sides. Their length sets the most players either side can show,
    /// whatever the game type asks for.
    /// </summary>
    [SerializeField] List<SearchPlayerProfile> teamAList;
    [SerializeField] List<SearchPlayerProfile> teamBList;
    [SerializeField] Button cancelButton;
    [SerializeField] Button withdrawButton;

    int gameType;
    long gameLinkId;
    List<long> groupIdList;
    bool amITheOwner;
    int subVariation;
    long durationInMilli;

    public void SetData(int gameType, long gameLinkId, List<long> groupIdList, int institutionId, bool amITheOwner, int subvariation, long duration)
    {
        // Runs first so a reused popup drops the icons, names and players from its previous game.
        clearAll();
        this.gameType = gameType;
        this.gameLinkId = gameLinkId;
        this.groupIdList = groupIdList;
        this.amITheOwner = amITheOwner;
        this.subVariation = subvariation;
        this.durationInMilli = duration;
        showGroupNames();

        switch ((MessageDataConstants.GameType)this.gameType)
        {
            case MessageDataConstants.GameType.OneVsOne:
                oneVsOneIcon.SetActive(true);
                // Slots per side by type: one vs one 1 and 1, one vs team 1 and 4, team vs team 4
                // and 4, team vs one 4 and 1.
                addProfiles(1, teamAList.Count, teamAList);
                addProfiles(1, teamBList.Count, teamBList);
                break;

            case MessageDataConstants.GameType.OneVsTeam:
                oneVsTeamIcon.SetActive(true);
                // One vs team and team vs one share one icon. The sign of its x scale mirrors it:
                // positive for one vs team, negative for team vs one. Example: a scale of -1 left
                // from a team vs one game is flipped back to 1.
                Vector2 scale = oneVsTeamIcon.transform.localScale;
                scale.x = scale.x > 0 ? scale.x : -scale.x;
                oneVsTeamIcon.transform.localScale = scale;
                addProfiles(1, teamAList.Count, teamAList);
                addProfiles(4, teamBList.Count, teamBList);
                break;

            case MessageDataConstants.GameType.TeamVsTeam:
                teamVsTeamIcon.SetActive(true);
                addProfiles(4, teamAList.Count, teamAList);
                addProfiles(4, teamBList.Count, teamBList);
                break;

            case MessageDataConstants.GameType.TeamVsOne:
                oneVsTeamIcon.SetActive(true);
                Vector2 scaleR = oneVsTeamIcon.transform.localScale;
                scaleR.x = scaleR.x < 0 ? scaleR.x : -scaleR.x;
                oneVsTeamIcon.transform.localScale = scaleR;
                addProfiles(4, teamAList.Count, teamAList);
                addProfiles(1, teamBList.Count, teamBList);
                break;
        }

        // A game in the user's own institution shows the academy watermark, and any other shows
        // the globe watermark.
        if (institutionId == GlobalData.Instance.CurrentInstitutionID)
        {
            academyWaterMark.SetActive(true);
        }
        else
        {
            globeWaterMark.SetActive(true);
        }

        // Exactly one of cancel or withdraw is visible, based on ownership.
        cancelButton.gameObject.SetActive(this.amITheOwner);
        withdrawButton.gameObject.SetActive(!this.amITheOwner);
    }

    void showGroupNames()
    {
        if (groupIdList != null && groupIdList.Count > 0)
        {
            ChatGroup group1 = SQLConnection.Instance.GetChatGroup(groupIdList[0]);
            // For one vs one with a one-to-one group, the opponent's profile goes into the first
            // team B slot, found by skipping the local player. This reads the first two members,
            // so the group must have at least two.
            if ((MessageDataConstants.GameType)gameType == MessageDataConstants.GameType.OneVsOne)
            {
                if (group1.isSingleUser)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (group1.membersList[i].playerId != PlayerInfo.Instance.playerId)
                        {
                            teamBList[0].SetPlayer(group1.membersList[i], false);
                        }
                    }
                }
                else
                {
                    team2Text.text = group1.groupName;
                }
            }
            else
            {
                // With two groups, the names go to both teams. With one group, only the opposing
                // team is named and team 1 text stays empty.
                if (groupIdList.Count > 1)
                {
                    ChatGroup group2 = SQLConnection.Instance.GetChatGroup(groupIdList[1]);
                    team1Text.text = group1.groupName;
                    team2Text.text = group2.groupName;
                }
                else
                {
                    team2Text.text = group1.groupName;
                }
            }
        }
    }

    public void hidePopup(long gameLinkId)
    {
        // Close requests for other games are ignored, because a different game may be using this
        // popup.
        if (gameLinkId == this.gameLinkId)
        {
            this.hidePopup();
        }
    }

    public void GotPlayers(List<BasePlayer> teamAPlayers, List<BasePlayer> teamBPlayers)
    {
        int teamLimit = teamAPlayers.Count;
        int listTotal = teamAList.Count;
        for (int i = 0; i < listTotal; i++)
        {
            // Players are placed by index. Players beyond the slot count are dropped, and leftover
            // slots are cleared.
            if (i < teamLimit)
            {
                teamAList[i].SetPlayer(teamAPlayers[i], true);
            }
            else
            {
                // Empty slots are cleared with true in every game type except one vs one.
                teamAList[i].ClearPlayer(this.gameType != (int)MessageDataConstants.GameType.OneVsOne);
            }
        }

        teamLimit = teamBPlayers.Count;
        listTotal = teamBList.Count;
        for (int i = 0; i < listTotal; i++)
        {
            if (i < teamLimit)
            {
                teamBList[i].SetPlayer(teamBPlayers[i], true);
            }
            else
            {
                teamBList[i].ClearPlayer(this.gameType != (int)MessageDataConstants.GameType.OneVsOne);
            }
        }
    }

    public void OnCancelButton()
    {
        AudioObject.Instance.PlayButtonClick();
        string nameOfClickingObject = "OpponentsSearchPopup";
        // Passes the stored game details, a fixed 0 and this popup's name to the shared cancel
        // handler.
        BaseController.Instance.OnCancelClick(gameLinkId, subVariation, gameType, 0, durationInMilli, nameOfClickingObject);
    }

    public void OnWithdrawButton()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnWithdrawClick(gameLinkId);
    }

    void addProfiles(int count, int totalProfiles, List<SearchPlayerProfile> playerProfileList)
    {
        for (int i = 0; i < totalProfiles; i++)
        {
            // Shows the first count slots and hides the rest. Example: count 4 with 5 slots shows
            // slots 0 to 3. If the list has fewer slots than count, all of them show.
            playerProfileList[i].gameObject.SetActive(i < count);
        }
    }

    void clearAll()
    {
        oneVsOneIcon.SetActive(false);
        oneVsTeamIcon.SetActive(false);
        teamVsTeamIcon.SetActive(false);
        team1Text.text = "";
        team2Text.text = "";
        int teamALimit = teamAList.Count;
        int teamBLimit = teamBList.Count;
        for (int i = 0; i < teamALimit; i++)
        {
            teamAList[i].ClearPlayer(true);
        }
        for (int i = 0; i < teamBLimit; i++)
        {
            teamBList[i].ClearPlayer(true);
        }
    }
}
