/*
 * Shows one war-zone game link as a scroll-list item: its variant, rating, time control, status
 * buttons, result and the player profiles of both teams. A scroll view calls onUpdateItem, or
 * other code calls SetGameLink directly. SetGameLink first resets every status-driven element with
 * clearAll, then turns on what the link's status and the local player's membership call for. It
 * lays out the text rows and the time-control icon, then hands off to AddProfiles. AddProfiles
 * sizes the panel, fills the two join panels and places pooled profile views through InitiateTeam
 * and GetPlayerView. The click handlers read the stored message, so SetGameLink must have run
 * before they are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using DG.Tweening;
using UnityEngine.EventSystems;
using CommonLib;
using UnityEngine.Assertions;
using Mosframe;

/// <summary>
/// In game icon
/// </summary>
public class GameLinkPrefab : UIBehaviour, IDynamicScrollViewItem
{
    #region Creator Functions
    /// <summary>
    /// Called by the dynamic scroll view when this item is bound to a row. The data must be a
    /// BaseGameLinkData, or the cast throws. Passing true keeps the width the scroll view gave the
    /// item instead of forcing PANEL_WIDTH.
    /// </summary>
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        BaseGameLinkData messageData = (BaseGameLinkData)data;
        SetGameLink(messageData.gameLinkData, true);
    }
    #endregion

    #region Inspector variables
    [SerializeField] private Text gameVariantText, ratedText, gameTimeText, resultText, gameCompleteText;
    [SerializeField] private Image drawIcon, winIcon;
    [SerializeField] private Button watchButton, playButton, withdrawButton, completedGamesButton, cancelButton;
    [SerializeField] private GameObject innerPanel;
    [SerializeField] private Image academyIcon, globalIcon, academyBG, globalBG;
    [SerializeField] private RectTransform bulletIcon, blitzIcon, rapidIcon, classicIcon, dailyIcon;
    [SerializeField] private Transform profilesHolder;
    [SerializeField] private GameObject computerIcon;
    [SerializeField] private Text computerName;

    /// <summary>
    /// Join panels for team A (left) and team B (right); they are shown only when the link still
    /// has join symbols.
    /// </summary>
    [SerializeField] private PlayerJoinPanel leftPlayerPanel, rightPlayerPanel;
    [SerializeField] private Text teamAName, teamBName;
    [SerializeField] private Image oneVOne, oneVFour, fourVFour;
    #endregion

    #region Constant variables
    /// <summary>
    /// Trophy and score x positions for a team B win; a team A win negates both, mirroring them to
    /// the other side.
    /// </summary>
    private const int WIN_TROPHY_X_POS = 50;
    private const int WIN_TEXT_X_POS = -20;
    private const int PANEL_WIDTH = 650;
    #endregion

    #region Private variables
    /// <summary>
    /// Y slots for the text rows, top to bottom: variant, rated, time, a spare slot used when rows
    /// shift down for the join button, and the completion date.
    /// </summary>
    private readonly int[] TEXT_POS = new int[] { 60, 30, 0, -30, -60 };
    /// <summary>
    /// Completed links use a wider vertical spread so the date row sits at -80 instead of -60.
    /// </summary>
    private readonly int[] GAME_COMPLETE_TEXT_POS = new int[] { 80, 45, 10, -30, -80 };
    /// <summary>
    /// Designer-set y positions of the time-control icons, cached once so each refresh adds the
    /// text offset to the original value instead of accumulating.
    /// </summary>
    private float bulletYPos, blitzYPos, rapidYPos, classicYPos, dailyYPos;
    private Vector2 panelSize;

    //Non Game
    private List<PlayerViewNonGame> playerList = new List<PlayerViewNonGame>();

    #region Single profile positions
    private const int SINGLE_PROFILE_X = 210;
    #endregion

    #region 4 Profile variables
    /// <summary>
    /// Scale and column/row offsets for the two-by-two profile grid used by team sides.
    /// </summary>
    private const float FOUR_PROFILE_SCALE = 0.8f;
    private const int COL_ONE_PROFILE_X = 260;
    private const int COL_TWO_PROFILE_X = 160;
    private const int ROW_PROFILE_Y = 65;
    #endregion
    #endregion

    /// <summary>
    /// Last link shown; read by the ID properties, AddProfiles, InitiateTeam and every click
    /// handler.
    /// </summary>
    private BaseGameLink gameLinkMessage;

    #region Initiators
    protected override void Awake()
    {
        base.Awake();

        // Must run before SetGameLink, which adds the current time-text y to these cached values
        // when placing the visible icon.
        bulletYPos = bulletIcon.localPosition.y;
        blitzYPos = blitzIcon.localPosition.y;
        rapidYPos = rapidIcon.localPosition.y;
        classicYPos = classicIcon.localPosition.y;
        dailyYPos = dailyIcon.localPosition.y;
    }

    /// <param name="gameLinkMessage"></param>
    /// <param name="isDynamicScrolling">Used only for dynamic scrolling to increase the panel width</param>
    public bool SetGameLink(BaseGameLink gameLinkMessage, bool isDynamicScrolling = false)
    {
        // Statuses numerically at or beyond PlayerWithdraw hide the item and report false without
        // touching its contents.
        if (gameLinkMessage.linkStatus >= (int)MessageDataConstants.GameLinkStatus.PlayerWithdraw)
        {
            ShrinkMe(false);
            return false;
        }

        // The item may be reused for a different link, so everything a previous status branch
        // turned on is switched off first.
        clearAll();
        this.gameLinkMessage = gameLinkMessage;
        RectTransform gameTimeIcon = null;
        float typeIconYPos = 0;

        // Picks the icon and its cached y for the time control; only the chosen icon is re-enabled
        // further down.
        switch ((MessageDataConstants.GameSubVariation)gameLinkMessage.gameTemplate.gameSubVariation)
        {
            case MessageDataConstants.GameSubVariation.Bullet:
                gameTimeIcon = bulletIcon;
                typeIconYPos = bulletYPos;
                break;
            case MessageDataConstants.GameSubVariation.Blitz:
                gameTimeIcon = blitzIcon;
                typeIconYPos = blitzYPos;
                break;
            case MessageDataConstants.GameSubVariation.Rapid:
                gameTimeIcon = rapidIcon;
                typeIconYPos = rapidYPos;
                break;
            case MessageDataConstants.GameSubVariation.Classic:
                gameTimeIcon = classicIcon;
                typeIconYPos = classicYPos;
                break;
            case MessageDataConstants.GameSubVariation.DailyChess:
                gameTimeIcon = dailyIcon;
                typeIconYPos = dailyYPos;
                break;
        }

        // Institution icons are always hidden here, and the academy background is always the one
        // shown, whatever the link's institution.
        academyIcon.gameObject.SetActive(false);
        globalIcon.gameObject.SetActive(false);

        academyBG.gameObject.SetActive(true);
        globalBG.gameObject.SetActive(false);

        int[] textPos = TEXT_POS;

        gameVariantText.text = ((MessageDataConstants.GameVariation)this.gameLinkMessage.gameTemplate.gameVariation).ToString();
        ratedText.text = this.gameLinkMessage.isRated ? "Rated" : "Non-Rated";
        gameTimeText.text = Utilities.GetGameTimeDisplay(this.gameLinkMessage.gameTemplate.duration,
            this.gameLinkMessage.gameTemplate.incrementTime,
            this.gameLinkMessage.gameTemplate.gameSubVariation);

        bool showJoinButton = false;
        bool showJoinSymbol = false;

        bool amIInTeamA = Utilities.AmIPartOfTheTeam(this.gameLinkMessage.teamAPlayers);
        bool amIInTeamB = Utilities.AmIPartOfTheTeam(this.gameLinkMessage.teamBPlayers);

        // Decides the action buttons. The player in team A's first slot gets Cancel while
        // registration is open. Other members get Withdraw or Play, and outsiders get the join
        // layout or Watch.
        switch ((MessageDataConstants.GameLinkStatus)this.gameLinkMessage.linkStatus)
        {
            case MessageDataConstants.GameLinkStatus.Open:
            case MessageDataConstants.GameLinkStatus.Registering:
                showJoinSymbol = true;
                // Reads teamAPlayers[0], so for Open and Registering links team A is expected to
                // hold at least its first player.
                if (this.gameLinkMessage.teamAPlayers[0].playerId == PlayerInfo.Instance.playerId)
                {
                    cancelButton.gameObject.SetActive(true);
                }
                else if (amIInTeamA || amIInTeamB)
                {
                    withdrawButton.gameObject.SetActive(true);
                }
                else
                {
                    showJoinButton = true;
                }
                break;
            case MessageDataConstants.GameLinkStatus.GameStarted:
                showJoinSymbol = true;
                if (amIInTeamA || amIInTeamB)
                {
                    playButton.gameObject.SetActive(true);
                }
                else
                {
                    showJoinButton = true;
                }
                break;
            case MessageDataConstants.GameLinkStatus.RegClosed:
                if (amIInTeamA || amIInTeamB)
                {
                    playButton.gameObject.SetActive(true);
                }
                else
                {
                    watchButton.gameObject.SetActive(true);
                }
                break;

            case MessageDataConstants.GameLinkStatus.Completed:
                // Any winTeam other than Draw gets the trophy; values other than TeamA are shown
                // as a team B win ("0 - 1").
                if (this.gameLinkMessage.winTeam == (int)MessageDataConstants.WinTeam.Draw)
                {
                    drawIcon.gameObject.SetActive(true);
                }
                else
                {
                    winIcon.gameObject.SetActive(true);
                    resultText.text = "0 - 1";

                    int trophyX = WIN_TROPHY_X_POS;
                    int textX = WIN_TEXT_X_POS;

                    if (this.gameLinkMessage.winTeam == (int)MessageDataConstants.WinTeam.TeamA)
                    {
                        trophyX = -trophyX;
                        textX = -textX;
                        resultText.text = "1 - 0";
                    }

                    ViewUtils.SetXPos(winIcon.transform, trophyX);
                    ViewUtils.SetXPos(resultText.transform, textX);
                }

                // Completed links also switch the text rows to GAME_COMPLETE_TEXT_POS and show the
                // completion date as day, short month, year.
                textPos = GAME_COMPLETE_TEXT_POS;
                gameCompleteText.text = Utilities.GetDateTime(this.gameLinkMessage.completedTime).ToString("dd MMM, yyyy");

                completedGamesButton.gameObject.SetActive(true);
                break;
        }

        // Index 3 is skipped here, and gameCompleteText always takes the last slot (-60, or -80
        // when completed).
        ViewUtils.SetYPos(gameVariantText.transform, textPos[0]);
        ViewUtils.SetYPos(ratedText.transform, textPos[1]);
        ViewUtils.SetYPos(gameTimeText.transform, textPos[2]);
        ViewUtils.SetYPos(gameCompleteText.transform, textPos[4]);

        // Join layouts push the three rows one slot down. With TEXT_POS the variant moves 60→30,
        // rated 30→0 and time 0→-30, leaving room above. This happens only for Open, Registering
        // and GameStarted, so TEXT_POS is always the array in use here.
        if (showJoinButton)
        {
            ViewUtils.SetYPos(gameVariantText.transform, textPos[1]);
            ViewUtils.SetYPos(ratedText.transform, textPos[2]);
            ViewUtils.SetYPos(gameTimeText.transform, textPos[3]);
        }

        gameTimeIcon.gameObject.SetActive(true);
        // The icon keeps its designer offset relative to the time text, which may just have moved.
        typeIconYPos += gameTimeText.transform.localPosition.y;
        // Centres the icon and time text as one unit around x = 0. With an icon 40 wide and text
        // 120 wide, typeIconX is -80, the icon's centre goes to -60 and the text's x becomes -40,
        // the icon's right edge.
        float typeIconX = -(gameTimeIcon.sizeDelta.x + gameTimeText.preferredWidth) / 2;
        ViewUtils.SetPosition(gameTimeIcon, (typeIconX + gameTimeIcon.sizeDelta.x * 0.5f), typeIconYPos);

        typeIconX = typeIconX + gameTimeIcon.sizeDelta.x;
        ViewUtils.SetXPos(gameTimeText.transform, typeIconX);

        // True when a join slot is open to the local player or the local player is already on
        // either team.
        return AddProfiles(showJoinSymbol, amIInTeamA, amIInTeamB, this.gameLinkMessage.linkStatus == (int)MessageDataConstants.GameLinkStatus.Completed, isDynamicScrolling)
            || amIInTeamA
            || amIInTeamB;
    }

    /// <summary>
    /// These accessors return 0 or false until a link has been set.
    /// </summary>
    public long GameLinkID { get { return gameLinkMessage == null ? 0 : gameLinkMessage.gameLinkId; } }

    /// <summary>
    /// To check if I joined the war zone
    /// </summary>
    public int JoinType { get { return gameLinkMessage == null ? 0 : gameLinkMessage.joinStatus; } }

    public bool isAcademicWar { get { return gameLinkMessage == null ? false : gameLinkMessage.institutionId > 0; } }
    #endregion

    #region Pop UP and Down views
    /// <summary>
    /// The animate flag is not used; the item is simply hidden.
    /// </summary>
    public void ShrinkMe(bool animate)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores full scale along with activating, in case the item was left scaled.
    /// </summary>
    public void ExpandMe(bool animate)
    {
        gameObject.SetActive(true);
        transform.localScale = new Vector3(1.0f, 1.0f);
    }
    #endregion
    #region Clearers
    /// <summary>
    /// Resets only status-dependent widgets; profile views are reset separately by clearAllPlayers
    /// inside AddProfiles.
    /// </summary>
    private void clearAll()
    {
        bulletIcon.gameObject.SetActive(false);
        blitzIcon.gameObject.SetActive(false);
        rapidIcon.gameObject.SetActive(false);
        classicIcon.gameObject.SetActive(false);
        dailyIcon.gameObject.SetActive(false);

        resultText.text = "";
        winIcon.gameObject.SetActive(false);
        drawIcon.gameObject.SetActive(false);

        watchButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        withdrawButton.gameObject.SetActive(false);
        completedGamesButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);

        teamAName.text = "";
        teamBName.text = "";

        gameCompleteText.text = "";

        computerIcon.SetActive(false);
        computerName.text = "";

        oneVOne.gameObject.SetActive(false);
        oneVFour.gameObject.SetActive(false);
        fourVFour.gameObject.SetActive(false);
    }
    #endregion

    #region Profile Panel
    /// <summary>
    /// The first argument receives SetGameLink's showJoinSymbol. It controls whether the join
    /// panels are shown and is then narrowed to mean the local player can join.
    /// </summary>
    private bool AddProfiles(bool showJoinButton, bool amIInTeamA, bool amIInTeamB, bool isGameComplete, bool isDynamicScrolling)
    {
        clearAllPlayers();

        // Defaults describe a two-by-two grid per side. Each game type overrides the counts,
        // columns, row offset, scale and panel height it needs.
        int panelHeight = 320;
        float profileScaleLeft = 1;
        float profileScaleRight = 1;
        float[] leftXPos = { -COL_ONE_PROFILE_X, -COL_TWO_PROFILE_X };
        float[] rightXPos = { COL_TWO_PROFILE_X, COL_ONE_PROFILE_X };
        float yPosLeft = ROW_PROFILE_Y;
        float yPosRight = ROW_PROFILE_Y;
        int teamACount = 1, teamBCount = 1;

        string teamANameString = "", teamBNameString = "";
        switch ((MessageDataConstants.GameType)gameLinkMessage.gameTemplate.gameType)
        {
            case MessageDataConstants.GameType.OneVsOne:
                teamACount = 1; teamBCount = 1;
                // One-versus-one panels are 240 high, or 260 (the COL_ONE_PROFILE_X value) once
                // completed. Each side has one centred profile at ±210.
                panelHeight = isGameComplete ? COL_ONE_PROFILE_X : 240;
                leftXPos = new float[] { -SINGLE_PROFILE_X };
                rightXPos = new float[] { SINGLE_PROFILE_X };
                yPosLeft = yPosRight = 0;

                oneVOne.gameObject.SetActive(true);
                break;
            case MessageDataConstants.GameType.OneVsTeam:
                teamACount = 1; teamBCount = MessageDataConstants.MAX_4_V_4_COUNT;
                profileScaleRight = FOUR_PROFILE_SCALE;
                leftXPos = new float[] { -SINGLE_PROFILE_X };
                yPosLeft = 0;
                
                oneVFour.gameObject.SetActive(true);
                // Forces the versus icon's x scale positive so it faces the single-player-left
                // layout; TeamVsOne below forces it negative to mirror it.
                Vector2 scaleSign = oneVFour.transform.localScale;
                scaleSign.x = scaleSign.x > 0 ? scaleSign.x : -scaleSign.x;
                oneVFour.transform.localScale = scaleSign;

                // Names are set only when group names exist: team A shows its first player, team B
                // the first group.
                if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                {
                    teamANameString = gameLinkMessage.teamAPlayers[0].name;
                    teamBNameString = gameLinkMessage.selectedGroupNames[0];
                }
                break;
            case MessageDataConstants.GameType.TeamVsOne:
                teamACount = MessageDataConstants.MAX_4_V_4_COUNT; teamBCount = 1;
                profileScaleLeft = FOUR_PROFILE_SCALE;
                rightXPos = new float[] { SINGLE_PROFILE_X };
                yPosRight = 0;

                oneVFour.gameObject.SetActive(true);
                Vector2 scaleSign1 = oneVFour.transform.localScale;
                scaleSign1.x = scaleSign1.x < 0 ? scaleSign1.x : -scaleSign1.x;
                oneVFour.transform.localScale = scaleSign1;

                // Team B name falls back from the second group, to team B's first player, to
                // repeating team A's group name.
                if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                {
                    teamANameString = gameLinkMessage.selectedGroupNames[0];
                    if (gameLinkMessage.selectedGroupNames.Count > 1)
                    {
                        teamBNameString = gameLinkMessage.selectedGroupNames[1];
                    }
                    else if (gameLinkMessage.teamBPlayers.Count > 0)
                    {
                        teamBNameString = gameLinkMessage.teamBPlayers[0].name;
                    }
                    else
                    {
                        teamBNameString = teamANameString;
                    }
                }
                break;
            case MessageDataConstants.GameType.TeamVsTeam:
                teamACount = MessageDataConstants.MAX_4_V_4_COUNT; teamBCount = MessageDataConstants.MAX_4_V_4_COUNT;
                profileScaleLeft = FOUR_PROFILE_SCALE;
                profileScaleRight = FOUR_PROFILE_SCALE;

                fourVFour.gameObject.SetActive(true);
                if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                {
                    teamANameString = gameLinkMessage.selectedGroupNames[0];
                    if (gameLinkMessage.selectedGroupNames.Count > 1)
                    {
                        teamBNameString = gameLinkMessage.selectedGroupNames[1];
                    }
                    else
                    {
                        teamBNameString = teamANameString;
                    }
                }
                break;
        }

        teamAName.text = teamANameString;
        teamBName.text = teamBNameString;


        // Dynamic scrolling keeps whatever width the scroll view assigned; otherwise width is
        // fixed at 650. Height always follows the game type.
        panelSize = ((RectTransform)transform).sizeDelta;
        if (!isDynamicScrolling)
        {
            panelSize.x = PANEL_WIDTH;
        }
        panelSize.y = panelHeight;
        ((RectTransform)transform).sizeDelta = panelSize;

        leftPlayerPanel.gameObject.SetActive(showJoinButton);
        rightPlayerPanel.gameObject.SetActive(showJoinButton);

        showJoinButton = showJoinButton && !amIInTeamA && !amIInTeamB;
        // A side offers a join slot only if the local player is on neither team, has not joined
        // the opposite side, and the side still has fewer players than its capacity.
        bool showJoinPanelLeft = showJoinButton && gameLinkMessage.joinStatus != (int)MessageDataConstants.JoinStatus.PlayerJoinedTeamB
                && gameLinkMessage.teamAPlayers.Count < teamACount;
        bool showJoinPanelRight = showJoinButton && gameLinkMessage.joinStatus != (int)MessageDataConstants.JoinStatus.PlayerJoinedA
                            && gameLinkMessage.teamBPlayers.Count < teamBCount;

        // Join panel height follows the panel: a 320 panel gives (320 - 40) × 0.85 = 238, and a
        // 240 panel gives 170.
        Vector2 size = new Vector2(195, (panelHeight - 40) * 0.85f);
        if(leftPlayerPanel.gameObject.activeSelf)
            leftPlayerPanel.SetData(size, gameLinkMessage.teamAPlayers.Count, teamACount, showJoinPanelLeft, true, 
                gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);

        InitiateTeam(gameLinkMessage.teamAPlayers, teamACount, profileScaleLeft, leftXPos, yPosLeft, showJoinPanelLeft);
        // Against the computer, the right side shows the computer icon with its level as the name.
        // It gets a join panel with zero counts and no team B profiles.
        if (gameLinkMessage.computerLevel > 0)
        {
            if (rightPlayerPanel.gameObject.activeSelf)
                rightPlayerPanel.SetData(size, 0, 0, false, false, gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);
            computerIcon.gameObject.SetActive(true);
            computerName.text = gameLinkMessage.computerLevel.ToString();
        }
        else
        {
            if (rightPlayerPanel.gameObject.activeSelf)
                rightPlayerPanel.SetData(size, gameLinkMessage.teamBPlayers.Count, teamBCount, showJoinPanelRight, false, 
                    gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);
            InitiateTeam(gameLinkMessage.teamBPlayers, teamBCount, profileScaleRight, rightXPos, yPosRight, showJoinPanelRight);
        }

        // True if either side shows an open join slot.
        return showJoinPanelLeft || showJoinPanelRight;
    }

    /// <summary>
    /// Places one profile view per slot for one side. Slots past the real player count are left
    /// cleared, which shows them as empty.
    /// </summary>
    private void InitiateTeam(List<BasePlayer> playerData, int teamCount, float teamScale, float[] xPos, float yPos, bool showJoinTeam)
    {
        int playerCount = playerData.Count;
        // Several players share the side, so their views are narrowed to 130; a lone player gets
        // 230.
        float newWidth = playerCount > 1 ? 130 : 230;

        // Once registration is closed, empty slots are dropped. The side shows only its actual
        // players, on one centred row when fewer than three and at 0.8 scale when more than one.
        if(gameLinkMessage.linkStatus >= (int)MessageDataConstants.GameLinkStatus.RegClosed)
        {
            teamCount = playerCount;
            yPos = playerCount < 3 ? 0 : ROW_PROFILE_Y;
            teamScale = playerCount > 1 ? FOUR_PROFILE_SCALE : 1;
        }

        // Each view comes from the pool and is activated before the next call, so GetPlayerView
        // never returns the same view twice in one pass.
        for (int i = 0; i < teamCount; i++)
        {
            PlayerViewNonGame playerView = GetPlayerView();
            playerView.ClearPlayer();
            if (i < playerCount)
            {
                playerView.SetPlayerData(playerData[i], "", true, false);
            }
            playerView.gameObject.SetActive(true);
            playerView.transform.localScale = new Vector3(teamScale, teamScale);
            // Three players without join slots form a triangle, which needs two x columns. For the
            // left side, {-260, -160} at y 65, the views go to (-210, 65), (-260, -65) and (-160,
            // -65).
            if (!showJoinTeam && playerCount == 3)
            {
                if (i == 0)
                {
                    playerView.transform.localPosition = new Vector3((xPos[0] + xPos[1]) / 2, yPos);
                    yPos = -yPos;
                }
                else
                {
                    playerView.transform.localPosition = new Vector3(xPos[(i + 1) % xPos.Length], yPos);
                }
            }
            else if (teamCount == 1)
            {
                // A single slot sits midway between the two columns, or at the one column given
                // for single-profile sides.
                if(xPos.Length > 1)
                    playerView.transform.localPosition = new Vector3((xPos[0] + xPos[1]) / 2, yPos);
                else
                    playerView.transform.localPosition = new Vector3(xPos[0], yPos);
            }
            else
            {
                // Grid order fills the top row first, then the bottom. After the second view y
                // flips, so four slots land at (x0, y), (x1, y), (x0, -y), (x1, -y).
                playerView.transform.localPosition = new Vector3(xPos[i % xPos.Length], yPos);
                if (i == 1)
                {
                    yPos = -yPos;
                }
            }

            ViewUtils.SetWidth(playerView.transform, newWidth);
        }
    }

    /// <summary>
    /// Gets first inactive non-game player view 
    /// </summary>
    /// <returns></returns>
    private PlayerViewNonGame GetPlayerView()
    {
        // Returns the first hidden pooled view; only when every view is in use does it create one
        // under profilesHolder and add it to the pool.
        int playerCount = playerList.Count;
        for (int i = 0; i < playerCount; i++)
        {
            if (!playerList[i].gameObject.activeSelf)
                return playerList[i];
        }
        PlayerViewNonGame newProfile = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(profilesHolder, true);
        playerList.Add(newProfile);
        return newProfile;
    }

    /// <summary>
    /// Hides every pooled view so GetPlayerView can hand them out again for the next layout.
    /// </summary>
    private void clearAllPlayers()
    {
        int count = playerList.Count;
        for (int i = 0; i < count; i++)
        {
            playerList[i].gameObject.SetActive(false);
        }
    }
    #endregion

    #region Playing
    public void OnPlayClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Play, Watch and completed-game viewing all act on the link's running board rather than
        // the link ID.
        BaseController.Instance.SendPlayerJoin(gameLinkMessage.runningBoardId);
    }

    public void OnCancelClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Cancel sends the link ID with its template settings and the "WarZonePopup" tag. Withdraw
        // below needs only the link ID.
        BaseController.Instance.OnCancelClick(GameLinkID, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.gameType,
            gameLinkMessage.gameTemplate.computerLevel, gameLinkMessage.gameTemplate.duration, "WarZonePopup");
    }

    public void OnWithdrawClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnWithdrawClick(GameLinkID);
    }

    public void OnWatchClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendWatchGame(gameLinkMessage.runningBoardId);
    }

    public void OnCompletedGameClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendCompletedGameWatch(gameLinkMessage.runningBoardId);
    }
    #endregion
}
