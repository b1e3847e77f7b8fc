/*
 * Shows one player's cheat-detection details for a single tournament round: app switches grouped
 * into went-out/back-in pairs, remote-controlling apps, a move-time graph, and a header with the
 * table, players and result. TournamentItem, TournamentInfo and PlayingCategories must be set
 * before showPopup, because it uses them to find the round count of the first playing category and
 * build the round buttons. Selecting a round either redisplays a cached response or sends a
 * PlayerGameDetailedCheatRequest. The reply is assigned to TournamentRoundCheat, which caches it
 * and shows it through displayRound. displayRound also records currentlySelectedData and
 * currentBoardID, which the category picker and the show-game button then read.
 */
using System;
using System.Collections.Generic;
using Messages;
using static Messages.MessageDataConstants;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

using CommonLib;

public class SinglePlayerCheatDetectionPopup : BasePopup
{
    private const int PORTRAIT_PANEL_TOP = -260;
    private const int PORTRAIT_BOTTOM_LINE_Y = 50;

    private const int LANDSCAPE_PLAYER_NAME_LEFT_EDGE = 220;
    private const int LANDSCAPE_PLAYER_NAME_RIGHT_EDGE = -400;
    private const int LANDSCAPE_RESULT_RIGHT_POS = 290;
    private const int PORTRAIT_TOP_PANEL_HEIGHT = 210;
    private const int LANDSCAPE_TOP_PANEL_HEIGHT = 130;

    /// <summary>
    /// The "&lt;0&gt;" token is replaced with the player's name in displayRound before the text is
    /// passed to the scroller as its empty-list message.
    /// </summary>
    private const string EMPTY_APP_SWITCH_MESSAGE_TEXT = "<0> did not go out of the Chess Era in this game.";
    private const string EMPTY_REMOTE_APP_MESSAGE_TEXT = "<0> did not open any Remote Controlling apps in this game.";

    [SerializeField]
    RectTransform appSwitchListTransform;
    [SerializeField]
    RectTransform moveTimeRemoteAppsTransform;

    [SerializeField]
    RectTransform resultsHolder;
    [SerializeField]
    RectTransform playerNameHolder;
    [SerializeField]
    TextMeshProUGUI tableNoText;
    [SerializeField]
    RectTransform gameButton;

    [SerializeField]
    GameObject oneVOne;
    [SerializeField]
    GameObject fourVFour;
    [SerializeField]
    TextMeshProUGUI whitePlayerNameText;
    [SerializeField]
    TextMeshProUGUI blackPlayerNameText;

    [SerializeField]
    Image drawIcon;
    [SerializeField]
    Image draw1Icon;
    [SerializeField]
    Image trophyIcon;
    [SerializeField]
    Text resultText;

    [SerializeField]
    RectTransform appSwitchButton;
    [SerializeField]
    RectTransform moveTimeButton;

    [SerializeField]
    RectTransform goOutHeader;
    [SerializeField]
    RectTransform comeInHeader;

    [SerializeField]
    TextMeshProUGUI goOutHeaderText;
    [SerializeField]
    TextMeshProUGUI comeInHeaderText;

    [SerializeField]
    InputField searchPanel;

    [SerializeField]
    GameObject appSwitchSelectedBG;
    [SerializeField]
    GameObject moveTimeSelectedBG;

    [SerializeField]
    RectTransform topBar;
    [SerializeField]
    GameObject bottomBar;

    [SerializeField]
    CheatDetectionScroller remoteAppDataScroller;
    [SerializeField]
    CheatDetectionScroller appSwitchDataScroller;

    [SerializeField]
    ScrollRect roundsScroller;
    [SerializeField]
    RectTransform roundsContent;

    [SerializeField]
    List<Transform> mainPanelList;

    [SerializeField]
    List<Button> roundsButtonList;

    [SerializeField]
    HorizontalLayoutGroup roundsLayout;

    [SerializeField]
    TextMeshProUGUI singleCategoryText;
    [SerializeField]
    TextMeshProUGUI categoryText;
    [SerializeField]
    GameObject categoryButton;

    [SerializeField]
    LineChart moveTimeGraph;

    public TournamentItem TournamentItem
    {
        private get;
        set;
    }

