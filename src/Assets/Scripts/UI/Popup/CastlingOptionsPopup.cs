/*
 * Shows four castling toggles, king side and queen side for white and for black. Each toggle has a
 * greyout overlay for an unavailable option and a checkmark for the current choice. SetData fills
 * both states, clicks toggle the checkmarks of enabled options, and the Selected properties read
 * the checkmarks back, so the checkmark objects' active state is the only selection state kept.
 */
using UnityEngine;

public class CastlingOptionsPopup : BasePopup {
    [SerializeField]
    private GameObject whiteKingGreyout = null;

    [SerializeField]
    private GameObject whiteQueenGreyout = null;

    [SerializeField]
    private GameObject blackKingGreyout = null;

    [SerializeField]
    private GameObject blackQueenGreyout = null;

    [SerializeField]
    private GameObject whiteKingCheckmark = null;

    [SerializeField]
    private GameObject whiteQueenCheckmark = null;

    [SerializeField]
    private GameObject blackKingCheckmark = null;

    [SerializeField]
    private GameObject blackQueenCheckmark = null;

    /// <summary>
    /// A checkmark shows only when its option is both enabled and selected. Because greyed-out
    /// options ignore clicks, a disabled option reads as unselected until the next SetData.
    /// </summary>
    public void SetData(bool selectWhiteKing, bool selectWhiteQueen, bool selectBlackKing, bool selectBlackQueen,
        bool enableWhiteKing, bool enableWhiteQueen, bool enableBlackKing, bool enableBlackQueen) {
        whiteKingGreyout.SetActive(!enableWhiteKing);
        whiteQueenGreyout.SetActive(!enableWhiteQueen);
        blackKingGreyout.SetActive(!enableBlackKing);
        blackQueenGreyout.SetActive(!enableBlackQueen);

        whiteKingCheckmark.SetActive(enableWhiteKing & selectWhiteKing);
        whiteQueenCheckmark.SetActive(enableWhiteQueen & selectWhiteQueen);
        blackKingCheckmark.SetActive(enableBlackKing & selectBlackKing);
        blackQueenCheckmark.SetActive(enableBlackQueen & selectBlackQueen);
    }

    public void OnWhiteCastleKingClicked() {
        // The greyout's active state doubles as the enabled flag, so a click on a greyed-out
        // option neither toggles nor plays a sound.
        if (!whiteKingGreyout.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            whiteKingCheckmark.SetActive(!whiteKingCheckmark.activeSelf);
        }
    }

    public void OnWhiteCastleQueenClicked() {
        if (!whiteQueenGreyout.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            whiteQueenCheckmark.SetActive(!whiteQueenCheckmark.activeSelf);
        }
    }
    public void OnBlackCastleKingClicked() {
        if (!blackKingGreyout.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            blackKingCheckmark.SetActive(!blackKingCheckmark.activeSelf);
        }
    }
    public void OnBlackCastleQueenClicked() {
        if (!blackQueenGreyout.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            blackQueenCheckmark.SetActive(!blackQueenCheckmark.activeSelf);
        }
    }

    /// <summary>
    /// Reflects whichever came last, SetData or a click toggle.
    /// </summary>
    public bool SelectedWhiteKing {
        get {
            return whiteKingCheckmark.activeSelf;
        }
    }

    public bool SelectedWhiteQueen {
        get {
            return whiteQueenCheckmark.activeSelf;
        }
    }

    public bool SelectedBlackKing {
        get {
            return blackKingCheckmark.activeSelf;
        }
    }

    public bool SelectedBlackQueen {
        get {
            return blackQueenCheckmark.activeSelf;
        }
    }
}
