/*
 * Lists the opponent's candidate moves in a puzzle so the player picks one to continue. SetData
 * shows each notation with its move name, reusing the template item for the first entry and
 * cloning it for the rest. Choosing one stores the matching move name in SelectedMove, hides the
 * popup and then runs the callback, which can read SelectedMove.
 */
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsPuzzleMovePopup : BasePopup
{
    [SerializeField] private Text messageText;
    [SerializeField] private ListSelectionItem listItem;

    private List<ListSelectionItem> addedItems = new List<ListSelectionItem>();
    private List<string> moveNames = new List<string>();
    private List<string> moveNotations = new List<string>();
    private CommonUtils.GenericCallback selectCallback;

    public string SelectedMove { get; private set; } = "";

    public void SetData(string currentFen, bool amIWhite, string[] moveNameList, string[] moveNotationList, CommonUtils.GenericCallback selectCallback)
    {
        this.selectCallback = selectCallback;
        SelectedMove = "";
        moveNames = new List<string>(moveNameList);
        moveNotations = new List<string>(moveNotationList);
        // Clones from the previous call are destroyed, while the template itself is kept and
        // refilled.
        foreach (ListSelectionItem item in addedItems)
        {
            Destroy(item.gameObject);
        }
        addedItems.Clear();

        messageText.text = "Select the move of " + (amIWhite ? "Black" : "White") + " to continue";
        for (int i = 0; i < moveNotations.Count; i++)
        {
            ListSelectionItem item = listItem;
            if (i > 0)
            {
                item = Instantiate(listItem);
                item.transform.SetParent(listItem.transform.parent, false);
                addedItems.Add(item);
            }
            item.SetData(moveNotations[i], moveNames[i], onMoveSelect);
            item.Selected = false;
        }
    }

    private void onMoveSelect(object selectedNotation)
    {
        // Notations map back to move names by index, so with duplicate notations the first one's
        // move is taken.
        int index = moveNotations.IndexOf(selectedNotation.ToString());
        if (index < 0)
        {
            return;
        }
        SelectedMove = moveNames[index];
        hidePopup();
        if (selectCallback != null)
        {
            selectCallback();
        }
    }
}
