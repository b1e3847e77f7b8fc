/*
 * Shows a tournament's pairings for one category and round in a popup that hosts a
 * TournamentPairing list. Awake builds that list and hides the selectors. SetData then fixes the
 * category (once), the round list and the selected round, hands the pairings to the list, and
 * collects academy members found in the pairings for game download. The round selector requests
 * fresh pairings for every category at the chosen round, while the category selector only rebuilds
 * the round list and refreshes the existing view. roundText and categoryText double as state,
 * since later steps parse or match their contents.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;
using System;
using System.Collections.Generic;

public class PairingPopup : BasePopup
{
    [SerializeField] private Text tournamentName = null;
    [SerializeField] private Text roundText = null;
    [SerializeField] private Transform pairingHolder = null;
    [SerializeField] private Transform roundButton = null;
    [SerializeField] private Transform categoryButton = null;
    [SerializeField] private Text categoryText = null;
    [SerializeField] private GameObject downloadButton = null;
    [SerializeField] private GameObject exportResultsButton = null;

    private TournamentPairing tournamentPairing;
    private TournamentItem tournamentItem;
    private TournamentInfo tournamentInfo;
    private PairingListResponse pairingList;
    private const string ROUND_PREFIX = "Round - ";
    private List<string> roundList = new List<string>();
    private List<long> myStudentsList = new List<long>();
    private List<TournamentTeam> teamList;
    private int selectedRound;

    protected override void Awake()
    {
        // Popup height is the full screen height less the top and bottom padding, and it is set
        // before base.Awake runs.
        popupSize.y = GameConstants.TOTAL_SCREEN_HEIGHT - paddingTop - paddingBottom;
        base.Awake();
        roundButton.gameObject.SetActive(false);
        categoryButton.gameObject.SetActive(false);
        categoryText.text = "";
        roundList.Clear();

        tournamentPairing = PrefabHandler.Instance.getNewPrefab<TournamentPairing>(pairingHolder, true);
        tournamentPairing.SetSizeAndPosition(270.0f, 20.0f, 1.0f, false, 710.0f, true);

        // Download is on at first only for institution ID 1; checkTeamPlayers can turn it on later
        // for other institutions.
        downloadButton.SetActive(GlobalData.Instance.CurrentInstitutionID == 1);
    }

    public void SetData(PairingListResponse pairingList, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<TournamentTeam> teamList)
    {
        this.teamList = teamList;
        this.pairingList = pairingList;
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        // The category is chosen only while categoryText is empty, so repeated SetData calls keep
        // the current category. A stored category ID for this tournament takes priority. If that
        // ID matches no category, the text stays empty and the round list is left as it was.
        // Without a stored entry, the first category and the first currentCategoryRound entry are
        // used.
        if (categoryText.text.Length == 0)
        {
            if (LocalStorageUtils.hasEntry("TournamentCategory" + tournamentInfo.tID.ToString()))
            {
                int categoryId = LocalStorageUtils.getIntValue("TournamentCategory" + tournamentInfo.tID.ToString());
                foreach (TournamentCategory category in this.tournamentInfo.categoryList)
                {
                    if (categoryId == category.categoryID)
                    {
                        categoryText.text = category.categoryName;
                        setupRoundList(category.currentRound);
                        break;
                    }
                }
            }
            else
            {
                categoryText.text = tournamentInfo.categoryList[0].categoryName;
                setupRoundList(tournamentItem.currentCategoryRound[0]);
            }
        }
        // With several categories the two selectors sit side by side at x 150 and -150. With one
        // category the round selector is centred and the category selector is hidden.
        if (tournamentInfo.categoryList.Count > 1)
        {
            categoryButton.gameObject.SetActive(true);
            ViewUtils.SetXPos(categoryButton, 150.0f);
            ViewUtils.SetXPos(roundButton, -150.0f);
        }
        else
        {
            categoryButton.gameObject.SetActive(false);
            ViewUtils.SetXPos(roundButton, 0.0f);
        }
        roundButton.gameObject.SetActive(true);
        // selectedRound and roundText come from the response entry whose category name equals the
        // displayed one. If none matches, both keep their previous values.
        if (this.pairingList.categoryList != null)
        {
            foreach (TournamentPairingCategory rec in this.pairingList.categoryList)
            {
                foreach (TournamentCategory category in this.tournamentInfo.categoryList)
                {
                    if (category.categoryID == rec.categoryID && categoryText.text.Equals(category.categoryName))
                    {
                        selectedRound = rec.currentRound;
                        roundText.text = ROUND_PREFIX + selectedRound.ToString();
                    }
                }
            }
        }

        setPairingList();
        tournamentName.text = this.tournamentItem.name;

        myStudentsList.Clear();
        // Academy members are gathered only for positive institution IDs other than 1 and for
        // userType above 1. myStudentsList is cleared first so it reflects only this response.
        if (GlobalData.Instance.CurrentInstitutionID > 0 && GlobalData.Instance.CurrentInstitutionID != 1 && PlayerInfo.Instance.userType > 1)
        {
            List<long> myAcademyMemberList = SQLConnection.Instance.GetMembersList();
            if (this.pairingList.categoryList != null)
            {
                foreach (TournamentPairingCategory rec in this.pairingList.categoryList)
                {
                    foreach (PairingItem rec2 in rec.pairingList)
                    {
                        checkTeamPlayers(rec2.teamAPlayers, myAcademyMemberList);
                        checkTeamPlayers(rec2.teamBPlayers, myAcademyMemberList);
                    }
                }
            }
        }
        exportResultsButton.SetActive(Utilities.IsTournamentArbiter(this.tournamentItem));
    }

    /// <summary>
    /// Builds labels from "Round - 1" up to the round before endRound, and adds endRound itself
    /// once the tournament is completed. For endRound 4 that gives rounds 1 to 3, or 1 to 4 when
    /// completed. endRound 1 on a running tournament yields an empty list.
    /// </summary>
    private void setupRoundList(int endRound)
    {
        roundList.Clear();
        int end_round = endRound;
        if (tournamentItem.isCompleted)
        {
            end_round += 1;
        }
        for (int i = 1; i < end_round; ++i)
        {
            roundList.Add(ROUND_PREFIX + i.ToString());
        }
    }
    
    /// <summary>
    /// Any listed player found in the academy member list turns on the download button and is added
    /// to myStudentsList once. A player who appears in several pairings is not duplicated.
    /// </summary>
    private void checkTeamPlayers(List<TournamentPlayer> teamPlayerList, List<long> myAcademyMemberList)
    {
        if (teamPlayerList != null)
        {
            foreach (BasePlayer rec in teamPlayerList)
            {
                if (myAcademyMemberList.Contains(rec.playerId))
                {
                    downloadButton.SetActive(true);
                    if (!myStudentsList.Contains(rec.playerId))
                    {
                        myStudentsList.Add(rec.playerId);
                    }
                }
            }
        }
    }

    public void OnRoundButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        RangeSelectionPopup popup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData("Select Round", roundText.text, roundList,
        (selectedItem, selectedIndex) =>
        {
            // The label is parsed back by dropping the prefix, so "Round - 3" gives 3. Every
            // category gets the same round, and the two lists stay index-aligned for
            // RequestPairingList.
            int round = int.Parse(selectedItem.Substring(ROUND_PREFIX.Length));
            List<int> categoryIdList = new List<int>();
            List<int> roundIdList = new List<int>();
            foreach (TournamentCategory category in tournamentInfo.categoryList)
            {
                categoryIdList.Add(category.categoryID);
                roundIdList.Add(round);
            }
            BaseController.Instance.RequestPairingList(roundIdList, categoryIdList, tournamentItem.tID);
        });
        popup.showPopup();
    }

    public void OnCategoryButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<string> categoryList = new List<string>();
        int categoryCount = tournamentInfo.categoryList.Count;
        for (int i = 0; i < categoryCount; ++i)
        {
            categoryList.Add(tournamentInfo.categoryList[i].categoryName);
        }
        RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetData("Category", categoryText.text, categoryList, (selectedName, selectedIndex) =>
        {
            categoryText.text = selectedName;
            TournamentCategory categoryInfo = null;
            int i = 0;
            int count = tournamentInfo.categoryList.Count;
            for (; i < count; ++i)
            {
                if (tournamentInfo.categoryList[i].categoryName.Equals(categoryText.text))
                {
                    setupRoundList(tournamentItem.currentCategoryRound[i]);
                    categoryInfo = tournamentInfo.categoryList[i];
                    break;
                }
            }
            tournamentPairing.RefreshView(categoryInfo, "");
        });
        popup.showPopup();
    }

    /// <summary>
    /// Resolves the displayed category name to its TournamentCategory, or null if none matches. It
    /// then passes that category, selectedRound and the team list to the hosted list.
    /// </summary>
    private void setPairingList()
    {
        TournamentCategory categoryInfo = null;
        int i = 0;
        int count = tournamentInfo.categoryList.Count;
        for (; i < count; ++i)
        {
            if (tournamentInfo.categoryList[i].categoryName.Equals(categoryText.text))
            {
                categoryInfo = tournamentInfo.categoryList[i];
                break;
            }
        }
        tournamentPairing.SetPairingList(pairingList, tournamentItem, tournamentInfo, false, categoryInfo, false, selectedRound, teamList);
    }

    public void OnDownloadGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The round is parsed from the label on screen rather than taken from selectedRound, and
        // the gathered myStudentsList is passed along.
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, int.Parse(roundText.text.Substring(ROUND_PREFIX.Length)), myStudentsList);
    }

    public void OnExportResultsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        tournamentPairing.ExportGameResults(selectedRound, categoryText.text);
    }

    /// <summary>
    /// Lowercases the search text before handing it to the hosted list.
    /// </summary>
    public void OnSearchInput(string searchString)
    {
        tournamentPairing.OnSearchInput(searchString.ToLower(), 0);
    }
}
