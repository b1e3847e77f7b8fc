/*
 * Displays one tournament-level cheat record: player name, profile picture, switch count and a
 * comma-joined list of opened apps. SetData stores the record and the joined app text, which the
 * two click handlers reuse, so both rely on SetData having run first.
 */
using ClientCommon;
using Messages;
using Mosframe;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FullTournamentCheatDetectionDataRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField] private TextMeshProUGUI playerNameText = null;
    [SerializeField] private Image profilePic = null;
    [SerializeField] private TextMeshProUGUI switchCountText = null;
    [SerializeField] private TextMeshProUGUI openedAppsText = null;

    private TournamentCheatDetection cheatDetectionData;
    private string openedApps = "";

    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        CheatDetectionScrollerData scrollerData = data as CheatDetectionScrollerData;
        SetData(scrollerData.tournameentCheatDetection);
    }

    public void SetData(TournamentCheatDetection data)
    {
        cheatDetectionData = data;
        playerNameText.text = data.name;
        switchCountText.text = data.noOfSwitch.ToString() ?? "";
        ImageHandler.Instance.DownloadProfilePic(data.playerId, data.fbId, data.profilePicType, profilePic, false, true);

        // Reset first because the same row object is refilled for other records.
        openedApps = "";
        foreach (var app in data.openedApps)
        {
            openedApps += app + ", ";
        }
        // Joins with a trailing separator and then cuts the last two characters: apps A and B give
        // "A, B, " and then "A, B"; an empty list leaves the empty string.
        if(openedApps.Length > 0)
        {
            openedApps = openedApps.Substring(0, openedApps.Length - 2);
        }
        openedAppsText.text = openedApps;
    }

    public void OnFullAppDataClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Reuses the joined app text cached by SetData.
        Toast.Instance.ShowToast(cheatDetectionData.name + "\n" + openedApps, 30, Toast.DisplayPosition.Middle);
    }

    public void ClickedOnMe()
    {
        AudioObject.Instance.PlayButtonClick();

        List<string> playingCategories = new List<string>();
        // Maps the record's category IDs to names from the tournament info for ID 0, skipping
        // repeated names.
        foreach (TournamentCategory category in BaseController.Instance.GetTournamentInfo(0L).categoryList)
        {
            if (cheatDetectionData.playingCategories.Contains(category.categoryID) && !playingCategories.Contains(category.categoryName))
            {
                playingCategories.Add(category.categoryName);
            }
        }

        BaseController.Instance.ShowPlayerCheatDetectionPopup(cheatDetectionData.playerId, playingCategories);
    }
}
