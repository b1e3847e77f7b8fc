/*
 * Feeds a list of TournamentItem records into a dynamic scroll view. The scroll view is
 * initialized once with the row template, either in SetData or in Start. Each SetData call then
 * rebuilds the whole data list, wrapping every item in a TournamentItemViewData with its fixed row
 * size.
 */
using System.Collections.Generic;
using Messages;
using Mosframe;
using UnityEngine;

public class TournamentItemListView : MonoBehaviour
{
    [SerializeField] private DynamicScrollView dynamicScrollPanel;
    [SerializeField] private GameObject tournamentListItems;

    List<TournamentItem> dataList;
    /// <summary>
    /// Guards Initialize so it runs at most once per component.
    /// </summary>
    bool hasInitializedData = false;

    void Start()
    {
        if (dataList != null && !hasInitializedData)
        {
            initializeData();
        }
    }
    
    public void SetData(List<TournamentItem> dataList)
    {
        this.dataList = dataList;
        if (!hasInitializedData)
        {
            initializeData();
        }
        dynamicScrollPanel.DataList = getDataList(this.dataList);
    }

    void initializeData()
    {
        hasInitializedData = true;
        dynamicScrollPanel.Initialize(tournamentListItems.transform as RectTransform);
    }

    private List<DynamicScrollViewData> getDataList(List<TournamentItem> dataList)
    {
        List<DynamicScrollViewData> scrollViewDataList = new List<DynamicScrollViewData>();
        // A null list yields an empty data list rather than an error.
        if (dataList != null)
        {
            foreach (var tournamentItem in dataList)
            {
                var tournamentItemViewData = new TournamentItemViewData();
                tournamentItemViewData.tournamentItem = tournamentItem;
                tournamentItemViewData.SetItemSize();
                scrollViewDataList.Add(tournamentItemViewData);
            }
        }
        return scrollViewDataList;
    }
}
