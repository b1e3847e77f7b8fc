/*
 * One player slot in a search view, which either shows a player with name, picture and joined
 * mark, or is cleared to the default picture with an optional searching icon.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class SearchPlayerProfile : MonoBehaviour
{
    [SerializeField] Image profilePic;
    [SerializeField] Text playerName;
    [SerializeField] GameObject searchingIcon;
    [SerializeField] GameObject joinedIcon;

    public void SetPlayer(BasePlayer player, bool hasJoined)
    {
        playerName.text = player.name;
        searchingIcon.SetActive(false);
        joinedIcon.SetActive(hasJoined);
        // The picture is assigned through ImageHandler, which sets the sprite immediately from its
        // cache or falls back to the default.
        ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, profilePic, false, true);
    }

    public void ClearPlayer(bool showSearching)
    {
        playerName.text = "";
        searchingIcon.SetActive(showSearching);
        joinedIcon.SetActive(false);
        // Clearing restores the default single profile picture, so no earlier player's face
        // remains.
        profilePic.sprite = CommonSprites.Instance.SingleProfilePic;
    }
}
