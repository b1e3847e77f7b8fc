/*
 * A click handler that plays the button sound, then opens the menu popup.
 */
using UnityEngine;

public class MenuBar : MonoBehaviour
{
    public void OnMenuClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowMenuPopUp();
    }
}
