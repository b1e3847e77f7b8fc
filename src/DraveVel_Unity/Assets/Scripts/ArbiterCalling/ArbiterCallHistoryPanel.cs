/*
 * Shows one entry of an arbiter-call history list inside a dynamic scroll view.
 * ArbiterCallHistoryPanelData.SetData turns a call-history message, the two player views,
 * tournament info, the arbiter list and the predefined messages into ready-made strings and times.
 * UpdateScrollObject writes those values into a row's texts, timers and result icons, and
 * IncludeInFilter tests the same values against a search. SetData must run before either of the
 * other two, because both read callHistory, tournamentInfo and the stored player views.
 */
using dynamicscroll;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArbiterCallHistoryPanel : DynamicScrollObject<ArbiterCallHistoryPanelData>
{
    [SerializeField]
    private TextMeshProUGUI playerNameText = null;
    [SerializeField]
    private TextMeshProUGUI playerNameTextShadow = null;
    [SerializeField]
    private TextMeshProUGUI moveNoText = null;
    [SerializeField]
    private TextMeshProUGUI moveNoTextShadow = null;
    [SerializeField]
    private Timer whiteTimer = null;
    [SerializeField]
    private Image whiteTimeChangeHolder = null;
    [SerializeField]
    private TextMeshProUGUI whiteTimeChangeValue = null;
    [SerializeField]
    private TextMeshProUGUI whiteTimeChangeValueShadow = null;
    [SerializeField]
    private Timer blackTimer = null;
    [SerializeField]
    private Image blackTimeChangeHolder = null;
    [SerializeField]
    private TextMeshProUGUI blackTimeChangeValue = null;
    [SerializeField]
    private TextMeshProUGUI blackTimeChangeValueShadow = null;

    [SerializeField]
    private GameObject resultPanel;
    [SerializeField]
    private TextMeshProUGUI winText;
    [SerializeField]
    private GameObject trophyIcon;
    [SerializeField]
    private GameObject drawHalfIcon;
    [SerializeField]
    private GameObject drawOneIcon;

    [SerializeField]
    private TextMeshProUGUI attendedArbitersText = null;
    [SerializeField]
    private TextMeshProUGUI conclusionText = null;

    /// <summary>
    /// The scroll view reuses row objects, so this sets texts, timers, icons and badges again for
    /// each data item it is given.
    /// </summary>
    public override void UpdateScrollObject(ArbiterCallHistoryPanelData data, int index)
    {
        base.UpdateScrollObject(data, index);
        gameObject.SetActive(true);

        // The shadow and the main label get the same string through a chained assignment. For
        // example, index 3 and a caller named White give "3. White".
        playerNameTextShadow.text = playerNameText.text = data.Index.ToString() + ". " + data.CallingPersonName;
        moveNoTextShadow.text = moveNoText.text = "Move No. : " + data.MoveNo.ToString();

        whiteTimer.SetTime(data.WhiteTime, true);
        blackTimer.SetTime(data.BlackTime, true);

        // A negative winType means the call ended without a result. In that case the result panel
        // is hidden and the time adjustments are shown. Otherwise the result panel is shown and
        // both time badges are hidden by passing 0.
        if (data.callHistory.winType < 0)
        {
            resultPanel.SetActive(false);

            setTimeValueChangeText(whiteTimeChangeHolder, whiteTimeChangeValue, whiteTimeChangeValueShadow, data.callHistory.whiteTimeChangeInSecs);
            setTimeValueChangeText(blackTimeChangeHolder, blackTimeChangeValue, blackTimeChangeValueShadow, data.callHistory.blackTimeChangeInSecs);
        }
        else
        {
            resultPanel.SetActive(true);

            setTimeValueChangeText(whiteTimeChangeHolder, whiteTimeChangeValue, whiteTimeChangeValueShadow, 0);
            setTimeValueChangeText(blackTimeChangeHolder, blackTimeChangeValue, blackTimeChangeValueShadow, 0);

            // A winType of 0 shows no score text and no trophy. A resultScoreType of 0 shows the
            // half icon, and any other value shows the one icon.
            if (data.callHistory.winType == 0)
            {
                winText.text = "";

                trophyIcon.SetActive(false);
                drawOneIcon.SetActive(data.tournamentInfo.resultScoreType != 0);
                drawHalfIcon.SetActive(data.tournamentInfo.resultScoreType == 0);
            }
            else
            {
                trophyIcon.SetActive(true);
                drawOneIcon.SetActive(false);
                drawHalfIcon.SetActive(false);

                // A winType of 1 moves the score text right and the trophy left, giving a score of
                // "1 - 0", "2 - 0" or "3 - 0" for resultScoreType 0, 1 or anything else. Any other
                // positive winType mirrors the positions and the score.
                if (data.callHistory.winType == 1)
                {
                    ViewUtils.SetXPos(winText.transform, 20);
                    ViewUtils.SetXPos(trophyIcon.transform, -60);

                    winText.text = data.tournamentInfo.resultScoreType == 0 ? "1  -  0" : data.tournamentInfo.resultScoreType == 1 ? "2  -  0" : "3  -  0";
                }
                else
                {
                    ViewUtils.SetXPos(winText.transform, -20);
                    ViewUtils.SetXPos(trophyIcon.transform, 60);

                    winText.text = data.tournamentInfo.resultScoreType == 0 ? "0  -  1" : data.tournamentInfo.resultScoreType == 1 ? "0  -  2" : "0  -  3";
                }
            }
        }

        attendedArbitersText.text = "Arbiter(s) : " + data.AttendedArbiters;

        // A cancelled call shows only the conclusion. With a question the text becomes "Problem :
        // q", a blank line, then "Conclusion : c". With an empty question it becomes "Message :
        // c".
        conclusionText.text =
            (data.IsCallCancelled ? "" :
            (data.CallQuestion.Length > 0 ? "Problem : " + data.CallQuestion + "\n\nConclusion : " : "Message : "))
            + data.Conclusion;
    }

    /// <summary>
    /// Zero hides the badge and clears its text. Otherwise the absolute value is split into minutes
    /// and seconds, a sign is added, and the badge and shadow are tinted green for positive or red
    /// for negative. The main text colour is left unchanged.
    /// </summary>
    private void setTimeValueChangeText(Image valueHolder, TextMeshProUGUI timeValueChangeText, TextMeshProUGUI timeValueChangeTextShadow, int changeValue)
    {
        if (changeValue == 0)
        {
            valueHolder.gameObject.SetActive(false);
            timeValueChangeTextShadow.text = timeValueChangeText.text = "";
            return;
        }

        valueHolder.gameObject.SetActive(true);

        int changeMins = Mathf.Abs(changeValue) / 60;
        int changeSecs = Mathf.Abs(changeValue) % 60;
        // Values under ten minutes get a leading space. For example, 75 gives " 1:15m", 600 gives
        // "10:00m" and 45 gives " 45s". The sign is added in front of the result.
        string finalValue = (changeMins > 9 ? "" : " ") + (changeMins > 0 ? changeMins.ToString() + ":" + changeSecs.ToString("00") + "m" : changeSecs.ToString() + "s");

        if (changeValue > 0)
        {
            timeValueChangeTextShadow.text = timeValueChangeText.text = "+" + finalValue;
            valueHolder.color = new Color(0.15f, 0.67f, 0.15f);
            timeValueChangeTextShadow.color = new Color(0.02f, 0.44f, 0.03f);
        }
        else
        {
            timeValueChangeTextShadow.text = timeValueChangeText.text = "-" + finalValue;
            valueHolder.color = new Color(0.97f, 0.39f, 0.39f);
            timeValueChangeTextShadow.color = new Color(0.58f, 0.12f, 0.21f);
        }
    }
}

