/*
 * Checks a new password typed twice and, when it passes, sends an UpdatePasswordRequest and stores
 * the hashed value in PlayerInfo. Otherwise it shows an error popup whose delegate clears the
 * inputs. Start hides the current-password field and fills it from PlayerInfo, so the send path
 * reads the stored value from there. IsMandatoryUpdate can turn off the close button, back-button
 * closing and outside-click closing.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePasswordPopup : BasePopup
{
    [SerializeField]
    private InputField currentPassword, newPassword, confirmPassword;

    void Start()
    {
        // With this field hidden, the length check in OnUpdateClick is skipped and ClearAllFields
        // leaves its text alone.
        currentPassword.gameObject.SetActive(false);

        ViewUtils.SetYPos(newPassword.transform, 50);
        ViewUtils.SetYPos(confirmPassword.transform, -50);

        // This stored value is what OnUpdateClick sends as currPassword.
        currentPassword.text = PlayerInfo.Instance.password;
    }

    public void OnUpdateClick()
    {
        string errorMsg = "";

        if (currentPassword.gameObject.activeSelf && currentPassword.text.Length < 6)
        {
            errorMsg = "Please enter a proper password.";
        }
        else
        {
            bool isPasswordValid = Utilities.ValidatePassword(newPassword.text);
            // This is true when the new password is shorter than six characters, so the success
            // branch needs it false. For example, a five-character entry gets the length error
            // even if it passes ValidatePassword.
            bool isMiniumLength = newPassword.text.Length < 6;
            if (!isMiniumLength && isPasswordValid)
            {
                if (newPassword.text.Equals(confirmPassword.text))
                {
                    UpdatePasswordRequest updatePasswordRequest = new UpdatePasswordRequest();
                    updatePasswordRequest.currPassword = currentPassword.text;
                    updatePasswordRequest.newPassword = Utilities.MD5Hash(newPassword.text);
                    MessageHandler.Instance.SendMessage(updatePasswordRequest);
                    
                    // The stored value is the same hashed value that was sent, so a later Start
                    // puts that hash into the hidden field.
                    PlayerInfo.Instance.password = Utilities.MD5Hash(newPassword.text);

                    // Success returns here, which skips the error popup and leaves the fields
                    // filled.
                    return;
                }
                else
                {
                    errorMsg = "Password Mismatch";
                }
            }
            else if (isMiniumLength)
            {
                errorMsg = UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR;
            }
            else
            {
                errorMsg = UserMessageConstants.PASSWORD_RULES;
            }
        }

        InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1, true);
        infoPopup.ShowCloseButton = false;
        infoPopup.SetMessage("Error", errorMsg, "Okay");
        // The delegate given alongside hidePopup clears the inputs so the user retypes them; only
        // the error paths reach this popup.
        infoPopup.SetCallback(infoPopup.hidePopup, delegate() 
        {
            ClearAllFields();
        });
        infoPopup.showPopup();
    }

    public void ClearAllFields()
    {
        if (currentPassword.gameObject.activeSelf)
        {
            currentPassword.text = "";
        }
        newPassword.text = "";
        confirmPassword.text = "";
    }

    public bool IsMandatoryUpdate
    {
        set
        {
            // True makes the update mandatory by turning off all three ways to close the popup,
            // and false turns them back on.
            ShowCloseButton = !value;
            CloseWithBackButton = !value;
            CloseWithOutsideClick = !value;
        }
    }
}
