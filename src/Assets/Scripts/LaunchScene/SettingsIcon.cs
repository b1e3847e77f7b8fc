/*
 * A click handler that plays the button sound, then opens the settings popup.
 */
using UnityEngine;

public class SettingsIcon : MonoBehaviour
{
    public void OnSettingsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowSettingsPopUp();
    }
}
