/*
 * Shows one player's rounds split by tournament category, with each category's games in its own
 * pairing panel and a bottom-bar button titled with the points earned. SetData hides everything,
 * then reuses or clones panel and button pairs, and lays out the bar by how many categories have
 * games. Button selection slides between panels. OnChangeResultClick collects edits from every
 * panel into one request and asks for confirmation before sending it.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static CommonLib.CommonUtils;
using static CommonLib.GameEnums;
using static Messages.MessageHandler;

public class ChangeTournamentGameResultsPopup: BasePopup
{
    [SerializeField] private TMP_Text playerNameText;
    [SerializeField] private List<TournamentPairing> tournamentGamesList;
    [SerializeField] private GameObject bottomBar;
    /// <summary>
    /// Pairing panel transforms in the same order as tournamentGamesList, used for sliding and for
    /// bottom offsets; Awake seeds it with the first panel and SetData appends each clone.
    /// </summary>
    List<Transform> tournamentGamesTransformList = new List<Transform>();
    [SerializeField] private List<BottomBarButton> categoryButtonList;

    AllMyRoundsResponse allMyRounds;
    TournamentItem tournamentItem;
    TournamentInfo tournamentInfo;
    List<TournamentTeam> teamList;
    /// <summary>
    /// False makes the next slide jump without animation; set true after each slide and reset to
    /// false at the end of SetData.
    /// </summary>
    bool animatePanelSlide;

    protected override void Awake()
    {
        base.Awake();
        tournamentGamesTransformList.Add(tournamentGamesList[0].transform);
    }

    //-----------------------------
    public void SetData(AllMyRoundsResponse allMyRounds, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<TournamentTeam> teamList)
    //-----------------------------
	{
        clearGamesTable();
        this.allMyRounds = allMyRounds;
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        this.teamList = teamList;

        playerNameText.text = allMyRounds.selectedPlayer.name;
        
        // Counts categories that have at least one game, and is also the index of the next panel
        // and button to reuse.
        int ctr = 0;
        if (tournamentInfo.categoryList != null)
        {
            foreach (TournamentCategory item in tournamentInfo.categoryList)
            {
                List<TournamentRoundPairing> gamesList = new List<TournamentRoundPairing>();
                // Games whose categoryID matches no listed category are never shown in any panel.
                int count = allMyRounds.gameList.Count;
                for (int i = 0; i < count; i++)
                {
                    TournamentRoundPairing round = allMyRounds.gameList[i];
                    if (round.pairingItem.categoryID == item.categoryID)
                    {
                        gamesList.Add(round);
                    }
                }
                if (gamesList.Count > 0)
                {
                    TournamentPairing tournamentPair;
                    BottomBarButton newButton;
                    //use free tournament pairing if available
                    if (tournamentGamesList.Count > ctr)
                    {
                        tournamentPair = tournamentGamesList[ctr];
                        newButton = categoryButtonList[ctr];
                    }
                    else
                    {
                        //add new pairing object
                        tournamentPair = Instantiate<TournamentPairing>(tournamentGamesList[0], tournamentGamesList[0].transform.parent, false);
                        tournamentGamesList.Add(tournamentPair);
                        tournamentGamesTransformList.Add(tournamentPair.transform);

                        //add new button object
                        newButton = Instantiate<BottomBarButton>(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
                        categoryButtonList.Add(newButton);
                    }

                    //prepare tournament game data
                    tournamentPair.gameObject.SetActive(true);
                    tournamentPair.EmptyListMessage = "No Completed Games";
                    tournamentPair.SetIndividualStudentPairingData(1000, tournamentItem, tournamentInfo, gamesList, teamList);

                    //calculate total points
                    float totalPoints = 0;
                    if (gamesList != null)
                    {
                        foreach (TournamentRoundPairing item1 in gamesList)
                        {
                            int gameStatus = item1.pairingItem.gameStatus;

                            // Statuses 4, 7 and anything up to 1 score no side; only 4 adds
                            // points, 0.5 when resultScoreType is 0 and 1 otherwise.
                            if(gameStatus <= 1 || gameStatus == 4 || gameStatus == 7)
                            {
                                if(gameStatus == 4)
                                {
                                    totalPoints += tournamentInfo.resultScoreType == 0 ? 0.5f : 1;
                                }
                            }
                            else
                            {
                                // Anyone not found among team A players is treated as team B.
                                bool isTeamA = false;
                                foreach (TournamentPlayer item2 in item1.pairingItem.teamAPlayers)
                                {
                                    if (item2.playerId == allMyRounds.selectedPlayer.playerId)
                                    {
                                        isTeamA = true;
                                        break;
                                    }
                                }
                                // The player scores on status 2 or 6 from team A, or on 3 or 5
                                // from team B, earning 1, 2 or 3 for resultScoreType 0, 1 or
                                // anything else. With type 0 and a team-A player whose games have
                                // statuses 2, 4 and 3, the total is 1 + 0.5 + 0 = 1.5 and the
                                // button reads Points : 1.5 / 3.
                                if((isTeamA && (gameStatus == 2 || gameStatus == 6)) || (!isTeamA && (gameStatus == 3 || gameStatus == 5)))
                                {
                                    totalPoints += tournamentInfo.resultScoreType == 0 ? 1 : tournamentInfo.resultScoreType == 1 ? 2 : 3;
                                }
                            }
                        }
                    }

                    // The denominator is the number of games, not the maximum possible points, so
                    // with resultScoreType other than 0 the total can exceed it.
                    int roundCount = gamesList.Count;
                    string buttonTitle = "<b>" + item.categoryName + "</b>" + "\nPoints : <b>" + totalPoints.ToString() + " / " + roundCount.ToString() + "</b>";
                    newButton.ShowButton(ctr, buttonTitle, bottomBarButtonSelect);
                    ctr++;

                }
            }
        }


        // With no category games the first panel is shown with a null list, and the bottom bar
        // stays hidden from clearGamesTable.
        if (ctr <= 0)
        {
            tournamentGamesList[0].EmptyListMessage = "No Completed Games";
            tournamentGamesList[0].SetIndividualStudentPairingData(0, tournamentItem, tournamentInfo, null, teamList);
            tournamentGamesList[0].gameObject.SetActive(true);
            Vector2 offset = ((RectTransform)tournamentGamesTransformList[0]).offsetMax;
        }
        else if (ctr == 1)
        {
            // One category needs no switcher, so the bar is hidden and panels get a bottom offset
            // of 110 instead of 210.
            bottomBar.SetActive(false);
            if(tournamentGamesTransformList != null)
            {
                foreach (RectTransform item in tournamentGamesTransformList)
                {
                    item.offsetMin = new Vector2(item.offsetMin.x, 110);
                }
            }
        }
        else
        {
            bottomBar.SetActive(true);
            if(tournamentGamesTransformList != null)
            {
                foreach (RectTransform item in tournamentGamesTransformList)
                {
                    item.offsetMin = new Vector2(item.offsetMin.x, 210);
                }
            }
            // Buttons split the bar width evenly and are placed around zero: with width 600 and
            // three categories, each button is 200 wide at x -200, 0 and 200.
            float width = ((RectTransform)bottomBar.transform).rect.width;
            float buttonWidth = width / ctr;
            float originX = (buttonWidth - width) * 0.5f;
            for (int i = 0; i < ctr; i++)
            {
                ViewUtils.SetWidth(categoryButtonList[i].transform, buttonWidth);
                ViewUtils.SetXPos(categoryButtonList[i].transform, originX);
                originX += buttonWidth;
            }
            // Pooled buttons past ctr stay hidden; the first category is selected by default.
            categoryButtonList[0].SelectButton(true);
        }
        animatePanelSlide = false;
    }

    //-------------------------------------------------------------------
    private void bottomBarButtonSelect(object button)
    //-------------------------------------------------------------------
    {
        BottomBarButton bottomBarButton = (BottomBarButton)button;

        if (categoryButtonList != null)
        {
            foreach (BottomBarButton item in categoryButtonList)
            {
                item.Deselect();
            }
        }
        // The button's index picks the matching panel. The first slide after SetData passes
        // animate false with the last argument true, and later slides pass the reverse.
        ViewUtils.SlidePanels(tournamentGamesTransformList, tournamentGamesTransformList[bottomBarButton.ButtonIndex], animatePanelSlide, !animatePanelSlide);
        animatePanelSlide = true;
    }

    /// <summary>
    /// Hides every pooled panel and button as well as the bar, and drops the stored round data, so
    /// SetData starts from a blank layout.
    /// </summary>
    private void clearGamesTable()
    {
        if (tournamentGamesList != null)
        {
            foreach (TournamentPairing item in tournamentGamesList)
            {
                item.gameObject.SetActive(false);
            }
        }

        if (categoryButtonList != null)
        {
            foreach (BottomBarButton item in categoryButtonList)
            {
                item.gameObject.SetActive(false);
            }
        }
        bottomBar.SetActive(false);

        allMyRounds = null;
        tournamentItem = null;
        tournamentInfo = null;
    }

    // --------------------------------------------
    public void OnChangeResultClick()
    // --------------------------------------------
    {
        AudioObject.Instance.PlayButtonClick();

        ChangeTableResultRequest changeResult = new ChangeTableResultRequest();
        changeResult.tID = tournamentItem.tID;
        changeResult.dataList = new List<ChangeTableResultData>();
        // Every pooled panel, shown or hidden, is asked to add its edits to the shared dataList.
        foreach (TournamentPairing item in tournamentGamesList)
        {
            item.SetResultChanges(changeResult);
        }
        // With no edits nothing is sent and the popup just closes.
        if(changeResult.dataList.Count > 0)
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Change Results?", "Are you sure you want to change the game results of '" + allMyRounds.selectedPlayer.name + "'?");
            confirmation.SetCallback(() =>
            {
                MessageHandler.Instance.SendMessage(changeResult, true);

                confirmation.hidePopup();
                if (PrefabHandler.Instance.IsOpen<ProfileViewPopUp>())
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>().hidePopup();
                }
            });
            confirmation.showPopup();
        }
        // Runs whether or not a confirmation was shown, so this popup closes before the user
        // answers; the callback uses only the captured request and confirmation.
        hidePopup();
    }
}
