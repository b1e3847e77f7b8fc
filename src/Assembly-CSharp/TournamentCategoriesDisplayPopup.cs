/*
 * Shows tournament categories as selectable buttons, grouped into an open category, male and
 * female age rows, and rating and general sections, and returns the chosen ones through a
 * callback. The four-argument SetData filters the list for a prize category, hides the open and
 * general areas, and passes the result to the three-argument SetData. That overload sorts each
 * category into a section by ID, type and gender. Buttons are filled or cloned from the first
 * button of each list, and OnSaveClick reads their data back in section order.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

public class TournamentCategoriesDisplayPopup : BasePopup
{
    [SerializeField]
    private CategorySelectionButton openCategoryButton;
    [SerializeField]
    private List<GameObject> ageCategoryButtonsHolderList;
    [SerializeField]
    private List<RectTransform> panelList;
    [SerializeField]
    private List<CategorySelectionButton> maleAgeCategoryButtonList;
    [SerializeField]
    private List<CategorySelectionButton> femaleAgeCategoryButtonList;
    [SerializeField]
    private List<CategorySelectionButton> ratingCategoryButtonList;
    [SerializeField]
    private List<CategorySelectionButton> generalCategoryButtonList;
    [SerializeField]
    private GameObject noAgeCategoryText;
    [SerializeField]
    private GameObject noRatingCategoryText;
    [SerializeField]
    private GameObject noGeneralCategoryText;
    [SerializeField]
    private GameObject generalCategoryPanel;
    [SerializeField]
    private BottomBarButtonsLayout bottomBarLayout;

    /// <summary>
    /// Stored by SetData and invoked by OnSaveClick with the selected categories; the call is
    /// skipped when it is null.
    /// </summary>
    private CommonUtils.GenericCallbackWithData saveClickCallback;
    public void SetData(List<TournamentCategory> allTournamentCategories, List<TournamentCategory> selectedCategories, CommonUtils.GenericCallbackWithData saveClickCallback)
    {
        // Each placeholder starts visible and is turned off once a category lands in its section.
        noAgeCategoryText.SetActive(true);
        noRatingCategoryText.SetActive(true);
        noGeneralCategoryText.SetActive(true);

        this.saveClickCallback = saveClickCallback;
        

        foreach (TournamentCategory category in allTournamentCategories)
        {
            bool isSelected = false;
            // A category counts as selected when any selected entry has the same categoryID, even
            // if it is a different instance.
            foreach (TournamentCategory selectedCategory in selectedCategories)
            {
                if (selectedCategory.categoryID == category.categoryID)
                {
                    isSelected = true;
                    break;
                }
            }

            // Category ID 1 is the open category; it hides all three placeholders, so when it is
            // present none of the sections below get hidden.
            if(category.categoryID == 1)
            {
                openCategoryButton.SetData(category, isSelected);
                noAgeCategoryText.SetActive(false);
                noRatingCategoryText.SetActive(false);
                noGeneralCategoryText.SetActive(false);
                continue;
            }
            

            // Type 0 is an age category split by gender: gender 1 goes to the female list in
            // holder child 1, and any other gender goes to the male list in child 0. Type 1 goes
            // to rating, and any other type goes to general.
            if (category.type == 0)
            {
                if (category.gender == 1)
                {
                    setAgeCategoryButton(category, isSelected, femaleAgeCategoryButtonList, 1);
                    noAgeCategoryText.SetActive(false);
                }
                else
                {
                    setAgeCategoryButton(category, isSelected, maleAgeCategoryButtonList, 0);
                    noAgeCategoryText.SetActive(false);
                }

            }
            else if (category.type == 1)
            {
                setOtherCategoryButton(category, isSelected, ratingCategoryButtonList);
                noRatingCategoryText.SetActive(false);
            }
            else
            {
                setOtherCategoryButton(category, isSelected, generalCategoryButtonList);
                noGeneralCategoryText.SetActive(false);
            }
        }

        // A holder row carries both the male and female age buttons, so whole rows are hidden only
        // when no age category arrived at all.
        if (noAgeCategoryText.activeSelf)
        {
            foreach(GameObject holder in ageCategoryButtonsHolderList)
            {
                holder.SetActive(false);
            }
        }
        if (noRatingCategoryText.activeSelf)
        {
            hideButtons(ratingCategoryButtonList);
        }
        if (noGeneralCategoryText.activeSelf)
        {
            hideButtons(generalCategoryButtonList);
        }
        bottomBarLayout.PreselectFirstButton(false);
    }

    private void hideButtons(List<CategorySelectionButton> categorySelectionButtonList)
    {
        foreach (CategorySelectionButton buttonSelected in categorySelectionButtonList)
        {
            buttonSelected.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows only the categories that fit under currentPrizeCategory, after removing bottom bar
    /// button 2 and hiding the general panel and the open button.
    /// </summary>
    public void SetData(TournamentCategory currentPrizeCategory, List<TournamentCategory> allTournamentCategories, List<TournamentCategory> selectedCategories, CommonUtils.GenericCallbackWithData saveClickCallback)
    {
        bottomBarLayout.RemoveButton(2);
        generalCategoryPanel.SetActive(false);
        openCategoryButton.gameObject.SetActive(false);
        HeaderText = currentPrizeCategory.categoryName + " Prize Category";
        // Every panel top gets the same offset of -10; index holds that constant and is not a
        // counter.
        int index = -10;
        foreach (RectTransform panel in panelList)
        {
            panel.offsetMax = new Vector2(panel.offsetMax.x, index);
        }

        List<TournamentCategory> tournamentCategories = new List<TournamentCategory>();

        // Gender 0 is always allowed. A prize gender of 0 also allows 1 and 2, a prize gender of 1
        // allows only 1, and any other value allows only 2; for example, prize gender 1 gives {0,
        // 1}.
        List<int> genderList = new List<int>();
        genderList.Add(0);
        if (currentPrizeCategory.gender == 0)
        {
            genderList.Add(1);
            genderList.Add(2);
        }
        else if (currentPrizeCategory.gender == 1)
        {
            genderList.Add(1);
        }
        else
        {
            genderList.Add(2);
        }
        foreach (TournamentCategory category in allTournamentCategories)
        {
            // The open category is always dropped, and type 2 categories are dropped when their
            // gender is not allowed; other types pass whatever their gender.
            if (category.categoryID == 1 || (category.type == 2 && !genderList.Contains(category.gender)))
            {
                continue;
            }

            // Categories of another type are kept, and when the condition is 2 every category is
            // kept. Within the same type, condition 1 keeps lower values and condition 0 keeps
            // higher ones. For example, with condition 1 and value 18, a same-type category of 16
            // stays, while 18 and 20 are dropped.
            if (category.type != currentPrizeCategory.type || currentPrizeCategory.condition == 2)
            {
                tournamentCategories.Add(category);
            }
            else if(currentPrizeCategory.condition == 1 && currentPrizeCategory.value > category.value)
            {
                tournamentCategories.Add(category);
            }
            else if (currentPrizeCategory.condition == 0 && currentPrizeCategory.value < category.value)
            {
                tournamentCategories.Add(category);
            }
        }

        SetData(tournamentCategories, selectedCategories, saveClickCallback);
    }

    /// <summary>
    /// Holder row N holds the Nth male button at child 0 and the Nth female button at child 1. The
    /// first button is filled while it has no data; after that, holder N is reused if it exists and
    /// is cloned otherwise. For example, a second male category clones row 1, and a later second
    /// female category reuses row 1's child 1.
    /// </summary>
    private void setAgeCategoryButton(TournamentCategory category, bool isSelected, List<CategorySelectionButton> ageCategoryButtonList, int childIndex)
    {
        CategorySelectionButton button = ageCategoryButtonList[0] as CategorySelectionButton;
        if (button.HasData)
        {
            if (ageCategoryButtonsHolderList.Count <= ageCategoryButtonList.Count)
            {
                GameObject holder = Instantiate(ageCategoryButtonsHolderList[0], ageCategoryButtonsHolderList[0].transform.parent, false);
                holder.SetActive(true);
                ageCategoryButtonsHolderList.Add(holder);
                button = holder.transform.GetChild(childIndex).GetComponent<CategorySelectionButton>();
            }
            else
            {
                button = ageCategoryButtonsHolderList[ageCategoryButtonList.Count].transform.GetChild(childIndex).GetComponent<CategorySelectionButton>();
            }
            
            ageCategoryButtonList.Add(button);
        }
        button.SetData(category, isSelected);
    }

    /// <summary>
    /// Fills the first button while it is empty and otherwise clones it under the same parent;
    /// clones are added to the list so OnSaveClick reads them.
    /// </summary>
    private void setOtherCategoryButton(TournamentCategory category, bool isSelected, List<CategorySelectionButton> categoryButtonList)
    {
        CategorySelectionButton button = categoryButtonList[0] as CategorySelectionButton;
        if (button.HasData)
        {
            button = Instantiate(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
            categoryButtonList.Add(button);
        }
        button.SetData(category, isSelected);
    }

    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<TournamentCategory> categories = new List<TournamentCategory>();

        // The open button counts only while it is shown, so the prize-category mode, which hides
        // it, never includes it.
        if (openCategoryButton.gameObject.activeSelf && openCategoryButton.IsSelected)
            categories.Add(openCategoryButton.Data);
        selectCategories(maleAgeCategoryButtonList, categories);
        selectCategories(femaleAgeCategoryButtonList, categories);
        selectCategories(ratingCategoryButtonList, categories);
        selectCategories(generalCategoryButtonList, categories);

        // With nothing selected, a message popup opens on Layer2, and this popup stays open
        // without invoking the callback.
        if(categories.Count <= 0)
        {
            InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            popup.SetMessage("Zero Categories!!", "Please select at least one category for the tournament.", "Okay");
            popup.showPopup(0);
            return;
        }
        saveClickCallback?.Invoke(categories);
        hidePopup();
    }

    /// <summary>
    /// Appends in button order and skips buttons that never received data.
    /// </summary>
    private void selectCategories(List<CategorySelectionButton> buttonList, List<TournamentCategory> selectedList)
    {
        foreach (CategorySelectionButton button in buttonList)
        {
            if (button.IsSelected && button.Data != null)
            {
                selectedList.Add(button.Data);
            }
        }
    }
}
