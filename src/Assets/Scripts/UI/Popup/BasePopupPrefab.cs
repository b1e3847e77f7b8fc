/*
 * Positions, sizes and animates a popup panel that sits inside a full-screen grey backdrop, and
 * forwards close-button and backdrop clicks to the callbacks passed to setCloseListeners. The
 * padding setters and then popupPlace compute basePosition, which the open and close animations
 * use as the resting point. So padding must be set before popupPlace, and popupPlace before any
 * opening animation. Setting the size also places the close button at a top corner of the panel,
 * and the button stays transparent from Awake until that happens. Open animations end by calling
 * the open callback and close animations the close callback, all driven by DOTween tweens.
 */
using UnityEngine;
using CommonLib;
using UnityEngine.UI;
using DG.Tweening;

public class BasePopupPrefab : MonoBehaviour{
    [SerializeField]
    private CanvasGroup fullPopup = null;
    [SerializeField]
    private Image popupBG = null;
    [SerializeField]
    private Image greyBG = null;
    [SerializeField]
    private Image texture = null;
    [SerializeField]
    private RectTransform popupView = null;
    [SerializeField]
    private RectTransform header = null;
    [SerializeField]
    private Text headerText = null;

    [SerializeField]
    private Button closeButton = null;
    [SerializeField]
    private CanvasGroup closeButtonAlpha = null;

    public enum PopupPlace {
        CENTER, LEFT, TOP, RIGHT, BOTTOM, LEFT_BOTTOM, LEFT_TOP, RIGHT_TOP, RIGHT_BOTTOM
    }

    public enum CloseButtonPlace{
        LEFT,RIGHT
    }

    /// <summary>
    /// Read only in setPopupSize when the close button is positioned, so a change shows up at the
    /// next popupSize assignment.
    /// </summary>
    private CloseButtonPlace closeButtonPlace = CloseButtonPlace.RIGHT;
    /// <summary>
    /// When true, a near-zero greyBGAlpha leaves the backdrop's active state alone instead of
    /// deactivating it.
    /// </summary>
    private bool greyBGClickClose = false;

    /// <summary>
    /// The paddings are read only by the edge position helpers and the CENTER case, so they take
    /// effect at the next popupPlace assignment.
    /// </summary>
    private int paddingLeft = 0;
    private int paddingRight = 0;
    private int paddingTop = 0;
    private int paddingBottom = 0;
    /// <summary>
    /// Offset from the panel's half-width to the close button. For a 600-wide panel the button sits
    /// at x = 300 - 30 = 270.
    /// </summary>
    private int closeButtonX = -30;

    /// <summary>
    /// Resting local position written by popupPlace and zero until then. Open animations move to it
    /// and closeToAPoint starts from it.
    /// </summary>
    private Vector2 basePosition;

    CommonUtils.GenericCallback grayBGClickCallback = null;
    CommonUtils.GenericCallback closeButtonCallback = null;
    CommonUtils.GenericCallback animateOpenCallback = null;
    CommonUtils.GenericCallback animateCloseCallback = null;

    /// <summary>
    /// The close button is kept invisible until setPopupSize sets its alpha to 1, so it is not seen
    /// before it has been placed.
    /// </summary>
    private void Awake() {
        //		only set at the execution of awake for the first loading
        closeButtonAlpha.alpha = 0;
    }

    /// <summary>
    /// Stores all four callbacks at once. Passing null for one turns that notification off, since
    /// every caller checks for null.
    /// </summary>
    public void setCloseListeners(CommonUtils.GenericCallback grayBGClickCallback, CommonUtils.GenericCallback closeButtonCallback, CommonUtils.GenericCallback animateOpenCallback, CommonUtils.GenericCallback animateCloseCallback) {
        this.grayBGClickCallback = grayBGClickCallback;
        this.closeButtonCallback = closeButtonCallback;
        this.animateOpenCallback = animateOpenCallback;
        this.animateCloseCallback = animateCloseCallback;
    }

