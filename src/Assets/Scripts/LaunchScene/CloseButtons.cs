/*
 * Plays the click sound, then asks the active controller to exit.
 */
using UnityEngine;

public class CloseButtons : MonoBehaviour
{
    public void OnCloseClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnExitClick();
    }
}
