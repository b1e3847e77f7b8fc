/*
 * Shows one player's name, rating, profile picture, volume and live indicators in a slot, and
 * turns clicks on the slot into profile requests or tournament arbiter mute actions. SetPlayerData
 * fills the view from a BasePlayer or a TournamentPlayer. ClearPlayer returns the optional widgets
 * to an empty, unmuted, not-live state. SetVideoCall attaches the layer that SetVolume forwards
 * to, and it decides whether the volume controls show.
 */
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasePlayerView : MonoBehaviour
{
    [SerializeField]
    protected Image profilePic;

    [SerializeField]
    protected Text playerName;

    [SerializeField]
    protected TextMeshProUGUI playerNameMeshPro;

    [SerializeField]
    protected Text playerRating;

    [SerializeField]
    protected Text ratingChangeText;

    [SerializeField]
    protected RectTransform videoParent;

    [SerializeField]
    protected GameObject volumeHolder;

    [SerializeField]
    protected GameObject halfVolumeIcon;

    [SerializeField]
    protected GameObject fullVolumeIcon;

    [SerializeField]
    protected GameObject muteIcon;

    [SerializeField]
    protected GameObject liveHolder;

    [SerializeField]
    protected GameObject liveIcon;

    /// <summary>
    /// Null means the slot is empty; PlayerID, PlayerName and IsCoach then return 0, an empty
    /// string and false.
    /// </summary>
    protected BasePlayer playerData;

    /// <summary>
    /// A value above zero makes a profile click open the tournament profile. ClearPlayer leaves
    /// this value unchanged.
    /// </summary>
    protected long tournamentID;

    public bool AlwaysShowVolumeHolder { get; set; }

    protected BaseVideoCallLayer videoCallLayer;

    public CommonUtils.GenericCallbackWithData SelectCallback { get; set; }

    /// <summary>
    /// Resets the widgets only when SetPlayerData has not already run before Awake, so data
    /// assigned early is not wiped.
    /// </summary>
    void Awake() {
        if (playerData == null) {
            ClearPlayer();
        }
    }

    public virtual void SetPlayerData(BasePlayer player, string ratingChange = "", bool showRating = true, bool isBigProfile = false) {
        // Clearing first removes icons, live state and the volume holder left by a previous
        // player; the name goes to the legacy Text when assigned, otherwise to the TextMeshPro
        // label.
        ClearPlayer();
        playerData = player;
        if (playerName != null) {
            playerName.text = playerData.name;
        }
        else if (playerNameMeshPro != null) {
            playerNameMeshPro.text = playerData.name;
        }
        if (playerRating != null) {
            playerRating.text = showRating ? playerData.rating.ToString() ?? "" : "";
        }
        if (ratingChangeText != null) {
            ratingChangeText.text = ratingChange;
        }
        ImageHandler.Instance.DownloadProfilePic(playerData.playerId, playerData.fbId, playerData.profilePicType, profilePic, isBigProfile);
    }

    /// <summary>
    /// Unlike the other overload, this one skips ClearPlayer and writes playerName without a null
    /// check. In an individual tournament, standing 3 puts "3." before the name; team tournaments
    /// show the name alone, and the rating field shows points.
    /// </summary>
    public void SetPlayerData(TournamentPlayer player,long tournamentID,bool isTeamTournament) {
        this.playerData = player;
        this.tournamentID = tournamentID;
        this.playerName.text = (isTeamTournament ? "":player.currentStanding.ToString()+".") + this.playerData.name;
        if (playerRating != null) {
            playerRating.text = player.points.ToString() ?? "";
        }
        ImageHandler.Instance.DownloadProfilePic(playerData.playerId,playerData.fbId,playerData.profilePicType,profilePic,false);
    }

    public void ResetProfileWidth(int maxWidth = 650) {
        // The width is the picture width plus the name's preferred width plus 30, capped at
        // maxWidth. For example, 100 + 400 + 30 stays 530, while 100 + 600 + 30 = 730 is cut to
        // 650.
        float width = profilePic.rectTransform.rect.width + playerName.preferredWidth + 30;
        if (width > maxWidth) {
            width = maxWidth;
        }
        transform.SetWidth(width);
    }

    public long PlayerID {
        get {
            return playerData == null ? 0 : playerData.playerId;
        }
    }

    public string PlayerName {
        get {
            return playerData == null ? "" : playerData.name;
        }
    }

    public bool IsCoach => playerData == null ? false : playerData.isCoach;

    /// <summary>
    /// Above 0.9 shows the full icon and anything else the half icon; below 0.05 the mute icon also
    /// shows, so 0.02 shows half and mute together. The volume reaches the video layer only when
    /// fullVolumeIcon is assigned and a layer was set.
    /// </summary>
    public void SetVolume(float volume) {
        if (fullVolumeIcon != null) {
            fullVolumeIcon.SetActive(volume > 0.9f);
            halfVolumeIcon.SetActive(!fullVolumeIcon.activeSelf);
            muteIcon.SetActive(volume < 0.05f);
            if (videoCallLayer != null) {
                videoCallLayer.SetVolume(volume, this);
            }
        }
    }

    /// <summary>
    /// Changes the icons only and sends nothing to the video layer.
    /// </summary>
    public virtual void MutePlayer(bool mute) {
        if (fullVolumeIcon != null) {
            fullVolumeIcon.SetActive(!mute);
            halfVolumeIcon.SetActive(mute);
            muteIcon.SetActive(mute);
        }
    }

    public virtual void ClearPlayer() {
        playerData = null;
        if (playerName != null) {
            playerName.text = "";
        }
        if (playerNameMeshPro != null) {
            playerNameMeshPro.text = "";
        }
        if (profilePic != null) {
            profilePic.sprite = CommonSprites.Instance.SingleProfilePic;
        }
        if (playerRating != null) {
            playerRating.text = "";
        }
        if (volumeHolder != null) {
            volumeHolder.SetActive(false);
        }
        if (fullVolumeIcon != null) {
            fullVolumeIcon.SetActive(true);
            halfVolumeIcon.SetActive(false);
            muteIcon.SetActive(false);
        }
        IsLive = false;
    }

    /// <summary>
    /// A SelectCallback, when set, takes the click instead of any profile request. On a tournament
    /// game table, the controller's tournament ID replaces the stored one first.
    /// </summary>
    public virtual void ProfilePicClicked() {
        if (playerData != null) {
            AudioObject.Instance.PlayButtonClick();
            if (SelectCallback == null) {
                if ((BaseController.Instance is GameTableController && GameTableController.Instance.IsTournament)) {
                    tournamentID = GameTableController.Instance.TournamentID;
                }
                if(tournamentID > 0) {
                    BaseController.Instance.SendTournamentProfileRequest(playerData.playerId, tournamentID);
                    return;
                }
                BaseController.Instance.SendViewProfileRequest(playerData.playerId);
            }
            else {
                SelectCallback(playerData.playerId);
            }
        }
    }

    public void SetVideoCall(BaseVideoCallLayer callLayer) {
        videoCallLayer = callLayer;
        // Shown when forced, in online coaching, or in a video-call tournament for every slot
        // except the local player's own.
        bool showVolumeHolder = AlwaysShowVolumeHolder || ((BaseController.Instance is GameTableController)
                && (GameTableController.Instance.IsOnlineCoaching
                || (GameTableController.Instance.IsVideoCallTournament && PlayerID != PlayerInfo.Instance.playerId)));
        if (volumeHolder != null) {
            volumeHolder.gameObject.SetActive(showVolumeHolder);
        }
    }

    public virtual void OnVoiceMuteClick() {
        // A tournament retries this handler every 0.1 seconds until the item at index 0 is loaded.
        TournamentItem item = GameTableController.Instance.GetTournamentItem(0);
        if (GameTableController.Instance.IsTournament && item == null) {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                OnVoiceMuteClick();
            });
            return;
        }
        OnGoingArbiterCall arbiterCall = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
        // The controlling arbiter toggles the icon before sending, because sendArbiterMute reads
        // the icon state as the mute flag.
        if (arbiterCall != null && arbiterCall.controllingArbiter == PlayerInfo.Instance.playerId) {
            AudioObject.Instance.PlayButtonClick();
            muteIcon.SetActive(!muteIcon.activeSelf);
            sendArbiterMute(false);
            return;
        }
        // With no ongoing call, a tournament arbiter mutes or unmutes once the predefined messages
        // arrive. A mute resets its icon after playerMuteTime seconds, and that timed reset
        // changes only the icon.
        if (arbiterCall == null && Utilities.IsTournamentArbiter(item)) {
            AudioObject.Instance.PlayButtonClick();
            BaseController.Instance.RequestArbiterCallPredefinedMessages((ArbiterCallPredefinedMessages predefinedMessages) => {
                if (muteIcon.activeSelf) {
                    muteIcon.SetActive(false);
                }
                else {
                    muteIcon.SetActive(true);
                    Scene0Controller.Instance.CallAfterDelay(predefinedMessages.playerMuteTime, () => {
                        muteIcon.SetActive(false);
                    });
                }
                Messages.MessageHandler.Instance.SendMessage(new MuteTournamentPlayer() { tID = GameTableController.Instance.TournamentID, mutePlayer = PlayerID, timeInSecs = predefinedMessages.playerMuteTime, isMute = muteIcon.activeSelf });
            });
            return;
        }

        if (!GameTableController.Instance.IsSpectator) {
            ProfilePicClicked();
        }
    }

    /// <summary>
    /// Builds the message from the ongoing call's response, with this slot's PlayerID as arbiterID,
    /// then sends it and applies it locally; nothing happens without an ongoing call.
    /// </summary>
    protected void sendArbiterMute(bool isVideoOff) {
        OnGoingArbiterCall call = ArbiterCallData.Instance.GetOnGoingCall(GameTableController.Instance.BoardID);
        if (call != null) {
            ArbiterMute arbiterMute = new ArbiterMute() { tID = call.callResponse.tID, callID = call.callResponse.callID, boardId = call.callResponse.boardId, isMute = muteIcon.activeSelf, isVideoOff = isVideoOff, arbiterID = PlayerID };
            MessageHandler.Instance.SendMessage(arbiterMute);
            GameTableController.Instance.OnArbiterMute(arbiterMute);
        }
    }

    public RectTransform VideoHolder {
        get { return videoParent; }
    }

    public Vector2 VideoHolderSize {
        get { return videoParent.rect.size; }
        // The setter writes sizeDelta, which equals the rect size only when the anchors coincide.
        set { videoParent.sizeDelta = value; }
    }

    public Vector2 VideoHolderPosition {
        get { return (Vector2)videoParent.localPosition; }
    }

    public bool StretchVideo { get; set; }

    public bool IsLive {
        get {
            // Reports live when no live icon is assigned; setting the value then has no effect.
            return liveIcon == null ? true : liveIcon.activeSelf;
        }
        set {
            if (liveIcon != null) {
                liveIcon.SetActive(value);
            }
        }
    }
}
