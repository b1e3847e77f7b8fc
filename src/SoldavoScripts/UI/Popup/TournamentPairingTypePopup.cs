/*
 * Edits a tournament's pairing type, timing, player exclusion, berserk, double round robin and
 * category settings on a working setup, and writes them back to the caller's setup only when the
 * user saves. SetData must run first: it builds the working setup from the caller's JSON, fills
 * every widget, and calls updateCategories, which keeps a pool of CategoryRoundTimingPanel
 * instances matched to the category list. Toggle handlers flip a checkmark object and copy its
 * active state into the working setup. Panels report round results through
 * setResultDateBasedOnRounds, which raises resultDate and endDate to the latest one. OnSaveClick
 * copies endDate, resultDate and tournamentType onto the original setup.
 */
using Messages;
using System;
using System.Collections.Generic;
using CommonLib;
using Mosframe;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentPairingTypePopup : BasePopup
{
    [SerializeField]
    TMP_Text tournamentTypeOnlyText;
    [SerializeField]
    GameObject tournamentTypeButton;
    [SerializeField]
    TMP_Text tournamentTypeButtonText;
    [SerializeField]
    TMP_Text startDateText;
    [SerializeField]
    TMP_Text timeControlText;

    [SerializeField]
    TextMeshProUGUI tournamentTimeValue;
    [SerializeField]
    GameObject startImmediatelyRightMark;
    [SerializeField]
    GameObject startImmediatelyHolder;
    [SerializeField]
    GameObject allowBerserkRightMark;
    [SerializeField]
    GameObject allowBerserkHolder;
    [SerializeField]
    GameObject automaticExcludePlayerHolder;
    [SerializeField]
    GameObject tournamentTimeHolder;
    [SerializeField]
    GameObject numberOfRoundsInput;
    [SerializeField]
    GameObject roundsTimingListHolder;
    [SerializeField]
    GameObject prizeButtonHolder;
    [SerializeField]
    GameObject numberOfRoundsText;
    [SerializeField]
    HorizontalButtonScroller automaticExcludePlayerOption;
    [SerializeField]
    GameObject doubleRoundRobinHolder;
    [SerializeField]
    GameObject doubleRoundRobinCheck;
    [SerializeField]
    GameObject doubleRoundRobinPairingTypeBlocker;
    [SerializeField]
    GameObject categoryRoundHolder;
    [SerializeField]
    GameObject pairing123123;
    [SerializeField]
    GameObject pairing112233;

    [SerializeField]
    RectTransform categoryPanelHolder;
    [SerializeField]
    HorizontalButtonScroller categoryButtonList;

    [SerializeField]
    List<CategoryRoundTimingPanel> categoryPanelList;
    [SerializeField]
    List<Transform> categoryPanelTransformList;

    [SerializeField]
    RoundTimingHolder resultTiming;
    [SerializeField]
    GameObject editCategoryButton;

    /// <summary>
    /// Enum names of the pairing types, filled on the first SetData only and offered as the choices
    /// in the type selection popup.
    /// </summary>
    List<string> tournamentTypeList = new List<string>();
    /// <summary>
    /// Category names in the same order as categoryPanelList, so onCategoryChanged can turn a name
    /// into a panel index; rebuilt on every updateCategories.
    /// </summary>
    List<string> categoryNameList = new List<string>();

    /// <summary>
    /// Working setup that all handlers change; originalTournamentSetup is only written in
    /// OnSaveClick.
    /// </summary>
    TournamentSetup tournamentSetup;
    TournamentSetup originalTournamentSetup;
    DateTime tournamentStartDate;
    /// <summary>
    /// Name of the category whose panel is showing, so picking the same button again does not slide
    /// the panels.
    /// </summary>
    string selectedCategoryName = "";
    bool isEditing;
    /// <summary>
    /// Start value for the time picker until settournamentTime stores a real one.
    /// </summary>
    DateTime selectedTournamentTime = new DateTime(1970,1,1,1,0,0);
    /// <summary>
    /// Top offsets for the category panel holder, taller when the double round robin options sit
    /// above it.
    /// </summary>
    const int TOP_WITH_DOUBLE_RR_PANEL = -410;
    const int TOP_WITHOUT_DOUBLE_RR_PANEL = -280;

    public void SetData(TournamentSetup setup)
    {
        isEditing = (setup.tID > 0);
        originalTournamentSetup = setup;
        // The working setup is parsed from the setup's JSON instead of taking the same reference,
        // so edits stay off the caller's object until save.
        tournamentSetup = SocketMessageParser.GetMessage<TournamentSetup>(setup.toJSON());

        if (tournamentTypeList.Count == 0)
        {
            foreach (MessageDataConstants.TournamentPairingType t in Enum.GetValues(typeof(MessageDataConstants.TournamentPairingType)))
            {
                tournamentTypeList.Add(t.ToString());
            }
        }

        // Turns the stored int tType back into its enum name so the string-based
        // selectTournamentType can be reused; this must follow the parse above because that method
        // writes tType into the working setup.
        selectTournamentType(((MessageDataConstants.TournamentPairingType)setup.tournamentType.tType).ToString());

        tournamentStartDate = Utilities.ConvertJavaDateToDateTime(setup.startDate);

        startDateText.text = tournamentStartDate.ToString("dd-MMM-yyyy hh:mm tt");
        timeControlText.text = Utilities.GetGameTimeDisplay(setup.template.duration, setup.template.incrementTime, setup.template.gameSubVariation, false);
        DateTime endTime = Utilities.ConvertJavaDateToDateTime(setup.endDate);
        // The start-to-end span is packed into a DateTime built from ticks; start 10:00 and end
        // 12:30 the next day give 0001-01-02 02:30, which settournamentTime reads as 1 day, 2
        // hours and 30 minutes. An end before the start gives negative ticks, which the DateTime
        // constructor rejects.
        settournamentTime(new DateTime(endTime.Ticks - tournamentStartDate.Ticks));
        // Each label's index is the stored automaticExcludePlayer value: 0 means no exclusion, 1
        // to 3 mean that many rounds.
        List<string> automaticExcludelist = new List<string>();
        automaticExcludelist.Add("Don't Exclude");
        automaticExcludelist.Add("1 Round");
        automaticExcludelist.Add("2 Rounds");
        automaticExcludelist.Add("3 Rounds");
        automaticExcludePlayerOption.SetupButtonList(automaticExcludelist, (selected) =>
        {
            // A null selection looks up "", which is not in the list, so the stored value becomes
            // -1.
            tournamentSetup.tournamentType.automaticExcludePlayer = automaticExcludelist.IndexOf(selected?.ToString() ?? "");
        });
        // Preselects the label by the stored value; a value outside 0 to 3 throws an index error
        // here.
        automaticExcludePlayerOption.SelectButton(automaticExcludelist[tournamentSetup.tournamentType.automaticExcludePlayer], true);
        startImmediatelyRightMark.SetActive(tournamentSetup.tournamentType.startRoundImmediately);
        allowBerserkRightMark.SetActive(tournamentSetup.tournamentType.allowBerserk);

        // Seeds the result picker from the stored date; updateCategories below recomputes it from
        // the panels.
        resultTiming.SetResultData(tournamentSetup.resultDate, resultDateChangeCallback);

        doubleRoundRobinCheck.SetActive(setup.tournamentType.isDoubleRR);
        // The blocker covers the pairing order choices while double round robin is off; pairing
        // type 0 is the 123123 order and 1 is the 112233 order.
        doubleRoundRobinPairingTypeBlocker.SetActive(!setup.tournamentType.isDoubleRR);
        pairing112233.SetActive(setup.tournamentType.doubleRRPairingType == 1);
        pairing123123.SetActive(setup.tournamentType.doubleRRPairingType == 0);
        
        // Runs after the start-immediately mark is set, because each panel takes that mark's state
        // to block its round timings.
        updateCategories();

        RectTransform buttonChangeTransform = (RectTransform)categoryButtonList.transform;
        // When editing inside the tournament lobby and HasPairingAnnounced(-1) is true, the type
        // is shown as plain text, the double round robin panel and edit button are hidden, and the
        // category holder's top depends on whether the type is RoundRobin. Otherwise the type
        // button and edit button stay, and the category button list keeps a wider right margin
        // (-90 instead of -20) for the edit button.
        if (isEditing && BaseController.Instance is TournamentLobbyController && TournamentLobbyController.Instance.HasPairingAnnounced(-1))
        {
            tournamentTypeButton.SetActive(false);
            tournamentTypeOnlyText.gameObject.SetActive(true);
            doubleRoundRobinHolder.SetActive(false);
            categoryPanelHolder.offsetMax = new Vector2(categoryPanelHolder.offsetMax.x, (setup.tournamentType.tType == (int)MessageDataConstants.TournamentPairingType.RoundRobin) ? TOP_WITHOUT_DOUBLE_RR_PANEL : TOP_WITH_DOUBLE_RR_PANEL);
            editCategoryButton.SetActive(false);
            buttonChangeTransform.offsetMax = new Vector2(-20, buttonChangeTransform.offsetMax.y);
        }
        else
        {
            tournamentTypeButton.SetActive(true);
            tournamentTypeOnlyText.gameObject.SetActive(false);
            categoryPanelHolder.offsetMax = new Vector2(categoryPanelHolder.offsetMax.x, TOP_WITH_DOUBLE_RR_PANEL);
            editCategoryButton.SetActive(true);
            buttonChangeTransform.offsetMax = new Vector2(-90, buttonChangeTransform.offsetMax.y);
        }
    }

    public void OnTournamentTypeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Reuses a single shared selection popup on layer 2 and preselects the current type label.
        RangeSelectionPopup selectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        selectionPopup.SetData("Select Tournament Type", tournamentTypeButtonText.text, tournamentTypeList, (string selectedName, int selectedIndex) =>
        {
            selectTournamentType(selectedName);
        });
        selectionPopup.showPopup();
    }

    /// <summary>
    /// Only names matching RoundRobin or Swiss change tType and the layout; any other name only
    /// updates the two labels.
    /// </summary>
    void selectTournamentType(string tournamentType)
    {
        tournamentTypeButtonText.text = tournamentType;
        tournamentTypeOnlyText.text = tournamentType + " Tournament";
        RectTransform rectTransformAutomaticExclude = (RectTransform)automaticExcludePlayerHolder.transform;

        if (tournamentType.Equals(MessageDataConstants.TournamentPairingType.RoundRobin.ToString()))
        {
            tournamentSetup.tournamentType.tType = (int)MessageDataConstants.TournamentPairingType.RoundRobin;
            doubleRoundRobinHolder.SetActive(true);
            automaticExcludePlayerHolder.SetActive(false);
            allowBerserkHolder.SetActive(false);
            startImmediatelyHolder.SetActive(true);

            categoryPanelHolder.gameObject.SetActive(true);
            numberOfRoundsInput.SetActive(true);
            numberOfRoundsText.SetActive(true);
            roundsTimingListHolder.SetActive(true);
            categoryPanelHolder.setOffset(10, 100, -10, TOP_WITH_DOUBLE_RR_PANEL);
            prizeButtonHolder.transform.SetXPos(295);
            tournamentTimeHolder.SetActive(false);
        }
        else if (tournamentType.Equals(MessageDataConstants.TournamentPairingType.Swiss.ToString()))
        {
            tournamentSetup.tournamentType.tType = (int)MessageDataConstants.TournamentPairingType.Swiss;
            doubleRoundRobinHolder.SetActive(false);
            startImmediatelyHolder.SetActive(true);
            automaticExcludePlayerHolder.SetActive(true);
            // Swiss shows the automatic exclusion row and places it at y -340; RoundRobin hides it
            // and shows the double round robin options instead.
            rectTransformAutomaticExclude.anchoredPosition = new Vector2(rectTransformAutomaticExclude.anchoredPosition.x,-340f);
            allowBerserkHolder.SetActive(false);
            categoryPanelHolder.gameObject.SetActive(true);
            numberOfRoundsInput.SetActive(true);
            numberOfRoundsText.SetActive(true);
            roundsTimingListHolder.SetActive(true);
            categoryPanelHolder.setOffset(10, 100, -10, TOP_WITH_DOUBLE_RR_PANEL);
            prizeButtonHolder.transform.SetXPos(295);
            tournamentTimeHolder.gameObject.SetActive(false);
        }
    }

    public void OnStartRoundsImmediatelyClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        // The checkmark's active state is the single source for the flag; the setup field and each
        // panel's timing block are copied from it.
        startImmediatelyRightMark.SetActive(!startImmediatelyRightMark.activeSelf);
        tournamentSetup.tournamentType.startRoundImmediately = startImmediatelyRightMark.activeSelf;
        foreach (CategoryRoundTimingPanel panel in categoryPanelList)
        {
            panel.BlockRoundTimings(startImmediatelyRightMark.activeSelf);
        }
    }

    public void OnTournamentTimeClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        // A single shared date panel set to time only with a 24-hour clock; the chosen value goes
        // through settournamentTime, which also recomputes endDate.
        DateSelectionPanel timeSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        timeSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyTime);
        timeSelection.Set24HourFormat();
        timeSelection.SetMiscellaneousData("Select Tournament Start Time", "Select", () =>
        {
            settournamentTime(timeSelection.GetSelectedInDateTime);
            timeSelection.hidePopup();
        }, "", null);
        timeSelection.SelectDateTime(selectedTournamentTime);
        timeSelection.showPopup();
    }

    void settournamentTime(DateTime tournamentTime)
    {
        selectedTournamentTime = tournamentTime;
        tournamentTimeValue.text = selectedTournamentTime.ToString("HH:mm");
        // Whole days are counted only for year-1 values, which come from the tick span built in
        // SetData; picker values give 0 days. For 0001-01-02 02:30, wholeDays is 1 and the end is
        // start plus 1 day, 2 hours and 30 minutes, while the label shows only 02:30.
        int wholeDays = (tournamentTime.Year == 1) ? (tournamentTime.Date - DateTime.MinValue).Days : 0;
        DateTime endTime = tournamentStartDate.AddDays(wholeDays).AddHours(tournamentTime.Hour);
        endTime = endTime.AddMinutes(tournamentTime.Minute);
        // endDate is always rebuilt from the start date plus the span, never from the old end.
        tournamentSetup.endDate = Utilities.ConvertDateToJavaDate(endTime);
    }

    public void OnAllowBerserkClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        allowBerserkRightMark.SetActive(!allowBerserkRightMark.activeSelf);
        tournamentSetup.tournamentType.allowBerserk = allowBerserkRightMark.activeSelf;
    }

    public void OnDoubleRoundRobinClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        doubleRoundRobinCheck.SetActive(!doubleRoundRobinCheck.activeSelf);
        // The blocker mirrors the opposite of the check, so the pairing order buttons are covered
        // while double round robin is off.
        doubleRoundRobinPairingTypeBlocker.SetActive(!doubleRoundRobinCheck.activeSelf);
        tournamentSetup.tournamentType.isDoubleRR = doubleRoundRobinCheck.activeSelf;
    }

    public void OnPairing123123Click()
    {
        AudioObject.Instance.PlayButtonClick();
        pairing123123.SetActive(true);
        pairing112233.SetActive(false);
        // Each pairing button turns its own mark on and the other off, keeping the two marks
        // exclusive.
        tournamentSetup.tournamentType.doubleRRPairingType = 0;
    }

    public void OnPairing112233Click()
    {
        AudioObject.Instance.PlayButtonClick();
        pairing112233.SetActive(true);
        pairing123123.SetActive(false);
        tournamentSetup.tournamentType.doubleRRPairingType = 1;
    }

    void onCategoryChanged(object category)
    {
        // The scroller hands back an object that is compared with the stored string; a new name is
        // looked up in categoryNameList to find the panel transform at the same index, and a name
        // not in the list gives -1 and fails there.
        if (!category.Equals(selectedCategoryName))
        {
            selectedCategoryName = category.ToString() ?? "";
            int selectedIndex = categoryNameList.IndexOf(selectedCategoryName);
            ViewUtils.SlidePanels(categoryPanelTransformList, categoryPanelTransformList[selectedIndex], true, false, true);
        }
    }

    public void OnEditCategoryListClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The master category list arrives through onAllCategoriesResponse.
        BaseController.Instance.GetAllTournamentCategories(onAllCategoriesResponse);
    }

    void onAllCategoriesResponse(GetAllTournamentCategoriesResponse categoriesResponse)
    {
        int masterCategoryCount = categoriesResponse.categoryList.Count;
        int currentCategoryCount = tournamentSetup.tournamentType.categoryList.Count;
        // Swaps each master entry for the setup's own category with the same categoryID, so the
        // display popup shows the current rounds and timings and works on the same objects the
        // setup holds.
        for (int i = 0; i < masterCategoryCount; i++)
        {
            for (int j = 0; j < currentCategoryCount; j++)
            {
                if (categoriesResponse.categoryList[i].categoryID == tournamentSetup.tournamentType.categoryList[j].categoryID)
                {
                    categoriesResponse.categoryList[i] = tournamentSetup.tournamentType.categoryList[j];
                    break;
                }
            }
        }
        TournamentCategoriesDisplayPopup displayPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCategoriesDisplayPopup>(PopupLayer.Instance.Layer2);
        displayPopup.SetData(categoriesResponse.categoryList, tournamentSetup.tournamentType.categoryList, (selectedList) =>
        {
            onCategoryListChanged((List<TournamentCategory>)selectedList);
        });
        displayPopup.showPopup();
    }

    void onCategoryListChanged(List<TournamentCategory> selectedCategoryList)
    {
        tournamentSetup.tournamentType.categoryList = selectedCategoryList;
        // New categories get as many rounds as the largest existing one, with 7 as the floor: if
        // another has 9 rounds a new one gets 9; if none exceeds 7 it gets 7.
        int maxRounds = 7;
        foreach (TournamentCategory tournamentCategory in selectedCategoryList)
        {
            if (tournamentCategory.totalRounds > maxRounds)
            {
                maxRounds = tournamentCategory.totalRounds;
            }
        }

        foreach (TournamentCategory tournamentCategory in selectedCategoryList)
        {
            // A totalRounds of 0 marks a category that was just added; it starts at round 1 with
            // timings generated from the start date and the template's duration and increment.
            if (tournamentCategory.totalRounds == 0)
            {
                tournamentCategory.totalRounds = maxRounds;
                tournamentCategory.currentRound = 1;
                tournamentCategory.roundsTime = Utilities.GenerateRoundTimings(Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.startDate), tournamentSetup.template.duration, tournamentSetup.template.incrementTime, tournamentCategory.totalRounds, 5, 3);
            }
        }
        updateCategories();
    }

    /// <summary>
    /// Reuses panels for the first min(panels, categories) entries, clones the first panel for
    /// extra categories, and destroys surplus panels from the end. With 2 panels and 4 categories,
    /// panels 0 and 1 are reused and 2 and 3 are cloned. It needs at least one panel as the clone
    /// source and at least one category for the index-0 selection below.
    /// </summary>
    void updateCategories()
    {
        categoryNameList.Clear();
        int currentCategoyCount = categoryPanelList.Count;
        int newCategoryCount = tournamentSetup.tournamentType.categoryList.Count;
        int commonMaxCount = (currentCategoyCount < newCategoryCount) ? currentCategoyCount : newCategoryCount;
        long startDateInMilis = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.startDate);
        long originalResultDateInMilis = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.resultDate);

        for (int i = 0; i < commonMaxCount; i++)
        {
            TournamentCategory tournamentCategory = tournamentSetup.tournamentType.categoryList[i];
            CategoryRoundTimingPanel panel = categoryPanelList[i];
            // A category is locked only for RoundRobin in the tournament lobby once pairing is
            // announced for that category's ID.
            bool categoryCanBeChanged = !(tournamentSetup.tournamentType.tType == (int)MessageDataConstants.TournamentPairingType.RoundRobin && BaseController.Instance is TournamentLobbyController && TournamentLobbyController.Instance.HasPairingAnnounced(tournamentCategory.categoryID));
            panel.SetData(isEditing, categoryCanBeChanged, tournamentCategory, tournamentSetup.template, tournamentSetup.tournamentType.prizeCategoryList, startDateInMilis, originalResultDateInMilis, startImmediatelyRightMark.activeSelf, setResultDateBasedOnRounds);
            categoryNameList.Add(tournamentCategory.categoryName);
        }
        for (int i = currentCategoyCount; i < newCategoryCount; i++)
        {
            TournamentCategory tournamentCategory = tournamentSetup.tournamentType.categoryList[i];
            CategoryRoundTimingPanel panel = Instantiate(categoryPanelList[0], categoryPanelList[0].transform.parent, false);
            bool categoryCanBeChanged = !(tournamentSetup.tournamentType.tType == (int)MessageDataConstants.TournamentPairingType.RoundRobin && BaseController.Instance is TournamentLobbyController && TournamentLobbyController.Instance.HasPairingAnnounced(tournamentCategory.categoryID));
            panel.SetData(isEditing, categoryCanBeChanged, tournamentCategory, tournamentSetup.template, tournamentSetup.tournamentType.prizeCategoryList, startDateInMilis, originalResultDateInMilis, startImmediatelyRightMark.activeSelf, setResultDateBasedOnRounds);
            categoryNameList.Add(tournamentCategory.categoryName);
            categoryPanelList.Add(panel);
            categoryPanelTransformList.Add(panel.transform);
        }
        for (int i = newCategoryCount; i < currentCategoyCount; i++)
        {
            // The index stays at newCategoryCount because each RemoveAt shifts the next surplus
            // panel into it; with 4 panels and 1 category this removes index 1 three times.
            Destroy(categoryPanelList[newCategoryCount].gameObject);
            categoryPanelList.RemoveAt(newCategoryCount);
            categoryPanelTransformList.RemoveAt(newCategoryCount);
        }

        // With a single category the buttons get no callback, since there is nothing to switch to.
        categoryButtonList.SetupButtonList(categoryNameList, (categoryNameList.Count > 1) ? new CommonUtils.GenericCallbackWithData(onCategoryChanged) : null);
        categoryButtonList.SelectButton(categoryNameList[0]);
        selectedCategoryName = categoryNameList[0];
        ViewUtils.SlidePanels(categoryPanelTransformList, categoryPanelTransformList[0], false, false, true);
        // Runs after every panel holds its new data, because the result date is taken from the
        // panels.
        setResultDateBasedOnRounds();
    }

    void resultDateChangeCallback(object resultHolder)
    {
        // Reads the date back from resultTiming rather than from the argument, so calling it
        // directly with any holder works.
        tournamentSetup.resultDate = resultTiming.JavaRoundTime;
    }

    /// <summary>
    /// Sets result date of time as per last round's result date
    /// </summary>
    void setResultDateBasedOnRounds()
    {
        bool intentionalEndDateSet = false;
        long resultDateInMilis = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.resultDate);
        long endDateInMilis = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.endDate);

        // Takes the latest panel result date but never moves either date earlier: a stored result
        // of 18:00 with panels at 17:00 and 19:30 becomes 19:30.
        foreach (CategoryRoundTimingPanel panel in categoryPanelList)
        {
            long time = panel.GetResultDate();
            if (time > resultDateInMilis)
            {
                resultDateInMilis = time;
            }
            if (!intentionalEndDateSet && time > endDateInMilis)
            {
                endDateInMilis = time;
            }
        }

        if (!intentionalEndDateSet)
        {
            tournamentSetup.endDate = Utilities.ConvertDateToJavaDate(Utilities.GetDateTime(endDateInMilis));
        }
        resultTiming.SetResultData(resultDateInMilis, resultDateChangeCallback);
        // Called directly so the new result date also lands in the working setup, as SetResultData
        // alone only updates the picker.
        resultDateChangeCallback(resultTiming);
    }

    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The prize list is rebuilt from scratch out of every panel's prizes, so prizes of removed
        // categories are dropped.
        tournamentSetup.tournamentType.prizeCategoryList.Clear();
        foreach (CategoryRoundTimingPanel panel in categoryPanelList)
        {
            tournamentSetup.tournamentType.prizeCategoryList.AddRange(panel.GetCategoryPrizeList);
        }
        // Only endDate, resultDate and tournamentType go back to the original; tournamentType is
        // assigned by reference, so the original then shares the working setup's object.
        originalTournamentSetup.endDate = tournamentSetup.endDate;
        originalTournamentSetup.resultDate = tournamentSetup.resultDate;
        originalTournamentSetup.tournamentType = tournamentSetup.tournamentType;
        hidePopup();
    }
}
