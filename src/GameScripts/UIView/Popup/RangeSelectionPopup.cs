/*
 * Fills a popup with one row per string, using the scene's listItem for the first row and clones
 * of it for the rest. A tap is reported once through the callback, and then the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RangeSelectionPopup : BasePopup
{
    [SerializeField] private ListSelectionItem listItem;

    public delegate void SelectionCallback(string selectedItem, int selectedIndex);

    private List<ListSelectionItem> addedItems = new List<ListSelectionItem>();
    private List<string> itemList = new List<string>();
    private SelectionCallback selectionCallback;

    public void SetData(string header, string selectedItem, List<string> itemList, SelectionCallback selectionCallback)
    {
        HeaderText = header;
        // Copied, so later changes to the caller's list don't shift the indexes passed back.
        this.itemList = new List<string>(itemList);
        this.selectionCallback = selectionCallback;
        // Only clones from the previous SetData are destroyed; the template itself is kept for
        // reuse.
        foreach (ListSelectionItem item in addedItems)
        {
            Destroy(item.gameObject);
        }
        addedItems.Clear();

        // An empty list hides the template, so no rows show.
        listItem.gameObject.SetActive(this.itemList.Count > 0);
        for (int i = 0; i < this.itemList.Count; i++)
        {
            ListSelectionItem item = listItem;
            if (i > 0)
            {
                item = Instantiate(listItem);
                item.transform.SetParent(listItem.transform.parent, false);
                addedItems.Add(item);
            }
            item.SetData(this.itemList[i], i, onItemSelect);
            // Every row equal to selectedItem is marked, so duplicate strings are all marked.
            item.Selected = this.itemList[i].Equals(selectedItem);
        }
    }

    private void onItemSelect(object selectedItem)
    {
        // The index is looked up by text, so with duplicates the first match is reported. The
        // callback is cleared before hidePopup, so it runs at most once per SetData.
        int selectedIndex = itemList.IndexOf(selectedItem.ToString());
        SelectionCallback callback = selectionCallback;
        selectionCallback = null;
        hidePopup();
        if (callback != null && selectedIndex >= 0)
        {
            callback(itemList[selectedIndex], selectedIndex);
        }
    }
}
