/*
 * Validates the typed login ID, posts it to the forgot-password endpoint and shows a success or
 * failure popup based on the reply. Invalid input instead shows an error popup and clears the
 * field. The Enter key submits the same way when no popup is open.
 */
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class ForgotPasswordView : MonoBehaviour
{
    [SerializeField]
    InputField inputField;

    public string UserID {
        get {
            return inputField.text;
        }
        set {
            inputField.text = value;
        }
    }

    public void SubmitClicked() {
        AudioObject.Instance.PlayButtonClick();
        string validatedLoginId = Utilities.ValidateLoginId(inputField.text);
        string error = "";
        // The validator signals failure with text containing "Error", followed by the message to
        // show.
        if (!validatedLoginId.Contains("Error")) {
            bool isEmail = validatedLoginId.Contains("@");
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The raw field text is sent, while the popups show the validated ID.
            parameters.Add("email", inputField.text);
            CommonUtils.GenericCallbackWithData Response = (object response) => {
                InformationPopup successPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);

                string main = "";
                string mid = "";
                string bottom = "Okay";
                // Any reply whose text contains "true" counts as success; a null reply counts as
                // failure.
                if ((response?.ToString() ?? "").Contains("true")) {
                    main = "Success";
                    mid = "A temporary password has been sent to\n'<0>'".Replace("<0>", validatedLoginId);
                    if (isEmail) {
                        mid += "\nPlease check the 'Spam' folder if you do not see it in the mail box.";
                    }
                    bottom = "Login";
                }
                else {
                    string type = isEmail ? "Email ID" : "Mobile number";
                    main = "Failure";
                    mid = "<0> doesn't exist!!".Replace("<0>", type);
                }
                successPopup.SetMessage(main, mid, bottom);
                // Only the success popup gets a callback that returns to the login view.
                if (bottom == "Login") {
                    successPopup.SetCallback(() => {
                        successPopup.hidePopup();
                        LoginController.Instance.ShowLoginView();
                    }, null);
                }
                successPopup.showPopup();

            };
            HTTPCall.Instance.MakeHTTPCall(parameters, "http://www.chessportal.example:9090/admin-module/forgotpassword", Response);
            return;
        }
        else {
            // Example: a result of "ErrorBad ID" leaves "Bad ID" as the message.
            error = validatedLoginId.Substring("Error".Length);
        }
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
        popup.ShowCloseButton = false;
        popup.SetMessage("Login Error", error, "Okay");
        popup.SetCallback(popup.hidePopup, () => {
            inputField.text = "";
        });
        popup.showPopup();
    }

    public void LoginClicked() {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowLoginView();
    }

    void Update() {
        // Requiring all popups to be closed keeps Enter from submitting again while a result popup
        // is showing.
        if(PopupUtils.Instance.HasClosedAllPopups && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) {
            SubmitClicked();
        }  
    }
}
