/*
 * A popup that picks either the user's own team or an opponent, depending on the mode given to
 * SetData. Awake creates both selection panels once. SetData hides both, shows the one for the
 * mode, adjusts layout and reapplies the current search text. The panels report choices through
 * onMyTeamSelection and onOpponentSelection. These record either a chosen group id or a single
 * player and close the popup, except when the choice was echoed while a view refreshed. Callers
 * read the result afterwards through SelectedID, SelectedSinglePlayerOpponent and
 * IsSingleOpponent.
 */
using Messages;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using System;

public class OpponentsSelectionPopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField] RectTransform panelHolder;
    [SerializeField] Toggle randomButton;
    [SerializeField] RectTransform switchHolder;
    [SerializeField] InputField searchInput;
    [SerializeField] Button inviteButton;

    TeamSelectionPanel myTeamSelectionPanel;
    OpponentsSelectionPanel opponentsSelectionPanel;
    OpponentType opponentType;
    bool isSingleOpponent = false;
    /// <summary>
    /// Non-null only when the last opponent choice was a single player. selectedID is then 0.
    /// </summary>
    BasePlayer singlePlayerOpponent = null;
    long selectedID;

    public enum OpponentType { MyTeam, OpponentTeam }

    protected override void Awake()
    {
        base.Awake();
        // The panels are created once and reused on each SetData, which only toggles their
        // visibility.
        myTeamSelectionPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder, true);
        opponentsSelectionPanel = PrefabHandler.Instance.getNewPrefab<OpponentsSelectionPanel>(panelHolder, true);
        opponentsSelectionPanel.Initiate();
    }

    public void SetData(OpponentType opponentType, long selectedID, bool isSingleOpponent)
    {
        clearAll();
        this.opponentType = opponentType;
        this.selectedID = selectedID;
        this.isSingleOpponent = isSingleOpponent;

        switch (opponentType)
        {
            case OpponentType.MyTeam:
                // Builds a local-only "Fight Individually" group that holds just the current
                // player, with group id 0. Choosing it reports a selected id of 0.
                PlayerChat currentPlayerChat = new PlayerChat();
                currentPlayerChat.fbId = PlayerInfo.Instance.fbID;
                currentPlayerChat.name = PlayerInfo.Instance.firstName;
                currentPlayerChat.playerId = PlayerInfo.Instance.playerId;
                currentPlayerChat.profilePicType = PlayerInfo.Instance.profileImageType;
                List<PlayerChat> members = new List<PlayerChat>();
                members.Add(currentPlayerChat);
                ChatGroup currentSingleUserGroup = new ChatGroup();
                currentSingleUserGroup.groupId = 0;
                currentSingleUserGroup.groupName = "Fight Individually";
                currentSingleUserGroup.isSingleUser = true;
                currentSingleUserGroup.membersList = members;
                myTeamSelectionPanel.SetData(TeamSelectionPanel.PanelListType.OnlyAcademyGroups, onMyTeamSelection, this.selectedID, currentSingleUserGroup, "Coming Soon");
                showMyTeamScreen();
                // Opponent mode leaves 50 more units free at the top (offset -230 instead of -180)
                // and moves the search field down 60, which makes room for the invite button shown
                // only in that mode.
                panelHolder.offsetMax = new Vector2(panelHolder.offsetMax.x, -180);
                inviteButton.gameObject.SetActive(false);
                ViewUtils.SetYPos(searchInput.transform, 0);
                break;

            case OpponentType.OpponentTeam:
                opponentsSelectionPanel.SetData(onOpponentSelection, this.selectedID);
                showTeamOpponentScreen();
                panelHolder.offsetMax = new Vector2(panelHolder.offsetMax.x, -230);
                inviteButton.gameObject.SetActive(true);
                ViewUtils.SetYPos(searchInput.transform, -60);
                break;
        }

        // Reapplies any text still in the search field to the panel for the new mode.
        OnSearch(searchInput.text);
    }

    public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution)
    {
        opponentsSelectionPanel.OnAllInstutionResponse(allInstitution);
    }

    void onOpponentSelection(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent)
    {
        // A group choice records its id and drops any earlier single player. A single player
        // choice records the player and sets the id to 0, so callers can tell the two apart.
        if (!isSinglePlayerGroup)
        {
            selectedID = ((ChatGroup)selectedGroup).groupId;
            singlePlayerOpponent = null;
        }
        else
        {
            singlePlayerOpponent = (BasePlayer)selectedGroup;
            selectedID = 0;
        }
        this.isSingleOpponent = isSingleOpponent;

        // A choice echoed while a view was being shown updates the result but keeps the popup
        // open.
        if (!isFromShowingView) hidePopup();
    }

    public void OnSearch(string searchString)
    {
        // Only the visible mode's panel is searched.
        if (opponentType == OpponentType.MyTeam)
        {
            myTeamSelectionPanel.OnSearch(searchString);
        }
        else
        {
            opponentsSelectionPanel.OnSearch(searchString);
        }
    }

    public void OnClearSearch()
    {
        AudioObject.Instance.PlayButtonClick();
        searchInput.text = "";
    }

    public void OnInviteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        InputPopup inputPopup = PrefabHandler.Instance.getSingleTonPrefabs<InputPopup>(PopupLayer.Instance.Layer2, true);
        inputPopup.SetMessage("Invite a Friend", "Enter your friend's Email ID or Mobile Number.", "Search");
        inputPopup.SetCallback(() =>
                                {
                                    // The validator marks a failure by putting "Error" in its
                                    // result. Input containing "@" is sent as an email, and
                                    // anything else as a mobile number.
                                    string resultingString = Utilities.ValidateLoginId(inputPopup.InputValue);
                                    if (!resultingString.Contains("Error"))
                                    {
                                        FetchUserDetailsRequest request = new FetchUserDetailsRequest();
                                        if (resultingString.Contains("@"))
                                        {
                                            request.email = resultingString;
                                        }
                                        else
                                        {
                                            request.mobile = resultingString;
                                        }
                                        BaseController.Instance.CheckStateDetails(request);
                                        // The input popup closes only after valid input. Invalid
                                        // input leaves it open for another try.
                                        inputPopup.hidePopup();
                                    }
                                    else
                                    {
                                        // Removes a string the length of "Error" from the start
                                        // before showing the message. Example: "ErrorInvalid
                                        // number" shows "Invalid number".
                                        Toast.Instance.ShowToast(resultingString.Substring("Error".Length), 3);
                                    }
                                }, null);

        inputPopup.showPopup();
    }

    public Messages.BasePlayer SelectedSinglePlayerOpponent
    {
        get
        {
            return singlePlayerOpponent;
        }
    }

    public bool IsSingleOpponent
    {
        get
        {
            return isSingleOpponent;
        }
    }

    public long SelectedID
    {
        get
        {
            return selectedID;
        }
    }

    void onMyTeamSelection(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent)
    {
        // Every own-team choice is treated as a group. Selecting the individual entry gives 0, and
        // the other flags are ignored.
        selectedID = ((ChatGroup)selectedGroup).groupId;
        if (!isFromShowingView) hidePopup();
    }

    void showMyTeamScreen()
    {
        HeaderText = "Choose My Team";
        myTeamSelectionPanel.gameObject.SetActive(true);
        myTeamSelectionPanel.ShowingView();
    }

    void showTeamOpponentScreen()
    {
        HeaderText = "Choose Opponents";
        opponentsSelectionPanel.gameObject.SetActive(true);
        opponentsSelectionPanel.ShowingView();
    }

    void clearAll()
    {
        myTeamSelectionPanel.gameObject.SetActive(false);
        opponentsSelectionPanel.gameObject.SetActive(false);
    }

    public void AcademySelected()
    {

    }

    public void BothSelected()
    {

    }

    public void GlobalSelected()
    {

    }
}