    public TournamentInfo TournamentInfo
    {
        private get;
        set;
    }

    public List<string> PlayingCategories
    {
        private get;
        set;
    }

    /// <summary>
    /// Holds every response received so far, one per fetched round. A round is found again by the
    /// roundNo of the response's first category game, so a response with a null or empty game list
    /// is stored but never matched.
    /// </summary>
    List<PlayerGameDetailedCheatResponse> tournamentRoundAppDataResponseList = new List<PlayerGameDetailedCheatResponse>();

    /// <summary>
    /// Holds the board of the game that was last displayed. It stays 0 until displayRound finds a
    /// matching game, and OnShowGameClick treats 0 as no game.
    /// </summary>
    long currentBoardID = 0;
    PlayerGameDetailedCheatResponse currentlySelectedData = null;

    /// <summary>
    /// This player ID is sent with every round request; it stays -1 unless a caller sets it.
    /// </summary>
    public long SelectedPlayer
    {
        private get;
        set;
    } = -1;

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        base.showPopup(autoCloseInSeconds);

        // Clearing the category lets the first displayRound pick the first game in the response,
        // because an empty categoryText matches any category.
        categoryText.text = singleCategoryText.text = "";

        ViewUtils.SetWidth(searchPanel.transform, GameConstants.TOTAL_SCREEN_WIDTH * 0.9f);

        if (GlobalData.Instance.IsLandscape)
        {
            setupLandscapeView();
        }
        else
        {
            setupPortraitView();
        }

