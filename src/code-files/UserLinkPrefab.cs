/*
 * Row view for a user list in a Mosframe dynamic scroll view. onUpdateItem gets a
 * UserLinkPrefabData and fills the name, email, mobile, profile picture, membership badge and
 * batch text. Update checks the data's myBatchListChanged flag every frame and redraws the batch
 * text when it is set; UsersScrollPanel.HandleChatGroup sets that flag. UserLinkPrefabData holds
 * the profile, its batches and the flag, and also does search matching and sets the row height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Messages;
using static CommonLib.CommonUtils;
using static Messages.MessageDataConstants;
using static SQLiteConstants;

public class UserLinkPrefab : UIBehaviour, Mosframe.IDynamicScrollViewItem
{
    /// <summary>
    /// Each black text gets the same content as its normal counterpart.
    /// </summary>
    [SerializeField] private Text blackUsername, blackEmail, blackMobile;
    [SerializeField] private Text username, email, mobile;
    [SerializeField] private Image profilePic;
    
    [SerializeField] private GameObject membershipBG, goldBG, silverBG, bronzeBG;
    [SerializeField] private GameObject statisticsButton;
    [SerializeField] private TMPro.TMP_Text batchesText;
    /// <summary>
    /// Data of the row currently shown; replaced by onUpdateItem and cleared by Remove.
    /// </summary>
    private UserLinkPrefabData playerData = null;

    public void onUpdateItem(int index, Mosframe.DynamicScrollViewData data)
    {
        // The scroll view must supply UserLinkPrefabData here, or the cast throws.
        UserLinkPrefabData userListData = (UserLinkPrefabData)data;
        setUserLink(userListData);
    }

    private void setUserLink(UserLinkPrefabData playerData)
    {
        this.playerData = playerData;

        // The statistics button is hidden each time a row is filled.
        statisticsButton.SetActive(false);
        username.text = blackUsername.text = this.playerData.basicPlayerProfile.name;

        string emailStr = this.playerData.basicPlayerProfile.email;
        // A null or empty email shows "Email : -".
        email.text = blackEmail.text = (emailStr != null && !emailStr.Equals("")) ? emailStr : "Email : " + "-";

        // Joins the two numbers with ", ". "111" and "222" give "111, 222"; only mobile2 "222"
        // gives "222"; neither gives "Mobile : -".
        string mobileStr = "";
        if (this.playerData.basicPlayerProfile.mobile1 != null)
        {
            mobileStr = this.playerData.basicPlayerProfile.mobile1;
        }
        if (this.playerData.basicPlayerProfile.mobile2 != null && this.playerData.basicPlayerProfile.mobile2.Length > 0)
        {
            mobileStr = mobileStr + (mobileStr.Length > 0 ? ", " : "") + this.playerData.basicPlayerProfile.mobile2;
        }
        mobile.text = blackMobile.text = (mobileStr != null && !mobileStr.Equals("")) ? mobileStr : "Mobile : " + "-";

        ImageHandler.Instance.DownloadProfilePic(playerData.basicPlayerProfile.playerId, playerData.basicPlayerProfile.fbId, playerData.basicPlayerProfile.profilePicType,
            profilePic, true, true);

        // All badges are cleared first so a refilled row shows only the current one. Only the
        // exact names Gold, Silver and Bronze show a badge; any other name also hides
        // membershipBG.
        goldBG.SetActive(false);
        silverBG.SetActive(false);
        bronzeBG.SetActive(false);

        bool activeMembershipBG = false;
        switch (this.playerData.basicPlayerProfile.packageName)
        {
            case "Gold":
                activeMembershipBG = true;
                goldBG.SetActive(true);
                break;
            case "Silver":
                activeMembershipBG = true;
                silverBG.SetActive(true);
                break;
            case "Bronze":
                activeMembershipBG = true;
                bronzeBG.SetActive(true);
                break;
        }
        membershipBG.SetActive(activeMembershipBG);

        updateBatchsText();
    }

    private void Update()
    {
        // The flag is cleared before the redraw, so one change causes one refresh.
        if (playerData != null && playerData.myBatchListChanged)
        {
            playerData.myBatchListChanged = false;
            updateBatchsText();
        }
    }

    /// <summary>
    /// Needs joinedBatches to be non-null. Names are joined and the trailing ", " is cut: "A" and
    /// "B" give "&lt;b&gt;Batches : &lt;/b&gt;A, B". No batches gives "Not assigned to any batch.".
    /// </summary>
    private void updateBatchsText()
    {
        string temp = "";
        foreach (ChatGroup group in playerData.joinedBatches)
        {
            temp += group.groupName + ", ";
        }
        if (temp.Length > 0)
        {
            temp = "<b>Batches : </b>" + temp.Substring(0, temp.Length - 2); ;
        }
        else
        {
            temp = "Not assigned to any batch.";
        }
        batchesText.text = temp;
    }

    /// <summary>
    /// 0 when the row holds no data.
    /// </summary>
    public long PlayerID
    {
        get
        {
            if (playerData != null)
            {
                return playerData.basicPlayerProfile.playerId;
            }
            return 0;
        }
    }

    /// <summary>
    /// Drops the data, which also stops Update's polling, and hides the row.
    /// </summary>
    public void Remove()
    {
        playerData = null;
        gameObject.SetActive(false);
    }

    public void OnProfileEditClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Asks BaseController for this player's full profile; needs data to be set.
        BaseController.Instance.SendGetSinglePlayerProfile(playerData.basicPlayerProfile.playerId);
    }

    public void OnStatisticsClick()
    {
        AudioObject.Instance.PlayButtonClick();
    }

    public void OnBatchesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Uses the single PlayerBatchPopup on Layer2, filled with this player's profile and
        // batches.
        PlayerBatchPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerBatchPopup>(PopupLayer.Instance.Layer2);
        popup.SetData(playerData.basicPlayerProfile, playerData.joinedBatches);
        popup.showPopup();
    }
}

/// <summary>
/// Row data kept by UsersScrollPanel: the profile, the groups the player belongs to, and a flag
/// that tells the row to redraw its batches.
/// </summary>
public class UserLinkPrefabData : Mosframe.DynamicScrollViewData
{
    public BasicPlayerProfile basicPlayerProfile;
    public List<ChatGroup> joinedBatches;
    public bool myBatchListChanged = false;
    /// <summary>
    /// Case-insensitive substring match on name, email and both mobiles, skipping null fields; then
    /// on batch names if those fail. For example, "ann" matches "Joanna".
    /// </summary>
    public bool HasSearchString(string searchString)
    {
        bool hasSearchString = ((basicPlayerProfile.name != null && basicPlayerProfile.name.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1) ||
              (basicPlayerProfile.email != null && basicPlayerProfile.email.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1) ||
              (basicPlayerProfile.mobile1 != null && basicPlayerProfile.mobile1.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1) ||
              (basicPlayerProfile.mobile2 != null && basicPlayerProfile.mobile2.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1));

        if(!hasSearchString && joinedBatches != null)
        {
            foreach(ChatGroup cg in joinedBatches)
            {
                // Batch names are read without a null check.
                if(cg.groupName.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1)
                {
                    hasSearchString = true;
                    break;
                }
            }
        }

        return hasSearchString;
    }

    public override void SetItemSize()
    {
        // Each row has a fixed height of 220.
        itemSize = 220;
    }
}
