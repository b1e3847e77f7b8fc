/*
 * Builds an annotation symbol picker from NameConstants.NAG. Each usable entry becomes a
 * ListSelectionItem wired to onSymbolSelect. SetSelected marks the matching item. SelectedSymbol
 * holds the chosen key, or an empty string when nothing is chosen.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnnotationPopup : BasePopup
{
    [SerializeField] private ListSelectionItem listItem;

    private List<ListSelectionItem> symbolItems = new List<ListSelectionItem>();

    public string SelectedSymbol { get; private set; } = "";

    protected override void Awake()
    {
        base.Awake();
        foreach (string nag in NameConstants.NAG)
        {
            // Each entry needs at least three ':'-separated parts. Part 1 is the item key and part
            // 2 is passed as its second value. Entries with an empty part 1 are skipped.
            string[] nagParts = nag.Split(':');
            if (nagParts[1].Length == 0)
            {
                continue;
            }
            // The first item reuses the prototype itself. Later items are clones under the same
            // parent.
            ListSelectionItem item = listItem;
            if (symbolItems.Count > 0)
            {
                item = Instantiate(listItem);
                item.transform.SetParent(listItem.transform.parent, false);
            }
            item.SetData(nagParts[1], nagParts[2], onSymbolSelect);
            symbolItems.Add(item);
        }
    }

    public void SetSelected(string symbol)
    {
        SelectedSymbol = symbol ?? "";
        foreach (ListSelectionItem item in symbolItems)
        {
            item.Selected = item.Key.Equals(SelectedSymbol);
        }
    }

    private void onSymbolSelect(object symbol)
    {
        // Choosing the symbol that is already selected clears the selection. Either way, the popup
        // closes.
        SetSelected(symbol.Equals(SelectedSymbol) ? "" : symbol.ToString());
        hidePopup();
    }
}
