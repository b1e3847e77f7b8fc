/*
 * Serves as the shared base for every scene controller: it takes decoded server messages about
 * chats, puzzles, wars, tournaments, courses, coaching and arbiter calls, stores what must persist
 * (local storage, the SQL store, GlobalData's stored socket messages), and opens or updates the
 * matching popups through PrefabHandler. Awake publishes the newest controller as the static
 * Instance, and onSceneLoad hands it the scene's load data and closes leftover popups. Several
 * requests are parked in fields or callback queues until a prerequisite reply arrives (state
 * details, tournament item info, team list, course score calculation, arbiter messages), and the
 * matching On* handler then sends or drains them. Subclasses override virtual hooks and the
 * tournament getters; the code here branches on `this is LobbyController`, `ChatController`,
 * `GameTableController` or `TournamentLobbyController`.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using System;
using CommonLib;

/// <summary>
/// Most handlers first check PrefabHandler.IsOpen or HasInstantiatedPrefab, so a reply that arrives
/// after its popup has closed is usually dropped rather than reopening the popup.
/// </summary>
public class BaseController : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake from GetType().Name, so it holds the runtime subclass name rather than
    /// "BaseController".
    /// </summary>
    protected string CLASSNAME;
    [SerializeField]
    protected GameObject bgLayer;
    [SerializeField]
    protected GameObject uiLayer;
    [SerializeField]
    protected GameObject layer1;
    [SerializeField]
    protected GameObject layer2;
    [SerializeField]
    protected GameObject layer3;
    /// <summary>
    /// The only serialized reference read in this class; Start sizes it to the full screen and
    /// rotates it in landscape.
    /// </summary>
    [SerializeField]
    protected Image background;

    /// <summary>
    /// Load data passed by Scene0Controller.SwitchScene callers, for example the "ChatGroupID",
    /// "PuzzlePopup" or "TournamentList" entries built in this class; subclasses read it after
    /// onSceneLoad.
    /// </summary>
    protected Dictionary<string, object> sceneLoadData;
    /// <summary>
    /// Static and shared by every subclass: each Awake overwrites it, so Instance always refers to
    /// the controller that woke most recently, normally the one for the current scene.
    /// </summary>
    protected static BaseController instance;
    /// <summary>
    /// Popup references cached when the Show* methods open them; the response handlers null-check
    /// them and test IsOpen before forwarding data, because a cached popup may already be hidden.
    /// </summary>
    protected Settings settings;
    protected MenuPopUp menuPopUp;
    protected WarZonePopup warZonePopup;
    protected PuzzlePopup puzzlePopup;
    protected UpdatePasswordPopup updatePasswordPopup;

    /// <summary>
    /// Player ID of a one-to-one chat being started; InitiateSingleChat sets it and handleChatGroup
    /// reads it and resets it to 0, so only the first chat group handled afterwards can react to
    /// it.
    /// </summary>
    protected long initiateSingleChatPlayerID = 0L;
    /// <summary>
    /// Created by showOpponentsSearchPopup and set back to null by the popup's close callback, so a
    /// null value means no search popup is alive.
    /// </summary>
    protected OpponentsSearchPopup opponentsSearchPopup;

    /// <summary>
    /// Becomes true in OnChatGroup once the group whose ID equals GlobalData's DefaultChatGroupID
    /// has been stored; the private setter means only this class can set it.
    /// </summary>
    public static bool ReceivedDefaultGroup
    {
        get;
        private set;
    }

    /// <summary>
    /// Group IDs found in incoming chats whose group details must be fetched; OnSingleChat adds
    /// each ID once and its delayed flush sends one request per ID and then empties the list.
    /// </summary>
    private List<long> newGroupIds = new List<long>();

    public static BaseController Instance
    {
        get
        {
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call base.Awake, otherwise Instance keeps pointing
        // at the previous scene's controller and CLASSNAME stays null.
        instance = this;

        CLASSNAME = GetType().Name;
    }

    protected virtual void Start()
    {
        // Sizes the background to the full design resolution; in landscape the image is turned 90
        // degrees and its width and height swapped, so with constants of 1080 by 1920 the rect
        // becomes 1920 by 1080 before the rotation is applied.
        Vector2 bgLayerSize = new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT);
        if (GlobalData.Instance.IsLandscape)
        {
            background.transform.Rotate(0, 0, 90.0f);
            bgLayerSize.x = GameConstants.TOTAL_SCREEN_HEIGHT;
            bgLayerSize.y = GameConstants.TOTAL_SCREEN_WIDTH;
        }

        background.rectTransform.sizeDelta = bgLayerSize;

    }

    /// <summary>
    /// Entry point after a scene switch: keeps the load data, clears the parser's
    /// SceneChangeUnderProcess flag and closes every popup; overrides should call base so the flag
    /// is cleared.
    /// </summary>
    public virtual void onSceneLoad(Dictionary<string, object> loadData)
    {
        sceneLoadData = loadData;
        SocketMessageParser.Instance.SceneChangeUnderProcess = false;
        PopupUtils.Instance.CloseAllPopups();
    }

    /// <summary>
    /// Remembered by RequestMyDBStructure and applied to CourseListPopup when
    /// OnMyDBStructureResponse arrives later.
    /// </summary>
    private MessageDataConstants.DBFileType popupOpenType;

    /// <summary>
    /// A course request parked until a CourseScoreCalculation is stored; SendFileDashboardRequest
    /// and SendDiscussCourseAnswerRequest share this one slot, so a second parked request replaces
    /// the first.
    /// </summary>
    private BaseMessage messageToSendAfterPuzzleRating;
    /// <summary>
    /// A single callback slot run once by OnCourseScoreCalculation or immediately by
    /// SendGetCourseScoreCalculation, then cleared.
    /// </summary>
    private CommonUtils.GenericCallback callbackAfterPuzzleRating;

    /// <summary>
    /// A request held back by CheckStateDetails until the state list arrives, or by
    /// SendTournamentProfileRequest until tournament item info is available; only one message can
    /// wait here at a time.
    /// </summary>
    protected BaseMessage messageToSend;
    /// <summary>
    /// Admin IDs of the group being sorted; OnChatGroup must assign it before calling Sort because
    /// SortPlayerChat reads it.
    /// </summary>
    private List<long> currentAdminList;

    /// <summary>
    /// Set by SendViewProfileRequest and cleared by OpenEditProfilePopup; while true, the next
    /// profile reply opens the edit popup instead of the read-only view.
    /// </summary>
    private bool openEditProfile;
    /// <summary>
    /// Single callback slots: each new request overwrites the previous callback, so only the latest
    /// caller receives the reply.
    /// </summary>
    private CommonUtils.GenericCallbackWithData callbackAfterArbiterCallHistory;
    private string downloadingGamePlayerName = "";
    private ValueConstants.OnAllTournamentCategoriesResponse allTournamentCategoriesResponseCallback;
    /// <summary>
    /// Handles the feature flags: stores the message, requests game types when the locally saved
    /// version is older, sorts each puzzle rating's lists, expires image caches after the
    /// configured number of days and saves the message as JSON under a per-player key.
    /// </summary>
    public void OnABFeatures(ABFeatures aBFeatures)
    {
        GlobalData.Instance.StoreSocketMessage(aBFeatures);

        // The server's availableGameTypeVersion is compared with the locally stored one; only a
        // newer server version triggers a fresh AvailableGameTypesRequest.
        if (LocalStorageUtils.getIntValue("availableGameTypeVersion") < aBFeatures.availableGameTypeVersion)
        {
            MessageHandler.Instance.SendMessage(new AvailableGameTypesRequest(), true);
        }

#region Update Puzzle Rating and Time Bonus
        // For each rating entry, sorts timeBonusList in descending order with an exchange sort and
        // swaps timeList in step so each time keeps its bonus. Example: bonuses [5, 20, 10] with
        // times [a, b, c] become [20, 10, 5] with [b, c, a].
        int size = aBFeatures.puzzleRating.Count;
        for (int i = 0; i < size; i++)
        {
            List<long> ratingList = aBFeatures.puzzleRating[i].timeList;
            List<int> timeBonusList = aBFeatures.puzzleRating[i].timeBonusList;
            // The loop bound comes from timeList, so timeBonusList must have at least as many
            // entries, or the indexing throws.
            int timeSize = ratingList.Count;

            for (int j = 0; j < timeSize - 1; j++)
            {
                for (int k = j + 1; k < timeSize; k++)
                {
                    if (timeBonusList[j] < timeBonusList[k])
                    {
                        int tempBonus = timeBonusList[j];
                        timeBonusList[j] = timeBonusList[k];
                        timeBonusList[k] = tempBonus;

                        long tempPuzzle = ratingList[j];
                        ratingList[j] = ratingList[k];
                        ratingList[k] = tempPuzzle;
                    }
                }
            }
        }
#endregion Update Puzzle Rating and Time Bonus

        // 86400000 is the number of milliseconds in a day, so imageRefreshDays of 7 gives
        // 604,800,000. Once the cache is older than that, the start time is reset to now in ticks
        // and all image cache lists are dropped, including one list per organiser image kind.
        if (Utilities.GetTimeDifference("ImageCacheStartTime") > 86400000L * aBFeatures.imageRefreshDays)
        {
            LocalStorageUtils.storeLocally("ImageCacheStartTime", DateTime.Now.Ticks);
            LocalStorageUtils.clearData("AcademyLogoCacheList");
            LocalStorageUtils.clearData("GroupPicCacheList");
            LocalStorageUtils.clearData("ProfilePicCacheList");
            LocalStorageUtils.clearData("OrganiserCacheList" + ImageHandler.OrganiserImage.Logo.ToString());
            LocalStorageUtils.clearData("OrganiserCacheList" + ImageHandler.OrganiserImage.Signature.ToString());
        }

        // Saved after the sort above, so the stored JSON holds the reordered lists; the player ID
        // suffix gives each account on the device its own copy.
        LocalStorageUtils.storeLocally("ABFeatures" + PlayerInfo.Instance.playerId, aBFeatures.toJSON());
    }

    /// <summary>
    /// Reacts to a group that OnChatGroup has just stored; the branches are exclusive and tested in
    /// order. When CreateWarPopUp has ever been instantiated, only the first branch is considered,
    /// even if that popup is closed.
    /// </summary>
    protected virtual void handleChatGroup(ChatGroup chatGroup)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateWarPopUp>())
        {
            CreateWarPopUp createWarPopUp = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp>();
            // Passes the group to the open war popup only when a one-to-one chat is pending and
            // this single-user group contains that pending player. Example: pending 42 and members
            // {7, 42} reaches OnChatGroupCreate; members {7, 9} does nothing.
            if (createWarPopUp.IsOpen && initiateSingleChatPlayerID > 0L && chatGroup.isSingleUser)
            {
                for (int i = 0; i < chatGroup.membersList.Count; i++)
                {
                    if (initiateSingleChatPlayerID == chatGroup.membersList[i].playerId)
                    {
                        createWarPopUp.OnChatGroupCreate(chatGroup);
                        break;
                    }
                }
            }
        }
        else if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateGroupPopup>() && !(this is ChatController))
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup>().hidePopup();

            Dictionary<string, object> loadData = new Dictionary<string, object>();
            loadData.Add("ChatGroupID", chatGroup.groupId);
            Scene0Controller.SwitchScene(SceneType.ChatScreen, loadData);
        }
        else if (initiateSingleChatPlayerID > 0L)
        {
            Dictionary<string, object> loadData = new Dictionary<string, object>();
            loadData.Add("ChatGroupID", chatGroup.groupId);
            Scene0Controller.SwitchScene(SceneType.ChatScreen, loadData);
        }
        else if (PrefabHandler.Instance.IsOpen<CreateCoachingPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CreateCoachingPopup>().ContinueCreatingView();
        }

        // Cleared on every path, so a stale pending ID cannot capture a later, unrelated group.
        initiateSingleChatPlayerID = 0L;
    }

    /// <summary>
    /// Rebuilds the global puzzle list from the server's list plus the completed puzzles kept in
    /// SQL, sorted newest ID first, refreshes the open puzzle popup, then saves the completed
    /// entries found in the response.
    /// </summary>
    public virtual void ReceivedPuzzleList(PuzzleListResponse puzzleList)
    {
        GameData.Instance.PuzzleLinkList = puzzleList.puzzleList;

        GameData.Instance.PuzzleLinkList.AddRange(SQLConnection.Instance.GetCompletedPuzzles());
        GameData.Instance.PuzzleLinkList.Sort(sortPuzzleLink);

        if (puzzlePopup != null && puzzlePopup.IsOpen)
        {
            puzzlePopup.ReceivedPuzzlesList(GameData.Instance.PuzzleLinkList);
        }

        List<PuzzleLink> completedPuzzles = new List<PuzzleLink>();
        int puzzleSize = puzzleList.puzzleList.Count;
        for (int i = 0; i < puzzleSize; i++)
        {
            PuzzleLink puzzleLink = puzzleList.puzzleList[i];
            // Status 4 is the value this class treats as completed: those links are written to the
            // completed-puzzle table both here and in OnPuzzleLink.
            if (puzzleLink.status == 4)
            {
                completedPuzzles.Add(puzzleLink);
            }
        }

        SQLConnection.Instance.InsertCompletedPuzzleList(completedPuzzles);
    }

    /// <summary>
    /// Comparer that sorts by puzzleId in descending order because it compares puzzle2 to puzzle1;
    /// IDs 12 and 40 sort as 40, 12.
    /// </summary>
    private int sortPuzzleLink(PuzzleLink puzzle1, PuzzleLink puzzle2)
    {
        return puzzle2.puzzle.puzzleId.CompareTo(puzzle1.puzzle.puzzleId);
    }

    /// <summary>
    /// Stores or updates a single puzzle link, forwards it to the open puzzle popup, and also saves
    /// it to SQL when its status is 4.
    /// </summary>
    public virtual void OnPuzzleLink(PuzzleLink puzzleLink)
    {
        GameData.Instance.StorePuzzleLink(puzzleLink);

        if (puzzlePopup != null && puzzlePopup.IsOpen)
        {
            puzzlePopup.OnPuzzleLink(puzzleLink);
        }

        if (puzzleLink.status == 4)
        {
            SQLConnection.Instance.InsertCompletedPuzzle(puzzleLink);
        }
    }

    /// <summary>
    /// A non-empty errorMessage is shown as a 15-second toast in the middle and nothing else
    /// happens; otherwise the new puzzle is stored and the home screen opens with the puzzle popup
    /// on the MyPuzzles tab.
    /// </summary>
    public void OnPostPuzzleResponse(PostPuzzleResponse response)
    {
        if (response.errorMessage != null && response.errorMessage.Length > 0)
        {
            Toast.Instance.ShowToast(response.errorMessage, 15.0f, Toast.DisplayPosition.Middle);
        }
        else
        {
            OnPuzzleLink(response.puzzleLink);

            Dictionary<string, object> loadData = new Dictionary<string, object>();
            loadData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
            Scene0Controller.SwitchScene(SceneType.HomeScreen, loadData);
        }
    }

    /// <summary>
    /// The busy cursor is hidden for every submit type, but only submitType 2 stores the link and
    /// shows the success message; closing that message sends a discussion request for the same
    /// puzzle.
    /// </summary>
    public void OnPuzzleVariationSubmitResponse(PuzzleVariationSubmitResponse response)
    {
        PopupLayer.Instance.HideBusyCursor();
        if (response.submitType == 2)
        {
            OnPuzzleLink(response.puzzleLink);

            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            informationPopup.SetMessage("Success", "Your solutions submitted successfully.\nCheck other answers and discuss over it.", "Okay");
            informationPopup.PopupCloseCallback = () =>
            {
                SendPuzzleDiscussRequest(response.puzzleLink.puzzle.puzzleId);
            };
            informationPopup.showPopup();
        }
    }

    public void SendPuzzleDiscussRequest(long puzzleId)
    {
        DiscussPuzzleRequest discussPuzzleRequest = new DiscussPuzzleRequest();
        discussPuzzleRequest.puzzleId = puzzleId;
        MessageHandler.Instance.SendMessage(discussPuzzleRequest, true);
    }

    /// <summary>
    /// Only a reply for the current player and current institution replaces the stored groups: they
    /// are cleared first, then each group is fed through OnChatGroup. The group-list flag and the
    /// chat request happen even when the reply is ignored.
    /// </summary>
    public void OnGotAllMyAcademyGroupsResponse(GotAllMyAcademyGroups myAcademyGroups)
    {
        if (myAcademyGroups.playerId == PlayerInfo.Instance.playerId && myAcademyGroups.institutionId == GlobalData.Instance.CurrentInstitutionID)
        {
            SQLConnection.Instance.ClearAllMyChatGroupsAtTheStart(GlobalData.Instance.CurrentInstitutionID);

            int groupSize = myAcademyGroups.chatGroupList.Count;
            for (int i = 0; i < groupSize; i++)
            {
                OnChatGroup(myAcademyGroups.chatGroupList[i]);
            }
        }
        LoginHandler.Instance.HasReceivedGroupList = true;
        RequestChatsAtTheLaunch();
    }

    /// <summary>
    /// Asks only for chats newer than the latest one stored in SQL, so after a restart the server
    /// sends just the missing messages.
    /// </summary>
    public void RequestChatsAtTheLaunch()
    {
        RequestChats request = new RequestChats();
        request.latestReceivedTime = SQLConnection.Instance.GetLatestSingleChatTime();
        MessageHandler.Instance.SendMessage(request, false);
    }

    public virtual void OnDissolveChatGroup(DissolveChatGroupRes dissolveChatGroup)
    {
        // Group IDs of 0 or below are ignored, so nothing is deleted for them.
        if (dissolveChatGroup.groupId > 0)
            SQLConnection.Instance.DeleteChatGroup(dissolveChatGroup.groupId);
    }

    /// <summary>
    /// Feeds each group through OnChatGroup in list order, so each one is stored and
    /// handleChatGroup runs once per group.
    /// </summary>
    public void OnChatGroupList(ChatGroupList chatGroupList)
    {
        int chatGroupSize = chatGroupList.chatGroupList.Count;
        for (int i = 0; i < chatGroupSize; i++)
        {
            OnChatGroup(chatGroupList.chatGroupList[i]);
        }
    }

    /// <summary>
    /// Normalises a group before storing it: a one-to-one group takes the name of the first member
    /// who is not the current player, and a multi-member group has its members sorted admins first.
    /// It then stores the group, flags the default group and calls handleChatGroup.
    /// </summary>
    public void OnChatGroup(ChatGroup chatGroup)
    {
        if (chatGroup.isSingleUser)
        {
            int memberSize = chatGroup.membersList.Count;
            for (int i = 0; i < memberSize; i++)
            {
                // Example: members [me, Ravi] give the group the name "Ravi" when the current
                // player is the first member; if every member is the current player, the name
                // stays unchanged.
                if (chatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    chatGroup.groupName = chatGroup.membersList[i].name;
                    break;
                }
            }
        }
        else
        {
            currentAdminList = chatGroup.adminList;
            chatGroup.membersList.Sort(SortPlayerChat);
        }

        SQLConnection.Instance.InsertChatGroup(chatGroup);
        if (chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID)
        {
            ReceivedDefaultGroup = true;
        }

        handleChatGroup(chatGroup);
    }

    /// <summary>
    /// Comparer that puts admins before non-admins and orders names case-insensitively within each
    /// part. Example: admins {7}; members Zed(7), amy(3), Bob(5) sort to Zed, amy, Bob.
    /// </summary>
    private int SortPlayerChat(PlayerChat player1, PlayerChat player2)
    {
        bool isAdmin1 = currentAdminList.Contains(player1.playerId);
        bool isAdmin2 = currentAdminList.Contains(player2.playerId);

        if (isAdmin1 != isAdmin2)
        {
            if (isAdmin1)
                return -1;
            else
                return 1;
        }

        return String.Compare(player1.name, player2.name, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Bulk-inserts the chats in one call, then replays each with insertIntoDB false so it is not
    /// stored twice and isFromChatList true so no war-start event is logged, and finally calls
    /// handleSingleChatView(null) once for the whole batch.
    /// </summary>
    public void OnChatList(ChatList chatList, bool requestChatGroup = true)
    {
        SQLConnection.Instance.InsertSingleChatList(chatList.chatList);
        int chatSize = chatList.chatList.Count;
        for (int i = 0; i < chatSize; i++)
        {
            OnSingleChat(chatList.chatList[i], false, false, requestChatGroup, true);
        }

        handleSingleChatView(null);
    }

    /// <summary>
    /// Hook for subclasses that show chats; a null argument means a batch from OnChatList has just
    /// finished.
    /// </summary>
    protected virtual void handleSingleChatView(SingleChat singleChat)
    {

    }

    /// <summary>
    /// Processes one chat message: queues missing group details for a delayed fetch, skips types 7
    /// and 8, optionally stores the chat, and, for groups already stored that belong to the current
    /// or no institution, updates the view and handles game links in type-9 chats.
    /// </summary>
    public void OnSingleChat(SingleChat singleChat, bool insertIntoDB = true, bool isFromAcceptGame = false, bool requestChatGroup = true, bool isFromChatList = false)
    {
        // Checked before the chat is inserted, so dbHasGroup reflects whether the group details
        // were already stored.
        bool dbHasGroup = SQLConnection.Instance.HasPrimaryKey<ChatGroupsTable>(singleChat.groupId);
        if (requestChatGroup)
        {
            // The group is fetched when it is unknown, or for any chat type other than 1 and 9.
            // Example: a type-9 chat in a stored group queues nothing, while a type-3 chat in a
            // stored group queues its group ID.
            if ((!dbHasGroup || (singleChat.chatType != 1 && singleChat.chatType != 9)))
            {
                if (!newGroupIds.Contains(singleChat.groupId))
                {
                    newGroupIds.Add(singleChat.groupId);
                }
            }
        }

        // Every call schedules a flush half a second later; the first flush to run sends all
        // queued IDs and clears the list, so a burst of chats from OnChatList results in one
        // request per distinct group and the later flushes find an empty list.
        Scene0Controller.Instance.CallAfterDelay(0.5f, () => 
        {
            int size = newGroupIds.Count;
            for (int i = 0; i < size; i++)
            {
                SendChatGroupRequest(newGroupIds[i]);
            }

            newGroupIds.Clear();
        });

        // Types 7 and 8 leave after queueing the group fetch, so they are never stored, shown or
        // checked for game links.
        if (singleChat.chatType == 7 || singleChat.chatType == 8)
        {
            return;
        }

        if (insertIntoDB)
        {
            SQLConnection.Instance.InsertSingleChat(singleChat);
        }

        // An institution ID of 0 is treated as belonging to every academy, so such chats are shown
        // whatever the current institution is.
        int academyId = SQLConnection.Instance.GetInstitutionId(singleChat.groupId);

        if (dbHasGroup)
        {
            if (academyId == GlobalData.Instance.CurrentInstitutionID || academyId == 0)
            {
                // The lobby only refreshes for chats inserted by this call; chats replayed from
                // OnChatList, which were already bulk-inserted, do not refresh it one by one.
                if (!(this is LobbyController) || insertIntoDB)
                {
                    handleSingleChatView(singleChat);
                }

                // Type 9 carries a game link: the busy cursor is cleared and handleGameLink
                // decides which war popups to show.
                if (singleChat.chatType == 9)
                {
                    PopupLayer.Instance.HideBusyCursor();

                    handleGameLink(singleChat, isFromAcceptGame);

                    // Logs a war start only for live chats in which the current player plays. The
                    // started status is 4 for run-off games and 3 for every other game type, and
                    // the event value is the duration in seconds, so 300000 ms is logged as 300.
                    if (!isFromChatList && Utilities.AmIPartOfTheGame(singleChat.gameLink))
                    {
                        if ((singleChat.gameLink.gameTemplate.gameType == (int)MessageDataConstants.GameType.RunOffGame && singleChat.gameLink.linkStatus == 4) ||
                            (singleChat.gameLink.gameTemplate.gameType != (int)MessageDataConstants.GameType.RunOffGame && singleChat.gameLink.linkStatus == 3))
                        {
                            // Computer games are labelled "Computer_" plus the level, for example
                            // "Computer_3"; a level of 0 or below uses the game type's name
                            // instead.
                            string warType = "Computer_" + singleChat.gameLink.gameTemplate.computerLevel;
                            if (singleChat.gameLink.gameTemplate.computerLevel <= 0)
                            {
                                warType = Utilities.GetTypeOfGame(singleChat.gameLink.gameTemplate.gameType);
                            }
                            TrackingUtility.Instance.LogEvent("StartedAWar", "GameTable", ((MessageDataConstants.GameType)singleChat.gameLink.gameTemplate.gameSubVariation).ToString() + "_" + warType, (int)(singleChat.gameLink.gameTemplate.duration / 1000L));
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Opens the image picker for a group icon. For a group ID above 0, a picked image is uploaded
    /// and a null result deletes the icon; the caller's callback and onChatGroupIconChange run in
    /// every case, including IDs of 0 or below.
    /// </summary>
    public void OnChangeChatGroupIconClick(long groupID, ImageHandler.UploadImageCallback callback)
    {
        UploadImagePopUp uploadImagePopUp = PrefabHandler.Instance.getSingleTonPrefabs<UploadImagePopUp>(PopupLayer.Instance.Layer2, true);
        uploadImagePopUp.SetData((Texture2D uploadedImage) => {
            if (groupID > 0)
            {
                if (uploadedImage != null)
                {
                    ImageHandler.Instance.UploadImage(uploadedImage, groupID, true);
                }
                else
                {
                    ImageHandler.Instance.DeleteImage(groupID, true);
                }
            }
            callback?.Invoke(uploadedImage);
            onChatGroupIconChange(groupID);
        });

        uploadImagePopUp.showPopup();
    }

    /// <summary>
    /// Hook that lets subclasses refresh whatever shows the group's icon after it has changed.
    /// </summary>
    protected virtual void onChatGroupIconChange(long groupID)
    {

    }

    public void OnAddParticipantsToChat(ChatGroup chatGroup)
    {
        // getNewPrefab creates a fresh popup on each call; the data is set after showPopup.
        AddParticipantsPopup addParticipantsPopup = PrefabHandler.Instance.getNewPrefab<AddParticipantsPopup>(PopupLayer.Instance.Layer2);
        addParticipantsPopup.showPopup();
        addParticipantsPopup.SetData(chatGroup, false, "Add", "Add Participants");
    }

    /// <summary>
    /// Asks for confirmation with the group name put into the text; confirming sends ExitGroup,
    /// hides the dialog and also closes the chat user menu if it is open, while cancelling only
    /// hides the dialog.
    /// </summary>
    public void OnExitChatGroupSelect(ChatGroup chatGroup)
    {
        string name = chatGroup.groupName;
        string okText = "Confirm?";
        string descText = "Exit from '<0>'?".Replace("<0>", name);
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);

        confirmation.SetMessage(okText, descText);
        confirmation.SetCallback(() => 
        {
            ExitGroup exitGroup = new ExitGroup();
            exitGroup.groupId = chatGroup.groupId;
            MessageHandler.Instance.SendMessage(exitGroup);
            confirmation.hidePopup();

            if (PrefabHandler.Instance.IsOpen<ChatUserMenuPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>().hidePopup();
            }
        }, confirmation.hidePopup);
        confirmation.showPopup();
    }

    /// <summary>
    /// Used by the delayed flush in OnSingleChat, once for each group ID that was queued.
    /// </summary>
    public void SendChatGroupRequest(long groupID)
    {
        RequestChatGroup requestChatGroup = new RequestChatGroup();
        requestChatGroup.groupId = groupID;
        MessageHandler.Instance.SendMessage(requestChatGroup);
    }

    /// <summary>
    /// Set by SendAcceptGameRequest and read by handleGameLink to choose between the "expired",
    /// "success" and automatic war-zone navigation paths.
    /// </summary>
    private bool madeAcceptGameRequest;
    /// <summary>
    /// Applies an accepted game to every stored chat that carries this game link: both teams and
    /// the link status are replaced by the server's values, then each chat is stored again and
    /// re-handled with isFromAcceptGame true.
    /// </summary>
    public void OnAcceptGameResponse(AcceptGameResponse acceptGameResponse)
    {
        PopupLayer.Instance.HideBusyCursor();
        List<SingleChat> chats = SQLConnection.Instance.GetGameLinkSingleChat(acceptGameResponse.gameLinkId);
        int size = chats.Count;
        for (int i = 0; i < size; i++)
        {
            copyAcceptGamePlayersToGameLink(chats[i].gameLink.teamAPlayers, acceptGameResponse.teamAPlayers);
            copyAcceptGamePlayersToGameLink(chats[i].gameLink.teamBPlayers, acceptGameResponse.teamBPlayers);

            chats[i].gameLink.linkStatus = acceptGameResponse.linkStatus;

            OnSingleChat(chats[i], true, true);
        }
    }

    /// <summary>
    /// Replaces the link's roster in place with the accepted players, so anything holding the same
    /// list object sees the new roster; an empty newPlayers leaves the team empty.
    /// </summary>
    private void copyAcceptGamePlayersToGameLink(List<BasePlayer> linkTeamPlayers, List<PlayerGameLobby> newPlayers)
    {
        linkTeamPlayers.Clear();
        int size = newPlayers.Count;
        for (int i = 0; i < size; i++)
        {
            linkTeamPlayers.Add(newPlayers[i]);
        }
    }

    public void InitiateSingleChat(long playerID, int institutionId)
    {
        // Remembered before the request is sent, so that when the server answers with the chat
        // group, handleChatGroup can open the chat for this player.
        initiateSingleChatPlayerID = playerID;
        InitiateSingleChat request = new InitiateSingleChat();
        request.recepientId = playerID;
        request.institutionId = 0;
        MessageHandler.Instance.SendMessage(request, true);
    }

    public void TakeUserToLobby(Dictionary<string, object> loadData = null)
    {
        Scene0Controller.SwitchScene(SceneType.HomeScreen, loadData);
    }

    /// <summary>
    /// Any open popups are closed first, then the settings popup slides in from the right on
    /// Layer1.
    /// </summary>
    public void ShowSettingsPopUp()
    {
        if (!PopupUtils.Instance.HasClosedAllPopups)
        {
            PopupUtils.Instance.CloseAllPopups();
        }

        settings = PrefabHandler.Instance.getSingleTonPrefabs<Settings>(PopupLayer.Instance.Layer1, true);
        settings.SlidePopup(Messages.MessageDataConstants.PopupSlidingDirection.Right);
        settings.showPopup();
    }

    public virtual void ShowInfoPopup()
    {

    }

    /// <summary>
    /// The menu popup slides in from the left on Layer1 and, unlike settings, does not close other
    /// popups first.
    /// </summary>
    public void ShowMenuPopUp()
    {
        menuPopUp = PrefabHandler.Instance.getSingleTonPrefabs<MenuPopUp>(PopupLayer.Instance.Layer1, true);
        menuPopUp.SlidePopup(Messages.MessageDataConstants.PopupSlidingDirection.Left);
        menuPopUp.showPopup();
    }

    /// <summary>
    /// clickSource is the point the popup opens from and closes to; an opponent passed in is
    /// preselected after the popup is shown.
    /// </summary>
    public void ShowCreateWarPopup(GameObject clickSource = null, BasePlayer preselectOpponent = null)
    {
        CreateWarPopUp creatwarpopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp>(PopupLayer.Instance.Layer2, true);
        creatwarpopup.OpenClosePoint = clickSource;

        creatwarpopup.showPopup();

        if (preselectOpponent != null)
        {
            creatwarpopup.PreselectOpponent(preselectOpponent);
        }
    }

    /// <summary>
    /// The cached logo is dropped for whichever institution changed. Only the current institution
    /// is replaced in GlobalData and has its logo fetched again, and an open academy details popup
    /// is closed with a confirmation toast.
    /// </summary>
    public void OnUpdateMyAcademy(UpdateMyInstitution updateAcademy)
    {
        ImageHandler.Instance.RemoveImageCache("AcademyLogoCacheList", updateAcademy.institution.institutionId);
        if (updateAcademy.institution.institutionId == GlobalData.Instance.CurrentInstitutionID)
        {
            GlobalData.Instance.CurrentInstitution = updateAcademy.institution;
            CommonSprites.Instance.FetchAcademyLogo((object imageData) =>
            {
                // Instance is tested when the logo has finished loading, so if the scene changed
                // meanwhile the lobby logo is not touched.
                if (Instance is LobbyController)
                {
                    LobbyController.Instance.SetAcademyLogo();
                }
            });

            if (PrefabHandler.Instance.IsOpen<AcademyDetailsPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>().hidePopup();
                Toast.Instance.ShowToast("Academy information updated successfully.", 2f, Toast.DisplayPosition.Bottom);
            }
        }
    }

    public void OnNewGameCreationResponse(NewGameCreationResponse response)
    {
        // The reply only reaches CreateWarPopUp while it is open; otherwise it is dropped.
        CreateWarPopUp createWarPopUp = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp>();
        if (createWarPopUp.IsOpen)
        {
            createWarPopUp.OnNewGameCreationResponse(response);
        }
    }

    /// <summary>
    /// The tab is chosen after showPopup; the cached warZonePopup lets ReceivedMyWarsResponse and
    /// handleGameLink update it later.
    /// </summary>
    public void ShowWarZonePopup(MessageDataConstants.WarsListType preselectTab, GameObject openPoint = null)
    {
        warZonePopup = PrefabHandler.Instance.getSingleTonPrefabs<WarZonePopup>(PopupLayer.Instance.Layer2, true);
        warZonePopup.OpenClosePoint = openPoint;
        warZonePopup.showPopup();
        warZonePopup.PreselectTheTab(preselectTab);
    }

    public void ReceivedMyWarsResponse(MyWarsResponse warsResponse)
    {
        if (warZonePopup != null && warZonePopup.IsOpen)
        {
            warZonePopup.ReceivedMyWarsList(warsResponse);
        }
    }

    public void OpenChatWindow()
    {
        Scene0Controller.SwitchScene(SceneType.ChatScreen);
    }

    //Opens Create Just Puzzle Page
    public void ShowCreatePuzzle()
    {
        // Creating a puzzle is allowed inside any institution (ID above 0), and otherwise only
        // when SQL holds at least one user profile for the current institution; the database is
        // queried only when the institution ID is 0 or below.
        if ((GlobalData.Instance.CurrentInstitutionID > 0) || (SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID).Count > 0))
        {
            GoToGameTable("CreatePuzzle", true);
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("No Friends", "You do not have any friends to share the puzzle with. Please make some friends by playing games and chatting with them.", "Okay");
            info.showPopup();
        }
    }

    /// <summary>
    /// The popup is cached for ReceivedPuzzleList and OnPuzzleLink; value is passed on as the
    /// analytics event's numeric value.
    /// </summary>
    public void ShowPuzzlePopup(MessageDataConstants.PuzzleListType preselectTab, GameObject clickSource, int value)
    {
        puzzlePopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzlePopup>(PopupLayer.Instance.Layer2, true);
        puzzlePopup.OpenClosePoint = clickSource;
        puzzlePopup.showPopup();

        puzzlePopup.PreselectTheTab(preselectTab);

        TrackingUtility.Instance.LogEvent("OpensPuzzlePopUp", "PuzzlePopup", "", value);
    }

    public void ShowCreateChatGroupPopup()
    {
        PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup>(PopupLayer.Instance.Layer2, true).showPopup();
    }

    /// <summary>
    /// Passes the GameStart to the game table scene under the "GameStart" key through
    /// GoToGameTable.
    /// </summary>
    public void GameStartMessage(GameStart gameStart)
    {
        GoToGameTable("GameStart", gameStart);
    }

    public virtual void OnPause()
    {

    }

    /// <summary>
    /// On resume the launch data is read again, with true as the argument.
    /// </summary>
    public virtual void OnResume()
    {
        BaseNativeCall.Instance.GetLaunchData(true);
    }

    /// <summary>
    /// By default Back asks to exit the app; subclasses override it for their own navigation, and
    /// OnSubmitCourseAnswerResponse relies on that override to leave the question screen.
    /// </summary>
    public virtual void OnBackButtonClicked()
    {
        ShowExitGamePopup();
    }

    public void OnDiscussPuzzleResponse(DiscussPuzzleResponse discussPuzzle)
    {
        GoToGameTable("DiscussPuzzle", discussPuzzle);
    }

    public void ShowUpdatePasswordPopup(bool isMandatory)
    {
        // A new popup is created on each call; the mandatory flag is set before showPopup so the
        // popup opens in the right mode.
        updatePasswordPopup = PrefabHandler.Instance.getNewPrefab<UpdatePasswordPopup>(PopupLayer.Instance.Layer1, true);
        updatePasswordPopup.IsMandatoryUpdate = isMandatory;
        updatePasswordPopup.showPopup();
    }

    public void requestProfileInfo()
    {
        SendViewProfileRequest(PlayerInfo.Instance.playerId);
    }

    /// <summary>
    /// Opens the edit popup when editing was explicitly asked for, or when the reply is the current
    /// player's own profile and GlobalData.UpdatedPlayerData is still false; every other reply
    /// opens the read-only profile view.
    /// </summary>
    public void OnProfileInfoResponse(ProfileInfoResponse profileResponse)
    {
        if (openEditProfile || (!GlobalData.Instance.UpdatedPlayerData && profileResponse.selectedPlayerId == PlayerInfo.Instance.playerId))
        {
            OpenEditProfilePopup(profileResponse.myProfile);
        }
        else
        {
            ProfileViewPopUp profileView = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(PopupLayer.Instance.Layer2, true);
            profileView.SetData(profileResponse);
            profileView.showPopup();
        }
    }

    /// <summary>
    /// Clears openEditProfile so that the next profile reply is shown read-only unless editing is
    /// requested again.
    /// </summary>
    public void OpenEditProfilePopup(MyProfile myProfile)
    {
        PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>(PopupLayer.Instance.Layer2, true);
        playerProfilePopup.SetData(myProfile, PlayerProfilePopup.ProfilePopupType.EditingProfile);
        playerProfilePopup.SlidePopup(Messages.MessageDataConstants.PopupSlidingDirection.Right);
        playerProfilePopup.showPopup();
        openEditProfile = false;
    }

    /// <summary>
    /// Parks an AllMyRoundsRequest in messageToSend. If the tournament item is known now,
    /// OnTournamentItemInfo runs at once and forwards it through CheckStateDetails; otherwise the
    /// item is requested and the parked request goes out when the item info arrives.
    /// </summary>
    public void SendTournamentProfileRequest(long selectedPlayerID, long tournamentID)
    {
        AllMyRoundsRequest request = new AllMyRoundsRequest();
        request.selectedPlayerID = selectedPlayerID;
        request.tID = tournamentID;
        messageToSend = request;

        TournamentItem tournamentItem = GetTournamentItem(tournamentID);
        if (tournamentItem != null)
        {
            TournamentInfo tournamentInfo = GetTournamentInfo(tournamentID);
            OnTournamentItemInfo(new TournamentItemInfo() { tournamentItem = tournamentItem, tournamentInfo = tournamentInfo });
        }
        else
        {
            SendGetTournamentItem(tournamentID, null);
        }
    }

    /// <summary>
    /// FIFO queue of callers waiting for tournament item info; null entries are allowed and simply
    /// skipped when the queue is drained.
    /// </summary>
    private List<CallbackAfterTournamentItemInfo> callbackAfterTournamentItemInfo = new List<CallbackAfterTournamentItemInfo>();
    public delegate void CallbackAfterTournamentItemInfo(TournamentItemInfo itemInfo);

    /// <summary>
    /// The callback is always queued first. When no stored item matches the ID, only the caller
    /// that makes the queue length 1 sends a request, so two calls for tournament 9 before the
    /// reply send one request and both callbacks run on the reply. A matching stored item is
    /// delivered at once.
    /// </summary>
    public void SendGetTournamentItem(long tournamentID, CallbackAfterTournamentItemInfo callBack = null)
    {
        callbackAfterTournamentItemInfo.Add(callBack);

        TournamentItem tournamentItem = GlobalData.Instance.GetStoredSocketMessage<TournamentItem>();
        TournamentInfo tournamentInfo = GlobalData.Instance.GetStoredSocketMessage<TournamentInfo>();

        if ((tournamentItem == null || tournamentItem.tID != tournamentID))
        {
            if (callbackAfterTournamentItemInfo.Count == 1)
            {
                GetTournamentItem request = new GetTournamentItem();
                request.tID = tournamentID;
                MessageHandler.Instance.SendMessage(request, true);
            }
        }
        else
        {
            TournamentItemInfo itemInfo = new TournamentItemInfo();
            itemInfo.tournamentItem = tournamentItem;
            itemInfo.tournamentInfo = tournamentInfo;
            OnTournamentItemInfo(itemInfo);
        }
    }

    /// <summary>
    /// Stores the item and info, sends any parked message, then runs the waiting callbacks oldest
    /// first, removing each after it runs; callbacks queued while draining run in the same loop.
    /// </summary>
    public virtual void OnTournamentItemInfo(TournamentItemInfo tournamentItemInfo)
    {
        GlobalData.Instance.StoreSocketMessage(tournamentItemInfo.tournamentItem);
        GlobalData.Instance.StoreSocketMessage(tournamentItemInfo.tournamentInfo);

        if (messageToSend != null)
        {
            CheckStateDetails(messageToSend);
        }

        while (callbackAfterTournamentItemInfo.Count > 0)
        {
            callbackAfterTournamentItemInfo[0]?.Invoke(tournamentItemInfo);
            callbackAfterTournamentItemInfo.RemoveAt(0);
        }
        callbackAfterTournamentItemInfo.Clear();
    }



    private List<CallbackAfterTournamentTeams> callbackAfterTournamentTeams = new List<CallbackAfterTournamentTeams>();
    public delegate void CallbackAfterTournamentTeams(TournamentTeamList teamList);

    /// <summary>
    /// Polls every 0.1 s until GetTournamentItem returns an item, which in the base class only
    /// happens while the result popup is open. Team tournaments use the stored team list or wait
    /// for a single shared request; other tournaments receive an empty team list at once.
    /// </summary>
    public void RequestTournamentTeams(long tournamentID, CallbackAfterTournamentTeams callback)
    {
        TournamentItem tournamentItem = GetTournamentItem(tournamentID);
        if (tournamentItem == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                RequestTournamentTeams(tournamentID, callback);
            });
            return;
        }
        if (tournamentItem.tType == (int)MessageDataConstants.TournamentType.TEAM)
        {
            TournamentTeamList teamList = GlobalData.Instance.GetStoredSocketMessage<TournamentTeamList>();

            if (teamList == null)
            {
                // Only the first waiter sends the request, because the count is checked before
                // this callback is added; later waiters share that reply.
                if (callbackAfterTournamentTeams.Count == 0)
                {
                    GetTournamentTeamList request = new GetTournamentTeamList();
                    request.tID = tournamentID;
                    MessageHandler.Instance.SendMessage(request, true);
                }

                callbackAfterTournamentTeams.Add(callback);
            }
            else
            {
                callback?.Invoke(teamList);
            }
        }
        else
        {
            callback?.Invoke(new TournamentTeamList() { tID = tournamentID, teamList = new List<TournamentTeam>() });
        }
    }

    /// <summary>
    /// Stores the list, then runs the queued callbacks oldest first and removes each one, so every
    /// waiter gets the same list.
    /// </summary>
    public virtual void OnTournamentTeamList(TournamentTeamList teamList)
    {
        GlobalData.Instance.StoreSocketMessage(teamList);

        while (callbackAfterTournamentTeams.Count > 0)
        {
            callbackAfterTournamentTeams[0]?.Invoke(teamList);
            callbackAfterTournamentTeams.RemoveAt(0);
        }
        callbackAfterTournamentTeams.Clear();
    }

    protected void checkAppUsageRights(TournamentItem tournamentItem, bool cheatDetectionEnabled)
    {
    }

    /// <summary>
    /// The video popup is a singleton on Layer2, so a new URL replaces the previous video.
    /// </summary>
    public void OnPlayYoutubeVideo(string url)
    {
        YoutubeVideoPopup youtubeVideoPopup = PrefabHandler.Instance.getSingleTonPrefabs<YoutubeVideoPopup>(PopupLayer.Instance.Layer2, true);
        youtubeVideoPopup.SetData(url, true, true);
        youtubeVideoPopup.showPopup();
    }

    /// <summary>
    /// The place enum is sent as its integer value, together with the current institution;
    /// OnVideoOptionResponse saves the reply in GlobalData.
    /// </summary>
    public void SendVideoOptionRequest(MessageDataConstants.VideoCallPlace videoCallPlace)
    {
        VideoOptionRequest request = new VideoOptionRequest();
        request.videoPlace = (int)videoCallPlace;

        request.institutionId = GlobalData.Instance.CurrentInstitutionID;

        MessageHandler.Instance.SendMessage(request, false);
    }

    public void OnVideoOptionResponse(VideoOptionResponse videoOption)
    {
        GlobalData.Instance.SetVideoCallOption(videoOption);
    }

    /// <summary>
    /// Arguments left null fall back to the current tournament through GetTournamentItem(0L) and
    /// GetTournamentInfo(0L), which subclasses override. The popup is shown before SetData, and an
    /// existing close callback is kept unless a new one is passed.
    /// </summary>
    public void ShowTournamentInfoPopup(TournamentItem tournamentItem = null, TournamentInfo tournamentInfo = null, bool selectFairPlay = false, CommonUtils.GenericCallback popupCloseCallback = null)
    {
        if (tournamentItem == null)
        {
            tournamentItem = GetTournamentItem(0L);
        }

        if (tournamentInfo == null)
        {
            tournamentInfo = GetTournamentInfo(0L);
        }

        TournamentCategory category = getSelectedTournamentCategory();

        TournamentRulesPopup tournamentRulesPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentRulesPopup>(PopupLayer.Instance.Layer2, true);
        tournamentRulesPopup.showPopup();
        tournamentRulesPopup.SetData(tournamentItem, tournamentInfo, category, selectFairPlay);

        if (popupCloseCallback != null)
        {
            tournamentRulesPopup.PopupCloseCallback = popupCloseCallback;
        }
    }

    /// <summary>
    /// Shows a player's rounds in the profile view. With the result popup open, its item, info and
    /// teams are used directly; otherwise the current tournament's teams are fetched first and the
    /// popup opens inside the callback.
    /// </summary>
    public void OnAllMyRoundsResponse(AllMyRoundsResponse allMyRounds)
    {
        TournamentItem tournamentItem;
        if (PrefabHandler.Instance.IsOpen<TournamentResultPopup>())
        {
            TournamentResultPopup tournamentResultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>();

            ProfileViewPopUp profileView = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(PopupLayer.Instance.Layer2, true);
            profileView.showPopup();
            profileView.SetData(allMyRounds, tournamentResultPopup.TournamentItem, tournamentResultPopup.TournamentInfo, tournamentResultPopup.TeamList);
            // On a game table in a video-call tournament, closing the profile view restores every
            // player's volume to the saved "opponentVolume" value.
            if (this is GameTableController && GameTableController.Instance.IsVideoCallTournament)
            {
                profileView.PopupCloseCallback = () =>
                {
                    GameTableController.Instance.UpdateAllPlayersVolume(LocalStorageUtils.getFloatValue("opponentVolume"));
                };
            }
        }
        else
        {
            tournamentItem = GetTournamentItem(0L);
            if (tournamentItem != null)
            {
                Instance.RequestTournamentTeams(tournamentItem.tID, (TournamentTeamList teamList) =>
                {
                    ProfileViewPopUp profileView = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>(PopupLayer.Instance.Layer2, true);
                    profileView.showPopup();
                    profileView.SetData(allMyRounds, tournamentItem, GetTournamentInfo(0L), teamList.teamList);

                    if (this is GameTableController && GameTableController.Instance.IsVideoCallTournament)
                    {
                        profileView.PopupCloseCallback = () =>
                        {
                            GameTableController.Instance.UpdateAllPlayersVolume(LocalStorageUtils.getFloatValue("opponentVolume"));
                        };
                    }
                });
            }
        }
    }

    /// <summary>
    /// -1 means no current tournament; TournamentLobbyController and the arbiter handlers compare
    /// message IDs against this value.
    /// </summary>
    public virtual long TournamentID
    {
        get
        {
            TournamentItem tournamentItem = GetTournamentItem(0L);
            return tournamentItem != null ? tournamentItem.tID : -1L;
        }
    }

    /// <summary>
    /// In the base class the ID is ignored and the item comes only from an open
    /// TournamentResultPopup, so it is null anywhere else unless a subclass overrides this.
    /// </summary>
    public virtual TournamentItem GetTournamentItem(long tournamentID = 0L)
    {
        if (PrefabHandler.Instance.IsOpen<TournamentResultPopup>())
        {
            return PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>().TournamentItem;
        }
        else
        {
            return null;
        }
    }

    public virtual TournamentInfo GetTournamentInfo(long tournamentID)
    {
        if (PrefabHandler.Instance.IsOpen<TournamentResultPopup>())
        {
            return PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>().TournamentInfo;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Base class has no selected category; ShowTournamentInfoPopup passes this null on unless a
    /// subclass overrides it.
    /// </summary>
    protected virtual TournamentCategory getSelectedTournamentCategory()
    {
        return null;
    }

    /// <summary>
    /// An empty player list does nothing. With one player, the export file is named after the
    /// current player or the given name; with several it gets an empty prefix. The confirmation
    /// text changes the same way, for example "your", "Asha's" or "your academy players'".
    /// </summary>
    public void ExportTournamentGames(long tournamentID, List<long> selectedPlayerList, string playerName = "")
    {
        if (selectedPlayerList.Count > 0)
        {
            // Kept in a field because the games arrive later in OnAllMyTmntGamesResponse, which
            // puts this name at the start of the file name.
            downloadingGamePlayerName = selectedPlayerList.Count == 1 ? (selectedPlayerList[0] == PlayerInfo.Instance.playerId ? PlayerInfo.Instance.name : playerName) : "";
            string contextText = "Do you want to export all " + (selectedPlayerList.Count == 1 ? (selectedPlayerList[0] == PlayerInfo.Instance.playerId ? "your" : (playerName + "'s")) : "your academy players'") + " games to PGN?";
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmationPopup.SetMessage("Export Games", contextText);
            confirmationPopup.SetCallback(() =>
            {
                confirmationPopup.hidePopup();

                AllMyTmtGamesRequest request = new AllMyTmtGamesRequest();
                request.tID = tournamentID;
                request.playerList = selectedPlayerList;

                MessageHandler.Instance.SendMessage(request);

            }, confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
    }

    /// <summary>
    /// Asks before exporting every game of one round; the request carries the round number and the
    /// given player IDs, and OnAllTmntRoundGamesResponse builds the file.
    /// </summary>
    public void ExportTournamentGames(long tournamentID, int roundNo, List<long> playerIDList)
    {
        string contextText = "Do you want to export all games of the Round " + roundNo + " to PGN?";
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmationPopup.SetMessage("Export Games", contextText);
        confirmationPopup.SetCallback(() =>
        {
            confirmationPopup.hidePopup();

            AllTmtRoundGamesRequest request = new AllTmtRoundGamesRequest();
            request.tID = tournamentID;
            request.round = roundNo;
            request.playerList = playerIDList;
            MessageHandler.Instance.SendMessage(request);

        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    /// <summary>
    /// Works only while the result popup is open. Collects, once per team ID, the teams of the
    /// certificate prize winners; users with userType above 1 get every matching team, others only
    /// teams whose c_vc list contains their own player ID.
    /// </summary>
    public void DownloadCertificate(TournamentItem tournamentItem, TournamentInfo tournamentInfo)
    {
        if (PrefabHandler.Instance.IsOpen<TournamentResultPopup>())
        {
            TournamentResultPopup tournamentResultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>();

            List<TournamentTeam> list = new List<TournamentTeam>();
            List<int> teamIDList = new List<int>();

            List<TournamentTeam> teamList = tournamentResultPopup.TeamList;
            List<PrizeItem> certificatePrizeList = tournamentResultPopup.CertificatePrizeItemList;
            if (teamList != null && certificatePrizeList != null)
            {
                foreach (PrizeItem item in certificatePrizeList)
                {
                    // teamIDList stops a team from being added twice when several of its players
                    // won prizes.
                    if (!teamIDList.Contains(item.player.teamID))
                    {
                        foreach (TournamentTeam team in teamList)
                        {
                            if (PlayerInfo.Instance.userType > 1 || team.c_vc.Contains(PlayerInfo.Instance.playerId))
                            {
                                if (team.teamID == item.player.teamID)
                                {
                                    list.Add(team);
                                    teamIDList.Add(team.teamID);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            TournamentCertificatePopup tournamentCertificatePopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCertificatePopup>(PopupLayer.Instance.Layer2, true);
            tournamentCertificatePopup.SetData(tournamentItem, tournamentInfo, tournamentResultPopup.CertificateCategoryNameList, certificatePrizeList, list);
            tournamentCertificatePopup.showPopup();
        }
    }

    /// <summary>
    /// Success updates the open profile popup and then either the logged-in player's cached details
    /// or an open academy details entry; the three known error statuses each show a message, and
    /// any other status is ignored.
    /// </summary>
    public void OnUpdateProfileResponse(UpdateProfileResponse updateProfileResponse)
    {
        switch (updateProfileResponse.status)
        {
            case (int)MessageDataConstants.UpdateProfileResponse.Success:
                GlobalData.Instance.UpdatedPlayerData = true;

                PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>();
                if (playerProfilePopup.IsOpen)
                {
                    MyProfile myProfile = playerProfilePopup.OnPlayerProfileUpdate(updateProfileResponse);
                    if (myProfile != null)
                    {
                        if (PrefabHandler.Instance.IsOpen<ProfileViewPopUp>())
                        {
                            ProfileViewPopUp profileViewPopUp = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>();
                            profileViewPopUp.SetData(myProfile);
                        }

                        // Editing one's own profile copies the changed fields into PlayerInfo and
                        // saves it as "loggedInUser", so the next launch starts with the new
                        // details.
                        if (myProfile.playerId == PlayerInfo.Instance.playerId)
                        {
                            PlayerInfo.Instance.name = myProfile.name;
                            PlayerInfo.Instance.firstName = myProfile.name;
                            PlayerInfo.Instance.email = myProfile.email;
                            PlayerInfo.Instance.mobile1 = myProfile.mobile1;
                            PlayerInfo.Instance.mobile2 = myProfile.mobile2;
                            PlayerInfo.Instance.gender = myProfile.gender;
                            PlayerInfo.Instance.profileImageType = myProfile.profileImageType;
                            LocalStorageUtils.storeLocally("loggedInUser", PlayerInfo.Instance.toJSON());
                        }
                        else
                        {
                            // Editing another member refreshes that member's row in an open
                            // academy details popup, with user type and package name taken from
                            // the profile popup.
                            AcademyDetailsPopup academyDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<AcademyDetailsPopup>();
                            if (academyDetailsPopup.IsOpen)
                            {
                                BasicPlayerProfile profile = new BasicPlayerProfile();
                                profile.playerId = myProfile.playerId;
                                profile.userType = playerProfilePopup.UserType;
                                profile.email = myProfile.email;
                                profile.mobile1 = myProfile.mobile1;
                                profile.mobile2 = myProfile.mobile2;
                                profile.name = myProfile.name;
                                profile.packageName = playerProfilePopup.StorePackageName;
                                academyDetailsPopup.UpdateUserInfo(profile, false);
                            }
                        }
                    }

                    playerProfilePopup.hidePopup();
                }
                break;
            case (int)MessageDataConstants.UpdateProfileResponse.EmailExists:
                InformationPopup emailInfo = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                emailInfo.SetMessage("Error", "Email Address already exists", "Okay");
                emailInfo.showPopup();
                break;
            case (int)MessageDataConstants.UpdateProfileResponse.MobileNumberExists:
                InformationPopup mobileInfo = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                mobileInfo.SetMessage("Error", "Mobile Number already exists", "Okay");
                mobileInfo.showPopup();
                break;
            case (int)MessageDataConstants.UpdateProfileResponse.InvalidDOB:
                InformationPopup dobInfo = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                dobInfo.SetMessage("Error", "Please enter a valid Date of Birth", "Okay");
                dobInfo.showPopup();
                break;
        }
    }

    public void SendPlayerJoin(long boardID)
    {
        PlayerJoin playerJoin = new PlayerJoin();
        playerJoin.boardId = boardID;
        MessageHandler.Instance.SendMessage(playerJoin, true);
    }

    public void SendPlayerCoachingJoin(long coachingID)
    {
        PlayerCoachingJoin playerJoin = new PlayerCoachingJoin();
        playerJoin.coachingID = coachingID;
        MessageHandler.Instance.SendMessage(playerJoin, true);
    }

    /// <summary>
    /// Clears "completedBoardID" and stores "watchBoardID", so at most one of the two board keys is
    /// set after this call.
    /// </summary>
    public void SendWatchGame(long boardID)
    {
        LocalStorageUtils.clearData("completedBoardID");
        LocalStorageUtils.storeLocally("watchBoardID", boardID);
        WatchWar watchWar = new WatchWar();
        watchWar.boardId = boardID;
        MessageHandler.Instance.SendMessage(watchWar, true);
    }

    public void SendCompletedGameWatch(long boardID)
    {
        // Replaying a completed game clears the watch key; the completed board ID is stored except
        // during online coaching on a game table, where it is cleared instead.
        LocalStorageUtils.clearData("watchBoardID");
        if (this is GameTableController && GameTableController.Instance.IsOnlineCoaching)
        {
            LocalStorageUtils.clearData("completedBoardID");
        }
        else
        {
            LocalStorageUtils.storeLocally("completedBoardID", boardID);
        }
        CompletedGameInfoRequest watchWar = new CompletedGameInfoRequest();
        watchWar.boardId = boardID;
        MessageHandler.Instance.SendMessage(watchWar, true);
    }

    /// <summary>
    /// On success the popup is closed, PlayerInfo is saved and a confirmation is shown whose second
    /// callback resumes the login flow if one is running. On failure the fields are cleared and
    /// PlayerInfo is read back from the saved "loggedInUser" JSON.
    /// </summary>
    public void OnUpdatePasswordResponse(UpdatePasswordResponse passwordResponse)
    {
        PopupLayer.Instance.HideBusyCursor();
        if (passwordResponse.success)
        {
            if (updatePasswordPopup != null)
            {
                updatePasswordPopup.hidePopup();
            }

            updatePasswordPopup = null;
            LocalStorageUtils.storeLocally("loggedInUser", PlayerInfo.Instance.toJSON());
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Success", "Password changed successfully !!", "Okay");
            info.ShowCloseButton = false;
            info.SetCallback(info.hidePopup, () =>
            {
                if (LoginHandler.Instance.IsLoginRunning)
                {
                    LoginHandler.Instance.OnUpdatePasswordResponse(passwordResponse);
                }
            });
            info.showPopup();
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Incorrect Password.", "Please enter a valid Current Password.", "Okay");
            info.ShowCloseButton = false;
            info.SetCallback(info.hidePopup, () => {
                updatePasswordPopup.ClearAllFields();
            });
            info.showPopup();

            // Reloads the player from the last saved JSON, replacing whatever is held in memory
            // with the stored copy.
            PlayerInfo.FromJSON(LocalStorageUtils.getStringValue("loggedInUser"));
        }
    }

    /// <summary>
    /// The flag must be set before the request goes out so that OnProfileInfoResponse can choose
    /// the edit popup; the request itself waits for state details.
    /// </summary>
    public void SendViewProfileRequest(long playerId, bool showEditProfile = false)
    {
        openEditProfile = showEditProfile;
        ProfileInfoRequest request = new ProfileInfoRequest();
        request.selectedPlayerId = playerId;
        CheckStateDetails(request);
    }

    /// <summary>
    /// Sends the message at once if state details for India are already loaded; otherwise it parks
    /// the message and requests the state list, and OnStateListResponse sends it. A second call
    /// before that reply replaces the parked message.
    /// </summary>
    public void CheckStateDetails(BaseMessage messageToSend)
    {
        if (GlobalData.Instance.HasStateDetails(ValueConstants.COUNTRY_INDIA))
        {
            this.messageToSend = null;
            MessageHandler.Instance.SendMessage(messageToSend);
        }
        else
        {
            this.messageToSend = messageToSend;

            StateListRequest stateListRequest = new StateListRequest();
            stateListRequest.countryID = ValueConstants.COUNTRY_INDIA;
            MessageHandler.Instance.SendMessage(stateListRequest);
        }
    }

    /// <summary>
    /// Stores the states first, so later CheckStateDetails calls send directly, then releases the
    /// parked message once and clears the slot.
    /// </summary>
    public void OnStateListResponse(StateListResponse listResponse)
    {
        GlobalData.Instance.SetStateDetails(listResponse);

        if (messageToSend != null)
        {
            MessageHandler.Instance.SendMessage(messageToSend);
            messageToSend = null;
        }
    }

    public void SendAcceptGameRequest(long gameLinkId, bool isTeamA, int gameType, int subVariation, long duration)
    {
        // Set before the request goes out because the game-link chat that answers it is handled by
        // handleGameLink, which reads this flag.
        madeAcceptGameRequest = true;

        AcceptGame acceptGame = new AcceptGame();
        acceptGame.gameLinkId = gameLinkId;
        acceptGame.joinTeamA = isTeamA;

        MessageHandler.Instance.SendMessage(acceptGame);

        // The tracking label joins the game type and sub-variation names, and the duration is
        // logged in seconds; 600000 ms becomes 600.
        TrackingUtility.Instance.LogEvent("JoinedWarRequest", "WarZonePopup", ((MessageDataConstants.GameType)gameType).ToString() + "_" + ((MessageDataConstants.GameSubVariation)subVariation).ToString(), (int)(duration / 1000L));
    }

    /// <summary>
    /// Only lobby and chat controllers react to game links. The method stops for a missing link,
    /// for an expired link after the player's own accept, and when the current player is not in
    /// either team; otherwise it chooses a popup based on the link status and the sub-variation.
    /// </summary>
    protected virtual void handleGameLink(SingleChat singleChat, bool isFromAcceptGame)
    {
        if (this is LobbyController || this is ChatController)
        {
            BaseGameLink gameLink = singleChat.gameLink;
            if (gameLink == null)
            {
                return;
            }
            if (warZonePopup != null && warZonePopup.IsOpen)
            {
                warZonePopup.UpdatePresentGameLink(gameLink);
            }

            // A status above 5 after the player's own accept request means the war is no longer
            // available.
            if (madeAcceptGameRequest && singleChat.gameLink.linkStatus > 5)
            {
                InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                info.SetMessage("War Expired", "Oops! The War has been expired.", "Okay");
                info.showPopup();

                return;
            }

            // Looks for the current player's ID in team A, then in team B only if it was not found
            // in team A.
            bool isAmIIncludedInThisWar = false;
            List<BasePlayer> teamAPlayers = singleChat.gameLink.teamAPlayers;
            int teamAPlayerCount = teamAPlayers.Count;
            for (int i = 0; i < teamAPlayerCount; i++)
            {
                if (teamAPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    isAmIIncludedInThisWar = true;
                    break;
                }
            }

            if (!isAmIIncludedInThisWar)
            {
                List<BasePlayer> teamBPlayers = singleChat.gameLink.teamBPlayers;
                teamAPlayerCount = teamBPlayers.Count;
                for (int i = 0; i < teamAPlayerCount; i++)
                {
                    if (teamBPlayers[i].playerId == PlayerInfo.Instance.playerId)
                    {
                        isAmIIncludedInThisWar = true;
                        break;
                    }
                }
            }

            if (!isAmIIncludedInThisWar)
            {
                // A link the player is not part of can still close the player's own search popup
                // for that game link ID.
                if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen)
                {
                    opponentsSearchPopup.hidePopup(gameLink.gameLinkId);
                }

                return;
            }

            int gameLinkStatus = gameLink.linkStatus;
            // Statuses below 3 are the waiting stage. The owner of a status-1 link closes the
            // create-war popup, keeping its selected group IDs, and a war-zone game then offers a
            // choice between the War Zone and the chat screen.
            if (gameLinkStatus < 3)
            {
                List<long> selectedGroupIDs = null;
                if (singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId && gameLink.linkStatus == 1)
                {
                    CreateWarPopUp createWarPopUp = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp>();
                    if (createWarPopUp.IsOpen)
                    {
                        selectedGroupIDs = createWarPopUp.GetSelectedGroupIDs;
                        createWarPopUp.hidePopup();
                    }

                    if (gameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.WARZONE)
                    {
                        ConfirmationPopup gameCreateResponse = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
                        gameCreateResponse.SetMessage("War Created", "You can check the status either in");
                        gameCreateResponse.SetYesNoButtonText("War Zone", "Chats", 40);
                        gameCreateResponse.SetCallback(() =>
                        {
                            ShowWarZonePopup(MessageDataConstants.WarsListType.WarRequests, null);
                            gameCreateResponse.hidePopup();
                        },
                        () =>
                        {
                            Dictionary<string, object> loadData = new Dictionary<string, object>();
                            if (selectedGroupIDs != null && selectedGroupIDs.Count > 0)
                            {
                                // The chat screen opens on the first selected group if there was
                                // one; otherwise the chat screen opens with no group preselected.
                                loadData.Add("ChatGroupID", selectedGroupIDs[0]);
                            }
                            Scene0Controller.SwitchScene(SceneType.ChatScreen, loadData);
                        });
                        gameCreateResponse.showPopup();
                        return;
                    }
                }

                // Waiting war-zone games only show the join result to a player who has just
                // accepted; other waiting games show or refresh the opponents search popup with
                // both teams.
                if (gameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.WARZONE)
                {
                    if (madeAcceptGameRequest)
                    {
                        string canDialogTitle = "Success";
                        string canDialogueText = "You will be notified when the war begins";

                        if (!isAmIIncludedInThisWar)
                        {
                            canDialogTitle = "Failure";
                            canDialogueText = "Sorry!!\nYou failed to join the war.";
                        }

                        InformationPopup canDialogue = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                        canDialogue.SetMessage(canDialogTitle, canDialogueText, "Okay");
                        canDialogue.showPopup();
                    }
                }
                else
                {
                    showOpponentsSearchPopup(gameLink.gameTemplate.gameType, gameLink.gameLinkId, selectedGroupIDs, gameLink.institutionId, 
                        singleChat.gameLink.teamAPlayers, singleChat.gameLink.teamBPlayers,
                        singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId, gameLink.gameTemplate.gameSubVariation, gameLink.gameTemplate.duration);
                }
            }
            else
            {
                // Started games trigger the automatic jump to My Running Wars only for war-zone
                // games not caused by the player's own accept. Status 3 always qualifies, status 4
                // only for run-off games, and statuses 5 and up never do.
                if (!madeAcceptGameRequest && gameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.WARZONE)
                {
                    if (!isFromAcceptGame && gameLinkStatus < 5 && 
                        gameLinkStatus > 2 && 
                        (gameLinkStatus < 4 || gameLink.gameTemplate.gameType == (int)MessageDataConstants.GameType.RunOffGame))
                    {
                        ShowWarZonePopup(MessageDataConstants.WarsListType.MyRunningWars, null); //Mandatory Navigation to MY WARS Tab after the Game Creation
                    }
                }

                if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen)
                {
                    opponentsSearchPopup.hidePopup(gameLink.gameLinkId);
                }
            }
        }

        // Cleared when the method reaches its end, for every controller type, so the flag applies
        // to one game-link update only.
        madeAcceptGameRequest = false;
    }

    /// <summary>
    /// Reuses the open search popup and only refreshes its teams; a new one is created on
    /// TopPopupLayer only when none is open, and its close callback clears the cached reference.
    /// </summary>
    protected void showOpponentsSearchPopup(int gameType, long gameLinkId, List<long> groupIDs, int institutionId, 
        List<BasePlayer> teamAPlayers, List<BasePlayer> teamBPlayers, bool amITheOwner, int gameSubVariation, long duration)
    {
        if (opponentsSearchPopup == null || !opponentsSearchPopup.IsOpen)
        {
            opponentsSearchPopup = PrefabHandler.Instance.getNewPrefab<OpponentsSearchPopup>(PopupLayer.Instance.TopPopupLayer);
            opponentsSearchPopup.SetData(gameType, gameLinkId, groupIDs, institutionId, amITheOwner, gameSubVariation, duration);
            opponentsSearchPopup.PopupCloseCallback = () =>
            {
                opponentsSearchPopup = null;
            };
            opponentsSearchPopup.showPopup();
        }

        opponentsSearchPopup.GotPlayers(teamAPlayers, teamBPlayers);
    }

    /// <summary>
    /// Asks for confirmation before sending the withdrawal; OnWithdrawFromGameResponse closes the
    /// search popup when the server agrees.
    /// </summary>
    public void OnWithdrawClick(long gameLinkId)
    {
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);

        confirmationPopup.SetMessage("Confirm?", "Do you want to withdraw from this war?");
        confirmationPopup.SetCallback(() =>
        {
            WithdrawGameJoinRequest withdrawGameId = new WithdrawGameJoinRequest();
            withdrawGameId.gameLinkId = gameLinkId;
            MessageHandler.Instance.SendMessage(withdrawGameId);
            confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    /// <summary>
    /// A successful withdrawal closes the search popup only if it shows that game link; a failure
    /// shows an error message.
    /// </summary>
    public void OnWithdrawFromGameResponse(WithdrawGameJoinResponse withdrawGameJoin)
    {
        if (withdrawGameJoin.success)
        {
            if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen)
            {
                opponentsSearchPopup.hidePopup(withdrawGameJoin.gameLinkId);
            }
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", "Could not withdraw from the war", "Okay");
            info.showPopup();
        }
    }

    /// <summary>
    /// Uses TopPopupLayer and clears the dialog first, since it can be opened over the search
    /// popup. Confirming sends the cancel and logs the war type and the duration in seconds under
    /// the caller's class name.
    /// </summary>
    public void OnCancelClick(long gameLinkId, int subVariation, int gameType, int computerLevel, long durationInMilli, string className)
    {
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.TopPopupLayer, true);
        confirmationPopup.ClearAll();

        confirmationPopup.SetMessage("Confirm?", "Do you want to cancel this war request?");
        confirmationPopup.SetCallback(() =>
        {
            CancelNewGameRequest cancelNewGame = new CancelNewGameRequest();
            cancelNewGame.gameLinkId = gameLinkId;
            MessageHandler.Instance.SendMessage(cancelNewGame);

            string warType = "Computer_" + computerLevel;
            if (computerLevel <= 0)
            {
                warType = Utilities.GetTypeOfGame(gameType);
            }
            TrackingUtility.Instance.LogEvent("CancelledWarRequest", className, ((MessageDataConstants.GameSubVariation)subVariation).ToString() + "_" + warType, (int)(durationInMilli / 1000L));

            confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    public void OnCancelNewGameResponse(CancelNewGameResponse cancelNewGame)
    {
        // A successful cancel closes the search popup for that game link; a failure shows an error
        // and leaves the popup open.
        if (cancelNewGame.success)
        {
            if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen)
            {
                opponentsSearchPopup.hidePopup(cancelNewGame.gameLinkId);
            }
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", "Could not cancel the war", "Okay");
            info.showPopup();
        }
    }

    public void OnMyInstitutionsList(MyInstitutionsResponse myInstitutions)
    {
        GlobalData.Instance.StoreSocketMessage(myInstitutions);
    }

    public void RequestLeaderboard(long selectedPlayer, int institutionID)
    {
        LeaderboardRequest leaderboardRequest = new LeaderboardRequest();
        leaderboardRequest.selectedPlayerId = selectedPlayer;
        leaderboardRequest.institutionId = institutionID;
        MessageHandler.Instance.SendMessage(leaderboardRequest);
    }

    /// <summary>
    /// The captured image goes to both callbacks; the profile callback receives -1 as its first
    /// argument.
    /// </summary>
    public void OpenCameraForImageCapture(ImageHandler.UploadProfileImageCallback captureCallback, ImageHandler.UploadImageCallback uploadImageCallback)
    {
        ImageCropper imageCropper = PrefabHandler.Instance.getNewPrefab<ImageCropper>(PopupLayer.Instance.Layer2, true);
        imageCropper.OpenAsCameraView((Texture2D capturedTexture) =>
        {
            captureCallback?.Invoke(-1, capturedTexture);
            uploadImageCallback?.Invoke(capturedTexture);
        });
        imageCropper.showPopup();
    }

    public void OnLeaderboardResponse(LeaderboardResponse leaderboard)
    {
        LeaderboardPopup leaderboardPopup = PrefabHandler.Instance.getSingleTonPrefabs<LeaderboardPopup>(PopupLayer.Instance.Layer2, true);
        leaderboardPopup.showPopup();
        leaderboardPopup.SetLeaderboardResponse(leaderboard);
    }



    /// <summary>
    /// Goes through CheckStateDetails, so the request may wait until the state list for India has
    /// arrived.
    /// </summary>
    public void SendGetSinglePlayerProfile(long playerID)
    {
        GetSinglePlayerProfile request = new GetSinglePlayerProfile();
        request.selectedPlayerId = playerID;
        CheckStateDetails(request);
    }

    /// <summary>
    /// An open marks card consumes the profile; otherwise it opens in the members' profile popup.
    /// </summary>
    public void OnSinglePlayerProfile(SinglePlayerProfile playerProfile)
    {
        if (PrefabHandler.Instance.IsOpen<MarksCardPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<MarksCardPopup>().OnSinglePlayerProfile(playerProfile);
        }
        else
        {
            PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>(PopupLayer.Instance.Layer2, true);
            playerProfilePopup.SetData(playerProfile, PlayerProfilePopup.ProfilePopupType.MembersProfile);
            playerProfilePopup.showPopup();
        }
    }

    /// <summary>
    /// Statistics go only to a progress popup that exists and is open; otherwise they are dropped.
    /// </summary>
    public void OnHomeworkStatisticsResponse(HomeworkStatisticsResponse statisticsResponse)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<ProgressViewPopup>())
        {
            ProgressViewPopup progressPopup = PrefabHandler.Instance.getSingleTonPrefabs<ProgressViewPopup>();
            if (progressPopup.IsOpen)
            {
                progressPopup.SetData(statisticsResponse.dataList, statisticsResponse.daysDiffType);
            }
        }
    }

    public void OnShowProgressPopup(long selectedPlayerID)
    {
        ProgressViewPopup progressPopup = PrefabHandler.Instance.getSingleTonPrefabs<ProgressViewPopup>(PopupLayer.Instance.Layer2, true);
        progressPopup.showPopup();
        progressPopup.SelectedPlayer(selectedPlayerID);
    }

    public void OnMyHomeworkDetailsResponse(MyHomeworkDetailsResponse myHomeworkDetails)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<AddProgressPopup>())
        {
            AddProgressPopup addProgress = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup>();
            if (addProgress.IsOpen)
            {
                addProgress.SetData(myHomeworkDetails);
            }
        }
    }

    /// <summary>
    /// Status 0 is success: the add-progress popup is hidden and its game object destroyed. Any
    /// other status leaves it open so the user can retry, and an info popup reports the result in
    /// both cases.
    /// </summary>
    public void OnUpdateMyHomeworkDataResponse(UpdateMyHomeworkDataResponse response)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<AddProgressPopup>())
        {
            AddProgressPopup addProgress = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup>();
            if (addProgress.IsOpen)
            {
                string title = "Error";
                string text = "Could not update your homework. Please try again.";
                if (response.status == 0)
                {
                    title = "Success";
                    text = "Your homework has been updated successfully.";
                    addProgress.hidePopup();
                    Destroy(addProgress.gameObject);
                }

                InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                info.SetMessage(title, text, "Okay");
                info.showPopup();
            }
        }
    }

    public void OnAddProgressPopup()
    {
        AddProgressPopup addProgress = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup>(PopupLayer.Instance.Layer2, true);
        addProgress.showPopup();
    }

    public void OnCourseCertificatePopup(long groupID)
    {
        CourseCertificatePopup certificate = PrefabHandler.Instance.getSingleTonPrefabs<CourseCertificatePopup>(PopupLayer.Instance.Layer2, true);
        certificate.showPopup();
        certificate.SetData(new List<long> { groupID });
    }

    public void OnMarksCardPopup()
    {
        MarksCardPopup marksCard = PrefabHandler.Instance.getSingleTonPrefabs<MarksCardPopup>(PopupLayer.Instance.Layer2, true);
        marksCard.showPopup();
    }

    public void OnInitialTournamentSetup(InitialTournamentSetup initialTournament)
    {
        CreateTournamentPopup createTournament = PrefabHandler.Instance.getSingleTonPrefabs<CreateTournamentPopup>(PopupLayer.Instance.Layer2, true);
        createTournament.SetData(initialTournament);
        createTournament.showPopup();
    }

    /// <summary>
    /// Only one callback slot exists: a stored response is delivered at once, otherwise a request
    /// is sent and the latest callback waits for OnGetAllTournamentCategoriesResponse.
    /// </summary>
    public void GetAllTournamentCategories(ValueConstants.OnAllTournamentCategoriesResponse responseCallback)
    {
        allTournamentCategoriesResponseCallback = responseCallback;
        GetAllTournamentCategoriesResponse categoriesResponse = GlobalData.Instance.GetStoredSocketMessage<GetAllTournamentCategoriesResponse>();
        if (categoriesResponse != null)
        {
            allTournamentCategoriesResponseCallback?.Invoke(categoriesResponse);
        }
        else
        {
            GetAllTournamenCategoriesRequest request = new GetAllTournamenCategoriesRequest();
            MessageHandler.Instance.SendMessage(request);
        }
    }

    /// <summary>
    /// Stores the categories so later calls are answered from the store, then runs the current
    /// callback without clearing it.
    /// </summary>
    public void OnGetAllTournamentCategoriesResponse(GetAllTournamentCategoriesResponse categoriesResponse)
    {
        GlobalData.Instance.StoreSocketMessage(categoriesResponse);
        allTournamentCategoriesResponseCallback?.Invoke(categoriesResponse);
    }

    /// <summary>
    /// A deletion only navigates away when the current tournament item is known: the setup editor
    /// is closed, a toast names who deleted it, and the lobby opens on the tournament list.
    /// </summary>
    public void OnDeleteTournamentResponse(DeleteTournamentResponse response)
    {
        if (response.success)
        {
            TournamentItem tournamentItem = GetTournamentItem(response.tID);
            if (tournamentItem != null)
            {
                if (PrefabHandler.Instance.IsOpen<TournamentSetupEditPopup>())
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<TournamentSetupEditPopup>().hidePopup();
                }
                Toast.Instance.ShowToast("'" + response.deletedBy + "' deleted the tournament : " + tournamentItem.name, 5f, Toast.DisplayPosition.Bottom);

                Dictionary<string, object> loadData = new Dictionary<string, object>();
                loadData.Add("TournamentList", true);

                TakeUserToLobby(loadData);
            }
        }
        else
        {
            Toast.Instance.ShowToast("Could not delete the tournament. Please try again after sometime.", 5f, Toast.DisplayPosition.Bottom);
        }
    }

    /// <summary>
    /// Set by SendTournamentLobbyRequest; while true, lobby and result replies are acted on even
    /// outside the tournament lobby for that tournament.
    /// </summary>
    private bool requestedTournamentLobby;

    /// <summary>
    /// An empty list opens the list popup if needed and explains why there is nothing to show;
    /// otherwise the reply is stored and the player is taken straight to a lobby or shown the list.
    /// </summary>
    public void OnTournamentListResponse(TournamentListResponse tournamentList)
    {
        if (tournamentList.itemList.Count == 0)
        {
            if (!PrefabHandler.Instance.IsOpen<TournamentListPopup>())
            {
                ShowTournamentListPopup(tournamentList);
            }

            string contextText = "Currently there are no running or upcoming tournaments. Please try after a few days.";
            DateTime dateTime = DateTime.Now;
            // A range starting in an earlier year, or earlier in the current year, is treated as a
            // past search, so the text asks for another date instead of saying nothing is
            // scheduled.
            if (tournamentList.fromYear < dateTime.Year || (tournamentList.fromYear == dateTime.Year && tournamentList.fromMonth < dateTime.Month))
            {
                contextText = "No tournaments happened in the selected date range. Please select a different date.";
            }

            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("No Tournament", contextText, "Okay");
            info.showPopup();
        }
        else
        {
            int size = tournamentList.itemList.Count;
            List<TournamentItem> notCompletedTournamentItems = new List<TournamentItem>();
            TournamentItem joinedTournament = null;
            int joiningCount = 0;
            for (int i = 0; i < size; i++)
            {
                if (!tournamentList.itemList[i].isCompleted)
                {
                    notCompletedTournamentItems.Add(tournamentList.itemList[i]);

                    // Tournaments that are not completed and that the player joined or judges as
                    // arbiter are counted, and the first one is remembered for the direct jump
                    // below.
                    if ((tournamentList.itemList[i].joined || Utilities.IsTournamentArbiter(tournamentList.itemList[i])))
                    {
                        joiningCount++;
                        if (joiningCount == 1)
                        {
                            joinedTournament = tournamentList.itemList[i];
                        }
                    }
                }
            }
            GlobalData.Instance.StoreSocketMessage(tournamentList);

            // One open tournament goes straight to its lobby; otherwise exactly one joined
            // tournament does. Example: three open tournaments with one joined go to the joined
            // one's lobby, while two joined ones show the list.
            if (notCompletedTournamentItems.Count == 1)
            {
                SendTournamentLobbyRequest(notCompletedTournamentItems[0].tID);
            }
            else if (joiningCount == 1)
            {
                SendTournamentLobbyRequest(joinedTournament.tID);
            }
            else
            {
                ShowTournamentListPopup(tournamentList);
            }
        }
    }

    public void OnTournamentCreateResponse(CreateTournamentResponse response)
    {
        if (response.success)
        {
            // A newly created tournament opens its lobby right away by requesting it with the
            // returned ID.
            SendTournamentLobbyRequest(response.tID);
        }
        else
        {
            Toast.Instance.ShowToast("Could not create the tournament. Please try again after sometime.\nContact us to support@evtefen.com if you face this issue again after 30mins.", 10f, Toast.DisplayPosition.Middle);
        }
    }

    /// <summary>
    /// Either opens the Tournament List Popup with new Response or using the Already Received Response
    /// </summary>
    public void ShowTournamentListPopup(TournamentListResponse tournamentList = null, TournamentItem showExcept = null)
    {
        // Passing null reuses the data the popup already holds and does not call showPopup; a list
        // is always followed by SetData, with showExcept forwarded as given.
        TournamentListPopup tournamentListPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentListPopup>(PopupLayer.Instance.Layer2, true);
        if (tournamentList != null)
        {
            tournamentListPopup.showPopup();
        }
        tournamentListPopup.SetData(tournamentList, showExcept);
    }

    public void SendTournamentLobbyRequest(long tournamentID)
    {
        // Marks that the next lobby or result reply was asked for by the player, so it may switch
        // scenes.
        requestedTournamentLobby = true;
        TournamentLobbyRequest request = new TournamentLobbyRequest();
        request.tID = tournamentID;
        MessageHandler.Instance.SendMessage(request);
    }

    public void OnTournamentLobbyResponse(TournamentLobbyResponse lobbyResponse)
    {
        // Switches to the tournament lobby scene with the response under "CurrentTournament" and
        // OpenMonitorTables false.
        if ((requestedTournamentLobby || (instance is TournamentLobbyController && TournamentID == lobbyResponse.tournamentItem.tID)))
        {
            Dictionary<string, object> loadData = new Dictionary<string, object>();
            loadData.Add("CurrentTournament", lobbyResponse);
            loadData.Add("OpenMonitorTables", false);
            Scene0Controller.SwitchScene(SceneType.TournamentLobby, loadData);
        }
    }

    /// <summary>
    /// The round and category lists are sent as given, in matching order; the reply is shown only
    /// while the result popup is open.
    /// </summary>
    public void RequestPairingList(List<int> roundNumber, List<int> categoryList, long tournamentID)
    {
        PairingListRequest request = new PairingListRequest();
        request.tournamentId = tournamentID;
        request.categoryCurrentRound = roundNumber;
        request.categoryList = categoryList;

        MessageHandler.Instance.SendMessage(request);
    }

    public virtual void OnPairingListResponse(PairingListResponse pairingListResponse)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<TournamentResultPopup>() &&
            PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>().IsOpen)
        {
            TournamentResultPopup tournamentResultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>();
            ShowPreviousGamesPopup(pairingListResponse, tournamentResultPopup.TournamentItem, tournamentResultPopup.TournamentInfo, tournamentResultPopup.TeamList);
        }
    }

    /// <summary>
    /// Shows the pairing popup only if it is not already open, then always sets the data, so a new
    /// reply refreshes an open popup in place.
    /// </summary>
    protected void ShowPreviousGamesPopup(PairingListResponse pairingListResponse, TournamentItem tournamentItem, TournamentInfo tournamentInfo, List<TournamentTeam> teamList)
    {
        PairingPopup pairingPopup = PrefabHandler.Instance.getSingleTonPrefabs<PairingPopup>(PopupLayer.Instance.Layer2, true);
        if (!pairingPopup.IsOpen)
        {
            pairingPopup.showPopup();
        }
        pairingPopup.SetData(pairingListResponse, tournamentItem, tournamentInfo, teamList);
    }

    public void OnTournamentResultResponse(TournamentResultResponse tournamentResult)
    {
        // Shown only when requested, or when already in the lobby for the same tournament; in that
        // second case closing the popup returns to the lobby's tournament list.
        if ((requestedTournamentLobby || (instance is TournamentLobbyController && TournamentID == tournamentResult.tournamentItem.tID)))
        {
            TournamentResultPopup tournamentResultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup>(PopupLayer.Instance.Layer2, true);

            if (instance is TournamentLobbyController && TournamentID == tournamentResult.tournamentItem.tID)
            {
                tournamentResultPopup.PopupCloseCallback = () =>
                {
                    Dictionary<string, object> loadData = new Dictionary<string, object>();
                    loadData.Add("TournamentList", true);

                    TakeUserToLobby(loadData);
                };
            }

            tournamentResultPopup.SlidePopup(MessageDataConstants.PopupSlidingDirection.Left);
            tournamentResultPopup.showPopup();
            tournamentResultPopup.SetData(tournamentResult);
        }
    }

    /// <summary>
    /// Yes opens the tournament's registration link in the browser; No starts a support mail whose
    /// subject contains the tournament's name.
    /// </summary>
    public void OnTournamentRegisterClick(TournamentItem tournamentItem)
    {
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmation.SetMessage("Register", "Register either by Contacting Us\nor through " + tournamentItem.registerLinkName + ".");
        confirmation.SetYesNoButtonText(tournamentItem.registerLinkName, "Contact Us", 30);
        confirmation.SetCallback(() =>
        {
            Application.OpenURL(tournamentItem.registerLink);
        }, () =>
        {
            Utilities.SendSupportMail("Register me for '" + tournamentItem.name + "'");
        });
        confirmation.showPopup();
    }

    /// <summary>
    /// Replays a finished game as a series of live messages pushed back through
    /// SocketMessageParser, in the order start, setup, tournament info, players, moves, chat and
    /// end, so the game table rebuilds it as if it were live. An exception stops the remaining
    /// steps and clears the busy cursor.
    /// </summary>
    public virtual void OnCompletedGameInfo(CompletedGameInfoResponse completedGame)
    {
        try
        {
            sendGameStartFromCompleted(completedGame);
            sendBoardSetupFromCompleted(completedGame);
            sendTournamentGameInfoFromCompleted(completedGame);
            sendPlayerListFromCompleted(completedGame);
            sendCurrentBoardStateFromCompleted(completedGame);
            sendGameChatFromCompleted(completedGame);
            sendGameEndFromCompleted(completedGame);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            PopupLayer.Instance.HideBusyCursor();
        }

        // The student war popup is closed whether or not the replay succeeded.
        if (PrefabHandler.Instance.IsOpen<StudentWarPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().hidePopup();
        }
    }

    protected void sendGameStartFromCompleted(CompletedGameInfoResponse completedGame)
    {
        GameStart gameStart = new GameStart();
        gameStart.boardId = completedGame.boardId;
        gameStart.gameType = completedGame.gameType;
        gameStart.maxPlayersInMyTeam = completedGame.maxPlayersInMyTeam;
        gameStart.computerLevel = completedGame.computerLevel;

        SocketMessageParser.Instance.messageReceiver(gameStart.toJSON());
    }

    protected void sendBoardSetupFromCompleted(CompletedGameInfoResponse completedGame)
    {
        BoardSetup boardSetup = new BoardSetup();
        boardSetup.boardId = completedGame.boardId;
        boardSetup.initialFen = completedGame.initialFen;
        boardSetup.gameVariation = completedGame.gameVariation;
        boardSetup.gameSubVariation = completedGame.gameSubVariation;
        boardSetup.gameTime = completedGame.gameTime;
        boardSetup.incrementTime = completedGame.incrementTime;
        boardSetup.isMyColorWhite = completedGame.isMyColorWhite;
        // Marks the viewer as active on the board set up from the completed game.
        boardSetup.amIActive = true;
        boardSetup.isMoveTimeConsidered = completedGame.isMoveTimeConsidered;

        SocketMessageParser.Instance.messageReceiver(boardSetup.toJSON());
    }

    protected void sendTournamentGameInfoFromCompleted(CompletedGameInfoResponse completedGame)
    {
        // Tournament details are sent only for tournament games (tID above 0), with video turned
        // off.
        if (completedGame.tID > 0)
        {
            TournamentGameInfo tournamentGameInfo = new TournamentGameInfo();
            tournamentGameInfo.tID = completedGame.tID;
            tournamentGameInfo.name = completedGame.tName;
            tournamentGameInfo.roundNo = completedGame.tRoundNo;
            tournamentGameInfo.tableNo = completedGame.tTableNo;
            tournamentGameInfo.categoryName = completedGame.tCategoryName;
            tournamentGameInfo.totalRounds = completedGame.tTotalRounds;
            tournamentGameInfo.startDate = completedGame.tStartDate;
            tournamentGameInfo.videoEnabled = false;
            tournamentGameInfo.tTeamA = completedGame.tTeamA;
            tournamentGameInfo.tTeamB = completedGame.tTeamB;
            tournamentGameInfo.selectedTimeSlot = completedGame.selectedTimeSlot;

            SocketMessageParser.Instance.messageReceiver(tournamentGameInfo.toJSON());
        }
    }

    /// <summary>
    /// Each stored player is converted to a PlayerGame for its team's list, keeping the order of
    /// the completed game.
    /// </summary>
    protected void sendPlayerListFromCompleted(CompletedGameInfoResponse completedGame)
    {
        List<PlayerGame> whiteTeam = new List<PlayerGame>();
        List<PlayerGame> blackTeam = new List<PlayerGame>();
        for (int i = 0; i < completedGame.whiteTeamPlayers.Count; i++)
        {
            whiteTeam.Add(Utilities.ConvertPlayer(completedGame.whiteTeamPlayers[i]));
        }

        for (int i = 0; i < completedGame.blackTeamPlayers.Count; i++)
        {
            blackTeam.Add(Utilities.ConvertPlayer(completedGame.blackTeamPlayers[i]));
        }

        PlayerList playerGames = new PlayerList();
        playerGames.boardId = completedGame.boardId;
        playerGames.whiteTeamId = completedGame.whiteTeamId;
        playerGames.blackTeamId = completedGame.blackTeamId;
        playerGames.whiteTeamPlayers = whiteTeam;
        playerGames.blackTeamPlayers = blackTeam;

        SocketMessageParser.Instance.messageReceiver(playerGames.toJSON());
    }

    protected void sendCurrentBoardStateFromCompleted(CompletedGameInfoResponse completedGame)
    {
        CurrentBoardState currentBoardState = new CurrentBoardState();
        currentBoardState.boardId = completedGame.boardId;
        currentBoardState.moveList = completedGame.moveList;

        SocketMessageParser.Instance.messageReceiver(currentBoardState.toJSON());
    }

    protected void sendGameChatFromCompleted(CompletedGameInfoResponse completedGame)
    {
        // Keeps chat lines with team ID 0 or below, which everyone sees, and lines from the
        // viewer's own team. Example: with my team 11, team IDs [0, 11, 12] keep 0 and 11.
        long myTeamID = completedGame.isMyColorWhite ? completedGame.whiteTeamId : completedGame.blackTeamId;

        // An empty chat string becomes an empty list without deserialising anything.
        List<GameChat> chatList = completedGame.chatList.Length > 0 ? Newtonsoft.Json.JsonConvert.DeserializeObject<List<GameChat>>(completedGame.chatList) : new List<GameChat>();
        for (int i = 0; i < chatList.Count; i++)
        {
            if (myTeamID != chatList[i].teamId && chatList[i].teamId > 0L)
            {
                chatList.RemoveAt(i);
                // Moves the index back after RemoveAt so the element that shifted into this
                // position is also checked.
                i--;
            }
        }

        GameChatList gameChatList = new GameChatList();
        gameChatList.boardId = completedGame.boardId;
        gameChatList.chatList = chatList;

        SocketMessageParser.Instance.messageReceiver(gameChatList.toJSON());
    }

    protected void sendGameEndFromCompleted(CompletedGameInfoResponse completedGame)
    {
        GameEnd gameEnd = new GameEnd();
        gameEnd.boardId = completedGame.boardId;
        gameEnd.winnerId = completedGame.winnerId;
        gameEnd.winState = completedGame.winState;
        gameEnd.gameStatus = completedGame.gameStatus;
        gameEnd.winType = completedGame.winType;
        gameEnd.winnerTeamRating = completedGame.winnerTeamRating;
        gameEnd.loserTeamRating = completedGame.loserTeamRating;
        gameEnd.gameEndDate = completedGame.gameEndDate;
        gameEnd.moveTimeList = completedGame.moveTimeList;
        gameEnd.winnerRanking = completedGame.winnerRanking;
        gameEnd.loserRanking = completedGame.loserRanking;

        SocketMessageParser.Instance.messageReceiver(gameEnd.toJSON());
    }

    /// <summary>
    /// Institution 1, a player of the first game, or an arbiter of the tournament gets one combined
    /// PGN file. Otherwise, inside an institution above 1, one file is built per academy member for
    /// the games that member played; in any other case nothing is exported.
    /// </summary>
    public void OnAllMyTmntGamesResponse(AllMyTmtGamesResponse allMyTmtGames)
    {
        int size = allMyTmtGames.myGamesList.Count;
        if (size <= 0)
        {
            Toast.Instance.ShowToast("There are no games to export.", 2f, Toast.DisplayPosition.Bottom);
        }
        else
        {
            // Whether the player is part of a game is tested on the first game of the list only.
            bool amIArbiterOrCoach = GlobalData.Instance.CurrentInstitutionID == 1 || Utilities.AmIPartOfTheGame<PlayerGameLobby>(allMyTmtGames.myGamesList[0].whiteTeamPlayers, allMyTmtGames.myGamesList[0].blackTeamPlayers);
            if (!amIArbiterOrCoach)
            {
                TournamentItem tournamentItem = GetTournamentItem(allMyTmtGames.tID);
                if (tournamentItem != null)
                {
                    foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
                    {
                        if (arbiter.playerId == PlayerInfo.Instance.playerId)
                        {
                            amIArbiterOrCoach = true;
                            break;
                        }
                    }
                }
            }

            if (amIArbiterOrCoach)
            {
                string finalResult = "";
                for (int i = 0; i < size; i++)
                {
                    PGNLinkData gameBean = new PGNLinkData();
                    gameBean.CreatePGNLinkData(allMyTmtGames.myGamesList[i], PGNLinkData.NodeVisitState.NotVisited);
                    finalResult = finalResult + gameBean.GetPGNString() + "\n\n";
                }

                // The file is named after the saved player name and the tournament, for example
                // "Asha_Open Cup.pgn", or "_Open Cup.pgn" after a multi-player export.
                Utilities.OnExportPGNClick(downloadingGamePlayerName + "_" + allMyTmtGames.myGamesList[0].tName + ".pgn", finalResult);
            }
            else if (GlobalData.Instance.CurrentInstitutionID > 1)
            {
                List<string> fileNames = new List<string>();
                List<string> fileContents = new List<string>();

                ChatGroup academyChatGroup = SQLConnection.Instance.GetDefaultChatGroup();
                // Members are read from the default chat group; a null member list counts as zero
                // members, which ends in the "No games to export" toast.
                int playersCount = academyChatGroup.membersList != null ? academyChatGroup.membersList.Count : 0;
                for (int j = 0; j < playersCount; j++)
                {
                    string finalResult = "";
                    for (int i = 0; i < size; i++)
                    {
                        PGNLinkData gameBean = new PGNLinkData();
                        gameBean.CreatePGNLinkData(allMyTmtGames.myGamesList[i], PGNLinkData.NodeVisitState.NotVisited);
                        if (amIPartOfTheTeam(gameBean.WhiteTeamPlayers, academyChatGroup.membersList[j].playerId) || amIPartOfTheTeam(gameBean.BlackTeamPlayers, academyChatGroup.membersList[j].playerId))
                        {
                            finalResult = finalResult + gameBean.GetPGNString() + "\n\n";
                        }
                    }

                    // Members without any games get no file, so the file name and content lists
                    // stay in step.
                    if (finalResult.Length > 0)
                    {
                        fileContents.Add(finalResult);
                        fileNames.Add(academyChatGroup.membersList[j].name + "_" + allMyTmtGames.myGamesList[0].tName + ".pgn");
                    }
                }

                if (fileNames.Count > 0)
                {
                    Utilities.OnExportPGNClick(fileNames, fileContents);
                }
                else
                {
                    Toast.Instance.ShowToast("No games to export", 2f, Toast.DisplayPosition.Bottom);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for a null list as well as for a player who is not in it.
    /// </summary>
    private bool amIPartOfTheTeam(List<PlayerGameLobby> teamPlayerList, long playerID)
    {
        if (teamPlayerList != null)
        {
            foreach (BasePlayer playerGame in teamPlayerList)
            {
                if (playerID == playerGame.playerId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Concatenates every game of the round as PGN separated by blank lines; round 3 gives a file
    /// named "Round3_" followed by the tournament name and ".pgn".
    /// </summary>
    public void OnAllTmntRoundGamesResponse(AllTmtRoundGamesResponse roundGamesResponse)
    {
        int size = roundGamesResponse.gamesList.Count;
        if (size <= 0)
        {
            Toast.Instance.ShowToast("There are no games to export.", 2f, Toast.DisplayPosition.Bottom);
        }
        else
        {
            string finalResult = "";
            for (int i = 0; i < size; i++)
            {
                PGNLinkData gameBean = new PGNLinkData();
                gameBean.CreatePGNLinkData(roundGamesResponse.gamesList[i], PGNLinkData.NodeVisitState.NotVisited);
                finalResult = finalResult + gameBean.GetPGNString() + "\n\n";
            }

            Utilities.OnExportPGNClick("Round" + roundGamesResponse.round +  "_" + roundGamesResponse.gamesList[0].tName + ".pgn", finalResult);
        }
    }

    public void OnCreateCoachinSessionResponse(CreateCoachingSessionResponse response)
    {
        if (PrefabHandler.Instance.IsOpen<CoachingListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup>().OnCreateCoachingSessionResponse(response);
        }
    }

    /// <summary>
    /// Empty or null dates default to the first day of the current month and to tomorrow; on the
    /// 17th, AddDays(1 - 17) goes back 16 days to the 1st.
    /// </summary>
    public void RequestMyOnlineCoachingList(string startDate = "", string endDate = "")
    {
        if (startDate == null || startDate.Length == 0)
        {
            DateTime currentDate = DateTime.Today;
            startDate = Utilities.ConvertDateToJavaDate(currentDate.AddDays(1 - currentDate.Day));
        }
        if (endDate == null || endDate.Length == 0)
        {
            endDate = Utilities.ConvertDateToJavaDate(DateTime.Today.AddDays(1));
        }

        MyOnlineCoachingRequest request = new MyOnlineCoachingRequest();
        request.startDate = startDate;
        request.endDate = endDate;
        MessageHandler.Instance.SendMessage(request);
    }

    /// <summary>
    /// The list popup always opens; for any userType other than 1, an empty list also opens the
    /// create-coaching popup straight away.
    /// </summary>
    public void OnMyOnlineCoachingResponse(MyOnlineCoachingResponse response)
    {
        bool haveCoachings = response.itemList != null && response.itemList.Count > 0;

        CoachingListPopup coachingPopup = PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup>(PopupLayer.Instance.Layer2, true);
        coachingPopup.showPopup();
        coachingPopup.SetData(response.itemList, response.startDate, response.endDate);

        if (PlayerInfo.Instance.userType != 1)
        {
            if (!haveCoachings)
            {
                OpenCreateCoachingSessionPopup(null, ValueConstants.PopupState.Create);
            }
        }
    }

    public void OnUpdateCoachingResponse(UpdateCoachingResponse response)
    {
        if (PrefabHandler.Instance.IsOpen<CoachingListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup>().OnUpdateCoachingResponse(response);
        }
    }

    public void OnDeleteCoachingResponse(DeleteCoachingResponse delete)
    {
        if (PrefabHandler.Instance.IsOpen<CoachingListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup>().OnDeleteCoachingResponse(delete);
        }
    }

    public virtual void OpenCreateCoachingSessionPopup(OnlineScheduleListItem listItem, ValueConstants.PopupState state)
    {
        CreateCoachingPopup createCoaching = PrefabHandler.Instance.getSingleTonPrefabs<CreateCoachingPopup>(PopupLayer.Instance.Layer2, true);
        createCoaching.SetData(listItem, state);
        createCoaching.showPopup();
    }

    /// <summary>
    /// Remembers how the course list was opened. If the popup already exists it is reused without
    /// asking the server; otherwise the structure is requested and OnMyDBStructureResponse opens
    /// the popup.
    /// </summary>
    public void RequestMyDBStructure(MessageDataConstants.DBFileType popupOpenType)
    {
        this.popupOpenType = popupOpenType;
        if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            CourseListPopup courseListPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>(PopupLayer.Instance.Layer2, true);
            courseListPopup.PopupOpenType = this.popupOpenType;
            courseListPopup.showPopup();
        }
        else
        {
            MyDBStructureRequest request = new MyDBStructureRequest();
            MessageHandler.Instance.SendMessage(request);
        }
    }

    /// <summary>
    /// A live update only refreshes an existing popup and never opens one; a direct reply opens the
    /// popup with the remembered open type. Both paths then refresh the course notification button.
    /// </summary>
    public void OnMyDBStructureResponse(MyDBStructureResponse myDBStructureResponse)
    {
        if (myDBStructureResponse.isLiveUpdate)
        {
            if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().SetData(myDBStructureResponse);
            }
        }
        else
        {
            CourseListPopup courseListPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>(PopupLayer.Instance.Layer2, true);
            courseListPopup.PopupOpenType = popupOpenType;
            courseListPopup.SetData(myDBStructureResponse);
            courseListPopup.showPopup();
        }

        updateCourseNotifButton();
    }

    protected virtual void updateCourseNotifButton()
    {

    }

    public void OnCoachCourseQuestionListResponse(CoachCourseQuestionListResponse listResponse)
    {
        PGNListPopup pgnListPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(PopupLayer.Instance.Layer2, true);
        pgnListPopup.showPopup();
        pgnListPopup.OnCourseQuestionListResponse(listResponse);
    }

    /// <summary>
    /// Base controllers are not solving any file; -1 makes OnDiscussCourseQuestionResponse skip
    /// marking a file as solved.
    /// </summary>
    protected virtual long CurrentlySolvingFileID
    {
        get
        {
            return -1L;
        }
    }

    /// <summary>
    /// Success refreshes an open PGN list and shows a short toast; failure shows a 10-second toast.
    /// </summary>
    public void OnAssignCourseQuestionResponse(AssignCourseQuestionResponse response)
    {
        if (response.success)
        {
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().AssignUnassignResponse(response.success); ;
            }
            Toast.Instance.ShowToast("Assigned Successfully", 2f, Toast.DisplayPosition.Bottom);
        }
        else
        {
            Toast.Instance.ShowToast("Could not assign to the batch.\nPlease try again after sometime\nor contact support@evtefen.com.", 10f, Toast.DisplayPosition.Bottom);
        }
    }

    public void OnUnassignCourseQuestionResponse(UnassignCourseQuestionResponse response)
    {
        if (response.success)
        {
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().AssignUnassignResponse(response.success);
            }
            Toast.Instance.ShowToast("Unassigned from the batch", 2f, Toast.DisplayPosition.Bottom);
        }
        else
        {
            Toast.Instance.ShowToast("Could not unassign from the batch.\nPlease try again after sometime\nor contact support@evtefen.com.", 10f, Toast.DisplayPosition.Bottom);
        }
    }

    public void OnStudentCourseQuestionListResponse(StudentCourseQuestionListResponse listResponse)
    {
        HomeWorkPopup homeWorkPopup = PrefabHandler.Instance.getSingleTonPrefabs<HomeWorkPopup>(PopupLayer.Instance.Layer2, true);
        homeWorkPopup.showPopup();
        homeWorkPopup.SetData(listResponse);
    }

    /// <summary>
    /// A node reply goes to the move popup if it was ever created and to the course list while it
    /// is open.
    /// </summary>
    public virtual void OnAddNewNodeResponse(AddNewNodeResponse newNodeResponse)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<MoveCourseListNodePopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup>().OnAddNewNodeResponse(newNodeResponse);
        }

        if (PrefabHandler.Instance.IsOpen<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnAddNewNodeResponse(newNodeResponse);
        }
    }

    /// <summary>
    /// Updates the course list if it exists, then closes the move popup, since an update is the
    /// result of a move.
    /// </summary>
    public void OnUpdateNodeResponse(UpdateNodeResponse updateNodeResponse)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnUpdateNodeResponse(updateNodeResponse);
        }

        if (PrefabHandler.Instance.IsOpen<MoveCourseListNodePopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup>().hidePopup();
        }
    }

    public void OnDeleteNodeResponse(DeleteNodeResponse deleteNodeResponse)
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnDeleteNodeResponse(deleteNodeResponse);
        }
    }

    /// <summary>
    /// On success the PGN list, folder settings and assign popups are closed if open before the
    /// success message appears.
    /// </summary>
    public void OnUnlockCourseQuestionResponse(UnlockCourseQuestionResponse response)
    {
        if (response.success)
        {
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().hidePopup();
            }

            if (PrefabHandler.Instance.IsOpen<CourseFolderSettingsPanel>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<CourseFolderSettingsPanel>().hidePopup();
            }

            if (PrefabHandler.Instance.IsOpen<CourseAssignPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup>().hidePopup();
            }

            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Success", "Questions Assigned Successfully.", "Okay");
            info.showPopup();
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", "An error encountered while Sharing the Questions. Please try again after sometime or contact us at support@evtefen.com.", "Okay");
            info.showPopup();
        }
    }

    /// <summary>
    /// The same PGN list popup serves new files and course questions; the flags tell it which data
    /// to look for.
    /// </summary>
    public void OnUploadPGNClick(bool isForNewFile = false, bool isCourseQuestion = false)
    {
        PGNListPopup pgnListPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(PopupLayer.Instance.Layer2, true);
        pgnListPopup.showPopup();
        pgnListPopup.CheckForData(isForNewFile, isCourseQuestion);
    }

    public void OpenCourseQuestionCreator(object loadData = null)
    {
        GoToGameTable("AddCourseQuestion", loadData);
    }

    /// <summary>
    /// File IDs of 0 or below are ignored. Users with userType above 1 request the coach's question
    /// list, everyone else the student's list.
    /// </summary>
    public void SendCourseQuestionListRequest(long fileID)
    {
        if (fileID > 0)
        {
            if (PlayerInfo.Instance.userType > 1)
            {
                CoachCourseQuestionListRequest request = new CoachCourseQuestionListRequest();
                request.fileID = fileID;
                MessageHandler.Instance.SendMessage(request, true);
            }
            else
            {
                StudentCourseQuestionListRequest request = new StudentCourseQuestionListRequest();
                request.fileID = fileID;
                MessageHandler.Instance.SendMessage(request, true);
            }
        }
    }

    public void SendSolveCourseQuestionRequest(long questionID)
    {
        SolveCourseQuestionRequest request = new SolveCourseQuestionRequest();
        request.qID = questionID;
        MessageHandler.Instance.SendMessage(request, true);
    }

    /// <summary>
    /// The dashboard needs the score calculation first: with one stored the request goes out
    /// directly, otherwise it is parked and the calculation requested, and OnCourseScoreCalculation
    /// sends it.
    /// </summary>
    public void SendFileDashboardRequest(long groupID, long fileID)
    {
        FileDashboardRequest request = new FileDashboardRequest() { batchID = groupID, fileID = fileID };
        if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>() != null)
        {
            messageToSendAfterPuzzleRating = null;
            MessageHandler.Instance.SendMessage(request, true);
        }
        else
        {
            messageToSendAfterPuzzleRating = request;
            MessageHandler.Instance.SendMessage(new GetCourseScoreCalculation(), true);
        }
    }

    public void SendDiscussCourseAnswerRequest(long qID, long fileID)
    {
        DiscussCourseQuestionRequest request = new DiscussCourseQuestionRequest();
        request.qID = qID;
        request.fileID = fileID;
        if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>() != null)
        {
            messageToSendAfterPuzzleRating = null;
            MessageHandler.Instance.SendMessage(request, true);
        }
        else
        {
            messageToSendAfterPuzzleRating = request;
            MessageHandler.Instance.SendMessage(new GetCourseScoreCalculation(), true);
        }
    }

    /// <summary>
    /// A stored calculation runs the callback at once and clears it; otherwise the callback waits
    /// for OnCourseScoreCalculation.
    /// </summary>
    public void SendGetCourseScoreCalculation(CommonUtils.GenericCallback callback)
    {
        callbackAfterPuzzleRating = callback;
        if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>() != null)
        {
            callbackAfterPuzzleRating?.Invoke();
            callbackAfterPuzzleRating = null;
        }
        else
        {
            MessageHandler.Instance.SendMessage(new GetCourseScoreCalculation(), true);
        }
    }

    /// <summary>
    /// Stores the calculation, sends the parked request once, runs the waiting callback, and then
    /// clears both slots so neither fires again.
    /// </summary>
    public void OnCourseScoreCalculation(CourseScoreCalculation scoreCalculation)
    {
        GlobalData.Instance.StoreSocketMessage(scoreCalculation);

        if (messageToSendAfterPuzzleRating != null)
        {
            MessageHandler.Instance.SendMessage(messageToSendAfterPuzzleRating, true);
        }

        callbackAfterPuzzleRating?.Invoke();
        callbackAfterPuzzleRating = null;
        messageToSendAfterPuzzleRating = null;        
    }

    /// <summary>
    /// While a file is being solved, it is marked solved in the course list and the notification
    /// button is refreshed before the game table opens for the discussion.
    /// </summary>
    public void OnDiscussCourseQuestionResponse(DiscussCourseQuestionResponse discussCourse)
    {
        long currentFileID = CurrentlySolvingFileID;
        if (currentFileID > 0 && PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnQuestionSolved(currentFileID);
            updateCourseNotifButton();
        }
        GoToGameTable("DiscussCourse", discussCourse);
    }

    public void OnSolveCourseQuestionResponse(SolveCourseQuestionResponse questionData)
    {
        GoToGameTable("SolveCourseQuestion", questionData);
    }

    public void OnFileDashboardResponse(FileDashboardResponse fileDashboard)
    {
        if (PrefabHandler.Instance.IsOpen<CourseDashboardPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup>().OnFileDashboardResponse(fileDashboard);
        }
    }
    public void OnFolderDashboardResponse(FolderDashboardResponse folderDashboard)
    {
        if (PrefabHandler.Instance.IsOpen<CourseDashboardPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup>().OnFolderDashboardResponse(folderDashboard);
        }
    }

    public void OnStartOnlineCoaching(StartOnlineCoaching startCoaching)
    {
        GoToGameTable("OnlineCourseTable", startCoaching);
    }

    public void OnCoachingReconnection(OnCoachingReconnection coachingReconnection)
    {
        GoToGameTable("OnlineCourseReconTable", coachingReconnection);
    }

    public void OnCoachingHistoryResponse(CoachingHistoryViewResponse historyViewResponse)
    {
        GoToGameTable("OnlineCoachingHistoryView", historyViewResponse);
    }

    /// <summary>
    /// Every game-table entry point goes through here: a one-entry dictionary whose key names the
    /// view, such as "SolveCourseQuestion", and whose value is that view's data.
    /// </summary>
    public void GoToGameTable(string viewType, object loadData)
    {
        Dictionary<string, object> tableData = new Dictionary<string, object>();
        tableData.Add(viewType, loadData);
        Scene0Controller.SwitchScene(SceneType.GameTableScene, tableData);
    }

    public void OnUpdateCourseQuestionListResponse(UpdateCourseQuestionListResponse response)
    {
        if (response.success)
        {
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().hidePopup();
            }
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", "An error encountered while saving the file. Please try again after sometime or contact us at support@evtefen.com.", "Okay");
            info.showPopup();
        }
    }

    public void OnDeleteQuestionsResponse(DeleteQuestionsResponse response)
    {
        if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().OnDeleteQuestionsResponse(response);
        }
    }

    /// <summary>
    /// Only a final submit (submitType 2) marks the file solved and asks what to do next; a save
    /// does nothing on success. When a next question exists, the dialog can only be left through
    /// its two buttons.
    /// </summary>
    public void OnSubmitCourseAnswerResponse(SubmitCourseAnswerResponse response)
    {
        if (response.success)
        {
            if (response.submitType == 2)
            {
                if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
                {
                    PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnQuestionSolved(response.fileID);
                    updateCourseNotifButton();
                }

                string title = "Success";
                string text = "Your answer has been submitted.";

                if (response.nextQID > 0)
                {
                    ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
                    confirmation.SetMessage(title, text);
                    confirmation.SetYesNoButtonText("Solve Next", "End", 30);
                    confirmation.CloseWithOutsideClick = false;
                    confirmation.CloseWithBackButton = false;
                    confirmation.ShowCloseButton = false;
                    confirmation.showPopup();
                    confirmation.SetCallback(() =>
                    {
                        // Solve Next requests the next question, whose reply reopens the game
                        // table with it.
                        SendSolveCourseQuestionRequest(response.nextQID);
                    },
                    () =>
                    {
                            OnBackButtonClicked();
                    });
                }
                else
                {
                    InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                    info.SetMessage(title, text, "Finish");
                    info.showPopup();
                    info.PopupCloseCallback = () => 
                    {
                        OnBackButtonClicked();
                    };
                }
            }
        }
        else
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", "An error encountered while " + (response.submitType == 2 ? "submitting" : "saving") + " the answer. Please try again after sometime or contact us at support@evtefen.com.", "Okay");
            info.showPopup();
        }
    }

    /// <summary>
    /// Refreshes an open course list and switches its open type to Folder; an empty or blank
    /// errorMessage counts as success and also clears and closes the PGN list popup.
    /// </summary>
    public virtual void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        if (PrefabHandler.Instance.IsOpen<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().OnAppendCourseQuestionResponse(response);
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().PopupOpenType = MessageDataConstants.DBFileType.Folder;
        }

        InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);

        if (response.errorMessage == null || response.errorMessage.Trim().Length == 0)
        {
            info.SetMessage("Success", "Data Saved Successfully.", "Okay");

            if (PrefabHandler.Instance.HasInstantiatedPrefab<PGNListPopup>())
            {
                PGNListPopup pgnListPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>();
                pgnListPopup.ClearData();
                pgnListPopup.hidePopup();
            }
        }
        else
        {
            info.SetMessage("Failure", response.errorMessage, "Okay");
        }
        info.showPopup();
    }

    /// <summary>
    /// The student war popup is reused if it exists; only the first time is a practice game request
    /// sent.
    /// </summary>
    public void OnPracticeGameRequest()
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<StudentWarPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>(PopupLayer.Instance.Layer2, true).showPopup();
        }
        else
        {
            PracticeGameRequest request = new PracticeGameRequest();
            MessageHandler.Instance.SendMessage(request, true);
        }
    }

    public virtual void OnPracticeGameResponse(PracticeGameResponse practiceGameResponse)
    {
        if (PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().IsOpen)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().OnPracticeGameResponse(practiceGameResponse);
        }
    }

    public virtual void TmtPlayerRoundsResponse(TmtPlayerRoundsResponse tmtPlayerRoundsResponse)
    {
        if (PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().IsOpen)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().OnTmtPlayerRoundsResponse(tmtPlayerRoundsResponse);
        }
    }

    public virtual void PlayersTournamentListResponse(PlayersTournamentListResponse playersTournamentListResponse)
    {
        if (PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().IsOpen)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>().OnPlayersTournamentListResponse(playersTournamentListResponse);
        }
    }

    /// <summary>
    /// The popup takes the current tournament from GetTournamentItem(0L), so it is empty outside a
    /// tournament context unless a subclass overrides the getter.
    /// </summary>
    public void ShowTournamentCheatDetectionPopup()
    {
        TournamentCheatDetectionPopup cheatDetectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCheatDetectionPopup>(PopupLayer.Instance.Layer2, true);
        cheatDetectionPopup.TournamentItem = GetTournamentItem(0L);
        cheatDetectionPopup.showPopup();
    }

    /// <summary>
    /// Each cheat reply sets the current tournament and its data on the singleton popup, and opens
    /// the popup only if it is not already open.
    /// </summary>
    public void OnFullTournamentAppDataResponse(FullTournamentCheatResponse appDataResponse)
    {
        TournamentCheatDetectionPopup cheatDetectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCheatDetectionPopup>();
        cheatDetectionPopup.TournamentItem = GetTournamentItem(0L);
        cheatDetectionPopup.FulltournamentCheat = appDataResponse;
        if (!cheatDetectionPopup.IsOpen)
        {
            cheatDetectionPopup.showPopup();
        }
    }

    public void OnTournamentRoundsAppDataResponse(TournamentRoundCheatResponse roundsDataResponse)
    {
        TournamentCheatDetectionPopup cheatDetectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCheatDetectionPopup>();
        cheatDetectionPopup.TournamentItem = GetTournamentItem(0L);
        cheatDetectionPopup.TournamentRoundCheat = roundsDataResponse;
        if (!cheatDetectionPopup.IsOpen)
        {
            cheatDetectionPopup.showPopup();
        }
    }

    public void ShowPlayerCheatDetectionPopup(long selectedPlayerID, List<string> playingCategories)
    {
        SinglePlayerCheatDetectionPopup playerCheatPopup = PrefabHandler.Instance.getSingleTonPrefabs<SinglePlayerCheatDetectionPopup>(PopupLayer.Instance.Layer2, true);
        playerCheatPopup.TournamentItem = GetTournamentItem(0L);
        playerCheatPopup.TournamentInfo = GetTournamentInfo(0L);
        playerCheatPopup.SelectedPlayer = selectedPlayerID;
        playerCheatPopup.PlayingCategories = playingCategories;
        playerCheatPopup.showPopup();
    }

    public void OnTournamentPlayerCheatResponse(TournamentPlayerCheatResponse tournamentPlayer)
    {
    }

    /// <summary>
    /// Detailed cheat data reaches the single-player popup only while it is open.
    /// </summary>
    public void OnPlayerGameDetailedCheatResponse(PlayerGameDetailedCheatResponse detailedCheatResponse)
    {
        if (PrefabHandler.Instance.IsOpen<SinglePlayerCheatDetectionPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<SinglePlayerCheatDetectionPopup>().TournamentRoundCheat = detailedCheatResponse;
        }
    }

    /// <summary>
    /// Reuses an existing student war popup; otherwise sends a round-games request with no fields
    /// set.
    /// </summary>
    public void AllTmtRoundGamesRequest()
    {
        if (PrefabHandler.Instance.HasInstantiatedPrefab<StudentWarPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<StudentWarPopup>(PopupLayer.Instance.Layer2, true).showPopup();
        }
        else
        {
            AllTmtRoundGamesRequest request = new AllTmtRoundGamesRequest();
            MessageHandler.Instance.SendMessage(request, true);
        }
    }

    /// <summary>
    /// Confirming sends the reset for that user ID and hides the dialog; the server's temporary
    /// password arrives in OnPasswordResetResponse.
    /// </summary>
    public void ResetPassword(long playerId, string playerName)
    {
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmation.SetMessage("Reset Password?", "'" + playerName + "' will not be able to login with their old password.");
        confirmation.SetYesNoButtonText("Reset", "Cancel", 40);
        confirmation.SetCallback(() =>
        {
            ResetPasswordReqest resetPasswordReqest = new ResetPasswordReqest();
            resetPasswordReqest.userID = playerId;
            MessageHandler.Instance.SendMessage(resetPasswordReqest, true);

            confirmation.hidePopup();
        }, confirmation.hidePopup);
        confirmation.showPopup();
    }

    /// <summary>
    /// The name comes from whichever profile popup is open, and the profile view wins when both are
    /// open; the temporary password is put on the system clipboard and shown in a toast.
    /// </summary>
    public void OnPasswordResetResponse(ResetPasswordResponse response)
    {
        string name = "";
        if (PrefabHandler.Instance.IsOpen<PlayerProfilePopup>())
        {
            PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>();
            name = playerProfilePopup.PlayerName;
            playerProfilePopup.UpdateTemporaryPassword(response.temporaryPassword);
        }
        if (PrefabHandler.Instance.IsOpen<ProfileViewPopUp>())
        {
            ProfileViewPopUp profileViewPopUp = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>();
            name = profileViewPopUp.PlayerName;
            profileViewPopUp.UpdateTemporaryPassword(response.temporaryPassword);

        }
        GUIUtility.systemCopyBuffer = response.temporaryPassword;

        Toast.Instance.ShowToast("Password '" + response.temporaryPassword + "' has been copied to the clipboard.\n\nPlease hand it over to " + name, 5f, Toast.DisplayPosition.Bottom);
    }

    public virtual void OnSocketDisconnect()
    {

    }
#region Arbiter Call
    /// <summary>
    /// FIFO queue of callers waiting for the arbiter call's predefined messages; the first waiter
    /// triggers the only request.
    /// </summary>
    List<CallbackAfterArbiterCallMessage> callbackAfterArbiterCallMessages = new List<CallbackAfterArbiterCallMessage>();
    public delegate void CallbackAfterArbiterCallMessage(ArbiterCallPredefinedMessages predefinedMessages);

    /// <summary>
    /// Polls every 0.1 s until the tournament item is known. Arbiters of tournaments with arbiter
    /// calls enabled request the call state once per tournament; everyone else only refreshes the
    /// arbiter call icon.
    /// </summary>
    protected void requestArbiterCallStatusList(long tID)
    {
        TournamentItem tournamentItem = GetTournamentItem(tID);
        if (tournamentItem == null)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                requestArbiterCallStatusList(tID);
            });
            return;
        }

        TournamentInfo tournamentInfo = GetTournamentInfo(tID);
        if (Utilities.IsTournamentArbiter(tournamentItem) && tournamentInfo.isArbiterCallEnabled && !ArbiterCallData.Instance.HasData(tournamentItem.tID))
        {
            ArbiterCallStateRequest stateRequest = new ArbiterCallStateRequest();
            stateRequest.tID = tournamentItem.tID;
            MessageHandler.Instance.SendMessage(stateRequest, true);
        }
        else
        {
            UpdateArbiterCallIconNotification();
        }
    }
    /// <summary>
    /// Stored messages are reused only when they belong to the current TournamentID; otherwise the
    /// first waiter sends the request and later ones join the queue.
    /// </summary>
    public void RequestArbiterCallPredefinedMessages(CallbackAfterArbiterCallMessage callback)
    {
        ArbiterCallPredefinedMessages callStateResponses = GlobalData.Instance.GetStoredSocketMessage<ArbiterCallPredefinedMessages>();
        if (callStateResponses == null || callStateResponses.tID != TournamentID)
        {
            if (callbackAfterArbiterCallMessages.Count == 0)
            {
                GetArbiterCallPredefinedMessages request = new GetArbiterCallPredefinedMessages();
                request.tID = TournamentID;
                MessageHandler.Instance.SendMessage(request, true);
            }
            callbackAfterArbiterCallMessages.Add(callback);
        }
        else
        {
            if (callback != null)
            {
                callback(callStateResponses);
            }
        }
    }

    /// <summary>
    /// ArbiterCallData updates its state first, and the subclass hook runs only from its completion
    /// callback.
    /// </summary>
    public void OnCurrentArbiterCallState(CurrentArbiterCallState callState)
    {
        ArbiterCallData.Instance.OnCurrentArbiterCallState(callState, () =>
        {
            continueCurrentArbiterCallStateHandler(callState);
        });
    }

    protected virtual void continueCurrentArbiterCallStateHandler(CurrentArbiterCallState callState)
    {

    }

    /// <summary>
    /// Messages for another tournament are ignored and the queue keeps waiting; matching ones are
    /// stored and every waiting callback runs oldest first.
    /// </summary>
    public virtual void OnArbiterCallPredefinedMessages(ArbiterCallPredefinedMessages predefinedMessages)
    {
        if (predefinedMessages.tID == TournamentID)
        {
            GlobalData.Instance.StoreSocketMessage(predefinedMessages);
            while (callbackAfterArbiterCallMessages.Count > 0)
            {
                callbackAfterArbiterCallMessages[0]?.Invoke(predefinedMessages);
                callbackAfterArbiterCallMessages.RemoveAt(0);
            }
            callbackAfterArbiterCallMessages.Clear();
        }
    }

    /// <summary>
    /// Only the latest callback is kept; OnArbiterCallHistoryResponse passes each history reply to
    /// it without clearing it.
    /// </summary>
    public void SendArbiterCallHistoryRequest(long tID, long boardId, CommonUtils.GenericCallbackWithData callback)
    {
        callbackAfterArbiterCallHistory = callback;
        GetArbiterCallHistory request = new GetArbiterCallHistory();
        request.tID = tID;
        request.boardId = boardId;
        MessageHandler.Instance.SendMessage(request, true);
    }

    public void OnArbiterCallHistoryResponse(ArbiterCallHistoryResponse historyResponse)
    {
        callbackAfterArbiterCallHistory?.Invoke(historyResponse);
    }

    public virtual void OnArbiterCallCancel(CancelArbiterCallResponse cancelResponse)
    {

    }
    /// <summary>
    /// Removes the ended call from ArbiterCallData using the call ID in its resolution.
    /// </summary>
    public virtual void OnArbiterEndCall(ArbiterEndCall endCall)
    {
        ArbiterCallData.Instance.RemoveArbiterCallResponse(endCall.resolutionSelection.callID);
    }

    public virtual void OnArbiterCallJoinFailure(ArbiterCallJoinFailure joinFailure)
    {

    }

    /// <summary>
    /// A mute for the current tournament schedules an unmute: after timeInSecs the same message is
    /// replayed with isMute false, so overrides see both calls. Example: timeInSecs 60 unmutes one
    /// minute later.
    /// </summary>
    public virtual void OnMuteTournamentPlayer(MuteTournamentPlayer mutePlayer)
    {
        if (mutePlayer.tID == TournamentID && mutePlayer.isMute)
        {
            Scene0Controller.Instance.CallAfterDelay(mutePlayer.timeInSecs, () =>
            {
                mutePlayer.isMute = false;
                OnMuteTournamentPlayer(mutePlayer);
            });
        }
    }

    public virtual void OnCompletedArbiterCallIDList(CompletedCallIDList completedList)
    {
        ArbiterCallData.Instance.CompletedCallIDs = completedList;
    }

    public void OnArbiterCallResponse(ArbiterCallResponse callResponse)
    {
        ArbiterCallData.Instance.UpdateArbiterCallResponse(callResponse, () =>
        {
            continueOnArbiterCallResponseHandler(callResponse);
        });
    }

    protected virtual void continueOnArbiterCallResponseHandler(ArbiterCallResponse callResponse)
    {

    }

    /// <summary>
    /// Updates the stored call first, then checks whether the current player is being asked to
    /// join.
    /// </summary>
    public virtual void OnOnGoingArbiterCall(OnGoingArbiterCall onGoingCall)
    {
        ArbiterCallData.Instance.UpdateOnGoingArbiterCall(onGoingCall);
        checkIfAnyoneCallingMe(onGoingCall);
    }

    /// <summary>
    /// Acts only when the current player is in the calling list; it polls every 0.1 s for the
    /// tournament item, then names the first attending arbiter in a 10-second toast.
    /// </summary>
    private void checkIfAnyoneCallingMe(OnGoingArbiterCall onGoingCall)
    {
        if (onGoingCall.callingArbiterList != null && onGoingCall.callingArbiterList.Contains(PlayerInfo.Instance.playerId))
        {
            TournamentItem tournamentItem = GetTournamentItem(onGoingCall.callResponse.tID);
            if (tournamentItem == null)
            {
                Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
                {
                    checkIfAnyoneCallingMe(onGoingCall);
                });
                return;
            }

            foreach (TournamentArbiter arbiter in tournamentItem.arbiters)
            {
                if (onGoingCall.attendingArbiters[0] == arbiter.playerId)
                {
                    Toast.Instance.ShowToast(arbiter.name + " is Calling you join an On Going Call.\nPlease check the Arbiter Call Status window.", 10f, Toast.DisplayPosition.Middle);
                    break;
                }
            }
        }
    }

    public virtual void OnArbiterCallBoardHistory(ArbiterCallBoardHistory callHistory)
    {
        ArbiterCallData.Instance.UpdateCallHistory(callHistory);
    }

    public virtual void UpdateArbiterCallIconNotification()
    {

    }
#endregion Arbiter CallData

    public virtual void OnExitClick()
    {
        ShowExitGamePopup();
    }

    public void ShowExitGamePopup()
    {
        // Uses Layer3 so the exit prompt sits above Layer2 popups; confirming exits the app
        // through Scene0Controller.
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer3, true);
        confirmation.SetMessage("Exit Game", "Are you sure?");
        confirmation.SetCallback(Scene0Controller.Instance.ExitApp, confirmation.hidePopup);
        confirmation.showPopup();
    }

    public void ShowBerserkPopup()
    {
        // Both buttons only close the dialog; confirming triggers nothing else here.
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer3, true);
        confirmation.SetMessage("Berserk Mode", "Are You Sure You Want To Go Berserk?");
        confirmation.SetCallback(confirmation.hidePopup, confirmation.hidePopup);
        confirmation.showPopup();
    }

    public void OnDeleteAccountResponse(DeleteAccountResponse response)
    {
        // A successful deletion shows a toast and then logs the user out; a failure only shows a
        // toast asking to try again.
        if (response.success)
        {
            Toast.Instance.ShowToast("Your Account has been Deleted Successfully.\nAll your personal data has been erased from Chess Era.", 5f, Toast.DisplayPosition.Middle);
            LoginHandler.Instance.LogoutUser();
        }
        else
        {
            Toast.Instance.ShowToast("Please try again after sometime.\nPlease contact us at support@evtefen.com if you face this issue again!!", 10f, Toast.DisplayPosition.Bottom);
        }
    }
}
