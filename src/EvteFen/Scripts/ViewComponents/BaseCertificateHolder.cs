/*
 * Base view for a certificate display, holding serialized references to text fields, medal and
 * trophy objects, logos and signature images that subclasses fill in. It offers setters for the
 * player name and profile picture, and a helper that hides every trophy and medal and clears the
 * two medal rank labels. Its click handler plays the button sound and then runs a callback that
 * only subclasses can assign. The protected size constants hold maximum dimensions for signatures
 * and logos, for subclasses to use.
 */
using CommonLib;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseCertificateHolder : MonoBehaviour {
    [SerializeField] protected Sprite santuSign, stanySign, evteFenLogo;
    [SerializeField] protected TextMeshProUGUI titleText, sponsoredText, nameText, certificationText, rank, score;
    [SerializeField] protected List<GameObject> trophies;
    [SerializeField] protected GameObject goldMedal, silverMedal, bronzeMedal, medalLeaves;
    [SerializeField] protected TextMeshProUGUI goldMedalRankText, silverMedalRankText;
    [SerializeField] protected Image organiserLogo, organiserSign;
    [SerializeField] protected TextMeshProUGUI organiserSignName;
    [SerializeField] protected GameObject centerSantuSign, rankHolder;
    [SerializeField] protected RectTransform scoreHolder;
    [SerializeField] protected GameObject profilePicHolder;
    [SerializeField] protected Image profilepic;
    /// <summary>
    /// Alternate names for three serialized fields; each returns the same object as the field it
    /// wraps.
    /// </summary>
    protected Sprite garreviaSign => santuSign;
    protected Sprite chessEraLogo => evteFenLogo;
    protected GameObject centerGarreviaSign => centerSantuSign;

    protected const int SIGN_MAX_HEIGHT = 70;
    protected const int SIGN_MAX_WIDTH = 200;
    protected const int STANY_SIGN_SIZE = 145;

    protected const int LOGO_MAX_WIDTH = 150;
    protected const int LOGO_MAX_HEIGHT = 140;

    protected const int SPONSOR_LOGO_MAX_WIDTH = 140;
    protected const int SPONSOR_LOGO_MAX_HEIGHT = 100;

    protected CommonUtils.GenericCallback onClickCallback;

    /// <summary>
    /// Trophies are skipped when the list is null, but the medal objects and both rank labels must
    /// be assigned.
    /// </summary>
    protected void hideAllGoodies() {
        if (trophies != null) {
            foreach (GameObject trophy in trophies) {
                trophy.SetActive(false);
            }
        }
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        medalLeaves.SetActive(false);

        goldMedalRankText.text = "";
        silverMedalRankText.text = "";
    }

    public void UpdateName(string playerName) {
        nameText.text = playerName;
    }

    public void UpdateImage(Sprite sprite) {
        profilepic.sprite = sprite;
    }

    public virtual void SetImageOptions(bool selectedPhoto) {
        profilePicHolder.SetActive(selectedPhoto);
    }

    public virtual string GetName {
        get { return titleText.text; }
    }

    public void OnClick() {
        AudioObject.Instance.PlayButtonClick();
        onClickCallback?.Invoke();
    }
}
