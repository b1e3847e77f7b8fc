/*
 * Loads a TournamentSetup into a Unity edit panel and writes the user's edits back into the setup
 * object that the panel holds. SetData fills the inputs, turning millisecond fields into minutes
 * and seconds, and rounds all stored dates down to whole minutes. Each input handler then checks
 * its value and either stores it in the setup or puts back the last stored value. A start date
 * change runs through setStartDate and updateUnchangedRoundTimings, which move round times, the
 * end date and the result date. SetData must run first, because every handler reads
 * tournamentSetup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Messages;
using TMPro;
using Common;
using CommonLib;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

public class TournamentInfoEditPanel : MonoBehaviour {

    [SerializeField] TMP_InputField tournamentNameInput = null;
    [SerializeField] Image startDateBG = null;
    [SerializeField] Button startDateButton = null;
    [SerializeField] TextMeshProUGUI startDateText = null;
    [SerializeField] TMP_InputField durationInput = null;
    [SerializeField] TMP_InputField incrementInput = null;
    [SerializeField] TMP_InputField walkoverMinsInput = null;
    [SerializeField] TMP_InputField walkoverSecsInput = null;
    [SerializeField] TextMeshProUGUI tournamentTypeText = null;
    [SerializeField] TextMeshProUGUI totalRoundsText = null;
    [SerializeField] TextMeshProUGUI resultDateText = null;
    [SerializeField] RectTransform gameFormatHolder = null;
    [SerializeField] TextMeshProUGUI gameFormatText = null;
    [SerializeField] GameObject fenName = null;
    [SerializeField] GameObject fenInputButton = null;
    [SerializeField] TextMeshProUGUI fenText = null;
    [SerializeField] GameObject allowDrawChecked = null;
    [SerializeField] GameObject allowResignChecked = null;
    [SerializeField] GameObject videoEnabledChecked = null;
    [SerializeField] GameObject cheatDetectionChecked = null;

    /// <summary>
    /// Null until SetData runs. Every handler and popup callback reads and changes this same
    /// object.
    /// </summary>
    TournamentSetup tournamentSetup;

	/// <summary>
	/// Mirrors the shown start time so the date picker can open on it.
	/// </summary>
	DateTime selectedStartTime = DateTime.Now;


	/// <summary>
	/// Height of gameFormatHolder when the FEN row is visible. The next constant is its height when
	/// the row is hidden.
	/// </summary>
	private const int GAME_FORMAT_HEIGHT_WITH_FEN = 125;
	private const int GAME_FORMAT_HEIGHT_WITHOUT_FEN = 60;

	public void SetData(TournamentSetup setup) {
        tournamentSetup = setup;
        tournamentNameInput.text = setup.name;
        // setStartDate runs before the seconds are stripped below. It compares each category's
        // first round to the unstripped start and may rebuild the round times, end date and result
        // date.
        setStartDate(Utilities.ConvertJavaDateToDateTime(setup.startDate));
        // Duration is stored in milliseconds and shown in minutes, e.g. 600000 becomes "10".
        durationInput.text = ((int)(setup.template.duration / 60000L)).ToString();
        // Increment is stored in milliseconds and shown in seconds, e.g. 2000 becomes "2".
        incrementInput.text = ((int)(setup.template.incrementTime / 1000L)).ToString();
        long walkoverTime = setup.template.walkoverTime;
        // Splits walkover milliseconds into minutes and leftover seconds, e.g. 90500 gives 1 and
        // 90500/1000 % 60 = 30.
        walkoverMinsInput.text = (walkoverTime / 60000L).ToString();
        walkoverSecsInput.text = (walkoverTime / 1000L % 60L).ToString();

		tournamentSetup.startDate = Utilities.RemoveSecondsAndMilliseconds(tournamentSetup.startDate);
		tournamentSetup.resultDate = Utilities.RemoveSecondsAndMilliseconds(tournamentSetup.resultDate);
		// Strips seconds and milliseconds from each round start time of each category.
		for (int i = 0, iLen = tournamentSetup.tournamentType.categoryList.Count; i < iLen; ++i)
		{
			for (int j = 0, jLen = tournamentSetup.tournamentType.categoryList[i].roundsTime.Count; j < jLen; ++j)
            {
                tournamentSetup.tournamentType.categoryList[i].roundsTime[j] = Utilities.RemoveSecondsAndMilliseconds(tournamentSetup.tournamentType.categoryList[i].roundsTime[j]);
            }
		}

		updateTournamentPairingTypePanel();
		gameFormatText.text = ((GameVariation)setup.template.gameVariation).ToString();
		fenText.text = setup.template.initialFen;
		// false keeps the custom position popup closed while loading. It only shows or hides the
		// FEN row.
		onGameFormatChange(false);
		allowDrawChecked.SetActive(setup.allowDraw);
        allowResignChecked.SetActive(setup.allowResign);
		videoEnabledChecked.SetActive(setup.videoCallEnabled);
		cheatDetectionChecked.SetActive(setup.cheatDetectionEnabled);

		// If already created tournament then show start date as fixed
		if (setup.tID > 0 && BaseController.Instance is TournamentLobbyController && TournamentLobbyController.Instance.HasPairingAnnounced())
        {
			startDateBG.enabled = false;
			startDateButton.enabled = false;

        }
        else
        {
			// A new tournament (tID of 0 or less), or one whose pairing is not yet announced,
			// keeps the start date editable.
			startDateBG.enabled = true;
			startDateButton.enabled = true;
        }
    }

    /// <summary>
    /// Rebuilds the pairing type, rounds and result date labels from the setup. It is called again
    /// after anything that may change those values.
    /// </summary>
    void updateTournamentPairingTypePanel() {
        tournamentTypeText.text = (TournamentPairingType)tournamentSetup.tournamentType.tType + " Tournament";
        totalRoundsText.text = Utilities.GetCategoryRoundsNameDisplay(tournamentSetup.tournamentType.categoryList,tournamentSetup.tournamentType.prizeCategoryList,false);
        // Gives text such as "Result : 05-Mar-2025 07:30 PM", using a 12-hour clock with an AM/PM
        // marker.
        resultDateText.text = "Result : " + Utilities.ConvertJavaDateToDateTime(tournamentSetup.resultDate).ToString("dd-MMM-yyyy hh:mm tt");
    }

    public void OnTournamentNameChanged() {
        // Stored without any check, so an empty name is kept as it is.
        tournamentSetup.name = tournamentNameInput.text;
    }

    public void OnStartDateClick() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        // Only the current year and the next one can be picked.
        dateSelection.SetYearRange(DateTime.Now.Year, DateTime.Now.Year + 1);
		dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
		dateSelection.SetMiscellaneousData("Select Tournament Start Time", "Select", new CommonUtils.GenericCallback(() =>
		{
            // A past time only shows a toast. The popup stays open so the user can pick again.
            if(dateSelection.GetSelectedInDateTime < DateTime.Now)
            {
                Toast.Instance.ShowToast("You cannot select a previous time as the tournament start.", 5);
                return;
            }
            setStartDate(dateSelection.GetSelectedInDateTime);
			dateSelection.hidePopup();
		}),"");
		dateSelection.SelectDateTime(selectedStartTime);
		dateSelection.showPopup();
	}

	void setStartDate(DateTime startDateTime)
	{
		// The old start is read from the setup below before the setup is overwritten.
		// updateUnchangedRoundTimings needs that old value to find the categories that still began
		// at it.
		selectedStartTime = startDateTime;
		startDateText.text = selectedStartTime.ToString("dd-MMM-yyyy hh:mm tt");
		long prevStartTime = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.startDate);

        tournamentSetup.startDate = Utilities.ConvertDateToJavaDate(startDateTime);
		updateUnchangedRoundTimings(prevStartTime);
		updateTournamentPairingTypePanel();
	}

    /// <summary>
    /// Moves the schedule of each category that followed the old start date, then pushes the end
    /// and result dates so they come after its last round. The gap between rounds is (duration +
    /// incrementTime*60)*2 in milliseconds, e.g. (600000 + 2000*60)*2 = 1,440,000, or 24 minutes.
    /// </summary>
    void updateUnchangedRoundTimings(long previousStartDate)
    {
        long duration = tournamentSetup.template.duration;
		long incrementTime = tournamentSetup.template.incrementTime;
		long roundNextStartInterval = (duration + incrementTime * 60) * 2;
		long startTime = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.startDate);

		long endTime = 0;
		long resultTime = Utilities.ConvertJavaDateToMilliseconds(tournamentSetup.resultDate);

		foreach (TournamentCategory cat in tournamentSetup.tournamentType.categoryList)
		{
			// Only categories whose first round was at the old start, or now falls before the new
			// start, are changed. Other categories keep their times.
			if (cat.roundsTime[0] == previousStartDate || cat.roundsTime[0] < startTime)
			{
				cat.roundsTime[0] = startTime;
				// prevRoundTime walks the evenly spaced times that follow the old start.
				long prevRoundTime = previousStartDate;
				for (int i = 1; i < cat.totalRounds; ++i)
				{
					prevRoundTime = Utilities.GetNearestDateTime(prevRoundTime + roundNextStartInterval, 5, 3);
					// A round moves when it still sits on that old spacing or no longer comes
					// after the round before it. It then goes one gap after the previous round,
					// rounded by GetNearestDateTime.
					if (prevRoundTime == cat.roundsTime[i] || cat.roundsTime[i - 1] >= cat.roundsTime[i])
                    {
						cat.roundsTime[i] = Utilities.GetNearestDateTime(cat.roundsTime[i - 1] + roundNextStartInterval, 5, 3);
                    }
				
				}

				// One gap after the last round gives this category's finish. It can only move
				// resultTime later, never earlier.
				long currentRoundTime = Utilities.GetNearestDateTime(cat.roundsTime[cat.totalRounds - 1] + roundNextStartInterval, 5, 3);
				if (resultTime < currentRoundTime)
					resultTime = currentRoundTime;

				if (endTime < currentRoundTime)
					endTime = currentRoundTime;

			}
		}

		// endDate is only written when at least one category was rescheduled.
		if (endTime > 0)
			tournamentSetup.endDate = Utilities.ConvertDateToJavaDate(Utilities.GetDateTime(endTime));
		tournamentSetup.resultDate = Utilities.ConvertDateToJavaDate(Utilities.GetDateTime(resultTime));
	}

    public void OnDurationChanged() {
        int duration;
        // A failed parse leaves 0, so text that is not a number is rejected just like 0 or a
        // negative value.
        int.TryParse(durationInput.text, out duration);
        if(duration < 1)
        {
            // On rejection the shown value goes back to the stored duration in minutes.
            Toast.Instance.ShowToast("Duration should be greater than zero.", 2);
            durationInput.text = ((int)(tournamentSetup.template.duration / 60000L)).ToString();
            return;
        }
        tournamentSetup.template.duration = duration * 60000L;
    }

    public void OnIncrementChanged() {
        int increment;
        // Empty text parses to 0 and is accepted, which gives no increment.
        int.TryParse(incrementInput.text, out increment);
        if (increment < 0)
        {
            Toast.Instance.ShowToast("Increment cannot be less than zero.", 2);
            incrementInput.text = ((int)(tournamentSetup.template.incrementTime / 1000L)).ToString();
            return;
        }
        tournamentSetup.template.incrementTime = increment * 1000L;
    }

    public void OnWalkoverChanged() {
        int walkoverMins, walkoverSecs;
        int.TryParse(walkoverMinsInput.text, out walkoverMins);
        int.TryParse(walkoverSecsInput.text, out walkoverSecs);
        // Both parts are turned into milliseconds to compare with duration, e.g. 2 min 15 s gives
        // 135000.
        long currentWalkoverTime = walkoverMins * 60000L + walkoverSecs * 1000L;
        // The only check is against the duration. A walkover over it puts back both stored fields.
        if(currentWalkoverTime > tournamentSetup.template.duration)
        {
            Toast.Instance.ShowToast("Walkover time cannot be greater than the duration.", 2);
            long walkoverTime = tournamentSetup.template.walkoverTime;
            walkoverMinsInput.text = (walkoverTime / 60000L).ToString();
            walkoverSecsInput.text = (walkoverTime / 1000L % 60L).ToString();
            return;
        }

        tournamentSetup.template.walkoverTime = currentWalkoverTime;
    }

    public void OnTournamentTypeClick() {
        AudioObject.Instance.PlayButtonClick();
        TournamentPairingTypePopup panel = PrefabHandler.Instance.getSingleTonPrefabs<TournamentPairingTypePopup>(PopupLayer.Instance.Layer2);
        // The popup is given the same setup, and the labels are rebuilt when it closes.
        panel.SetData(tournamentSetup);
        panel.PopupCloseCallback = new CommonUtils.GenericCallback(() =>
        {
            updateTournamentPairingTypePanel();
        });
        panel.showPopup();
    }

    public void OnGameFormatClick() {
        AudioObject.Instance.PlayButtonClick();
        List<string> gameVariations = new List<string>();
        // The list follows the declaration order of GameVariation.
        foreach (GameVariation variation in Enum.GetValues(typeof(GameVariation)))
        {
            gameVariations.Add(variation.ToString());
        }


        RangeSelectionPopup panel = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
        panel.SetData("Select Game Format", gameFormatText.text, gameVariations, delegate (string selectedName, int selectedIndex) {
            // Stores the list index plus one, e.g. index 0 is stored as 1. Picking the current
            // format again does nothing, so the FEN popup does not reopen.
            if (selectedIndex + 1 != tournamentSetup.template.gameVariation)
            {
                tournamentSetup.template.gameVariation = selectedIndex + 1;
                gameFormatText.text = selectedName;
                onGameFormatChange(true);
            }
        });
        panel.showPopup();
    }

    void onGameFormatChange(bool showCustomInitialPositionPopup) {
        // Only CUSTOM_POSITION shows the FEN label and button and makes the holder taller to fit
        // them.
        if (tournamentSetup.template.gameVariation == ((int)GameVariation.CUSTOM_POSITION))
        {
            fenName.SetActive(true);
            fenInputButton.SetActive(true);
            ViewUtils.SetHeight(gameFormatHolder, GAME_FORMAT_HEIGHT_WITH_FEN);
            if (showCustomInitialPositionPopup)
                openCustomInitialBoardSetupPopup();
        }
        else
        {
            fenName.SetActive(false);
            fenInputButton.SetActive(false);
            ViewUtils.SetHeight(gameFormatHolder, GAME_FORMAT_HEIGHT_WITHOUT_FEN);
        }
    }

    public void OnFenClick() {
        AudioObject.Instance.PlayButtonClick();
        openCustomInitialBoardSetupPopup();
    }

    void openCustomInitialBoardSetupPopup() {
        CustomInitialBoardPopup panel = PrefabHandler.Instance.getSingleTonPrefabs<CustomInitialBoardPopup>(PopupLayer.Instance.Layer2);
        // A null FEN becomes an empty string in both the label and the setup.
        panel.SetFen(tournamentSetup.template.initialFen, delegate (object fen) {
            fenText.text = (fen != null) ? fen.ToString() : "";
            tournamentSetup.template.initialFen = (fen != null) ? fen.ToString() : "";
        });
        panel.showPopup();
    }

    public void OnAllowDrawClick() {
        AudioObject.Instance.PlayButtonClick();
        // The checkmark object's active state is the toggle state. The setup copies it after the
        // flip, and the three handlers below work the same way.
        allowDrawChecked.SetActive(!allowDrawChecked.activeSelf);
        tournamentSetup.allowDraw = allowDrawChecked.activeSelf;
    }

    public void OnAllowResignClick() {
        AudioObject.Instance.PlayButtonClick();
        allowResignChecked.SetActive(!allowResignChecked.activeSelf);
        tournamentSetup.allowResign = allowResignChecked.activeSelf;
    }

    public void OnVideoEnabledClick() {
        AudioObject.Instance.PlayButtonClick();
        videoEnabledChecked.SetActive(!videoEnabledChecked.activeSelf);
        tournamentSetup.videoCallEnabled = videoEnabledChecked.activeSelf;
    }

	public void OnCheatDetectionClick()
	{
		AudioObject.Instance.PlayButtonClick();
		cheatDetectionChecked.SetActive(!cheatDetectionChecked.activeSelf);
		tournamentSetup.cheatDetectionEnabled = cheatDetectionChecked.activeSelf;
	}

    public TournamentSetup TournamentSetup
    {
        get
        {
            // int.Parse throws on empty or non-numeric text. The value comes from the input text,
            // not from template.duration.
            int duration = int.Parse(durationInput.text);
            int gameSubVariation;
            // Sorts the duration in minutes into a speed class: 3 gives BULLET, 5 to 9 give BLITZ,
            // 10 to 29 give RAPID, and 30 or more give CLASSICAL.
            if (duration < 5)
                gameSubVariation = (int)GameSubVariation.BULLET;
            else if (duration < 10)
                gameSubVariation = (int)GameSubVariation.BLITZ;
            else if (duration < 30)
                gameSubVariation = (int)GameSubVariation.RAPID;
            else
                gameSubVariation = (int)GameSubVariation.CLASSICAL;

            // Each read of this property writes gameSubVariation into the setup before returning
            // it.
            tournamentSetup.template.gameSubVariation = gameSubVariation;
            return tournamentSetup;
        }
    }
}