/// <summary>
/// Holds one history row's display values. The properties can only be set through SetData.
/// </summary>
public class ArbiterCallHistoryPanelData
{
    public int Index
    {
        get;
        private set;
    }

    public bool IsCallCancelled
    {
        get;
        private set;
    }

    public string CallingPersonName
    {
        get;
        private set;
    } = "";

    public string AttendedArbiters
    {
        get;
        private set;
    } = "";

    public int MoveNo
    {
        get;
        private set;
    }

    public string CallQuestion
    {
        get;
        private set;
    } = "";

    public string Conclusion
    {
        get;
        private set;
    } = "";

    public long WhiteTime
    {
        get;
        private set;
    }

    public long BlackTime
    {
        get;
        private set;
    }

    /// <summary>
    /// These formatted time strings are read only by IncludeInFilter, so search can match the time
    /// text as displayed.
    /// </summary>
    public string WhiteTimeValue
    {
        get;
        private set;
    } = "";

    public string BlackTimeValue
    {
        get;
        private set;
    } = "";

    public Messages.ArbiterCallHistory callHistory
    {
        get;
        private set;
    }

    public Messages.TournamentInfo tournamentInfo
    {
        get;
        private set;
    }

    /// <summary>
    /// The player views are kept so IncludeInFilter can compare the caller's id with each player's
    /// id.
    /// </summary>
    private BasePlayerView whitePlayerView;
    private BasePlayerView blackPlayerView;