        // The round count comes from currentCategoryRound at the same index as the category whose
        // name equals PlayingCategories[0]. If no category matches, no round buttons are set up
        // and no request is sent.
        int size = TournamentInfo.categoryList.Count;
        for (int i = 0; i < size; i++)
        {
            if (TournamentInfo.categoryList[i].categoryName.Equals(PlayingCategories[0]))
            {
                setupRoundButtons(TournamentItem.currentCategoryRound[i]);
                break;
            }
        }
    }

    /// <summary>
    /// In landscape both panels are shown side by side. The app switch panel takes two thirds of
    /// the pane and the move time panel one third. Each panel is laid out at its natural width and
    /// then scaled down to fit its slot.
    /// </summary>
    private void setupLandscapeView()
    {
        ViewUtils.SetHeight(topBar, LANDSCAPE_TOP_PANEL_HEIGHT);
        ViewUtils.SetXPos(resultsHolder, GameConstants.RIGHT_END - LANDSCAPE_RESULT_RIGHT_POS);
        playerNameHolder.offsetMin = new Vector2(LANDSCAPE_PLAYER_NAME_LEFT_EDGE, playerNameHolder.offsetMin.y);
        playerNameHolder.offsetMax = new Vector2(LANDSCAPE_PLAYER_NAME_RIGHT_EDGE, playerNameHolder.offsetMax.y);
        bottomBar.SetActive(false);

        roundsLayout.spacing = 15;
        goOutHeaderText.text = "Went\nOut";
        comeInHeaderText.text = "Back\nIn";

        goOutHeader.gameObject.SetActive(true);
        comeInHeader.gameObject.SetActive(true);

        ViewUtils.SetWidth(goOutHeader, 685);
        ViewUtils.SetWidth(comeInHeader, 685);

        float xPos = 345;

        ViewUtils.SetXPos(goOutHeader, -xPos);
        ViewUtils.SetXPos(comeInHeader, xPos);

        // Example: with a pane 1200 wide, the slot is 400. The app switch button becomes 800 wide
        // at x -200, and the move time button 400 wide at x (1200-400)/2 = 400.
        float paneTotalWidth = ((RectTransform)appSwitchButton.parent.transform).rect.width;
        float targetButtonSize = paneTotalWidth / 3;

        xPos = (targetButtonSize * 2 - paneTotalWidth) * 0.5f;

        ViewUtils.SetWidth(appSwitchButton, targetButtonSize * 2);
        ViewUtils.SetXPos(appSwitchButton, xPos);
        ViewUtils.SetXPos(mainPanelList[0], xPos);

        xPos = (paneTotalWidth - targetButtonSize) * 0.5f;

        ViewUtils.SetWidth(moveTimeButton, targetButtonSize);
        ViewUtils.SetXPos(moveTimeButton, xPos);
        ViewUtils.SetXPos(mainPanelList[1], xPos);

        // Equal min and max anchors stop the panels from stretching with the parent, so the widths
        // and heights set below are used as given.
        foreach (RectTransform rt in mainPanelList)
        {
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.anchorMin = new Vector2(0.5f, 0.5f);
        }

        // Panel 0 gets twice the natural width. Both scales come out equal, for example slot 400
        // and natural width 600 give 392/600 and 784/1200, about 0.653 each. That keeps a 2% gap
        // inside each slot.
        float normalButtonWitdh = ((RectTransform)mainPanelList[0].transform).rect.width;
        float bigButtonWidth = normalButtonWitdh * 2.0f;

        float gapInSizeFactor = 0.98f;
        float targetMoveTimeButtonWidth = targetButtonSize * gapInSizeFactor;
        float targetFullTournamentButtonWidth = targetButtonSize * 2 * gapInSizeFactor;

        float moveTimeScaleFactor = targetMoveTimeButtonWidth / normalButtonWitdh;
        float fullTournamentScaleFactor = targetFullTournamentButtonWidth / bigButtonWidth;

        ViewUtils.SetWidth(mainPanelList[1], normalButtonWitdh);
        ViewUtils.SetWidth(mainPanelList[0], bigButtonWidth);

        mainPanelList[1].localScale = new Vector3(moveTimeScaleFactor, moveTimeScaleFactor);
        mainPanelList[0].localScale = new Vector3(fullTournamentScaleFactor, fullTournamentScaleFactor);

        // The height is divided by the scale so the panel fills the popup height less 210 after
        // scaling. The added y term moves the panel up by the height lost to scaling, which puts
        // the top edge 200 below the popup top when the pivot is centred. Example: popup 1000 high
        // at scale 0.5 gives height 1580, y = 500-990+395 = -95, and top edge -95+395 = 300.
        float gap = 200;
        float bgHeighbAvaialble = 10;
        float tempPopupHeight = popupSize.y * 0.5f;
        float panelHeight = (popupSize.y - (gap + bgHeighbAvaialble)) / fullTournamentScaleFactor;

        ViewUtils.SetSize(mainPanelList[0], bigButtonWidth, panelHeight);
        ViewUtils.SetYPos(mainPanelList[0], (tempPopupHeight - (gap + (panelHeight * 0.5f))) + (panelHeight * (1 - fullTournamentScaleFactor) * 0.5f));

        ViewUtils.SetSize(mainPanelList[1], normalButtonWitdh, panelHeight);
        ViewUtils.SetYPos(mainPanelList[1], (tempPopupHeight - (gap + (panelHeight * 0.5f))) + (panelHeight * (1 - moveTimeScaleFactor) * 0.5f));
    }

    /// <summary>
    /// In portrait the bottom bar is shown, each tab gets half the pane, and the two panels slide
    /// between tabs, starting on app switches.
    /// </summary>
    private void setupPortraitView()
    {
        bottomBar.SetActive(true);
        ViewUtils.SetHeight(topBar, PORTRAIT_TOP_PANEL_HEIGHT);
        ((RectTransform)tableNoText.transform).anchoredPosition = new Vector2(((RectTransform)tableNoText.transform).anchoredPosition.x
            , PORTRAIT_BOTTOM_LINE_Y);
        resultsHolder.anchoredPosition = new Vector2(resultsHolder.anchoredPosition.x
            , PORTRAIT_BOTTOM_LINE_Y);
        gameButton.anchoredPosition = new Vector2(gameButton.anchoredPosition.x
            , PORTRAIT_BOTTOM_LINE_Y);

        appSwitchListTransform.offsetMax = new Vector2(appSwitchListTransform.offsetMax.x
            , PORTRAIT_PANEL_TOP);
        moveTimeRemoteAppsTransform.offsetMax = new Vector2(moveTimeRemoteAppsTransform.offsetMax.x
            , PORTRAIT_PANEL_TOP);

        goOutHeaderText.text = "Out /\nBack";
        comeInHeaderText.text = "Out /\nBack";

        goOutHeader.gameObject.SetActive(false);
        comeInHeader.gameObject.SetActive(true);

        ViewUtils.SetWidth(goOutHeader, 685);
        ViewUtils.SetWidth(comeInHeader, 685);

        ViewUtils.SetXPos(goOutHeader, 0);
        ViewUtils.SetXPos(comeInHeader, 0);

        // Example: a pane 1000 wide gives 500-wide buttons, with app switch at x -250 and move
        // time at x +250.
        float paneTotalWidth = ((RectTransform)appSwitchButton.parent.transform).rect.width;
        float targetButtonSize = paneTotalWidth / 2;
        float xPos = (targetButtonSize - paneTotalWidth) * 0.5f;

        ViewUtils.SetWidth(appSwitchButton, targetButtonSize);
        ViewUtils.SetXPos(appSwitchButton, xPos);
        ViewUtils.SetXPos(mainPanelList[0], xPos);
        xPos += targetButtonSize;

        ViewUtils.SetWidth(moveTimeButton, targetButtonSize);
        ViewUtils.SetXPos(moveTimeButton, xPos);
        ViewUtils.SetXPos(mainPanelList[1], xPos);

        foreach (RectTransform rt in mainPanelList)
        {
            rt.offsetMin = new Vector2(rt.offsetMin.x, 130);
        }

        // Passing true preselects the app switch tab without a click sound. The call does nothing
        // if that tab's background is already active.
        SelectedAppSwitchButton(true);
        
    }

    /// <summary>
    /// Shows round buttons 1 to currRound, cloning the first button when the list is too short and
    /// hiding any extra buttons. Example: with 5 buttons and currRound 7, buttons 1-5 are labelled
    /// and shown and clones "6" and "7" are appended. With currRound 3, buttons 4 and 5 are hidden.
    /// </summary>
    private void setupRoundButtons(int currRound)
    {
        int totalButtonCount = roundsButtonList.Count;
        int usableCurrRound = currRound < totalButtonCount ? currRound : totalButtonCount;
        Button buttonToselect = null;
        // The latest round is selected by default. If the tournament popup is open, its selected
        // round is used instead. When that round is out of range, buttonToselect stays null and
        // nothing is highlighted or requested.
        int idToSelect = currRound;
        if (PrefabHandler.Instance.IsOpen<TournamentCheatDetectionPopup>())
        {
            idToSelect = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCheatDetectionPopup>().CurrentSelectedRound;
        }
        for (int i = 0; i < usableCurrRound; i++)
        {
            roundsButtonList[i].GetComponentInChildren<Text>().text = (i + 1) + "";
            roundsButtonList[i].gameObject.SetActive(true);

            if(i + 1 == idToSelect)
            {
                buttonToselect = roundsButtonList[i];
            }
        }

        for (int i = totalButtonCount; i < currRound; i++)
        {
            Button tempButton = Instantiate(roundsButtonList[0], roundsButtonList[0].transform.parent, false);
            tempButton.GetComponentInChildren<Text>().text = (i + 1) + "";
            tempButton.gameObject.SetActive(true);
            // Clones are kept in roundsButtonList, so later calls reuse them instead of cloning
            // again.
            roundsButtonList.Add(tempButton);
            if (i + 1 == idToSelect)
            {
                buttonToselect = tempButton;
            }
        }

        for (int i = currRound; i < totalButtonCount; i++)
        {
            roundsButtonList[i].gameObject.SetActive(false);
        }

        selectRoundButton(buttonToselect);
    }

    /// <summary>
    /// Click handler for a round button. It plays the click sound and then selects the button.
    /// </summary>
    public void SelectedRoundButton(Button selectedRoundButton)
    {
        AudioObject.Instance.PlayButtonClick();
        selectRoundButton(selectedRoundButton);
    }

    /// <summary>
    /// Turns on only the selected button's first child as its highlight. It then reads the round
    /// number back from the label and scrolls the button into view. A cached response for that
    /// round is shown at once; otherwise a request is sent and nothing changes until a response is
    /// assigned to TournamentRoundCheat.
    /// </summary>
    private void selectRoundButton(Button selectedRoundButton)
    {
        foreach (Button button in roundsButtonList)
        {
            button.transform.GetChild(0).gameObject.SetActive(button.Equals(selectedRoundButton));
        }

        if (selectedRoundButton == null)
        {
            return;
        }

        int selectedRound = int.Parse(selectedRoundButton.GetComponentInChildren<Text>().text);
        snapToMyPosition(selectedRoundButton);

        foreach (PlayerGameDetailedCheatResponse roundAppDataResponse in tournamentRoundAppDataResponseList)
        {
            if (roundAppDataResponse.playerCategoryGameList != null
                && roundAppDataResponse.playerCategoryGameList.Count > 0
                && roundAppDataResponse.playerCategoryGameList[0].roundNo == selectedRound)
            {
                displayRound(roundAppDataResponse);
                return;
            }
        }

        PlayerGameDetailedCheatRequest cheatRequest = new PlayerGameDetailedCheatRequest();
        cheatRequest.roundNo = selectedRound;
        cheatRequest.tID = TournamentItem.tID;
        cheatRequest.selectedPlayerID = SelectedPlayer;
        MessageHandler.Instance.SendMessage(cheatRequest, true);
    }

    /// <summary>
    /// Receiver for a round's response. It always caches the response and sets the header to the
    /// player's name. Each app-switch entry gets its display time formatted here once, so
    /// redisplaying from the cache does not format it again. A response with a null game list is
    /// cached but not displayed.
    /// </summary>
    public PlayerGameDetailedCheatResponse TournamentRoundCheat
    {
        set
        {
            tournamentRoundAppDataResponseList.Add(value);
            HeaderText = value.name;
            if(value.playerCategoryGameList != null)
            {
                foreach (PlayerGameCheatDetection temp in value.playerCategoryGameList)
                {
                    foreach (AppSwitchData appData in temp.appSwitchList)
                    {
                        appData.myTimeString = Utilities.GetLeftOverTimeDisplay(appData.myTimeRemaining
                            , false, false, appData.myTimeRemaining >= 3600000L);
                    }
                }
                displayRound(value);
            }
        }
    }

    /// <summary>
    /// Shows the first game whose category equals categoryText, or the first game at all if
    /// categoryText is empty, and fills the header, graph and both lists from it. All result icons
    /// and texts are reset first, so a response with no matching game leaves them hidden and blank.
    /// </summary>
    private void displayRound(PlayerGameDetailedCheatResponse roundAppDataResponse)
    {
        currentlySelectedData = roundAppDataResponse;

        List<global::PlayerGameDetailedCheatData> appSwithList = new List<global::PlayerGameDetailedCheatData>();

        bool showCategory = roundAppDataResponse.playerCategoryGameList.Count > 1;
        categoryButton.SetActive(showCategory);
        singleCategoryText.gameObject.SetActive(!showCategory);

        List<long> moveTimeList = new List<long>();
        bool amIWhite = true;

        List<RemoteAppData> remoteAppDataList = new List<RemoteAppData>();

        resultText.text = "";
        drawIcon.gameObject.SetActive(false);
        draw1Icon.gameObject.SetActive(false);
        trophyIcon.gameObject.SetActive(false);
        oneVOne.SetActive(false);
        fourVFour.SetActive(false);
        foreach (PlayerGameCheatDetection tempGameCheat in roundAppDataResponse.playerCategoryGameList)
        {
            if (categoryText.text == null || categoryText.text.Length == 0 || categoryText.text.Equals(tempGameCheat.category))
            {
                tableNoText.text = "Table No: "
                    + tempGameCheat.tableNo
                    + (tempGameCheat.boardNo > 0
                                ? " (" + tempGameCheat.boardNo + ")"
                                : "");
                oneVOne.SetActive(TournamentItem.template.gameType == (int)GameType.ONE_VS_ONE);
                fourVFour.SetActive(TournamentItem.template.gameType == (int)GameType.FOUR_ON_FOUR);

                if (tempGameCheat.amIWhite)
                {
                    whitePlayerNameText.text = roundAppDataResponse.name;
                    blackPlayerNameText.text = tempGameCheat.opponent;
                }
                else
                {
                    whitePlayerNameText.text = tempGameCheat.opponent;
                    blackPlayerNameText.text = roundAppDataResponse.name;
                }

                // A draw shows drawIcon under the TWO_POINT_ONE score type and draw1Icon under any
                // other type.
                if (tempGameCheat.result == (int)TournamentConstants.TournamentResultType.DRAW)
                {
                    if (TournamentInfo.resultScoreType == (int)TournamentResultScoreType.TWO_POINT_ONE)
                    {
                        drawIcon.gameObject.SetActive(true);
                    }
                    else
                    {
                        draw1Icon.gameObject.SetActive(true);
                    }
                }
                else
                {
                    resultText.gameObject.SetActive(true);
                    trophyIcon.gameObject.SetActive(true);
                    // The sign of the trophy's x position is set fresh on each pass: negative for
                    // a white win and positive for a black win.
                    float iconXPos = System.Math.Abs(trophyIcon.transform.localPosition.x);

                    // Any score type other than TWO_POINT_ZERO and THREE_POINT_ZERO falls through
                    // to the 3-0 texts.
                    string whiteWon = TournamentInfo.resultScoreType == (int)TournamentResultScoreType.TWO_POINT_ZERO ? "1  -  0"
                        : TournamentInfo.resultScoreType == (int)TournamentResultScoreType.THREE_POINT_ZERO ? "2  -  0"
                        : "3  -  0";

                    string blackWon = TournamentInfo.resultScoreType == (int)TournamentResultScoreType.TWO_POINT_ZERO ? "0  -  1"
                       : TournamentInfo.resultScoreType == (int)TournamentResultScoreType.THREE_POINT_ZERO ? "0  -  2"
                       : "0  -  3";

                    if(tempGameCheat.result == (int)TournamentConstants.TournamentResultType.WINNER)
                    {
                        // White is taken as the winner when pairing is FORCED_SURE_BALANCED or
                        // when boardNo plus the pairing type is even. Example: in a non-forced
                        // pairing with value 1 and board 3, the sum 4 is even, so a WINNER result
                        // shows the white score and puts the trophy on the left.
                        if (TournamentInfo.pairingColourType == (int)PlayerPairingColorType.FORCED_SURE_BALANCED
                            || (tempGameCheat.boardNo + TournamentInfo.pairingColourType) % 2 == 0)
                        {
                            resultText.text = whiteWon;
                            iconXPos = -iconXPos;
                        }
                        else
                        {
                            resultText.text = blackWon;
                        }
                    }
                    else
                    {
                        if (TournamentInfo.pairingColourType == (int)PlayerPairingColorType.FORCED_SURE_BALANCED
                            || (tempGameCheat.boardNo + TournamentInfo.pairingColourType) % 2 == 0)
                        {
                            resultText.text = blackWon;
                        }
                        else
                        {
                            resultText.text = whiteWon;
                            iconXPos = -iconXPos;
                        }
                    }

                    ViewUtils.SetXPos(trophyIcon.transform, iconXPos);
                }
                // Keeping the category here makes later calls show the same category. If a later
                // round has no game in it, nothing matches and the lists come out empty.
                categoryText.text = singleCategoryText.text = tempGameCheat.category;

                currentBoardID = tempGameCheat.boardID;
                moveTimeList = tempGameCheat.moveTimeList;
                amIWhite = tempGameCheat.amIWhite;

                int size = tempGameCheat.appSwitchList.Count;

                // Pairs each pause with the entry that follows it when that entry is a resume.
                // Every pass consumes at least one entry, so the loop ends. Example: [pause,
                // resume, pause, pause, resume] gives {p,r}, {p,-}, {p,r}, and a leading resume
                // gives {-,r}.
                for (int i = 0; i < size;)
                {
                    global::PlayerGameDetailedCheatData appData = new global::PlayerGameDetailedCheatData();
                    
                    if (tempGameCheat.appSwitchList[i].isPause)
                    {
                        appData.pauseData = tempGameCheat.appSwitchList[i++];
                    }
                    if (i < tempGameCheat.appSwitchList.Count && !tempGameCheat.appSwitchList[i].isPause)
                    {
                        appData.resumeData = tempGameCheat.appSwitchList[i++];
                    }
                    appSwithList.Add(appData);
                }

                if (tempGameCheat.remoteAppList != null)
                {
                    remoteAppDataList = tempGameCheat.remoteAppList;
                }
                break;
            }
        }

        // With no matching game, the graph gets an empty list and amIWhite stays true.
        moveTimeGraph.ShowMoveTimeGraph(moveTimeList, TournamentItem, amIWhite);

        // The current search text is passed in, so new data is filtered the same way as what the
        // user already typed.
        remoteAppDataScroller.SetData(remoteAppDataList, EMPTY_REMOTE_APP_MESSAGE_TEXT.Replace("<0>", roundAppDataResponse.name), searchPanel.text);
        appSwitchDataScroller.SetData(appSwithList, EMPTY_APP_SWITCH_MESSAGE_TEXT.Replace("<0>", roundAppDataResponse.name), searchPanel.text);

        // With no app switches, the portrait view moves to the move time tab. In landscape this
        // call does nothing.
        if (appSwithList.Count == 0)
        {
            SelectedMoveTimeButton(false);
        }
    }

    /// <summary>
    /// Offers the categories of the displayed response. Choosing a different one redisplays the
    /// same response filtered to that category, with no new request.
    /// </summary>
    public void OnCategoryButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        List<string> categoryList = new List<string>();

        foreach (PlayerGameCheatDetection tempCheatDetection in currentlySelectedData.playerCategoryGameList)
        {
            categoryList.Add(tempCheatDetection.category);
        }

        RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        rangeSelectionPopup.SetData("Select the Category"
            , categoryText.text
            , categoryList
            , (selectedName, selectedIndex) =>
            {
                if(!categoryText.text.Equals(selectedName))
                {
                    categoryText.text = selectedName;
                    displayRound(currentlySelectedData);
                }
            }
            );
        rangeSelectionPopup.showPopup();
    }

    /// <summary>
    /// Works only in portrait. isPreselecting suppresses the click sound and is passed inverted to
    /// SlidePanels. Nothing changes if the tab is already selected.
    /// </summary>
    public void SelectedAppSwitchButton(bool isPreselecting)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!appSwitchSelectedBG.activeSelf)
            {
                moveTimeSelectedBG.SetActive(false);
                appSwitchSelectedBG.SetActive(true);

                appSwitchButton.SetAsLastSibling();
                ViewUtils.SlidePanels(mainPanelList, mainPanelList[0], !isPreselecting, false);
            }        
        }      
    }

    public void SelectedMoveTimeButton(bool isPreselecting)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!moveTimeSelectedBG.activeSelf)
            {
                moveTimeSelectedBG.SetActive(true);
                appSwitchSelectedBG.SetActive(false);

                moveTimeButton.SetAsLastSibling();
                ViewUtils.SlidePanels(mainPanelList, mainPanelList[1], !isPreselecting, false);
            }
        }
        
    }

    /// <summary>
    /// Only a positive board ID is sent for watching; 0 from an unmatched or not yet loaded round
    /// shows the toast instead.
    /// </summary>
    public void OnShowGameClick()
    {
        AudioObject.Instance.PlayButtonClick();

        if (currentBoardID > 0)
        {
            BaseController.Instance.SendCompletedGameWatch(currentBoardID);
        }
        else
        {
            Toast.Instance.ShowToast("The game did not happen.", 2f, Toast.DisplayPosition.Bottom);
        }
    }

    public void OnSearchInput()
    {
        remoteAppDataScroller.OnSearchInput(searchPanel.text);
        appSwitchDataScroller.OnSearchInput(searchPanel.text);
    }

    /// <summary>
    /// Forces a canvas update so positions are current after buttons were shown or cloned. It then
    /// tweens the content over 0.5 s so the button lands at the scroller's origin. Example: content
    /// at x 0 with the button at x 300 moves the content to x -300.
    /// </summary>
    private void snapToMyPosition(Button selectedRound)
    {
        if (selectedRound != null)
        {
            RectTransform item = (RectTransform)selectedRound.transform;
            Canvas.ForceUpdateCanvases();

            Vector2 itemPos = (Vector2)roundsScroller.transform.InverseTransformPoint(item.position);
            roundsContent.DOAnchorPos((Vector2)roundsScroller.transform.InverseTransformPoint(roundsContent.position) - itemPos, 0.5f);
        }
    }

    private class PlayerGameDetailedCheatData
    {
        public AppSwitchData pauseData;
        public AppSwitchData resumeData;
    }
}
