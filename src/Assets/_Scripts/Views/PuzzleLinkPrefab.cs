/*
 * Renders one puzzle link row in a dynamic scroll list and drives its look from the link's status.
 * onUpdateItem funnels each visible row into setPuzzleLink, which fills and stacks the texts,
 * starts the expiry and elapsed timers, and picks the button label. It also registers an expiry
 * callback that marks the puzzle as in discussion, stores it and re-renders the row. ShrinkMe and
 * ExpandMe tween the inner panel's scale, and while isAnimating is set, Update resizes the row to
 * follow that scale so neighbouring rows move with it. OnButtonClick sends a solve or discuss
 * request depending on status.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mosframe;
using DG.Tweening;
using CommonLib;

/// <summary>
/// This is the prefab used to render puzzle link in puzzle popup UI. 
/// This implements IDynamicScrollViewItem so that only visible prefabs are rendered even if the list is long. 
/// </summary>

public class PuzzleLinkPrefab : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField]
    private Text puzzleNumberText;
    [SerializeField]
    private Text difficultyText;
    [SerializeField]
    private Text toPlayText;
    [SerializeField]
    private Text result1Text;
    [SerializeField]
    private Text result2Text;
    [SerializeField]
    private Text movesText;
    [SerializeField]
    private Text participantsCountText;
    [SerializeField]
    private Text expiresInText;
    [SerializeField]
    private CountDownTimer expiryTimeText;
    [SerializeField]
    private Button solveButton;
    [SerializeField]
    private Text solveButtonText;
    [SerializeField]
    private CountDownTimer timeElapsed;
    [SerializeField]
    private Text postedOnText;
    [SerializeField]
    private GameObject innerPanel;
    [SerializeField]
    private Image academyIcon;
    [SerializeField]
    private Image globalIcon;
    [SerializeField]
    private Image academyBG;
    [SerializeField]
    private Image globalBG;
    [SerializeField]
    private Transform profilesHolder;

    /// <summary>
    /// Full row size captured on each render; Update and ExpandMe restore the row to it.
    /// </summary>
    private Vector2 panelSize;
    /// <summary>
    /// Created on the first render only and reused when the row is recycled for other links.
    /// </summary>
    private PlayerViewNonGame puzzleOwner;
    private Messages.PuzzleLink puzzleLinkMessage;
    /// <summary>
    /// True while a scale tween runs; Update resizes the row only in this state.
    /// </summary>
    private bool isAnimating = false;

    /// <summary>
    /// Y positions for up to four stacked text lines; difficulty always takes the first.
    /// </summary>
    private readonly int[] TEXT_POS_4 = new int[] { 50, 5, -25, -55 };
    
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {

        // The cast throws if the scroll view was filled with any other data type.
        PuzzleLinkPrefabData singleData = (PuzzleLinkPrefabData)data;

        /** getting the puzzle link message set to the scroll view. */
        setPuzzleLink(singleData.puzzleLink, isAnimating);
    }

    private void setPuzzleLink(Messages.PuzzleLink puzzleLinkMessage, bool animateShrink)
    {
        this.puzzleLinkMessage = puzzleLinkMessage;
        panelSize = ((RectTransform)transform).sizeDelta;

        puzzleNumberText.text = "Puzzle : " + this.puzzleLinkMessage.puzzle.puzzleId.ToString();
        result2Text.gameObject.SetActive(false);

        int textOffset = 0;

        ViewUtils.SetYPos(difficultyText.transform, TEXT_POS_4[textOffset++]);

        // Without a move count, slot 1 is skipped, so to-play and result sit at -25 and -55. With
        // moves they sit at 5 and -25, and the moves line takes -55.
        bool showMovesText = this.puzzleLinkMessage.puzzle.moveCount > 0;
        if (!showMovesText)
        {
            textOffset++;
            movesText.gameObject.SetActive(false);
        }

        ViewUtils.SetYPos(toPlayText.transform, TEXT_POS_4[textOffset++]);
        ViewUtils.SetYPos(result1Text.transform, TEXT_POS_4[textOffset++]);
        if (showMovesText)
        {
            ViewUtils.SetYPos(movesText.transform, TEXT_POS_4[textOffset]);
            movesText.gameObject.SetActive(true);    
            movesText.text = "in " + this.puzzleLinkMessage.puzzle.moveCount.ToString() + " Moves";
        }

        Messages.ABFeatures featuresMessage = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();
        // Difficulty and result are 1-based indexes into lists from a stored socket message, so a
        // value of 1 picks the first entry.
        difficultyText.text = featuresMessage.puzzleDifficultyLevel[this.puzzleLinkMessage.puzzle.difficulty - 1];
        toPlayText.text = (this.puzzleLinkMessage.puzzle.isWhiteToPlay ? "White" : "Black") + " to Play";
        result1Text.text = "and " + featuresMessage.puzzleResult[this.puzzleLinkMessage.puzzle.result - 1];
        // Ticks divided by 10000 gives milliseconds. The countdown is the server expiry minus the
        // time since the list arrived: for example, 60000 expiry with 15000 elapsed leaves 45000.
        long elapsedTime = (System.DateTime.Now.Subtract(GameData.Instance.PuzzleReceivedTime)).Ticks / 10000;
        expiryTimeText.CountdownTimeInMilli = this.puzzleLinkMessage.expiryTime - elapsedTime;
        expiryTimeText.StartCountdown();

        ViewUtils.SetYPos(solveButtonText.transform, 1.5f);
        timeElapsed.gameObject.SetActive(false);
        
        bool isValid = true;
        var postedPrefix = "Solving ";
        int buttonPos = 10;
        int countPos = 65;
        // When true, the expiry countdown is shown; when false, the posting date replaces it.
        bool altered = true;

        switch ((Messages.MessageDataConstants.PuzzleStatus)this.puzzleLinkMessage.status)
        {
            case Messages.MessageDataConstants.PuzzleStatus.Open:
                solveButtonText.text = "Solve";
                break;
            case Messages.MessageDataConstants.PuzzleStatus.Solving:
                solveButtonText.text = "Continue";
                // The count-up resumes from the server's elapsed time plus local time since
                // receipt and ends at elapsed plus expiry.
                timeElapsed.CountUpTimeInMilli = this.puzzleLinkMessage.timeElapsed + elapsedTime;
                timeElapsed.CountUpEndTime = this.puzzleLinkMessage.timeElapsed + this.puzzleLinkMessage.expiryTime;
                timeElapsed.StartCountdown();

                // Raises the label to make room for the elapsed timer beneath it.
                ViewUtils.SetYPos(solveButtonText.transform, 17);
                timeElapsed.gameObject.SetActive(true);
                break;
            case Messages.MessageDataConstants.PuzzleStatus.Solved:
                solveButtonText.text = "Discuss";
                altered = false;
                break;
            case Messages.MessageDataConstants.PuzzleStatus.Discussion:
                solveButtonText.text = "Discuss";
                postedPrefix = "Solved ";
                isValid = false;
                altered = false;
                break;
        }

        // Rows already in Discussion register no expiry callback, so a re-render after expiry does
        // not trigger again.
        if (isValid)
        {
            /** setting up callback for the expiry time. */
            expiryTimeText.SetCallback(new CommonUtils.GenericCallback(() =>
            {
                // Re-checks the status because the message may have moved on before the timer
                // fires; it then saves the puzzle and redraws through the Discussion branch.
                if (this.puzzleLinkMessage.status < (int)Messages.MessageDataConstants.PuzzleStatus.Discussion)
                {
                    /** setting the status of this puzzle as completed, after the expiry time of this puzzle. */
                    this.puzzleLinkMessage.status = (int)Messages.MessageDataConstants.PuzzleStatus.Discussion;
                    SQLConnection.Instance.InsertCompletedPuzzle(this.puzzleLinkMessage);
                    
                    /** Reload the puzzle link object. */
                    setPuzzleLink(this.puzzleLinkMessage, true);
                }
            }));
        }

        if (puzzleOwner == null)
        {
            puzzleOwner = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(profilesHolder);
        }

        participantsCountText.text = postedPrefix + puzzleLinkMessage.solvingParticipants.ToString() + "/" + puzzleLinkMessage.totalParticipants.ToString();
        puzzleOwner.SetPlayerData(this.puzzleLinkMessage.puzzle.owner);
        ViewUtils.SetWidth(puzzleOwner.transform, 200);

        postedOnText.text = Utilities.GetDateFormat(this.puzzleLinkMessage.createdDate);

        postedOnText.gameObject.SetActive(!altered);
        expiresInText.gameObject.SetActive(altered);
        expiryTimeText.gameObject.SetActive(altered);
        ViewUtils.SetYPos(solveButton.transform, buttonPos);
        ViewUtils.SetYPos(participantsCountText.transform, countPos);
    }

    public bool isAcademicPuzzle
    {
        get
        {
            // A puzzle counts as academic when its institution id is positive; with no link set,
            // it is false.
            return puzzleLinkMessage != null && puzzleLinkMessage.puzzle.institutionId > 0;
        }
    }

    public long PuzzleID
    {
        get
        {
            // Returns 0 before any link has been set.
            return puzzleLinkMessage == null ? 0 : puzzleLinkMessage.puzzle.puzzleId;
        }
    }

    public void ShrinkMe(bool animate)
    {
        // The row is deactivated only when the 0.3 s tween completes, while Update shrinks the row
        // height along with the scale.
        if (animate)
        {
            isAnimating = true;
            innerPanel.transform.DOScale(0, 0.3f).OnComplete(() => {
                isAnimating = false;
                gameObject.SetActive(false);
            });
        }
        else
        {
            isAnimating = false;
            gameObject.SetActive(false);
        }
    }

    public void ExpandMe(bool animate)
    {
        // There is nothing to show before a link has been rendered.
        if (puzzleLinkMessage == null)
        {
            return;
        }

        // The animated path starts from a zero-size row and a zero-scale panel; Update then grows
        // the row as the scale rises.
        if (animate)
        {
            isAnimating = true;
            ((RectTransform)transform).sizeDelta = new Vector2(0, 0);
            innerPanel.transform.localScale = new Vector3(0, 0);
            innerPanel.transform.DOScale(1, 0.3f).OnComplete(() => {
                isAnimating = false;
            });
        }
        else
        {
            isAnimating = false;
            ((RectTransform)transform).sizeDelta = panelSize;
            innerPanel.transform.localScale = new Vector3(1, 1);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        if (isAnimating)
        {
            Vector3 scale = innerPanel.transform.localScale;
            // Above 0.99 the row snaps to full size and stops tracking. During a shrink the scale
            // stays below this, so the row follows it down until the tween's completion clears the
            // flag.
            if (scale.x > 0.99)
            {
                isAnimating = false;
                ((RectTransform)transform).sizeDelta = panelSize;
            }
            else
            {
                ((RectTransform)transform).sizeDelta = new Vector2(scale.x * panelSize.x, scale.y * panelSize.y);
            }
        }
    }

    public void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // Statuses below Solved request a solve and log the click; those from Solved up to
        // Discussion open the discussion; any higher value does nothing.
        if (puzzleLinkMessage.status < (int)Messages.MessageDataConstants.PuzzleStatus.Solved)
        {
            Messages.SolvePuzzleRequest message = new Messages.SolvePuzzleRequest();
            message.puzzleId = PuzzleID;
            Messages.MessageHandler.Instance.SendMessage(message, true);
            TrackingUtility.Instance.LogEvent("ClickedSolvePuzzle", "PuzzlePopup", PuzzleID.ToString() + "_" + puzzleLinkMessage.solvingParticipants.ToString(), puzzleLinkMessage.totalParticipants);
        }
        else if (this.puzzleLinkMessage.status <= (int)Messages.MessageDataConstants.PuzzleStatus.Discussion)
        {
            BaseController.Instance.SendPuzzleDiscussRequest(PuzzleID);
        }
    }
}
