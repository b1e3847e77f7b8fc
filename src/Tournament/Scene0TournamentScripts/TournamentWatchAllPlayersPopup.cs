/*
 * Shows a tournament's pairings in three sliding tabs (running, scheduled and completed), with the
 * running and completed tabs limited to the table ranges the user chose to watch. SetData stores
 * the tournament data and quietly preselects the running tab. It seeds the per-tournament watch
 * list in GlobalData from the arbiter's monitored tables if none exists, and sorts every pairing
 * into three lists by game status. It then opens the table selection popup, whose load callback
 * saves the chosen ranges and calls refreshView to fill the running and completed views. Live
 * result updates move tables from running to completed, and arbiter-call messages go to the
 * running view.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWatchAllPlayersPopup : BasePopup
{
    [SerializeField]
    private TournamentPairing runningViewList;
    [SerializeField]
    private TournamentPairing scheduledViewList;
    [SerializeField]
    private TournamentPairing completedViewList;
    [SerializeField]
    private GridLayoutGroup selectedTablesGrid;
    [SerializeField]
    private List<TMPro.TextMeshProUGUI> selectedCategoryTablesList;
    [SerializeField]
    private RectTransform bottomBarSize;
    [SerializeField]
    private Button scheduledButton;
    [SerializeField]
    private Image scheduledSelectedImage;
    [SerializeField]
    private GameObject scheduledNotifIcon;
    [SerializeField]
    private Text scheduledNotifText;
    [SerializeField]
    private Button runningButton;
    [SerializeField]
    private Image runningSelectedImage;
    [SerializeField]
    private GameObject runningNotifIcon;
    [SerializeField]
    private Text runningNotifText;
    [SerializeField]
    private Button completedButton;
    [SerializeField]
    private Image completedSelectedImage;
    [SerializeField]
    private GameObject completedNotifIcon;
    [SerializeField]
    private Text completedNotifText;
    [SerializeField]
    private GameObject arbiterCallButton;
    [SerializeField]
    private GameObject arbiterCallNotifIcon;
    [SerializeField]
    private TMPro.TextMeshProUGUI arbiterCallNotifText;
    /// <summary>
    /// Order is fixed by Awake: index 0 is running, 1 scheduled and 2 completed, and the three tab
    /// methods pick their panel by these indexes.
    /// </summary>
    private List<Transform> pairingTransformList = new List<Transform>();

    private PairingListResponse pairingListResponse;
    private TournamentItem tournamentItem;
    private TournamentInfo tournamentInfo;
    /// <summary>
    /// True only while SetData preselects the running tab, so no click sound plays and SlidePanels
    /// gets the preselect flags.
    /// </summary>
    private bool isPreselecting;
    private List<TournamentTeam> teamList;
    /// <summary>
    /// These three lists are refilled by divideTables on every updateDisplayTables call;
    /// OnTournamentResultUpdate also moves items from running to completed between refreshes.
    /// </summary>
    private List<PairingItem> runningTables = new List<PairingItem>();
    private List<PairingItem> scheduledTables = new List<PairingItem>();
    private List<PairingItem> completedTables = new List<PairingItem>();

    protected override void Awake()
    {
        base.Awake();
        runningViewList.EmptyListMessage = "No Tables are currently running.";
        scheduledViewList.EmptyListMessage = "All the Scheduled Tables are either running or got over.";
        completedViewList.EmptyListMessage = "No Tables are completed yet.";

        pairingTransformList.Add(runningViewList.transform);
        pairingTransformList.Add(scheduledViewList.transform);
        pairingTransformList.Add(completedViewList.transform);

        ViewUtils.SetWidth(runningViewList.transform, popupSize.x);
        ViewUtils.SetWidth(scheduledViewList.transform, popupSize.x);
        ViewUtils.SetWidth(completedViewList.transform, popupSize.x);

        // The bottom bar is split into three equal buttons; with a 900-wide bar each is 300 wide
        // and they sit at x = -300, 0 and 300.
        float buttonWidth = bottomBarSize.rect.width / 3f;
        ViewUtils.SetWidth(runningButton.transform, buttonWidth);
        ViewUtils.SetXPos(runningButton.transform, -buttonWidth);

        ViewUtils.SetWidth(scheduledButton.transform, buttonWidth);
        ViewUtils.SetXPos(scheduledButton.transform, 0);

        ViewUtils.SetWidth(completedButton.transform, buttonWidth);
        ViewUtils.SetXPos(completedButton.transform, buttonWidth);
    }

    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo,
        PairingListResponse pairingListResponse, List<TournamentTeam> teamList)
    {
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        this.pairingListResponse = pairingListResponse;
        this.teamList = teamList;
        // The flag must be set around this call: it silences the click sound, and
        // SelectedRunningTab does nothing if the running tab is already marked.
        isPreselecting = true;
        SelectedRunningTab();
        isPreselecting = false;
        // The watch list is seeded from the arbiter's monitored tables only the first time this
        // tournament ID is seen, so a later opening keeps the user's earlier selection.
        if (!GlobalData.Instance.SelectedWatchAllTablesList.ContainsKey(this.tournamentItem.tID))
        {
            TournamentArbiter myArbiter = Utilities.GetMyArbiter(this.tournamentItem);
            GlobalData.Instance.SelectedWatchAllTablesList.Add(this.tournamentItem.tID, myArbiter.tablesToMonitor);
        }
        // Must run before OnSelectedTablesClick, because refreshView filters the running and
        // completed lists this fills.
        updateDisplayTables();
        // Called with playSound false, so cancelling the selection popup at this point also hides
        // this popup.
        OnSelectedTablesClick();
        arbiterCallButton.SetActive(Utilities.IsTournamentArbiter(tournamentItem));
        arbiterCallNotifIcon.SetActive(false);
    }

    private void updateDisplayTables()
    {
        runningTables.Clear();
        scheduledTables.Clear();
        completedTables.Clear();
        int gridColumn = 0;
        foreach (TournamentPairingCategory category in pairingListResponse.categoryList)
        {
            gridColumn = (category.pairingList.Count > gridColumn)?category.pairingList.Count:gridColumn;
            divideTables(category.pairingList);
        }

        // Only the scheduled tab is shown unfiltered: every scheduled table from every category,
        // ordered by start time.
        scheduledTables.Sort(sortOnTime);        
        setWatchList(scheduledTables, scheduledViewList, scheduledNotifIcon, scheduledNotifText,false, 0, 0, 25);
    }

    /// <summary>
    /// Start times more than 60000 apart are ordered by time; closer ones fall back to table
    /// number. Example: table 5 at 10000 and table 2 at 50000 differ by 40000, so table 2 comes
    /// first; had table 2 been at 90000, table 5 would come first.
    /// </summary>
    private int sortOnTime(PairingItem pairing1, PairingItem pairing2)
    {
        if (Math.Abs(pairing1.gameStartsIn - pairing2.gameStartsIn) > 60000L)
        {
            return pairing1.gameStartsIn.CompareTo(pairing2.gameStartsIn);
        }
        return pairing1.tableNumber.CompareTo(pairing2.tableNumber);
    }

    /// <summary>
    /// The running view returns a link only if the result belongs to one of its tables. That
    /// pairing then moves to the completed list and view, and both tab badges change by one. The
    /// badges are parsed from their text, which setWatchList always sets.
    /// </summary>
    public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate)
    {
        PairingLink runningPairing = runningViewList.OnResultUpdate(resultUpdate, "", true);
        if (runningPairing != null)
        {
            runningTables.Remove(runningPairing.PairingData);
            completedTables.Add(runningPairing.PairingData);
            completedViewList.AddCompletedGameAndSort(runningPairing);
            runningNotifText.text = ((int.Parse(runningNotifText.text) - 1)).ToString();
            completedNotifText.text = ((int.Parse(completedNotifText.text) + 1)).ToString();
        }
    }

    /// <summary>
    /// Arbiter-call messages here and in the next handlers only matter to the running view, so they
    /// are passed straight to it.
    /// </summary>
    public void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        runningViewList.OnCompletedArbiterCallIDList(completedList);
    }

    public void OnArbiterCallResponse(ArbiterCallResponse callResponse)
    {
        runningViewList.OnArbiterCallResponse(callResponse);
    }

    public void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        runningViewList.OnOnGoingArbiterCall(onGoingCall);
    }

    public void OnArbiterCallEnd(ArbiterEndCall endCall)
    {
        runningViewList.OnArbiterCallEnd(endCall);
    }

    public void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
    {
        runningViewList.OnMuteTournamentPlayer(mutePlayer);
    }

    /// <summary>
    /// playSound also sets the cancel behaviour: when false, cancelling the selection popup hides
    /// this popup too. On load, the popup's list is stored in GlobalData under tournamentInfo.tID
    /// and the views are refiltered.
    /// </summary>
    public void OnSelectedTablesClick(bool playSound = false)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // A single shared selection popup is shown on the second popup layer.
        TournamentWatchAllTableSelectionPopup tableSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllTableSelectionPopup>(PopupLayer.Instance.Layer2);
        tableSelectionPopup.SetData(tournamentInfo, GlobalData.Instance.SelectedWatchAllTablesList[tournamentItem.tID], pairingListResponse.categoryList, new  CommonUtils.GenericCallback((()=> {
          if(GlobalData.Instance.SelectedWatchAllTablesList.ContainsKey(tournamentInfo.tID))
            {
                    GlobalData.Instance.SelectedWatchAllTablesList[tournamentInfo.tID] = tableSelectionPopup.TablesToMonitorList;
            }
            else {
                        GlobalData.Instance.SelectedWatchAllTablesList.Add(tournamentInfo.tID, tableSelectionPopup.TablesToMonitorList);
            }
            refreshView();
        })), new CommonUtils.GenericCallback((()=>{if(!playSound) {hidePopup(); }})));
        tableSelectionPopup.showPopup();
    }

    /// <summary>
    /// Each watched range adds the running and completed pairings of its category whose table
    /// number lies within from..to inclusive, and gets its own label. Example: category "Open" with
    /// tables 3 to 7 gives "Open : 3-7"; tables 4 to 4 give "Open : 4".
    /// </summary>
    private void refreshView()
    {
        List<TablesToMonitor>   watchAllList = GlobalData.Instance.SelectedWatchAllTablesList[tournamentInfo.tID];
        clearAllCategoryTablesText();
        List<PairingItem> showRunningPairingItems = new List<PairingItem>();
        List<PairingItem> showCompletedPairingItems = new List<PairingItem>();
        foreach (TablesToMonitor table in watchAllList)
        {
            // If no category ID matches, the label holds only the table numbers; if several match,
            // the last one's name is used.
            string categoryString = "";
            int tableCategoryID = table.categoryId;
            foreach (TournamentCategory category in tournamentInfo.categoryList)
            {
                if (category.categoryID == tableCategoryID)
                {
                    categoryString = category.categoryName + " :";
                }
            }
            foreach (PairingItem pairingItem in runningTables)
            {
                if (pairingItem.categoryID == tableCategoryID)
                {
                    if (pairingItem.tableNumber >= table.tablesFrom && pairingItem.tableNumber <= table.tablesTo)
                    {
                        showRunningPairingItems.Add(pairingItem);
                    }
                }                    
            }
            foreach (PairingItem pairingItem in completedTables)
            {
                if (pairingItem.categoryID == tableCategoryID)
                {
                    if (pairingItem.tableNumber >= table.tablesFrom && pairingItem.tableNumber <= table.tablesTo)
                    {
                        showCompletedPairingItems.Add(pairingItem);
                    }
                }
            }
            categoryString += " " + table.tablesFrom;
            if(table.tablesFrom < table.tablesTo)
            {
                categoryString += "-" + table.tablesTo;
            }
            categoryString += ",";
            
            TMPro.TextMeshProUGUI categoryText = getNewCategoryTextView();
            // Drops the trailing comma added just above.
            categoryText.text = categoryString.Substring(0, categoryString.Length-1);
           
        }
        // Both filtered lists are ordered by table number, then by category ID for equal numbers.
        showRunningPairingItems.Sort(sortOnTableNumber);
        showCompletedPairingItems.Sort(sortOnTableNumber);
        setWatchList(showCompletedPairingItems, completedViewList, completedNotifIcon, completedNotifText, false, 0, 0, 25);
        // Only the running view gets the video flag, the response's message ID as cursor, a 0.55
        // load delay and refresh rate 1; the others use 0, 0 and 25.
        setWatchList(showRunningPairingItems, runningViewList, runningNotifIcon, runningNotifText, tournamentInfo.videoEnabled, pairingListResponse.messageId, 0.55f, 1);
    }

    private int sortOnTableNumber(PairingItem pairing1, PairingItem pairing2)
    {
        if(pairing1.tableNumber != pairing2.tableNumber)
        {
            return pairing1.tableNumber.CompareTo(pairing2.tableNumber);
        }
        return pairing1.categoryID.CompareTo(pairing2.categoryID);
    }
    /// <summary>
    /// Reuses the first inactive label, which clearAllCategoryTablesText makes of all labels before
    /// each refresh. If none is free, it clones the first label under the same parent, so the list
    /// needs at least one entry.
    /// </summary>
    private TMPro.TextMeshProUGUI getNewCategoryTextView()
    {
        TMPro.TextMeshProUGUI textMesh = null;
        foreach(TMPro.TextMeshProUGUI tmText in selectedCategoryTablesList)
        {
            if (tmText.gameObject.activeSelf == false) 
            {
                textMesh = tmText;
                break;
            }
        }
        if (textMesh == null)
        {
            textMesh = Instantiate<TMPro.TextMeshProUGUI>(selectedCategoryTablesList[0], selectedCategoryTablesList[0].transform.parent, false);
            selectedCategoryTablesList.Add(textMesh);
        }
        textMesh.gameObject.SetActive(true);
        return textMesh;
    }

    /// <summary>
    /// The badge icon shows only for a non-empty list, but the count text is always written, even
    /// "0".
    /// </summary>
    private void setWatchList(List<PairingItem> pairingList, TournamentPairing pairingView,
        GameObject notifIcon, Text notifText, bool withVideo, int cursorID, float loadDelay, int refreshRate)
    {
        notifIcon.SetActive((pairingList.Count > 0));
        notifText.text = pairingList.Count.ToString();
        pairingView.SetWatchAllList(cursorID, tournamentItem, tournamentInfo, pairingList, teamList, withVideo,
            loadDelay, refreshRate, MessageDataConstants.ArbiterCallType.None);
    }

    /// <summary>
    /// Game status 0 means scheduled, 1 running, and any other value completed; a null category
    /// list adds nothing.
    /// </summary>
    private void divideTables(List<PairingItem> allTables)
    {
        if (allTables != null)
        {
            foreach (PairingItem pairing in allTables)
            {
                if (pairing.gameStatus == 0)
                {
                    scheduledTables.Add(pairing);
                }
                else if (pairing.gameStatus == 1)
                {
                    runningTables.Add(pairing);
                }
                else
                {
                    completedTables.Add(pairing);
                }
            }
        }
    }

    /// <summary>
    /// The three tab handlers play the click sound, except during preselection. If their tab is not
    /// already marked, they clear all marks, slide to their panel and mark the tab.
    /// SetAsLastSibling draws the chosen button above the other two.
    /// </summary>
    public void SelectedRunningTab()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!runningSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            // Index 0 is the running panel; tournament type 1 makes the last flag true just as
            // preselection does.
            ViewUtils.SlidePanels(pairingTransformList, pairingTransformList[0], !isPreselecting, isPreselecting || tournamentItem.tType == 1);
            runningSelectedImage.gameObject.SetActive(true);
            runningButton.transform.SetAsLastSibling();
        }
    }

    public void SelectedScheduledTab()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!scheduledSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(pairingTransformList, pairingTransformList[1], !isPreselecting, isPreselecting || tournamentItem.tType == 1);
            scheduledSelectedImage.gameObject.SetActive(true);
            scheduledButton.transform.SetAsLastSibling();
        }
    }

    public void SelectedCompletedTab()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!completedSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            ViewUtils.SlidePanels(pairingTransformList, pairingTransformList[2], !isPreselecting, isPreselecting || tournamentItem.tType == 1);
            completedSelectedImage.gameObject.SetActive(true);
            completedButton.transform.SetAsLastSibling();
        }
    }

    private void clearAllSelection()
    {
        runningSelectedImage.gameObject.SetActive(false);
        scheduledSelectedImage.gameObject.SetActive(false);
        completedSelectedImage.gameObject.SetActive(false);
    }

    private void clearAllCategoryTablesText()
    {
        foreach (TMPro.TextMeshProUGUI tmText in selectedCategoryTablesList)
        {
            tmText.text = "";
            tmText.gameObject.SetActive(false);
        }        
    }

    public void OnArbiterCallClick()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.OpenArbiterCallStatusPopup();
    }

    /// <summary>
    /// The badge shows only for a positive call count.
    /// </summary>
    public void UpdateArbiterCallIconNotification(int totalCalls)
    {
        arbiterCallNotifText.text = totalCalls.ToString();
        arbiterCallNotifIcon.SetActive(totalCalls > 0);
    }

    /// <summary>
    /// A table selection popup still open is hidden too, so it does not outlive this one.
    /// </summary>
    protected override void popupClosed(CloseType closeType)
    {
        base.popupClosed(closeType);
        if (PrefabHandler.Instance.IsOpen<TournamentWatchAllTableSelectionPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllTableSelectionPopup>().hidePopup();
        }
    }
}
