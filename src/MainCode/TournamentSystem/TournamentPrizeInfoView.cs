/*
 * Shows the prize entries of one tournament category in a dynamic scroll view.
 * SetTournamentPrizeList stores the prize list, initializes the scroll view with the item
 * prototype's RectTransform, then calls RefreshView. RefreshView reads that stored list, so it
 * must not run before SetTournamentPrizeList. It keeps the entries whose categoryID matches the
 * selected category, sizes each one and hands them to the scroll view as its DataList.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;
using CommonLib;
using Mosframe;
using ExtensionMethods;

public class TournamentPrizeInfoView : MonoBehaviour 
{
    #region Private Fields

    [SerializeField]
    private PrizeCategoryView prizeCategoryView;

    [SerializeField]
    private GameObject itemPrototype = null;

    [SerializeField]
    private DynamicScrollView dynamicScrollView = null;

    private TournamentPrizeInfoList prizeInfoList = null;

    #endregion

    #region Public Fields

    public List<PrizeCategoryViewData> dynaicScrollViewPrizeList = new List<PrizeCategoryViewData>();
    public List<PrizeCategory> filtereddynamixScrollViewPrizeList = new List<PrizeCategory>();

    #endregion

    #region Unity Methods

    void Awake()
    {
        prizeCategoryView.gameObject.SetActive(false);
    }

    public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue)
    {
        transform.localScale = new Vector3(scaleValue, scaleValue);
        // Divided by the scale so that, once scaled, the view fills exactly the space between the
        // paddings; e.g. with a screen height of 1920, paddings 200 and 120 and scale 0.8, (1920 -
        // 320) / 0.8 = 2000, which shows as 1600.
        float limitedHeight = (GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding)) / scaleValue;
        ViewUtils.SetHeight(transform, limitedHeight);
        // Centres the view below the top padding, then adds half the height lost to scaling; with
        // 2000 and 0.8 that adds 200.
        ViewUtils.SetYPos(transform, GameConstants.TOP_END - (topPadding + limitedHeight * 0.5f) + (limitedHeight * (1 - scaleValue)) * 0.5f);
    }

    #endregion

    #region Public Methods

    public void SetTournamentPrizeList(TournamentPrizeInfoList prizeInfoList, TournamentCategory selectedCategory)
    {
        this.prizeInfoList = prizeInfoList;
        dynamicScrollView.Initialize(itemPrototype.transform.rectTransform());
        RefreshView(selectedCategory);
    }

    public void RefreshView(TournamentCategory selectedCategory)
    {
        dynaicScrollViewPrizeList.Clear();
        // A null category list counts as zero entries, which leaves the scroll view empty.
        int prizeCategoryCount = prizeInfoList.prizeCategoryList != null ? prizeInfoList.prizeCategoryList.Count : 0;
        for (int cIndex = 0; cIndex < prizeCategoryCount; cIndex++)
        {
            // Every entry with a matching ID is kept, so duplicates all appear.
            if (prizeInfoList.prizeCategoryList[cIndex].categoryID == selectedCategory.categoryID)
            {
                PrizeCategoryViewData viewData1 = new PrizeCategoryViewData();
                viewData1.prizeCategoryName = prizeInfoList.prizeCategoryList[cIndex];
                dynaicScrollViewPrizeList.Add(viewData1);
            }

        }
        dynamicScrollView.DataList = getDataList(dynaicScrollViewPrizeList);
    }

    #endregion

    #region Private Methods

    private List<DynamicScrollViewData> getDataList(List<PrizeCategoryViewData> dynaicScrollViewPrizeList)
    {
        List<DynamicScrollViewData> result = new List<DynamicScrollViewData>();
        foreach (PrizeCategoryViewData data in dynaicScrollViewPrizeList)
        {
            // Each item's size is set before the list reaches the scroll view.
            data.SetItemSize();
            result.Add(data);
        }
        return result;
    }

    #endregion
}
