/*
 * Takes a login ID, validates it, and asks the controller to check the matching user's details,
 * sending the ID as email or mobile.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class FetchUserDetailsPopup : BasePopup
{
    [SerializeField] private InputField loginIdInput;

    public string LoginID { get; private set; } = "";

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        loginIdInput.text = "";
        base.showPopup(autoCloseInSeconds);
    }

    public void OnSearchClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string resultingString = Utilities.ValidateLoginId(loginIdInput.text);
        // A validation result containing "Error" is shown as a toast without its first five
        // characters, and nothing is sent.
        if (resultingString.Contains("Error"))
        {
            Toast.Instance.ShowToast(resultingString.Substring("Error".Length), 3);
            return;
        }

        LoginID = resultingString;
        FetchUserDetailsRequest request = new FetchUserDetailsRequest();
        // Any value containing "@" goes as email, otherwise as mobile number.
        if (resultingString.Contains("@"))
        {
            request.email = resultingString;
        }
        else
        {
            request.mobile = resultingString;
        }
        BaseController.Instance.CheckStateDetails(request);
    }
}
