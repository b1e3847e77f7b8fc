/*
 * Shows cheat detection for a whole tournament in two lists: a full-tournament ranking and a
 * per-round ranking. showPopup splits the tabs, loads the full list at once in landscape or starts
 * on the rounds tab in portrait, and then builds round buttons up to the highest round of any
 * category. Responses arrive through the FulltournamentCheat and TournamentRoundCheat setters,
 * which sort and display them; round responses are cached in a list and the full response in a
 * field. CurrentSelectedRound is read by SinglePlayerCheatDetectionPopup to choose its starting
 * round. TournamentItem must be set before showPopup.
 */
using System;
using System.Collections.Generic;
using Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

using CommonLib;

public class TournamentCheatDetectionPopup : BasePopup
{
    [SerializeField]
    RectTransform roundsButton;
    [SerializeField]
    RectTransform fullTournamentButton;

    [SerializeField]
    InputField searchPanel;

    [SerializeField]
    GameObject roundsSelectedBG;
    [SerializeField]
    GameObject fullTournamentSelectedBG;

    [SerializeField]
    CheatDetectionScroller fullTournamentScroller;
    [SerializeField]
    CheatDetectionScroller individualRoundScroller;

    [SerializeField]
    HorizontalButtonScroller roundButtonList;

    [SerializeField]
    List<Transform> mainPanelList;

    public TournamentItem TournamentItem
    {
        private get;
        set;
    }

    public int CurrentSelectedRound
    {
        get;
        private set;
    }

    List<TournamentRoundCheatResponse> tournamentRoundAppDataResponseList = new List<TournamentRoundCheatResponse>();

    FullTournamentCheatResponse tournamentCheatResponse = null;

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        base.showPopup(autoCloseInSeconds);

        ViewUtils.SetWidth(searchPanel.transform, GameConstants.TOTAL_SCREEN_WIDTH * 0.8f);

        // Example: a pane 1000 wide gives two 500-wide tabs, with full tournament at x -250 and
        // rounds at x +250.
        float paneTotalWidth = ((RectTransform)fullTournamentButton.parent.transform).rect.width;
        float targetButtonSize = paneTotalWidth / 2;
        float xPos = (targetButtonSize - paneTotalWidth) * 0.5f;

        ViewUtils.SetWidth(fullTournamentButton, targetButtonSize);
        ViewUtils.SetXPos(fullTournamentButton, xPos);
        ViewUtils.SetXPos(mainPanelList[0], xPos);

        xPos += targetButtonSize;

        ViewUtils.SetWidth(roundsButton, targetButtonSize);
        ViewUtils.SetXPos(roundsButton, xPos);
        ViewUtils.SetXPos(mainPanelList[1], xPos);

