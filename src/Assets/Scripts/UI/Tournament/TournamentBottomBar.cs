/*
 * Runs a three-tab bottom bar for leaderboard, pairing and prizes that spans the screen width.
 * Awake splits that width into three equal buttons. Initiate stores the caller's callback and
 * selects the default tab while isPreselecting is set. During that call the click sound is skipped
 * and the callback fires even if the tab is already highlighted. Later taps play the sound and
 * report a tab only when it changes. The selected tab's image is the only selection state;
 * clearAllSelection turns all three off before one is turned back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentBottomBar : MonoBehaviour
{
    public enum BottomBarItems
    {
        Leaderboard,
        Pairing,
        Prizes
    }

    public delegate void SelectionCallback(BottomBarItems selectedItem, bool isPreselection);

    [SerializeField]
    private Button              leaderboardButton;
    [SerializeField]
    private Image               leaderboardSelectedImage;
    [SerializeField]
    private GameObject          leaderboardNotifIcon;
    [SerializeField]
    private Text                leaderboardNotifText;

    [SerializeField]
    private Button              pairingButton;
    [SerializeField]
    private Image               pairingSelectedImage;
    [SerializeField]
    private GameObject          pairingNotifIcon;
    [SerializeField]
    private Text                pairingNotifText;

    [SerializeField]
    private Button              prizesButton;
    [SerializeField]
    private Image               prizesSelectedImage;
    [SerializeField]
    private GameObject          prizesNotifIcon;
    [SerializeField]
    private Text                prizesNotifText;

    private bool                    isPreselecting;
    private SelectionCallback       selectionCallback;

    private void Awake()
    {
        ViewUtils.SetWidth(transform, GameConstants.TOTAL_SCREEN_WIDTH);

        // Each button gets a third of the width and is placed one width left, at 0, and one width
        // right: a width of 1080 gives 360-wide buttons at -360, 0 and 360.
        float buttonWidth = GameConstants.TOTAL_SCREEN_WIDTH / 3f;
        ViewUtils.SetWidth(leaderboardButton.transform, buttonWidth);
        ViewUtils.SetWidth(pairingButton.transform, buttonWidth);
        ViewUtils.SetWidth(prizesButton.transform, buttonWidth);

        ViewUtils.SetXPos(leaderboardButton.transform, -buttonWidth);
        ViewUtils.SetXPos(pairingButton.transform, 0f);
        ViewUtils.SetXPos(prizesButton.transform, buttonWidth);
    }

    public void Initiate(BottomBarItems defaultSelection, SelectionCallback selectionCallback)
    {
        this.selectionCallback = selectionCallback;
        // The flag is true only for the switch below, which is how the Selected methods tell the
        // default selection from a user tap.
        isPreselecting = true;

        // An enum value outside the three cases selects nothing and sends no callback.
        switch(defaultSelection)
        {
            case BottomBarItems.Leaderboard:
                SelectedLeaderboard();
                break;

            case BottomBarItems.Pairing:
                SelectedPairing();
                break;

            case BottomBarItems.Prizes:
                SelectedPrizes();
                break;
        }

        isPreselecting = false;
    }

    public void SelectedLeaderboard()
    {
        if (!isPreselecting)
            AudioObject.Instance.PlayButtonClick();

        // An active selection image means this tab is already current. A repeat tap then does
        // nothing beyond the sound, but during Initiate the callback still fires so the caller
        // always learns the default.
        if (!leaderboardSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            leaderboardSelectedImage.gameObject.SetActive(true);
            // Moving the button to the last sibling draws it above its neighbours.
            leaderboardButton.transform.SetAsLastSibling();

            sendCallback(BottomBarItems.Leaderboard);
        }
        else if (isPreselecting)
        {
            sendCallback(BottomBarItems.Leaderboard);
        }
    }

    public void SelectedPairing()
    {
        if (!isPreselecting)
            AudioObject.Instance.PlayButtonClick();

        // Same flow as the leaderboard tab: switch and report only on change, or always report
        // while preselecting.
        if (!pairingSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            pairingSelectedImage.gameObject.SetActive(true);
            pairingButton.transform.SetAsLastSibling();

            sendCallback(BottomBarItems.Pairing);
        }
        else if (isPreselecting)
        {
            sendCallback(BottomBarItems.Pairing);
        }
    }

    public void SelectedPrizes()
    {
        if (!isPreselecting)
            AudioObject.Instance.PlayButtonClick();

        // Same flow as the other tabs, using the prizes image and button.
        if (!prizesSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            prizesSelectedImage.gameObject.SetActive(true);
            prizesButton.transform.SetAsLastSibling();

            sendCallback(BottomBarItems.Prizes);
        }
        else if (isPreselecting)
        {
            sendCallback(BottomBarItems.Prizes);
        }
    }

    private void clearAllSelection()
    {
        leaderboardSelectedImage.gameObject.SetActive(false);
        pairingSelectedImage.gameObject.SetActive(false);
        prizesSelectedImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The callback gets isPreselecting so the receiver can tell the Initiate default from a tap;
    /// with no callback set nothing is sent.
    /// </summary>
    private void sendCallback(BottomBarItems selected)
    {
        if(selectionCallback != null)
            selectionCallback(selected, isPreselecting);
    }
}
