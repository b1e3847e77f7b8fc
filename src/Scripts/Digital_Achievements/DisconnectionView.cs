/*
 * Keeps one panel reachable through static calls: showing it marks the game disconnected, hiding
 * it marks it connected, and destroying it clears the shared reference.
 */
using UnityEngine;

public class DisconnectionView : MonoBehaviour {
    private static DisconnectionView instance;
    private bool isConnected;

    private DisconnectionView() {
    }

    /// <summary>
    /// Called by Unity.
    /// </summary>
    private void Awake() {
        instance = this;
        // Hiding at startup leaves the panel inactive and makes IsConnected start true.
        Hide();
    }

    public static void Show() {
        instance.isConnected = false;
        instance.gameObject.SetActive(true);
    }

    public static void Hide() {
        // Does nothing when no panel has woken yet or it was destroyed.
        if(instance != null) {
            instance.isConnected = true;
            instance.gameObject.SetActive(false);
        }
    }

    public static bool IsConnected {
        get {
            return instance.isConnected;
        }
    }

    private void OnDestroy() {
        instance = null;
    }
}
