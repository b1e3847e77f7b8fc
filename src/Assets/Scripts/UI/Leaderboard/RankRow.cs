/*
 * Fills one leaderboard row in one of three ways: from a dynamic scroll view that recycles rows
 * (onUpdateItem), from a tournament player with an explicit rank, or from a lobby player with a
 * rating for one format and season. Both tournament paths go through showTournamentPlayerView. It
 * highlights the local player's row, writes rank, name and points, and picks a second line of
 * either excluded rounds or nonzero ratings. playerID and tournamentID are kept so OnViewProfile
 * can later request the right profile. HasData and ClearData treat an empty name text as an unused
 * row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mosframe;

public class RankRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField]
    private GameObject myRankBG;
    [SerializeField]
    private GameObject goldMedal;
    [SerializeField]
    private GameObject silverMedal;
    [SerializeField]
    private GameObject bronzeMedal;
    [SerializeField]
    private GameObject goldBar;
    [SerializeField]
    private GameObject silverBar;
    [SerializeField]
    private GameObject bronzeBar;
    [SerializeField]
    private Text rankText;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text ratingText;
    [SerializeField]
    private Text fideRatingText;
    [SerializeField]
    private GameObject streakIcon;
    [SerializeField]
    private Image profilePic;

    /// <summary>
    /// Compared with the local player's id to choose the highlight, and sent with the profile
    /// requests in OnViewProfile.
    /// </summary>
    private long playerID;
    /// <summary>
    /// Only the tournament paths set this. OnViewProfile sends a tournament profile request when it
    /// is above zero.
    /// </summary>
    private long tournamentID;
    /// <summary>
    /// Set only by onUpdateItem. When it is non-null it enables the excluded-rounds line and the
    /// click callback.
    /// </summary>
    private TournamentPlayerData playerData;
           
    /// <summary>
    /// index is not used, and the rank shown comes from currentStanding. data must be a
    /// TournamentPlayerData, otherwise the cast throws InvalidCastException.
    /// </summary>
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        playerData = (TournamentPlayerData)data;
        playerID = playerData.playerData.playerId;
        // The scroll data supplies only the player, so the tournament id is read from the shared
        // controller.
        tournamentID = BaseController.Instance.TournamentID;
        showTournamentPlayerView(playerData.playerData, playerData.playerData.currentStanding);
    }

    /// <summary>
    /// rank is 1-based, so rank - 1 orders the row under its parent; for example, rank 3 becomes
    /// child index 2.
    /// </summary>
    public void SetData(Messages.TournamentPlayer tournamentPlayer, long tournamentID, int rank)
    {
        gameObject.SetActive(true);
        transform.SetSiblingIndex(rank - 1);
        playerID = tournamentPlayer.playerId;
        this.tournamentID = tournamentID;
        showTournamentPlayerView(tournamentPlayer, rank);
    }

    private void showTournamentPlayerView(Messages.TournamentPlayer tournamentPlayer, int rank)
    {
        //set the my rank backgound for highlight of your rank
        Color myTextColor, myOutlineColor;
        // Only the local player's row gets the background, with black text and a white outline;
        // other rows get white text with a black outline.
        if (playerID == CommonLib.PlayerInfo.Instance.playerId)
        {
            myRankBG.SetActive(true);
            myTextColor = Color.black;
            myOutlineColor = Color.white;
        }
        else
        {
            myRankBG.SetActive(false);
            myTextColor = Color.white;
            myOutlineColor = Color.black;
        }
        // The same 30% alpha colour is applied to both the Outline and the Shadow effects of all
        // three texts.
        myOutlineColor.a = 0.3f;

        //set the text color and outline
        rankText.color = myTextColor;
        nameText.color = myTextColor;
        ratingText.color = myTextColor;
        rankText.GetComponent<Outline>().effectColor = myOutlineColor;
        nameText.GetComponent<Outline>().effectColor = myOutlineColor;
        ratingText.GetComponent<Outline>().effectColor = myOutlineColor;
        rankText.GetComponent<Shadow>().effectColor = myOutlineColor;
        nameText.GetComponent<Shadow>().effectColor = myOutlineColor;
        ratingText.GetComponent<Shadow>().effectColor = myOutlineColor;

        // For example, rank 7 is shown as "7.".
        rankText.text = rank.ToString() + ".";
        nameText.text = tournamentPlayer.name;
        ratingText.text = tournamentPlayer.points.ToString() ?? "";
        // Row variants without a streak icon leave this field unassigned, and the null check lets
        // them still render.
        if(streakIcon!=null) streakIcon.SetActive(tournamentPlayer.isStreak);

        RectTransform nameParentRect = nameText.transform as RectTransform;
        string extraInfo = "";
        // Excluded rounds replace the ratings line only when the scroll data asks for them; direct
        // SetData calls always take the ratings branch.
        if (playerData != null && playerData.showExcludeRounds)
        {
            if (playerData.playerData.excludedRounds != null && playerData.playerData.excludedRounds.Count > 0)
            {
                extraInfo = "Excluded : ";
                foreach (int i in playerData.playerData.excludedRounds)
                {
                    extraInfo += i.ToString() + ", ";
                }
                // Drops the trailing ", "; for example, rounds 2 and 5 give "Excluded : 2, 5".
                extraInfo = extraInfo.Substring(0, extraInfo.Length - 2);
            }
        }
        else
        {
            //set fidepoints
            string[] fidePrefixList = { "Std: ", "Rpd: ", "Blz: " };
            // Entry i is paired with the i-th prefix, and ratings of zero or below are skipped.
            for (int i = 0; i < tournamentPlayer.fide.Count; i++)
            {
                int point = tournamentPlayer.fide[i];
                if (point > 0)
                {
                    extraInfo += fidePrefixList[i] + point.ToString() + ",  ";
                }
            }
            if (extraInfo.Length > 0)
            {
                // Drops the trailing comma and two spaces; for example, ratings [1800, 0, 1650]
                // give "Std: 1800,  Blz: 1650".
                extraInfo = extraInfo.Substring(0, extraInfo.Length - 3);
            }
        }
        // With a second line, the name moves up to y = 15 to make room; otherwise it goes back to
        // y = 0.
        if (extraInfo.Length > 0)
        {
            fideRatingText.text = "( " + extraInfo + " )";
            nameParentRect.anchoredPosition = new Vector2(nameParentRect.anchoredPosition.x, 15);
        }
        else
        {
            fideRatingText.text = "";
            nameParentRect.anchoredPosition = new Vector2(nameParentRect.anchoredPosition.x, 0);
        }

        //show profile pic
        ImageHandler.Instance.DownloadProfilePic(tournamentPlayer.playerId, tournamentPlayer.fbId, tournamentPlayer.profilePicType, profilePic, false, true);
    }

    /// <summary>
    /// The medal bars and medals are handled only for ranks below 4, and only on prefabs where
    /// goldBar is assigned. The rating is read at index format from either the current-season list
    /// or the all-time list.
    /// </summary>
    public void SetData(Messages.LobbyPlayer playerData, int format , bool isCurrentSeason , int rank)
    {
        gameObject.SetActive(true);
        transform.SetSiblingIndex(rank - 1);
        playerID = playerData.playerId;

        // All six are hidden first so that a recycled row keeps no earlier medal. Any rank below 4
        // other than 1 or 2, including 0, takes the bronze branch.
        if (rank < 4 && goldBar != null)
        {
            goldBar.SetActive(false);
            goldMedal.SetActive(false);
            silverBar.SetActive(false);
            silverMedal.SetActive(false);
            bronzeBar.SetActive(false);
            bronzeMedal.SetActive(false);
            if (rank == 1)
            {
                Debug.Log("GOLD");
                goldBar.SetActive(true);
                goldMedal.SetActive(true);
            }
            else if (rank == 2)
            {
                Debug.Log("SILVER");
                silverBar.SetActive(true);
                silverMedal.SetActive(true);
            }
            else
            {
                Debug.Log("BRONZE");
                bronzeBar.SetActive(true);
                bronzeMedal.SetActive(true);
            }
        }


        rankText.text = rank.ToString() + ".";
        nameText.text = playerData.name;
        // For example, a rating of 1500 is shown as "(1500)".
        ratingText.text = ("(" + (isCurrentSeason ? playerData.currentSeasonRatingList[format] : playerData.allTimeRatingList[format]) + ")");

        //show profile pic
        ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic, false, true);
    }

    /// <summary>
    /// The scroll data's click callback takes precedence. Without it, a tournament profile is
    /// requested when tournamentID is positive, and a general profile otherwise.
    /// </summary>
    public void OnViewProfile()
    {
        AudioObject.Instance.PlayButtonClick();
        if (this.playerData != null && this.playerData.clickCallback != null)
        {
            this.playerData.clickCallback(this.playerData);
        }
        else
        {
            if (tournamentID > 0)
            {
                BaseController.Instance.SendTournamentProfileRequest(playerID, tournamentID);
            }
            else
            {
                BaseController.Instance.SendViewProfileRequest(playerID, false);
            }
        }
    }

    public string PlayerName
    {
        get { return nameText.text; }
    }
    /// <summary>
    /// A row counts as filled while its name text is non-empty. ClearData empties the name and
    /// hides the row to mark it unused.
    /// </summary>
    public bool HasData
    {
        get { return nameText.text.Length > 0; }
    }
    public void ClearData()
    {
        gameObject.SetActive(false);
        nameText.text = "";
    }
}
