/*
 * Drives the client's login over the socket, from the first request through session validation to
 * the screen the user lands on. StartLogin or StartSocialLogin only raises a flag. Update then
 * clears caches and reconnects, and OnSocketConnect sends either a LoginRequest or a SocialLogin.
 * The server callbacks follow in order: OnLoginResponse stores the player data or shows errors,
 * and OnAppUpgrade with the in-app update callbacks polled in Update can hold the flow back.
 * OnCurrentGameInfo then leads through the terms check to ValidateSession, and OnValidateSession
 * ends in continueAfterValidateSession. The per-attempt fields are shared by these callbacks and
 * reset by clearLoginData, which also lets the next attempt start.
 */
using Byn.Unity.Examples;
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using static CommonLib.PlayerInfo;
using static GlobalData;
using static Messages.MessageDataConstants;
using static ValueConstants;

public class LoginHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so Instance is null until this component's first Start
    /// has run, and cleared again in OnDestroy.
    /// </summary>
    private static LoginHandler instance;
    /// <summary>
    /// Request flag set by StartLogin or StartSocialLogin and consumed on the next Update, so the
    /// reconnect always happens on the main loop rather than inside the caller.
    /// </summary>
    private bool startLogin = false;
    private bool isTemporaryPassword = false;
    /// <summary>
    /// Filled by OnCurrentGameInfo; sendValidateSession sends nothing while it is null, and
    /// continueAfterValidateSession reads its coaching, board and call IDs to pick a destination.
    /// </summary>
    private CurrentGameInfo currentGameInfo = null;
    /// <summary>
    /// Non-null only during a social login attempt; it decides whether OnLoginResponse copies
    /// social data into PlayerInfo and is the source for every SocialLogin message.
    /// </summary>
    private PlayerInfo socialLoginPlayerInfo = null;
    /// <summary>
    /// Kept across attempts because clearLoginData does not reset it; it makes
    /// continueAfterValidateSession switch to the lobby even when the user is already past it.
    /// </summary>
    private bool forceSwitchScene = false;
    /// <summary>
    /// ABFeatures version read from local storage at send time and sent to the server;
    /// OnValidateSession replays the stored features only when the stored version still equals this
    /// number.
    /// </summary>
    private int storedABFeaturesVersion = 0;
    private bool hasAcceptedTermsAndConditions = false;
    /// <summary>
    /// Pending upgrade that makes Update poll the native in-app update callbacks; set to null once
    /// a popup is shown or the update starts, which stops the polling.
    /// </summary>
    private AppUpgrade appUpgrade = null;
    /// <summary>
    /// False from OnAppUpgrade until the upgrade popup or in-app update is dismissed, and while
    /// false no ValidateSession is sent.
    /// </summary>
    private bool closedAppUpgrade = true;
    /// <summary>
    /// Tournament captured at the start of a login made from the tournament lobby, so the user can
    /// be sent back there after validation.
    /// </summary>
    private long currentTournamentID = 0;

    public static LoginHandler Instance
    {
        get
        {
            return instance;
        }
    }

    private void OnDestroy()
    {
        if (instance != null)
        {
            instance = null;
        }
    }

    private LoginHandler() { }

    // Used for Initialization
    private void Awake()
    {
        // Keeps this handler alive across scene switches, since logins start on one scene and
        // finish by switching to another.
        DontDestroyOnLoad(gameObject);
    }

    // Use this for Initialization
    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Guards against overlapping attempts: Update ignores a new request while this is true, and
    /// only clearLoginData resets it.
    /// </summary>
    public bool IsLoginRunning { get; private set; } = false;
    /// <summary>
    /// Set from outside; while it is false, requestChats asks for the chat groups after each
    /// successful login.
    /// </summary>
    public bool HasReceivedGroupList { get; set; } = false;

    /// <summary>
    /// When the popup layer does not exist yet, this retries itself every 0.1 seconds through
    /// Scene0Controller and only then clears singletons and raises the flag.
    /// </summary>
    public void StartLogin(bool forceSwitchScene = false)
    {
        Debug.Log("Called Login.");
        if (PopupLayer.Instance == null)
        {
            Debug.Log("Waiting for the Popup Layer to be initialized.");
            // Wait for sometime till the popup Layer is initialised
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
            {
                StartLogin(forceSwitchScene);
            });
        }
        else
        {
            Debug.Log("Continuing Login as the Popup Layer is not NULL.");
            PrefabHandler.Instance.ClearAllSingletons();
            this.forceSwitchScene = forceSwitchScene;
            // Both entry points set the channel before raising the flag, because sendLoginRequest
            // copies it into the LoginRequest.
            setLoginChannel();
            startLogin = true;
        }
    }

    /// <summary>
    /// Same deferral as StartLogin, but it keeps the social profile for GetSocialLogin and does not
    /// clear the singletons or change forceSwitchScene.
    /// </summary>
    public void StartSocialLogin(PlayerInfo socialLogin)
    {
        if (PopupLayer.Instance == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
            {
                StartSocialLogin(socialLogin);
            });
        }
        else
        {
            setLoginChannel();
            socialLoginPlayerInfo = socialLogin;
            startLogin = true;
        }
    }

    private void setLoginChannel()
    {
        PlayerInfo.Instance.loginChannel = 3;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is lowered before the IsLoginRunning check, so a request made during a running
        // login is dropped rather than queued.
        if (startLogin)
        {
            startLogin = false;
            if (IsLoginRunning)
            {
                return;
            }
            IsLoginRunning = true;

            // When the current scene index is 6, the tournament lobby's ID is remembered and its
            // arbiter call data cleared before the connection is rebuilt.
            if (GlobalData.Instance.CurrentSceneIndex == 6)
            {
                currentTournamentID = TournamentLobbyController.Instance.TournamentID;
                ArbiterCallData.Instance.ClearData();
            }

            // Show busy Cursor and init connection
            PopupLayer.Instance.ShowBusyCursor(1);
            PopupLayer.Instance.SetAccessBlocker = false;
            // Set before the reconnect so that every message on the new connection uses this
            // delimiter.
            MessageUtils.Delimiter = "\n";

            // Clear Cache
            ImageHandler.Instance.ClearCache();
            GlobalData.Instance.ClearAllStoredSocketMessages();

            // Connect to Socket
            MessageHandler.Instance.DisconnectAndReconnect();

        }
        else if (appUpgrade != null && BaseNativeCall.Instance.NativeGenericData != null && BaseNativeCall.Instance.NativeGenericData.Length > 0)
        {
            if (BaseNativeCall.Instance.NativeGenericData != null && BaseNativeCall.Instance.NativeGenericData.Length > 0)
            {
                // In App Update Callbacks
                switch (BaseNativeCall.Instance.NativeGenericData)
                {
                    case "inAppUpdateAvailable":
                        // The value of forcedUpdate is passed to the native in-app update call.
                        BaseNativeCall.Instance.CallInAppUpdate(appUpgrade.forcedUpdate);
                        break;
                    case "inAppUpdateCancelled":
                    case "inAppUpdateNotPossible":
                    case "inAppUpdateNotAvailable":
                        // When the native flow cannot run, the app's own update popup is shown
                        // instead, which also clears appUpgrade and ends the polling.
                        showAppUpdatePopup(appUpgrade);
                        break;
                    case "inAppUpdateFailed":
                        // A failed update restarts the availability check, so the flow returns
                        // here with a fresh callback.
                        BaseNativeCall.Instance.CheckForInAppUpdate();
                        break;
                    case "inAppUpdateStarted":
                        // An optional update lets login go on while it downloads; a forced one
                        // keeps the flow blocked.
                        if (!appUpgrade.forcedUpdate)
                        {
                            closedAppUpgrade = true;
                            appUpgrade = null;
                            checkTermsAndConditions(true);
                        }
                        break;
                    case "inAppUpdateDownloadComplete":
                        if (appUpgrade.forcedUpdate)
                        {
                            BaseNativeCall.Instance.InstallDownloadedApp();
                        }
                        else
                        {
                            // A finished optional download shows the popup in its install view, so
                            // the user chooses when to install.
                            showAppUpdatePopup(appUpgrade, true);
                        }
                        break;
                }

                // Cleared after handling so each native callback is acted on once, not again on
                // every following frame.
                BaseNativeCall.Instance.NativeGenericData = "";
            }
        }
    }

    /// <summary>
    /// The socket is dropped before the popup so this client sends nothing more. The popup cannot
    /// be dismissed, so the user must either exit the app or log out.
    /// </summary>
    public void OnMultipleLogin(MultipleLogin multipleLogin)
    {
        // This client has been disconnected
        MessageHandler.Instance.DisconnectSocket();

        // Show popup
        ConfirmationPopup loginMultipleErrorPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        loginMultipleErrorPopup.SetMessage("Multiple Login", "You have logged in from another device.");
        loginMultipleErrorPopup.SetYesNoButtonText("Close\nChess Era", "Login with\nAnother User", 28);
        loginMultipleErrorPopup.CloseWithOutsideClick = false;
        loginMultipleErrorPopup.CloseWithBackButton = false;
        loginMultipleErrorPopup.ShowCloseButton = false;
        loginMultipleErrorPopup.SetCallback(new ConfirmationPopup.YesCallback(delegate () { Scene0Controller.Instance.ExitApp(); }), delegate () { LogoutUser(); });
        loginMultipleErrorPopup.showPopup();
    }

    /// <summary>
    /// Removes the stored user and institution so the next launch does not log in again, then
    /// disconnects and switches to the login scene. The Facebook logout runs only when FBConnect
    /// exists.
    /// </summary>
    public void LogoutUser()
    {
        PopupLayer.Instance.HideBusyCursor();
        LocalStorageUtils.clearData("loggedInUser");
        LocalStorageUtils.clearData("currentInstitution");
        GlobalData.Instance.CurrentInstitution = null;
        Dictionary<string, object> param = new Dictionary<string, object>();
        MessageHandler.Instance.DisconnectSocket();
        Scene0Controller.SwitchScene((int)Scene.LoginScene, param);
        PrefabHandler.Instance.ClearAllSingletons();
        if (FBConnect.Instance != null)
        {
            FBConnect.Instance.Logout();
        }
    }

    /// <summary>
    /// Marks the login as running even when the reconnect came from elsewhere. A failure to show
    /// the busy cursor is only logged, so the login request is still sent.
    /// </summary>
    public void OnSocketConnect()
    {
        IsLoginRunning = true;
        try
        {
            PopupLayer.Instance.ShowBusyCursor();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        sendLoginRequest();
    }

    /// <summary>
    /// Resetting the login data here also lowers IsLoginRunning, so a dropped connection never
    /// blocks the next StartLogin.
    /// </summary>
    public void OnSocketDisconnect()
    {
        clearLoginData();
        GlobalData.Instance.ClearAllStoredSocketMessages();
    }

    private void sendLoginRequest()
    {
        PlayerInfo myPlayerInfo = PlayerInfo.Instance;
        // The key is "ABFeatures" plus the player ID, for example "ABFeatures57" for player 57.
        // Before the first login the player ID is 0 and version 0 is sent.
        if (PlayerInfo.Instance.playerId > 0 && LocalStorageUtils.hasEntry("ABFeatures" + PlayerInfo.Instance.playerId))
        {
            storedABFeaturesVersion = SocketMessageParser.GetMessage<ABFeatures>(LocalStorageUtils.getStringValue("ABFeatures" + PlayerInfo.Instance.playerId)).abFeatureVersion;
        }
        else
        {
            storedABFeaturesVersion = 0;
        }

        // Mobile and MobileRegistration build a LoginRequest from PlayerInfo; any other login type
        // sends a SocialLogin built from socialLoginPlayerInfo.
        if (myPlayerInfo.loginType == PlayerInfo.LoginType.Mobile || myPlayerInfo.loginType == PlayerInfo.LoginType.MobileRegistration)
        {
            LoginRequest loginReq = new LoginRequest();
            loginReq.appVersion = Application.version;
            loginReq.is64Bit = Environment.Is64BitOperatingSystem;
            loginReq.deviceDetails = GetDeviceDetails();
            loginReq.email = myPlayerInfo.email;
            loginReq.mobile = myPlayerInfo.mobile;
            loginReq.password = myPlayerInfo.password;
            // For example, MobileRegistration sends isLogin false, while Mobile sends true.
            loginReq.isLogin = (myPlayerInfo.loginType != PlayerInfo.LoginType.MobileRegistration);   // Register if MobileRegistration
            loginReq.loginChannel = myPlayerInfo.loginChannel;
            loginReq.loginInstitutionID = GlobalData.Instance.CurrentInstitutionID;
            loginReq.abFeatureVersion = storedABFeaturesVersion;

            // Send login request
            MessageHandler.Instance.SendMessage(loginReq);
        }
        else
        {
            MessageHandler.Instance.SendMessage(GetSocialLogin());
        }
    }

    /// <summary>
    /// Built entirely from socialLoginPlayerInfo, so it needs StartSocialLogin to have set that
    /// profile. It is used both for the first social login and for the registration confirmation.
    /// </summary>
    private SocialLogin GetSocialLogin()
    {
        SocialLogin socialLogin = new SocialLogin();
        socialLogin.appVersion = Application.version;
        socialLogin.is64Bit = Environment.Is64BitOperatingSystem;
        socialLogin.fbId = socialLoginPlayerInfo.fbID;
        socialLogin.businessToken = socialLoginPlayerInfo.fbBusinessToken;
        socialLogin.firstName = socialLoginPlayerInfo.firstName;
        socialLogin.lastName = socialLoginPlayerInfo.lastName;
        socialLogin.gender = socialLoginPlayerInfo.gender;
        socialLogin.link = "";
        socialLogin.email = socialLoginPlayerInfo.email;
        socialLogin.deviceDetails = GetDeviceDetails();
        socialLogin.loginChannel = socialLoginPlayerInfo.loginChannel;
        socialLogin.loginInstitutionID = GlobalData.Instance.CurrentInstitutionID;
        socialLogin.mobile = socialLoginPlayerInfo.mobile;
        socialLogin.abFeatureVersion = storedABFeaturesVersion;
        return socialLogin;
    }

    /// <summary>
    /// Copies the DeviceData fields into a fresh message object, one per request.
    /// </summary>
    private DeviceDetails GetDeviceDetails()
    {
        DeviceData deviceData = DeviceData.Instance;
        DeviceDetails deviceDetail = new DeviceDetails();
        deviceDetail.deviceId = deviceData.deviceId;
        deviceDetail.manufacturer = deviceData.manufacturer;
        deviceDetail.model = deviceData.model;
        deviceDetail.os = deviceData.os;
        deviceDetail.osVersion = deviceData.osVersion;
        deviceDetail.screenSize = deviceData.screenSize;
        return deviceDetail;
    }

    /// <summary>
    /// Asks the user to confirm a new account, naming the email when it is non-empty and the mobile
    /// number otherwise.
    /// </summary>
    public void OnSocialRegistration(SocialRegistrationConfirm registrationConfirm)
    {

        PopupLayer.Instance.HideBusyCursor();
        string loginId = registrationConfirm.email != null && !registrationConfirm.email.Equals("") ? registrationConfirm.email : registrationConfirm.mobile;
        String message = "Do you want to register a new account with '<0>'?".Replace("<0>", loginId);
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("New Account", message);
        confirmationPopup.CloseWithBackButton = false;
        confirmationPopup.CloseWithOutsideClick = false;
        confirmationPopup.ShowCloseButton = false;
        confirmationPopup.SetCallback(new ConfirmationPopup.YesCallback(delegate ()
        {
            PopupLayer.Instance.ShowBusyCursor();
            // Copies the social profile into PlayerInfo before confirming, so the later login
            // response finds the right identity.
            PlayerInfo.FromJSON(socialLoginPlayerInfo.toJSON());

            SocialRegistrationConfirmResponse socialReg = new SocialRegistrationConfirmResponse();
            socialReg.loginData = GetSocialLogin();
            MessageHandler.Instance.SendMessage(socialReg, false);
            confirmationPopup.hidePopup();
        }), delegate ()
        {
            // On refusal the attempt is cleared and the Facebook session closed. The login
            // restarts only when PlayerInfo still has a login type other than None.
            clearLoginData();
            FBConnect.Instance.Logout();
            if (PlayerInfo.Instance.loginType != LoginType.None)
            {
                StartLogin();
            }
            confirmationPopup.hidePopup();
        });
        confirmationPopup.showPopup();
    }

    public void OnLoginResponse(LoginResponse loginResponse)
    {
        string error_title = "Login Error";
        string error_message = "";

        bool showCreateAccount = false;
        bool showGotoLogin = false;
        bool showForgotPassword = false;
        // Success returns early. Every other status falls through to the shared teardown, and a
        // status not listed here shows an empty message.
        switch ((LoginStatus)loginResponse.status)
        {
            case LoginStatus.Success:
                {
                    MessageHandler.Instance.IrresponsiveDisconnectionCount = 0;

                    if (socialLoginPlayerInfo != null) // Social Login
                    {
                        // A social login replaces PlayerInfo with the social profile before the
                        // server's fields are written over it.
                        PlayerInfo.FromJSON(socialLoginPlayerInfo.toJSON());
                    }
                    else if (PlayerInfo.Instance.loginType == PlayerInfo.LoginType.MobileRegistration)
                    {
                        // If this is for Registration copy the details
                        PlayerInfo.Instance.loginType = PlayerInfo.LoginType.Mobile;
                    }
                    TrackingUtility.Instance.LogEvent("LoginSuccess", "LoginView", PlayerInfo.Instance.playerId.ToString());
                    Heartbeat heartbeat = new Heartbeat();
                    heartbeat.playerId = loginResponse.playerId;
                    // The heartbeat is set up with the player ID from the response, because
                    // PlayerInfo.playerId is only updated on the next lines.
                    HeartbeatHandler.Instance.SetHeartbeat(heartbeat.toJSON());
                    PlayerInfo.Instance.fbID = loginResponse.fbID;
                    PlayerInfo.Instance.playerId = loginResponse.playerId;
                    PlayerInfo.Instance.name = loginResponse.name;
                    PlayerInfo.Instance.userType = loginResponse.userType;
                    PlayerInfo.Instance.profileImageType = loginResponse.profilePicType;
                    PlayerInfo.Instance.myInstitutionList = loginResponse.institutionIdList;
                    GlobalData.Instance.CurrentInstitution = loginResponse.currentInstitution;
                    // For example, institution 5 with userType 2 gives package 3, while
                    // institution 5 with userType 1 keeps the server's packageType.
                    PlayerInfo.Instance.packageType = (GlobalData.Instance.CurrentInstitutionID == 1 || loginResponse.userType > 1) ? 3 : loginResponse.packageType; // If the CurrentInstitution is 1 or the user is not an actual user give Pro package
                    isTemporaryPassword = loginResponse.isTemporaryPassword;
                    hasAcceptedTermsAndConditions = loginResponse.acceptedTermsConds;
                    GlobalData.Instance.TournamentEnabled = loginResponse.tournamentEnabled;
                    GlobalData.Instance.UpdatedPlayerData = loginResponse.isProfileDataFilled;
                    // The logo is applied only if the lobby is the active controller when the
                    // fetch finishes.
                    CommonSprites.Instance.FetchAcademyLogo((imageData) =>
                    {
                        if (BaseController.Instance is LobbyController)
                        {
                            LobbyController.Instance.SetAcademyLogo();
                        }
                    });
                    // Opens the local database for this player, which requestPuzzles later reads.
                    SQLConnection.Instance.OpenConnection(loginResponse.playerId);

                    // Save the logged in User in Local Storage
                    LocalStorageUtils.storeLocally("loggedInUser", PlayerInfo.Instance.toJSON());
                    // The course score request and the stored institution depend on the response
                    // carrying an institution; userType must also be above 1 for the request.
                    if (loginResponse.currentInstitution != null)
                    {
                        if (PlayerInfo.Instance.userType > 1)
                        {
                            MessageHandler.Instance.SendMessage(new GetCourseScoreCalculation(), false);
                        }
                        LocalStorageUtils.storeLocally("currentInstitution", GlobalData.Instance.CurrentInstitution.toJSON());
                    }
                    return;
                }
            case LoginStatus.LoginIdNotExist:
                {
                    // The message depends on which identifier was used: a non-empty email means
                    // email login, otherwise mobile.
                    if (PlayerInfo.Instance.email.Length > 0)
                    {
                        error_message = "Email Address does not exist";
                    }
                    else
                    {
                        error_message = "Mobile Number does not exist";
                    }
                    break;
                }
            case LoginStatus.IncorrectPassword:
                {
                    error_message = "Incorrect Password.";
                    break;
                }
            case LoginStatus.LoginIdAlreadyExists:
                {
                    error_title = "Registration Error";
                    if (PlayerInfo.Instance.email.Length > 0)
                    {
                        error_message = "Email Address already exists";
                    }
                    else
                    {
                        error_message = "Mobile Number already exists";
                    }
                    // Only this status gets the two-choice popup, offering Login or Forgot
                    // Password.
                    showGotoLogin = true;
                    break;
                }
        }

        PopupLayer.Instance.HideBusyCursor();
        // Every failed attempt ends the connection and resets its state, so the user can try again
        // from scratch.
        MessageHandler.Instance.DisconnectSocket();
        clearLoginData();
        // On the login screen the error is shown in place. Anywhere else the popup's close
        // callback switches to the login scene.
        if (BaseController.Instance is LoginController)
        {
            if (showGotoLogin)
            {
                ConfirmationPopup loginMultipleErrorPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
                loginMultipleErrorPopup.SetMessage(error_title, error_message);
                loginMultipleErrorPopup.SetYesNoButtonText("Login", "Forgot Password", 30);
                loginMultipleErrorPopup.SetCallback(new ConfirmationPopup.YesCallback(delegate ()
                {
                    LoginController.Instance.ShowLoginView();
                    loginMultipleErrorPopup.hidePopup();
                }), delegate ()
                {
                    LoginController.Instance.ShowForgotPasswordView();
                    loginMultipleErrorPopup.hidePopup();
                });
                loginMultipleErrorPopup.showPopup();
            }
            else
            {
                // Show popup
                InformationPopup loginError = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                if (showForgotPassword)
                {
                    loginError.SetMessage(error_title, error_message, "Forgot Password");
                    loginError.SetCallback(delegate ()
                    {
                        LoginController.Instance.ShowForgotPasswordView();
                        loginError.hidePopup();
                    }, null);
                }
                else if (showCreateAccount)
                {
                    loginError.SetMessage(error_title, error_message, "Create an Account");
                    loginError.SetCallback(delegate ()
                    {
                        LoginController.Instance.ShowRegistrationView();
                        loginError.hidePopup();
                    }, null);
                }
                else
                {
                    loginError.SetMessage(error_title, error_message, "Okay");
                }
                loginError.showPopup();
            }
        }
        else
        {
            // Show popup
            InformationPopup loginError = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            loginError.SetMessage(error_title, error_message, "Okay");
            loginError.PopupCloseCallback = delegate { Scene0Controller.SwitchScene((int)Scene.LoginScene, null); };
            loginError.showPopup();
        }
    }

    /// <summary>
    /// Arrives from the server; on the splash or login screens it holds back validation until the
    /// upgrade is dealt with, and elsewhere it is ignored.
    /// </summary>
    public void OnAppUpgrade(AppUpgrade appUpgrade)
    {
        // Hide busy cursor till login is successful
        PopupLayer.Instance.HideBusyCursor();
        closedAppUpgrade = false;

        if (BaseController.Instance is SplashController || BaseController.Instance is LoginController)
        {
            // Builds without the in-app update path show the popup at once; the others keep the
            // upgrade so Update can run the native flow.
            if (!GlobalData.Instance.IsGooglePlayBuild)
            {
                showAppUpdatePopup(appUpgrade);
            }
            else
            {
                this.appUpgrade = appUpgrade;
            }
        }
        else
        {
            // Outside the first screens the upgrade is dropped and login goes straight on to the
            // terms check.
            this.appUpgrade = null;
            closedAppUpgrade = true;
            checkTermsAndConditions(true);
        }
    }

    /// <summary>
    /// Clears appUpgrade so Update stops polling. Closing the popup marks the upgrade as handled
    /// and resumes the terms check with fromAppUpdate set to true.
    /// </summary>
    private void showAppUpdatePopup(AppUpgrade appUpgrade, bool showInstallView = false)
    {
        AppUpdatePopup updatePopup = PrefabHandler.Instance.getSingleTonPrefabs<AppUpdatePopup>(PopupLayer.Instance.TopPopupLayer);
        updatePopup.SetData(appUpgrade, delegate ()
        {
            updatePopup.hidePopup();
            closedAppUpgrade = true;
            checkTermsAndConditions(true);
        }, showInstallView);
        updatePopup.showPopup();
        this.appUpgrade = null;
    }

    /// <summary>
    /// Stores the server's current game state and starts the terms check. ValidateSession goes out
    /// here only if no upgrade is pending.
    /// </summary>
    public void OnCurrentGameInfo(CurrentGameInfo currentGame)
    {
        currentGameInfo = currentGame;
        checkTermsAndConditions();
    }


    /// <summary>
    /// Skips the popup when the login response said the terms were already accepted. Declining the
    /// terms exits the app.
    /// </summary>
    private void checkTermsAndConditions(bool fromAppUpdate = false)
    {
        if (hasAcceptedTermsAndConditions)
        {
            sendValidateSession(fromAppUpdate);
        }
        else
        {
            TermsAndConditionsPopup termsAndConditions = PrefabHandler.Instance.getSingleTonPrefabs<TermsAndConditionsPopup>(PopupLayer.Instance.Layer3);
            termsAndConditions.SetData(delegate ()
            {
                sendValidateSession(fromAppUpdate);
            }, delegate
            {
                Scene0Controller.Instance.ExitApp();
            });
            termsAndConditions.showPopup();
        }
    }

    private void sendValidateSession(bool fromAppUpdate)
    {
        // Needs both a handled upgrade and the game info, because either can arrive first.
        // Whichever path completes second sends the message.
        if (closedAppUpgrade && currentGameInfo != null)
        {
            ValidateSession message = new ValidateSession();
            MessageHandler.Instance.SendMessage(message);
        }
        // Only the path that did not come from an upgrade clears the downloaded-version marker and
        // deletes any downloaded installer file still on disk.
        if (!fromAppUpdate)
        {
            LocalStorageUtils.clearData("NewVersionDownloaded");
            string downloadedAppLocation = BaseNativeCall.Instance.GetDownloadedAppLocation();

            if (downloadedAppLocation != null && downloadedAppLocation.Length > 0 && File.Exists(downloadedAppLocation))
            {
                File.Delete(BaseNativeCall.Instance.GetDownloadedAppLocation());
            }
        }
    }


    public void OnValidateSession()
    {
        // Replays the stored ABFeatures message into the normal receiver, but only when its
        // version matches the one sent at login.
        if (LocalStorageUtils.hasEntry("ABFeatures" + PlayerInfo.Instance.playerId))
        {
            string message = LocalStorageUtils.getStringValue("ABFeatures" + PlayerInfo.Instance.playerId);
            ABFeatures abFeatures = SocketMessageParser.GetMessage<ABFeatures>(message);
            if (abFeatures.abFeatureVersion == storedABFeaturesVersion)
            {
                SocketMessageParser.Instance.messageReceiver(message);
            }
        }
        // A temporary password blocks navigation until OnUpdatePasswordResponse reports success.
        if (isTemporaryPassword)
        {
            PopupLayer.Instance.HideBusyCursor();
            BaseController.Instance.ShowUpdatePasswordPopup(true);
        }
        else
        {
            continueAfterValidateSession();
        }
    }

    /// <summary>
    /// A failed password update leaves the user on the password popup.
    /// </summary>
    public void OnUpdatePasswordResponse(UpdatePasswordResponse passwordResponse)
    {
        if (passwordResponse.success)
        {
            continueAfterValidateSession();
        }
    }

    /// <summary>
    /// Chooses the landing screen in a fixed priority order, then requests chats, puzzles and
    /// institutions and clears the attempt. It reads currentGameInfo, so OnCurrentGameInfo must
    /// have run first.
    /// </summary>
    private void continueAfterValidateSession()
    {
        PopupLayer.Instance.HideBusyCursor();

        long tempWatchBoardID = LocalStorageUtils.getLongValue("watchBoardID");
        long tempCurrentBoardID = LocalStorageUtils.getLongValue("currentBoardID");
        long tempCompletedBoardID = LocalStorageUtils.getLongValue("completedBoardID");
        Dictionary<string, string> launchData = GlobalData.Instance.LaunchData;
        // Launch values are parsed with int.Parse, which throws on a non-numeric string; missing
        // keys give 0.
        LaunchLinkType linkType = (LaunchLinkType)(launchData.ContainsKey("linkType") ? int.Parse(launchData["linkType"]) : 0);
        int tempBoardId = launchData.ContainsKey("boardId") ? int.Parse(launchData["boardId"]) : 0;

        // Removed at once so a later login cannot reuse the same board link.
        launchData.Remove("linkType");
        launchData.Remove("boardId");

        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            if (BaseController.Instance is SplashController || BaseController.Instance is LoginController)
            {
                RequestChatGroup requestDefaultChat = new RequestChatGroup();
                requestDefaultChat.groupId = GlobalData.Instance.DefaultChatGroupID;
                MessageHandler.Instance.SendMessage(requestDefaultChat);
            }
        }

        // Server state wins over stored and launch state. For example, with no coaching and no
        // server board, a launch boardId of "42" goes to board 42 before any stored board is
        // tried.
        if (currentGameInfo.coachingID > 0)
        {
            BaseController.Instance.SendPlayerCoachingJoin(currentGameInfo.coachingID);
        }
        else if (currentGameInfo.boardId > 0)
        {
            if (currentGameInfo.callID > 0)
            {
                takeUserToArbiterCall(currentGameInfo.boardId, currentGameInfo.callID);
            }
            else
            {
                takeUserToGameTable(currentGameInfo.boardId);
            }
        }
        else if (tempBoardId > 0)
        {
            takeUserToGameTable(tempBoardId);
        }
        else if (tempCompletedBoardID > 0)
        {
            BaseController.Instance.SendCompletedGameWatch(tempCompletedBoardID);
        }
        else if (tempWatchBoardID > 0)
        {
            BaseController.Instance.SendWatchGame(tempWatchBoardID);
        }
        else if (tempCurrentBoardID > 0)
        {
            takeUserToGameTable(tempCurrentBoardID);
        }
        else if (currentTournamentID > 0)
        {
            BaseController.Instance.SendTournamentLobbyRequest(currentTournamentID);
        }
        else if (linkType == LaunchLinkType.PuzzleDiscussionStarted)
        {
            long puzzleId = launchData.ContainsKey("puzzleId") ? long.Parse(launchData["puzzleId"]) : 0;
            if (puzzleId > 0)
            {
                BaseController.Instance.SendPuzzleDiscussRequest(puzzleId);
            }
            else
            {
                takeUserToLobby(null);
            }
        }
        else if (linkType == LaunchLinkType.TournamentLobby)
        {
            // The launch value read here is the "tID" tournament ID.
            long puzzleId = launchData.ContainsKey("tID") ? long.Parse(launchData["tID"]) : 0;
            if (puzzleId > 0)
            {
                BaseController.Instance.SendTournamentLobbyRequest(puzzleId);
            }
            else
            {
                takeUserToLobby(null);
            }
        }
        else if (linkType == LaunchLinkType.SimpleChat || linkType == LaunchLinkType.AddedToChatGroup)
        {
            Dictionary<string, object> loadPuzzles = new Dictionary<string, object>();
            // Requires the launch data to contain ChatGroupID; long.Parse throws when the key is
            // missing or the value is not numeric.
            loadPuzzles.Add("ChatGroupID", long.Parse(launchData["ChatGroupID"]));
            takeUserToChatScreen(loadPuzzles);
        }
        else
        {
            Dictionary<string, object> loadPuzzles = new Dictionary<string, object>();
            if (linkType == LaunchLinkType.WarRequest)
            {
                loadPuzzles.Add("OpenWarZone", WarsListType.WarRequests);
            }
            else if (linkType == LaunchLinkType.CompletedGame)
            {
                loadPuzzles.Add("OpenWarZone", WarsListType.MyWarsHistory);
            }
            else if (linkType == LaunchLinkType.PuzzlePosted)
            {
                loadPuzzles.Add("PuzzlePopup", PuzzleListType.PuzzleRequests);
            }
            else if (linkType == LaunchLinkType.PuzzleDiscussionStarted)
            {
                loadPuzzles.Add("PuzzlePopup", PuzzleListType.MyPuzzles);
            }

            // Otherwise the user stays on the current scene. The lobby is entered when the switch
            // is forced, a link type is set, the scene index is below the lobby, or an online
            // coaching game table is open.
            if (forceSwitchScene || linkType > 0 || GlobalData.Instance.CurrentSceneIndex < (int)Scene.Lobby
                || ((BaseController.Instance!= null && BaseController.Instance is GameTableController) && GameTableController.Instance.IsOnlineCoaching))
            {
                takeUserToLobby(loadPuzzles);
            }
        }

        requestChats();
        requestPuzzles();
        requestMyInstitutionList();

        clearLoginData();
        // Emptied after every route so a deep link is handled only once.
        launchData.Clear();
    }

    private void takeUserToLobby(Dictionary<string, object> loadData)
    {
        Scene0Controller.SwitchScene((int)Scene.Lobby, loadData);
    }

    private void takeUserToChatScreen(Dictionary<string, object> loadData)
    {
        Scene0Controller.SwitchScene((int)Scene.Chat, loadData);
    }

    private void takeUserToGameTable(long boardId)
    {
        BaseController.Instance.SendPlayerJoin(boardId);
    }

    /// <summary>
    /// Rejoins an arbiter call on a board, chosen when the server reports both a board and a call
    /// ID.
    /// </summary>
    private void takeUserToArbiterCall(long boardId, int callId)
    {
        // Send the command
        ArbiterCallRejoinRequest request = new ArbiterCallRejoinRequest();
        request.callID = callId;
        request.boardId = boardId;
        MessageHandler.Instance.SendMessage(request);
    }

    private void requestPuzzles()
    {
        PuzzleListRequest puzzleListRequest = new PuzzleListRequest();
        // Sends the newest completed puzzle ID from the local database, which is opened for this
        // player during login.
        puzzleListRequest.latestStoredPuzzleId = SQLConnection.Instance.GetLatestCompletedPuzzleID();
        MessageHandler.Instance.SendMessage(puzzleListRequest);
    }

    private void requestMyInstitutionList()
    {
        MyInstitutionsRequest request = new MyInstitutionsRequest();
        MessageHandler.Instance.SendMessage(request);
    }

    private void requestChats()
    {
        // Request for Chat List only if we haven't requested yet
        if (!HasReceivedGroupList)
        {
            if (GlobalData.Instance.CurrentInstitutionID > 0)
            {
                GetAllMyAcademyGroups getAllMyGroups = new GetAllMyAcademyGroups();
                getAllMyGroups.institutionId = GlobalData.Instance.CurrentInstitutionID;
                MessageHandler.Instance.SendMessage(getAllMyGroups);
            }
            else
            {
                BaseController.Instance.RequestChatsAtTheLaunch();
            }
        }
    }

    /// <summary>
    /// Resets only per-attempt state, so a new login can start; it does not reset the accepted
    /// terms, the stored ABFeatures version, the pending upgrade or forceSwitchScene.
    /// </summary>
    private void clearLoginData()
    {
        socialLoginPlayerInfo = null;
        IsLoginRunning = false;
        isTemporaryPassword = false;
        closedAppUpgrade = true;
        currentGameInfo = null;
        currentTournamentID = 0;
    }
}
