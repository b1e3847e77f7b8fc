/*
 * Drives the header of the chat group list. Awake creates an academy/global switch under this
 * object, registers this header as the switch's change callback, and shows the menu button only
 * for one user type. Search text and back clicks are passed to ChatController, and the menu click
 * opens a popup. Switch changes reopen the main chat screen filtered to academy or to global.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonLib;


public class ChatHeaderGroups : MonoBehaviour, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField] private Button menuButton;

    private AcademyGlobalSwitch academyGlobal;

    private void Awake()
    {
        academyGlobal = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(transform, true);
        academyGlobal.HideSelectionOfBoth();
        academyGlobal.SetCallback(this);
        ViewUtils.SetXPos(academyGlobal.transform, 50);

         menuButton.gameObject.SetActive(PlayerInfo.Instance.userType == 3);
    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        ChatController.Instance.OnBackButtonClicked();
    }

    public void OnMenuButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        // ChatMenuPopup is fetched as a singleton on the first popup layer, so repeated clicks
        // reuse one instance.
        ChatMenuPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ChatMenuPopup>(PopupLayer.Instance.Layer1, true);
        popup.SlidePopup(0);
        popup.showPopup(0f);
    }

    public void OnSearchInput(string searchString)
    {
        ChatController.Instance.OnChatGroupSearch(searchString);
    }


    public void SelectAcademyIcon()
    {
        academyGlobal.AcademySelected();
    }

    public void SelectGlobalIcon()
    {
        academyGlobal.GlobalSelected();
    }

    public void AcademySelected()
    {
        // The first argument is true here and false in GlobalSelected, which picks academy or
        // global chats for the main screen.
        ChatController.Instance.ChangeScreenToMainScreen(true, true);
    }

    public void BothSelected()
    {
    }

    public void GlobalSelected()
    {
        ChatController.Instance.ChangeScreenToMainScreen(false, true);
    }
}
