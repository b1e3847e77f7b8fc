/*
 * Lets the user choose players for each tournament category and sends those choices to the server.
 * SetData builds one selection view per category, matched by index to tournamentInfo.categoryList,
 * and seeds each view from that category's leaderboard players. It also wires the category button
 * bar to slide between the views. OnSearchInput filters every view, and OnAddParticipantsClick
 * reads the views back in the same index order, choosing the request type by the canRemovePlayers
 * flag that SetData stores. SetData must run first, because the other methods read tournamentInfo.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TournamentAddParticipantsPopup : BasePopup
{
    [SerializeField]
    private HorizontalButtonScroller categoryListHolder;
    [SerializeField]
    private RectTransform searchInputTransform;
    [SerializeField]
    private RectTransform selectionPanelTransform;
    [SerializeField]
    private List<StudentsGroupSelectionListView> selectionViewList;

    /// <summary>
    /// Set by SetData; onCategoryChange and OnAddParticipantsClick walk its categoryList in the
    /// same order as selectionViewList.
    /// </summary>
    private TournamentInfo tournamentInfo;
    /// <summary>
    /// Transforms of the per-category views that SlidePanels moves between; this list is filled
    /// only when there is more than one category and stays empty otherwise.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();
    private bool canRemovePlayers = true;
    /// <summary>
    /// Vertical layout positions: with the category bar shown, the search field sits at -115 and
    /// the selection panel top at -150; without the bar they move up to -40 and -80.
    /// </summary>
    private const int SEARCH_Y_WITH_CATEGORY = -115;
    private const int SEARCH_Y_WITHOUT_CATEGORY = -40;
    private const int SELECTION_Y_WITH_CATEGORY = -150;
    private const int SELECTION_Y_WITHOUT_CATEGORY = -80;
    /// <summary>
    /// preselectedCategory is dereferenced for every category, so it must not be null; if no
    /// category ID matches it, selectedCategoryName stays empty and selectedPanel stays null.
    /// </summary>
    public void SetData(TournamentInfo tournamentInfo, TournamentCategory preselectedCategory, Messages.TournamentLeaderboardResponse leaderboardResponse, bool canRemovePlayers)
    {
        this.tournamentInfo = tournamentInfo;
        this.canRemovePlayers = canRemovePlayers;
        string selectedCategoryName = "";
        Transform selectedPanel = null;
        List<string> categoryNameList = new List<string>();

        panelList.Clear();
        int index = 0;
        // When there is more than one category, views beyond the serialized ones are cloned from
        // the first view under its parent and kept, so later calls reuse them. For example, 3
        // categories with 1 serialized view reuse it at index 0 and clone views for 1 and 2.
        if(this.tournamentInfo.categoryList.Count > 1)
        {
            categoryListHolder.gameObject.SetActive(true);
            selectionPanelTransform.offsetMax = new Vector2(selectionPanelTransform.offsetMax.x, SELECTION_Y_WITH_CATEGORY);
            searchInputTransform.anchoredPosition = new Vector2(searchInputTransform.anchoredPosition.x, SEARCH_Y_WITH_CATEGORY);
            foreach (TournamentCategory tournamentCategory in this.tournamentInfo.categoryList)
            {
                StudentsGroupSelectionListView selectionViewInstance;
                if (index < selectionViewList.Count)
                {
                    selectionViewInstance = selectionViewList[index];
                }
                else
                {
                    selectionViewInstance = Instantiate(selectionViewList[0], selectionViewList[0].transform.parent, false);
                    selectionViewList.Add(selectionViewInstance);
                }
                
                panelList.Add(selectionViewInstance.transform);
                index++;
            }
        }
        else
        {
            // With a single category, the loop below still uses selectionViewList[0], so that view
            // must be present in the serialized list.
            categoryListHolder.gameObject.SetActive(false);
            selectionPanelTransform.offsetMax = new Vector2(selectionPanelTransform.offsetMax.x, SELECTION_Y_WITHOUT_CATEGORY);
            searchInputTransform.anchoredPosition = new Vector2(searchInputTransform.anchoredPosition.x, SEARCH_Y_WITHOUT_CATEGORY);
        }

        index = 0;
        foreach (TournamentCategory tournamentCategory in this.tournamentInfo.categoryList)
        {
            if(preselectedCategory.categoryID == tournamentCategory.categoryID)
            {
                selectedCategoryName = tournamentCategory.categoryName;
            }
            categoryNameList.Add(tournamentCategory.categoryName);
            // IDs already on this category's leaderboard; the Contains check keeps each ID only
            // once.
            List<long> preSelectedPlayersList = new List<long>();
            
            foreach (TournamentLeaderboardCategory leaderboardCategory in leaderboardResponse.categoryList)
            {
                if(tournamentCategory.categoryID == leaderboardCategory.categoryID)
                {
                    foreach(TournamentPlayer player in leaderboardCategory.playerList)
                    {
                        if (!preSelectedPlayersList.Contains(player.playerId))
                        {
                            preSelectedPlayersList.Add(player.playerId);
                        }
                    }
                    
                    // Only the first leaderboard category with a matching ID is read.
                    break;
                }
            }

            StudentsGroupSelectionListView selectionView = selectionViewList[index] as StudentsGroupSelectionListView;
            // When removal is allowed, existing players are passed as the view's preselection;
            // otherwise they go to CreateBatchList and FillData starts with an empty selection.
            if(this.canRemovePlayers)
            {
                selectionView.CreateBatchList(true, tournamentCategory, null);
                selectionView.FillData(preSelectedPlayersList, ValueConstants.PopupState.AddOrRemoveMembers);
            }
            else
            {
                selectionView.CreateBatchList(true, tournamentCategory, preSelectedPlayersList);
                selectionView.FillData(new List<long>(), ValueConstants.PopupState.AddOrRemoveMembers);
            }
            
            if (preselectedCategory.categoryID == tournamentCategory.categoryID)
            {
                selectedPanel = selectionView.transform;
            }
            index++;
        }

        categoryListHolder.SetupButtonList(categoryNameList, onCategoryChange);
        categoryListHolder.SelectButton(selectedCategoryName, false);

        ViewUtils.SlidePanels(panelList, selectedPanel, changePosition: false, setButtonChange: true, snapToPosition: true);
    }

    /// <summary>
    /// Finds the panel by category name, so with duplicate names the first match wins and an
    /// unknown name does nothing.
    /// </summary>
    private void onCategoryChange(object selectedCategoryName)
    {
        int index = 0;
        foreach (TournamentCategory tournamentCategory in tournamentInfo.categoryList)
        {
            if (tournamentCategory.categoryName.Equals(selectedCategoryName))
            {
                ViewUtils.SlidePanels(panelList, panelList[index], changePosition: true, setButtonChange: false, snapToPosition: true);
                return;
            }
            index++;
        }
    }

    public void OnSearchInput(string searchText)
    {
        // Normalized once so that every view, including any left over from an earlier, larger
        // category list, filters on the same lowercase, trimmed text.
        searchText = searchText.ToLower().Trim();
        foreach(StudentsGroupSelectionListView selectionView in selectionViewList)
        {
            selectionView.OnSearch(searchText);
        }
    }

    public void OnAddParticipantsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<TournamentPlayerCategoryList> playerCategoryLists = new List<TournamentPlayerCategoryList>();
        int selectionViewIndex = 0;
        // Builds one entry per category from the view at the same index, which depends on the
        // alignment that SetData set up.
        foreach (TournamentCategory tournamentCategory in tournamentInfo.categoryList)
        {
            playerCategoryLists.Add(new TournamentPlayerCategoryList 
            { 
                categoryID = tournamentCategory.categoryID,
                playerIDList = selectionViewList[selectionViewIndex++].GetSelectedStudentsList()
            });
        }

        // The flag stored in SetData decides whether the list goes out as LoadTournamentPlayers or
        // as LoadPlayersAfterTheRoundStart.
        if (canRemovePlayers)
        {
            LoadTournamentPlayers request = new LoadTournamentPlayers();
            request.tID = BaseController.Instance.TournamentID;
            request.tournamentPlayerList = playerCategoryLists;

            MessageHandler.Instance.SendMessage(request, true);
        }
        else
        {
            LoadPlayersAfterTheRoundStart request = new LoadPlayersAfterTheRoundStart();
            request.tID = BaseController.Instance.TournamentID;
            request.tournamentPlayerList = playerCategoryLists;

            MessageHandler.Instance.SendMessage(request, true);
        }
        
        hidePopup();
    }

}
