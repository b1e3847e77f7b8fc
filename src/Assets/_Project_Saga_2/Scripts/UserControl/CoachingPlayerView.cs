/*
 * Drives one player tile in a coaching session: it moves the tile between a normal panel and a
 * highlight panel, pulses a raised-hand indicator, and toggles mute and video-off. Highlight and
 * unmute do nothing until SetParentPanel has supplied the panels. Highlight state is not stored as
 * a flag; it is read back from the tile's scale, which highlightPlayer sets to 1.5 and
 * removePlayerHighlight resets to 1. If the board has an ongoing arbiter call, mute and video
 * clicks go through that call; otherwise they go out as coaching messages and are also applied
 * locally through GameTableController.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CoachingPlayerView : BasePlayerView
{
    [SerializeField] private GameObject videoHolder;
    [SerializeField] private GameObject videoOffIcon;
    [SerializeField] private Image raiseHandIcon;
    [SerializeField] private Image glowPanel;

    /// <summary>
    /// Both stay null until SetParentPanel, and ClearPlayer resets them to null, which disables
    /// highlighting and unmuting.
    /// </summary>
    private Transform highlightedParentPanel;
    private Transform nonHighlightedParentPanel;
    /// <summary>
    /// Captured by highlightPlayer and used by removePlayerHighlight to put the tile back in its
    /// original place and order; the position is in the highlight panel's local space.
    /// </summary>
    private Vector2 myInitialPosition;
    private int myInitialSiblingIndex;
    /// <summary>
    /// A looping tween whose playing state also serves as the raised-hand flag (see
    /// IsHandRaisedUser).
    /// </summary>
    private Sequence raiseHandAnimation;

    private void Awake()
    {
        // Only glowPanel is checked, but raiseHandIcon is faded too, so both start invisible until
        // a raised-hand animation runs.
        if(glowPanel != null)
        {
            ViewUtils.SetAlpha(glowPanel, 0);
            ViewUtils.SetAlpha(raiseHandIcon, 0);
        }
    }

    public void SetParentPanel(Transform highlightPanel, Transform nonHighlightPanel)
    {
        highlightedParentPanel = highlightPanel;
        nonHighlightedParentPanel = nonHighlightPanel;
    }

    public override void ProfilePicClicked()
    {
        UnmuteUser(true, true);
    }

    public void UnmuteUser(bool playButtonSound, bool forceRemoveMember)
    {
        // Acts only for the online coach outside coaching history, and only once panels are set.
        if (highlightedParentPanel != null && GameTableController.Instance.AmIOnlineCoach && !GameTableController.Instance.IsCoachingHistory)
        {
            if (playButtonSound)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            if (raiseHandAnimation != null && raiseHandAnimation.IsPlaying())
            {
                // A raised hand is reported as lowered before the unmute is sent.
                GameTableController.Instance.OnRaiseHand(new RaiseHand {coachingID = GameTableController.Instance.CoachingID, raisedHandUser = PlayerID, raiseStatus = false}, false);
            }

            UnmuteUser unmuteUser = new UnmuteUser();
            unmuteUser.coachingID = GameTableController.Instance.CoachingID;
            unmuteUser.selectedPlayerId = PlayerID;
            // Toggles: a highlighted tile sends mute true to send it back, and a normal tile sends
            // false to bring it forward.
            unmuteUser.mute = IsHighlightedPlayer;
            MessageHandler.Instance.SendMessage(unmuteUser);

            // Also applies the same message locally instead of waiting for it to come back.
            if (forceRemoveMember)
            {
                GameTableController.Instance.OnUnmuteUser(unmuteUser);
            }
        }
    }

    public bool IsHighlightedPlayer
    {
        // A highlighted tile has scale 1.5 and a normal one has 1, so 1.5 gives true and 1 gives
        // false; midway through the 0.2 s scale tween, a value such as 1.25 already counts as
        // highlighted.
        get { return transform.localScale.x > 1.1f; }
    }

    public void OnCoachVideoOff(bool videoOff)
    {
        if (videoOffIcon != null)
        {
            videoOffIcon.SetActive(videoOff);
        }
    }

    public override void OnVoiceMuteClick()
    {
        if (ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID) != null)
        {
            AudioObject.Instance.PlayButtonClick();
            muteIcon.SetActive(!muteIcon.activeSelf);
            // The second value is true only if videoHolder exists and is active and the video-off
            // icon is shown.
            sendArbiterMute(videoHolder != null && videoHolder.activeSelf && videoOffIcon.activeSelf);
        }
        else if (GameTableController.Instance.AmIControllingCoach || PlayerID == PlayerInfo.Instance.playerId)
        {
            AudioObject.Instance.PlayButtonClick();

            CoachMute coachMute = new CoachMute();
            coachMute.coachingID = GameTableController.Instance.CoachingID;
            coachMute.coachID = PlayerID;
            // The request is the opposite of the icon: if the mute icon is shown, the message asks
            // to unmute.
            coachMute.mute = !muteIcon.activeSelf;
            MessageHandler.Instance.SendMessage(coachMute);

            GameTableController.Instance.OnCoachMute(coachMute);
        }
    }

    public void OnVideoOffClick()
    {
        if (ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID) != null)
        {
            AudioObject.Instance.PlayButtonClick();
            if (videoOffIcon != null)
            {
                videoOffIcon.SetActive(!videoOffIcon.activeSelf);
                sendArbiterMute(videoOffIcon.activeSelf);
            }
        }
        else if (GameTableController.Instance.AmIControllingCoach || PlayerID == PlayerInfo.Instance.playerId)
        {
            AudioObject.Instance.PlayButtonClick();

            CoachVideoOff coachVideoOff = new CoachVideoOff();
            coachVideoOff.coachingID = GameTableController.Instance.CoachingID;
            coachVideoOff.coachID = PlayerID;
            // Same inversion as for mute: a shown video-off icon requests video back on.
            coachVideoOff.isVideoOff = !videoOffIcon.activeSelf;
            MessageHandler.Instance.SendMessage(coachVideoOff);

            GameTableController.Instance.OnCoachVideoOff(coachVideoOff);
        }
    }
    
    public bool IsHandRaisedUser
    {
        get { return raiseHandAnimation != null && raiseHandAnimation.IsPlaying(); }
    }

    public void StartRaiseHandAnimation(bool raiseHand)
    {
        if(raiseHand)
        {
            startRaiseHandAnimation();
        }
        else
        {
            killRaiseHandAnimation();
        }
    }

    private void startRaiseHandAnimation()
    {
        killRaiseHandAnimation();
        // Brings the tile to the first sibling position in its current parent.
        transform.SetAsFirstSibling();
        ViewUtils.SetAlpha(glowPanel, 0);
        ViewUtils.SetAlpha(raiseHandIcon, 1);
        // The icon starts at 1.5 and shrinks to 1 while the glow fades in over 0.5 s; with
        // infinite Yoyo loops this reverses each half-second, giving a pulse.
        raiseHandIcon.transform.localScale = new Vector3(1.5f, 1.5f);
        raiseHandAnimation = DOTween.Sequence();
        raiseHandAnimation.Join(raiseHandIcon.transform.DOScale(1f, 0.5f));
        raiseHandAnimation.Join(glowPanel.DOFade(1, 0.5f));
        raiseHandAnimation.SetEase(Ease.Linear);
        raiseHandAnimation.SetLoops(-1, LoopType.Yoyo);
        // Whenever the sequence is killed, the glow and icon are hidden again.
        raiseHandAnimation.OnKill(() =>
        {
            ViewUtils.SetAlpha(glowPanel, 0);
            ViewUtils.SetAlpha(raiseHandIcon, 0);
        });
    }

    private void killRaiseHandAnimation()
    {
        // Only a playing sequence is killed, so one that is not playing keeps its OnKill cleanup
        // pending.
        if (raiseHandAnimation != null && raiseHandAnimation.IsPlaying())
        {
            raiseHandAnimation.Kill();
        }
    }

    public void OnHighlightPlayer(bool highlight, bool animate, CommonUtils.GenericCallback onHighlighComplete)
    {
        if(!highlight)
        {
            removePlayerHighlight(animate, onHighlighComplete);
        }
        else
        {
            highlightPlayer(animate, onHighlighComplete);
        }
    }

    private void highlightPlayer(bool animate, CommonUtils.GenericCallback onHighlighComplete)
    {
        if (highlightedParentPanel != null)
        {
            killRaiseHandAnimation();
            // Highlighting clears the raised hand and unmutes the player.
            MutePlayer(false);

            // The world position is converted into the highlight panel's space before reparenting
            // with worldPositionStays false; setting localPosition then keeps the tile on screen
            // where it was before it travels to the panel centre.
            myInitialPosition = highlightedParentPanel.InverseTransformPoint(transform.position);
            myInitialSiblingIndex = transform.GetSiblingIndex();
            transform.SetParent(highlightedParentPanel, false);
            transform.SetAsLastSibling();
            transform.localPosition = myInitialPosition;

            if (animate)
            {
                transform.DOScale(1.5f, 0.2f);
                // The callback waits for the move, which runs alongside the 0.2 s scale-up.
                transform.DOLocalMove(Vector3.zero, 0.2f).OnComplete(() =>
                {
                    if (onHighlighComplete != null)
                        onHighlighComplete();
                });
            }
            else
            {
                transform.localScale = new Vector3(1.5f, 1.5f);
                ViewUtils.SetPosition(transform, Vector3.zero);
                if (onHighlighComplete != null)
                    onHighlighComplete();
            }
        }
    }

    private void removePlayerHighlight(bool animate, CommonUtils.GenericCallback onHighlighComplete)
    {
		// The tile returns to the table-wide mute-all setting rather than a fixed state.
		MutePlayer(GameTableController.Instance.MuteAllUsers);
		killRaiseHandAnimation();
        if (animate)
        {
            // myInitialPosition is in the highlight panel's space, so the tile moves back while
            // still parented there; the reparent and order restore happen only after the scale
            // tween finishes.
            transform.DOLocalMove(myInitialPosition, 0.2f);
            transform.DOScale(1, 0.2f).OnComplete(() =>
            {
                transform.SetParent(nonHighlightedParentPanel, false);
                transform.SetSiblingIndex(myInitialSiblingIndex);
                if (onHighlighComplete != null)
                    onHighlighComplete();
            });
        }
        else
        {
            transform.localScale = Vector3.one;
            transform.SetParent(nonHighlightedParentPanel, false);
            transform.SetSiblingIndex(myInitialSiblingIndex);
            if (onHighlighComplete != null)
                onHighlighComplete();
        }
    }

	/// <summary>
	/// Hides the live, video and volume parts of the tile; each one is skipped if it is not
	/// assigned.
	/// </summary>
	public void OnCompletedCoachingSession()
	{
        if(liveHolder != null)
        {
            liveHolder.SetActive(false);
		}
		if (videoHolder != null)
		{
			videoHolder.SetActive(false);
		}
        if(volumeHolder != null)
        {
            volumeHolder.SetActive(false);
        }
	}

    public override void ClearPlayer()
    {
        base.ClearPlayer();
        if(videoOffIcon != null)
        {
            videoOffIcon.SetActive(false);
        }
        // A reused tile cannot highlight or unmute until SetParentPanel is called again.
        highlightedParentPanel = null;
        nonHighlightedParentPanel = null;
		killRaiseHandAnimation();
    }
}
