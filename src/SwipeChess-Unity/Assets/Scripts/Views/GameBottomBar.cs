/*
 * Drives the bottom toolbar of the game table. Each Awake stores the bar in a static field, hides
 * the berserk button and shows the play image. Start then sets button visibility from
 * GameTableController and Board state. UpdateButtons, EnableBerserk and the other setters are
 * called again as the game changes. Click handlers play the click sound and forward the action to
 * GameTableController, Board or BaseController.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GameBottomBar : MonoBehaviour
{
    private static GameBottomBar instance;

    public GameObject handRaiseButton;
    [SerializeField] private GameMenuButton gameMenuButton;
    [SerializeField] private GameObject chatButton, chatNotifIcon;
    [SerializeField] private Text chatNotifText;
    [SerializeField] private GameObject analysisSelectedImage;
    [SerializeField] private GameObject playImage, pauseImage;
    [SerializeField] private GameObject berserkButton;

    public static GameBottomBar Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // Each Awake overwrites this, so Instance is the most recently awakened bar, or null
        // before any has woken.
        instance = this;
        // Berserk starts hidden. EnableBerserk shows it, but only while the game is not complete.
        berserkButton.SetActive(false);
        StopPlay();
    }

    private void Start()
    {
        UpdateButtons();
        CheckChatIcon();
    }

    public void UpdateButtons()
    {
        GameTableController controller = GameTableController.Instance;
        bool isRunningGame = !controller.IsGameComplete;
        // The hand-raise (arbiter call) button shows only in a tournament game that is still
        // running.
        handRaiseButton.SetActive(controller.IsTournament && isRunningGame);
        // A finished game also hides berserk. Nothing here shows it again.
        if (!isRunningGame)
        {
            berserkButton.SetActive(false);
        }
        // With no Board instance, the analysis marker is cleared.
        SetAnalysisButton(Board.Instance != null && Board.Instance.IsAnalysis);
        UpdateGameChatNotification();
    }

    public void EnableBerserk(bool enable)
    {
        berserkButton.SetActive(enable && !GameTableController.Instance.IsGameComplete);
    }

    public void SetupGameMenuButton(TournamentGameInfo tournamentGameInfo)
    {
        // The menu button is hidden only for a tournament game that allows neither draw nor
        // resign. A null info shows it.
        gameMenuButton.gameObject.SetActive(tournamentGameInfo == null || tournamentGameInfo.allowDraw || tournamentGameInfo.allowResign);
    }

    public void CheckChatIcon()
    {
        // Chat is hidden for spectators and whenever ComputerLevel is above zero.
        chatButton.SetActive(!GameTableController.Instance.IsSpectator && GameTableController.Instance.ComputerLevel <= 0);
    }

    public void UpdateGameChatNotification()
    {
        int unreadMessages = GameTableController.Instance.TotalUnreadMessages;
        chatNotifIcon.SetActive(unreadMessages > 0);
        // The count text is written even when it is zero. The icon is hidden in that case.
        chatNotifText.text = unreadMessages.ToString();
    }

    public void SetAnalysisButton(bool analyze)
    {
        analysisSelectedImage.SetActive(analyze);
    }

    public void StopPlay()
    {
        playImage.SetActive(true);
        pauseImage.SetActive(false);
    }

    public void CloseBar(bool close)
    {
        gameObject.SetActive(!close);
    }

    public void OnChatClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowOpponentsChatWindow();
    }

    public void OnFlipBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnFlipBoardClick();
    }

    public void OnAnalysisClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // This flips Board's flag. The marker image is updated through SetAnalysisButton, which
        // this handler does not call.
        Board.Instance.IsAnalysis = !Board.Instance.IsAnalysis;
    }

    public void OnHandRaiseClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnArbiterCallClick();
    }

    public void OnBerserkClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowBerserkPopup();
    }
}
