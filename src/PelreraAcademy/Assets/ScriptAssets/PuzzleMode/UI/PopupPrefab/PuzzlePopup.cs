/*
 * Hosts two puzzle-link lists, one for the player's own puzzles and one for requests, as sliding
 * tabs inside a popup. Awake builds both scroll panels and a global switch, and PreselectTheTab or
 * the tab buttons choose which panel slides into view. ReceivedPuzzlesList and OnPuzzleLink route
 * each PuzzleLink into one panel through isMyPuzzle. The search text and the switch's three
 * choices go to both panels alike, and the request badge is refreshed from GameData after every
 * list change.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzlePopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField] private GameObject createPuzzleButton = null;
    [SerializeField] private InputField searchInput = null;

    [SerializeField] private Transform switchHolder = null;
    [SerializeField] private GameObject puzzleListHolder = null;

    [SerializeField] private Button myPuzzlesButton = null;
    [SerializeField] private Button puzzleRequestsButton = null;
    [SerializeField] private Image myPuzzlesSelectedImage = null;
    [SerializeField] private Image puzzleRequestsSelectedImage = null;

    [SerializeField] private GameObject puzzleRequestsNotifIcon = null;
    [SerializeField] private Text puzzleRequestsNotifText = null;

    /// <summary>
    /// Holds the two panel transforms in tab order, my puzzles first, for ViewUtils.SlidePanels.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();
    private PuzzleScrollPanel myPuzzleList;
    private PuzzleScrollPanel puzzleRequestList;

    private MessageDataConstants.PuzzleListType currentTabType = MessageDataConstants.PuzzleListType.MyPuzzles;
    /// <summary>
    /// True only while PreselectTheTab runs, so tab selection skips the click sound and passes
    /// false as the third SlidePanels argument.
    /// </summary>
    private bool isPreselecting = false;
    private AcademyGlobalSwitch academyGlobalSwitch;

    protected override void Awake()
    {
        // SetCallback(this) lets the switch call back into this popup when its choice changes.
        academyGlobalSwitch = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(switchHolder, true);
        academyGlobalSwitch.SetCallback(this);

        myPuzzleList = PrefabHandler.Instance.getNewPrefab<PuzzleScrollPanel>(puzzleListHolder.transform, true);
        puzzleRequestList = PrefabHandler.Instance.getNewPrefab<PuzzleScrollPanel>(puzzleListHolder.transform, true);

        myPuzzleList.SetPanelType(MessageDataConstants.PuzzleListType.MyPuzzles);
        puzzleRequestList.SetPanelType(MessageDataConstants.PuzzleListType.PuzzleRequests);

        panelList.Add(myPuzzleList.transform);
        panelList.Add(puzzleRequestList.transform);

        // base.Awake runs only after both panels and the switch exist.
        base.Awake();
    }

    /// <summary>
    /// Sets currentTabType before the switch, so it holds the requested tab even when that tab's
    /// selected image is already active and the select method does nothing. The lists are then
    /// rebuilt from the cached GameData.Instance.PuzzleLinkList with the current search text.
    /// </summary>
    public void PreselectTheTab(MessageDataConstants.PuzzleListType tabType)
    {
        currentTabType = tabType;
        isPreselecting = true;
        switch (currentTabType)
        {
            case MessageDataConstants.PuzzleListType.MyPuzzles:
                SelectedMyPuzzles();
                break;
            case MessageDataConstants.PuzzleListType.PuzzleRequests:
                SelectedPuzzleRequests();
                break;
        }
        isPreselecting = false;
        ReceivedPuzzlesList(GameData.Instance.PuzzleLinkList);
    }

    #region Tab Selections
    public void SelectedMyPuzzles()
    {
        // An active selected image marks this tab as current, so a repeat click is ignored with no
        // sound or slide.
        if (!myPuzzlesSelectedImage.gameObject.activeSelf)
        {
            if (!isPreselecting)
                AudioObject.Instance.PlayButtonClick();

            clearAllSelection();
            currentTabType = MessageDataConstants.PuzzleListType.MyPuzzles;
            ViewUtils.SlidePanels(panelList, myPuzzleList.transform, !isPreselecting, false, true);
            myPuzzlesSelectedImage.gameObject.SetActive(true);
            // Moving the button to the last sibling draws it above the other tab button.
            myPuzzlesButton.transform.SetAsLastSibling();
        }
    }

    public void SelectedPuzzleRequests()
    {
        if (!puzzleRequestsSelectedImage.gameObject.activeSelf)
        {
            if (!isPreselecting)
                AudioObject.Instance.PlayButtonClick();

            clearAllSelection();
            currentTabType = MessageDataConstants.PuzzleListType.PuzzleRequests;
            ViewUtils.SlidePanels(panelList, puzzleRequestList.transform, !isPreselecting, false, true);
            puzzleRequestsSelectedImage.gameObject.SetActive(true);
            puzzleRequestsButton.transform.SetAsLastSibling();
        }
    }

    private void clearAllSelection()
    {
        myPuzzlesSelectedImage.gameObject.SetActive(false);
        puzzleRequestsSelectedImage.gameObject.SetActive(false);
    }
    #endregion

    public void ReceivedPuzzlesList(List<PuzzleLink> puzzleList)
    {
        // Splits the list in its original order, putting each link into exactly one panel by
        // isMyPuzzle; both panels then re-apply searchInput.text.
        List<PuzzleLink> myPuzzleLinkList = new List<PuzzleLink>();
        List<PuzzleLink> puzzleRequestsLinkList = new List<PuzzleLink>();
        int totalData = puzzleList.Count;
        for (int i = 0; i < totalData; i++)
        {
            PuzzleLink item = puzzleList[i];
            if (isMyPuzzle(item))
            {
                myPuzzleLinkList.Add(item);
            }
            else
            {
                puzzleRequestsLinkList.Add(item);
            }
        }

        myPuzzleList.SetPuzzlesList(myPuzzleLinkList, searchInput.text);
        puzzleRequestList.SetPuzzlesList(puzzleRequestsLinkList, searchInput.text);
        // The badge count comes from GameData.GetPuzzleRequestCount, not from the size of the
        // request list built here.
        UpdatePuzzleRequestNotifIcon();
    }

    public void OnPuzzleLink(PuzzleLink puzzleLink)
    {
        // A link that counts as mine leaves the request panel, matched by puzzleId, and is
        // inserted at the top of my panel; other links go to the top of the request panel.
        if (isMyPuzzle(puzzleLink))
        {
            puzzleRequestList.RemovePuzzle(puzzleLink, searchInput.text);
            myPuzzleList.SetPuzzleLink(puzzleLink, searchInput.text);
        }
        else
        {
            puzzleRequestList.SetPuzzleLink(puzzleLink, searchInput.text);
        }

        UpdatePuzzleRequestNotifIcon();
    }

    private bool isMyPuzzle(PuzzleLink puzzleLink)
    {
        // Either test is enough: a status above 1, or the puzzle's owner being the local player.
        // Example: status 0 with another player's id goes to requests, while status 2 goes to my
        // puzzles whoever owns it.
        return puzzleLink.status > 1
            || puzzleLink.puzzle.owner.playerId == PlayerInfo.Instance.playerId;
    }

    public void OnCreatePuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();
        OpenClosePoint = null;
        // The create screen opens when CurrentInstitutionID is positive or the profile query for
        // it returns at least one entry; otherwise an information popup is shown on Layer2
        // instead.
        if (GlobalData.Instance.CurrentInstitutionID > 0 ||
                SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, false
                ).Count > 0)
            BaseController.Instance.ShowCreatePuzzle();
        else
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.SetMessage("No Friends",
                "You do not have any friends to share the puzzle with. Please make some friends by playing games and chatting with them.",
                "Okay");
            infoPopup.showPopup(0f);
        }

    }

    public void OnSearchInput(string searchString)
    {
        // Both panels get the same lowercased text and filter their own lists independently.
        searchString = searchString.ToLower();
        myPuzzleList.OnSearchInput(searchString);
        puzzleRequestList.OnSearchInput(searchString);
    }

    public void UpdatePuzzleRequestNotifIcon()
    {
        int count = GameData.Instance.GetPuzzleRequestCount();
        // At zero the badge is hidden and its text cleared.
        if (count > 0)
        {
            puzzleRequestsNotifIcon.SetActive(true);
            puzzleRequestsNotifText.text = count.ToString();
        }
        else
        {
            puzzleRequestsNotifIcon.SetActive(false);
            puzzleRequestsNotifText.text = "";
        }
    }

    /// <summary>
    /// AcademySelected, GlobalSelected and BothSelected pass the switch choice on to the matching
    /// method of both panels.
    /// </summary>
    public void AcademySelected()
    {
        myPuzzleList.ShowOnlyAcademyPuzzles();
        puzzleRequestList.ShowOnlyAcademyPuzzles();
    }

    public void GlobalSelected()
    {
        myPuzzleList.ShowOnlyGlobalPuzzles();
        puzzleRequestList.ShowOnlyGlobalPuzzles();
    }

    public void BothSelected()
    {
        myPuzzleList.ShowAllPuzzles();
        puzzleRequestList.ShowAllPuzzles();
    }

    protected override void popupClosed(CloseType closeType)
    {
        base.popupClosed(closeType);
        // External closes are not logged; every other close type is tracked under its name.
        if (closeType != CloseType.External)
        {
            TrackingUtility.Instance.LogEvent("ClosedPuzzlePopup", "PuzzlePopup", closeType.ToString());
        }
    }
}
