/*
 * Runs the registration form. It checks the login ID, the password length and rules, the
 * confirmation and terms acceptance in that order. It then either fills PlayerInfo and starts
 * login as a registration or shows an error popup. One show-password toggle controls both password
 * fields, Tab and Shift+Tab cycle focus over a serialized list of selectables, and Enter registers
 * when no popup is open.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RegistrationView : MonoBehaviour
{
    [SerializeField]
    InputField emailOrMobile;

    [SerializeField]
    InputField password;

    [SerializeField]
    InputField confirmPassword;

    [SerializeField]
    GameObject showPasswordRightMark;

    [SerializeField]
    GameObject termsAndConditionAcceptMark;

    EventSystem eventSystem;

    [SerializeField]
    List<Selectable> selectableObjects = new List<Selectable>();

    /// <summary>
    /// Sets the initial state in Start: terms unchecked, password checkmark off and both password
    /// fields masked.
    /// </summary>
    void Start() {
        eventSystem = EventSystem.current;
        termsAndConditionAcceptMark.SetActive(false);
        showPasswordRightMark.SetActive(false);
        password.contentType = confirmPassword.contentType = InputField.ContentType.Password;
        password.ForceLabelUpdate();
        confirmPassword.ForceLabelUpdate();
    }

    public string UserID {
        get {
            return emailOrMobile.text;
        }
        set {
            emailOrMobile.text = value;
        }
    }

    public void OnShowPasswordClick() {
        AudioObject.Instance.PlayButtonClick();
        showPasswordRightMark.SetActive(!showPasswordRightMark.activeSelf);
        // Both fields share one toggle, so they always mask or unmask together.
        password.contentType = confirmPassword.contentType = showPasswordRightMark.activeSelf ? InputField.ContentType.Standard : InputField.ContentType.Password;
        password.ForceLabelUpdate();
        confirmPassword.ForceLabelUpdate();
    }

    public void OnTermsAndConditionsClick() {
        AudioObject.Instance.PlayButtonClick();
        Application.OpenURL("http://www.chessportal.example/privacypolicy.html");
    }

    public void OnTermsAndConditionCheckboxClick() {
        AudioObject.Instance.PlayButtonClick();
        termsAndConditionAcceptMark.SetActive(!termsAndConditionAcceptMark.activeSelf);
    }

    public void RegisterClicked() {
        AudioObject.Instance.PlayButtonClick();
        string validateLoginId = Utilities.ValidateLoginId(emailOrMobile.text);
        string error = "";
        // Stays true for every error except the unaccepted terms, so only that case keeps the
        // typed passwords.
        bool clearPassword = true;
        if (!validateLoginId.Contains("Error")) {
            bool isValidatePassword = Utilities.ValidatePassword(password.text);
            // True when the password is too short: a 5-character password gets the length message,
            // even if it also breaks the rules.
            bool isMinimumPasswordLimitReached = password.text.Length < 6;
            if (!isMinimumPasswordLimitReached && isValidatePassword) {
                // The comparison is exact and case-sensitive.
                if (password.text.Equals(confirmPassword.text)) {
                    if (!termsAndConditionAcceptMark.activeSelf) {
                        clearPassword = false;
                        error = "Please Read and Accept the\nTerms & Conditions.";
                    }
                    else {
                        PlayerInfo playerInfo = PlayerInfo.Instance;
                        playerInfo.ClearData();
                        // After earlier PlayerInfo data is cleared, an ID containing "@" is stored
                        // as email and any other as mobile1; of the password, only the MD5Hash
                        // result is kept.
                        if (validateLoginId.Contains("@")) {
                            playerInfo.email = validateLoginId;
                        }
                        else {
                            playerInfo.mobile1 = validateLoginId;
                        }
                        playerInfo.password = Utilities.MD5Hash(password.text);
                        playerInfo.loginType = PlayerInfo.LoginType.BY_REGISTRATION;
                        LoginHandler.Instance.StartLogin(false);
                        // The busy cursor is shown after login starts and is not hidden here.
                        PopupLayer.Instance.ShowBusyCursor();
                        return;
                    }
                }
                else {
                    error = "Password Mismatch";
                }
            }
            else if (isMinimumPasswordLimitReached) {
                error = UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR;
            }
            else {
                error = UserMessageConstants.PASSWORD_RULES;
            }

        }
        else {
            // Validator errors arrive as "Error" plus the message, and the prefix is removed for
            // display.
            error = validateLoginId.Substring("Error".Length);
        }
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
        popup.ShowCloseButton = false;
        popup.SetMessage("Registration Error", error, "Okay");
        popup.SetCallback(popup.hidePopup, () => {
            if (clearPassword) {
                password.text = "";
                confirmPassword.text = "";
            }
        });
        popup.showPopup();
    }

    public void LoginClicked() {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowLoginView();
    }

    void Update() {
        // Starts one step after the focused listed control (one before with Shift), or at 0 when
        // no listed control is focused. The search then moves forward past entries that canSelect
        // rejects.
        if (gameObject.activeSelf && Input.GetKeyDown(KeyCode.Tab)) {
            Selectable nextSelectObject = null;
            Selectable input = null;
            if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy) {
                input = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
            }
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
                // With 3 entries, Shift+Tab from index 0 gives i = -1, and ((-1) % 3 + 3) % 3 = 2,
                // wrapping to the last entry.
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
        else if (PopupUtils.Instance.HasClosedAllPopups && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) {
            RegisterClicked();
        }
    }

}
