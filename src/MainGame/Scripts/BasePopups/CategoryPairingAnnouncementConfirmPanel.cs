/*
 * Panel for one tournament category, used when announcing a round's pairing. It shows a toggle for
 * whether to pair the next round and the start time for that round. SetData picks the round and a
 * default time that is not in the past. The user can toggle pairing or pick a new time.
 * FillDoPairingData then appends this category's choice to three parallel lists built by the
 * caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using Messages;
using CommonLib;

public class CategoryPairingAnnouncementConfirmPanel : MonoBehaviour
{
    [SerializeField]
    GameObject doPairingHolder;
    [SerializeField]
    RectTransform doPairingCheckTransform;
    [SerializeField]
    TMP_Text doPairingText;
    [SerializeField]
    GameObject doPairingChecked;
    [SerializeField]
    GameObject timeHolder;
    [SerializeField]
    TMP_Text timeValueText;
    [SerializeField]
    GameObject timeChangeBlocker;

    DateTime gameDateTime;
    /// <summary>
    /// Amount taken off the panel's height when the pairing toggle is hidden.
    /// </summary>
    public const int DO_PAIRING_HEIGHT_TO_REDUCE = 80;
    TournamentCategory category;
    bool isFirstRoundPairing = false;

    /// <summary>
    /// The round shown is 1 for first-round pairing, otherwise the round after
    /// category.currentRound. Its default time comes from that round's entry in roundsTime plus
    /// defaultStartTime. A past time is replaced by Utilities.GetNearestDateTime(). The toggle
    /// starts checked, so the time is editable.
    /// </summary>
    public void SetData(TournamentCategory category, bool showDoPairingButton, bool isFirstRoundPairing)
    {
        this.category = category;
        this.isFirstRoundPairing = isFirstRoundPairing;
        int height_To_Reduce = 0;
        if (!showDoPairingButton)
        {
            doPairingHolder.SetActive(false);
            height_To_Reduce = DO_PAIRING_HEIGHT_TO_REDUCE;
        }
        int roundCount = this.isFirstRoundPairing ? 1 : category.currentRound + 1;
        doPairingText.text = "Do " + getRoundNumberString(roundCount) + " round pairing";
        gameDateTime = Utilities.GetDateTime(category.roundsTime[roundCount - 1] + category.defaultStartTime);
        if (gameDateTime < DateTime.Now)
        {
            gameDateTime = Utilities.GetNearestDateTime();
        }
        timeValueText.text = gameDateTime.ToString("dd-MMM-yyyy hh:mm tt");
        doPairingChecked.SetActive(true);
        timeChangeBlocker.SetActive(false);
        ViewUtils.SetHeight(this.transform, GetComponent<RectTransform>().rect.height - height_To_Reduce);
        setDoPairingButtonPosition();
    }

    /// <summary>
    /// Adds an English ordinal suffix, with the tens digit of 1 forcing "th". Examples: 2 gives
    /// "2nd", 12 gives "12th", 23 gives "23rd".
    /// </summary>
    string getRoundNumberString(int roundNo)
    {
        int x = roundNo % 10;
        int y = roundNo / 10;
        string holder = "th";
        if (y != 1)
        {
            if (x == 1)
                holder = "st";
            else if (x == 2)
                holder = "nd";
            else if (x == 3)
                holder = "rd";
        }

        return roundNo.ToString() + holder;
    }

    /// <summary>
    /// Centres the checkbox and label together as one row with a 25-unit gap. Example: an image of
    /// width 40 and text of width 135 give a row of 200 starting at -100. The image centre is then
    /// -80 and the text centre is 32.5.
    /// </summary>
    void setDoPairingButtonPosition()
    {
        int gap = 25;
        float imageWidth = doPairingCheckTransform.rect.width;
        // preferredWidth reflects the label text set in SetData, so this must run after the text
        // is assigned.
        float textWidth = doPairingText.preferredWidth;
        float xStartingPos = -(imageWidth + gap + textWidth)/2f;
        ViewUtils.SetXPos(doPairingCheckTransform, xStartingPos + imageWidth * 0.5f);
        ViewUtils.SetXPos(doPairingText.transform, xStartingPos + imageWidth + gap + textWidth * 0.5f);
    }

    public void OnDoPairingClick()
    {
        AudioObject.Instance.PlayButtonClick();
        doPairingChecked.SetActive(!doPairingChecked.activeSelf);
        // The blocker covers the time control whenever pairing is unchecked, so a time can only be
        // changed for a round that will be paired.
        timeChangeBlocker.SetActive(!doPairingChecked.activeSelf);
    }

    public void OnTimeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string questionHeader = "Select the Game Start Time";

        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        dateSelection.SetYearRange(System.DateTime.Now.Year, System.DateTime.Now.Year + 1);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        dateSelection.SetMiscellaneousData(questionHeader, "Select", () =>
        {
            gameDateTime = dateSelection.GetSelectedInDateTime;
            timeValueText.text = gameDateTime.ToString("dd-MMM-yyyy hh:mm tt");
            dateSelection.hidePopup();
        }, "", null);
        dateSelection.SelectDateTime(gameDateTime);
        dateSelection.showPopup();
    }

    /// <summary>
    /// Adds nothing when pairing is unchecked. Otherwise it appends one entry to each list: the
    /// round to pair, the category ID, and the minutes between the chosen time and the round's
    /// roundsTime entry. The lists therefore stay index-aligned across categories.
    /// </summary>
    public void FillDoPairingData(List<int> categoryCurrentRound, List<int> categoryIdList, List<int> timeInMinsList)
    {
        if (doPairingChecked.activeSelf)
        {
            // Index into roundsTime for the round being paired; it matches roundCount - 1 in
            // SetData.
            int currentRound = isFirstRoundPairing ? 0 : category.currentRound;
            categoryCurrentRound.Add(isFirstRoundPairing ? 1 : category.currentRound + 1);   // for round 1 pairing
            categoryIdList.Add(category.categoryID);
            DateTime startTime = Utilities.GetDateTime(category.roundsTime[currentRound]);
            int diffTime = (int)(gameDateTime - startTime).TotalMinutes;
            timeInMinsList.Add(diffTime);
        }
    }
}
