/*
 * Keeps the lobby's chat and puzzle buttons with their unread and request badges, reachable
 * through a static Instance set in Awake. Start fills both badges, and the public Update methods
 * refresh them on demand.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class LobbyBottomButtons : MonoBehaviour
{
    private static LobbyBottomButtons instance;

    [SerializeField] private GameObject chatButton, puzzleButton;
    [SerializeField] private GameObject chatNotifIcon, puzzleNotifIcon;
    [SerializeField] private Text chatNotifText, puzzleNotifText;

    public static LobbyBottomButtons Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        UpdateChatNotif();
        UpdatePuzzleNotif();
    }

    public void UpdateChatNotif()
    {
        int unreadCount = SQLConnection.Instance.GetUnreadChatCount(0);
        // The badge shows only for a count above zero, though the text is set either way.
        chatNotifIcon.SetActive(unreadCount > 0);
        chatNotifText.text = unreadCount.ToString();
    }

    public void UpdatePuzzleNotif()
    {
        int requestCount = GameData.Instance.GetPuzzleRequestCount();
        puzzleNotifIcon.SetActive(requestCount > 0);
        puzzleNotifText.text = requestCount.ToString();
    }

    public void OnChatClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.OnChatButtonClicked();
    }

    public void OnPuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Opens the puzzle requests list while any request is pending, otherwise the player's own
        // puzzles.
        MessageDataConstants.PuzzleListType listType = GameData.Instance.GetPuzzleRequestCount() > 0 ? MessageDataConstants.PuzzleListType.PuzzleRequests : MessageDataConstants.PuzzleListType.MyPuzzles;
        BaseController.Instance.ShowPuzzlePopup(listType, puzzleButton, 1);
    }
}
