/*
 * A popup component that wraps its own child content in a shared popup frame prefab and opens and
 * closes it with animations. Awake builds the view: it instantiates the frame as this object's
 * first child, copies the serialized layout settings onto it, hands every other child to the
 * frame, and registers this popup's close and completion handlers with it. showPopup marks the
 * popup open and activates it; OnEnable then rebuilds the view, registers with PopupUtils and
 * starts either a bubble or an open-from-point animation. hidePopup starts a fade or
 * close-to-point animation, and onCloseComplete runs removePopup to unregister, reset and
 * deactivate the popup and to fire the one-shot close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Http;

public class BasePopup : MonoBehaviour {
    /// <summary>
    /// Shared by every popup instance. It is loaded through PrefabHandler by the first updateView
    /// call and reused afterwards.
    /// </summary>
    private static Object loadedPrefabResource = null;

	[SerializeField]
	protected BasePopupPrefab.CloseButtonPlace closeButtonPlace = BasePopupPrefab.CloseButtonPlace.RIGHT;
	[SerializeField]
	protected int headerHeight = 100;
	[SerializeField]
	protected Vector2 popupSize = new Vector2(666, 1206);
	[SerializeField]
	protected string headerText = "Header Text";

	[SerializeField]
	private bool showHeader = true;
	[SerializeField]
	private bool showPopupBG = true;
	[SerializeField]
	private bool showTexture = true;
	[SerializeField]
	private bool backKeyClose = true;
	[SerializeField]
	private bool showCloseButton = true;
	[SerializeField]
	private float greyBGAlpha = 0.83f;
	[SerializeField]
	private bool greyBGClickClose = true;

	private bool animatePopupOpenWithAlpha = true;
	private BasePopupPrefab popupPrefab;
	private CommonUtils.GenericCallback popupCloseCallback = null;

	[SerializeField]
	protected BasePopupPrefab.PopupPlace popupPlace;
	[SerializeField]
	protected bool stretchPopupToFullScreen;
	[SerializeField]
	private bool destroyOnClose;
	[SerializeField]
	protected int paddingLeft;
	[SerializeField]
	protected int paddingRight;
	[SerializeField]
	protected int paddingTop;
	[SerializeField]
	protected int paddingBottom;

	/// <summary>
	/// Vector4.zero means no anchor, so opening uses bubbleOpen and closing uses fadeClose.
	/// Otherwise x and y hold a local position; z and w hold the popup size when SlidePopup set the
	/// value and stay 0 when the OpenClosePoint setter did.
	/// </summary>
	private Vector4 openClosePoint;
	/// <summary>
	/// The Update timer runs only for values above 0.1 seconds, and only showPopup sets this, when
	/// it activates an inactive popup.
	/// </summary>
	private float autoCloseInSeconds = 0;
	private float autoCloseTimeElapsed = 0;
	private bool animatePopupOpen = false;

	public const int SLIDE_FROM_TOP = 0;
	public const int SLIDE_FROM_LEFT = 1;
	public const int SLIDE_FROM_RIGHT = 2;
	public const int SLIDE_FROM_BOTTOM = 3;

	private bool hideAndShowGreyBgWhileOpening = false;
	/// <summary>
	/// Set by showPopup before activation, so OnEnable builds and animates only when the popup was
	/// opened through showPopup. removePopup clears it.
	/// </summary>
	private bool isOpen = false;

	//----------Custom functions-----------
	protected virtual void Awake () {
		setPopupView ();
	}

	void Update () {//used for checking auto close
		// For example, showPopup(3) counts frame time until more than 3 seconds have passed. Both
		// counters are zeroed first so the timeout fires once, then the close is reported and the
		// popup is hidden.
		if (autoCloseInSeconds > 0.1f) {
			autoCloseTimeElapsed += Time.deltaTime;
			if (autoCloseTimeElapsed > autoCloseInSeconds) {
				autoCloseTimeElapsed = 0;
				autoCloseInSeconds = 0;
				popupClosed (CloseType.Timeout);
				hidePopup ();
			}
		}
	}

	protected virtual void setPopupView () {
		updateView ();

		// Walks the children from the highest index down. updateView keeps the frame at index 0,
		// and each other child is handed to the frame.
		int length = transform.childCount - 1;
		while (transform.childCount > 1) { //cant move the popupBg to bottom, hence the hack
			Transform child = transform.GetChild (length--);
			if (child != popupPrefab.transform) {
				popupPrefab.setPopupChild (child);
				child.SetSiblingIndex (0);
			}
		}
		popupPrefab.SetBackTexture ();

		// These handlers are registered again on every call, which happens in Awake and in each
		// OnEnable while the popup is open.
		popupPrefab.setCloseListeners (removingFromGreyBgClick, RemovingFromCloseButton, onOpenComplete, onCloseComplete);
	}

	protected void updateView () {
		if (loadedPrefabResource == null) {
			loadedPrefabResource = PrefabHandler.Instance.getLoadedPrefabResource<BasePopupPrefab> ();
		}
		// The frame is created once per popup. SetParent with worldPositionStays false keeps the
		// prefab's local layout under this transform.
		if (popupPrefab == null) {
			GameObject go = Instantiate (loadedPrefabResource) as GameObject;
			go.transform.SetParent (transform, false);
			popupPrefab = go.GetComponent<BasePopupPrefab> ();
		}

		if (stretchPopupToFullScreen) {
			// For example, with a screen width of 720 and paddings of 20 and 30, the width becomes
			// 670.
			popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH - paddingLeft - paddingRight;
			popupSize.y = GameConstants.TOTAL_SCREEN_HEIGHT - paddingTop - paddingBottom;
		}
		// With no background, the texture is switched off too, and the serialized showTexture flag
		// stays false from then on.
		if (!showPopupBG) {
			showTexture = false;
		}

		popupPrefab.transform.SetSiblingIndex (0);
		popupPrefab.StretchPopup ();

		popupPrefab.CloseBtnPlace = closeButtonPlace;
		popupPrefab.popupSize = popupSize;
		popupPrefab.headerHeight = headerHeight;
		popupPrefab.showCloseButton = showCloseButton;

		popupPrefab.PaddingLeft = paddingLeft;
		popupPrefab.PaddingRight = paddingRight;
		popupPrefab.PaddingTop = paddingTop;
		popupPrefab.PaddingBottom = paddingBottom;
		popupPrefab.popupPlace = popupPlace;

		popupPrefab.GreyBGClickClose = greyBGClickClose;
		popupPrefab.greyBGAlpha = greyBGAlpha;

		popupPrefab.showHeader = showHeader;
		popupPrefab.showPopupBG = showPopupBG;
		popupPrefab.showTexture = showTexture;

		popupPrefab.HeaderText = headerText;
	}

	//----------variable functions-----------
	public GameObject OpenClosePoint {
		// Converts the target's world position into this popup's local space. A null target resets
		// the point to zero. A target sitting exactly at the local origin also gives zero, so that
		// popup falls back to bubbleOpen and fadeClose.
		set {
			if (value != null) {
				animatePopupOpenWithAlpha = true;
				Vector2 size = (value.transform as RectTransform).sizeDelta;
				Vector2 newmido = transform.InverseTransformPoint (value.transform.position);
				openClosePoint = new Vector4 ();
				openClosePoint.x = newmido.x;
				openClosePoint.y = newmido.y;
				openClosePoint.z = 0;
				openClosePoint.w = 0;
			} else {
				openClosePoint = Vector4.zero;
			}
		}
	}

	/// <summary>
	/// Needs the frame, so call it after Awake. The popup starts from its base position, and one
	/// axis is pushed half a popup size beyond a screen edge so the popup lies fully outside the
	/// screen. For example, with a width of 666, SLIDE_FROM_LEFT gives x = LEFT_END - 333. An
	/// unknown value leaves the base position unchanged.
	/// </summary>
	public virtual void SlidePopup (int slidePlace = SLIDE_FROM_LEFT) {
		Vector2 basePosition = popupPrefab.BasePosition;
		animatePopupOpenWithAlpha = false;
		openClosePoint = new Vector4 ();
		openClosePoint.x = basePosition.x;
		openClosePoint.y = basePosition.y;
		openClosePoint.z = popupSize.x;
		openClosePoint.w = popupSize.y;
		switch (slidePlace) {
			case SLIDE_FROM_TOP:
				openClosePoint.y = GameConstants.TOP_END + popupSize.y * 0.5f;
				break;
			case SLIDE_FROM_LEFT:
				openClosePoint.x = GameConstants.LEFT_END - popupSize.x * 0.5f;
				break;
			case SLIDE_FROM_RIGHT:
				openClosePoint.x = GameConstants.RIGHT_END + popupSize.x * 0.5f;
				break;
			case SLIDE_FROM_BOTTOM:
				openClosePoint.y = GameConstants.BOTTOM_END - popupSize.y * 0.5f;
				break;
		}
		hideAndShowGreyBgWhileOpening = false;
	}


	public bool CloseWithOutsideClick {
		get { return greyBGClickClose; }
		set {
			greyBGClickClose = value;
		}
	}
	public bool CloseWithBackButton {
		get { return backKeyClose; }
		set {
			backKeyClose = value;
		}
	}
	/// <summary>
	/// Setters like this one update the frame at once if it exists. Otherwise updateView applies
	/// the stored value.
	/// </summary>
	public float GreyBGAlpha {
		set { 
			greyBGAlpha = value;
			if (popupPrefab) {
				popupPrefab.greyBGAlpha = value;
			}
		}
	}
	public bool ShowHeader {
		set {
			showHeader = value;
			if (popupPrefab) {
				popupPrefab.showHeader = value;
			}
		}
	}

	public bool ShowCloseButton {
		set {
			showCloseButton = value;
			if (popupPrefab) {
				popupPrefab.showCloseButton = value;
			}
		}
	}

	public string HeaderText {
		get{ return headerText; }
		set {
			headerText = value;
			if (popupPrefab) {
				popupPrefab.HeaderText = value;
			}
		}
	}

	public BasePopupPrefab.CloseButtonPlace CloseBtnPlace {
		set {
			closeButtonPlace = value;
			if (popupPrefab) {
				popupPrefab.CloseBtnPlace = value;
			}
		}
	}

	public BasePopupPrefab.PopupPlace PopupPlace {
		set {
			popupPlace = value;
			if (popupPrefab) {
				popupPrefab.popupPlace = value;
			}
		}
	}

	public Vector2 resizePopup {
		set {
			// When the popup is stretched to the full screen, the passed size is ignored and the
			// size is recomputed from the paddings.
			if(stretchPopupToFullScreen) {
				popupSize.x = GameConstants.TOTAL_SCREEN_WIDTH - paddingLeft - paddingRight;
				popupSize.y = GameConstants.TOTAL_SCREEN_HEIGHT - paddingTop - paddingBottom;
			} else {
				popupSize = value;
			}

			if(popupPrefab) {
				popupPrefab.popupSize = popupSize;
			}
		}
	}

	public void setPadding(int left, int right,int top, int bottom) {
		paddingLeft = left;
		paddingRight = right;
		paddingTop = top;
		paddingBottom = bottom;

		if (popupPrefab != null) {
			popupPrefab.PaddingTop = top;
			popupPrefab.PaddingLeft = left;
			popupPrefab.PaddingRight = right;
			popupPrefab.PaddingBottom = bottom;
			popupPrefab.popupPlace = popupPlace;
		}
	}

	public CommonUtils.GenericCallback PopupCloseCallback {
		set {
			popupCloseCallback = value;
		}
	}

	private void removingFromGreyBgClick () {
		if (greyBGClickClose) {
			hidePopup ();
			popupClosed (CloseType.OutsidePress);
		}
	}

	public void RemoveFromOutside (bool hardClose = false) {
		hidePopup (hardClose);
		popupClosed (CloseType.External);
	}

	public void RemovingFromCloseButton () {
		AudioObject.Instance.PlayButtonClick ();
		hidePopup ();
		popupClosed (CloseType.CloseButton);
	}

	/// <summary>
	/// Only reports the close. This does not hide the popup.
	/// </summary>
	public virtual void removingFromBackKey () {
		popupClosed (CloseType.BackKey);
	}

	public void SetActive (bool active) {
		if(active) {
			showPopup();
		} else {
			hidePopup();
		}
	}

	/// <summary>
	/// A popup that is already active is only moved to the front. In that case the auto-close time
	/// and the open animation stay as they were. Being the last sibling makes it draw above its
	/// siblings.
	/// </summary>
	public virtual void showPopup (float autoCloseInSeconds = 0) {
		isOpen = true;
		if (!gameObject.activeSelf) {
			animatePopupOpen = true;
			this.autoCloseInSeconds = autoCloseInSeconds;
			gameObject.SetActive (true);
		}
		transform.SetAsLastSibling ();
	}

	public virtual void hidePopup () {
		hidePopup (false);
	}

	public virtual void hidePopup (bool hardClose) {
		// Does nothing while the popup is inactive. A hard close skips the animation and goes
		// straight to onCloseComplete. The flag set afterwards is passed to openFromAPoint on the
		// next open, unless SlidePopup clears it first.
		if (gameObject.activeSelf) {
			if (hardClose)
				onCloseComplete ();
			else if (openClosePoint == Vector4.zero)
				popupPrefab.fadeClose ();
			else
				popupPrefab.closeToAPoint (openClosePoint);
			hideAndShowGreyBgWhileOpening = true;
		}
	}

	//----------Common callbacks-----------
	protected void OnEnable () {
		if (isOpen) {
			setPopupView ();
			PopupUtils.Instance.SetNewPopup (this);
			startPopupOpen ();
		}
	}

	protected virtual void startPopupOpen () {
		// animatePopupOpen is true only when showPopup itself activated the object. Any other
		// enable while open completes immediately.
		if (animatePopupOpen) {
			if (openClosePoint == Vector4.zero) {
				popupPrefab.bubbleOpen ();
			} else {
				popupPrefab.openFromAPoint (openClosePoint, animatePopupOpenWithAlpha, hideAndShowGreyBgWhileOpening);
			}
		} else {
			onOpenComplete ();
		}
	}

	protected virtual void onOpenComplete () {
	}

	/// <summary>
	/// If destroyOnClose is set, the GameObject is destroyed once cleanup has run.
	/// </summary>
	protected virtual void onCloseComplete () {
		removePopup ();
		if (destroyOnClose) {
			Destroy (gameObject);
		}
	}

	void OnDestroy () {
		removePopup ();
	}

	void OnDisable () {
		removePopup ();
	}

	/// <summary>
	/// Runs from onCloseComplete, OnDisable and OnDestroy, and SetActive(false) below re-enters it
	/// through OnDisable. The callback is nulled and isOpen cleared right after it fires, so it
	/// fires at most once per open however the calls nest.
	/// </summary>
	protected virtual void removePopup () {
		PopupUtils.Instance.RemovePopupEntry (this);
		autoCloseInSeconds = 0;
		autoCloseTimeElapsed = 0;
		animatePopupOpen = false;
		if (popupPrefab != null) {
			popupPrefab.ResetToBasePosition ();
		}
		if (gameObject.activeSelf) {
			gameObject.SetActive (false);
		}
		if (isOpen && popupCloseCallback != null) {
			popupCloseCallback ();
			popupCloseCallback = null;
		}
		isOpen = false;
	}

	public bool IsOpen {
		get {
			return isOpen;
		}
	}

	protected virtual void popupClosed (CloseType closeType) {
	}

	public virtual void OnAppResume () {
	}

	public virtual void OnNewPopupAdded (BasePopup popup) {
	}

	protected enum CloseType {
		/// <summary>
		/// CloseBtn has the same value as CloseButton.
		/// </summary>
		CloseButton, BackKey, OutsidePress, Timeout, External, CloseBtn = CloseButton
	}
}
