/*
 * Popup menu actions: "new group" closes the popup, plays a click, then opens group creation.
 */
using UnityEngine;

public class ChatMenuPopup : BasePopup 
{

    public void OnNewGroup()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowCreateChatGroupPopup();
    }

    public void OnNewChat()
    {
    }

}
