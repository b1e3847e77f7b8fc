/*
 * Lets the user build a tournament category's prize lists: a "Main" list plus one list per extra
 * category chosen from the server's full category list. It edits the caller's list of
 * PrizeCategory entries in place and binds each entry to a CreatePrizePanel. The panels report
 * edits and deletions back through updatePrizeDetailsText and deletePanelCallback, which keep the
 * summary text current. Call SetData before showing the popup. On save, the entries are checked
 * and empty lists are dropped before the caller's callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;
using CommonLib;
using System;
using TMPro;

public class AddTournamentPrizesPopup : BasePopup
{
    [SerializeField]
    TMP_Text totalPrizeText;
    [SerializeField]
    List<CreatePrizePanel> prizePanelList;

    /// <summary>
    /// Parent category whose categoryID is stamped on every prize list created here.
    /// </summary>
    TournamentCategory category;
    /// <summary>
    /// The caller's own list, not a copy, so every add and remove here is seen by the caller.
    /// </summary>
    List<PrizeCategory> categoryPrizeList;
    /// <summary>
    /// Invoked only after a successful save.
    /// </summary>
    CommonUtils.GenericCallback onPrizeChangeCallback;

    /// <summary>
    /// Fills the popup from the caller's list. An empty list gets a "Main" entry with no prizes,
    /// shown in the first panel. A non-empty list is laid out through refreshCategoryListView.
    /// </summary>
    public void SetData(TournamentCategory category, List<PrizeCategory> categoryPrizeList, CommonUtils.GenericCallback onPrizeChangeCallback)
    {
        HeaderText = category.categoryName + " Prizes";
        this.category = category;
        this.categoryPrizeList = categoryPrizeList;
        this.onPrizeChangeCallback = onPrizeChangeCallback;

        if (this.categoryPrizeList.Count <= 0)
        {
            PrizeCategory categoryPrize = new PrizeCategory()
            {
                categoryID = category.categoryID,
                prizeListName = "Main",
                prizeList = new List<PrizeItem>()
            };
            this.categoryPrizeList.Add(categoryPrize);
            // Binds the first serialized panel only; any extra panels keep whatever they were
            // showing until refreshCategoryListView runs.
            prizePanelList[0].SetData(categoryPrize, true, updatePrizeDetailsText, deletePanelCallback);
            updatePrizeDetailsText();
        }
        else
        {
            refreshCategoryListView();
        }
    }

    public void OnAddCategoryClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.GetAllTournamentCategories(onAllCategoriesResponse);
    }

    /// <summary>
    /// Marks as preselected every server category whose name matches an existing prize list name,
    /// then opens the selection popup. The selection callback receives the chosen list as an object
    /// and casts it back.
    /// </summary>
    void onAllCategoriesResponse(GetAllTournamentCategoriesResponse categoriesResponse)
    {
        List<TournamentCategory> preSeletedCatgeories = new List<TournamentCategory>();
        foreach(TournamentCategory globalCategory in categoriesResponse.categoryList)
        {
            foreach(PrizeCategory categoryPrize in this.categoryPrizeList)
            {
                // Matching is by name against prizeListName, since the extra lists store the
                // chosen category's name rather than its ID.
                if (globalCategory.categoryName.Equals(categoryPrize.prizeListName))
                    preSeletedCatgeories.Add(globalCategory);
            }
        }

        TournamentCategoriesDisplayPopup displayPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCategoriesDisplayPopup>(PopupLayer.Instance.Layer2, true);
        displayPopup.SetData(category, categoriesResponse.categoryList, preSeletedCatgeories, (selectedList) => { onCategoryListChanged((List<TournamentCategory>)selectedList); });
        displayPopup.showPopup();
    }

    /// <summary>
    /// Brings the prize lists in line with the selection in two passes. First it adds a list for
    /// each newly selected name. Then it removes every list other than "Main" whose name is no
    /// longer selected. After that it rebuilds the panels.
    /// </summary>
    void onCategoryListChanged(List<TournamentCategory> updatedCategoryList)
    {
        foreach(TournamentCategory updatedCategory in updatedCategoryList)
        {
            bool foundCategory = false;
            foreach(PrizeCategory categoryPrize in categoryPrizeList)
            {
                if(categoryPrize.prizeListName.Equals(updatedCategory.categoryName))
                {
                    foundCategory = true;
                    break;
                }
            }
            if(!foundCategory)
            {
                // new category found
                PrizeCategory prizeCategory = new PrizeCategory()
                {
                    categoryID = this.category.categoryID,
                    prizeListName = updatedCategory.categoryName,
                    prizeList = new List<PrizeItem>()
                };

                // New lists start with positions 1, 2 and 3, each a trophy with no cash, so they
                // pass the empty-prize check in OnSaveClick.
                for (int i = 0; i < 3; i++)
                {
                    prizeCategory.prizeList.Add(new PrizeItem()
                    {
                        cashPrize = 0,
                        certificate = false,
                        goodiesImage = "",
                        goodiesName = "",
                        position = i + 1,
                        trophy = true
                    });
                }

                categoryPrizeList.Add(prizeCategory);
            }
        }

        int prizeCategoryCount = categoryPrizeList.Count;
        for(int i=0;i<prizeCategoryCount;i++)
        {
            PrizeCategory prizeCategory = categoryPrizeList[i];
            // "Main" is kept even if it is not in the selection.
            if (!prizeCategory.prizeListName.Equals("Main"))
            {
                bool foundMatchingCategory = false;
                foreach (TournamentCategory updatedCategory in updatedCategoryList)
                {
                    if (prizeCategory.prizeListName.Equals(updatedCategory.categoryName))
                    {
                        foundMatchingCategory = true;
                        break;
                    }
                }

                if(foundMatchingCategory == false)
                {
                    // remove it
                    categoryPrizeList.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the index on the element that shifted
                    // into this slot. The count drop keeps the loop inside the shrunken list.
                    // Example: removing index 1 of 3 leaves i at 1 with a count of 2.
                    i--;
                    prizeCategoryCount--;
                }
            }
        }

        refreshCategoryListView();
    }

    /// <summary>
    /// Reuses existing panels for the first entries and clones panel 0 for any extra entries.
    /// Panels beyond the entry count are cleared, not destroyed, so the panel list only ever grows
    /// and leftover panels are reused later.
    /// </summary>
    void refreshCategoryListView()
    {
        int alreadyShowingPanels = prizePanelList.Count;
        int expectedPanels = categoryPrizeList.Count;
        // The smaller of the two counts: the number of panels that can be rebound directly.
        int mappingCount = alreadyShowingPanels < expectedPanels ? alreadyShowingPanels : expectedPanels;

        for (int i = 0;i < mappingCount;i++)
        {
            prizePanelList[i].SetData(categoryPrizeList[i], categoryPrizeList[i].prizeListName.Equals("Main"), updatePrizeDetailsText, deletePanelCallback);
        }

        // add the pending panels
        for (int i=mappingCount;i< expectedPanels;i++)
        {
            CreatePrizePanel panel = GameObject.Instantiate(prizePanelList[0], prizePanelList[0].transform.parent, false);
            panel.SetData(categoryPrizeList[i], categoryPrizeList[i].prizeListName.Equals("Main"), updatePrizeDetailsText, deletePanelCallback);
            prizePanelList.Add(panel);
        }

        // clear the unwanted panels
        for(int i=expectedPanels;i<alreadyShowingPanels;i++)
        {
            prizePanelList[i].ClearData();
        }

        updatePrizeDetailsText();
    }

    /// <summary>
    /// Removes the entry from the data and updates the totals. The panels are not rebound here.
    /// </summary>
    void deletePanelCallback(object deletedCategoryObject)
    {
        PrizeCategory deletedCategory = (PrizeCategory)deletedCategoryObject;
        categoryPrizeList.Remove(deletedCategory);
        updatePrizeDetailsText();
    }

    /// <summary>
    /// Sums prizes, cash, trophies and named gift boxes across all lists into the summary. Example:
    /// lists of 3 and 2 prizes with 4 trophies and 1 named gift box give "5 Prizes of Rs.…/- +\n4
    /// Trophies + 1 Gift Box". Counts of 0 or 1 use the singular form.
    /// </summary>
    void updatePrizeDetailsText()
    {
        int totalPrizes = 0;
        int totalPrizeMoney = 0;
        int totalTrophyCount = 0;
        int totalGoodiesCount = 0;

        foreach(PrizeCategory prizeCategory in categoryPrizeList)
        {
            totalPrizes += prizeCategory.prizeList.Count;
            foreach(PrizeItem item in prizeCategory.prizeList)
            {
                totalPrizeMoney += item.cashPrize;
                if (item.trophy)
                    totalTrophyCount++;
                if (item.goodiesName != null && item.goodiesName.Length > 0)
                    totalGoodiesCount++;
            }
        }

        string prizeText = totalPrizes.ToString() + " Prize" + (totalPrizes > 1 ? "s" : "");
        prizeText += " of ";
        prizeText += "Rs." + Utilities.GetRupeeDisplay(totalPrizeMoney) + "/-";
        prizeText += " +\n";
        prizeText += totalTrophyCount.ToString() + " Troph" + (totalTrophyCount > 1 ? "ies" : "y");
        prizeText += " + ";
        prizeText += totalGoodiesCount.ToString() + " Gift Box" + (totalGoodiesCount > 1 ? "es" : "");

        totalPrizeText.text = prizeText;
    }

    /// <summary>
    /// Validates in order and stops at the first failure without saving or closing. The first
    /// entry, which SetData creates as "Main" when the list starts empty, must have prizes whenever
    /// other lists exist. Every prize needs cash, a trophy or a goodies name. After that, lists
    /// with no prizes are dropped.
    /// </summary>
    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (categoryPrizeList.Count > 1 && categoryPrizeList[0].prizeList.Count == 0)
        {
            Toast.Instance.ShowToast("Adding Main Category Prize is mandatory when you have other category prizes.", 5, Toast.DisplayPosition.Middle);
            return;
        }
        // check for empty prizes
        foreach(PrizeCategory category in categoryPrizeList)
        {
            foreach(PrizeItem item in category.prizeList)
            {
                if(item.cashPrize <= 0 && item.trophy == false)
                {
                    if (item.goodiesName == null || item.goodiesName.Length <= 0)
                    {
                        Toast.Instance.ShowToast(category.prizeListName + " Category : Prize " + item.position + " is EMPTY", 2.0f, Toast.DisplayPosition.Bottom);
                        return;
                    }
                }
            }
        }

        // remove the category which has 0 prize list count
        int prizeSlabCount = categoryPrizeList.Count;
        for(int i=0;i<prizeSlabCount;i++)
        {
            // Same backward step as in onCategoryListChanged, so consecutive empty lists are all
            // removed.
            if(categoryPrizeList[i].prizeList.Count == 0)
            {
                categoryPrizeList.RemoveAt(i);
                i--;
                prizeSlabCount--;
            }
        }

        onPrizeChangeCallback?.Invoke();
        hidePopup();
    }


}
