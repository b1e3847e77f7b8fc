/*
 * Keeps a scrollable list of move notations in step with a game's move list and lets the user pick
 * a move to show on the board. AppendMove rebuilds the labels and the list of position strings
 * from the full move list each time. It reuses, creates or destroys list items so that there is
 * one item per move. Clicking an item, or calling SelectEndNotation or OnArbiterMoveSelect, goes
 * through selectAndShow, which highlights the item and hands the position to Board.Instance.
 * selectedIndex and moveFens are shared by every method. Indexes into moveFens line up with
 * notationItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MovesNotation : MonoBehaviour
{
    private static MovesNotation instance;

    [SerializeField] private ScrollRect scroll;
    [SerializeField] private ListSelectionItem notationItem;

    private List<ListSelectionItem> notationItems = new List<ListSelectionItem>();
    private List<string> moveFens = new List<string>();
    private int selectedIndex = -1;

    public static MovesNotation Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
        // The template item stays hidden and serves only as the source for clones made in
        // AppendMove.
        notationItem.gameObject.SetActive(false);
    }

    public bool IsVerticalScroller
    {
        get { return scroll.vertical; }
        set
        {
            scroll.vertical = value;
            scroll.horizontal = !value;
        }
    }

    public void ClearAllMoves()
    {
        foreach (ListSelectionItem item in notationItems)
        {
            Destroy(item.gameObject);
        }
        notationItems.Clear();
        moveFens.Clear();
        selectedIndex = -1;
    }

    public void AppendMove(List<string[]> moveList)
    {
        // Worked out before moveFens is cleared, so it reflects the old list. With 5 old moves and
        // selectedIndex 4 it is true, and the view follows the new last move.
        bool wasAtTheEnd = selectedIndex < 0 || selectedIndex == moveFens.Count - 1;
        List<string> keys = new List<string>();
        moveFens.Clear();
        foreach (string[] move in moveList)
        {
            // A white entry of "..." is skipped, so a list that starts with a black move adds only
            // the black half.
            if (move[0] != null && !"...".Equals(move[0]))
            {
                string[] whiteMove = move[0].Split(' ');
                // The label joins the sixth and seventh space-separated fields of the position
                // string. For white it reads "N. x" and for black "N... x".
                keys.Add(whiteMove[5] + ". " + whiteMove[6]);
                moveFens.Add(move[0]);
            }
            if (move[1] != null)
            {
                string[] blackMove = move[1].Split(' ');
                keys.Add(blackMove[5] + "... " + blackMove[6]);
                moveFens.Add(move[1]);
            }
        }

        for (int i = 0; i < keys.Count; i++)
        {
            // Items are reused by position. With 3 existing items and 5 keys, two clones are made.
            // With 2 keys, the loop below destroys the third item.
            if (i >= notationItems.Count)
            {
                ListSelectionItem item = Instantiate(notationItem);
                // Passing false keeps the clone's local layout values under the template's parent.
                item.transform.SetParent(notationItem.transform.parent, false);
                notationItems.Add(item);
            }
            notationItems[i].gameObject.SetActive(true);
            notationItems[i].SetData(keys[i], moveFens[i], onNotationClick);
        }
        for (int i = notationItems.Count - 1; i >= keys.Count; i--)
        {
            Destroy(notationItems[i].gameObject);
            notationItems.RemoveAt(i);
        }

        // An index that is past the new end, for example after the list shrank, also falls back to
        // the last move.
        if (wasAtTheEnd || selectedIndex >= moveFens.Count)
        {
            selectNotation(moveFens.Count - 1);
            if (IsVerticalScroller)
            {
                // In a vertical ScrollRect, 0 is the bottom. In a horizontal one, 1 is the right
                // edge. Both show the newest move.
                scroll.verticalNormalizedPosition = 0;
            }
            else
            {
                scroll.horizontalNormalizedPosition = 1;
            }
        }
        else
        {
            selectNotation(selectedIndex);
        }
    }

    private void onNotationClick(object key)
    {
        for (int i = 0; i < notationItems.Count; i++)
        {
            // The first item whose Key equals the clicked key wins. If keys are duplicated, the
            // earlier item is chosen.
            if (notationItems[i].Key.Equals(key))
            {
                selectAndShow(i);
                return;
            }
        }
    }

    private void selectAndShow(int index)
    {
        selectNotation(index);
        // The last move is shown with an empty array and true. Earlier moves pass their split
        // position fields and false.
        if (index == moveFens.Count - 1)
        {
            Board.Instance.setupBoard(new string[0], false);
            Board.Instance.OnNotationSelect(true);
        }
        else
        {
            Board.Instance.setupBoard(moveFens[index].Split(' '), false);
            Board.Instance.OnNotationSelect(false);
        }
    }

    private void selectNotation(int index)
    {
        selectedIndex = index;
        for (int i = 0; i < notationItems.Count; i++)
        {
            notationItems[i].Selected = i == index;
        }
    }

    public void SelectEndNotation(bool updateBoard)
    {
        // With no moves it only calls selectNotation(-1), which clears every highlight without
        // touching the board.
        if (updateBoard && moveFens.Count > 0)
        {
            selectAndShow(moveFens.Count - 1);
        }
        else
        {
            selectNotation(moveFens.Count - 1);
        }
    }

    public void OnArbiterMoveSelect(string fenString)
    {
        int index = moveFens.IndexOf(fenString);
        // When there is no exact match, it falls back to the first stored position whose first two
        // fields match. This needs the given string to have at least two fields.
        if (index < 0 && fenString != null)
        {
            string[] fen = fenString.Split(' ');
            for (int i = 0; i < moveFens.Count; i++)
            {
                string[] moveFen = moveFens[i].Split(' ');
                if (fen.Length > 1 && moveFen[0].Equals(fen[0]) && moveFen[1].Equals(fen[1]))
                {
                    index = i;
                    break;
                }
            }
        }
        if (index >= 0)
        {
            selectAndShow(index);
        }
    }
}
