/*
 * Keeps a per-player SQLite cache of completed games, chat groups, chat messages, completed
 * puzzles and completed coaching sessions behind one MonoBehaviour instance. OpenConnection must
 * run before anything else: it closes any earlier connection, deletes the player's database file
 * when its stored schema version is older than DB_VERSION, prepares the file path and creates the
 * tables. Most other methods return early with an empty list, null or zero while no connection is
 * open. Rows hold the server message as JSON, Base64-encoded for chats, puzzles and coaching, and
 * readers decode it again through SocketMessageParser. Chat rows take their institution from the
 * matching chat group row through a cached lookup, and game-link chats leave the chat table for
 * the completed-games table once their status reaches Completed.
 */
using CommonLib;
using Messages;
using static Messages.MessageDataConstants;
using SQLite4Unity3d;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static SQLiteConstants;

/// <summary>
/// Reads use the institution ID stored on each row. A row with institution 0 matches every "IN
/// (current, 0)" filter, which is how single-user chat groups stay visible under any institution.
/// </summary>
public class SQLConnection : MonoBehaviour
{
    /// <summary>
    /// Maps a chat group ID to the institution ID read from its ChatGroupsTable row. Only
    /// GetInstitutionId adds entries, and this class never removes them, so a group keeps the
    /// institution first read for it for as long as this component lives.
    /// </summary>
    private Dictionary<long, int> groupVsInstitutionID = new Dictionary<long, int>();
    /// <summary>
    /// Set in Awake. It stays null until a component has woken, and the last component to wake
    /// replaces any earlier one.
    /// </summary>
    private static SQLConnection instance;
    public static SQLConnection Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// Compared with the per-player value stored under DB_VERSION_NAME plus the player ID. For
    /// example, a stored 4 is below 5, so the next OpenConnection deletes that player's file once
    /// and stores 5.
    /// </summary>
    const int DB_VERSION = 5;   //No need to create a separate DB for specific player from here change DB version
    const string DB_VERSION_NAME = "DBVersion";

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // Releases the SQLite handle when the object is destroyed, so the file is not left open.
        CloseConnection();
    }

    SQLiteConnection connection;

    /// <summary>
    /// Re-opening for another player first closes the current connection, so only one player's
    /// database is open at a time.
    /// </summary>
    public void OpenConnection(long playerID)
    {
        // Builds the file name from the environment and the player ID: player 42 gives
        // "ChessEra42.db" in production and "STAGE_ChessEra42.db" otherwise.
        string dbName = (GlobalData.Instance.IsProduction ? "" : "STAGE_") + "ChessEra" + playerID + ".db";
        // Closes the current connection before checkDBVersion may delete the file it points at.
        CloseConnection();
        // Runs before the path is prepared and the connection created, so an outdated file is
        // removed before anything opens it.
        checkDBVersion(playerID, dbName);
        // Returns the path the connection opens, built from the ChessEra.db name and the
        // player-specific name inside persistentDataPath.
        string filePath = Utilities.MoveToWritableFolder("ChessEra.db", dbName, Application.persistentDataPath);
        connection = new SQLiteConnection(filePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite);
        // Creates any table that does not yet exist, so a fresh or just-deleted database is usable
        // straight away.
        CreateSchema();
    }

    private void checkDBVersion(long playerID, string dbFileName)
    {
        // Deletes the file and stores the new version only when the stored version is lower. The
        // version is stored even if no file existed, so the wipe happens at most once per version
        // change per player.
        if (LocalStorageUtils.getIntValue(DB_VERSION_NAME + playerID) < DB_VERSION)
        {
            var file = Application.persistentDataPath + "/" + dbFileName;
            // check if the file already exists and clear the file
            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
            LocalStorageUtils.storeLocally(DB_VERSION_NAME + playerID, DB_VERSION);
        }
    }

    /// <summary>
    /// Setting the field to null after Close is what makes every method's null guard treat the
    /// cache as closed. A second call does nothing.
    /// </summary>
    public void CloseConnection()
    {
        if (connection != null)
        {
            connection.Close();
            connection = null;
        }
    }

    void CreateSchema()
    {
        connection.CreateTable<CompletedGamesTable>();
        connection.CreateTable<ChatGroupsTable>();
        connection.CreateTable<SingleChatsTable>();
        connection.CreateTable<CompletedPuzzlesTable>();
        connection.CreateTable<CompletedCoachingTable>();
    }

    /// <summary>
    /// Passes each game to InsertCompletedGame one by one, so each is checked and saved separately.
    /// A null list throws.
    /// </summary>
    public void InsertCompletedGameList(List<GameLink> wars)
    {
        int totalWars = wars.Count;
        for (int i = 0; i < totalWars; i++)
        {
            InsertCompletedGame(wars[i]);
        }
    }

    /// <summary>
    /// Saves the game only when the local player's ID appears in team A or team B. InsertOrReplace
    /// is keyed on gameLinkId, so saving the same game again overwrites the row. The message is
    /// stored as plain JSON, not Base64, and GetCompletedGames parses it as plain JSON too. Any
    /// failure is logged and swallowed.
    /// </summary>
    public void InsertCompletedGame(BaseGameLink completedWar)
    {
        if (connection == null)
        {
            return;
        }
        try
        {
            bool toBeSaved = false;
            int totalPlayers = completedWar.teamAPlayers.Count;
            for (int j = 0; j < totalPlayers; j++)
            {
                if (PlayerInfo.Instance.playerId == completedWar.teamAPlayers[j].playerId)
                {
                    toBeSaved = true;
                    break;
                }
            }
            if (!toBeSaved)
            {
                // Team B is searched only when the player was not found in team A.
                totalPlayers = completedWar.teamBPlayers.Count;
                for (int j = 0; j < totalPlayers; j++)
                {
                    if (PlayerInfo.Instance.playerId == completedWar.teamBPlayers[j].playerId)
                    {
                        toBeSaved = true;
                        break;
                    }
                }
            }
            if (toBeSaved)
            {
                CompletedGamesTable singleWar = new CompletedGamesTable
                {
                    id = completedWar.gameLinkId,
                    completedTime = completedWar.completedTime,
                    message = completedWar.toJSON(),
                    InstitutionId = completedWar.institutionId
                };
                connection.InsertOrReplace(singleWar);
            }           
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Unlike the other readers, returns null rather than an empty list when no connection is open.
    /// </summary>
    public List<BaseGameLink> GetCompletedGames()
    {
        List<BaseGameLink> wars = new List<BaseGameLink>();
        if (connection == null)
        {
            return null;
        }
        // The inner query keeps the 30 newest games for the current institution or institution 0,
        // and the outer query puts them back in oldest-first order. With 50 stored games, the 30
        // most recent are returned, starting with the oldest of those 30.
        string recentCompletedGames = "(SELECT * FROM CompletedGamesTable WHERE InstitutionId IN ("
                 + GlobalData.Instance.CurrentInstitutionID + ", " + 0 + ") ORDER BY completedTime DESC LIMIT 30)";
        var query = "SELECT message FROM " + recentCompletedGames + " ORDER BY completedTime ASC;";


        // The query runs outside the try block, so a query error reaches the caller. A parse error
        // stops the loop and keeps only the games already added.
        var messageTableList = connection.Query<CompletedGamesTable>(query);
        try
        {
            foreach (var row in messageTableList)
            {
                wars.Add(SocketMessageParser.GetMessage<BaseGameLink>(row.message));
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return wars;
    }

    /// <summary>
    /// For a single-user group, RecepientId is set to the first member who is not the local player.
    /// Other queries treat RecepientId &gt; 0 as the mark of a single-user group, and 0 as a group
    /// chat.
    /// </summary>
    public void InsertChatGroup(ChatGroup chatGroup)
    {
        if (connection == null)
        {
            return;
        }

        long playerID = 0;
        if (chatGroup.isSingleUser)
        {
            int totalMembers = chatGroup.membersList.Count;
            for (int i = 0; i < totalMembers; i++)
            {
                if (chatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    playerID = chatGroup.membersList[i].playerId;
                    break;
                }
            }
        }
        else
        {
            bool isExist = false;
            int totalMembers = chatGroup.membersList.Count;
            for (int i = 0; i < totalMembers; i++)
            {
                if (chatGroup.membersList[i].playerId == PlayerInfo.Instance.playerId)
                {
                    isExist = true;
                    break;
                }
            }
            // A group chat that no longer lists the local player is removed, together with all its
            // chat messages, instead of being stored.
            if (!isExist)
            {
                DeleteChatGroup(chatGroup.groupId);
                return;
            }
        }
        // Single-user groups are stored under institution 0, so they pass every "InstitutionId IN
        // (x, 0)" filter.
        int instituteID = chatGroup.isSingleUser ? 0 : chatGroup.institutionId;
        ChatGroupsTable chatGroups = new ChatGroupsTable
        {
            id = chatGroup.groupId,
            RecepientId = playerID,
            InstitutionId = instituteID,
            message = chatGroup.toJSON()
        };
        // Updates the row when one with this group ID already exists, and inserts it otherwise.
        // The follow-up steps below run only on the first insert.
        if (HasPrimaryKey<ChatGroupsTable>(chatGroup.groupId))
        {
            connection.Update(chatGroups);
        }
        else
        {
            connection.Insert(chatGroups);

            //Update old single chat if institutionID was 0 before
            List<SingleChat> singleChats = GetSingleChatList(chatGroup.groupId, -1, -1);
            UpdateSingleChatInstitutionID(singleChats, chatGroup.institutionId);

            ChatList chatList = new ChatList();
            chatList.chatList = singleChats;
            BaseController.Instance.OnChatList(chatList, false);
        }
    }

    /// <summary>
    /// Deletes the group row, then every chat with that GroupID. The chat delete still runs if the
    /// group delete failed.
    /// </summary>
    public void DeleteChatGroup(long groupId)
    {
        if (connection == null)
        {
            return;
        }
        try
        {
            connection.Execute("DELETE FROM ChatGroupsTable WHERE id=" + groupId + ";");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        DeleteSingleChat(groupId);
    }

    /// <summary>
    /// Removes group rows stored under the given institution only. Single-user groups stored under
    /// 0 survive unless 0 is passed, and chat messages are left untouched.
    /// </summary>
    public void ClearAllMyChatGroupsAtTheStart(int institutionId)
    {
        if (connection == null)
        {
            return;
        }
        connection.Execute("DELETE FROM ChatGroupsTable WHERE InstitutionId=" + institutionId);

    }

    /// <summary>
    /// Collects members from stored groups. An institutionId of 0 or less reads single-user groups;
    /// a negative value also adds the current institution's default group when one is set. A
    /// positive value only picks that branch: the group read is still the current institution's
    /// default group, not one looked up by that ID.
    /// </summary>
    public List<BasePlayer> GetUserProfilesList(int institutionId = -1, bool includeStudents = true, bool includeCoaches = true, bool includeMe = false)
    {
        List<BasePlayer> list = new List<BasePlayer>();
        List<long> playerIDavailableList = new List<long>();
        if (connection == null)
        {
            return list;
        }

        string userGroupQuery = "SELECT message FROM ChatGroupsTable WHERE ";
        if (institutionId <= 0)
        {
            userGroupQuery += "RecepientId > 0 ";
            if (institutionId < 0 && GlobalData.Instance.CurrentInstitutionID > 0)
            {
                userGroupQuery += " OR id=" + GlobalData.Instance.CurrentInstitution.defaultGroupId;
            }
        }
        else
        {
            userGroupQuery += "id=" + GlobalData.Instance.CurrentInstitution.defaultGroupId;
        }
        userGroupQuery += ";";
        // The query runs outside the try block, so a query error reaches the caller.
        var chatGroupsTableList = connection.Query<ChatGroupsTable>(userGroupQuery);

        try
        {
            foreach (var chatGroupsTable in chatGroupsTableList)
            {
                ChatGroup chatGroup = SocketMessageParser.GetMessage<ChatGroup>(chatGroupsTable.message);
                int totalMembers = chatGroup.membersList.Count;
                for (int i = 0; i < totalMembers; i++)
                {
                    PlayerChat player = chatGroup.membersList[i];
                    // Removes duplicates by player ID across all groups read, keeping the first
                    // occurrence. A member rejected by the filter is not recorded, so the same
                    // player is tested again in later groups with the same result.
                    if (!playerIDavailableList.Contains(player.playerId))
                    {
                        // The local player is left out unless includeMe is set. Students and
                        // coaches are kept by their own flags, so includeStudents false with
                        // includeCoaches true returns coaches only.
                        if ((includeMe || player.playerId != PlayerInfo.Instance.playerId) && ((includeStudents && !player.isCoach) || (includeCoaches && player.isCoach)))
                        {
                            list.Add(player);
                            playerIDavailableList.Add(player.playerId);
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        return list;
    }



    /// <summary>
    /// Searches only the default group of the current institution. A player known from single-user
    /// chats alone is not found and gives null.
    /// </summary>
    public BasePlayer GetPlayer(long playerID)
    {
        var myChatGroup = GetDefaultChatGroup();
        if (myChatGroup != null && myChatGroup.membersList != null)
        {
            foreach (var player in myChatGroup.membersList)
            {
                if (player.playerId == playerID)
                {
                    return player;
                }
            }
        }
        return null;
    }

    public List<ChatGroup> GetChatGroupList(SQLiteConstants.UserGroupType userGroupType, int institutionId = -1, int minMembers = -1, bool includeDefaultChatGroup = true)
    {
        List<ChatGroup> groupList = new List<ChatGroup>();
        if (connection == null)
        {
            return groupList;
        }
        string userGroupQuery = "SELECT message FROM ChatGroupsTable";
        bool hasAnotherFilter = false;
        if (userGroupType != UserGroupType.Both)
        {
            // Single-user groups are selected with RecepientId > 0 and group chats with
            // RecepientId <= 0. Both adds no RecepientId filter.
            userGroupQuery += " WHERE RecepientId" + (userGroupType == UserGroupType.OnlySingleUserGroup ? ">" : "<=") + " 0 ";
            hasAnotherFilter = true;
        }
        if (institutionId > -1)
        {
            // For example, OnlyNonSingleUserGroup with institution 7 builds "WHERE RecepientId<= 0
            // AND InstitutionId IN (7,0);". An institutionId of -1 adds no institution filter.
            userGroupQuery += (hasAnotherFilter ? " AND " : " WHERE ") + "InstitutionId IN (" + institutionId + "," + 0 + ");";
        }
        else
        {
            userGroupQuery += ";";
        }
        var chatGroupsTableList = connection.Query<ChatGroupsTable>(userGroupQuery);

        try
        {
            // Holds the default group ID to leave out only when includeDefaultChatGroup is false
            // and a current institution exists. Otherwise it is -1, used as the value for
            // excluding nothing.
            long academyGroupIDexcludedColumn = (includeDefaultChatGroup || GlobalData.Instance.CurrentInstitution == null) ? -1 : GlobalData.Instance.CurrentInstitution.defaultGroupId;
            foreach (var chatGroupsTable in chatGroupsTableList)
            {
                ChatGroup chatGroup = SocketMessageParser.GetMessage<ChatGroup>(chatGroupsTable.message);
                // minMembers is applied only to OnlyNonSingleUserGroup requests and only when it
                // is 0 or more. A group with 2 members and minMembers 3 is skipped.
                if (userGroupType != UserGroupType.OnlyNonSingleUserGroup || minMembers < 0 || chatGroup.membersList.Count >= minMembers)
                {
                    if (academyGroupIDexcludedColumn != chatGroup.groupId)
                    {
                        groupList.Add(chatGroup);
                    }
                }

            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return groupList;
    }

    /// <summary>
    /// Returns the first matching row parsed, or null when there is no row, no connection or a
    /// parse error.
    /// </summary>
    public ChatGroup GetChatGroup(long groupId)
    {

        if (connection != null)
        {
            string userGroupQuery = "SELECT message FROM ChatGroupsTable WHERE id=" + groupId + ";";
            var chatGroupsTableList = connection.Query<ChatGroupsTable>(userGroupQuery);

            try
            {
                foreach (var chatGroupsTable in chatGroupsTableList)
                {
                    return SocketMessageParser.GetMessage<ChatGroup>(chatGroupsTable.message);

                }

            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the player IDs of the default group, or an empty list when that group is missing.
    /// </summary>
    public List<long> GetMembersList()
    {
        var defaultChatGroup = GetDefaultChatGroup();
        List<long> playerIDList = new List<long>();
        if (defaultChatGroup != null && defaultChatGroup.membersList != null)
        {
            foreach (var player in defaultChatGroup.membersList)
            {
                playerIDList.Add(player.playerId);
            }
        }
        return playerIDList;
    }

    /// <summary>
    /// Needs both an open connection and a current institution. The group is found by the
    /// institution's defaultGroupId.
    /// </summary>
    public ChatGroup GetDefaultChatGroup()
    {

        if (connection != null && GlobalData.Instance.CurrentInstitution != null)
        {
            string userGroupQuery = "SELECT message FROM ChatGroupsTable WHERE id=" + GlobalData.Instance.CurrentInstitution.defaultGroupId + ";";
            var chatGroupsTableList = connection.Query<ChatGroupsTable>(userGroupQuery);

            try
            {
                foreach (var chatGroupsTable in chatGroupsTableList)
                {
                    return SocketMessageParser.GetMessage<ChatGroup>(chatGroupsTable.message);

                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Checks membership against the default group only.
    /// </summary>
    public bool IsPlayerPartOfMyAcademy(long playerID)
    {
        var defaultChatGroup = GetDefaultChatGroup();
        if (defaultChatGroup != null)
        {
            int toatalPlayers = defaultChatGroup.membersList.Count;
            for (int i = 0; i < toatalPlayers; i++)
            {
                if (defaultChatGroup.membersList[i].playerId == playerID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks a single-user group up by the other player's ID, which InsertChatGroup stored as
    /// RecepientId. Returns the first match or null.
    /// </summary>
    public ChatGroup GetSingleUserChatGroup(long recepientId)
    {

        if (connection != null)
        {
            string userGroupQuery = "SELECT message FROM ChatGroupsTable WHERE RecepientId=" + recepientId + ";";
            var chatGroupsTableList = connection.Query<ChatGroupsTable>(userGroupQuery);

            try
            {
                foreach (var chatGroupsTable in chatGroupsTableList)
                {
                    return SocketMessageParser.GetMessage<ChatGroup>(chatGroupsTable.message);

                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return null;
    }




    /// <summary>
    /// Ordinary chats that already exist by ID are skipped, not updated, and the rest are written
    /// with a single InsertAll. Game-link chats are set aside and stored one by one through
    /// InsertSingleChat in a coroutine, because their status can change or remove rows.
    /// </summary>
    public void InsertSingleChatList(List<SingleChat> singleChats)
    {
        List<SingleChat> gameLinkChats = new List<SingleChat>();
        int totalChat = singleChats.Count;
        if (totalChat > 0)
        {
            // Builds an IN list of the non-game-link chat IDs with a trailing comma, which is cut
            // off afterwards. IDs 11 and 12 give "WHERE id IN (11,12);". The query is skipped when
            // no such chat exists, since "IN ()" would be left.
            string existingChatQuery = "SELECT id FROM SingleChatsTable WHERE id IN (";
            bool hasAtleastOneChat = false;
            List<long> toBeAvoidedIds = new List<long>();

            for (int k = 0; k < totalChat; k++)
            {
                if (singleChats[k].chatType != (int)ChatType.GameLink)
                {
                    hasAtleastOneChat = true;
                    existingChatQuery += singleChats[k].chatId + ",";
                }
            }
            if (hasAtleastOneChat)
            {
                existingChatQuery = existingChatQuery.Substring(0, existingChatQuery.Length - 1) + ");";
                var messageTableList = connection.Query<SingleChatsTable>(existingChatQuery);

                if (messageTableList != null)
                {
                    foreach (var row in messageTableList)
                    {
                        toBeAvoidedIds.Add(row.id);
                    }
                }
            }
            List<SingleChatsTable> chatGroups = new List<SingleChatsTable>();

            for (int k = 0; k < totalChat; k++)
            {
                if (singleChats[k].chatType == (int)ChatType.GameLink)
                {
                    gameLinkChats.Add(singleChats[k]);
                }
                else if (!toBeAvoidedIds.Contains(singleChats[k].chatId))
                {
                    string str = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(singleChats[k].toJSON ()));
                    // A new ordinary chat counts as unread (0) unless the active controller is
                    // ChatController and its current group is this chat's group, so messages
                    // arriving in the open conversation are stored as read.
                    int hasRead = (singleChats[k].chatType != (int)ChatType.GameLink && (!(BaseController.Instance is ChatController) || ChatController.Instance.CurrentChatGroup == null
                        || ChatController.Instance.CurrentChatGroup.groupId != singleChats[k].groupId)) ? 0 : 1;
                    chatGroups.Add(new SingleChatsTable
                    {
                        id = singleChats[k].chatId,
                        GroupID = singleChats[k].groupId,
                        UpdateTime = singleChats[k].sentTime,
                        ChatType = singleChats[k].chatType,
                        message = str,
                        InstitutionId = GetInstitutionId(singleChats[k].groupId),
                        HasRead = hasRead
                    });
                }
            }

            if (chatGroups.Count > 0)
            {
                connection.InsertAll(chatGroups);
            }

        }
        // Always started, even with no game-link chats, in which case the coroutine ends at once.
        StartCoroutine(InsertSingleChatCoroutine(gameLinkChats));//Insert Game Links in background
    }
    /// <summary>
    /// Yields after the items at indices 0, 20, 40 and so on. With 45 links, the frames store 1,
    /// 20, 20 and then 4 links.
    /// </summary>
    IEnumerator InsertSingleChatCoroutine(List<SingleChat> gameLinkChats)
    {
        int totalGameLink = gameLinkChats.Count;
        for (int i = 0; i < totalGameLink; i++)
        {
            InsertSingleChat(gameLinkChats[i]);
            if(i % 20 == 0)
            {
                yield return null;
            }
        }
    }

    public void InsertSingleChat(SingleChat singleChat)
    {
        if (connection == null)
        {
            return;
        }
        // For a game link, any status at or above Accepted clears the local data keyed by the
        // running board ID. At Completed or above the chat row is deleted, and a link exactly at
        // Completed is also saved as a completed game. Either way nothing is stored in the chat
        // table.
        if (singleChat.chatType == (int)ChatType.GameLink)
        {
            if (singleChat.gameLink != null)
            {
                if (singleChat.gameLink.runningBoardId == 38162)
                {
                    Debug.Log("Printing " + singleChat.toJSON());
                }

                if (singleChat.gameLink.linkStatus >= (int)GameLinkStatus.Accepted)
                {
                    LocalStorageUtils.clearData("" + singleChat.gameLink.runningBoardId);

                    if (singleChat.gameLink.linkStatus >= (int)GameLinkStatus.Completed)
                    {
                        DeleteSingleChat(singleChat);
                        if (singleChat.gameLink.linkStatus == (int)GameLinkStatus.Completed)
                        {
                            InsertCompletedGame(singleChat.gameLink);
                        }
                        return;
                    }
                }
            }
            else
            {
                // A game-link chat without its game link is deleted and not stored.
                DeleteSingleChat(singleChat);
                return;
            }

        }

        try
        {
            string str = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(singleChat.toJSON()));
            // Same read rule as in InsertSingleChatList. Game-link chats are always stored as
            // read, so they never add to GetUnreadChatCount.
            int hasRead = (singleChat.chatType != (int)ChatType.GameLink && (!(BaseController.Instance is ChatController) || ChatController.Instance.CurrentChatGroup == null
                        || ChatController.Instance.CurrentChatGroup.groupId != singleChat.groupId)) ? 0 : 1;
            // InsertOrReplace keyed on chat ID overwrites an earlier copy of the same chat,
            // including its HasRead flag.
            connection.InsertOrReplace(new SingleChatsTable
            {
                id = singleChat.chatId,
                GroupID = singleChat.groupId,
                UpdateTime = singleChat.sentTime,
                ChatType = singleChat.chatType,
                message = str,
                InstitutionId = GetInstitutionId(singleChat.groupId),
                HasRead = hasRead
            });

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            // If the insert throws, the message text and time are rewritten through
            // UpdateSingleChat. A second failure is only logged.
            try
            {
                UpdateSingleChat(singleChat);
            }
            catch (Exception ex2)
            {
                Debug.LogError(ex2.Message);
            }
        }
    }

    /// <summary>
    /// Removes every chat in the group. DeleteChatGroup uses this overload.
    /// </summary>
    public void DeleteSingleChat(long groupId)
    {
        if (connection == null)
        {
            return;
        }
        try
        {
            connection.Execute("DELETE FROM SingleChatsTable WHERE GroupID=" + groupId + ";");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }

    }

    /// <summary>
    /// Removes one chat by its ID, whatever group it belongs to.
    /// </summary>
    public void DeleteSingleChat(SingleChat singleChat)
    {
        if (connection == null)
        {
            return;
        }
        try
        {
            connection.Execute("DELETE FROM SingleChatsTable WHERE id=" + singleChat.chatId + ";");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Changes only the message and UpdateTime, and only when both the chat ID and group ID match.
    /// HasRead and InstitutionId stay as they were.
    /// </summary>
    public void UpdateSingleChat(SingleChat singleChat)
    {
        if (connection == null)
        {
            return;
        }
        string str = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(singleChat.toJSON()));
        // The Base64 text goes inside single quotes. The Base64 alphabet has no quote characters,
        // so the literal stays intact.
        connection.Execute("UPDATE SingleChatsTable SET message='" + str + "' , UpdateTime=" + singleChat.sentTime + " WHERE id=" + singleChat.chatId + " AND GroupID=" + singleChat.groupId + ";");
    }

    /// <summary>
    /// Joins the IDs with commas, so chats 5 and 9 give "WHERE id IN (5,9)". An empty list runs no
    /// statement.
    /// </summary>
    private void UpdateSingleChatInstitutionID(List<SingleChat> singleChatList, int institutionID)
    {
        if (connection == null)
        {
            return;
        }
        string singleChatIDlist = "";
        var total = singleChatList.Count;
        if (total > 0)
        {
            singleChatIDlist += singleChatList[0].chatId + "";
            for (int i = 1; i < total; i++)
            {
                singleChatIDlist += "," + singleChatList[i].chatId;
            }
            connection.Execute("UPDATE SingleChatsTable SET InstitutionId=" + institutionID + " WHERE id IN (" + singleChatIDlist + ");");
        }
    }


    public void MarkSingleChatAsRead(long groupId)
    {
        if (connection == null)
        {
            return;
        }
        // Marks every unread chat of the group as read in one statement. GetUnreadChatCount then
        // no longer counts them.
        connection.Execute("UPDATE SingleChatsTable SET HasRead=1 WHERE HasRead=0 AND GroupID=" + groupId + ";");
    }

    public int GetUnreadChatCount(long groupId)
    {
        if (connection == null)
        {
            return 0;
        }

        // Counts unread chats of the current institution and institution 0. A groupId above 0
        // narrows the count to that group, and 0 or less counts all groups.
        string query = "SELECT HasRead FROM SingleChatsTable WHERE HasRead=0  AND InstitutionId IN ("
            + GlobalData.Instance.CurrentInstitutionID + ", " + 0 + ")";
        if (groupId > 0)
        {
            query += " AND GroupID=" + groupId;
        }
        query += ";";
        var messageTableList = connection.Query<SingleChatsTable>(query);
        // Rows are loaded and counted in memory. The result is capped, so 1200 unread chats report
        // 999.
        int totalCount = messageTableList.Count();
        if (totalCount > 999)
        {
            totalCount = 999;
        }
        return totalCount;
    }


    public List<SingleChat> GetLatestSingleChatList()
    {
        List<SingleChat> chatGroupList = new List<SingleChat>();
        if (connection == null)
        {
            return chatGroupList;
        }
        // Gives one row per group, newest group first. In SQLite, a query with a single MAX()
        // takes the other selected columns, here message, from the row that holds the maximum, so
        // each group yields its latest chat. This list has no institution filter.
        string query = " SELECT message, MAX(UpdateTime) AS UpdateTime FROM "
            + " ( SELECT * FROM SingleChatsTable ORDER BY UpdateTime ) as new_Table GROUP BY GroupID ORDER BY UpdateTime DESC ;";

        var messageTableList = connection.Query<SingleChatsTable>(query);

        try
        {
            foreach (var row in messageTableList)
            {
                string str = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message));
                chatGroupList.Add(SocketMessageParser.GetMessage<SingleChat>(str));
            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return chatGroupList;
    }



    public List<SingleChat> GetSingleChatList(long groupId, int rowFrom, int numberOfRows)
    {
        List<SingleChat> chatGroupList = new List<SingleChat>();
        if (connection == null)
        {
            return chatGroupList;
        }
        // Reads newest first so LIMIT takes the most recent rows. With rowFrom 20 and numberOfRows
        // 10, the 21st to 30th newest chats are read. A numberOfRows of 0 or less reads every row
        // and ignores rowFrom.
        string query = "SELECT message FROM SingleChatsTable WHERE GroupID=" + groupId + " ORDER BY UpdateTime DESC ";
        if (numberOfRows > 0)
        {
            if (rowFrom > 0)
            {
                query += " LIMIT " + rowFrom + "," + numberOfRows;
            }
            else
            {
                query += " LIMIT " + numberOfRows;
            }
        }
        query += ";";


        var singleChatTableList = connection.Query<SingleChatsTable>(query);

        try
        {
            foreach (var row in singleChatTableList)
            {
                SingleChat chatMessage = SocketMessageParser.GetMessage<SingleChat>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message)));
                // Keeps ordinary chats and game links still below Accepted, and drops game-link
                // chats with no game link. A page can therefore hold fewer than numberOfRows
                // chats.
                if (chatMessage.chatType != (int)ChatType.GameLink || (chatMessage.gameLink != null && chatMessage.gameLink.linkStatus < (int)GameLinkStatus.Accepted))
                {

                    // Inserting at index 0 reverses the newest-first rows, so the list comes back
                    // oldest first.
                    chatGroupList.Insert(0, chatMessage);
                }
            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return chatGroupList;
    }

    public List<SingleChat> GetGameLinkSingleChat(long gameLinkId)
    {
        List<SingleChat> chatGroupList = new List<SingleChat>();
        if (connection == null)
        {
            return chatGroupList;
        }
        // Scans game-link chats of every institution, since the link ID is only inside the decoded
        // message.
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType=" + (int)ChatType.GameLink + ";";

        var singleChatTableList = connection.Query<SingleChatsTable>(query);

        try
        {
            foreach (var row in singleChatTableList)
            {
                SingleChat chatMessage = SocketMessageParser.GetMessage<SingleChat>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message)));
                if (chatMessage.gameLink == null)
                {
                    // Game-link chats with no game link are deleted while being read, so this
                    // reader also trims the table.
                    DeleteSingleChat(chatMessage);
                }
                else if (chatMessage.gameLink.gameLinkId == gameLinkId)
                {
                    chatGroupList.Add(chatMessage);
                }

            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
        }
        return chatGroupList;
    }

    public List<BaseGameLink> GetRunningWars()
    {

        List<BaseGameLink> chatGroupList = new List<BaseGameLink>();
        if (connection == null)
        {
            return chatGroupList;
        }
        // Reads game-link chats of the current institution or institution 0 and returns links
        // whose status equals Accepted, deleting any chat that has no link.
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType=" + (int)ChatType.GameLink + " AND InstitutionId IN ("
            + GlobalData.Instance.CurrentInstitutionID + "," + 0 + ");";

        var singleChatTableList = connection.Query<SingleChatsTable>(query);

        try
        {
            foreach (var row in singleChatTableList)
            {
                SingleChat chatMessage = SocketMessageParser.GetMessage<SingleChat>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message)));
                if (chatMessage.gameLink == null)
                {
                    DeleteSingleChat(chatMessage);
                }
                else if (chatMessage.gameLink.linkStatus == (int)GameLinkStatus.Accepted)
                {
                    chatGroupList.Add(chatMessage.gameLink);
                }

            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
        }
        return chatGroupList;
    }

    public List<BaseGameLink> GetGameRequests()
    {

        List<BaseGameLink> chatGroupList = new List<BaseGameLink>();
        if (connection == null)
        {
            return chatGroupList;
        }
        // Same scan as GetRunningWars, but it keeps links whose status is below Accepted, which
        // are the pending requests.
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType=" + (int)ChatType.GameLink + " AND InstitutionId IN ("
            + GlobalData.Instance.CurrentInstitutionID + "," + 0 + ");";

        var singleChatTableList = connection.Query<SingleChatsTable>(query);

        try
        {
            foreach (var row in singleChatTableList)
            {
                SingleChat chatMessage = SocketMessageParser.GetMessage<SingleChat>(System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message)));
                if (chatMessage.gameLink == null)
                {
                    DeleteSingleChat(chatMessage);
                }
                else if (chatMessage.gameLink.linkStatus < (int)GameLinkStatus.Accepted)
                {
                    chatGroupList.Add(chatMessage.gameLink);
                }

            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message + "\n" + ex.StackTrace);
        }
        return chatGroupList;
    }

    /// <summary>
    /// Counts a request when its status is below HasPartner. At exactly HasPartner it counts only
    /// when the local player is on neither team, so requests the player has already joined are left
    /// out.
    /// </summary>
    public int GetGameRequestCount()
    {
        var gameRequests = GetGameRequests();
        int totalRequest = 0;
        for (int i = 0, total = gameRequests.Count; i < total; i++)
        {
            if (gameRequests[i].linkStatus < (int)GameLinkStatus.HasPartner)
            {
                totalRequest++;
            }
            else if (gameRequests[i].linkStatus == (int)GameLinkStatus.HasPartner)
            {
                bool fromMe = false;
                for (int j = 0; j < gameRequests[i].teamAPlayers.Count; j++)
                {
                    if (gameRequests[i].teamAPlayers[j].playerId == PlayerInfo.Instance.playerId)
                    {
                        fromMe = true;
                        break;
                    }
                }
                if (!fromMe)
                {
                    for (int j = 0; j < gameRequests[i].teamBPlayers.Count; j++)
                    {
                        if (gameRequests[i].teamBPlayers[j].playerId == PlayerInfo.Instance.playerId)
                        {
                            fromMe = true;
                            break;
                        }
                    }
                }
                if (!fromMe)
                {
                    totalRequest++;
                }
            }
        }

        return totalRequest;
    }



    /// <summary>
    /// Last Chat updateTime
    /// </summary>
    /// <returns></returns>
    public long GetLatestSingleChatTime()
    {
        if (connection == null)
        {
            return 0;
        }
        var descQuery = "SELECT UpdateTime FROM SingleChatsTable WHERE InstitutionId="
            + GlobalData.Instance.CurrentInstitutionID + " ORDER BY UpdateTime DESC LIMIT 1;";
        var messageTableList = connection.Query<SingleChatsTable>(descQuery);

        try
        {
            foreach (var row in messageTableList)
            {
                return row.UpdateTime;
            }

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return 0;
    }

    /// <summary>
    /// Counts the rows whose id equals the key. This is the only check InsertChatGroup uses to
    /// choose between Update and Insert.
    /// </summary>
    public bool HasPrimaryKey<T>(long key) where T : TableClass, new()
    {
        int rowCount = connection.Table<T>().Where(x => x.id == key).Count();
        return rowCount > 0;
    }

    /// <summary>
    /// Returns the cached value when present. Otherwise it reads the group row and caches what it
    /// finds. Returns -1 when the group is unknown or no connection is open, and that result is not
    /// cached, so later calls try again.
    /// </summary>
    public int GetInstitutionId(long groupID)
    {
        if (groupVsInstitutionID.ContainsKey(groupID))
        {
            return groupVsInstitutionID[groupID];
        }
        if (connection != null)
        {
            var messageTableList = connection.Table<ChatGroupsTable>().Where(x => x.id == groupID);

            try
            {
                foreach (var chatGroup in messageTableList)
                {
                    int institutionID = chatGroup.InstitutionId;
                    groupVsInstitutionID.Add(groupID, institutionID);
                    return institutionID;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return -1;
    }

    /// <summary>
    /// Inserts completed Puzzles
    /// </summary>
    /// <param name="completedPuzzleList"></param>
    public void InsertCompletedPuzzleList(List<PuzzleLink> completedPuzzleList)
    {

        // Stores only puzzles whose status equals Completed. InsertAll is a plain insert rather
        // than insert-or-replace, and any exception is logged and ends the method. A null list
        // throws on Count.
        int total = completedPuzzleList.Count;
        if (connection == null || total <= 0)
        {
            return;
        }
        try
        {
            List<CompletedPuzzlesTable> puzzles = new List<CompletedPuzzlesTable>();
            bool toBeInserted = false;
            for (int i = 0; i < total; i++)
            {
                if (completedPuzzleList[i].status == (int)PuzzleStatus.Completed)
                {
                    toBeInserted = true;
                    string str = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(completedPuzzleList[i].toJSON()));
                    puzzles.Add(new CompletedPuzzlesTable
                    {
                        id = completedPuzzleList[i].puzzle.puzzleId,
                        message = str
                    });
                }
            }
            if (toBeInserted)
            {
                connection.InsertAll(puzzles);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Stores one puzzle per frame through InsertCompletedPuzzle.
    /// </summary>
    IEnumerator InsertCompletedPuzzleCoroutine(List<PuzzleLink> completedPuzzleList)
    {
        int totalPuzzles = completedPuzzleList.Count;
        for (int i = 0; i < totalPuzzles; i++)
        {
            InsertCompletedPuzzle(completedPuzzleList[i]);
            yield return null;
        }
    }


    public void InsertCompletedPuzzle(PuzzleLink completedPuzzle)
    {
        // Unlike the list version, accepts any status at or above Completed.
        if (connection == null || completedPuzzle.status < (int)PuzzleStatus.Completed)
        {
            return;
        }
        try
        {
            string comletedPuzzleJSON = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(completedPuzzle.toJSON()));
            // Builds a plain INSERT with the Base64 text in double quotes, which Base64 never
            // contains. A failed insert, for example for an existing puzzle ID, is logged.
            connection.Execute("INSERT INTO CompletedPuzzlesTable(id,message) VALUES (" + completedPuzzle.puzzle.puzzleId + ",\"" + comletedPuzzleJSON + "\");");
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }
    /// <summary>
    /// Get list of puzzle user has completed
    /// </summary>
    /// <returns></returns>
    public List<PuzzleLink> GetCompletedPuzzles()
    {
        // Returns the 30 rows with the highest puzzle IDs in descending ID order, without
        // reversing them, unlike GetCompletedGames.
        List<PuzzleLink> completedPuzzleList = new List<PuzzleLink>();
        if (connection == null)
        {
            return completedPuzzleList;
        }
        string query = "SELECT message FROM CompletedPuzzlesTable ORDER BY id DESC LIMIT 30;";

        var completedPuzzlesTableList = connection.Query<CompletedPuzzlesTable>(query);
        try
        {
            foreach (var row in completedPuzzlesTableList)
            {
                string decodedPuzzle = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message));
                completedPuzzleList.Add(SocketMessageParser.GetMessage<PuzzleLink>(decodedPuzzle));
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return completedPuzzleList;
    }

    /// <summary>
    /// Gets latest completed puzzle id
    /// </summary>
    /// <returns></returns>
    public long GetLatestCompletedPuzzleID()
    {
        // Returns the largest stored puzzle ID, which is ordered by ID rather than by completion
        // time, or 0 when the table is empty or no connection is open.
        if (connection == null)
        {
            return 0;
        }
        var descQuery = "SELECT id FROM CompletedPuzzlesTable ORDER BY id DESC LIMIT 1;";
        var messageTableList = connection.Query<CompletedPuzzlesTable>(descQuery);

        try
        {
            foreach (var row in messageTableList)
            {
                return row.id;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return 0;
    }

    /// <summary>
    /// Add list of coaching in db
    /// </summary>
    /// <param name="completedCoachingList"></param>
    public void InserCompletedCoachingList(List<OnlineScheduleListItem> completedCoachingList)
    {
        // Returns at once for a closed connection or an empty list, and a null list throws.
        // Otherwise the rows are written across frames by the coroutine.
        if (connection == null || completedCoachingList.Count == 0)
        {
            return;
        }
        StartCoroutine(insertCompletedCoachingCoroutine(completedCoachingList));
    }

    /// <summary>
    /// Only items with status COMPLETED are stored, one per frame, and other items are passed over
    /// without yielding. InsertOrReplace keyed on coachingID overwrites an earlier copy of the same
    /// session.
    /// </summary>
    IEnumerator insertCompletedCoachingCoroutine(List<OnlineScheduleListItem> completedCoachingList)
    {
        foreach (OnlineScheduleListItem item in completedCoachingList)
        {
            if (item.status == (int)OnlineSheduleStatus.COMPLETED)
            {
                try
                {
                    CompletedCoachingTable row = new CompletedCoachingTable
                    {
                        id = item.coachingID,
                        message = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(item.toJSON())),
                        completedTime = item.timeInMilli
                    };
                    connection.InsertOrReplace(row);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }

                yield return null;
            }
        }

    }

    /// <summary>
    /// Returns the 30 sessions with the highest coaching IDs, newest ID first. Base64 or JSON
    /// errors are logged and keep the items already parsed.
    /// </summary>
    public List<OnlineScheduleListItem> GetCompletedCoachingItemList()
    {
        List<OnlineScheduleListItem> completedCoachingList = new List<OnlineScheduleListItem>();
        if (connection != null)
        {
            string query = "SELECT message FROM CompletedCoachingTable ORDER BY id DESC LIMIT 30;";
            var coachingTableList = connection.Query<CompletedCoachingTable>(query);
            try
            {
                foreach (var row in coachingTableList)
                {
                    string decodedPuzzle = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(row.message));
                    completedCoachingList.Add(SocketMessageParser.GetMessage<OnlineScheduleListItem>(decodedPuzzle));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return completedCoachingList;
    }
    /// <summary>
    /// Gets latest completed coaching time
    /// </summary>
    /// <returns></returns>
    public long GetLatestCompletedOnlineCoachingTime()
    {
        // Returns the largest stored completedTime, or 0 when the table is empty or no connection
        // is open.
        if (connection == null)
        {
            return 0;
        }
        var descQuery = "SELECT completedTime FROM CompletedCoachingTable ORDER BY completedTime DESC LIMIT 1;";
        var messageTableList = connection.Query<CompletedCoachingTable>(descQuery);

        try
        {
            foreach (var row in messageTableList)
            {
                return row.completedTime;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return 0;
    }
}
