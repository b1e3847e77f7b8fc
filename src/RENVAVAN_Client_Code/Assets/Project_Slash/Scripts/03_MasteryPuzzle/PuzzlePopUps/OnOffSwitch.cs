/*
 * Implements a two-position switch: the knob object sits on one side of its parent's x origin,
 * positive x meaning on and negative meaning off, and an optional callback reports the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OnOffSwitch : MonoBehaviour
{
    [SerializeField]
    private GameObject onoffhider;

    public delegate void OnOffChangeCallback(bool isOn);
    private OnOffChangeCallback changeCallback;

    public void OnSelectSwitch()
    {
        float snapValue = -1;
        Vector3 lPos = onoffhider.transform.localPosition;
        // Mirroring x moves the knob to the other side, e.g. -40 becomes 40, which then reads as
        // on; y and z are reset to 0.
        lPos.x = lPos.x * snapValue;
        onoffhider.transform.localPosition = new Vector3(lPos.x, 0,0);

        if (changeCallback != null)
        {
            changeCallback(lPos.x > 0);
        }
    }

    public void SetState(bool isOn, bool callback = false)
    {
        float snapValue = -1;
        Vector3 lPos = onoffhider.transform.localPosition;
        // Flips only when the knob's side disagrees with isOn; a knob at exactly x 0 is never
        // moved.
        if ((lPos.x > 0 && !isOn) || (lPos.x < 0 && isOn))
        {
            lPos.x = lPos.x * snapValue;
            onoffhider.transform.localPosition = new Vector3(lPos.x, 0, 0);
        }
        if (callback && changeCallback != null)
        {
            changeCallback(isOn);
        }
    }

    public void SetChangeCallback(OnOffChangeCallback changeCallback)
    {
        this.changeCallback = changeCallback;
    }
}
