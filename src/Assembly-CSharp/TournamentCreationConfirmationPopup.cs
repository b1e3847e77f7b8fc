/*
 * Shows a read-only summary of a tournament setup and its arbiters before creation, and sends it
 * when confirmed. SetData formats every field, then sizes the categories block and the bottom
 * panel from the texts' preferred heights. It grows the popup by the same amounts, capped at 1250,
 * before calling updateView. OnConfirmButtonClick wraps the setup and arbiter list stored by
 * SetData in a CreateTournamentRequest, so SetData must run first.
 */
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TournamentCreationConfirmationPopup : BasePopup
{
    [SerializeField]
    private TMP_Text tournamentName;
    [SerializeField]
    private TMP_Text tournamentType;
    [SerializeField]
    private TMP_Text startDate;
    [SerializeField]
    private TMP_Text resultDate;
    [SerializeField]
    private TMP_Text categoriesHeader;
    [SerializeField]
    private TMP_Text categoriesValue;
    [SerializeField]
    private TMP_Text timeControl;
    [SerializeField]
    private TMP_Text walkoverTime;
    [SerializeField]
    private TMP_Text gameFormat;
    [SerializeField]
    private TMP_Text allowDraw;
    [SerializeField]
    private TMP_Text allowResign;
    [SerializeField]
    private TMP_Text videoEnabled;
    [SerializeField]
    private TMP_Text cheatEnabled;
    [SerializeField]
    private TMP_Text arbitersList;
    [SerializeField]
    private RectTransform categoriesHolder;
    [SerializeField]
    private RectTransform bottomPanelHolder;

    private TournamentSetup tournamentSetup;
    private List<TournamentArbiter> arbiterList;

    private const int MIN_ARBITER_PREFERRED_HEIGHT = 35;
    private const int MIN_CATEGORY_PREFERRED_HEIGHT = 50;
    /// <summary>
    /// Baseline sizes: the popup is MIN_PANEL_HEIGHT tall when both blocks are at their minimums
    /// and the arbiter text is 35 high.
    /// </summary>
    private const int MIN_BOTTOM_PANEL_HEIGHT = 360;

    private const int MIN_PANEL_HEIGHT = 920;

    public void SetData(TournamentSetup setup, List<TournamentArbiter> arbiterList)
    {
        tournamentSetup = setup;
        this.arbiterList = arbiterList;

        tournamentName.text = setup.name;
        tournamentType.text = ((MessageDataConstants.TournamentPairingType)setup.tournamentType.tType).ToString() + " Tournament";
        // Dates arrive as Java timestamps and are converted before being formatted as
        // day-month-year with 12-hour time.
        startDate.text = Utilities.ConvertJavaDateToDateTime(setup.startDate).ToString("dd-MMM-yyyy hh:mm tt");
        resultDate.text = Utilities.ConvertJavaDateToDateTime(setup.resultDate).ToString("dd-MMM-yyyy hh:mm tt");

        categoriesHeader.text = "Categor"+((setup.tournamentType.categoryList.Count > 1)?"ies":"y")+" :";
        categoriesValue.text = Utilities.GetCategoryRoundsNameDisplay(setup.tournamentType.categoryList, setup.tournamentType.prizeCategoryList);

        timeControl.text = Utilities.GetGameTimeDisplay(setup.template.duration, setup.template.incrementTime, setup.template.gameSubVariation, false);
        walkoverTime.text = Utilities.GetTimeDisplay(setup.template.walkoverTime, false, roundOffToMinutes: true);
        gameFormat.text = ((MessageDataConstants.GameVariation)setup.template.gameVariation).ToString() ?? "";

        allowDraw.text = setup.allowDraw ? "Yes" : "No";
        allowResign.text = setup.allowResign ? "Yes" : "No";
        videoEnabled.text = setup.videoCallEnabled ? "Yes" : "No";
        cheatEnabled.text = setup.cheatDetectionEnabled ? "Yes" : "No";

        string arbiters = "";
        foreach (TournamentArbiter arbiter in arbiterList)
        {
            arbiters += arbiter.name+", ";
        }
        // Drops the trailing ", "; an empty arbiter list leaves an empty string.
        arbitersList.text = arbiters.Length >= 2 ? arbiters.Substring(0, arbiters.Length - 2) : arbiters;

        // Adds 15 of padding to the categories text height and never goes below 50.
        float preferredCategoriesHeight = categoriesValue.preferredHeight + 15;
        if(preferredCategoriesHeight < MIN_CATEGORY_PREFERRED_HEIGHT)
        {
            preferredCategoriesHeight = MIN_CATEGORY_PREFERRED_HEIGHT;
        }
        ViewUtils.SetHeight(categoriesHolder, preferredCategoriesHeight);

        // The bottom panel changes by how far the arbiter text differs from 35. For example, a
        // preferred height of 105 gives 360 + 105 - 35 = 430, and text shorter than 35 shrinks the
        // panel below 360.
        float preferredBottomHeight = MIN_BOTTOM_PANEL_HEIGHT + arbitersList.preferredHeight - MIN_ARBITER_PREFERRED_HEIGHT;
        ViewUtils.SetHeight(bottomPanelHolder, preferredBottomHeight);

        // Base 920 plus each block's growth over its minimum: categories 150 and bottom 430 give
        // 920 + 100 + 70 = 1090, and anything above 1250 is clamped.
        popupSize.y = MIN_PANEL_HEIGHT + preferredCategoriesHeight + preferredBottomHeight - MIN_CATEGORY_PREFERRED_HEIGHT - MIN_BOTTOM_PANEL_HEIGHT;
        if(popupSize.y > 1250)
        {
            popupSize.y = 1250;
        }

        updateView();
    }

    public void OnConfirmButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Sends the same setup and list objects that SetData received, so any changes made to them
        // after display are included.
        CreateTournamentRequest request = new CreateTournamentRequest();
        request.arbiterList = arbiterList;
        request.setup = tournamentSetup;

        MessageHandler.Instance.SendMessage(request, true);
    }

}
