/*
 * Panel for one tournament category's round count, round start times and prize summary. It mutates
 * the given category's totalRounds and roundsTime directly. Each round is shown in a
 * RoundTimingHolder, cloned from the first holder when more are needed and destroyed when fewer
 * are. Time edits are validated and pushed forward to later rounds, and the result date is
 * recomputed. Prize edits go through AddTournamentPrizesPopup on a private copy, which is written
 * back into the shared completePrizeList.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Messages;
using CommonLib;

public class CategoryRoundTimingPanel : MonoBehaviour
{
    [SerializeField]
    TMP_InputField numberOfRounds;
    [SerializeField]
    TMP_Text numberOfRoundsValueText;
    [SerializeField]
    TMP_Text prizeButtonText;

    [SerializeField]
    List<RoundTimingHolder> roundTimingList;

    TournamentCategory category;
    TournamentGameTemplate template;
    /// <summary>
    /// Shared with the caller; this panel replaces its own category's entries in it.
    /// </summary>
    List<PrizeCategory> completePrizeList;
    /// <summary>
    /// JSON copies of this category's entries in completePrizeList; AddTournamentPrizesPopup edits
    /// this list directly.
    /// </summary>
    List<PrizeCategory> categoryPrizeList;

    long resultDate;
    bool isEditing;
    long tournamentStartTime;
    bool blockRoundTimings;
    /// <summary>
    /// Invoked when round times cascade or when new round panels are added.
    /// </summary>
    CommonUtils.GenericCallback roundTimingChangeCallback;

    /// <summary>
    /// Stores the inputs and lays out one holder per round. updatePrizeButtonText also rewrites
    /// this category's entries in completePrizeList from the fresh copies.
    /// </summary>
    public void SetData(bool isEditing, bool canChangeNumberOfRounds, TournamentCategory category, TournamentGameTemplate template,
        List<PrizeCategory> completePrizeList, long tournamentStartTime, long resultDate, bool startImmediatelyRightMark, CommonUtils.GenericCallback roundTimingChangeCallback)
    {
        this.isEditing = isEditing;
        this.category = category;
        this.template = template;
        this.completePrizeList = completePrizeList;
        this.categoryPrizeList = getPrizeCategory(category.categoryID);
        this.tournamentStartTime = tournamentStartTime;
        this.resultDate = resultDate;
        this.blockRoundTimings = startImmediatelyRightMark;
        this.roundTimingChangeCallback = roundTimingChangeCallback;

        numberOfRounds.text = numberOfRoundsValueText.text = this.category.totalRounds.ToString() ?? "";
        numberOfRounds.gameObject.SetActive(canChangeNumberOfRounds);
        numberOfRoundsValueText.gameObject.SetActive(!canChangeNumberOfRounds);

        setInitialSetOfRounds();
        updatePrizeButtonText();
    }

    /// <summary>
    /// Collects this category's prize lists, each copied by serializing to JSON and parsing back.
    /// </summary>
    List<PrizeCategory> getPrizeCategory(int categoryId)
    {
        List<PrizeCategory> prizeList = new List<PrizeCategory>();
        foreach (PrizeCategory globalCategory in completePrizeList)
        {
            if (globalCategory.categoryID == categoryId)
            {
                prizeList.Add(SocketMessageParser.GetMessage<PrizeCategory>(globalCategory.toJSON()));
            }
        }
        return prizeList;
    }

    /// <summary>
    /// Rebinds existing holders up to the round count, clones holder 0 for missing rounds and
    /// destroys the surplus. Holder 0 must exist, and roundsTime needs an entry for every round.
    /// </summary>
    void setInitialSetOfRounds()
    {
        int expectedRoundTimingsCount = category.totalRounds;
        int visibleRoundTimingsCount = roundTimingList.Count;
        int maxRoundCheck = expectedRoundTimingsCount < visibleRoundTimingsCount ? expectedRoundTimingsCount : visibleRoundTimingsCount;
        int allPanelsUsed = category.totalRounds;

        for (int i=0;i<maxRoundCheck;i++)
        {
            roundTimingList[i].SetData(i + 1, category.roundsTime[i], roundChangeCallback);
            roundTimingList[i].BlockRoundTimingChange = blockRoundTimings;
        }

        for (int i = visibleRoundTimingsCount; i < allPanelsUsed; i++)
        {
            RoundTimingHolder panel = GameObject.Instantiate(roundTimingList[0], roundTimingList[0].transform.parent, false);
            // Places the clone after the holders already in the list.
            panel.transform.SetSiblingIndex(roundTimingList.Count);
            panel.SetData(i + 1, category.roundsTime[i], roundChangeCallback);
            panel.BlockRoundTimingChange = blockRoundTimings;
            roundTimingList.Add(panel);
        }

        for (int i = expectedRoundTimingsCount; i < visibleRoundTimingsCount; i++)
        {
            // remove the panels
            GameObject.Destroy(roundTimingList[expectedRoundTimingsCount].gameObject);
            roundTimingList.RemoveAt(expectedRoundTimingsCount);
        }
        
        BlockRoundTimings(blockRoundTimings);
    }

    /// <summary>
    /// A value that fails to parse becomes 0 and is rejected. When editing, the count cannot drop
    /// below the current round; rejected input resets the field to category.currentRound. Accepted
    /// input grows roundsTime through Utilities.GenerateRoundTimings, or trims it from the end,
    /// then resizes the holders the same way as setInitialSetOfRounds.
    /// </summary>
    public void OnNumberOfRoundsChanged()
    {
        int numberOfRounds;
        int.TryParse(this.numberOfRounds.text, out numberOfRounds);
        
        if(numberOfRounds < 1)
        {
            Toast.Instance.ShowToast("Number of rounds should be greater than zero.", 5, Toast.DisplayPosition.Middle);
            this.numberOfRounds.text = category.currentRound.ToString() ?? "";
            return;
        }

        if(isEditing && category.currentRound > numberOfRounds)
        {
            Toast.Instance.ShowToast("You cannot set the Total Rounds as less than the Current Round.", 5, Toast.DisplayPosition.Middle);
            this.numberOfRounds.text = category.currentRound.ToString() ?? "";
            return;
        }

        int expectedRoundTimingsCount = this.roundTimingList.Count;
        int maxRounds = numberOfRounds < expectedRoundTimingsCount ? numberOfRounds : expectedRoundTimingsCount;
        int prevTotalRounds = category.totalRounds;
        // totalRounds is updated before roundsTime is resized.
        category.totalRounds = numberOfRounds;

        long tournamentEventTime = template.duration;
        long eventTime_IncrementTime = template.incrementTime;

        bool createdNewRoundTimings = false;
        if (prevTotalRounds < numberOfRounds)
            Utilities.GenerateRoundTimings(category.roundsTime, tournamentEventTime, eventTime_IncrementTime, numberOfRounds, 5);
        else
        {
            for (int i = numberOfRounds; i < prevTotalRounds; i++)
            {
                // remove the round timings
                category.roundsTime.RemoveAt(numberOfRounds);
            }
        }

        resultDate = Utilities.GetResultDate(category.roundsTime, tournamentEventTime, eventTime_IncrementTime, 5);

        for (int i = 0; i < maxRounds; i++)
        {
            roundTimingList[i].SetData(i + 1, category.roundsTime[i], roundChangeCallback);
            roundTimingList[i].BlockRoundTimingChange = blockRoundTimings;
        }

        for (int i = expectedRoundTimingsCount; i < numberOfRounds; i++)
        {
            RoundTimingHolder panel = GameObject.Instantiate(roundTimingList[0], roundTimingList[0].transform.parent, false);
            panel.transform.SetSiblingIndex(roundTimingList.Count);
            panel.SetData(i + 1, category.roundsTime[i], roundChangeCallback);
            panel.BlockRoundTimingChange = blockRoundTimings;
            roundTimingList.Add(panel);
            createdNewRoundTimings = true;
        }

        for (int i = numberOfRounds; i < expectedRoundTimingsCount; i++)
        {
            // remove the panels
            GameObject.Destroy(roundTimingList[numberOfRounds].gameObject);
            roundTimingList.RemoveAt(numberOfRounds);
        }

        BlockRoundTimings(blockRoundTimings);
        // The caller is notified only when holders were added, not when rounds were removed.
        if (createdNewRoundTimings)
            roundTimingChangeCallback?.Invoke();
    }

    public long GetResultDate()
    {
        return resultDate;
    }

    /// <summary>
    /// Sets each holder's lock. A holder is forced locked only while editing in the tournament
    /// lobby, once pairing has been announced for this category, and only up to the current round.
    /// Other holders follow block. Example: with currentRound 2, rounds 1 and 2 stay locked.
    /// </summary>
    public void BlockRoundTimings(bool block)
    {
        int roundNo = 1;
        blockRoundTimings = block;
        foreach (RoundTimingHolder holder in roundTimingList)
        {
            holder.BlockRoundTimingChange = isEditing && BaseController.Instance is TournamentLobbyController 
                && TournamentLobbyController.Instance.HasPairingAnnounced(category.categoryID) && roundNo <= category.currentRound
                ? true : block;
            roundNo++;
        }
    }

    /// <summary>
    /// Rejects a time earlier than the tournament start and puts the holder back to the stored
    /// value. Otherwise it stores the time and adjusts the rounds after it.
    /// </summary>
    void roundChangeCallback(object roundHolder)
    {
        RoundTimingHolder changedRoundHolder = (RoundTimingHolder)roundHolder;
        if (changedRoundHolder.RoundTime < tournamentStartTime)
        {
            string message = "Round Timing is less than the Tournament Start Time.\nPlease keep the rounds after the Start Date.";
            InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            popup.SetMessage("Timing Error", message, "Okay");
            popup.showPopup();
            changedRoundHolder.UpdateRoundTime(category.roundsTime[changedRoundHolder.RoundNo - 1]);
            return;
        }
        category.roundsTime[changedRoundHolder.RoundNo - 1] = changedRoundHolder.RoundTime;
        // RoundNo is 1-based, so passing it as an index starts the check at the round after the
        // one that changed.
        updateRoundTimings(changedRoundHolder.RoundNo);
    }

    /// <summary>
    /// Goes forward from fromRoundIndex. Any round not later than the one before it is moved to the
    /// nearest time after the previous round plus timeGap. Each check uses the possibly moved
    /// previous round, so one change can push all later rounds. Afterwards the result date is
    /// recomputed and the caller is told.
    /// </summary>
    void updateRoundTimings(int fromRoundIndex)
    {
        long tournamentEventTime = template.duration;
        long eventTime_IncrementTime = template.incrementTime;
        // Twice the template's duration plus 60 times its increment.
        long timeGap = (tournamentEventTime + eventTime_IncrementTime * 60) * 2;
        if(fromRoundIndex == 0)
        {
            // starting is modified, which means everything needs to be pushed
            if(category.roundsTime[0] <= tournamentStartTime)
            {
                category.roundsTime[0] = tournamentStartTime;
                roundTimingList[0].UpdateRoundTime(category.roundsTime[0]);
            }
            fromRoundIndex = 1;
        }
        for(int i=fromRoundIndex;i<category.totalRounds;i++)
        {
            if(category.roundsTime[i-1] >= category.roundsTime[i])
            {
                category.roundsTime[i] = Utilities.GetNearestDateTime(category.roundsTime[i-1] + timeGap);
                roundTimingList[i].UpdateRoundTime(category.roundsTime[i]);
            }
        }

        resultDate = Utilities.GetResultDate(category.roundsTime, tournamentEventTime, eventTime_IncrementTime, 5);
        roundTimingChangeCallback?.Invoke();
    }

    /// <summary>
    /// The popup edits categoryPrizeList in place; on save it calls updatePrizeButtonText, which
    /// copies the result into completePrizeList.
    /// </summary>
    public void OnPrizeButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AddTournamentPrizesPopup prizesPopup = PrefabHandler.Instance.getSingleTonPrefabs<AddTournamentPrizesPopup>(PopupLayer.Instance.Layer2, true);
        prizesPopup.SetData(this.category, this.categoryPrizeList, updatePrizeButtonText);
        prizesPopup.showPopup();
    }

    /// <summary>
    /// Drops every entry for this category from completePrizeList, then appends fresh JSON copies
    /// of categoryPrizeList, so the shared list never holds this category's entries twice. Also
    /// totals the prizes for the button label.
    /// </summary>
    void updatePrizeButtonText()
    {
        int categoryPrizeCount = completePrizeList.Count;
        for(int i=0;i<categoryPrizeCount;i++)
        {
            if(completePrizeList[i].categoryID == category.categoryID)
            {
                completePrizeList.RemoveAt(i);
                // Steps back after RemoveAt so that adjacent matching entries are not skipped.
                i--;
                categoryPrizeCount--;
            }
        }

        int totalPrizes = 0;
        foreach(PrizeCategory categoryPrize in categoryPrizeList)
        {
            totalPrizes += categoryPrize.prizeList.Count;
            completePrizeList.Add(SocketMessageParser.GetMessage<PrizeCategory>(categoryPrize.toJSON()));
        }

        prizeButtonText.text = "Total : " + totalPrizes.ToString() + " Prize" + (totalPrizes > 1 ? "s" : "");
    }

    public List<PrizeCategory> GetCategoryPrizeList
    {
        get { return categoryPrizeList; }
    }

}
