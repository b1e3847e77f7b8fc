/*
 * Keeps one list of PuzzleLink entries for a tab and feeds a DynamicScrollView with the subset
 * that matches the current search. SetPuzzlesList replaces the list, while SetPuzzleLink and
 * RemovePuzzle edit it in place. Each of them ends by calling OnSearchInput, which rebuilds the
 * filtered list and hands it to the scroll view through getDataList. SetPanelType only chooses the
 * empty-list message.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using Mosframe;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleScrollPanel : MonoBehaviour
{
    [SerializeField] private DynamicScrollView puzzleScrollPanelDynamicScroll = null;
    [SerializeField] private GameObject puzzleLinkPrefabReference = null;
    [SerializeField] private Text emptyMessage = null;
    public List<PuzzleLinkPrefabData> dynamicScrollViewPuzzleLinkDataList;
    public List<PuzzleLinkPrefabData> filtereddynamicScrollViewPuzzleLinkDataList;
    /// <summary>
    /// After SetPuzzlesList this is the caller's list object itself, so later inserts and removals
    /// change that list.
    /// </summary>
    private List<PuzzleLink> puzzleDataList = new List<PuzzleLink>();
    private List<PuzzleLink> filterPuzzleDataList = new List<PuzzleLink>();
    private MessageDataConstants.PuzzleListType puzzleListType = MessageDataConstants.PuzzleListType.MyPuzzles;

    private void Awake()
    {
        // The template row is kept hidden and is only passed to Initialize as the item layout.
        puzzleLinkPrefabReference.SetActive(false);
    }

    public void SetPanelType(MessageDataConstants.PuzzleListType puzzleListType)
    {
        this.puzzleListType = puzzleListType;
        switch (this.puzzleListType)
        {
            case MessageDataConstants.PuzzleListType.MyPuzzles:
                emptyMessage.text = "You did not pick or start any puzzle.\nTry posting a puzzle of your own.";
                break;
            case MessageDataConstants.PuzzleListType.PuzzleRequests:
                emptyMessage.text = "No puzzle requests.\nTry posting a puzzle of your own.";
                break;
        }
    }

    #region PuzzleList Methods

    public void SetPuzzlesList(List<PuzzleLink> puzzleDataList, string searchString)
    {
        this.puzzleDataList = puzzleDataList;
        // The empty message is updated from the count only here.
        emptyMessage.gameObject.SetActive(puzzleDataList.Count <= 0);
        // The full list is assigned first, then OnSearchInput replaces it with the filtered one.
        puzzleScrollPanelDynamicScroll.Initialize((RectTransform)puzzleLinkPrefabReference.transform);
        puzzleScrollPanelDynamicScroll.DataList = getDataList(this.puzzleDataList);
        OnSearchInput(searchString);
    }

    public void SetPuzzleLink(PuzzleLink puzzleLink, string searchString)
    {
        // Index 0 puts the new link at the top of the list.
        puzzleDataList.Insert(0, puzzleLink);
        puzzleScrollPanelDynamicScroll.DataList = getDataList(puzzleDataList);
        OnSearchInput(searchString);
    }

    public void RemovePuzzle(PuzzleLink puzzleLink, string searchString)
    {
        int count1 = puzzleDataList.Count;
        for (int i = 0; i < count1; i++)
        {
            // Only the first entry with the same puzzleId is removed; if none matches, the list is
            // unchanged but still redrawn.
            if (puzzleDataList[i].puzzle.puzzleId == puzzleLink.puzzle.puzzleId)
            {
                puzzleDataList.RemoveAt(i);
                break;
            }
        }

        puzzleScrollPanelDynamicScroll.DataList = getDataList(puzzleDataList);
        OnSearchInput(searchString);
    }

    public void OnSearchInput(string searchString)
    {
        // Null becomes an empty string, and an empty string is contained in every string, so then
        // all links pass.
        if (searchString == null)
            searchString = "";
        else
            searchString = searchString.ToLower();

        filterPuzzleDataList.Clear();
        if (puzzleDataList != null)
        {
            int count = puzzleDataList.Count;
            for (int i = 0; i < count; i++)
            {
                PuzzleLink puzzleLink = puzzleDataList[i];
                // A link is kept if any test matches: the search is exactly "coach" and the owner
                // is a coach, or the text is found in the puzzle id, the owner name or the
                // formatted creation date. Example: "12" keeps puzzle 3125 whatever its owner.
                if (!(searchString.Equals("coach") && puzzleLink.puzzle.owner.isCoach) &&
                    !puzzleLink.puzzle.puzzleId.ToString().ToLower().Contains(searchString) &&
                    !puzzleLink.puzzle.owner.name.ToLower().Contains(searchString) &&
                    !Utilities.GetDateFormat(puzzleLink.createdDate).ToLower().Contains(searchString))
                    continue;
                filterPuzzleDataList.Add(puzzleLink);
            }

            // The scroll view is updated only when a list is present.
            puzzleScrollPanelDynamicScroll.DataList = getDataList(filterPuzzleDataList);
        }
    }

    public void ShowAllPuzzles()
    {
    }

    public void ShowOnlyGlobalPuzzles()
    {
    }

    public void ShowOnlyAcademyPuzzles()
    {
    }
    #endregion

    private void appearanceChangeEffect(PuzzleLinkPrefab view, bool animate, bool show)
    {
        if (view.gameObject.activeSelf == show)
            return;

        if (show)
            view.ExpandMe(animate);
        else
            view.ShrinkMe(animate);
    }

    /// <summary>
    /// Wraps each link in a PuzzleLinkPrefabData and lets it compute its item size; a null list
    /// gives an empty result.
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<PuzzleLink> puzzleLinkList)
    {
        List<DynamicScrollViewData> result = new List<DynamicScrollViewData>();
        if (puzzleLinkList != null)
        {
            foreach (PuzzleLink item in puzzleLinkList)
            {
                PuzzleLinkPrefabData puzzleLinkPrefabData = new PuzzleLinkPrefabData();
                puzzleLinkPrefabData.puzzleLink = item;
                puzzleLinkPrefabData.SetItemSize();
                result.Add(puzzleLinkPrefabData);
            }
        }

        return result;
    }
}
