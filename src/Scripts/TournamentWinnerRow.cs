/*
 * Fills and lays out one row of a tournament winners list, either as a plain header label or as a
 * prize entry showing position, player name, points over total rounds, profile picture and prize
 * icons. SetData stores the player and tournament ID, which OnViewProfile later sends with a
 * profile request, and ClearData drops the player and hides the row. Search filtering exists at
 * two levels: a row toggles its own visibility, while TournamentWinnerRowData holds one row's
 * SetData arguments plus flags and reports whether its entry matches. The local player's row gets
 * a background and inverted text colours.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;

public class TournamentWinnerRow : MonoBehaviour {
    [SerializeField]
    private GameObject myRowBG;
    // - Positional
    [SerializeField]
    private Text prizePosition;
    [SerializeField]
    private Text cashPrize;
    [SerializeField]
    private Transform trophyHolder;
    // - Left Side
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text pointsGained;
    [SerializeField]
    private Image profilePic;

    [SerializeField]
    private Image trophyPrize;
    [SerializeField]
    private Image chipIcon;
    [SerializeField]
    private Image giftBox;

    [SerializeField]
    private Outline positionOutline, cashOutline, playerNameOutline, pointsOutline;
    [SerializeField]
    private Shadow positionShadow, cashShadow, playerNameShadow, pointsShadow;

    private TournamentPlayer player;
    private long tournamentID;

    public void SetData(string headerName) {
        gameObject.SetActive(true);
        playerName.text = headerName;
    }

    public void SetData(PrizeItem prizeItem, TournamentItem tournamentItem, bool showTrophy, bool showPrize, int boardNo = 0) {
        gameObject.SetActive(true);
        player = prizeItem.player;
        tournamentID = tournamentItem.tID;
        // These hold the on-screen widths of the chip, trophy and gift box for the layout below;
        // the chip is hidden in both branches, so x1 stays 0 and the chip takes no space.
        float x1 = 0, x2 = 0, x3 = 0;

        #region [ chip with cash prize]
        if (showPrize && prizeItem.cashPrize > 0) {
            chipIcon.gameObject.SetActive(false);
            x1 = 0;

            // The " + " suffix joins the cash amount to the trophy or gift icons that follow it.
            cashPrize.text = Utilities.GetRupeeDisplay(prizeItem.cashPrize, true) + (prizeItem.trophy || (prizeItem.goodiesName != null && prizeItem.goodiesName.Length > 0) ? " + " : "");
        }
        else {
            chipIcon.gameObject.SetActive(false);
            cashPrize.text = "";
        }
        #endregion
        // A positive boardNo replaces the prize position, so boardNo 0 with position 5 shows "5",
        // and boardNo 2 shows "2".
        prizePosition.text = (boardNo > 0 ? boardNo : prizeItem.position).ToString() ?? "";
        playerName.text = player.name;

        // get the number of rounds for the tournament.
        int totalMatches = tournamentItem.totalCategoryRounds [0];
        TournamentInfo tournamentInfo = BaseController.Instance.GetTournamentInfo(tournamentItem.tID);
        if (tournamentInfo != null) {
            int count = tournamentInfo.categoryList.Count;
            for (int i = 0; i < count; i++) {
                if (tournamentInfo.categoryList [i].categoryName.Equals(prizeItem.player.categoryName.categoryName)) {
                    totalMatches = tournamentItem.totalCategoryRounds [i];
                    break;
                }
            }
        }
        pointsGained.text = "Points : " + player.points.ToString() + " / " + totalMatches.ToString();

        if (profilePic != null) {
            ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, profilePic);
        }
        if (showTrophy && trophyHolder != null) {
            PrefabHandler.Instance.getNewPrefab<ShiningTrophy>(trophyHolder, true);
        }
        if (prizeItem.trophy) {
            // Multiplying by localScale gives the scaled width that the layout below uses.
            x2 = trophyPrize.rectTransform.rect.width * trophyPrize.transform.localScale.x;
            trophyPrize.gameObject.SetActive(true);
        }
        else {
            trophyPrize.gameObject.SetActive(false);
        }
        if (prizeItem.goodiesName != null && prizeItem.goodiesName.Trim().Length > 0) {
            x3 = giftBox.rectTransform.rect.width * giftBox.transform.localScale.x;
            giftBox.gameObject.SetActive(true);
        }
        else {
            giftBox.gameObject.SetActive(false);
        }
        int xGap = 10;
        float xPos = 0;

        // Rows below third place are laid out right to left from x = 0, each item centred half its
        // width left of the running edge. For example, with x3 = 40 and x2 = 30, the gift box sits
        // at -20, the trophy at -55, and the cash text centres at -70 minus half its preferred
        // width.
        if (prizeItem.position > 3) {
            //show chip on left side
            ViewUtils.SetXPos(giftBox.transform, xPos - x3 * 0.5f);
            xPos -= x3;
            ViewUtils.SetXPos(trophyPrize.transform, xPos - x2 * 0.5f);
            xPos -= x2;
            ViewUtils.SetXPos(cashPrize.transform, xPos - cashPrize.preferredWidth * 0.5f);
            xPos -= (cashPrize.preferredWidth + xGap);
            ViewUtils.SetXPos(chipIcon.transform, xPos - x1 * 0.5f);

        }
        else {
            // The top three start at the left edge of the chip's parent and run left to right:
            // chip, a 10-unit gap, cash text, trophy, gift box.
            xPos = -((RectTransform)chipIcon.transform.parent.transform).sizeDelta.x * 0.5f;
            ViewUtils.SetXPos(chipIcon.transform, xPos + x1 * 0.5f);
            xPos += x1 + xGap;
            ViewUtils.SetXPos(cashPrize.transform, xPos + cashPrize.preferredWidth * 0.5f);
            xPos += cashPrize.preferredWidth;

            ViewUtils.SetXPos(trophyPrize.transform, xPos + x2 * 0.5f);
            xPos += x2;

            ViewUtils.SetXPos(giftBox.transform, xPos + x3 * 0.5f);
        }
        #region [highlight the row refering to me]
        // Highlighting is applied only when a background object is assigned, and the text colour
        // is flipped so it stays readable against that background.
        if (myRowBG != null) {
            Color clr, outlineColor;
            if (player.playerId == PlayerInfo.Instance.playerId) {
                myRowBG.SetActive(true);
                clr = Color.black;
                outlineColor = Color.white;
            }
            else {
                myRowBG.SetActive(false);
                clr = Color.white;
                outlineColor = Color.black;
            }
            // Both outline colours are drawn at 30% opacity.
            outlineColor.a = 0.3f;
            prizePosition.color = clr;
            cashPrize.color = clr;
            playerName.color = clr;
            pointsGained.color = clr;
            if (positionShadow != null) {
                positionOutline.effectColor = outlineColor;
                cashOutline.effectColor = outlineColor;
                playerNameOutline.effectColor = outlineColor;
                pointsOutline.effectColor = outlineColor;

                positionShadow.effectColor = outlineColor;
                cashShadow.effectColor = outlineColor;
                playerNameShadow.effectColor = outlineColor;
                pointsShadow.effectColor = outlineColor;
            }
        }
        #endregion
    }

    #region [trophy on click]
    /// <summary>
    /// Header rows never set player, so a row that has only been cleared or given a header ignores
    /// the click.
    /// </summary>
    public void OnViewProfile() {
        if (player != null) {
            AudioObject.Instance.PlayButtonClick();
            BaseController.Instance.SendTournamentProfileRequest(player.playerId, tournamentID);
        }
    }
    #endregion

    /// <summary>
    /// A row with no player is hidden on any search, even an empty one. Otherwise an empty string
    /// shows it, because Contains("") is true.
    /// </summary>
    public void OnSearchInput(string searchString) {
        gameObject.SetActive(player != null && (player.name.ToLower().Contains(searchString) ||
        player.points.ToString().ToLower().Contains(searchString) ||
        player.currentStanding.ToString().ToLower().Contains(searchString)));
    }

    public void ClearData() {
        player = null;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Holds the arguments for one row, so a list of rows can be built and filtered before it is bound
/// to TournamentWinnerRow.SetData.
/// </summary>
public class TournamentWinnerRowData {
    public string headerName { get; set; } = "";

    public PrizeItem prizeItem { get; set; }

    public TournamentItem tournamentItem { get; set; }

    public bool showTrophy { get; set; }

    public bool showPrize { get; set; }

    public int boardNo { get; set; }

    public bool isTeam { get; set; }

    public bool isHeader { get; set; }

    public bool isLastItem { get; set; }

    public bool HasSearchMatch(string searchString) {
        // Unlike OnSearchInput, an empty search or an entry with no prize item, such as a header,
        // counts as a match.
        if (searchString == null || searchString.Length <= 0 || prizeItem == null) return true;

        TournamentPlayer player = prizeItem.player;
        if (player == null) return false;
        // Points and standing are compared as plain text, so searching "12" matches 112 points.
        return player.points.ToString().Contains(searchString) ||
        player.currentStanding.ToString().Contains(searchString) ||
        player.name.ToLower().Contains(searchString);
    }
}
