/*
 * Wraps the StandaloneFileBrowser native dialogs so other code can pick a file to load, choose a
 * folder to write one or more files into, or pick a save path, with results handed back through
 * CommonUtils.GenericCallbackWithData. A single UtilsLayer component registers itself in Awake as
 * the shared Instance and survives scene loads. Each method is synchronous: the dialog returns,
 * then any file writing happens, then the callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using SFB;
using Newtonsoft.Json.Linq;
using CommonLib;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class UtilsLayer : MonoBehaviour
{
    #region Instance
    /// <summary>
    /// Set only in Awake, so Instance is null until a UtilsLayer has awoken, and a later
    /// UtilsLayer's Awake replaces it.
    /// </summary>
    private static UtilsLayer instance;
    public static UtilsLayer Instance
    {
        get { return instance; }
    }
    private void Awake()
    {
        DontDestroyOnLoad(this);
        instance = this;
    }
    #endregion

    #region File Loader
    public void ShowLoadFileDialog(string popupHeader, string filterName, string[] filterExtensions, CommonUtils.GenericCallbackWithData onLoadCallback)
    {
        // Edits the caller's array in place: any entry containing a dot loses its first character,
        // so ".json" becomes "json".
        for (int i = 0; i < filterExtensions.Length; i++)
        {
            if (filterExtensions[i].Contains("."))
            {
                filterExtensions[i] = filterExtensions[i].Substring(1);
            }
        }

        var extensions = new[]
        {
            new ExtensionFilter(filterName, filterExtensions)
        };

        // Multiselect is false, so only paths[0] is used.
        string[] paths = StandaloneFileBrowser.OpenFilePanel(popupHeader, "", extensions, false);
        if (onLoadCallback != null)
        {
            if (paths.Length > 0)
            {
                onLoadCallback(paths[0]);
            }

            else
            {
                // The callback still runs when nothing is chosen, receiving an empty string.
                onLoadCallback("");
            }
        }
    }
    #endregion

    #region File Saver
    public void ShowSaveFilePrompt(string fileName, string fileData, CommonUtils.GenericCallbackWithData onSaveCallback)
    {
        string[] paths = StandaloneFileBrowser.OpenFolderPanel("Select Folder", "", false);
        // When no folder is chosen, nothing is written and the callback is not called.
        if (paths == null || paths.Length == 0)
        {
            return;
        }
        // The file path is the chosen folder, "/" and fileName.
        File.WriteAllText(paths[0] + "/" + fileName, fileData);

        if (onSaveCallback != null)
        {
            onSaveCallback(paths[0]);
        }
    }

    public void ShowSaveFilePrompt(List<string> fileNameList, List<string> fileDataList, CommonUtils.GenericCallbackWithData onSaveCallback)
    {
        // The count comes from fileNameList, and fileDataList is read by the same index, so both
        // lists are expected to pair up entry by entry.
        int count = fileNameList.Count;
        string[] paths = StandaloneFileBrowser.OpenFolderPanel("Select Folder", "", false);
        if (paths == null || paths.Length == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            File.WriteAllText(paths[0] + "/" + fileNameList[i], fileDataList[i]);
        }

        if (onSaveCallback != null)
        {
            onSaveCallback(paths[0]);
        }
    }

    /// <summary>
    /// Same as the string overload, but each entry is written as raw bytes.
    /// </summary>
    public void ShowSaveFilePrompt(List<string> fileNameList, List<byte[]> fileDataList, CommonUtils.GenericCallbackWithData onSaveCallback)
    {
        int count = fileNameList.Count;
        string[] paths = StandaloneFileBrowser.OpenFolderPanel("Select Folder", "", false);
        if (paths == null || paths.Length == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            File.WriteAllBytes(paths[0] + "/" + fileNameList[i], fileDataList[i]);
        }

        if (onSaveCallback != null)
        {
            onSaveCallback(paths[0]);
        }
    }

    public void ShowSaveFileDialog(string popupHeader, string filterName, string[] filterExtensions, CommonUtils.GenericCallbackWithData onSaveCallback)
    {
        for (int i = 0; i < filterExtensions.Length; i++)
        {
            if (filterExtensions[i].Contains("."))
            {
                filterExtensions[i] = filterExtensions[i].Substring(1);
            }
        }

        var extensions = new[]
        {
            new ExtensionFilter(filterName, filterExtensions)
        };

        string path = StandaloneFileBrowser.SaveFilePanel(popupHeader, "", "", extensions);
        // An empty path skips the callback entirely, unlike the load dialog.
        if (onSaveCallback != null && path.Length > 0)
        {
            string fullPath = "";
            // Builds fullPath as a character-by-character copy of path.
            for (int i = 0; i < path.Length; i++)
            {
                fullPath += path[i].ToString();
            }
            onSaveCallback(fullPath);
        }
    }
    #endregion

}
