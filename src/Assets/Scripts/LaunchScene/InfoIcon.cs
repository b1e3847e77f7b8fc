/*
 * Plays the click sound and opens the controller's info popup.
 */
using UnityEngine;

public class InfoIcon : MonoBehaviour
{
    public void OnInfoClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowInfoPopup();
    }
}
