/*
 * Acts as a platform bridge: Instance lazily builds one shared object whose concrete class depends
 * on the running platform, and the base methods give do-nothing or fixed default answers that the
 * platform classes can override. GetLaunchData merges the URL query with a stored server value,
 * passes the result to GlobalData, decides production mode from it and may start player setup.
 * OpenedApps lists running process names, with optional filtering and a count for repeated names.
 * OnDestroy drops the shared object so the next Instance access detects the platform again and
 * rebuilds it.
 */
using UnityEngine;
using Ookii.Dialogs;
using System.Net.NetworkInformation;
using CommonLib;
using System.Collections.Generic;
using System;
using System.Linq;

public class BaseNativeCall
{
    static BaseNativeCall instance = null;
    public static BaseNativeCall Instance
    {
        get
        {
            if(instance == null)        
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    instance = new AndroidNativeCall();
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    instance = new IPhoneNativeCall();
                }
                else if (Application.platform == RuntimePlatform.LinuxPlayer ||
                               Application.platform == RuntimePlatform.LinuxEditor ||
                               Application.platform == RuntimePlatform.WindowsPlayer ||
                               Application.platform == RuntimePlatform.WindowsEditor ||
                               Application.platform == RuntimePlatform.OSXEditor ||
                               Application.platform == RuntimePlatform.OSXPlayer)
                {
                    instance = new StandaloneNativeCall();
                }
                else
                {
                    // Any platform not listed above gets this base class, so every call returns
                    // the defaults defined below.
                    instance = new BaseNativeCall();
                }
                // Runs once, right after creation and before the first caller receives the
                // instance; the base version does nothing.
                instance.initEngineCallBackSystem();
            }
            return instance;
        }
        
    }
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string NativeGenericData
    {
        get;
        set;
    } = "";

    /// <summary>
    /// Protected, so objects come only from Instance or from subclasses.
    /// </summary>
    protected BaseNativeCall()
    {

    }
            
    public static void OnDestroy()
    {
        // Clearing the field makes the next Instance access create and initialise a new object.
        instance = null;
    }

    public virtual bool IsUnknownSourceInstallPermissionAllowed()
    {
        return true;
    }

    public virtual void OpenUnknownSourceInstallSettings()
    {

    }

    #region Vibration

    //--------------------------------------Vibration---------------------------------------
    public void Vibrate(long timeInMilli = 1000)
    {
        // The stored user setting gates vibration: startVibration is called only when this flag is
        // true, and the base startVibration is empty.
        bool isVibrationOn = LocalStorageUtils.getBooleanValue("vibration on/off");
        if (isVibrationOn)
        {
            startVibration(timeInMilli);
        }
    }

    protected virtual void startVibration(long timeInMilli)
    {
    }

    #endregion

    public virtual void GetLaunchData(bool loginImmediately)
    {
        //* Retrieve URL and server value.
        //*Get the query text
        string tempServer = LocalStorageUtils.getStringValue("CurrentServer");
        string tempQueryParam = "";

        // For example, "page?server=s1&u=7" splits on "?" into two pieces, and the query becomes
        // "server=s1&u=7"; any text after a second "?" is discarded.
        string absoluteURL = Application.absoluteURL;
        if (absoluteURL != null && absoluteURL.Contains("?"))
        {
            string[] splitArr = { "?" };
            string[] tempMultipleData = absoluteURL.Split(splitArr, StringSplitOptions.RemoveEmptyEntries);
            if (tempMultipleData.Length > 1)
            {
                tempQueryParam = tempMultipleData[1];

            }
        }

        // When the query names a server, the loop finds the "server" key; if its value is empty
        // the whole query is cleared, so "server=&u=7" stores "". A key such as "gameserver=1"
        // passes this check but never matches in the loop, and the query is stored unchanged.
        if (tempQueryParam.Contains("server="))
        {
            string[] keyValuePairArr = tempQueryParam.Split('&');

            int length = keyValuePairArr.Length;
            for (int i = 0; i < length; i++)
            {
                string[] singleKeyValuePair = keyValuePairArr[i].Split('=');
                string tValueData = singleKeyValuePair.Length > 1 && singleKeyValuePair[1] != null ? singleKeyValuePair[1] : "";
                if (singleKeyValuePair[0] != null && singleKeyValuePair[0].Length > 0 && singleKeyValuePair[0].Equals("server"))
                {
                    if (tValueData == null || tValueData.Length == 0)
                    {
                        tempQueryParam = "";
                    }
                    break;
                }
            }

            LocalStorageUtils.storeLocally("CurrentServer", tempQueryParam);
        }
        else if (tempServer.Length > 0)
        {
            // With no server in the URL, the stored query is appended, so "u=7" plus a stored
            // "server=s1" becomes "u=7&server=s1"; with no URL query at all, only the stored value
            // is used.
            if (tempQueryParam.Length > 0)
            {
                tempQueryParam += "&";
            }
            tempQueryParam += tempServer;

        }

        GlobalData.Instance.SetURLQuery(tempQueryParam);

        if (GlobalData.Instance.HasConfigValue("server"))
        {
            // Production only when the server value exactly equals this host; any other value
            // means staging.
            GlobalData.Instance.IsProduction = GlobalData.Instance.GetConfigValue("server").Equals("www.boardgame-live.example");
        }
        else
        {
            // A missing server value counts as production.
            GlobalData.Instance.IsProduction = true;
        }

        if (!GlobalData.Instance.IsProduction)
        {
            // The CurrentServer read and write above both happen before this prefix is assigned.
            LocalStorageUtils.NAME_PREFIX = "Stage_";
        }

        // Player setup starts only when the caller asks for it and the query supplied "u".
        if (loginImmediately && GlobalData.Instance.HasConfigValue("u"))
        {
            Scene0Controller.Instance.SetupPlayerInfo(true, true);
        }
    }


    public virtual void initEngineCallBackSystem()
    {

    }

    //----------------------------------Permissions............................

    public virtual void askSingleAndroidPermission(string permissionType)
    {
       
    }
    public virtual bool isPermissionGiven(string permissionType)
    {
        // The base class reports every permission as not given.
        return false;
    }

    public virtual void callToPlatform(string TAG, object data)
    {

    }
    //------------------------------------Permissions End----------------

    public virtual string GetDownloadedAppLocation()
    {
        return "";
    }

    public virtual void InstallDownloadedApp()
    {

    }

    public virtual void CheckForInAppUpdate()
    {
        
    }

    public virtual void CallInAppUpdate(bool isMandatory)
    {

    }

    /// <summary>
    /// The base class reports usage rights as granted.
    /// </summary>
    public virtual bool CheckUsageRights()
    {
        return true;
    }

    public virtual void OpenAppUsageSettings()
    {
        
    }

    public virtual List<string> OpenedApps(List<string> filterList)
    {
        // Filter entries are matched as substrings of the lowercased process name, so only
        // lowercase entries can match; three names are always excluded. An empty or null filter
        // keeps every live process.
        List<string> processList = new List<string>();

        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

        var runningProcess = new Dictionary<string, int>();
        foreach (System.Diagnostics.Process p in processes)
        {
            try
            {
                // Exited processes are skipped. Processes that throw the caught exceptions while
                // being inspected are logged and left out.
                if(p.HasExited)
                {

                }
                else if(p.ProcessName!=null && p.ProcessName.Length > 0)
                {
                    if(filterList != null && filterList.Count>0)
                    {
                        foreach (var item in filterList)
                        {
                            string pName = p.ProcessName.ToLower();
                            if (!pName.Equals("chess era") && !pName.Equals("evtefen") && !pName.Equals("explorer.exe") 
                                && pName.Contains(item))
                            {
                                addToRunningProcessDictionary(runningProcess, p.ProcessName);
                            }
                        }
                    }
                    else
                    {
                        addToRunningProcessDictionary(runningProcess, p.ProcessName);
                    }
                   
                }
            }
            catch (InvalidOperationException)
            {
                Debug.Log("***** InvalidOperationException was caught!");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                Debug.Log("***** Win32Exception was caught!");
            }
        }
        foreach (var item in runningProcess.Keys)
        {
            // A name seen more than once gets its count appended, so three "notepad" entries
            // become "notepad_3", while a single one stays "notepad".
            processList.Add(item + (runningProcess[item] <= 1 ? "" : "_" + runningProcess[item]));
        }

        return processList;
    }

    public virtual void CopyStockfishEngine()
    {

    }

    public virtual string GetStockfishEngineLocation()
    {
        return "";
    }

    public virtual string GetEvalScore(string fen, string moves, int timeToCheckInMilli)
    {
        // The base class returns an empty string from this engine query and from the ones below.
        return "";
    }

    public virtual string GetBestMoveListWithScore(string fen, string moves, int timeToCheckInMilli)
    {
        return "";
    }

    public virtual string GetBestMoveList(string fen, string moves, int timeToCheckInMilli)
    {
        return "";
    }

    public virtual string GetNextBestMove(string fen, string moves, int timeToCheckInMilli)
    {
        return "";
    }

    protected void addToRunningProcessDictionary(Dictionary<string, int> runningProcess , string processName)
    {
        // Counts how many times each process name has been seen, starting at 1.
        if(runningProcess.ContainsKey(processName) == true)
        {
            runningProcess[processName] = runningProcess[processName] + 1;
        }
        else
        {
            runningProcess.Add(processName, 1);
        }
    }
}
