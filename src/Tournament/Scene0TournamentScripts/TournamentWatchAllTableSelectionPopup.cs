/*
 * Edits a list of category table ranges to watch, with one TableSelectionPanel per range. SetData
 * resets every panel, then opens one per given range, or a single default panel if none is given.
 * Add opens another default panel, and Load rebuilds the list from the active panels, merging
 * overlapping ranges of the same category, before calling the load callback, which reads
 * TablesToMonitorList. The popup can't be closed by the close button, the back button or an
 * outside click, so it ends only through Load or Cancel.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWatchAllTableSelectionPopup : BasePopup
{
    [SerializeField]
    private List<TableSelectionPanel> tableSelectionPanelList;
    [SerializeField]
    private Text loadButtonText;

    private TournamentInfo tournamentInfo;
    private List<TournamentPairingCategory> pairingCategoryList;

    private CommonUtils.GenericCallback loadCallback;
    private CommonUtils.GenericCallback cancelCallback;

    /// <summary>
    /// Holds the list passed to SetData by reference, so Load clears and refills that same
    /// caller-owned list.
    /// </summary>
    private List<TablesToMonitor> tablesToMonitorList;

    protected override void Awake()
    {
        base.Awake();
        ShowCloseButton = false;
        CloseWithBackButton = false;
        CloseWithOutsideClick = false;
    }

    public void SetData(TournamentInfo tournament,List<TablesToMonitor> predefinedWatchAllList,List<TournamentPairingCategory> pairingCategoryList, CommonUtils.GenericCallback loadCallback, CommonUtils.GenericCallback cancelCallback, string loadButtonText = "Load")
    {
        this.tournamentInfo = tournament;
        this.loadCallback = loadCallback;
        this.cancelCallback = cancelCallback;
        this.tablesToMonitorList = predefinedWatchAllList;
        this.pairingCategoryList = pairingCategoryList;
        this.loadButtonText.text = loadButtonText;
        foreach (TableSelectionPanel tableSelectionPanel in tableSelectionPanelList)
        {
            tableSelectionPanel.ClearSelection();
        }
        if(predefinedWatchAllList != null && predefinedWatchAllList.Count > 0)
        {
            foreach (TablesToMonitor tablesToMonitor in predefinedWatchAllList)
            {
                TableSelectionPanel tableSelectionPanel = getNewPanel();
                tableSelectionPanel.SetData(tournamentInfo, pairingCategoryList, tablesToMonitor, new CommonUtils.GenericCallback(onAddClick), new CommonUtils.GenericCallback(onDeleteClick));
            }
            resetAddDeleteButtons();
        } else
        {
            onAddClick();
        }
        
    }

    /// <summary>
    /// A new range starts on the first category with from and to 0; the tournament must have at
    /// least one category.
    /// </summary>
    private void onAddClick()
    {
        TablesToMonitor tablesToMonitor = new TablesToMonitor()
        {
            categoryId = tournamentInfo.categoryList[0].categoryID,
            tablesFrom = 0,
            tablesTo = 0
        };
        TableSelectionPanel tableSelectionPanel = getNewPanel();
        tableSelectionPanel.SetData(tournamentInfo, pairingCategoryList, tablesToMonitor, new CommonUtils.GenericCallback(onAddClick), new CommonUtils.GenericCallback(onDeleteClick));
        resetAddDeleteButtons();
    }

    /// <summary>
    /// A reused inactive panel is moved to the end of its parent so it appears below the others;
    /// otherwise the first panel is cloned under the same parent.
    /// </summary>
    private TableSelectionPanel getNewPanel()
    {
        foreach (TableSelectionPanel tableSelectionPanel in tableSelectionPanelList)
        {
            if (tableSelectionPanel.gameObject.activeSelf == false)
            {
                tableSelectionPanel.transform.SetAsLastSibling();
                return tableSelectionPanel;
            }
        }
        TableSelectionPanel newTableSelectionPanel = Instantiate<TableSelectionPanel>(tableSelectionPanelList[0], tableSelectionPanelList[0].transform.parent, false);
        tableSelectionPanelList.Add(newTableSelectionPanel);
        return newTableSelectionPanel;
    }

    private void onDeleteClick()
    {
        resetAddDeleteButtons();
    }

    /// <summary>
    /// Scans from the end, so only the last active panel in list order shows Add. Delete is shown
    /// on every active panel except the one at list index 0.
    /// </summary>
    private void resetAddDeleteButtons()
    {
        bool shouldShowAdd = true;
        for(int i= tableSelectionPanelList.Count-1; i >= 0; i--)
        {
            if(tableSelectionPanelList[i].gameObject.activeSelf)
            {
                tableSelectionPanelList[i].ShowAddButton = shouldShowAdd;
                tableSelectionPanelList[i].ShowDeleteButton = (i > 0);
                shouldShowAdd = false;
            }
        }
    }

    /// <summary>
    /// Each active panel's range merges into the first earlier range of the same category that
    /// overlaps it, taking the lower from and the higher to. Example: 3-7 then 5-10 become 3-10,
    /// while 8-9 stays a separate entry beside 3-7.
    /// </summary>
    public void OnLoadClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (tablesToMonitorList == null)
        {
            tablesToMonitorList = new List<TablesToMonitor>();
        }
        tablesToMonitorList.Clear();
        foreach (TableSelectionPanel tableSelectionPanel in tableSelectionPanelList)
        {
            if (tableSelectionPanel.gameObject.activeSelf)
            {
                TablesToMonitor tablesToMonitor = tableSelectionPanel.TablesToMonitor;
                int categoryID = tablesToMonitor.categoryId;
                int from = tablesToMonitor.tablesFrom;
                int to = tablesToMonitor.tablesTo;
                bool alreadyExist = false;
                foreach (TablesToMonitor toMonitor in tablesToMonitorList)
                {
                    if (toMonitor.categoryId == categoryID)
                    {
                        int tFrom = toMonitor.tablesFrom;
                        int tTo = toMonitor.tablesTo;
                        if ((from >= tFrom && from <= tTo) || (to >= tFrom && to <= tTo)
                            || (tFrom >= from && tFrom <= to) || (tTo >= from && tTo <= to))
                        {
                            toMonitor.tablesFrom = tFrom < from ? tFrom : from;
                            toMonitor.tablesTo = tTo > to ? tTo : to;
                            alreadyExist = true;
                            break;
                        }
                    }
                }
                if (!alreadyExist)
                {
                    tablesToMonitorList.Add(tablesToMonitor);
                }
            }
        }
        if (this.loadCallback != null)
        {
            this.loadCallback();
        }
        hidePopup();
    }

    public List<TablesToMonitor> TablesToMonitorList
    {
        get { return tablesToMonitorList; }
    }

    /// <summary>
    /// The cancel callback runs before the popup hides.
    /// </summary>
    public void OnCancelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (cancelCallback != null)
        {
            cancelCallback();
        }
        hidePopup();
    }
}
