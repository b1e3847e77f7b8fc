/*
 * Binds one TournamentItem to a row of the dynamic scroll view. onUpdateItem unpacks the row data,
 * and SetData fills the name, dates, players, rounds, time control and prize, then sets the action
 * button. Because the same row can be bound again, SetData resets the button label layout and
 * countdown before choosing a state. Clicking the row sends a lobby request for its tournament ID,
 * and TournamentItemViewData carries the item and a fixed row size.
 */
using Messages;
using Mosframe;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TournamentItemView : UIBehaviour, IDynamicScrollViewItem
{
    // Variables
    [SerializeField] private Text tournamentName;
    [SerializeField] private Text startAndEndDate;
    [SerializeField] private Text playersJoined;
    [SerializeField] private Text roundsInfo;
    [SerializeField] private Text gameTime;
    [SerializeField] private Text totalCashPrize;
    [SerializeField] private GameObject button;
    [SerializeField] private Text buttonText;
    [SerializeField] private CountDownTimer buttonCountDown;
    [SerializeField] private Image chipImage;

    /// <summary>
    /// Button label layouts: single-line text sits lower and larger than the two-line countdown
    /// caption.
    /// </summary>
    const float SINGLE_TEXT_Y = 2.5f;
    const float DOUBLE_TEXT_Y = 20;
    const int SINGLE_TEXT_SIZE = 35;
    const int DOUBLE_TEXT_SIZE = 30;

    private TournamentItem tournamentItem;
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        var tournamentItemViewData = (TournamentItemViewData)data;
        SetData(tournamentItemViewData.tournamentItem);
    }

    public void SetData(TournamentItem tournamentItem)
    {
        this.tournamentItem = tournamentItem;
        tournamentName.text = tournamentItem.name;
        var date = Utilities.ConvertJavaDateToReadableDate(tournamentItem.startDate, 0);
        var endDate = Utilities.ConvertJavaDateToReadableDate(tournamentItem.endDate, 0);
        startAndEndDate.text = date + (date.Equals(endDate) ? "" : " - " + endDate);

        var nextRound = 0;
        var lastCategoryRound = 0;
        // Takes the first category whose total rounds exceed 0 and pairs it with the current round
        // at the same index. Totals [0, 5, 7] with current rounds [0, 2, 3] give 2 / 5, and an
        // empty or all-zero list gives 0 / 0.
        for (int i = 0; i < tournamentItem.totalCategoryRounds.Count; i++)
        {
            if (lastCategoryRound < tournamentItem.totalCategoryRounds[i])
            {
                lastCategoryRound = tournamentItem.totalCategoryRounds[i];
                nextRound = tournamentItem.currentCategoryRound[i];
                break;
            }
        }
        playersJoined.text = "" + tournamentItem.regCount;

        roundsInfo.text = nextRound + " / " + lastCategoryRound;
        gameTime.text = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, true);
        totalCashPrize.text = Utilities.GetRupeeDisplay(tournamentItem.totalCashPrize, true);

        {
            // With the chip hidden and both sizes 0, totalsize equals the prize text width. For a
            // width of 120 the chip goes to -60 and the prize to -60 + 60 = 0, which centres the
            // prize.
            int chipImageSize = 0;
            float totalCashPrizeSize = 0;
            chipImage.gameObject.SetActive(false);

            float totalsize = totalCashPrizeSize + chipImageSize + totalCashPrize.preferredWidth;

            ViewUtils.SetXPos(chipImage.transform, (totalCashPrizeSize - totalsize) * 0.5f);
            ViewUtils.SetXPos(totalCashPrize.transform, chipImage.transform.localPosition.x + totalCashPrizeSize * 0.5f + chipImageSize + totalCashPrize.preferredWidth * 0.5f);
        }

        button.SetActive(false);
        buttonCountDown.gameObject.SetActive(false);
        buttonText.fontSize = SINGLE_TEXT_SIZE;
        ViewUtils.SetYPos(buttonText.transform, SINGLE_TEXT_Y);
        // Completed tournaments show Check Results. More than one second left (startsIn is in
        // milliseconds) shows a two-line caption with a countdown, where round 0 is the trial
        // round. Otherwise the label depends on whether the player joined.
        if (tournamentItem.isCompleted)
        {
            button.SetActive(true);
            buttonText.text = "Check Results";
        }
        else if (tournamentItem.startsIn > 1000)
        {
            button.SetActive(true);
            if (nextRound > 0)
            {
                buttonText.text = "Round " + nextRound + " starts in";
            }
            else
            {
                buttonText.text = "Trial Round starts in";
            }
            buttonText.fontSize = DOUBLE_TEXT_SIZE;
            ViewUtils.SetYPos(buttonText.transform, DOUBLE_TEXT_Y);
            buttonCountDown.gameObject.SetActive(true);
            buttonCountDown.ShowFullCountDown = false;
            buttonCountDown.CountdownTimeInMilli = tournamentItem.startsIn;
            buttonCountDown.StartCountdown();
        }
        else
        {
            button.SetActive(true);
            buttonText.text = tournamentItem.joined ? "My Status" : "Watch";
        }
        gameObject.SetActive(true);
    }

    public void OnTournamentItemClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendTournamentLobbyRequest(tournamentItem.tID);
    }
}

public class TournamentItemViewData : DynamicScrollViewData
{
    public TournamentItem tournamentItem;
    public override void SetItemSize()
    {
        // Every row gets the same size of 300.
        itemSize = 300;
    }
}
