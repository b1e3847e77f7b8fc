/*
 * Extends the end-of-game popup with the opposing side. After the base fills the local team, it
 * fills opponentProfileList or, in a game against the computer, hands the level to computerView
 * and hides the opponent rows. It then picks one of three draw icons from gameStatus. For
 * spectators of any other status, it repositions the team layers and shows the winner and loser
 * labels. Like the base, it reads the PlayerList stored in GlobalData and writes the updated
 * ratings back into its entries.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DrawPopup : BaseGameEndPopup
{
    [SerializeField] private List<BasePlayerView> opponentProfileList;
    [SerializeField] private Transform myTeamLayer;
    [SerializeField] private Transform opponentsTeamLayer;
    [SerializeField] private GameObject drawIcon;
    [SerializeField] private GameObject draw1Icon;
    [SerializeField] private GameObject draw0Icon;
    [SerializeField] private GameObject winnerText;
    [SerializeField] private GameObject loserText;
    [SerializeField] private ComputerViewGame computerView;
    
    //Fields View For Opponent Details
    [SerializeField] protected TMP_Text opponentRanking;
    [SerializeField] protected TMP_Text opponentRankingChange;
    [SerializeField] protected TMP_Text opponentPoints;
    [SerializeField] protected TMP_Text opponentPointsChange;
    [SerializeField] protected GameObject OpponentRedArrow;
    [SerializeField] protected GameObject OpponentGreenArrow;
    
    protected override void setPlayerData(GameEnd gameEndMessage, bool didIWin)
    {
        base.setPlayerData(gameEndMessage, didIWin);
        PlayerList plstr = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();

        List<PlayerGame> opponentList = null;

        // The opponent is the white team when MyTeamID differs from whiteTeamId, the mirror of the
        // base choice, so each team is filled once.
        if (GameTableController.Instance.MyTeamID != plstr.whiteTeamId)
        {
            opponentList = plstr.whiteTeamPlayers;
        }
        else
        {
            opponentList = plstr.blackTeamPlayers;
        }
        
        // Swapped relative to the base: the opponent gets loserTeamRating when the local team won
        // and winnerTeamRating otherwise.
        int newScore = didIWin ? gameEndMessage.loserTeamRating : gameEndMessage.winnerTeamRating;

        int currentPlayerCount = opponentList.Count;
        int opponentViewCount = opponentProfileList.Count;
        
        // A positive ComputerLevel takes this branch. computerView keeps its current visibility
        // and is only given the level.
        if (GameTableController.Instance.ComputerLevel > 0)
        {
            computerView.ComputerLevel = GameTableController.Instance.ComputerLevel;
            
            for (int i = 0; i < opponentViewCount; i++)
            {
                opponentProfileList[i].gameObject.SetActive(false);
            }
        }
        else
        {   
            computerView.gameObject.SetActive(false);
            OpponentRedArrow.SetActive(false);
            OpponentGreenArrow.SetActive(false);
            opponentRanking.gameObject.SetActive(false);
            opponentRankingChange.gameObject.SetActive(false);
            opponentPoints.gameObject.SetActive(false);
            opponentPointsChange.gameObject.SetActive(false);
            
            for (int i = 0; i < opponentViewCount; i++)
            {
                if (i < currentPlayerCount)
                {
                    // Same labelling as the base: an old rating of 1500 with newScore 12 shows
                    // "(1500 + 12)" and stores 1512.
                    int oldRating = opponentList[i].rating;
                    int newRating = oldRating + newScore; 
                    string ratingChang = newScore < 0 ? "-" : "+";
                    opponentList[i].rating = newRating;
                    opponentProfileList[i].SetPlayerData((BasePlayer) opponentList[i], "(" + oldRating + " " + ratingChang+ " " + Mathf.Abs(newScore) + ")",true);
                    opponentProfileList[i].gameObject.SetActive(true);
                }
                else
                {
                    opponentProfileList[i].gameObject.SetActive(false);
                }
            }    
        }
        
        
        // All draw icons are cleared first, so only the one chosen below, if any, is visible.
        drawIcon.SetActive(false);
        draw0Icon.SetActive(false);
        draw1Icon.SetActive(false);
        if (gameEndMessage.gameStatus == 7)
        {
            draw0Icon.SetActive(true);
        }
        else if (gameEndMessage.gameStatus == 4)
        {
            // A null tournament info or a resultScoreType of 0 selects drawIcon; any other score
            // type selects draw1Icon.
            TournamentInfo ti = BaseController.Instance.GetTournamentInfo(0L);
            if (ti == null || ti.resultScoreType == 0)
            {
                drawIcon.SetActive(true);
            }
            else
            {
                draw1Icon.SetActive(true);
            }
        }
        else if (GameTableController.Instance.IsSpectator)
        {
            // Uses fixed y offsets for the spectator layout. When didIWin is false the labels swap
            // sides, moving the winner label to -300 and the loser label to 300.
            ViewUtils.SetYPos(myTeamLayer, 155);
            ViewUtils.SetYPos(opponentsTeamLayer, -125);

            drawIcon.SetActive(false);
            winnerText.SetActive(true);
            loserText.SetActive(true);

            if (!didIWin)
            {
                ViewUtils.SetYPos(winnerText.transform, -300);
                ViewUtils.SetYPos(loserText.transform, 300);
            }
        }
    }
}
