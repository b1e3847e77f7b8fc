/*
 * A persistent singleton checks the keyboard every frame against the registered shortcuts and
 * fires at most one callback per frame. Views register lists through AddShortcutCallback, where an
 * entry replaces any with the same key sequence, and unregister through RemoveShortcutCallback by
 * key sequence. A separate ControlUpCallback runs whenever either Control key is released.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using UnityEngine;

// Keyboard shortcuts of the views on screen: a shortcut runs when its last key goes down while the others are held.
public class ShortcutsLayer : MonoBehaviour
{
    /// <summary>
    /// Key order matters: the last key is the trigger, and matching on removal is by exact
    /// sequence, so {Ctrl, G} and {G, Ctrl} are separate entries. Each list must hold at least one
    /// key. The description is not read here.
    /// </summary>
    public class ShortcutCallback
    {
        public CommonUtils.GenericCallback callback;
        public List<KeyCode> keyCombinations;
        public string description;
    }

    private static ShortcutsLayer instance;

    private readonly List<ShortcutCallback> shortcutCallbacks = new List<ShortcutCallback>();

    public static ShortcutsLayer Instance
    {
        get
        {
            return instance;
        }
    }

    // Runs when the Control key goes up
    public CommonUtils.GenericCallback ControlUpCallback { get; set; }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void AddShortcutCallback(List<ShortcutCallback> callbacks)
    {
        foreach (ShortcutCallback shortcut in callbacks)
        {
            // Removing first keeps at most one entry per exact sequence; within a single list, a
            // later duplicate replaces an earlier one.
            removeShortcut(shortcut.keyCombinations);
            shortcutCallbacks.Add(shortcut);
        }
    }

    public void RemoveShortcutCallback(List<List<KeyCode>> keyCombinations)
    {
        foreach (List<KeyCode> keys in keyCombinations)
        {
            removeShortcut(keys);
        }
    }

    private void removeShortcut(List<KeyCode> keys)
    {
        // SequenceEqual compares in order, so the same keys in a different order are not removed.
        shortcutCallbacks.RemoveAll(shortcut => shortcut.keyCombinations.SequenceEqual(keys));
    }

    private void Update()
    {
        // This runs before the shortcut check, in the same frame as any shortcut press.
        if (ControlUpCallback != null && (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl)))
        {
            ControlUpCallback();
        }

        // The longest combination pressed wins (Ctrl+Shift+G over Ctrl+G)
        ShortcutCallback pressed = null;
        foreach (ShortcutCallback shortcut in shortcutCallbacks)
        {
            List<KeyCode> keys = shortcut.keyCombinations;
            if (Input.GetKeyDown(keys[keys.Count - 1]) && keys.All(key => Input.GetKey(key))
                && (pressed == null || keys.Count > pressed.keyCombinations.Count))
            {
                pressed = shortcut;
            }
        }
        if (pressed != null)
        {
            // The callback runs after the loop, so it can add or remove shortcuts without changing
            // the list while it is being enumerated.
            pressed.callback();
        }
    }
}