    public void SetBackTexture() {
        // Unity UI draws siblings in hierarchy order, so index 0 puts the texture behind the
        // panel's other children.
        texture.transform.SetSiblingIndex(0);
    }

    public void StretchPopup() {
        greyBG.rectTransform.sizeDelta = new Vector2(GameConstants.TOTAL_SCREEN_WIDTH,GameConstants.TOTAL_SCREEN_HEIGHT);
    }

    public void clickedCloseButton() {
        if (closeButtonCallback != null) {
            closeButtonCallback();
        }
    }

    public void clickedGrayBG() {
        if (grayBGClickCallback != null) {
            grayBGClickCallback();
        }
    }

    public void setPopupChild(Transform child) {
        // Passing false for worldPositionStays keeps the child's local position, rotation and
        // scale, now relative to popupView.
        child.SetParent(popupView,false);
    }

    /// <summary>
    /// openPoint packs a rectangle: x and y give the local start position, z and w the start width
    /// and height. The panel starts scaled to that size and grows back to scale 1 at basePosition
    /// over 0.2 s. For a 600x400 panel and a 60x40 point, the start scale is 0.1 on both axes.
    /// </summary>
    public void openFromAPoint(Vector4 openPoint, bool withAlpha, bool hideAndShowGreyBg) {
        Vector2 originalPopupSize = popupView.sizeDelta;
        popupView.transform.localPosition = new Vector2(openPoint.x, openPoint.y);
        popupView.transform.localScale = new Vector2(openPoint.z/originalPopupSize.x, openPoint.w/originalPopupSize.y);
        fullPopup.alpha = 1;
        float duration = 0.2f;
        // The backdrop stays hidden during the flight. It comes back only in the completion
        // handler, and only when an open callback is set: its current alpha is re-applied through
        // greyBGAlpha, which reactivates it if that alpha is at least 0.01.
        if (hideAndShowGreyBg) {
            greyBG.gameObject.SetActive(false);
        }
        Sequence sequence = DOTween.Sequence();
        // Alpha was forced to 1 above, so without withAlpha the panel is fully visible from the
        // start. With withAlpha, the fade from 0 runs in parallel with the move and scale.
        if (withAlpha) {
            fullPopup.alpha = 0;
            sequence.Join(DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 1, duration).SetEase(Ease.OutQuad));
        }
        // Join runs the tweens in parallel, and snapping set to true rounds the moving position to
        // whole units.
        sequence.Join(popupView.transform.DOLocalMove(basePosition, duration, true));
        sequence.Join(popupView.transform.DOScale(Vector3.one, duration));
        sequence.OnComplete(() => {
            if (animateOpenCallback != null) {
                greyBGAlpha = greyBG.color.a;
                animateOpenCallback();
            }
        });
    }

    /// <summary>
    /// Uses the same Vector4 layout as openFromAPoint, in reverse. The panel resets to basePosition
    /// at scale 1, then over 0.2 s it moves to the point and shrinks to the point's size while
    /// alpha falls to 0.2 rather than 0.
    /// </summary>
    public void closeToAPoint(Vector4 closePoint) {
        Vector2 closePointVector = new Vector2(closePoint.x, closePoint.y);
        Vector2 originalPopupSize = popupView.sizeDelta;
        Vector2 closeDimensionVector = new Vector2(closePoint.z/originalPopupSize.x, closePoint.w/originalPopupSize.y);
        popupView.transform.localPosition = basePosition;
        popupView.transform.localScale = Vector2.one;
        fullPopup.alpha = 1;
        float duration = 0.2f;
        Sequence sequence = DOTween.Sequence();
        sequence.Join(popupView.transform.DOLocalMove(closePointVector, duration, true));
        sequence.Join(popupView.transform.DOScale(closeDimensionVector, duration));
        sequence.Join(DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 0.2f, duration).SetEase(Ease.InQuad));
        sequence.OnComplete(() => {
            if (animateCloseCallback != null) {
                animateCloseCallback();
            }
        });
    }

    /// <summary>
    /// Starts at 90% scale and springs to full size over 0.6 s. OutElastic overshoots past 1 before
    /// it settles.
    /// </summary>
    public void bubbleOpen() {
        fullPopup.alpha = 1;
        popupView.transform.localScale = new Vector2(0.9f, 0.9f);
        popupView.transform.DOScale(Vector3.one,0.6f).SetEase(Ease.OutElastic).OnComplete(() => {
            if (animateOpenCallback != null) {
                animateOpenCallback();
            }
        });
    }

    /// <summary>
    /// Shrinks to half scale while fading to 0 over 0.3 s. The close callback is attached to the
    /// alpha tween, which has the same duration as the scale tween.
    /// </summary>
    public void fadeClose() {
        popupView.transform.localScale = Vector3.one;
        fullPopup.alpha = 1;
        float duration = 0.3f;
        popupView.transform.DOScale(new Vector3(0.5f, 0.5f), duration);
        DOTween.To(() => fullPopup.alpha, x => fullPopup.alpha = x, 0, duration).OnComplete(() => {
            if (animateCloseCallback != null) {
                animateCloseCallback();
            }
        });
    }

    public bool showTexture {
        set {
            texture.enabled = value;
        }
    }

    public bool showPopupBG {
        set {
            popupBG.enabled = value;
        }
    }

    public int PaddingLeft {
        set {
            paddingLeft = value;
        }
    }
    public int PaddingRight {
        set {
            paddingRight = value;
        }
    }
    public int PaddingTop {
        set {
            paddingTop = value;
        }
    }

    public int PaddingBottom {
        set {
            paddingBottom = value;
        }
    }

    public string HeaderText {
        set {
            headerText.text = value;
        }
    }

    /// <summary>
    /// Values below 0.01 count as invisible. With greyBGClickClose set, the backdrop takes that
    /// alpha and keeps its current active state; otherwise it is deactivated. Any higher value is
    /// applied and activates the backdrop.
    /// </summary>
    public float greyBGAlpha {
        set {
            if (value < 0.01f) {
                if (greyBGClickClose) {
                    ViewUtils.SetAlpha(greyBG, value);
                } else {
                    greyBG.gameObject.SetActive(false);
                }
            } else {
                ViewUtils.SetAlpha(greyBG, value);
                greyBG.gameObject.SetActive(true);
            }
        }
    }

    public bool showHeader {
        set {
            header.gameObject.SetActive(value);
        }
    }

    public bool GreyBGClickClose {
        set {
            greyBGClickClose = value;
        }
    }

    public CloseButtonPlace CloseBtnPlace {
        set {
            closeButtonPlace = value;
        }
    }

    /// <summary>
    /// The panel is resized at once, but placing the close button is deferred by 0.01 s through
    /// Scene0Controller. If that call throws, for example when no controller instance exists, the
    /// button is placed immediately instead.
    /// </summary>
    public Vector2 popupSize {
        set {
            popupView.sizeDelta = value;
            try {
                Scene0Controller.Instance.CallAfterDelay(0.01f, () => { setPopupSize(value); });
            } catch {
                setPopupSize(value);
            }
        }
    }

    /// <summary>
    /// Puts the close button just inside a top corner of the panel. For a 600x400 panel with the
    /// button on the right: x = 300 - 30 = 270 and y = 200 - 30 = 170. A panel wider than the
    /// screen width minus one moves the button 10 further in, and one taller than the screen height
    /// minus one uses -45 for y.
    /// </summary>
    private void setPopupSize(Vector2 size) {
        Vector2 scale = Vector2.one;
        float xPos = (size.x * 0.5f) + closeButtonX - (size.x > GameConstants.TOTAL_SCREEN_WIDTH -1 ? 10 : 0);
        float yPos = -30f;

        //Setting popup if close button on left
        if (closeButtonPlace == CloseButtonPlace.LEFT) {
            // Mirrors the x offset to the left corner, and the negative x scale flips the button
            // graphic horizontally.
            xPos *= -1;
            scale.x = -1;
        }
        if (size.y > GameConstants.TOTAL_SCREEN_HEIGHT - 1) {
            yPos = -45f;
        }
        closeButton.transform.localScale = scale;
        ViewUtils.SetPosition(closeButton.transform,xPos, (size.y * 0.5f) + yPos);
        closeButtonAlpha.alpha = 1;
    }

    public int headerHeight {
        set {
            // Only the height comes from value; the width delta is fixed at -5.
            header.sizeDelta = new Vector2(-5,value);
        }
    }

    public bool showCloseButton {
        set {
            closeButton.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Each edge helper returns the centre coordinate that puts the panel's edge the padding
    /// distance inside the matching screen-edge constant, using the panel's current rect size.
    /// </summary>
    private float leftPosition {
        get {
            return GameConstants.LEFT_END + popupView.rect.width*0.5f + paddingLeft;
        }
    }
    private float rightPosition {
        get {
            return GameConstants.RIGHT_END - popupView.rect.width*0.5f - paddingRight;
        }
    }
    private float topPosition {
        get {
            return GameConstants.TOP_END - popupView.rect.height*0.5f - paddingTop;
        }
    }
    private float bottomPosition {
        get {
            return GameConstants.BOTTOM_END + popupView.rect.height*0.5f + paddingBottom;
        }
    }



    /// <summary>
    /// An axis the case does not set stays 0, so LEFT is centred vertically and TOP horizontally.
    /// CENTER shifts by the padding difference: left 40 and right 0 give x = 40. The result becomes
    /// basePosition, and the panel is placed there at full scale and alpha, overwriting any start
    /// state an animation left behind.
    /// </summary>
    public PopupPlace popupPlace {
        set {
            Vector2 basePopupPosition = Vector2.zero;
            switch (value) {
                case PopupPlace.LEFT:
                    basePopupPosition.x = leftPosition;
                    break;
                case PopupPlace.RIGHT:
                    basePopupPosition.x = rightPosition;
                    break;
                case PopupPlace.TOP:
                    basePopupPosition.y = topPosition;
                    break;
                case PopupPlace.BOTTOM:
                    basePopupPosition.y = bottomPosition;
                    break;
                case PopupPlace.LEFT_BOTTOM:
                    basePopupPosition.x = leftPosition;
                    basePopupPosition.y = bottomPosition;
                    break;
                case PopupPlace.LEFT_TOP:
                    basePopupPosition.x = leftPosition;
                    basePopupPosition.y = topPosition;
                    break;
                case PopupPlace.RIGHT_TOP:
                    basePopupPosition.x = rightPosition;
                    basePopupPosition.y = topPosition;
                    break;
                case PopupPlace.RIGHT_BOTTOM:
                    basePopupPosition.x = rightPosition;
                    basePopupPosition.y = bottomPosition;
                    break;
                case PopupPlace.CENTER:
                    basePopupPosition.x = paddingLeft - paddingRight;
                    basePopupPosition.y = paddingBottom - paddingTop;
                    break;
            }
            basePosition = basePopupPosition;
            popupView.transform.localPosition = basePopupPosition;
            popupView.transform.localScale = Vector3.one;
            fullPopup.alpha = 1;
        }
    }

    public Vector2 BasePosition {
        get {
            return new Vector2(basePosition.x, basePosition.y);
        }
    }

    /// <summary>
    /// Moves the panel back to basePosition without touching its scale or alpha.
    /// </summary>
    public void ResetToBasePosition() {
        popupView.transform.localPosition = basePosition;
    }
}
