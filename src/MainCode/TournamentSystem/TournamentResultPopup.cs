/*
 * Shows a tournament's prize results in a popup: a header info view with a category picker and
 * search box, and one or more winner lists with a bottom bar of buttons that switches between
 * them. SetData stores the server response, works out which prize items the current viewer may
 * print certificates for, then calls refreshView. refreshView runs again each time the info view
 * reports a category change. It rebuilds the winner windows for the selected category, reusing
 * instances created earlier and adding more when needed. Each window reports back through
 * viewLoadCallback, and button taps go through bottomBarButtonSelect to slide the chosen window
 * into view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using static CommonLib.CommonUtils;
using CommonLib.WaitForResult;
using CommonLib.AsyncTask;
using DataContracts;
using TournamentSystemContracts;
using Messages;
using ExtensionMethods;
using System;

public class TournamentResultPopup : BasePopup
{
    #region Serialized Fields

    [SerializeField]
    private Transform contentHolder = null;
    [SerializeField]
    private GameObject bottomBar = null;
    /// <summary>
    /// Grows at runtime when more windows are needed than buttons exist; new entries are clones of
    /// element 0 placed under the same parent.
    /// </summary>
    [SerializeField]
    private List<BottomBarButton> prizeButtonList = null;

    #endregion

    #region Private Fields

    private TournamentInfoView infoView = null;
    /// <summary>
    /// Created in Awake with one entry and only ever extended, so windows made for an earlier
    /// category are reused rather than rebuilt.
    /// </summary>
    private List<TournamentWinnersDisplay> winnersDisplayList = null;
    /// <summary>
    /// Holds the windows shown by the latest refresh, in button order, so a button's index selects
    /// its panel here; clearAll hides and empties it.
    /// </summary>
    private List<Transform> winnersDisplayTransformList = null;
    /// <summary>
    /// Null until SetData runs, so the three properties below throw a NullReferenceException if
    /// read earlier.
    /// </summary>
    private TournamentResultResponse resultResponse = null;
    /// <summary>
    /// False until the first button selection after the windows load, so the first slide snaps into
    /// place and later ones animate.
    /// </summary>
    private bool animatePanelSlide;
    /// <summary>
    /// Counts windows whose load callback is still pending; viewLoadCallback decrements it.
    /// </summary>
    private int totalDisplayingWindows;

    #endregion

    #region Public Fields

    /// <summary>
    /// Parallel to CertificatePrizeItemList: entry i is the category name of prize item i.
    /// </summary>
    public List<string> CertificateCategoryNameList { get; } = new List<string>();
    public List<PrizeItem> CertificatePrizeItemList { get; } = new List<PrizeItem>();

    public TournamentItem TournamentItem { get { return resultResponse.tournamentItem; } }
    public TournamentInfo TournamentInfo { get { return resultResponse.tournamentInfo; } }
    public List<TournamentTeam> TeamList { get { return resultResponse.teamList; } }
    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        // The info view is created before the first winners display so it comes first under
        // contentHolder.
        infoView = PrefabHandler.Instance.getNewPrefab<TournamentInfoView>(contentHolder, true);
        winnersDisplayList = new List<TournamentWinnersDisplay>();
        winnersDisplayTransformList = new List<Transform>();

        winnersDisplayList.Add(PrefabHandler.Instance.getNewPrefab<TournamentWinnersDisplay>(contentHolder, true));
    }

    #endregion

    #region Public methods

    public void SetData(TournamentResultResponse tournamentResult)
    {
        resultResponse = tournamentResult;

        CertificatePrizeItemList.Clear();
        CertificateCategoryNameList.Clear();

        // Clears locally stored flags keyed by this tournament's ID each time results are shown.
        LocalStorageUtils.clearData("WatchedWishingVideo" + tournamentResult.tID);
        LocalStorageUtils.clearData("TournamentTermsAndConditions" + tournamentResult.tID);
        // Arbiters see every prize item, so the viewer ID list stays empty and unused for them.
        bool isArbiter = Utilities.AmIChiefOrDeputyChiefArbiter(TournamentItem);
        List<long> viewerIDList = new List<long>();

        if (!isArbiter)
        {
            // For an institution user with userType above 1, the viewer list is the institution's
            // members; otherwise a team tournament (tType 1) uses the players of the team whose
            // c_vc list holds this player.
            if (GlobalData.Instance.CurrentInstitutionID > 0 && PlayerInfo.Instance.userType > 1)
            {
                viewerIDList = SQLConnection.Instance.GetMembersList();
            }
            else if (tournamentResult.tournamentItem.tType == 1)
            {
                foreach (TournamentTeam team in resultResponse.teamList)
                {
                    if (team.c_vc.Contains(PlayerInfo.Instance.playerId))
                    {
                        viewerIDList = team.players;
                        break;
                    }
                }
            }

            // Falls back to the player alone when no member list or team applied, or when it came
            // back empty.
            if (viewerIDList.Count == 0)
            {
                viewerIDList.Add(PlayerInfo.Instance.playerId);
            }
        }

        List<long> PlayerList = new List<long>();

        if (resultResponse.prizeCategoryList != null)
        {
            foreach (PrizeCategory prizeCategory in resultResponse.prizeCategoryList)
            {
                foreach (PrizeItem prizeItem in prizeCategory.prizeList)
                {
                    // Prize slots with no player assigned are skipped.
                    if (prizeItem.player == null)
                        continue;
                    if (isArbiter || viewerIDList.Contains(prizeItem.player.playerId))
                    {
                        // A player can win in several categories, so PlayerList stays distinct
                        // while the certificate lists get one entry per prize.
                        if (!PlayerList.Contains(prizeItem.player.playerId))
                        {
                            PlayerList.Add(prizeItem.player.playerId);
                        }

                        CertificatePrizeItemList.Add(prizeItem);
                        CertificateCategoryNameList.Add(prizeCategory.prizeListName);
                    }
                }
            }
        }

        // Callbacks in order: category change rebuilds the windows, search text change filters
        // every existing window, and the third does nothing.
        infoView.SetData(tournamentResult.tournamentItem, tournamentResult.tournamentInfo, true, PlayerList, () =>
        {
            refreshView();
        }, () =>
        {
            string search = infoView.SearchString;
            if (winnersDisplayList != null)
            {
                foreach (TournamentWinnersDisplay display in winnersDisplayList)
                {
                    display.FilterResults(infoView.SearchString);
                }
            }
        }, () =>
        {
        });

        // On first open, the category saved in local storage for this tournament is restored;
        // otherwise the first category's ID is used, which assumes categoryList has at least one
        // entry.
        if (infoView.SelectedCategory == null)
        {
            int index = 0;
            if (LocalStorageUtils.hasEntry("TournamentCategory" + tournamentResult.tournamentInfo.tID))
            {
                index = LocalStorageUtils.getIntValue("TournamentCategory" + tournamentResult.tournamentInfo.tID);
            }
            else
            {
                index = tournamentResult.tournamentInfo.categoryList[0].categoryID;
            }

            infoView.SetCurrentCategory(index, false);
        }

        refreshView();
    }

    private void refreshView()
    {
        // Hides the windows and buttons from the previous category before building the new set.
        clearAll();
        int countPrizeCategory = resultResponse.prizeCategoryList != null ? resultResponse.prizeCategoryList.Count : 0;

        List<PrizeCategory> displayThesePrizes = new List<PrizeCategory>();
        int playerCount = 0;

        for (int i = 0; i < countPrizeCategory; i++)
        {
            // Several prize categories can share one tournament category; the count shown in the
            // info view comes from the first match only.
            if (infoView.SelectedCategory.categoryID == resultResponse.prizeCategoryList[i].categoryID)
            {
                if (playerCount == 0)
                {
                    playerCount = resultResponse.prizeCategoryList[i].prizeList.Count;
                }
                displayThesePrizes.Add(resultResponse.prizeCategoryList[i]);
            }
        }

        infoView.CategoryPlayersCount = playerCount;

        winnersDisplayTransformList.Clear();
        countPrizeCategory = displayThesePrizes.Count;
        int displayWindows = winnersDisplayList.Count;
        // allButtons is the number of existing windows that will be reused, the smaller of
        // categories needed and windows available.
        int allButtons = countPrizeCategory < displayWindows ? countPrizeCategory : displayWindows;
        // Without a bottom bar (one category) only 10 units are reserved below the lists; with a
        // bar, 100 in landscape or 110 in portrait.
        float bottomPadding = countPrizeCategory < 2 ? 10 : (GlobalData.Instance.IsLandscape ? 100 : 110);
        float topPadding = infoView.transform.rectTransform().sizeDelta.y + 20;
        // Up to three categories get one window each. With two categories and one existing window,
        // the first loop counts 1 and the second creates one window and one button, so two loads
        // are awaited.
        if (countPrizeCategory <= 3)
        {
            for (int i = 0; i < allButtons; i++)
            {
                totalDisplayingWindows++;
                prizeButtonList[i].DisableInLandscape = true;
            }

            for (int i = displayWindows; i < countPrizeCategory; i++)
            {
                totalDisplayingWindows++;
                TournamentWinnersDisplay thisWashingPowder = PrefabHandler.Instance.getNewPrefab<TournamentWinnersDisplay>(contentHolder, true);
                winnersDisplayList.Add(thisWashingPowder);
                BottomBarButton prizeButton = (BottomBarButton)Instantiate(prizeButtonList[0], prizeButtonList[0].transform.parent, false);
                prizeButton.DisableInLandscape = true;
                prizeButtonList.Add(prizeButton);
            }

            setPanelSize(countPrizeCategory, topPadding, bottomPadding);

            for (int i = 0; i < countPrizeCategory; i++)
            {
                setWinnersDisplay(winnersDisplayList[i], prizeButtonList[i], i, displayThesePrizes[i]);
            }

        }
        else
        {
            countPrizeCategory = 3;
            totalDisplayingWindows = 3;
            if (displayWindows < countPrizeCategory)
            {
                winnersDisplayList.AddRange(PrefabHandler.Instance.getPrefabList<TournamentWinnersDisplay>(countPrizeCategory - displayWindows, contentHolder, true));
                for (int i = 0; i < countPrizeCategory - displayWindows; i++)
                {
                    prizeButtonList.Add((BottomBarButton)Instantiate(prizeButtonList[0], prizeButtonList[0].transform.parent, false));
                }
            }
            setPanelSize(countPrizeCategory, topPadding, bottomPadding);
            setWinnersDisplay(winnersDisplayList[0], prizeButtonList[0], 0, displayThesePrizes[0]);
            // ShowButton is called again after setWinnersDisplay so the fixed label replaces the
            // category name set there.
            prizeButtonList[0].ShowButton(0, "Final List", new GenericCallbackWithData(bottomBarButtonSelect));
            prizeButtonList[0].DisableInLandscape = true;

            setWinnersDisplay(winnersDisplayList[1], prizeButtonList[1], 1, displayThesePrizes[1]);
            prizeButtonList[1].ShowButton(1, "Main Prizes", new GenericCallbackWithData(bottomBarButtonSelect));
            prizeButtonList[1].DisableInLandscape = true;

            // The third window takes the list overload, which passes no team list, and is added to
            // the transform list by hand to keep index 2 aligned with its button.
            winnersDisplayList[2].RefreshView(displayThesePrizes.GetRange(2, displayThesePrizes.Count - 2),
                resultResponse.tournamentItem,
                new GenericCallback(viewLoadCallback), infoView.SearchString);

            winnersDisplayTransformList.Add(winnersDisplayList[2].transform);
            prizeButtonList[2].ShowButton(2, "Category Prizes", new GenericCallbackWithData(bottomBarButtonSelect));
            prizeButtonList[2].DisableInLandscape = true;

        }

        // Only windows that existed before this refresh are reordered; ending on index 0 makes the
        // first window the last sibling, so it draws above the others.
        for (int i = displayWindows - 1; i >= 0; i--)
        {
            winnersDisplayList[i].transform.SetAsLastSibling();

        }
    }

    /// <summary>
    /// Lays out the buttons and windows side by side across the screen width, or hides the bar for
    /// a single category.
    /// </summary>
    private void setPanelSize(int totalCategories, float topPadding, float bottomPadding)
    {
        if (totalCategories > 1)
        {
            bottomBar.SetActive(true);
            float totalButtonWidth = GameConstants.TOTAL_SCREEN_WIDTH;
            float buttonSize = totalButtonWidth / totalCategories;
            // Starts at the centre of the first slot measured from the middle of the bar. If the
            // width were 720 with three categories, each button is 240 wide and the x positions
            // run -240, 0 and 240.
            float movedDistance = (buttonSize - totalButtonWidth) * 0.5f;
            for (int i = 0; i < totalCategories; i++)
            {
                ViewUtils.SetWidth(prizeButtonList[i].transform, buttonSize);
                ViewUtils.SetXPos(prizeButtonList[i].transform, movedDistance);
                if (GlobalData.Instance.IsLandscape)
                {
                    // In landscape every window sits under its button at the button's width; in
                    // portrait each is a fixed 710 wide and the windows are switched by sliding
                    // instead.
                    ViewUtils.SetXPos(winnersDisplayList[i].transform, movedDistance);
                    winnersDisplayList[i].SetSizeAndPosition(topPadding, bottomPadding, buttonSize);
                }
                else
                {
                    winnersDisplayList[i].SetSizeAndPosition(topPadding, bottomPadding, 710f);
                }
                movedDistance += buttonSize;
            }
            ViewUtils.SetWidth(bottomBar.transform, totalButtonWidth);
        }
        else
        {
            winnersDisplayList[0].SetSizeAndPosition(topPadding, bottomPadding, 710f);
            bottomBar.SetActive(false);
        }

    }

    #endregion

    #region Private Methods

    private void setWinnersDisplay(TournamentWinnersDisplay winnersDisplay,
    BottomBarButton prizeButton, int index, PrizeCategory displayPrize)
    {
        winnersDisplay.RefreshView(displayPrize,
        resultResponse.teamList,
resultResponse.tournamentItem, new GenericCallback(viewLoadCallback), infoView.SearchString);

        // Must come in the same order as the buttons, since bottomBarButtonSelect looks up the
        // panel by button index.
        winnersDisplayTransformList.Add(winnersDisplay.transform);
        prizeButton.ShowButton(index, displayPrize.prizeListName, new GenericCallbackWithData(bottomBarButtonSelect));
    }

    private void viewLoadCallback()
    {
        totalDisplayingWindows--;

        // In portrait, once the last pending window has loaded, the first button is selected with
        // animatePanelSlide cleared, so that slide is not animated.
        if (!GlobalData.Instance.IsLandscape)
        {
            if (totalDisplayingWindows <= 0)
            {
                animatePanelSlide = false;
                prizeButtonList[0].SelectButton(true);
            }
        }
    }

    private void bottomBarButtonSelect(object button)
    {
        BottomBarButton selection = ((BottomBarButton)button);
        int countButtons = prizeButtonList.Count;
        for (int i = 0; i < countButtons; i++)
        {
            prizeButtonList[i].Deselect();
        }

        // A button index with no matching panel throws here; the exception is logged as a warning
        // so the popup keeps working.
        try
        {
            ViewUtils.SlidePanels(winnersDisplayTransformList, winnersDisplayTransformList[selection.ButtonIndex], animatePanelSlide, false, true);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace);
        }

        // Every selection after this one slides with animation.
        animatePanelSlide = true;
    }

    private void clearAll()
    {
        int countWindows = winnersDisplayTransformList.Count;

        // Buttons are hidden by the same index as the windows, relying on the two lists being
        // filled in step; the objects are kept for reuse, not destroyed.
        for (int i = 0; i < countWindows; i++)
        {
            winnersDisplayTransformList[i].gameObject.SetActive(false);
            prizeButtonList[i].gameObject.SetActive(false);
        }

        winnersDisplayTransformList.Clear();
    }

    #endregion
}
