/*
 * Shows the players of each unfinished tournament category in three tabs: all players, players who
 * missed selected rounds, and players excluded from the round being set up. The popup then sends a
 * pairing request. Awake lays out the tab buttons and their panels. SetLeaderboardData must then
 * run to bind one panel set to each unfinished category that the leaderboard also lists, and every
 * other method finds a category's panels by its position among those categories. Changing category
 * slides the per-category panels and rebuilds the round buttons. Toggling a round either asks
 * TournamentLobbyController for that round's data or recomputes the non-played list from responses
 * cached in GlobalData.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared state lives in selectedCategory, tournamentInfo, tournamentItem and leaderboardResponse,
/// all set by SetLeaderboardData. The refresh, category, round and pairing methods read that state,
/// so they only work after that call.
/// </summary>
public class PairingAnnouncementPopup : BasePopup
{
    [SerializeField]
    private HorizontalButtonScroller categoryButtonScroller;
    [SerializeField]
    private InputField searchInput;
    [SerializeField]
    private RectTransform bottomBarTransform;
    [SerializeField]
    private RectTransform listContentTransform;
    [SerializeField]
    private HorizontalButtonScroller nonPlayedRoundsScroller;

    /// <summary>
    /// Panel pools, one entry per category. Serialized entries are reused first, and index 0 is the
    /// template that is cloned into the same parent when more categories need panels. Clones are
    /// appended and kept, so these lists only grow across SetLeaderboardData calls.
    /// </summary>
    [SerializeField]
    private List<ExcludePlayerListPanel> allPlayerList;
    [SerializeField]
    private List<ExcludePlayerListPanel> nonPlayedPlayerList;
    [SerializeField]
    private List<ExcludePlayerListPanel> excludedPlayerList;

    /// <summary>
    /// The three tab content panels: index 0 is all players, 1 is non-played and 2 is excluded.
    /// Awake gives each one its tab button's x, and the Selected methods slide between them.
    /// </summary>
    [SerializeField]
    private List<Transform> mainPanelList;

    /// <summary>
    /// Pool of pairing time panels, parallel to the player list pools. OnStartPairingClick asks
    /// every entry to add its data, including entries not bound in the latest SetLeaderboardData
    /// call.
    /// </summary>
    [SerializeField]
    private List<PairingTimePanel> pairingTimePanelList;
    [SerializeField]
    private RectTransform pairingTimePanelListHolder;
    [SerializeField]
    private RectTransform startPairButton;

    [Space(20)]
    [SerializeField]
    private Button allPlayersButton;
    [SerializeField]
    private GameObject allPlayersSelectedImage;
    [SerializeField]
    private GameObject allPlayersNotifIcon;
    [SerializeField]
    private Text allPlayersNotifText;

    [Space(20)]
    [SerializeField]
    private Button nonPlayedButton;
    [SerializeField]
    private GameObject nonPlayedSelectedImage;
    [SerializeField]
    private GameObject nonPlayedNotifIcon;
    [SerializeField]
    private Text nonPlayedNotifText;

    [Space(20)]
    [SerializeField]
    private Button excludedPlayersButton;
    [SerializeField]
    private GameObject excludedPlayersSelectedImage;
    [SerializeField]
    private GameObject excludedPlayersNotifIcon;
    [SerializeField]
    private Text excludedPlayersNotifText;

    [Space(20)]
    [SerializeField]
    private Image allPlayersIcon;
    [SerializeField]
    private TMP_Text allPlayersText;
    [SerializeField]
    private Image nonPlayedIcon;
    [SerializeField]
    private TMP_Text nonPlayedText;
    [SerializeField]
    private Image excludedPlayersIcon;
    [SerializeField]
    private TMP_Text excludedPlayersText;

    /// <summary>
    /// Y positions for the search field, bottom bar and list top edge, chosen in SetLeaderboardData
    /// by whether the category scroller is shown. Each WITH value is 80 units lower than its
    /// WITHOUT value, and the list has separate values for landscape.
    /// </summary>
    private const int SEARCH_Y_WITH_CATEGORIES = -115;
    private const int SEARCH_Y_WITHOUT_CATEGORIES = -35;

    private const int BOTTOM_BAR_Y_WITH_CATEGORIES = -295;
    private const int BOTTOM_BAR_Y_WITHOUT_CATEGORIES = -215;

    private const int LIST_CONTENT_Y_WITH_CATEGORIES = -285;
    private const int LIST_CONTENT_Y_WITHOUT_CATEGORIES = -205;
    private const int LIST_CONTENT_LANDSCAPE_Y_WITH_CATEGORIES = -265;
    private const int LIST_CONTENT_LANDSCAPE_Y_WITHOUT_CATEGORIES = -185;

    /// <summary>
    /// Transforms of the panels bound to the current categories, in the order of unfinished
    /// categories found in the leaderboard. They are rebuilt on every SetLeaderboardData and passed
    /// to SlidePanels, so position i matches the i-th such category.
    /// </summary>
    private List<Transform> allPlayerCategoryListTransform = new List<Transform>();
    private List<Transform> nonPlayedPlayerCategoryListTransform = new List<Transform>();
    private List<Transform> excludedPlayersCategoryListTransform = new List<Transform>();
    private List<Transform> pairingTimePanelTransformList = new List<Transform>();

    /// <summary>
    /// True while Awake preselects the excluded tab. It suppresses the click sound and makes the
    /// Selected methods pass false as SlidePanels' third argument.
    /// </summary>
    private bool isPreselecting = true;

    #region PrivateVariables
    /// <summary>
    /// Category whose panels are shown. It is set in SetLeaderboardData and onCategoryChange and
    /// read by the refresh, round and pairing handlers. It is not reset between SetLeaderboardData
    /// calls.
    /// </summary>
    private TournamentCategory selectedCategory;
    private TournamentInfo tournamentInfo;
    private TournamentItem tournamentItem;
    private TournamentLeaderboardResponse leaderboardResponse;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Portrait logo bounds. Landscape widens the width to 250 and takes the height from the
        // tab button, minus 10.
        int defaultLogoHeight = 70;
        int logoMaxWidth = 220;

        if (GlobalData.Instance.IsLandscape)
        {
            logoMaxWidth = 250;
            defaultLogoHeight = (int)((RectTransform)allPlayersButton.transform).rect.height - 10;
        }

        int totalButtons = 3;

        // Splits the parent's width evenly among the three tabs, starting at the left-most centre.
        // Example: a 900-wide parent gives 300 per tab and x positions -300, 0 and 300.
        float totalWidth = ((RectTransform)allPlayersButton.transform.parent.transform).rect.width;
        float singleButtonWidth = totalWidth / totalButtons;
        float xPos = (singleButtonWidth - totalWidth) * 0.5f;

        //Repositioning main buttons
        ViewUtils.SetWidth(allPlayersButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(allPlayersButton.transform, xPos);
        // Each content panel takes its tab button's x, so the order of mainPanelList must match
        // the button order.
        ViewUtils.SetXPos(mainPanelList[0], xPos);

        xPos += singleButtonWidth;

        ViewUtils.SetWidth(nonPlayedButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(nonPlayedButton.transform, xPos);
        ViewUtils.SetXPos(mainPanelList[1], xPos);

        xPos += singleButtonWidth;

        ViewUtils.SetWidth(excludedPlayersButton.transform, singleButtonWidth);
        ViewUtils.SetXPos(excludedPlayersButton.transform, xPos);
        ViewUtils.SetXPos(mainPanelList[2], xPos);

        //Landscape stuffs
        if (GlobalData.Instance.IsLandscape)
        {
            handleLandscapeView(singleButtonWidth, logoMaxWidth, defaultLogoHeight);
        }
        else
        {
            // Portrait opens on the excluded tab. The Selected methods return early in landscape,
            // so only portrait preselects. isPreselecting is lowered again so later taps play the
            // sound.
            isPreselecting = true;
            SelectedExcluded();
            isPreselecting = false;
        }
    }

    /// <summary>
    /// Landscape layout: raises the list's bottom edge, moves the pairing time holder and start
    /// button, then places each tab's icon and label side by side, centred in the button.
    /// </summary>
    private void handleLandscapeView(float singleButtonWidth, int logoMaxWidth, int logoMaxHeight)
    {
        listContentTransform.offsetMin = new Vector2(listContentTransform.offsetMin.x, 110);

        // The holder takes the start button's y before the button moves to the excluded tab's x,
        // so both end up sharing that y.
        ViewUtils.SetYPos(pairingTimePanelListHolder, startPairButton.localPosition.y);
        ViewUtils.SetXPos(startPairButton, excludedPlayersButton.transform.localPosition.x);

        // Width left for a label after reserving the logo's maximum width; each label uses its
        // preferred width, capped at this value. Example: a 300-wide tab with a 250 logo leaves
        // 50, so a label preferring 80 gets 50 and one preferring 30 keeps 30.
        singleButtonWidth = singleButtonWidth - logoMaxWidth;

        float allPlayerTextWidth = allPlayersText.preferredWidth < singleButtonWidth ? allPlayersText.preferredWidth : singleButtonWidth;
        float nonPlayedTextWidth = nonPlayedText.preferredWidth < singleButtonWidth ? nonPlayedText.preferredWidth : singleButtonWidth;
        float excludedPlayersTextWidth = excludedPlayersText.preferredWidth < singleButtonWidth ? excludedPlayersText.preferredWidth : singleButtonWidth;

        ViewUtils.SetSize(allPlayersText.transform, allPlayerTextWidth, logoMaxHeight);
        ViewUtils.SetSize(nonPlayedText.transform, nonPlayedTextWidth, logoMaxHeight);
        ViewUtils.SetSize(excludedPlayersText.transform, excludedPlayersTextWidth, logoMaxHeight);

        // Icons are sized within the logo bounds by SetNativeSize, so their widths are read back
        // from their rects below instead of assumed.
        ViewUtils.SetNativeSize(allPlayersIcon, logoMaxWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(nonPlayedIcon, logoMaxWidth, logoMaxHeight);
        ViewUtils.SetNativeSize(excludedPlayersIcon, logoMaxWidth, logoMaxHeight);

        int horizonatlMargin = 10;

        // Centres icon, margin and label as one group by shifting the icon left by half the extra
        // width. Example: icon 100, margin 10, label 50 gives a total of 160 and icon x -30, and
        // the label x is 100 * 0.5 + 10 = 60.
        float totalWidth = allPlayersIcon.rectTransform.rect.width + horizonatlMargin + allPlayerTextWidth;
        float xPos = (allPlayersIcon.rectTransform.sizeDelta.x - totalWidth) * 0.5f;
        float yPos = 0;
        ViewUtils.SetPosition(allPlayersIcon.transform, xPos, yPos);

        xPos = allPlayersIcon.rectTransform.sizeDelta.x * 0.5f + horizonatlMargin;
        ViewUtils.SetPosition(allPlayersText.transform, xPos, yPos);

        // Same centring for the other two tabs, except that the total uses a fixed 20 while the
        // label still sits horizonatlMargin past the icon's half width.
        totalWidth = nonPlayedIcon.rectTransform.rect.width + 20 + nonPlayedTextWidth;
        xPos = (nonPlayedIcon.rectTransform.sizeDelta.x - totalWidth) * 0.5f;
        ViewUtils.SetPosition(nonPlayedIcon.transform, xPos, yPos);

        xPos = nonPlayedIcon.rectTransform.sizeDelta.x * 0.5f + horizonatlMargin;
        ViewUtils.SetPosition(nonPlayedText.transform, xPos, yPos);

        totalWidth = excludedPlayersIcon.rectTransform.rect.width + 20 + excludedPlayersTextWidth;
        xPos = (excludedPlayersIcon.rectTransform.sizeDelta.x - totalWidth) * 0.5f;
        ViewUtils.SetPosition(excludedPlayersIcon.transform, xPos, yPos);

        xPos = excludedPlayersIcon.rectTransform.sizeDelta.x * 0.5f + horizonatlMargin;
        ViewUtils.SetPosition(excludedPlayersText.transform, xPos, yPos);

    }

    /// <summary>
    /// Passes the filter to every pooled panel, bound or not, so switching category or tab shows
    /// lists that are already filtered.
    /// </summary>
    public void OnSearchInput(string searchString)
    {
        foreach (var allPlayerItem in allPlayerList)
        {
            allPlayerItem.OnSearchInput(searchString);
        }
        foreach (var nonPlayedItem in nonPlayedPlayerList)
        {
            nonPlayedItem.OnSearchInput(searchString);
        }
        foreach (var excludedPlayerItem in excludedPlayerList)
        {
            excludedPlayerItem.OnSearchInput(searchString);
        }
    }

    #region PUBLIC FUNCTIONS

    /// <summary>
    /// Binds a tournament and builds one panel set per unfinished category that leaderboardResponse
    /// also contains. It must run before RefreshList, RefreshNonPlayedPlayersView or
    /// OnStartPairingClick, which all read the stored data.
    /// </summary>
    public void SetLeaderboardData(TournamentItem tournamentItem, TournamentInfo tournamentInfo,
                                    TournamentLeaderboardResponse leaderboardResponse)
    {
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        this.leaderboardResponse = leaderboardResponse;

        RectTransform searchSection = (RectTransform)searchInput.transform;

        // The scroller and shifted layout appear only with two or more categories. The count
        // includes finished categories, even though those get no button.
        if (tournamentInfo.categoryList.Count > 1)
        {
            categoryButtonScroller.gameObject.SetActive(true);
            searchSection.anchoredPosition = new Vector2(searchSection.anchoredPosition.x, SEARCH_Y_WITH_CATEGORIES);
            bottomBarTransform.anchoredPosition = new Vector2(bottomBarTransform.anchoredPosition.x, BOTTOM_BAR_Y_WITH_CATEGORIES);

            listContentTransform.offsetMax = new Vector2(listContentTransform.offsetMax.x,
                GlobalData.Instance.IsLandscape ? LIST_CONTENT_LANDSCAPE_Y_WITH_CATEGORIES : LIST_CONTENT_Y_WITH_CATEGORIES);
        }
        else
        {
            categoryButtonScroller.gameObject.SetActive(false);
            searchSection.anchoredPosition = new Vector2(searchSection.anchoredPosition.x, SEARCH_Y_WITHOUT_CATEGORIES);
            bottomBarTransform.anchoredPosition = new Vector2(bottomBarTransform.anchoredPosition.x, BOTTOM_BAR_Y_WITHOUT_CATEGORIES);

            listContentTransform.offsetMax = new Vector2(listContentTransform.offsetMax.x,
                GlobalData.Instance.IsLandscape ? LIST_CONTENT_LANDSCAPE_Y_WITHOUT_CATEGORIES : LIST_CONTENT_Y_WITHOUT_CATEGORIES);
        }

        allPlayerCategoryListTransform.Clear();
        nonPlayedPlayerCategoryListTransform.Clear();
        excludedPlayersCategoryListTransform.Clear();
        pairingTimePanelTransformList.Clear();

        // Restores the category chosen earlier for this tournament, stored under a key built from
        // the tournament id.
        int lastSelectedCategoryId = LocalStorageUtils.getIntValue("TournamentCategory" + tournamentInfo.tID);

        List<string> categoryNameList = new List<string>();
        int totalCount = tournamentInfo.categoryList.Count;

        int panelCount = 0;
        for (int i = 0; i < totalCount; i++)
        {
            TournamentCategory category = tournamentInfo.categoryList[i];

            // A category whose current round has reached its total is finished and gets no panel.
            // Every loop in this class skips such categories the same way, which keeps panel
            // indexes aligned.
            if (category.currentRound >= category.totalRounds)
                continue;

            foreach (var leaderCategory in leaderboardResponse.categoryList)
            {
                if (category.categoryID == leaderCategory.categoryID)
                {
                    categoryNameList.Add(category.categoryName);

                    // The stored id wins. Otherwise the first eligible category is taken, but only
                    // while selectedCategory is null, so a category kept from an earlier call can
                    // stay selected.
                    if (lastSelectedCategoryId == category.categoryID)
                    {
                        selectedCategory = category;
                    }
                    else if (selectedCategory == null)
                    {
                        selectedCategory = category;
                    }

                    ExcludePlayerListPanel allPlayerPanel, nonPlayedHistoryPanel, excludedPalyedPanel;
                    PairingTimePanel pairingPanel;
                    // Reuses the pooled panel at this index, or clones index 0 when the pool is
                    // short. Example: three serialized panels and five eligible categories clone
                    // two more, growing each pool to five.
                    if (panelCount < allPlayerList.Count)
                    {
                        allPlayerPanel = allPlayerList[panelCount];
                        nonPlayedHistoryPanel = nonPlayedPlayerList[panelCount];
                        excludedPalyedPanel = excludedPlayerList[panelCount];
                        pairingPanel = pairingTimePanelList[panelCount];
                    }
                    else
                    {
                        allPlayerPanel = Instantiate<ExcludePlayerListPanel>(allPlayerList[0], allPlayerList[0].transform.parent, false);
                        nonPlayedHistoryPanel = Instantiate<ExcludePlayerListPanel>(nonPlayedPlayerList[0], nonPlayedPlayerList[0].transform.parent, false);
                        excludedPalyedPanel = Instantiate<ExcludePlayerListPanel>(excludedPlayerList[0], excludedPlayerList[0].transform.parent, false);
                        pairingPanel = Instantiate<PairingTimePanel>(pairingTimePanelList[0], pairingTimePanelList[0].transform.parent, false);

                        allPlayerList.Add(allPlayerPanel);
                        nonPlayedPlayerList.Add(nonPlayedHistoryPanel);
                        excludedPlayerList.Add(excludedPalyedPanel);
                        pairingTimePanelList.Add(pairingPanel);
                    }

                    allPlayerCategoryListTransform.Add(allPlayerPanel.transform);
                    nonPlayedPlayerCategoryListTransform.Add(nonPlayedHistoryPanel.transform);
                    excludedPlayersCategoryListTransform.Add(excludedPalyedPanel.transform);
                    pairingTimePanelTransformList.Add(pairingPanel.transform);

                    // The last argument is true while pairing has not yet been announced for this
                    // category.
                    pairingPanel.SetData(category, totalCount > 1, !TournamentLobbyController.Instance.HasPairingAnnounced(category.categoryID));

                    panelCount++;
                    // The break gives each category at most one panel, even if the leaderboard
                    // lists its id twice.
                    break;
                }
            }
        }

        // This second pass walks the same eligible categories in the same order, so panelIndex
        // here equals the index the first pass assigned.
        int panelIndex = 0;
        for (int i = 0; i < totalCount; i++)
        {
            TournamentCategory category = tournamentInfo.categoryList[i];
            if (category.currentRound >= category.totalRounds)
                continue;

            foreach (var leaderCategory in leaderboardResponse.categoryList)
            {
                if (leaderCategory.categoryID == category.categoryID)
                {
                    List<TournamentPlayer> excludedRoundsPlayers = new List<TournamentPlayer>();

                    // Round whose exclusions are shown: the next round once pairing has been
                    // announced, otherwise round 1. Example: currentRound 2 with pairing announced
                    // gives 3.
                    int currentRoundNo = TournamentLobbyController.Instance.HasPairingAnnounced(category.categoryID) ?
                        category.currentRound + 1 : 1;

                    foreach (var playerItem in leaderCategory.playerList)
                    {
                        // Players whose excludedRounds is null count as not excluded.
                        if (playerItem.excludedRounds != null && playerItem.excludedRounds.Contains(currentRoundNo))
                        {
                            excludedRoundsPlayers.Add(playerItem);
                        }
                    }

                    // The non-played panel starts empty and is filled later from the selected
                    // rounds by RefreshNonPlayedPlayersView.
                    nonPlayedPlayerList[panelIndex].SetData(new List<TournamentPlayer>(), "Everyone played in the selected Round(s)", searchInput.text);

                    allPlayerList[panelIndex].SetData(leaderCategory.playerList, 
                        "No Players are added in the Category : <0>".Replace("<0>", category.categoryName), searchInput.text);
                    excludedPlayerList[panelIndex].SetData(excludedRoundsPlayers, 
                        ("No Players are Excluded for the Round : <0>").Replace("<0>", currentRoundNo.ToString()), searchInput.text);

                    panelIndex++;

                    break;
                }
            }
        }

        // The callback skips onCategoryChange when the tapped name is already the selected
        // category.
        categoryButtonScroller.SetupButtonList(categoryNameList, (selectedCategoryName) => {
            if (!selectedCategory.categoryName.Equals(selectedCategoryName))
            {
                onCategoryChange(selectedCategoryName);
            }
        });
        // At least one eligible category must exist by this point, because selectedCategory is
        // read without a check.
        categoryButtonScroller.SelectButton(selectedCategory.categoryName, false);

        setupNonPlayedRoundsOnCategoryChange();
        // Slides all four panel groups to the selected category's index; this also rebuilds the
        // round buttons again.
        onCategoryChange(selectedCategory.categoryName);
    }

    /// <summary>
    /// Applies a new leaderboard to the selected category only. It recomputes that category's
    /// excluded players with the same round rule as SetLeaderboardData and refreshes its
    /// all-players and excluded panels using the current search text. The non-played panel is left
    /// as it is.
    /// </summary>
    public void RefreshList(TournamentLeaderboardResponse leaderboardResponse)
    {
        this.leaderboardResponse = leaderboardResponse;

        string searchString = searchInput.text;

        int totalCount = tournamentInfo.categoryList.Count;
        int panelIndex = 0;
        for (int i = 0; i < totalCount; i++)
        {
            TournamentCategory category = tournamentInfo.categoryList[i];

            if (category.currentRound >= category.totalRounds)
                continue;

            // panelIndex counts the unfinished categories before the selected one. The outer break
            // ends the loop once the selected category is reached, whether or not the leaderboard
            // contains it.
            if (category.categoryID == selectedCategory.categoryID)
            {
                foreach (var leaderCategory in this.leaderboardResponse.categoryList)
                {
                    if (leaderCategory.categoryID == category.categoryID)
                    {
                        List<TournamentPlayer> excludedRoundsPlayers = new List<TournamentPlayer>();

                        int currentRoundNo = TournamentLobbyController.Instance.HasPairingAnnounced(leaderCategory.categoryID) ?
                            category.currentRound + 1 : 1;

                        foreach (var playerItem in leaderCategory.playerList)
                        {
                            if (playerItem.excludedRounds != null && playerItem.excludedRounds.Contains(currentRoundNo))
                            {
                                excludedRoundsPlayers.Add(playerItem);
                            }
                        }

                        excludedPlayerList[panelIndex].RefreshList(excludedRoundsPlayers, searchString);
                        allPlayerList[panelIndex].RefreshList(leaderCategory.playerList, searchString);
                        break;
                    }
                }
                break;
            }

            panelIndex++;
        }
    }

    #region EVENT LISTENERS

    /// <summary>
    /// Finds the unfinished category with this name, makes it selected, slides each of the four
    /// per-category groups to its index and rebuilds the round buttons. A name with no match
    /// changes nothing.
    /// </summary>
    private void onCategoryChange(object selectedCategoryName)
    {
        int totalCount = tournamentInfo.categoryList.Count;
        int panelIndex = 0;
        for (int i = 0; i < totalCount; i++)
        {
            TournamentCategory category = tournamentInfo.categoryList[i];

            if (category.currentRound >= category.totalRounds)
                continue;

            if (category.categoryName.Equals(selectedCategoryName))
            {
                selectedCategory = category;

                ViewUtils.SlidePanels(allPlayerCategoryListTransform, allPlayerCategoryListTransform[panelIndex], true, false, true);
                ViewUtils.SlidePanels(nonPlayedPlayerCategoryListTransform, nonPlayedPlayerCategoryListTransform[panelIndex], true, false, true);
                ViewUtils.SlidePanels(excludedPlayersCategoryListTransform, excludedPlayersCategoryListTransform[panelIndex], true, false, true);
                ViewUtils.SlidePanels(pairingTimePanelTransformList, pairingTimePanelTransformList[panelIndex], true, false, true);

                setupNonPlayedRoundsOnCategoryChange();

                break;
            }

            panelIndex++;
        }
    }

    /// <summary>
    /// Builds one button per round up to currentRound, labelled from 1, and selects the latest one.
    /// Example: currentRound 3 gives buttons 1, 2 and 3 with 3 selected; currentRound 0 gives no
    /// buttons.
    /// </summary>
    private void setupNonPlayedRoundsOnCategoryChange()
    {
        List<string> nonPlayedRoundNoList = new List<string>();
        for (int i = 0; i < selectedCategory.currentRound; i++)
        {
            nonPlayedRoundNoList.Add((i + 1).ToString());
        }
        nonPlayedRoundsScroller.SetupButtonList(nonPlayedRoundNoList, onNonPlayedRoundsClick);
        nonPlayedRoundsScroller.SelectButton(selectedCategory.currentRound.ToString(), true);
    }

    /// <summary>
    /// Runs when a round button is toggled. A round that is now selected triggers a request to
    /// TournamentLobbyController for that round. A deselected round needs no request, so the view
    /// is recomputed at once from cached responses.
    /// </summary>
    private void onNonPlayedRoundsClick(object roundNo)
    {
        List<string> selectedRounds = nonPlayedRoundsScroller.GetSelectedButtonList;

        if (selectedRounds.Contains(roundNo?.ToString() ?? ""))
        {
            TournamentLobbyController.Instance.GetNonPlayedPlayersList(int.Parse(roundNo?.ToString() ?? ""), selectedCategory.categoryID);
        }
        else
        {
            RefreshNonPlayedPlayersView();
        }
    }

    /// <summary>
    /// Shows players who missed every selected round. The id lists cached in GlobalData for each
    /// round are intersected, then the selected category's leaderboard players with those ids are
    /// shown in leaderboard order.
    /// </summary>
    public void RefreshNonPlayedPlayersView()
    {
        List<string> selectedRounds = nonPlayedRoundsScroller.GetSelectedButtonList;

        List<long> relevantPlayersList = new List<long>();

        // Despite its name, this becomes true after the first round is processed. The first
        // response seeds the list, and later responses only remove ids from it.
        bool firstPass = false;

        // With no rounds selected the id list stays empty, so the panel shows no players.
        foreach (string roundNo in selectedRounds)
        {
            NonPlayedPlayersResponse nonPlayedPlayersResponse =
                GlobalData.Instance.GetNonPlayedPlayersResponse(tournamentItem.tID, int.Parse(roundNo), selectedCategory.categoryID);

            if (firstPass)
            {
                //Now we have to remove the unmatching players from the list to form the intersection of the two lists
                for (int i = 0, remainingCount = relevantPlayersList.Count; i < remainingCount; i++)
                {
                    if (!nonPlayedPlayersResponse.playerList.Contains(relevantPlayersList[i]))
                    {
                        relevantPlayersList.RemoveAt(i);
                        i--;
                        remainingCount--;
                    }
                }
            }
            else//It is the first pass, directly assign the playerList to the relevantPlayersList
            {
                relevantPlayersList.AddRange(nonPlayedPlayersResponse.playerList);
            }

            firstPass = true;
        }

        List<TournamentPlayer> nonPlayedPlayers = new List<TournamentPlayer>();

        int totalCount = tournamentInfo.categoryList.Count;
        int panelIndex = 0;
        for (int i = 0; i < totalCount; i++)
        {
            TournamentCategory category = tournamentInfo.categoryList[i];

            if (category.currentRound >= category.totalRounds)
                continue;

            // panelIndex counts the unfinished categories before the selected one, the same way
            // RefreshList does.
            if (selectedCategory.categoryID == category.categoryID)
            {
                foreach (var leaderCategory in leaderboardResponse.categoryList)
                {
                    if (leaderCategory.categoryID == category.categoryID)
                    {
                        foreach (var player in leaderCategory.playerList)
                        {
                            if (relevantPlayersList.Contains(player.playerId))
                            {
                                nonPlayedPlayers.Add(player);
                            }
                        }

                        // Returns once the panel is refreshed. A selected category missing from
                        // the leaderboard falls through to the break, and nothing is refreshed.
                        nonPlayedPlayerList[panelIndex].RefreshList(nonPlayedPlayers, searchInput.text);
                        return;
                    }
                }
                break;
            }
            panelIndex++;
        }
    }

    /// <summary>
    /// All-players tab handler, which does nothing in landscape. A tap on the tab that is already
    /// highlighted only plays the sound. Otherwise the highlights are cleared, the content slides
    /// to panel 0, and the button moves to last among its siblings so it renders on top.
    /// </summary>
    public void SelectedAllPlayers()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!allPlayersSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[0], !isPreselecting, false, true);

                allPlayersSelectedImage.SetActive(true);
                allPlayersButton.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Same flow as SelectedAllPlayers for the non-played tab and panel 1.
    /// </summary>
    public void SelectedNonPlayed()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!nonPlayedSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[1], !isPreselecting, false, true);

                nonPlayedSelectedImage.SetActive(true);
                nonPlayedButton.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Same flow for the excluded tab and panel 2; Awake calls it with isPreselecting raised.
    /// </summary>
    public void SelectedExcluded()
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (!excludedPlayersSelectedImage.activeSelf)
            {
                clearAllSelection();

                ViewUtils.SlidePanels(mainPanelList, mainPanelList[2], !isPreselecting, false, true);


                excludedPlayersSelectedImage.SetActive(true);
                excludedPlayersButton.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Hides all three highlights so that only the one the caller turns on next remains.
    /// </summary>
    private void clearAllSelection()
    {
        allPlayersSelectedImage.SetActive(false);
        nonPlayedSelectedImage.SetActive(false);
        excludedPlayersSelectedImage.SetActive(false);
    }

    /// <summary>
    /// Builds a DoPairingRequest from the pairing time panels and checks that each requested
    /// unfinished category keeps at least two players who are not excluded. It sends the request
    /// only if every check passes; a failed check shows a popup and sends nothing.
    /// </summary>
    public void OnStartPairingClick()
    {
        AudioObject.Instance.PlayButtonClick();

        DoPairingRequest doPairingRequest = new DoPairingRequest();
        doPairingRequest.tID = TournamentLobbyController.Instance.TournamentID;
        doPairingRequest.categoryCurrentRound = new List<int>();
        doPairingRequest.categoryIdList = new List<int>();
        doPairingRequest.timeInMinsList = new List<int>();

        // Each panel appends to the three parallel lists, so matching positions describe one
        // category. categoryCurrentRound staying empty means no panel added anything.
        foreach (var panel in pairingTimePanelList)
        {
            panel.FillDoPairingData(doPairingRequest.categoryCurrentRound, doPairingRequest.categoryIdList,
                doPairingRequest.timeInMinsList);
        }

        int panelIndex = 0;
        foreach (var category in tournamentInfo.categoryList)
        {
            if (category.currentRound >= category.totalRounds)
                continue;

            if (doPairingRequest.categoryIdList.Contains(category.categoryID))
            {
                int index = panelIndex;
                // The excluded count comes from the panel at this category's index. Example: 5
                // players with 4 excluded leaves 1, which is fewer than 2, so the popup appears
                // and the request is dropped.
                int totalExcludedPlayers = excludedPlayerList[index].TotalPlayers;
                foreach (var catResponse in leaderboardResponse.categoryList)
                {
                    if (catResponse.categoryID == category.categoryID)
                    {
                        if ((catResponse.playerList.Count - totalExcludedPlayers) >= 2)
                        {
                            break;
                        }
                        else
                        {
                            string s = "All the players of the\ncategory categoryName are excluded.\n\nPlease include at least\n2 players to do pairing.";

                            // The word categoryName in the text is replaced with the quoted
                            // category name.
                            string message = s.Replace("categoryName", "'" + category.categoryName + "'");
                            InformationPopup infoPopup = PrefabHandler.Instance
                                .getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                            infoPopup.SetMessage("No Players Added", message, "Okay");
                            infoPopup.SetPopupHeight(450);
                            infoPopup.showPopup();
                            return;
                        }
                    }
                }
            }

            panelIndex++;
        }

        // Reached only when every requested category passed the check. An empty request shows a
        // toast instead of being sent.
        if (doPairingRequest.categoryCurrentRound.Count == 0)
        {
            Toast.Instance.ShowToast("Please select at least 1 category's Do Pairing.", 2,
                Toast.DisplayPosition.Bottom);
        }
        else
        {
            MessageHandler.Instance.SendMessage(doPairingRequest);
        }
    }

    #endregion
    #endregion
}
