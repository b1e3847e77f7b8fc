/*
 * Holds one pairing row for a dynamic scroll list of tournament pairings, along with the
 * tournament context the row view reads. Assigning pairingItem also records whether the signed-in
 * player sits on either team. HasSearchMatch filters rows against a search string, and SetItemSize
 * picks the row height from the tournament's game type.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;

public class PairingLinkData : Mosframe.DynamicScrollViewData
{
    /// <summary>
    /// SetItemSize uses these row heights: game type 1 gets the small panel and every other type
    /// gets the big one.
    /// </summary>
    public const int SMALL_PANEL_HEIGHT = 250;
    public const int BIG_PANEL_HEIGHT = 330;

    private PairingItem _pairingItem;
    public TournamentPairing myParent { get; set; }
    public TournamentItem tournamentItem { get; set; }
    public TournamentInfo tournamentInfo { get; set; }
    public int currentRound { get; set; }
    public bool showRoundNo { get; set; }
    public Dictionary<string, DateTime> categoryRoundStartTimeList { get; set; }
    public bool isCurrentRound { get; set; }
    public bool isVideoWatch { get; set; }
    public MessageDataConstants.ArbiterCallType arbiterCallType { get; set; }
    public CommonUtils.GenericCallbackWithData OnHistoryClickCallback { get; set; }
    public bool showCategory { get; set; }

    public bool amIPartOfTheGame { get; private set; }

    /// <summary>
    /// The setter scans team A, then team B only if team A had no match, comparing each playerId
    /// with PlayerInfo.Instance.playerId. amIPartOfTheGame is recomputed on every assignment and
    /// stays false when neither team holds the player.
    /// </summary>
    public PairingItem pairingItem
    {
        get
        {
            return _pairingItem;
        }
        set
        {
            _pairingItem = value;
            amIPartOfTheGame = false;
            for (int i = 0; i < value.teamAPlayers.Count; ++i)
            {
                if (value.teamAPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    amIPartOfTheGame = true;
                    break;
                }
            }
            if (!amIPartOfTheGame)
            {
                for (int i = 0; i < value.teamBPlayers.Count; ++i)
                {
                    if (value.teamBPlayers[i].playerId == PlayerInfo.Instance.playerId)
                    {
                        amIPartOfTheGame = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null or empty search matches every row. Otherwise a row matches if the text contains
    /// "time" and requestedPlayer is positive, or if the table number's digits contain the text
    /// ("1" matches tables 1, 10 and 21). It also matches if any lowercased player name contains
    /// the text. Names are lowercased here but the search text is used as given.
    /// </summary>
    public bool HasSearchMatch(string searchString)
    {
        if (searchString == null || searchString.Length <= 0)
        {
            return true;
        }
        if (searchString.ToLower().Contains("time") && pairingItem.requestedPlayer > 0)
        {
            return true;
        }

        bool matchFound = _pairingItem.tableNumber.ToString().Contains(searchString);
        if (!matchFound && (_pairingItem.teamAPlayers != null))
        {
            foreach (TournamentPlayer player in _pairingItem.teamAPlayers)
            {
                if (player.name.ToLower().Contains(searchString))
                {
                    matchFound = true; break;
                }
            }
        }
        if (!matchFound && (_pairingItem.teamBPlayers != null))
        {
            foreach (TournamentPlayer player in _pairingItem.teamBPlayers)
            {
                if (player.name.ToLower().Contains(searchString))
                {
                    matchFound = true; break;
                }
            }
        }

        return matchFound;
    }

    public override void SetItemSize()
    {
        itemSize = tournamentItem.template.gameType == 1 ? SMALL_PANEL_HEIGHT : BIG_PANEL_HEIGHT;
    }
}
