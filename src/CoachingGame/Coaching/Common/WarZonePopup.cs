/*
 * A tabbed popup over four WarsScrollPanel lists, one per war category, which share one search
 * field and an academy/global switch. Awake builds the lists and the switch. Each tab handler
 * highlights its tab, slides its panel into view and asks that list to load, either from the
 * server or from SQLConnection. PreselectTheTab runs the same handlers quietly through the
 * isPreselecting flag. Search text, switch changes and incoming game links are passed out to all
 * the lists, while currentTabType records the chosen tab.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class WarZonePopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField]
    private InputField searchInput;
    [SerializeField]
    private Button myWarsButton, warRequestButton, watchWarButton, completedWarsButton;
    [SerializeField]
    private Image myWarsSelectedImage, warRequestSelectedImage, watchWarSelectedImage, completedWarSelectedImage;
    [SerializeField]
    private GameObject myWarsNotifIcon, warRequestsNotifIcon, watchWarNotifIcon;
    [SerializeField]
    private Text myWarsNotifText, warRequestsNotifText, watchWarNotifText;
    [SerializeField]
    private GameObject warsListHolder, createWarButton;
    [SerializeField]
    private Transform switchHolder;

    /// <summary>
    /// Each list is created in Awake and fixed to one WarsListType.
    /// </summary>
    private WarsScrollPanel myWarsList, warRequestsList, watchWarsList, completedWarsList;
    private AcademyGlobalSwitch academyGlobalSwitch;
    /// <summary>
    /// These panels are passed to ViewUtils.SlidePanels, in the order they are added in Awake.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();
    /// <summary>
    /// The default matches the my-wars tab; it is set by PreselectTheTab and by each handler when
    /// it switches tab.
    /// </summary>
    private MessageDataConstants.WarsListType currentTabType = MessageDataConstants.WarsListType.MyRunningWars;
    /// <summary>
    /// This is true only while PreselectTheTab runs a handler, so that selection skips the click
    /// sound and tracking and passes false as the third argument to SlidePanels.
    /// </summary>
    private bool isPreselecting;

    protected override void Awake()
    {
        myWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform);
        warRequestsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform);
        watchWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform);
        completedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform);

        myWarsList.SetPanelType(MessageDataConstants.WarsListType.MyRunningWars);
        warRequestsList.SetPanelType(MessageDataConstants.WarsListType.WarRequests);
        watchWarsList.SetPanelType(MessageDataConstants.WarsListType.OtherRunningWars);
        completedWarsList.SetPanelType(MessageDataConstants.WarsListType.MyWarsHistory);

        panelList.Add(myWarsList.transform);
        panelList.Add(completedWarsList.transform);
        panelList.Add(warRequestsList.transform);
        panelList.Add(watchWarsList.transform);

        academyGlobalSwitch = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(switchHolder);
        // This popup is handed to the switch as its SwitchChanged callback.
        academyGlobalSwitch.SetCallback(this);

        base.Awake();
    }

    public void OnSearchInput(string searchString)
    {
        // The text is lowercased here, and each list lowercases it again, so every list filters on
        // the same lowercase string.
        searchString = searchString.ToLower();

        myWarsList.OnSearchInput(searchString);
        watchWarsList.OnSearchInput(searchString);
        warRequestsList.OnSearchInput(searchString);
        completedWarsList.OnSearchInput(searchString);
    }

    public void PreselectTheTab(MessageDataConstants.WarsListType tabType)
    {
        // The type is set before the handler runs; the handler sets it again only when it actually
        // changes tab.
        currentTabType = tabType;
        isPreselecting = true;
        // A type with no case here, such as UploadedWars, selects no tab, yet currentTabType still
        // keeps the passed value.
        switch (currentTabType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars: SelectedMyWars(); break;
            case MessageDataConstants.WarsListType.WarRequests: SelectedWarRequest(); break;
            case MessageDataConstants.WarsListType.MyWarsHistory: SelectedCompletedWar(); break;
            case MessageDataConstants.WarsListType.OtherRunningWars: SelectedWatchWar(); break;
        }
        isPreselecting = false;

        // The request badge is refreshed after preselection.
        UpdateWarRequestNotifIcon();
    }

    public void UpdateWarRequestNotifIcon()
    {
        // The count is read from the local database. For example, 3 shows the badge with "3",
        // while 0 hides it and clears the text.
        int warRequestCount = SQLConnection.Instance.GetGameRequestCount();
        if (warRequestCount > 0)
        {
            warRequestsNotifIcon.SetActive(true);
            warRequestsNotifText.text = "" + warRequestCount;
        }
        else
        {
            warRequestsNotifIcon.SetActive(false);
            warRequestsNotifText.text = "";
        }
    }

    public void ReceivedMyWarsList(MyWarsResponse warsResponse)
    {
        myWarsList.SetWarsList(warsResponse.warsList, searchInput.text);
    }

    public void UpdatePresentGameLink(BaseGameLink gameLink)
    {
        // Each list returns true only for a link it does not hold yet and would accept, so the
        // chain stops at the first such list. The watch list is tried only when the other three
        // all return false. A list that already holds the link refilters its view and drops the
        // link if it no longer fits.
        if(!warRequestsList.UpdatePresentGameLink(gameLink, searchInput.text)
            && !myWarsList.UpdatePresentGameLink(gameLink, searchInput.text)
            && !completedWarsList.UpdatePresentGameLink(gameLink, searchInput.text))
        {
            watchWarsList.UpdatePresentGameLink(gameLink, searchInput.text);
        }
    }

    public void SelectedMyWars()
    {
        if(!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        // Work is done only when this tab is not already highlighted: clear every highlight,
        // record the tab, slide its panel in, highlight it and load its data. Clicking the active
        // tab does nothing beyond the sound.
        if (!myWarsSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.MyRunningWars;

            ViewUtils.SlidePanels(panelList, myWarsList.transform, !isPreselecting, false, true);

            myWarsSelectedImage.gameObject.SetActive(true);
            // Moving the button to the end of its parent draws it over its sibling tab buttons.
            myWarsButton.transform.SetAsLastSibling();

            myWarsList.SendWarRequest(searchInput.text);
        }
        else if (isPreselecting)
        {
            myWarsList.SendWarRequest(searchInput.text);
        }
    }

    public void SelectedWarRequest()
    {
        if(!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();

            // A userType above 1 is logged as the course-user flag; only real clicks are tracked.
            bool isCourseUser = PlayerInfo.Instance.userType > 1;
            TrackingUtility.Instance.LogEvent("ClickedRequestsTab", "WarZonePopup", isCourseUser.ToString());
        }

        if (!warRequestSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.WarRequests;

            ViewUtils.SlidePanels(panelList, warRequestsList.transform, !isPreselecting, false, true);

            warRequestSelectedImage.gameObject.SetActive(true);
            warRequestButton.transform.SetAsLastSibling();

            warRequestsList.SendWarRequest(searchInput.text);
        }
        else if (isPreselecting)
        {
            warRequestsList.SendWarRequest(searchInput.text);
        }
    }

    public void SelectedWatchWar()
    {
        if(!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        if (!watchWarSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.OtherRunningWars;

            ViewUtils.SlidePanels(panelList, watchWarsList.transform, !isPreselecting, false, true);

            watchWarSelectedImage.gameObject.SetActive(true);
            watchWarButton.transform.SetAsLastSibling();

            watchWarsList.SendWarRequest(searchInput.text);
        }
        else if (isPreselecting)
        {
            watchWarsList.SendWarRequest(searchInput.text);
        }
    }

    public void SelectedCompletedWar()
    {
        if(!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        if (!completedWarSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.MyWarsHistory;

            ViewUtils.SlidePanels(panelList, completedWarsList.transform, !isPreselecting, false, true);

            completedWarSelectedImage.gameObject.SetActive(true);
            completedWarsButton.transform.SetAsLastSibling();

            completedWarsList.SendWarRequest(searchInput.text);
        }
        else if (isPreselecting)
        {
            completedWarsList.SendWarRequest(searchInput.text);
        }
    }

    /// <summary>
    /// This hides all four highlight images; each caller then shows the one for its new tab.
    /// </summary>
    private void clearAllSelection()
    {
        myWarsSelectedImage.gameObject.SetActive(false);
        warRequestSelectedImage.gameObject.SetActive(false);
        watchWarSelectedImage.gameObject.SetActive(false);
        completedWarSelectedImage.gameObject.SetActive(false);
    }

    public void onClickCreateWar()
    {
        AudioObject.Instance.PlayButtonClick();

        // The create-war button is passed to BaseController together with the request to show the
        // create-war popup.
        BaseController.Instance.ShowCreateWarPopup(createWarButton);

        bool isCourseUser = PlayerInfo.Instance.userType > 1;
        TrackingUtility.Instance.LogEvent("ClickedCreateWar", "WarZonePopup", isCourseUser.ToString());
    }

    public void AcademySelected()
    {
        // Each switch callback forwards the same choice to all four lists.
        myWarsList.ShowOnlyAcademyWars();
        completedWarsList.ShowOnlyAcademyWars();
        watchWarsList.ShowOnlyAcademyWars();
        warRequestsList.ShowOnlyAcademyWars();
    }

    public void GlobalSelected()
    {
        myWarsList.ShowOnlyGlobalWars();
        completedWarsList.ShowOnlyGlobalWars();
        watchWarsList.ShowOnlyGlobalWars();
        warRequestsList.ShowOnlyGlobalWars();
    }

    public void BothSelected()
    {
        myWarsList.ShowAllWars();
        completedWarsList.ShowAllWars();
        watchWarsList.ShowAllWars();
        warRequestsList.ShowAllWars();
    }

    protected override void popupClosed(CloseType closeType)
    {
        base.popupClosed(closeType);

        // Closes of type External are not logged; every other close type is logged by name.
        if (closeType != CloseType.External)
        {
            TrackingUtility.Instance.LogEvent("ClosedWarZonePopup", "WarZonePopup", closeType.ToString());
        }
    }
}
