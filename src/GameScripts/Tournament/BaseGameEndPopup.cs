/*
 * Shows the end-of-game popup for a finished match. It fills one row per player of the local team
 * with that player's rating change and writes a result line such as "Won by Checkmate". It also
 * offers buttons to go back, create a war or return to the lobby. SetData is the entry point: it
 * decides whether the local team won, then runs setPlayerData and setWinTypeText, which subclasses
 * may extend. Player data comes from the PlayerList stored in GlobalData, and the team and
 * spectator flags come from GameTableController.Instance.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BaseGameEndPopup : BasePopup
{
    [SerializeField] protected List<BasePlayerView> winnerProfileList;
    [SerializeField] protected Text winTypeText;

    [SerializeField] private GameObject createWarLayer;
    [SerializeField] private GameObject noCreateWarLayer;
    
    // View For Player Details
    [SerializeField] protected TMP_Text playerRanking;
    [SerializeField] protected TMP_Text rankingChange;
    [SerializeField] protected TMP_Text playerPoints;
    [SerializeField] protected TMP_Text playerPointsChange;
    [SerializeField] protected GameObject redArrow;
    [SerializeField] protected GameObject greenArrow;

    /// <summary>
    /// The create-war choice is hidden for tournaments and spectators. When the active controller
    /// is not a GameTableController, neither layer is touched here and both keep their scene state.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        if (BaseController.Instance is GameTableController)
        {
            bool isNoCreateWar = GameTableController.Instance.IsTournament || GameTableController.Instance.IsSpectator;

            createWarLayer.SetActive(!isNoCreateWar);
            noCreateWarLayer.SetActive(isNoCreateWar);
        }
    }

    public void OnBackButtonClick()
    {
        hidePopup();
    }

    public void OnCreateWarClick()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("OpenCreateWar", true);
        Scene0Controller.SwitchScene(3, dict);
    }

    /// <summary>
    /// Builds a successful LobbyResponse locally and passes it to the table controller's handler,
    /// so leaving reuses the controller's handling of a lobby reply.
    /// </summary>
    public void OnToLobbyClick()
    {
        LobbyResponse lr = new LobbyResponse();
        lr.success = true;

        GameTableController.Instance.OnLobbyResponse(lr);
    }

    public override void hidePopup()
    {
        OpenClosePoint = null;
        base.hidePopup();
    }

    /// <summary>
    /// didIWin is true only when winnerId equals MyTeamID. Both steps below use it: one to pick the
    /// rating field, the other to pick the wording.
    /// </summary>
    public void SetData(GameEnd gameEndMessage)
    {
        bool isIWin = gameEndMessage.winnerId == GameTableController.Instance.MyTeamID;
        
        setPlayerData(gameEndMessage, isIWin);
        
        setWinTypeText(gameEndMessage, isIWin);
    }

    /// <summary>
    /// Fills winnerProfileList from the local team's players. winnerList holds the team chosen by
    /// comparing MyTeamID with whiteTeamId, so it is the black team whenever the IDs differ. Rows
    /// past the team size are hidden, and players beyond the row count are not shown.
    /// </summary>
    protected virtual void setPlayerData(GameEnd gameEndMessage, bool didIWin)
    {
        PlayerList plstr = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();

        List<PlayerGame> winnerList = null;

        if (GameTableController.Instance.MyTeamID == plstr.whiteTeamId)
        {
            winnerList = plstr.whiteTeamPlayers;
        }
        else
        {
            winnerList = plstr.blackTeamPlayers;
        }
        
        // The detail texts and arrows start hidden, and nothing in this class turns them back on.
        redArrow.SetActive(false);
        greenArrow.SetActive(false);
        playerRanking.gameObject.SetActive(false);
        rankingChange.gameObject.SetActive(false);
        playerPoints.gameObject.SetActive(false);
        playerPointsChange.gameObject.SetActive(false);
        
        // newScore is a rating delta, not a total. It is winnerTeamRating when the local team won
        // and loserTeamRating otherwise, and the same delta is added to every player's rating.
        int newScore = didIWin ? gameEndMessage.winnerTeamRating : gameEndMessage.loserTeamRating; 
                
        int currentPlayerCount = winnerList.Count;
        for (int i = 0, count = winnerProfileList.Count; i < count; i++)
        {
            if (i < currentPlayerCount)
            {
                // Example: rating 1200 with newScore -8 gives the label "(1200 - 8)" and stores
                // 1192 in the PlayerGame entry. A delta of 0 shows "+ 0".
                int oldRating = winnerList[i].rating;
                int newRating = oldRating + newScore; 
                string ratingChang = newScore < 0 ? "-" : "+";
                winnerList[i].rating = newRating;
                winnerProfileList[i].SetPlayerData((BasePlayer) winnerList[i], "(" + oldRating + " " + ratingChang+ " " + Mathf.Abs(newScore) + ")",true);
                winnerProfileList[i].gameObject.SetActive(true);
            }
            else
            {
                winnerProfileList[i].gameObject.SetActive(false);
            }
        }

        
    }

    /// <summary>
    /// Builds the result line in two parts: a status word, then a " by ..." suffix from winType.
    /// Status 7 gives "Forfeit", status 4 keeps "Draw", and any other status gives "Won" or "Lost".
    /// For spectators that word is prefixed with "White " or "Black " according to Board.AmIWhite.
    /// Example: status 4 with Agreed yields "Draw by Agreement". A winType outside the listed cases
    /// adds no suffix.
    /// </summary>
    protected void setWinTypeText(GameEnd gameEndMessage, bool didIWin)
    {
        string winText = "Draw";
        if (gameEndMessage.gameStatus == 7)
        {
            winText = "Forfeit";
        }
        else if (gameEndMessage.gameStatus != 4)
        {
            winText = "";
            
            if (GameTableController.Instance.IsSpectator)
            {
                winText = (Board.Instance.AmIWhite ? "White" : "Black") + " ";
            }
            
            winText += didIWin ? "Won" : "Lost";
        }

        switch ((MessageDataConstants.WinType) gameEndMessage.winType)
        {
            case MessageDataConstants.WinType.Timeout:
                winText += " by Time";
                break;
            case MessageDataConstants.WinType.Agreed:
                winText += " by Agreement";
                break;
            case MessageDataConstants.WinType.Resign:
                winText += " by Resignation";
                break;
            case MessageDataConstants.WinType.Checkmate:
                winText += " by Checkmate";
                break;
            case MessageDataConstants.WinType.Stalemate:
                winText += " by Stalemate";
                break;
            case MessageDataConstants.WinType.InsufficientPiece:
                winText += " by Insufficient Pieces";
                break;
            case MessageDataConstants.WinType.ThreefoldRepetition:
                winText += " by Threefold Repetition";
                break;
            case MessageDataConstants.WinType.FiftyMoveRule:
                winText += " by 50 Move Rule";
                break;
            case MessageDataConstants.WinType.ArbiterCall:
                winText += " by Arbiter Call";
                break;
        }

        winTypeText.text = winText;
    }
}
