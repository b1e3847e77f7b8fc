/*
 * Wraps one puzzle link as a scroll item with a fixed size of 190.
 */
using UnityEngine;
using Mosframe;
using Messages;

public class PuzzleLinkPrefabData: DynamicScrollViewData
{
    public PuzzleLink puzzleLink;

    public override void SetItemSize()
    {
        itemSize = 190;
    }
}
