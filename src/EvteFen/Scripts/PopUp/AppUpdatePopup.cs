/*
 * Runs the in-app update popup. It either offers the download described by an AppUpgrade message
 * or, when a downloaded package is already on disk, goes straight to the install view. On Google
 * Play builds the update button only opens the URL. Otherwise the unknown-source install
 * permission is checked first, and the user is sent to settings and re-checked until it is
 * granted. A coroutine on Scene0Controller downloads the package to disk, drives the progress bar
 * and stores the "NewVersionDownloaded" flag, so a later call can resume at install. With
 * forcedUpdate set, the Later button is hidden and the dismissable dialogs are replaced.
 */
using CommonLib;
using Messages;
using Mosframe;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static ConfirmationPopup;

public class AppUpdatePopup : BasePopup {

    [SerializeField] GameObject progressHolder;
    [SerializeField] RectTransform progressBar;
    [SerializeField] TextMeshProUGUI progressDark, progressLight, messageText, updateText;
    [SerializeField] GameObject updateButton, laterButton, installButton;
    string downloadURL = "";
    bool forcedUpdate;
    CommonUtils.GenericCallback continueCallback;
    /// <summary>
    /// Width of a full progress bar; the bar is drawn as this times the 0..1 progress, so 0.5 gives
    /// 290.
    /// </summary>
    const int PROGRESS_WIDTH = 580;

    /// <summary>
    /// The install view is chosen when the caller asks for it, or when the stored flag exists and
    /// the package file is present. forcedUpdate is then read from the stored flag, not from
    /// appUpgrade, so the mode the download started with is kept.
    /// </summary>
    public void SetData(AppUpgrade appUpgrade, CommonUtils.GenericCallback continueCallback, bool showInstallView) {
        this.continueCallback = continueCallback;
        if (showInstallView || (LocalStorageUtils.hasEntry("NewVersionDownloaded") && System.IO.File.Exists(BaseNativeCall.Instance.GetDownloadedAppLocation()))) {
            forcedUpdate = LocalStorageUtils.getBooleanValue("NewVersionDownloaded");
            appDownloadComplete();
        } else {
            downloadApp(appUpgrade);
        }
    }

    void downloadApp(AppUpgrade appUpgrade) {
        HeaderText = appUpgrade.header;
        messageText.text = appUpgrade.message;
        updateText.text = appUpgrade.buttonText;
        forcedUpdate = appUpgrade.forcedUpdate;
        downloadURL = appUpgrade.appURL;

        updateButton.SetActive(true);
        installButton.SetActive(false);
        progressHolder.SetActive(false);
        // A forced update centres the lone update button. Otherwise the button mirrors the Later
        // button's X, so Later at 150 puts Update at -150.
        if (forcedUpdate) {
            laterButton.SetActive(false);
            ViewUtils.SetXPos(updateButton.transform, 0);
        } else {
            laterButton.SetActive(true);
            ViewUtils.SetXPos(updateButton.transform, -laterButton.transform.localPosition.x);
        }
    }

    public void OnUpdateClick() {
        AudioObject.Instance.PlayButtonClick();
        if (GlobalData.Instance.IsGooglePlayBuild) {
            Application.OpenURL(downloadURL);
        } else {
            checkIfUpdatePermissionIsGiven(false);
        }
    }

