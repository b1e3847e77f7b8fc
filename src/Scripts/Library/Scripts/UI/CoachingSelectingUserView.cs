/*
 * One selectable player tile. Selection is stored as the alpha of selectedBG and rightMark: 1 when
 * selected, 0.25 when not, and 0 when the tile cannot be selected; IsSelected reads it back
 * against 0.5. A tap goes to OnSelect, which either passes the toggle to a callback owner or flips
 * the tile itself, and ClearPlayer empties and hides the tile.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;

public class CoachingSelectingUserView : MonoBehaviour
{
    [SerializeField]
    Image selectedBG, rightMark;
    [SerializeField]
    Image playerPic;
    [SerializeField]
    Text nameText, otherInformationText;

    BasePlayer playerData;
    bool canSelect;

    public delegate void UserSelectCallback(bool isSelect, bool callbackAfterSelection, params long[] playersList);
    UserSelectCallback onSelectCallback;

    /// <summary>
    /// Below the 0.5 threshold used by IsSelected and OnSelect, but above 0, so the mark stays
    /// faintly visible.
    /// </summary>
    const float NON_SELECTED_ALPHA = 0.25f;

    private void Awake()
    {
        if (rightMark != null)
        {
            rightMark.gameObject.SetActive(true);
            selectedBG.gameObject.SetActive(true);
        }
    }

    public void SetData(BasePlayer playerData, string otherInformation, bool isSelected, bool canSelect, UserSelectCallback selectCallback)
    {
         if(otherInformationText != null)
        {
            otherInformationText.text = otherInformation;
        }
        SetData(playerData, isSelected, canSelect, selectCallback);
    }

    /// <summary>
    /// Activates the tile and replaces the callback; a null callback makes OnSelect toggle the tile
    /// itself.
    /// </summary>
    public void SetData(BasePlayer playerData, bool isSelected, bool canSelect, UserSelectCallback selectCallback)
    {
        gameObject.SetActive(true);
        this.playerData = playerData;
        nameText.text = this.playerData.name;
        this.canSelect = canSelect;

        onSelectCallback = selectCallback;

        ImageHandler.Instance.DownloadProfilePic(this.playerData.playerId, this.playerData.fbId, this.playerData.profilePicType, playerPic);

        if (rightMark != null)
        {
            // When the tile cannot be selected the alpha stays 0, so IsSelected is false and
            // SelectView leaves it alone. Otherwise the current player counts as selected when
            // GetTournamentItem(0) returns null: with isSelected false the alpha is still 1.
            float alpha = 0;
            if (this.canSelect)
            {
                alpha = (isSelected || (BaseController.Instance.GetTournamentItem(0) == null && this.playerData.playerId == PlayerInfo.Instance.playerId)) ? 1 : NON_SELECTED_ALPHA;
            }
            rightMark.gameObject.SetActive(true);
            selectedBG.gameObject.SetActive(true); 
            ViewUtils.SetAlpha(rightMark, alpha);
            ViewUtils.SetAlpha(selectedBG, alpha);
        }
    }

    public void OnSelect()
    {
        bool isOnlineCoaching = (BaseController.Instance is GameTableController) && GameTableController.Instance.IsOnlineCoaching;

        // Without a callback, during online coaching on the game table, the controlling coach's
        // tile cannot be toggled and a toast is shown instead.
        if(onSelectCallback == null && isOnlineCoaching && playerData.playerId == GameTableController.Instance.ControllingCoachID)
        {
            AudioObject.Instance.PlayButtonClick();
            Toast.Instance.ShowToast("You cannot remove a controlling coach.", 2);
            return;
        }

        if (rightMark != null && canSelect)
        {
            AudioObject.Instance.PlayButtonClick();
            // An alpha below 0.5 means unselected, so the tap requests selection and the opposite
            // otherwise; the callback receives only this tile's id.
            if (onSelectCallback != null)
                onSelectCallback.Invoke(selectedBG.color.a < 0.5f, true, new long[] { playerData.playerId });
            else
                SelectView(selectedBG.color.a < 0.5f);
        }
    }

    /// <summary>
    /// Has no effect when the tile cannot be selected or has no mark.
    /// </summary>
    public void SelectView(bool select)
    {
        if (rightMark != null && canSelect)
        {
            var alpha = select ? 1.0f : NON_SELECTED_ALPHA;
            ViewUtils.SetAlpha(rightMark, alpha);
            ViewUtils.SetAlpha(selectedBG, alpha);
        }
    }

    public bool IsSelected
    {
        get
        {
            if (selectedBG != null)
                return selectedBG.color.a > 0.5f;
            return false;
        }
    }

    /// <summary>
    /// -1 marks an empty tile; the group view treats only IDs above 0 as holding a player.
    /// </summary>
    public long ID
    {
        get
        {
            if (playerData == null)
                return -1;
            return playerData.playerId;
        }
    }

    public string PlayerName
    {
        get
        {
            if (playerData == null)
                return "";
            return playerData.name;
        }
    }

    /// <summary>
    /// Clearing playerData makes ID return -1 and PlayerName return an empty string, and the
    /// profile picture goes back to the placeholder sprite.
    /// </summary>
    public void ClearPlayer()
    {
        selectedBG.gameObject.SetActive(false);
        rightMark.gameObject.SetActive(false);
        playerPic.sprite = CommonSprites.Instance.SingleProfilePicBig;
        nameText.text = "";
        if (otherInformationText != null)
        {
            otherInformationText.text = "";
        }
        playerData = null;
        gameObject.SetActive(false);
    }
}
