/*
 * Settings popup that creates three on/off switches at runtime under the sound, vibration and
 * notification rows. It loads their saved states from local storage and writes changes back
 * through change callbacks. A sound change also updates the audio object, and a notification
 * change is sent to the server as a user preference. The other buttons close the popup and open
 * support or the player's own profile, or show a logout confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : BasePopup
{   
    [SerializeField]
    private GameObject sound;
    [SerializeField]
    private GameObject vibration;
    [SerializeField]
    private GameObject notification;
    [SerializeField]
    private Transform subscriptionHolder;
    [SerializeField]
    private Text appVersionText;
    private OnOffSwitch soundonoff;
    private OnOffSwitch vibrationonoff;
    private OnOffSwitch notificationonoff;

    /// <summary>
    /// The vibration row is hidden, but its switch is still created and wired below.
    /// </summary>
    void Start()
    {        
        vibration.SetActive(false);
        popupSize.y = 450;
        updateView(); 
        soundonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(sound.transform);
        vibrationonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(vibration.transform);
        notificationonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(notification.transform);
        // All three switches are placed at x = 150 inside their rows.
        int xPos = 150;
        ViewUtils.SetXPos(soundonoff.transform, xPos);
        ViewUtils.SetXPos(vibrationonoff.transform, xPos);
        ViewUtils.SetXPos(notificationonoff.transform, xPos);

        // The storage keys here must match those written in the change callbacks.
        soundonoff.SetState(CommonLib.LocalStorageUtils.getBooleanValue("sound on/off"), false);
        vibrationonoff.SetState(CommonLib.LocalStorageUtils.getBooleanValue("vibration on/off"), false);
        notificationonoff.SetState(CommonLib.LocalStorageUtils.getBooleanValue("notification on/off"), false);

        soundonoff.SetChangeCallback(soundStateChanged);
        vibrationonoff.SetChangeCallback(vibrationStateChanged);
        notificationonoff.SetChangeCallback(notificationStateChanged);

        appVersionText.text = "Version : " + Application.version;
    }

    /// <summary>
    /// The row click handlers forward to switches that exist only after Start has run.
    /// </summary>
    public void SoundClicked()
    {
        soundonoff.OnSelectSwitch();
    }

    public void VibrationClicked()
    {
        vibrationonoff.OnSelectSwitch();
    }     

    public void NotificationClicked()
    {
        notificationonoff.OnSelectSwitch();
    }

    private void soundStateChanged(bool isOn)
    {
        CommonLib.LocalStorageUtils.storeLocally("sound on/off", isOn);
        AudioObject.Instance.SoundState = isOn;
    }

    private void vibrationStateChanged(bool isOn)
    {
        CommonLib.LocalStorageUtils.storeLocally("vibration on/off", isOn);
    }

    /// <summary>
    /// Besides the local copy, the server is told the new preference through a UserPreferences
    /// message.
    /// </summary>
    private void notificationStateChanged(bool isOn)
    {
        CommonLib.LocalStorageUtils.storeLocally("notification on/off", isOn);
        Messages.UserPreferences userPreferences = new Messages.UserPreferences();
        userPreferences.notification = isOn;
        Messages.MessageHandler.Instance.SendMessage(userPreferences);
    }

    public void OnClickSupport()
    {
        hidePopup();
        Utilities.SendSupportMail("");
    }

    public void OnProfileClick()
    {
        hidePopup();
        BaseController.Instance.SendViewProfileRequest(CommonLib.PlayerInfo.Instance.playerId, false);
    }

    /// <summary>
    /// The confirmation opens on Layer2. Confirming closes settings and then logs out; cancelling
    /// only hides the confirmation.
    /// </summary>
    public void OnLogoutClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup logoutPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        logoutPopup.SetMessage("Logout", "Are you sure?");
        logoutPopup.SetCallback(delegate ()
        {
            hidePopup();
            LoginHandler.Instance.LogoutUser();
        }, logoutPopup.hidePopup);
        logoutPopup.showPopup();
    }

    public override void hidePopup()
    {
        base.hidePopup();            
    }
}
