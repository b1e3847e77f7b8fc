/*
 * A singleton that survives scene loads and holds the popup parent layers, an input blocker and a
 * busy cursor, and shows a watermark outside production. The busy cursor can be claimed with an
 * ID, so only the matching hide call removes it.
 */
using UnityEngine;

public class PopupLayer : MonoBehaviour {

    [SerializeField]
    private Transform layer1 = null;

    [SerializeField]
    private Transform layer2 = null;

    [SerializeField]
    private Transform layer3 = null;

    [SerializeField]
    private Transform topPopupLayer = null;

    [SerializeField]
    private GameObject accessBlocker = null;

    [SerializeField]
    private CanvasGroup busyCursorGroup = null;

    [SerializeField]
    private GameObject stageWatermark = null;

    private static PopupLayer instance = null;


    /// <summary>
    /// Each Awake replaces the static instance with the newest object, and OnDestroy sets it back
    /// to null.
    /// </summary>
    private void Awake() {
        instance = this;
        DontDestroyOnLoad(this);

        stageWatermark.SetActive(!GlobalData.Instance.IsProduction);
    }

    public static PopupLayer Instance {
        get {
            return instance;
        }
    }

    private void OnDestroy() {
        instance = null;
    }

    public Transform Layer1 {
        get {
            return layer1;
        }
    }

    public Transform Layer2 {
        get {
            return layer2;
        }
    }

    public Transform Layer3 {
        get {
            return layer3;
        }
    }

    public Transform TopPopupLayer {
        get {
            return topPopupLayer;
        }
    }

    public bool SetAccessBlocker {
        get {
            return accessBlocker.activeSelf;
        }

        set {
            accessBlocker.SetActive(value);
        }
    }

    public static class BusyCursorType { public const long PlayerJoin = 2; }

    private long busyCursorID = 0;
    /// <summary>
    /// The cursor is activated fully transparent and made visible only after viewDelay seconds. A
    /// positive cursorID takes ownership; 0 keeps any existing owner.
    /// </summary>
    public void ShowBusyCursor(float viewDelay = 1f, long cursorID=0) {
        if (cursorID > 0) {
            busyCursorID = cursorID;
        }
        busyCursorGroup.alpha = 0;
        busyCursorGroup.gameObject.SetActive(true);
        Scene0Controller.Instance.CallAfterDelay(viewDelay, () => { busyCursorGroup.alpha = 1; });
    }

    /// <summary>
    /// Hides only when the ID matches. After ShowBusyCursor(1f, BusyCursorType.PlayerJoin),
    /// HideBusyCursor() does nothing while HideBusyCursor(2) hides the cursor. ForceHideBusyCursor
    /// ignores ownership.
    /// </summary>
    public void HideBusyCursor(long cursorID=0) {
        if (busyCursorID == cursorID) {
            busyCursorGroup.gameObject.SetActive(false);
            busyCursorID = 0;
        }
    }
    public void ForceHideBusyCursor() {
        busyCursorGroup.gameObject.SetActive(false);
        busyCursorID = 0;
    }

}
