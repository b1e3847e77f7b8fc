/*
 * Fills one certificate team-player row: SetData sets the name and requests the profile picture,
 * while ShowPhoto toggles the picture and shifts the name to fit.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CertificateTeamPlayer : MonoBehaviour
{
    [SerializeField] private Image profilePic;
    [SerializeField] private GameObject profilePicMask;
    [SerializeField] private GameObject profilePicRing;
    [SerializeField] private TextMeshProUGUI playerName;

    public void SetData(PrizeItem prize, List<long> c_vc)
    {
        // c_vc needs at least two ids; a player matching the first gets "(C) " even if also
        // matching the second, e.g. c_vc [5, 9] with id 9 gives "(VC) ".
        playerName.text = (c_vc[0] == prize.player.playerId ? "(C) " : c_vc[1] == prize.player.playerId ? "(VC) " : "") + prize.player.name;
        ImageHandler.Instance.DownloadProfilePic(prize.player.playerId, prize.player.fbId, prize.player.profilePicType, profilePic, true);
    }

    public void ShowPhoto(bool showPhoto)
    {
        profilePicMask.SetActive(showPhoto);
        profilePicRing.SetActive(showPhoto);
        // Without the photo the name's left inset drops from 90 to 0, reclaiming that space.
        int offsetMin = showPhoto ? 90 : 0;
        playerName.transform.GetComponent<RectTransform>().offsetMin = new Vector2(offsetMin, 0);
    }
}
