/*
 * Renders one prize category as a title plus one PrizeInfoRow per prize, reusing a growing pool of
 * rows that starts with the inspector-assigned template. Each update hides everything and resizes
 * the view with the same height formula as PrizeCategoryViewData. It then fills the existing rows
 * and clones the template for any extra prizes.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrizeCategoryView : UIBehaviour, Mosframe.IDynamicScrollViewItem
{
    [SerializeField] private Text categoryName = null;
    [SerializeField] private PrizeInfoRow prizeInfoRow = null;

    /// <summary>
    /// The pool of row views only grows, and rows beyond the current prize count stay hidden.
    /// </summary>
    private List<PrizeInfoRow> availablePrizeRows = new List<PrizeInfoRow>();
    const int BASE_HEIGHT = 90;
    const int INCREMENT_HEIGHT = 90;

    protected override void Awake()
    {
        base.Awake();
        availablePrizeRows.Add(prizeInfoRow);
    }

    public void onUpdateItem(int index, Mosframe.DynamicScrollViewData data)
    {
        PrizeCategoryViewData viewData = (PrizeCategoryViewData)data;
        SetPrizeCategory(viewData.prizeCategoryName);
    }

    public void SetPrizeCategory(PrizeCategory prizeCategory)
    {
        clearAll();

        gameObject.SetActive(true);
        categoryName.text = prizeCategory.prizeListName;
        int prizeCategoryListCount = prizeCategory.prizeList.Count;
        int availableRowCount = availablePrizeRows.Count;
        int count = prizeCategoryListCount < availableRowCount ? prizeCategoryListCount : availableRowCount;
        // Height is 90 plus 90 per prize, so three prizes give 360.
        ViewUtils.SetHeight(transform, BASE_HEIGHT + prizeCategoryListCount * INCREMENT_HEIGHT);
        for (int i = 0; i < count; ++i)
        {
            availablePrizeRows[i].SetData(prizeCategory.prizeList[i]);
        }
        // New rows stack 90 below the last pooled row. With a pool of 2 and the template at y 0,
        // the third row goes to -180 and the fourth to -270.
        float yPos = prizeInfoRow.transform.localPosition.y - availableRowCount * INCREMENT_HEIGHT;
        for (int i = availableRowCount; i < prizeCategoryListCount; ++i)
        {
            PrizeInfoRow newRow = Instantiate<PrizeInfoRow>(prizeInfoRow);
            newRow.transform.SetParent(prizeInfoRow.transform.parent, false);
            newRow.SetData(prizeCategory.prizeList[i]);
            availablePrizeRows.Add(newRow);
            ViewUtils.SetYPos(newRow.transform, yPos);
            yPos -= INCREMENT_HEIGHT;
        }
    }

    private void clearAll()
    {
        gameObject.SetActive(false);
        int i = 0;
        int count = availablePrizeRows.Count;
        for (; i < count; ++i)
        {
            availablePrizeRows[i].gameObject.SetActive(false);
        }
    }
}
