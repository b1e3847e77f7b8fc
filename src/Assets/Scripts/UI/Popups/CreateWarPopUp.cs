/*
 * Builds a war (game) creation request, lets the user pick its settings and opponents, and then
 * sends the request. Start creates two shared request objects and hands them to a
 * WarTimeSelectionPrefab, which fills them in and reports changes back through three callbacks
 * that rebuild the header text. OnPlayButtonClicked picks the send path. When groups or a computer
 * level are set, it sends at once. For a single opponent, it reuses an existing one-to-one chat
 * group or starts a new chat. Sending is a two-step exchange: makeGameCreationRequest sends the
 * creation request, and OnNewGameCreationResponse copies the returned template id into the
 * broadcast request and sends that.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CreateWarPopUp : BasePopup
{
    [SerializeField] Text playButtonText;
    [SerializeField] GameObject createWarListHolder;
    /// <summary>
    /// Child view that edits gameCreationRequest and broadcastGameRequest in place, so both popup
    /// and prefab work on the same objects.
    /// </summary>
    WarTimeSelectionPrefab warTimeSelection;
    NewGameCreationRequest gameCreationRequest;
    BroadCastNewGameRequest broadcastGameRequest;
    string currentGameTypeString = "";
    string currentGameTimeString = "";
    string currentVariationString = "";
    /// <summary>
    /// Stays true until the first onOpenComplete, so PreselectOpponent knows whether to forward now
    /// or leave it to onOpenComplete.
    /// </summary>
    bool isFreshOpen = true;
    /// <summary>
    /// Opponent held between PreselectOpponent and onOpenComplete, then cleared there.
    /// </summary>
    BasePlayer preselectOpponent;

    void Start()
    {
        gameCreationRequest = new NewGameCreationRequest();
        gameCreationRequest.gameTemplate = new GameTemplate();
        broadcastGameRequest = new BroadCastNewGameRequest();
        warTimeSelection = PrefabHandler.Instance.getNewPrefab<WarTimeSelectionPrefab>(createWarListHolder.transform, true);
        // Game type data comes from a cached JSON string in local storage, not from a live
        // request; only the TeamVsTeam entry is used below.
        AvailableGameTypesResponse availableGameTypesResponse = SocketMessageParser.GetMessage<AvailableGameTypesResponse>(CommonLib.LocalStorageUtils.getStringValue("availableGameTypeData"));
        var availableGameTypeData = availableGameTypesResponse.availableGameTypeData;
        int count = availableGameTypeData.Count;
        for (int i = 0; i < count; i++)
        {
            if (availableGameTypeData[i].gameType == (int)MessageDataConstants.GameType.TeamVsTeam)
            {
                // The request objects are passed by reference, so later selections in the prefab
                // change the same instances that makeGameCreationRequest and
                // OnNewGameCreationResponse send.
                warTimeSelection.SetData(availableGameTypeData[i],
                                 availableGameTypesResponse.availableGameTime,
                                 gameCreationRequest,
                                 broadcastGameRequest,
                                  changedTime,
                                  changedGameVariation,
                                  changedGameTypeString);
                break;
            }
        }
        // If no TeamVsTeam entry exists, SetData is never called and the prefab is shown without
        // game data.
        warTimeSelection.ShowingView();
    }

    public void PreselectOpponent(BasePlayer preselectOpponent)
    {
        this.preselectOpponent = preselectOpponent;
        // Before the first open completes, the opponent is only stored, and onOpenComplete
        // forwards it once the view is open.
        if (!isFreshOpen)
        {
            warTimeSelection.PreselectOpponent(this.preselectOpponent);
        }
    }

    protected override void onOpenComplete()
    {
        base.onOpenComplete();

        // Three outcomes. A stored opponent on the first open is forwarded now. A stored opponent
        // on a later open was already forwarded by PreselectOpponent. With no opponent, the
        // opponent picker opens automatically unless one already exists.
        if (preselectOpponent != null)
        {
            if (isFreshOpen)
            {
                warTimeSelection.PreselectOpponent(preselectOpponent);
            }
        }
        else
        {
            if (!PrefabHandler.Instance.HasInstantiatedPrefab<OpponentsSelectionPopup>())
            {
                warTimeSelection.OpenOpponentsSelectionPopup();
            }
        }
        // Clearing here stops a stale opponent from being reapplied on the next open.
        preselectOpponent = null;
        isFreshOpen = false;

    }

    // Callbacks
    void changedTime(object selectedTimeString)
    {
        // A null selection becomes an empty string, so the header still builds.
        currentGameTimeString = selectedTimeString?.ToString() ?? "";
        updatePlayButton();
    }

    void changedGameVariation(object variation)
    {
        currentVariationString = variation?.ToString() ?? "";
        updatePlayButton();
    }

    void changedGameTypeString()
    {
        // An unrecognised game type value leaves the previous label unchanged.
        switch ((MessageDataConstants.GameType)gameCreationRequest.gameTemplate.gameType)
        {
            case MessageDataConstants.GameType.OneVsOne: currentGameTypeString = "One vs One"; break;
            case MessageDataConstants.GameType.OneVsTeam: currentGameTypeString = "One vs Team"; break;
            case MessageDataConstants.GameType.TeamVsOne: currentGameTypeString = "Team vs One"; break;
            case MessageDataConstants.GameType.TeamVsTeam: currentGameTypeString = "Team vs Team"; break;
        }
        updatePlayButton();
    }

    void updatePlayButton()
    {
        // Example: Team vs Team, variation "Classic" and time "5 min" give "CREATE\nTeam vs Team
        // Classic Variation\nof Time 5 min".
        HeaderText = "CREATE\n" +
                     currentGameTypeString + " " +
                     currentVariationString + " Variation\nof Time " +
                     currentGameTimeString;
    }

    public void OnPlayButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        PopupLayer.Instance.ShowBusyCursor(1);

        // Group or computer games have enough information to send right away. Otherwise, a
        // one-to-one chat group must be found or created first.
        if (broadcastGameRequest.groupIds.Count > 0 || gameCreationRequest.gameTemplate.computerLevel > 0)
        {
            makeGameCreationRequest();
        }
        else
        {
            //Create a routine chat if not already created
            BasePlayer singleOpponentPlayer = warTimeSelection.SelectedSingleOpponent;
            if (singleOpponentPlayer != null)
            {
                // Looks up a locally stored one-to-one chat group with this opponent.
                ChatGroup singleUserGroup = SQLConnection.Instance.GetSingleUserChatGroup(singleOpponentPlayer.playerId);
                if (singleUserGroup != null)
                {
                    //Single user group already exist, send broadcast request with that groupId
                    broadcastGameRequest.groupIds.Add(singleUserGroup.groupId);
                    makeGameCreationRequest();
                }
                else
                {
                    //Create a chat group with that single opponent and currentUser
                    int institutionId = 0;
                    ChatGroup defaultGroup = SQLConnection.Instance.GetDefaultChatGroup();
                    if (defaultGroup != null)
                    {
                        int count = defaultGroup.membersList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (defaultGroup.membersList[i].playerId == singleOpponentPlayer.playerId)
                            {
                                institutionId = GlobalData.Instance.CurrentInstitutionID;
                                break;
                            }
                        }
                    }
                    // No creation request is sent on this path. OnChatGroupCreate is the method
                    // that sends it after it is handed a new group.
                    BaseController.Instance.InitiateSingleChat(singleOpponentPlayer.playerId, institutionId);
                }
            }
        }

        // Analytics runs on every click, whichever branch ran above. Example: computer level 2
        // gives "Computer_2". Level 0 or lower uses the game type name instead.
        string gameVarient = "Computer_" + gameCreationRequest.gameTemplate.computerLevel.ToString();
        if (gameCreationRequest.gameTemplate.computerLevel <= 0)
        {
            gameVarient = Utilities.GetTypeOfGame(gameCreationRequest.gameTemplate.gameType);
        }
        string category = ((MessageDataConstants.GameSubVariation)(gameCreationRequest.gameTemplate.gameSubVariation)).ToString() + "_" + gameVarient;
        // The category joins the sub-variation enum name, "_" and the variant. The value is the
        // duration divided by 1000, so 300000 becomes 300.
        TrackingUtility.Instance.LogEvent("CreatedANewWar", "CreateWarPopup", category, (int)(gameCreationRequest.gameTemplate.duration / 1000));
    }

    void makeGameCreationRequest()
    {
        bool isInstiutionGame = false;
        // It counts as an institution game only if the first group, and the second when there is
        // one, belong to the current institution. Groups after the second are not checked.
        if (broadcastGameRequest.groupIds != null && broadcastGameRequest.groupIds.Count > 0)
        {
            isInstiutionGame = SQLConnection.Instance.GetChatGroup(broadcastGameRequest.groupIds[0]).institutionId == GlobalData.Instance.CurrentInstitutionID;
            if (broadcastGameRequest.groupIds.Count > 1)
            {
                ChatGroup chatGroup2 = SQLConnection.Instance.GetChatGroup(broadcastGameRequest.groupIds[1]);
                isInstiutionGame = isInstiutionGame && chatGroup2.institutionId == GlobalData.Instance.CurrentInstitutionID;

            }
        }
        if (isInstiutionGame)
        {
            gameCreationRequest.institutionId = GlobalData.Instance.CurrentInstitutionID;
        }
        else
        {
            gameCreationRequest.institutionId = 0;
        }

        // Only the creation request goes out here. The broadcast waits for the template id in
        // OnNewGameCreationResponse.
        MessageHandler.Instance.SendMessage(gameCreationRequest, true);
    }

    public void OnChatGroupCreate(ChatGroup newChatGroup)
    {
        PopupLayer.Instance.ShowBusyCursor(1);
        if (gameCreationRequest.gameTemplate.gameType == (int)MessageDataConstants.GameType.TeamVsTeam)
        {
            // For team-vs-team, the new group replaces the second slot. This needs groupIds to
            // already hold at least two entries, or the List indexer throws.
            broadcastGameRequest.groupIds[1] = newChatGroup.groupId;
        }
        else
        {
            // For the other game types, the new group becomes the only target.
            broadcastGameRequest.groupIds.Clear();
            broadcastGameRequest.groupIds.Add(newChatGroup.groupId);
        }

        makeGameCreationRequest();
    }

    public void OnNewGameCreationResponse(NewGameCreationResponse response)
    {
        // The template id from the server links the broadcast to the game just created. Sending
        // before this response would carry no valid template id.
        broadcastGameRequest.templateId = response.templateId;
        MessageHandler.Instance.SendMessage(broadcastGameRequest, true);
    }

    public System.Collections.Generic.List<long> GetSelectedGroupIDs
    {
        get
        {
            // Returns the live list rather than a copy, so a caller's changes alter the broadcast
            // request.
            return broadcastGameRequest.groupIds;
        }
    }
}
