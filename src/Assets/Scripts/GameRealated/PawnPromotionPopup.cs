/*
 * Asks which piece a pawn promotes to and returns the piece's letter through a callback.
 * ShowPawnPromotionPopup sets the four piece images for the pawn's color. A click returns Q, R, B
 * or N, upper case for white and lower case for black. The last popup to run Awake is reachable
 * through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PawnPromotionPopup : BasePopup
{
    private static PawnPromotionPopup instance;

    [SerializeField] private Image queenImage, rookImage, bishopImage, knightImage;

    public delegate void PawnPromotionDelegate(string promotedPawn);

    private PawnPromotionDelegate promotionCallback;
    private bool isWhitePawn;

    public static PawnPromotionPopup Instance
    {
        get { return instance; }
    }

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    public void ShowPawnPromotionPopup(bool isWhitePawn, PawnPromotionDelegate promotionCallback)
    {
        this.isWhitePawn = isWhitePawn;
        this.promotionCallback = promotionCallback;
        queenImage.sprite = PawnSprites.Instance.getPawnSprite(isWhitePawn ? "Q" : "q");
        rookImage.sprite = PawnSprites.Instance.getPawnSprite(isWhitePawn ? "R" : "r");
        bishopImage.sprite = PawnSprites.Instance.getPawnSprite(isWhitePawn ? "B" : "b");
        knightImage.sprite = PawnSprites.Instance.getPawnSprite(isWhitePawn ? "N" : "n");
        showPopup();
    }

    public void OnQueenClick()
    {
        selectPawn("Q");
    }

    public void OnRookClick()
    {
        selectPawn("R");
    }

    public void OnBishopClick()
    {
        selectPawn("B");
    }

    public void OnKnightClick()
    {
        selectPawn("N");
    }

    private void selectPawn(string pawnName)
    {
        AudioObject.Instance.PlayButtonClick();
        // The callback is cleared before hiding and calling, so further clicks before the next
        // ShowPawnPromotionPopup call nothing.
        PawnPromotionDelegate callback = promotionCallback;
        promotionCallback = null;
        hidePopup();
        if (callback != null)
        {
            callback(isWhitePawn ? pawnName.ToUpper() : pawnName.ToLower());
        }
    }
}
