/*
 * Runs the email-or-mobile and password login form. It validates both fields, then either fills
 * PlayerInfo and starts the login handler or shows an error popup. It also offers a password
 * show/hide toggle, links to the forgot-password and registration views, and a Facebook login
 * button. Tab and Shift+Tab cycle focus over a serialized list of selectables, and Enter logs in
 * when no popup is open.
 */
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LoginView : MonoBehaviour
{
    [SerializeField]
    InputField emailOrMobile;

    [SerializeField]
    InputField password;

    [SerializeField]
    GameObject showPasswordRightMark;

    [SerializeField]
    GameObject orText;

    [SerializeField]
    GameObject fbLoginButton;

    [SerializeField]
    GameObject appleSigninButton;

    EventSystem eventSystem;

    /// <summary>
    /// The Tab order follows list order; entries that PlayerProfilePopup.canSelect rejects are
    /// skipped.
    /// </summary>
    [SerializeField]
    List<Selectable> selectableObjects = new List<Selectable>();

    /// <summary>
    /// The form starts with the social buttons and the "or" text hidden and the password masked;
    /// the Facebook button is moved to the Apple button's height.
    /// </summary>
    void Awake() {
        eventSystem = EventSystem.current;
        orText.SetActive(false);
        fbLoginButton.SetActive(false);
        appleSigninButton.SetActive(false);
        fbLoginButton.transform.SetYPos(appleSigninButton.transform.localPosition.y);
        showPasswordRightMark.SetActive(false);
        password.contentType = InputField.ContentType.Password;
        password.ForceLabelUpdate();
    }

    public string UserID {
        get {
            return emailOrMobile.text;
        }
        set {
            emailOrMobile.text = value;
        }
    }

    public void LoginClicked() {
        AudioObject.Instance.PlayButtonClick();
        string validatedLoginId = Utilities.ValidateLoginId(emailOrMobile.text);
        string error = "";
        if (!validatedLoginId.Contains("Error")) {
            if (Utilities.ValidatePassword(password.text)) {
                PlayerInfo playerInfo = PlayerInfo.Instance;
                // PlayerInfo is cleared before filling so values from an earlier login do not
                // carry over. An ID containing "@" fills email; any other ID fills mobile1.
                playerInfo.ClearData();
                if (validatedLoginId.Contains("@")) {
                    playerInfo.email = validatedLoginId;
                }
                else {
                    playerInfo.mobile1 = validatedLoginId;
                }
                // Only the value returned by Utilities.MD5Hash is stored, not the typed password.
                playerInfo.password = Utilities.MD5Hash(password.text);
                playerInfo.loginType = PlayerInfo.LoginType.BY_EVTEFEN;
                LoginHandler.Instance.StartLogin(false);
                return;
            }
            else {
                error = "Please enter a proper password.";
            }
        }
        else {
            // Validator errors come back as "Error" followed by the message, and this strips the
            // prefix.
            error = validatedLoginId.Substring("Error".Length);
        }
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
        popup.ShowCloseButton = false;
        popup.SetMessage("Login Error", error, "Okay");
        // The second callback clears only the password, keeping the typed ID for another attempt.
        popup.SetCallback(popup.hidePopup, () => {
            password.text = "";
        });
        popup.showPopup();
        // Reached only after a failed validation, since a successful login returns earlier.
        TrackingUtility.Instance.LogEvent("LoginClicked", "LoginView", emailOrMobile.text);

    }

    public void OnShowPasswordClick() {
        AudioObject.Instance.PlayButtonClick();
        showPasswordRightMark.SetActive(!showPasswordRightMark.activeSelf);
        password.contentType = showPasswordRightMark.activeSelf ? InputField.ContentType.Standard : InputField.ContentType.Password;
        password.ForceLabelUpdate();
    }

    public void ForgotPasswordClicked() {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowForgotPasswordView();
        TrackingUtility.Instance.LogEvent("ForgotPasswordClicked", "LoginView", "");
    }

    public void RegisterNowClicked() {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowRegistrationView();
        TrackingUtility.Instance.LogEvent("RegisterNowLinkClicked", "LoginView", "");
    }

    public void FBLoginClicked() {
        AudioObject.Instance.PlayButtonClick();
        PopupLayer.Instance.ShowBusyCursor();
        FBConnect.Instance.LoginWithFB("public_profile,email");
        TrackingUtility.Instance.LogEvent("FBLoginClicked", "LoginView", "");

    }

    public void OnAppleSigninClicked(){
        AudioObject.Instance.PlayButtonClick();
        
    }

    public void Update() {
        if (gameObject.activeSelf) {
            if (Input.GetKeyDown(KeyCode.Tab)) {
                Selectable nextSelectObject = null;
                Selectable input = null;
                if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy) {
                    input = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
                }
                // An unfocused or unlisted control starts the search at index 0. Otherwise the
                // search starts one step after the current control, or one before it with Shift
                // held.
                int i = selectableObjects.IndexOf(input);
                if (selectableObjects.Contains(input)) {
                    if (input != null) {
                        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
                            i--;
                        }
                        else {
                            i++;
                        }
                    }
                    else {
                        i = 0;
                    }
                }
                else {
                    i = 0;
                }
                for (int c = 0; c < selectableObjects.Count; c++) {
                    // The double modulo wraps negative and overflowing indexes. With 4 entries,
                    // Shift+Tab from 0 gives i = -1, and (-1 % 4 + 4) % 4 = 3; Tab from 3 gives 4
                    // % 4 = 0. Skipped entries are searched forward even with Shift held, and an
                    // empty list selects nothing.
                    int index = ((c + i) % selectableObjects.Count + selectableObjects.Count) % selectableObjects.Count;
                    if (PlayerProfilePopup.canSelect(selectableObjects[index])) {
                        nextSelectObject = selectableObjects[index];
                        break;
                    }
                }
                if (nextSelectObject != null) {
                    nextSelectObject.Select();
                }
            }
        }
        // Enter is checked every frame, apart from the Tab branch, but only when no popup is open.
        if (PopupUtils.Instance.HasClosedAllPopups && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) {
            LoginClicked();
        }
    }

}