    /// <summary>
    /// isInstalling decides which step resumes once permission is on, and it is carried unchanged
    /// through the settings round trip.
    /// </summary>
    void checkIfUpdatePermissionIsGiven(bool isInstalling) {
        if (BaseNativeCall.Instance.IsUnknownSourceInstallPermissionAllowed()) {
            if (isInstalling)
                continueInstall();
            else
                continueAppDownload();
        } else {
            string header = "Enable Permission";
            string msg = "To access EvteFen's new updates, please enable Install Permission.";
            // A forced update uses a popup that cannot be closed, by button, back key or outside
            // click, so settings is the only way on. The non-forced confirmation offers "Update
            // Later", which hides it and resumes the caller through continueCallback.
            if (forcedUpdate) {
                InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.TopPopupLayer);
                infoPopup.SetMessage(header, msg, "Open Settings");
                infoPopup.ShowCloseButton = false;
                infoPopup.CloseWithBackButton = false;
                infoPopup.CloseWithOutsideClick = false;
                infoPopup.SetCallback(() => {
                    openUnknownSourceInstallSettings(isInstalling);
                    infoPopup.hidePopup();
                });
                infoPopup.showPopup();
            } else {
                ConfirmationPopup confPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.TopPopupLayer);
                confPopup.SetMessage(header, msg);
                confPopup.SetYesNoButtonText("Open Settings", "Update Later", 40);
                confPopup.SetCallback(() => {
                    openUnknownSourceInstallSettings(isInstalling);
                    confPopup.hidePopup();
                }, () => {
                    confPopup.hidePopup();
                    continueCallback?.Invoke();
                });
                confPopup.showPopup();
            }
        }
    }

    void openUnknownSourceInstallSettings(bool isInstalling) {
        BaseNativeCall.Instance.OpenUnknownSourceInstallSettings();
        // After one second the permission is checked again. If it is still off, the permission
        // popup appears again, so this repeats until permission is granted or the user picks
        // Later.
        Scene0Controller.Instance.CallAfterDelay(1f, () => checkIfUpdatePermissionIsGiven(isInstalling));
    }
    /// <summary>
    /// An empty download location falls back to opening the URL. The coroutine is owned by
    /// Scene0Controller, so a non-forced update can hide this popup and continue the app while the
    /// download carries on.
    /// </summary>
    void continueAppDownload() {
        if (BaseNativeCall.Instance.GetDownloadedAppLocation().Length > 0) {
            Scene0Controller.Instance.StartCoroutine(downloadBuild());
            if (!forcedUpdate) {
                hidePopup();
                continueCallback?.Invoke();
            }
        } else {
            Application.OpenURL(downloadURL);
        }
    }

    IEnumerator downloadBuild() {
        yield return null;
        // Any earlier package at the target path is removed before DownloadHandlerFile writes the
        // new one.
        System.IO.File.Delete(BaseNativeCall.Instance.GetDownloadedAppLocation());
        setDownloadProgress(0);
        laterButton.SetActive(false);
        updateButton.SetActive(false);
        installButton.SetActive(false);
        progressHolder.SetActive(true);
        UnityWebRequest request = UnityWebRequest.Get(downloadURL);
        request.downloadHandler = new DownloadHandlerFile(BaseNativeCall.Instance.GetDownloadedAppLocation());
        request.SendWebRequest();
        
        // Progress is polled once per frame until the request finishes.
        while (!request.isDone) {
            setDownloadProgress(request.downloadProgress);
            yield return null;
        }
        // Only connection and protocol errors count as failures. "Try Again" restarts the whole
        // coroutine, including the file delete. The other button sends a support mail with
        // request.error when the update is forced; otherwise it resumes the caller.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError) {
            ConfirmationPopup confpopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confpopup.SetMessage("Download Error", "Download of the new build got interrupted.\nPlease check your internet connection and try again.");
            confpopup.SetYesNoButtonText("Try Again", forcedUpdate ? "Support" : "Later", 40);
            confpopup.ShowCloseButton = false;
            confpopup.CloseWithBackButton = false;
            confpopup.CloseWithOutsideClick = false;
            confpopup.SetCallback(() => {
                Scene0Controller.Instance.StartCoroutine(downloadBuild());
            }, () => {
                if (forcedUpdate)
                    Utilities.SendSupportMail("App Update Error : " + request.error);
                else
                    continueCallback?.Invoke();
            });
            confpopup.showPopup();
        } else {
            // The stored value is the forced flag itself, which SetData reads back later. A forced
            // update installs at once. A non-forced one re-shows the popup that
            // continueAppDownload hid, now in the install view.
            LocalStorageUtils.storeLocally("NewVersionDownloaded", forcedUpdate);
            if (forcedUpdate) {
                continueInstall();
            } else {
                showPopup();
                appDownloadComplete();
            }
        }
    }
    void setDownloadProgress(float value) {
        // Values near the end are snapped to 1 so the text reaches 100%. Without this, 0.9995
        // would truncate to 99.
        if (value > 0.999f)
            value = 1f;
        ViewUtils.SetWidth(progressBar, PROGRESS_WIDTH * value);
        // The int cast truncates, so 0.427 shows "42%".
        progressLight.text = progressDark.text = "Downloaded : " + ((int)(value * 100)).ToString() + "%";
    }
    void appDownloadComplete() {
        HeaderText = "Install New Version";
        messageText.text = "A new version of the application is ready to install.";
        updateButton.SetActive(false);
        installButton.SetActive(true);
        progressHolder.SetActive(false);
        if (forcedUpdate) {
            laterButton.SetActive(false);
            ViewUtils.SetXPos(installButton.transform, 0);
        } else {
            laterButton.SetActive(true);
            ViewUtils.SetXPos(installButton.transform, -laterButton.transform.localPosition.x);
        }
    }

    public void OnInstallClick() {
        AudioObject.Instance.PlayButtonClick();
        continueInstall();
    }

    /// <summary>
    /// The app exits right after the install call. Without permission, control goes back to the
    /// permission flow with isInstalling set.
    /// </summary>
    void continueInstall() {
        if (BaseNativeCall.Instance.IsUnknownSourceInstallPermissionAllowed()) {
            BaseNativeCall.Instance.InstallDownloadedApp();
            Scene0Controller.Instance.ExitApp();
        } else {
            checkIfUpdatePermissionIsGiven(true);
        }
    }
    /// <summary>
    /// Only resumes the caller; this handler does not hide the popup.
    /// </summary>
    public void OnLaterClick() {
        AudioObject.Instance.PlayButtonClick();
        continueCallback?.Invoke();
    }
}
