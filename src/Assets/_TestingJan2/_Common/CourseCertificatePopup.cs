/*
 * Builds course certificates for every non-coach member of the given chat groups by rendering each
 * player into the inherited certificate holder in turn and capturing it. SetData gathers the
 * players and, after a half-second delay, starts saveNextCertificate at index 0. Each step sets
 * the name, waits for the profile picture, then runs the inherited takeScreenShot coroutine, whose
 * completion callback moves on to the next index. Names and bytes collect in two parallel lists
 * that DownloadCertificate passes to the save-file prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;

public class CourseCertificatePopup : TournamentCertificatePopup
{
    /// <summary>
    /// Players to render, in group order; a player who belongs to two of the groups is added once
    /// for each group.
    /// </summary>
    private List<BasePlayer> playerList = new List<BasePlayer>();
    /// <summary>
    /// Filled in step with fileDataList by the screenshot coroutine, one entry per captured
    /// certificate, so the two lists stay index-aligned for the save prompt.
    /// </summary>
    private List<string> fileNameList = new List<string>();
    private List<byte[]> fileDataList = new List<byte[]>();
    public void SetData(List<long> groupIDList)
    {
        playerList.Clear();
        if (groupIDList != null)
        {
            foreach (long groupID in groupIDList)
            {
                ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup(groupID);
                if (chatGroup != null && chatGroup.membersList != null)
                {
                    foreach (BasePlayer player in chatGroup.membersList)
                    {
                        if (!player.isCoach)
                            playerList.Add(player);
                    }
                }
            }
        }
        ((CourseCertificateHolder)(object)certificateHolder).SetData(playerList.Count > 0 ? playerList[0].name : "");
        PopupLayer.Instance.ShowBusyCursor(0.0f, 101011);
        Scene0Controller.Instance.CallAfterDelay(0.5f, () =>
        {
            // Both capture lists are emptied only inside the delayed callback, just before the
            // chain restarts at index 0.
            fileNameList.Clear();
            fileDataList.Clear();
            saveNextCertificate(0);
        });
    }

    public override void DownloadCertificate()
    {
        AudioObject.Instance.PlayButtonClick();
        UtilsLayer.Instance.ShowSaveFilePrompt(fileNameList, fileDataList, (path) =>
        {
            hidePopup();
            Toast.Instance.ShowToast("Certificate" + (playerList.Count > 0 ? "s" : "") + " exported successfully.", 2.0f, Toast.DisplayPosition.Bottom);
        });
    }

    /// <summary>
    /// Works as a chain rather than a loop: the next index starts only from the screenshot
    /// callback, which runs after the picture download, so certificates are captured one at a time.
    /// When index reaches playerList.Count the chain ends and the busy cursor is hidden.
    /// </summary>
    private void saveNextCertificate(int index)
    {
        PopupLayer.Instance.ShowBusyCursor(0.0f, 101011);
        if (index < playerList.Count)
        {
            // player is an inherited field, set here so the current certificate refers to this
            // player.
            player = playerList[index];
            certificateHolder.UpdateName(player.name);
            ImageHandler.Instance.DownloadProfilePic(player.playerId,
                                                    player.fbId, 
                                                    player.profilePicType,
                                                    (sprite) =>
                                                    {
                                                        certificateHolder.UpdateImage(sprite);
                                                        PopupLayer.Instance.HideBusyCursor(101011);
                                                        StartCoroutine(takeScreenShot(fileNameList, fileDataList, () =>
                                                        {
                                                            saveNextCertificate(index + 1);
                                                        }));
                                                    });
        }
        else
        {
            PopupLayer.Instance.HideBusyCursor(101011);
        }
    }
}
