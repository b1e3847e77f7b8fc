/*
 * Lays out one team's join panel and sends a request to accept the game when its join button is
 * clicked. SetData must run first: it stores the link, team and game settings that OnJoinClick
 * later forwards. It also sizes four quarter slots and decides which slots, status marker, button
 * or waiting text are visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerJoinPanel : MonoBehaviour
{
    [SerializeField]
    private Transform topLeft;
    [SerializeField]
    private Transform topRight;
    [SerializeField]
    private Transform bottomLeft;
    [SerializeField]
    private Transform bottomRight;
    [SerializeField]
    private Button joinButton;
    [SerializeField]
    private Text waitingText;
    [SerializeField]
    private Transform joinStatus;

    private long gameLinkId;
    private bool isTeamA;

    private int gameType;
    private int subVariation;
    private long duration;

    public void SetData(Vector2 size, int numberOfJoinedPlayers, int maxTeamPlayers, bool showJoinButton, bool isTeamA, long gameLinkId, int gameType, int subVariation, long duration)
    {
        // The whole panel hides once the team is full; for example, 2 joined of a maximum of 2
        // hides it.
        gameObject.SetActive(numberOfJoinedPlayers < maxTeamPlayers);
        this.isTeamA = isTeamA;
        this.gameLinkId = gameLinkId;

        this.gameType = gameType;
        this.subVariation = subVariation;
        this.duration = duration;

        ViewUtils.SetSize(transform, size);

        Vector2 quarterSize = new Vector2(size.x * 0.5f, size.y * 0.5f);
        ViewUtils.SetSize(topLeft, quarterSize);
        ViewUtils.SetSize(topRight, quarterSize);
        ViewUtils.SetSize(bottomLeft, quarterSize);
        ViewUtils.SetSize(bottomRight, quarterSize);

        // Slots close from the top left as players join: with a maximum of 4 and 1 joined, top
        // left hides (1 < 1 is false) while top right and bottom left stay visible. A one-player
        // team keeps all three on, and bottom right is never toggled here.
        topLeft.gameObject.SetActive(maxTeamPlayers == 1 || numberOfJoinedPlayers < maxTeamPlayers - 3);
        topRight.gameObject.SetActive(maxTeamPlayers == 1 || numberOfJoinedPlayers < maxTeamPlayers - 2);
        bottomLeft.gameObject.SetActive(maxTeamPlayers == 1 || numberOfJoinedPlayers < maxTeamPlayers - 1);

        // The status marker moves down by half a quarter-height once anyone has joined, and right
        // by half a quarter-width when more than two have joined, shrinking to 0.7 scale at that
        // point.
        Vector2 sPos = new Vector2
        {
            x = numberOfJoinedPlayers > 2 ? quarterSize.x * 0.5f : 0,
            y = numberOfJoinedPlayers > 0 ? quarterSize.y * -0.5f : 0
        };
        float pivotSize = numberOfJoinedPlayers > 2 ? 0.7f : 1;
        ViewUtils.SetPosition(joinStatus.transform, sPos);
        joinStatus.transform.localScale = new Vector3(pivotSize, pivotSize);

        joinButton.gameObject.SetActive(showJoinButton);
        waitingText.gameObject.SetActive(!showJoinButton);

    }

    public void OnJoinClick()
    {
        // Ignores clicks while the waiting text is shown instead of the button.
        if (joinButton.gameObject.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            BaseController.Instance.SendAcceptGameRequest(gameLinkId, isTeamA, gameType, subVariation, duration);
        }
    }
}