        if (GlobalData.Instance.IsLandscape)
        {
            foreach (RectTransform rt in mainPanelList)
            {
                // In landscape every panel's bottom edge is raised to 110 and the full-tournament
                // data is loaded straight away, because the tab handlers do nothing in landscape.
                rt.offsetMin = new Vector2(rt.offsetMin.x, 110);
            }
            onFullTournamentSelect();
        }
        else
        {
            SelectedRoundsBottomButton(true);
        }
        setupRoundButtons();
    }

    /// <summary>
    /// Rounds run from 1 to the highest value across all categories, and the last round is
    /// selected. Example: [3, 5, 4] gives buttons "1" to "5" with "5" selected.
    /// </summary>
    private void setupRoundButtons()
    {
        int maxRound = 0;
        foreach (int temp in TournamentItem.currentCategoryRound)
        {
            if(maxRound < temp)
            {
                maxRound = temp;
            }
        }

        List < string> roundText = new List<string>();

        for(int i = 1; i <= maxRound; i++)
        {
            roundText.Add("" + i);
        }

        roundButtonList.SetupButtonList(roundText, selectRoundButton);
        roundButtonList.SelectButton("" + maxRound);
    }

    /// <summary>
    /// The label is parsed back into a number. A cached response for that round is shown; otherwise
    /// a request is sent.
    /// </summary>
    private void selectRoundButton(object selectedRoundButton)
    {
        CurrentSelectedRound = int.Parse(selectedRoundButton + "");
        foreach (TournamentRoundCheatResponse roundAppDataResponse in tournamentRoundAppDataResponseList)
        {
            if (roundAppDataResponse.playerList != null
                && roundAppDataResponse.playerList.Count > 0
                && roundAppDataResponse.playerList[0].roundNo == CurrentSelectedRound)
            {
                displayRound(roundAppDataResponse);
                return;
            }
        }

        TournamentRoundCheatRequest cheatRequest = new TournamentRoundCheatRequest();
        cheatRequest.roundNo = CurrentSelectedRound;
        cheatRequest.tID = TournamentItem.tID;
        MessageHandler.Instance.SendMessage(cheatRequest, true);
    }

    /// <summary>
    /// Works only in portrait. Unlike the rounds tab, it loads the full-tournament data even when
    /// the tab is already selected.
    /// </summary>
    public void SelectedFullTournament(bool isPreselecting)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!fullTournamentSelectedBG.activeSelf)
            {
                roundsSelectedBG.SetActive(false);
                fullTournamentSelectedBG.SetActive(true);

                fullTournamentButton.SetAsLastSibling();
                ViewUtils.SlidePanels(mainPanelList, mainPanelList[0], !isPreselecting, false);
            }
            onFullTournamentSelect();
        }
    }

    /// <summary>
    /// The full tournament is requested only until a response arrives; after that the stored
    /// response is redisplayed.
    /// </summary>
    private void onFullTournamentSelect()
    {
        if (tournamentCheatResponse != null)
        {
            displayFullTournament();
            return;
        }
        FullTournamentCheatRequest cheatRequest = new FullTournamentCheatRequest();
        cheatRequest.tID = TournamentItem.tID;
        MessageHandler.Instance.SendMessage(cheatRequest, true);
    }

    public void SelectedRoundsBottomButton(bool isPreselecting)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!roundsSelectedBG.activeSelf)
            {
                roundsSelectedBG.SetActive(true);
                fullTournamentSelectedBG.SetActive(false);

                roundsButton.SetAsLastSibling();
                ViewUtils.SlidePanels(mainPanelList, mainPanelList[1], !isPreselecting, false);
            }
        }
        
    }

    /// <summary>
    /// Sorts players by number of switches, highest first, with ties ordered by name. Example: A
    /// with 2, B with 5 and C with 2 give B, A, C.
    /// </summary>
    public FullTournamentCheatResponse FulltournamentCheat
    {
        set
        {
            tournamentCheatResponse = value;

            tournamentCheatResponse.cheatDetectionList.Sort(
                (player1, player2) =>
                {
                    if(player1.noOfSwitch == player2.noOfSwitch)
                    {
                        return player1.name.CompareTo(player2.name);
                    }
                    return player2.noOfSwitch.CompareTo(player1.noOfSwitch);
                });
            displayFullTournament();
        }
    }

    private void displayFullTournament()
    {
        fullTournamentScroller.SetData(tournamentCheatResponse.cheatDetectionList, "No Player has opened any suspicious apps in this tournament.", searchPanel.text);
    }

    /// <summary>
    /// Caches the response, even one with a null player list. Players are ranked by total switches
    /// across their entries, highest first, then by fewer entries, then by name. Example: A with 4
    /// switches in 2 entries and B with 4 in 1 entry gives B before A.
    /// </summary>
    public TournamentRoundCheatResponse TournamentRoundCheat
    {
        set
        {
            tournamentRoundAppDataResponseList.Add(value);
            if (value.playerList != null)
            value.playerList.Sort((player1, player2) =>
                {
                    int noOfSwitch1 = 0;
                    int noOfSwitch2 = 0;
                    foreach(RoundCheatDetection roundTemp in player1.roundCheatDetection)
                    {
                        noOfSwitch1 += roundTemp.noOfSwitch;
                    }
                    foreach (RoundCheatDetection roundTemp in player2.roundCheatDetection)
                    {
                        noOfSwitch2 += roundTemp.noOfSwitch;
                    }

                    if(noOfSwitch1 != noOfSwitch2)
                    {
                        return noOfSwitch2.CompareTo(noOfSwitch1);
                    }
                    else if(player1.roundCheatDetection.Count != player2.roundCheatDetection.Count)
                    {
                        return player1.roundCheatDetection.Count.CompareTo(player2.roundCheatDetection.Count);
                    }
                    return player1.name.CompareTo(player2.name);
                });
            displayRound(value);
        }
    }

    private void displayRound(TournamentRoundCheatResponse roundAppDataResponse)
    {
        individualRoundScroller.SetData(roundAppDataResponse.playerList, "No Player has opened any suspicious app in this Round.", searchPanel.text);
    }

    /// <summary>
    /// Applies the same search text to both lists, so switching tabs keeps the filter.
    /// </summary>
    public void OnSearchInput()
    {
        fullTournamentScroller.OnSearchInput(searchPanel.text);
        individualRoundScroller.OnSearchInput(searchPanel.text);
    }
}
