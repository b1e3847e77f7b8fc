/*
 * Support request form prefilled with the player's stored name, email and mobile. The email and
 * mobile fields are covered by blockers when the stored values are non-empty. The name blocker is
 * turned off when the stored name is empty, or equals the first five characters of the mobile or
 * the part of the email before "@". OnSendClick validates the inputs, posts them with the player
 * id as HTTP parameters, shows a confirmation and closes the form. The confirmation does not wait
 * for the call's result.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SupportPopup : BasePopup
{
    [SerializeField]
    private InputField username;
    [SerializeField]
    private InputField mobile;
    [SerializeField]
    private InputField email;
    [SerializeField]
    private InputField subject;
    [SerializeField]
    private InputField description;


    [SerializeField]
    private GameObject nameBlocker;
    [SerializeField]
    private GameObject emailBlocker;
    [SerializeField]
    private GameObject mobileBlocker;

    /// <summary>
    /// The blockers set here decide which fields validateInputs still checks, so SetData has to run
    /// before sending.
    /// </summary>
    public void SetData(string preSubject)
    {
        subject.text = preSubject;
        username.text = PlayerInfo.Instance.name;
        email.text = PlayerInfo.Instance.email;
        mobile.text = PlayerInfo.Instance.mobile;
        blockFields();
    }

    private void blockFields()
    {
        string playerName = PlayerInfo.Instance.name;
        string playerMobile = PlayerInfo.Instance.mobile;
        string playerEmail = PlayerInfo.Instance.email;
        emailBlocker.SetActive((playerEmail != null && playerEmail.Length > 0));
        mobileBlocker.SetActive((playerMobile != null && playerMobile.Length > 0));

        // blockFields only ever turns the name blocker off, so in every other case it keeps
        // whatever state it already had.
        if (playerName == null || playerName.Length == 0)
        {
            nameBlocker.SetActive(false);
        }
        else
        {
            if (mobileBlocker.activeSelf && playerName.Equals(playerMobile.Substring(0,5)))
            {
                nameBlocker.SetActive(false);
            }
            else if (emailBlocker.activeSelf && playerName.Equals(playerEmail.Substring(0, playerEmail.IndexOf("@", System.StringComparison.Ordinal))))
            {
                nameBlocker.SetActive(false);
            }
        }
    }

    public void OnSendClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if (validateInputs())
        {
            Dictionary<string, object> httpParams = new Dictionary<string, object>();
            httpParams.Add("playerID", PlayerInfo.Instance.playerId);
            httpParams.Add("name", username.text);
            httpParams.Add("email", email.text);
            httpParams.Add("mobile", mobile.text);
            httpParams.Add("subject", subject.text);
            httpParams.Add("message", description.text);
            // The callback argument is null, so no response is handled here.
            HTTPCall.Instance.MakeHTTPCall(httpParams, "http://www.boardapp.example:9090/admin-module/sendSupport", null);

            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.ShowCloseButton = false;
            infoPopup.SetMessage("Support Requested", "Your support request has been submitted successfully.\nWe will get back to you within 24hrs.", "Okay");
            infoPopup.showPopup();
            hidePopup();
        }
    }

    /// <summary>
    /// Checks run in order: empty name, mobile and email, then mobile and email through
    /// ValidateLoginId unless their blockers are on, then subject and description. The first
    /// failure is shown in an error popup on Layer2.
    /// </summary>
    private bool validateInputs()
    {
        string message = "";
        if (username.text.Length == 0)
        {
            message = "Please enter your name";
        }
        else if (mobile.text.Length == 0)
        {
            message = "Please enter a valid Mobile Number";
        }
        else if (email.text.Length == 0)
        {
            message = "Please enter a valid Email Address";
        }
        else
        {
            string mobileStatus = Utilities.ValidateLoginId(mobile.text);
            // A result containing "Error" marks a failure, and the text after its first five
            // characters (the length of "Error") becomes the message.
            if (!mobileBlocker.activeSelf && mobileStatus.Contains("Error"))
            {
                message = mobileStatus.Substring("Error".Length);
            }
            else
            {
                string emailStatus = Utilities.ValidateLoginId(email.text);
                // Both fields are overwritten with the values ValidateLoginId returned, even if
                // the email check below then fails.
                mobile.text = mobileStatus;
                email.text = emailStatus;
                if (!emailBlocker.activeSelf && emailStatus.Contains("Error"))
                {
                    message = emailStatus.Substring("Error".Length);
                }
                else
                {
                    if (subject.text.Length == 0)
                    {
                        message = "Please enter a Subject for the Support.";
                    }
                    else if (description.text.Length == 0)
                    {
                        message = "Please enter a Description for the Support.";
                    }
                }
            }
        }
        if (message.Length > 0)
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.SetMessage("Error", message, "Okay");
            infoPopup.showPopup();
            return false;
        }
        else
        {
            return true;
        }
    }


}
