/*
 * Boots the app and lives across every scene load. Awake records the screen orientation, parses
 * the launch URL's query into GlobalData, checks the camera and asks native code for launch data.
 * Start waits for LoginHandler, then opens the login scene or shows the splash while logging in
 * again, using either the config username or the stored user. Escape and pause/resume go to popups
 * first, then to the current scene's BaseController. The SwitchScene overloads turn any scene enum
 * into a build index for a single loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene0Controller : MonoBehaviour
{
    public enum SceneViewType
    {
        /// <summary>
        /// CoachingZone has the Lobby build index, so switching to it loads the lobby scene.
        /// </summary>
        CoachingZone = (int)Scene.Lobby
    }

    [SerializeField]
    private Camera myCamera;

    private static Scene0Controller instance;

    public static Scene0Controller Instance
    {
        get
        {
            return instance;
        }
    }

    public Camera MyCamera
    {
        get
        {
            return myCamera;
        }
    }

    private void Awake()
    {
        instance = this;
        // Keeping this object alive lets CallAfterDelay coroutines and the load callbacks outlive
        // scene switches; OnDestroy clears the static instance.
        DontDestroyOnLoad(gameObject);

        // Landscape only when width is strictly greater, so a square screen counts as portrait.
        GlobalData.Instance.IsLandscape = Screen.width > Screen.height;
        GlobalData.Instance.LaunchData = getLaunchURLData();
        GlobalData.Instance.CheckDeviceCamera();
        BaseNativeCall.Instance.GetLaunchData(false);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private IEnumerator Start()
    {
        // LoginHandler sets its instance in its Start
        yield return new WaitUntil(() => LoginHandler.Instance != null);

        bool hasLaunchUser = GlobalData.Instance.HasConfigValue(NameConstants.QUERY_USERNAME);
        if (!hasLaunchUser && !LocalStorageUtils.hasEntry(NameConstants.LOGGED_IN_USER))
        {
            SwitchScene((int)Scene.LoginScene);
            yield break;
        }

        // Log in again while the splash is shown
        SwitchScene((int)Scene.Splash);
        // A config username takes precedence over a user stored on the device.
        if (hasLaunchUser)
        {
            SetupPlayerInfo(true, true);
        }
        else
        {
            // The stored institution is restored only when an entry for it exists.
            PlayerInfo.FromJSON(LocalStorageUtils.getStringValue(NameConstants.LOGGED_IN_USER));
            if (LocalStorageUtils.hasEntry(NameConstants.CURRENT_INSTITUTION))
            {
                GlobalData.Instance.CurrentInstitution = SocketMessageParser.GetMessage<Institution>(LocalStorageUtils.getStringValue(NameConstants.CURRENT_INSTITUTION));
            }
            LoginHandler.Instance.StartLogin(true);
        }
    }

    private void Update()
    {
        // Back reaches the controller only when CloseTopPopup returns false.
        if (Input.GetKeyDown(KeyCode.Escape) && BaseController.Instance != null && !PopupUtils.Instance.CloseTopPopup(true))
        {
            BaseController.Instance.OnBackButtonClicked();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (BaseController.Instance == null)
        {
            return;
        }

        if (pauseStatus)
        {
            BaseController.Instance.OnPause();
        }
        else
        {
            // Popups hear of the resume before the scene's controller does.
            PopupUtils.Instance.OnAppResume();
            BaseController.Instance.OnResume();
        }
    }

    // The scene loads at the next frame, as Unity loads it; its controller gets the load data once its Awake has run.
    public static void SwitchScene(int sceneIndex, Dictionary<string, object> loadData = null)
    {
        // The flag is set here, but nothing in this class clears it.
        SocketMessageParser.Instance.SceneChangeUnderProcess = true;
        SceneManager.LoadSceneAsync(sceneIndex).completed += delegate
        {
            GlobalData.Instance.CurrentSceneIndex = sceneIndex;
            // A null loadData becomes an empty dictionary, so onSceneLoad never receives null. For
            // example, SwitchScene(SceneType.HomeScreen) casts to 3 and loads Lobby.
            BaseController.Instance.onSceneLoad(loadData ?? new Dictionary<string, object>());
        };
    }

    public static void SwitchScene(SceneType scene, Dictionary<string, object> loadData = null)
    {
        SwitchScene((int)scene, loadData);
    }

    public static void SwitchScene(SceneViewType scene, Dictionary<string, object> loadData)
    {
        SwitchScene((int)scene, loadData);
    }

    public static void SwitchScene(SwitchScene scene, Dictionary<string, object> loadData)
    {
        SwitchScene((int)scene, loadData);
    }

    public static void SwitchScene(ViewState.ViewStates scene, Dictionary<string, object> loadData)
    {
        SwitchScene((int)scene, loadData);
    }

    public static void SwitchScene(SceneUtils.SceneId scene, Dictionary<string, object> loadData)
    {
        SwitchScene((int)scene, loadData);
    }

    public void CallAfterDelay(float seconds, CommonUtils.GenericCallback callback)
    {
        StartCoroutine(callAfterDelay(seconds, callback));
    }

    public void CallAfterDelay(float seconds, object data, CommonUtils.GenericCallbackWithData callback)
    {
        // The data is captured in the closure now and handed to the callback when the delay ends.
        CallAfterDelay(seconds, () => callback(data));
    }

    private IEnumerator callAfterDelay(float seconds, CommonUtils.GenericCallback callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    // The login id and password given in the launch URL (u, p)
    public void SetupPlayerInfo(bool startLogin, bool forceSwitchScene)
    {
        PlayerInfo playerInfo = PlayerInfo.Instance;
        playerInfo.ClearData();
        string loginId = GlobalData.Instance.GetConfigValue(NameConstants.QUERY_USERNAME);
        // An id containing '@' is stored as the email; any other id is stored as the mobile
        // number.
        if (loginId.Contains("@"))
        {
            playerInfo.email = loginId;
        }
        else
        {
            playerInfo.mobile1 = loginId;
        }
        // The password is stored as an MD5 hash; if there is no password parameter, the empty
        // string is hashed.
        playerInfo.password = Utilities.MD5Hash(GlobalData.Instance.HasConfigValue(NameConstants.QUERY_PASSWORD) ? GlobalData.Instance.GetConfigValue(NameConstants.QUERY_PASSWORD) : "");
        playerInfo.loginType = PlayerInfo.LoginType.BY_EVTEFEN;

        if (startLogin)
        {
            LoginHandler.Instance.StartLogin(forceSwitchScene);
        }
    }

    public void ExitApp()
    {
        Application.Quit();
    }

    // The query of the launch URL (a link into a game, puzzle, tournament or chat)
    private Dictionary<string, string> getLaunchURLData()
    {
        Dictionary<string, string> launchData = new Dictionary<string, string>();
        // A null URL is treated as empty, which yields an empty dictionary.
        string url = Application.absoluteURL ?? "";
        int queryStart = url.IndexOf('?');
        if (queryStart >= 0)
        {
            foreach (string pair in url.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each pair is split at the first '=' only, and only the value is unescaped.
                // "a=b%3Dc" gives key "a" and value "b=c". A pair without '=' maps to "". Empty
                // pairs from "&&" are skipped, and a repeated key keeps its last value.
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                launchData[keyValue[0].Trim()] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1].Trim()) : "";
            }
        }
        return launchData;
    }
}