    public void SetData(Messages.ArbiterCallHistory callHistory, int index, BasePlayerView whitePlayer, BasePlayerView blackPlayer, Messages.TournamentInfo tournamentInfo, System.Collections.Generic.List<Messages.TournamentArbiter> tournamentArbitersList, Messages.ArbiterCallPredefinedMessages predefinedMessages)
    {
        this.callHistory = callHistory;
        this.whitePlayerView = whitePlayer;
        this.blackPlayerView = blackPlayer;
        this.tournamentInfo = tournamentInfo;

        // A call with no attending arbiter entries is treated as cancelled.
        IsCallCancelled = this.callHistory.attendedArbiterCalls.Count == 0;

        long callingID = this.callHistory.callResponse.callingPerson;
        // The caller id is checked against white, then black. Any other id is labelled "Arbiter".
        CallingPersonName = callingID == whitePlayer.PlayerID ? whitePlayer.PlayerName : (callingID == blackPlayer.PlayerID ? blackPlayer.PlayerName : "Arbiter");

        if (!IsCallCancelled)
        {
            AttendedArbiters = "";
            // Gathers, in tournament-list order, the names of arbiters whose playerId appears in
            // attendedArbiterCalls, separated by ", ".
            foreach (Messages.TournamentArbiter arbiter in tournamentArbitersList)
            {
                if (this.callHistory.attendedArbiterCalls.Contains(arbiter.playerId))
                {
                    AttendedArbiters += arbiter.name + ", ";
                }
            }
            // Removes the trailing ", ". If no arbiter matched, the string stays empty.
            if (AttendedArbiters.Length >= 2)
            {
                AttendedArbiters = AttendedArbiters.Substring(0, AttendedArbiters.Length - 2);
            }
        }
        else
        {
            AttendedArbiters = "NOT Applicable";
        }

        // A callType of 0 on a call that was not cancelled gets a fixed text. A positive callType
        // takes the question from the player message whose index matches. If none matches,
        // CallQuestion is left as it was. Any other case gives an empty question.
        if (this.callHistory.callResponse.callType == 0 && !IsCallCancelled)
        {
            CallQuestion = "Arbiter Joined the Call.";
        }
        else if (this.callHistory.callResponse.callType > 0)
        {
            foreach (Messages.PredefinedArbiterQuestion msg in predefinedMessages.playerMessageList)
            {
                if (this.callHistory.callResponse.callType == msg.index)
                {
                    CallQuestion = msg.question;
                    break;
                }
            }
        }
        else
        {
            CallQuestion = "";
        }

        Index = index;

        Conclusion = IsCallCancelled ? (CallingPersonName + " Cancelled the Call.") : this.callHistory.resolution;
        MoveNo = this.callHistory.callResponse.moveNumber;
        WhiteTime = this.callHistory.callResponse.whiteTimeRemaining;
        BlackTime = this.callHistory.callResponse.blackTimeRemaining;

        WhiteTimeValue = Utilities.GetLeftOverTimeDisplay(WhiteTime, false, false, true);
        BlackTimeValue = Utilities.GetLeftOverTimeDisplay(BlackTime, false, false, true);
    }

    /// <summary>
    /// First the caller must belong to a selected category. A negative id counts as an arbiter, and
    /// the white or black ids count only when their flag is set. Then any field containing
    /// searchString is enough. The fields are lowercased but searchString is used as given, so
    /// letters match only if it is already lower case. An empty string matches every field.
    /// </summary>
    public bool IncludeInFilter(string searchString, bool whitePlayerSelected, bool blackPlayerSelected, bool arbiterSelected)
    {
        long callingID = callHistory.callResponse.callingPerson;
        if ((callingID < 0 && arbiterSelected) || ((callingID == whitePlayerView.PlayerID && whitePlayerSelected) || (callingID == blackPlayerView.PlayerID && blackPlayerSelected)))
        {
            if (AttendedArbiters.ToLower().Contains(searchString) ||
            CallingPersonName.ToLower().Contains(searchString) ||
            CallQuestion.ToLower().Contains(searchString) ||
            Conclusion.ToLower().Contains(searchString) ||
            MoveNo.ToString().Contains(searchString) ||
            WhiteTimeValue.ToLower().Contains(searchString) ||
            BlackTimeValue.ToLower().Contains(searchString) ||
            Index.ToString().Contains(searchString))
            {
                return true;
            }
        }

        return false;
    }
}
