/*
 * Prepares the login scene. On load it clears the video call option and the player data, creates
 * the login, registration and forgot-password views on layer1, and slides the panel list to the
 * registration view. A MultipleLogin entry in the load data is shown as an information popup, and
 * the image cache is cleared and the SQL connection closed. Each Show method copies the user ID
 * from the view that is active into the target view before sliding it in.
 */
using Messages;
using CommonLib;
using CommonLib.Popup;
using System.Collections.Generic;
using UnityEngine;

public class LoginController : BaseController
{
    [SerializeField]
    private GameObject texture;

    private LoginView loginView;
    private RegistrationView registrationView;
    private ForgotPasswordView forgotPasswordView;

    /// <summary>
    /// Holds the forgot-password, login and registration views in the order set in onSceneLoad;
    /// every SlidePanels call uses this list.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();

    public static LoginController Instance
    {
        get
        {
            return (LoginController)BaseController.instance;
        }
    }

    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        if(GlobalData.Instance.IsLandscape)
        {
            // The texture is hidden in landscape only.
            texture.SetActive(false);
        }

        // Clear Call Option
        GlobalData.Instance.ClearVideoCallOption();

        // Clear Player Info
        PlayerInfo.Instance.ClearData();

        loginView = PrefabHandler.Instance.getNewPrefab<LoginView>(layer1.transform, true);
        registrationView = PrefabHandler.Instance.getNewPrefab<RegistrationView>(layer1.transform, true);
        forgotPasswordView = PrefabHandler.Instance.getNewPrefab<ForgotPasswordView>(layer1.transform, true);

        panelList.Add(forgotPasswordView.transform);
        panelList.Add(loginView.transform);
        panelList.Add(registrationView.transform);
        ViewUtils.SlidePanels(panelList, registrationView.transform, false, false);

        if ((sceneLoadData != null) && sceneLoadData.ContainsKey("MultipleLogin"))
        {
            MultipleLogin messageObj = (MultipleLogin)sceneLoadData["MultipleLogin"];

            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);

            infoPopup.SetMessage(messageObj.header, messageObj.message, "Okay");
            infoPopup.SetCallback(infoPopup.hidePopup);
            infoPopup.showPopup();
        }

        ImageHandler.Instance.ClearCache();

        SQLConnection.Instance.CloseConnection();
        TrackingUtility.Instance.LogEvent("LoginLanded", "LoginView");
    }

    public void InitiateUpdateProcess()
    {
    }

    public void ShowLoginView()
    {
        // The user ID comes from the forgot-password view if it is active, otherwise from the
        // registration view, so an ID typed in one view carries over to the next.
        loginView.UserID = forgotPasswordView.gameObject.activeSelf ? forgotPasswordView.UserID : registrationView.UserID;
        ViewUtils.SlidePanels(panelList, loginView.transform, true, false);
    }

    public void ShowRegistrationView()
    {
        registrationView.UserID = forgotPasswordView.gameObject.activeSelf ? forgotPasswordView.UserID : loginView.UserID;
        ViewUtils.SlidePanels(panelList, registrationView.transform, true, false);
    }

    public void ShowForgotPasswordView()
    {
        forgotPasswordView.UserID = loginView.gameObject.activeSelf ? loginView.UserID : registrationView.UserID;
        ViewUtils.SlidePanels(panelList, forgotPasswordView.transform, true, false);
    }

    /// <summary>
    /// A failed call join sends the user to the lobby with no load data.
    /// </summary>
    public override void OnArbiterCallJoinFailure(ArbiterCallJoinFailure joinFailure)
    {
        TakeUserToLobby(null);
    }
}
