/*
 * Fills the tournament lobby header from a TournamentItem and TournamentInfo and decides which
 * actions the current player sees. SetData must run first: it stores the item, info, end flag and
 * callbacks, lays out the summary holders and hides the timers and state-dependent buttons.
 * SetCurrentCategory then picks a category and fills the round counter. Through
 * checkForTournamentEnd it also shows the countdown, the running round, or the register or matches
 * control. The PlayingStudents, NotPartOfLeague, CategoryPlayersCount and PauseArenaTournamentView
 * setters are pushed in from outside and change visibility using the stored item and end flag.
 * Click handlers forward to the lobby and base controllers or to the stored callbacks.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentInfoView : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tournamentName;
    [SerializeField] private TextMeshProUGUI startAndEndDate;
    [SerializeField] private TextMeshProUGUI playersJoined;
    [SerializeField] private TextMeshProUGUI roundsInfo;
    [SerializeField] private TextMeshProUGUI gameTime;
    [SerializeField] private TextMeshProUGUI runningRound;
    [SerializeField] private TextMeshProUGUI categoryText;
    [SerializeField] private TextMeshProUGUI gamesText, certificatesText;

    [SerializeField] private Transform gameTimeHolder;
    [SerializeField] private Transform roundsHolder;
    [SerializeField] private Transform playersHolder;
    [SerializeField] private GameObject categoryHolder;

    [SerializeField] private CountDownTimer nextRoundStartsIn;
    [SerializeField] private GameObject youAreNotPartText;
    [SerializeField] private TextMeshProUGUI yourTableNumberText;
    [SerializeField] private GameObject registerButton;
    [SerializeField] private GameObject matchesButton, downloadGamesButton, downloadCertificateButton;
    [SerializeField] private InputField searchInput;
    [SerializeField] private GameObject downloadCurrRoundGamesButton, cheatDetectionButton, resultExportButton;
    [SerializeField] private GameObject pauseButton, pauseIcon, playIcon;
    [SerializeField] private CountDownTimer tournamentTimer;
    [SerializeField] private GameObject arbiterCallButton, arbiterCallNotifIcon;
    [SerializeField] private TextMeshProUGUI arbiterCallNotifText;

    /// <summary>
    /// Supplied by SetData; each is null-checked before it is invoked, so callers may pass null for
    /// any of them.
    /// </summary>
    private CommonUtils.GenericCallback categoryChangeCallback, searchCallback, exportResultsCallback;
    private TournamentItem tournamentItem;
    private TournamentInfo tournamentInfo;
    /// <summary>
    /// Set only in SetData and read by the PlayingStudents setter, the arbiter button rules,
    /// SetCurrentCategory and checkForTournamentEnd to separate finished from running tournaments.
    /// </summary>
    private bool isTournamentEnd;

    public TournamentCategory SelectedCategory { get; private set; }
    public int CurrentCategoryRound { get; private set; }
    public int TotalCategoryRounds { get; private set; }

    /// <summary>
    /// Student IDs handed in through PlayingStudents; the count drives the download buttons and the
    /// singular/plural labels, and the list itself goes to the game export requests.
    /// </summary>
    List<long> playingStudents = new List<long>();

    /// <summary>
    /// Starts with every label blank and every optional control hidden, so nothing from the prefab
    /// shows before SetData and SetCurrentCategory fill it in.
    /// </summary>
    private void Awake()
    {
        tournamentName.text = "";
        startAndEndDate.text = "";
        playersJoined.text = "";
        roundsInfo.text = "";
        gameTime.text = "";
        categoryText.text = "";
        yourTableNumberText.text = "";
        gameTimeHolder.gameObject.SetActive(false);
        roundsHolder.gameObject.SetActive(false);
        playersHolder.gameObject.SetActive(false);
        categoryHolder.gameObject.SetActive(false);
        runningRound.gameObject.SetActive(false);
        nextRoundStartsIn.gameObject.SetActive(false);
        youAreNotPartText.SetActive(false);
        yourTableNumberText.gameObject.SetActive(false);
        registerButton.SetActive(false);
        matchesButton.SetActive(false);
        downloadGamesButton.SetActive(false);
        downloadCertificateButton.SetActive(false);
        downloadCurrRoundGamesButton.SetActive(false);
        cheatDetectionButton.SetActive(false);
        resultExportButton.SetActive(false);
        tournamentTimer.gameObject.SetActive(false);
        arbiterCallButton.SetActive(false);
        arbiterCallNotifIcon.SetActive(false);
        arbiterCallNotifText.text = "";
        // The view's width is read inside a call delayed by 0.1 seconds rather than at once, and
        // the search field is set to 95% of it; for an 800-unit-wide view that gives 760.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate { ViewUtils.SetWidth(searchInput.transform, (transform as RectTransform).rect.width * 0.95f); });
    }

    public void SetData(TournamentItem tournamentItem, TournamentInfo tournamentInfo, bool isEnd, List<long> playingStudents, CommonUtils.GenericCallback categoryChangeCallback, CommonUtils.GenericCallback searchCallback, CommonUtils.GenericCallback exportResultsClickCallback)
    {
        // Labels are reset to singular here because the PlayingStudents setter only ever switches
        // them to plural.
        gamesText.text = "My Games";
        certificatesText.text = "Certificate";
        isTournamentEnd = isEnd;
        this.categoryChangeCallback = categoryChangeCallback;
        this.searchCallback = searchCallback;
        exportResultsCallback = exportResultsClickCallback;
        this.tournamentItem = tournamentItem;
        this.tournamentInfo = tournamentInfo;
        // Must come after isTournamentEnd and tournamentItem are assigned above, since the setter
        // reads both.
        PlayingStudents = playingStudents;
        tournamentName.text = tournamentItem.name;
        var date = Utilities.ConvertJavaDateToReadableDate(tournamentItem.startDate, 0);
        var endDate = Utilities.ConvertJavaDateToReadableDate(tournamentItem.endDate, 0);
        // A single-day tournament shows one date; otherwise the start and end dates are joined
        // with a dash.
        startAndEndDate.text = date + (date.Equals(endDate) ? "" : " - " + endDate);
        gameTime.text = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, true);

        // Arbiter-only tools; for other players these three buttons keep their previous state,
        // which is hidden after Awake.
        if (Utilities.IsTournamentArbiter(tournamentItem))
        {
            cheatDetectionButton.SetActive(tournamentInfo.enableCheatDetection && isTournamentEnd);
            // Same rule as CheckArbiterCallButton, which can be called later to re-evaluate it
            // once pairing has been announced.
            arbiterCallButton.SetActive(tournamentInfo.isArbiterCallEnabled && !isTournamentEnd && TournamentLobbyController.Instance.HasPairingAnnounced());
            resultExportButton.SetActive(GlobalData.Instance.IsLandscape && !isTournamentEnd);
        }

        // With one category the category selector stays hidden and the three holders sit at -200,
        // 0 and 200. With more categories the selector is shown and the holders shift left to
        // -255, -85 and 85.
        if (tournamentInfo.categoryList.Count == 1)
        {
            ViewUtils.SetXPos(gameTimeHolder, -200);
            ViewUtils.SetXPos(roundsHolder, 0);
            ViewUtils.SetXPos(playersHolder, 200);
        }
        else
        {
            categoryHolder.gameObject.SetActive(true);
            ViewUtils.SetXPos(gameTimeHolder, -255);
            ViewUtils.SetXPos(roundsHolder, -85);
            ViewUtils.SetXPos(playersHolder, 85);
        }

        gameTimeHolder.gameObject.SetActive(true);
        roundsHolder.gameObject.SetActive(true);
        playersHolder.gameObject.SetActive(true);

        // State-dependent controls are reset here and only turned back on by
        // checkForTournamentEnd, which runs from SetCurrentCategory.
        registerButton.SetActive(false);
        matchesButton.SetActive(false);

        // Timers are killed before their objects are hidden, so a countdown started by an earlier
        // SetData call doesn't carry over.
        nextRoundStartsIn.KillTimer(false);
        runningRound.gameObject.SetActive(false);
        nextRoundStartsIn.gameObject.SetActive(false);
        youAreNotPartText.SetActive(false);
        yourTableNumberText.gameObject.SetActive(false);
        tournamentTimer.KillTimer(false);
        tournamentTimer.gameObject.SetActive(false);
        pauseButton.SetActive(false);
    }

    public void CheckArbiterCallButton()
    {
        arbiterCallButton.SetActive(tournamentInfo.isArbiterCallEnabled && !isTournamentEnd && TournamentLobbyController.Instance.HasPairingAnnounced());
    }

    /// <summary>
    /// Write-only. For an ended tournament both download buttons appear when the player joined or
    /// at least one student is listed. Labels turn plural when more than one student is listed, or
    /// when exactly one is listed and the player didn't join. Example: joined with one student
    /// keeps My Games, while not joined with one student shows Games. For a running tournament only
    /// arbiters get the current-round download, shown for institution ID 1 or when any student is
    /// listed.
    /// </summary>
    public List<long> PlayingStudents
    {
        set
        {
            playingStudents = value;
            if (isTournamentEnd)
            {
                downloadGamesButton.SetActive(tournamentItem.joined || playingStudents.Count > 0);
                downloadCertificateButton.SetActive(tournamentItem.joined || playingStudents.Count > 0);

                if (playingStudents.Count > 1 || (!tournamentItem.joined && playingStudents.Count == 1))
                {
                    gamesText.text = "Games";
                    certificatesText.text = "Certificates";
                }
            }
            else if (Utilities.IsTournamentArbiter(tournamentItem))
            {
                downloadCurrRoundGamesButton.SetActive(GlobalData.Instance.CurrentInstitutionID == 1 || playingStudents.Count > 0);
            }
        }
    }

    /// <summary>
    /// True shows the play icon and hides the pause icon, and false does the reverse;
    /// pausePlayerQueuing reads the pause icon's state set here.
    /// </summary>
    public bool PauseArenaTournamentView
    {
        set
        {
            playIcon.SetActive(value);
            pauseIcon.SetActive(!value);
        }
    }

    /// <summary>
    /// Clears the not-part state first so the table label is visible, then formats it. Table 5 with
    /// board 2 gives Your Table (Board) : 5 (2), and board 0 gives Your Table Number : 5.
    /// </summary>
    public void SetTableNumber(int tableNumber, int boardNumber)
    {
        NotPartOfLeague = false;
        if (boardNumber > 0)
        {
            yourTableNumberText.text = "Your Table (Board) : " + tableNumber + " (" + boardNumber + ")";
        }
        else
        {
            yourTableNumberText.text = "Your Table Number : " + tableNumber;
        }
    }

    /// <summary>
    /// Write-only. For an arbiter, true shows their role in the table label instead of the not-part
    /// message. Otherwise true shows the message and hides the table label, and false does the
    /// reverse.
    /// </summary>
    public bool NotPartOfLeague
    {
        set
        {
            if (value && Utilities.IsTournamentArbiter(tournamentItem))
            {
                youAreNotPartText.SetActive(false);
                yourTableNumberText.gameObject.SetActive(true);
                string arbiterTypeText = "You are ";
                // Uses the first arbiter entry matching the current player ID; with no match the
                // text stays as just You are.
                foreach (var arbiter in tournamentItem.arbiters)
                {
                    if (arbiter.playerId == PlayerInfo.Instance.playerId)
                    {
                        // The article depends on arbiterType: 0 takes the, 1 takes a, and anything
                        // else takes an. The same value indexes ArbiterTypeList, so it must lie
                        // within that list's range.
                        if (arbiter.arbiterType == 0)
                        {
                            arbiterTypeText += "the ";
                        }
                        else if (arbiter.arbiterType == 1)
                        {
                            arbiterTypeText += "a ";
                        }
                        else
                        {
                            arbiterTypeText += "an ";
                        }
                        arbiterTypeText += MessageDataConstants.ArbiterTypeList[arbiter.arbiterType];
                        break;
                    }
                }
                yourTableNumberText.text = arbiterTypeText;
            }
            else
            {
                youAreNotPartText.SetActive(value);
                yourTableNumberText.gameObject.SetActive(!value);
            }
        }
    }

    public void OnRegisterClick()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.OnTournamentRegisterClick(tournamentItem);
    }

    /// <summary>
    /// Requests pairings for every category at once, using the item's currentCategoryRound rather
    /// than the selected category's round.
    /// </summary>
    public void OnMatchesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        var categoryIDs = new List<int>();
        foreach (var category in tournamentInfo.categoryList)
        {
            categoryIDs.Add(category.categoryID);
        }
        BaseController.Instance.RequestPairingList(tournamentItem.currentCategoryRound, categoryIDs, tournamentItem.tID);
    }

    public void OnDownloadGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Sends the stored student list, so the export covers whichever students were last set
        // through PlayingStudents.
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, playingStudents);
    }

    public void OnDownloadCertificateClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.DownloadCertificate(tournamentItem, tournamentInfo);
    }

    public void OnCategoryClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The picker returns the index of the chosen entry in categoryList, which is mapped back
        // to its categoryID; passing true makes the category change callback fire.
        ViewUtils.OnCategoryClick(tournamentInfo, categoryText.text, delegate (object data)
        {
            SetCurrentCategory(tournamentInfo.categoryList[(int)data].categoryID, true);
        });
    }

    /// <summary>
    /// Searches categoryList by ID, so an unknown ID leaves every field and label unchanged. Needs
    /// tournamentInfo from SetData.
    /// </summary>
    public void SetCurrentCategory(int categoryID, bool updateLists = false)
    {
        foreach (var category in tournamentInfo.categoryList)
        {
            if (category.categoryID == categoryID)
            {
                yourTableNumberText.text = "";
                if (!isTournamentEnd)
                {
                    // The choice is remembered per tournament under a key built from the
                    // tournament ID, and only while the tournament is still running.
                    LocalStorageUtils.storeLocally("TournamentCategory" + tournamentItem.tID, categoryID);
                }
                SelectedCategory = category;
                categoryText.text = SelectedCategory.categoryName;

                CurrentCategoryRound = category.currentRound;
                TotalCategoryRounds = category.totalRounds;
                // A running tournament shows current over total, e.g. 3 / 7; an ended one shows
                // only the total, 7.
                roundsInfo.text = (isTournamentEnd ? "" : "" + CurrentCategoryRound + " / ") + TotalCategoryRounds;

                // Runs after CurrentCategoryRound is set because the countdown prefix and the
                // running-round label use it.
                checkForTournamentEnd();
                if (updateLists && categoryChangeCallback != null)
                {
                    categoryChangeCallback();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Picks the status control for the selected category. Ended tournaments get the matches
    /// button. In a running one the register button shows only to players who haven't joined, can
    /// register and aren't arbiters; everyone else gets a countdown or the running-round label.
    /// </summary>
    private void checkForTournamentEnd()
    {
        if (!isTournamentEnd)
        {
            if (Utilities.IsTournamentArbiter(tournamentItem) || tournamentItem.joined || !tournamentItem.canRegister)
            {
                // startsIn feeds CountdownTimeInMilli, so it is in milliseconds. More than one
                // second left shows the pairing countdown, and one second or less counts as the
                // round already running.
                if (tournamentItem.startsIn > 1000)
                {
                    nextRoundStartsIn.gameObject.SetActive(true);
                    // Round 0 is labelled as the trial round; round 2 reads Round 2 pairing in
                    // followed by the countdown.
                    nextRoundStartsIn.Prefix = CurrentCategoryRound > 0 ? "Round " + CurrentCategoryRound + " pairing in " : "Trial Round pairing in ";
                    nextRoundStartsIn.ShowFullCountDown = false;
                    nextRoundStartsIn.CountdownTimeInMilli = tournamentItem.startsIn;
                    nextRoundStartsIn.StartCountdown();

                    ViewUtils.SetYPos(nextRoundStartsIn.transform, -240);

                    if (tournamentItem.joined)
                    {
                        youAreNotPartText.SetActive(false);
                    }
                    else if (Utilities.IsTournamentArbiter(tournamentItem))
                    {
                        youAreNotPartText.SetActive(false);
                        yourTableNumberText.gameObject.SetActive(true);
                        string arbiterTypeText = "You are ";
                        foreach (var arbiter in tournamentItem.arbiters)
                        {
                            if (arbiter.playerId == PlayerInfo.Instance.playerId)
                            {
                                if (arbiter.arbiterType == 0)
                                {
                                    arbiterTypeText += "the ";
                                }
                                else if (arbiter.arbiterType == 1)
                                {
                                    arbiterTypeText += "a ";
                                }
                                else
                                {
                                    arbiterTypeText += "an ";
                                }
                                arbiterTypeText += MessageDataConstants.ArbiterTypeList[arbiter.arbiterType];
                                break;
                            }
                        }
                        yourTableNumberText.text = arbiterTypeText;
                    }
                    else
                    {
                        youAreNotPartText.SetActive(true);
                    }
                }
                else
                {
                    runningRound.gameObject.SetActive(true);
                    runningRound.text = CurrentCategoryRound > 0 ? "Current Round : " + CurrentCategoryRound : "Trial Round";
                    // Joined players see their table label; others see the not-part message, or
                    // their role if they are an arbiter.
                    NotPartOfLeague = !tournamentItem.joined;
                }
            }
            else
            {
                registerButton.SetActive(true);
            }
        }
        else
        {
            matchesButton.SetActive(true);
        }
    }

    /// <summary>
    /// Write-only; shows the count as plain text.
    /// </summary>
    public int CategoryPlayersCount
    {
        set
        {
            playersJoined.text = "" + value;
        }
    }

    /// <summary>
    /// The typed string isn't forwarded; the callback takes no arguments and the current text is
    /// available through SearchString.
    /// </summary>
    public void OnSearch(string searchString)
    {
        if (searchCallback != null)
        {
            searchCallback();
        }
    }

    public string SearchString
    {
        get
        {
            return searchInput.text;
        }
    }

    public void OnDownloadCurrRoundGamesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Exports only the selected category's current round, using the same stored student list
        // as the full download.
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, CurrentCategoryRound, playingStudents);
    }

    public void OnCheatDetectionClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowTournamentCheatDetectionPopup();
    }

    public void OnResultExportClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (exportResultsCallback != null)
        {
            exportResultsCallback();
        }
    }

    public void OnArbiterCallClick()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.OpenArbiterCallStatusPopup();
    }

    /// <summary>
    /// The count is written even when it is zero, but the badge is shown only for positive counts.
    /// </summary>
    public void UpdateArbiterCallIconNotification(int totalCalls)
    {
        arbiterCallNotifText.text = "" + totalCalls;
        arbiterCallNotifIcon.SetActive(totalCalls > 0);
    }

    /// <summary>
    /// Sends isPause true when the pause icon is showing, which follows from
    /// PauseArenaTournamentView last being set to false; the icons themselves are not changed here.
    /// SelectedCategory must already be set by SetCurrentCategory.
    /// </summary>
    public void pausePlayerQueuing()
    {
        var myGamesRequest = new PauseMyGamesRequest
        {
            tID = tournamentItem.tID,
            isPause = pauseIcon.activeSelf,
            categoryId = SelectedCategory.categoryID
        };
        MessageHandler.Instance.SendMessage(myGamesRequest, true);
    }
}
