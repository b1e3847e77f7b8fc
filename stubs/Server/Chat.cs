// Stand-in for the chess academy game server: the chat requests (messages, 1:1 chats, groups and their members), relayed to the members online
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int SendChat = 1200002;
        public const int AddUserToGroup = 1200012;
        public const int MakeUserAdmin = 1200013;
        public const int RemoveUserAdmin = 1200014;
        public const int ExitGroup = 1200015;
        public const int RemoveUserFromGroup = 1200016;
        public const int InitiateSingleChat = 1200017;
        public const int CreateGroup = 1200018;
        public const int DissolveChatGroupReq = 1200023;
        public const int DissolveChatGroupRes = 1200024;
    }

    // The app's MessageDataConstants.SingleChatType
    public enum ChatType
    {
        SimpleChat = 1,
        GroupCreated,
        UserAdd,
        UserLeft,
        UserRemove
    }

    public partial class Group
    {
        public bool isSingleUser;
    }

    public partial class GameServer
    {
        // A member's group from the request, or null (with a line on the console) when the player is not in it
        private Group memberGroup(Connection connection, Account account, JObject message, bool asAdmin)
        {
            long groupId = (long?)message["groupId"] ?? 0;
            Group group = state.Groups.FirstOrDefault(g => g.groupId == groupId && g.members.Contains(account.playerId));
            if (group == null || (asAdmin && !group.admins.Contains(account.playerId)))
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " may not do that in chat group " + groupId);
                return null;
            }
            return group;
        }

        private void sendChatGroup(Group group, IEnumerable<long> playerIds)
        {
            foreach (Connection other in playerIds.SelectMany(connectionsOf))
            {
                JObject chatGroup = Messages.ChatGroup(state, group);
                chatGroup["playerId"] = other.Account.playerId;
                chatGroup["sessionId"] = other.SessionId;
                other.Send(chatGroup);
            }
        }

        // Stores a chat line of the group and sends it to every member online
        private void addChat(Group group, Account owner, ChatType type, string text)
        {
            Chat chat = new Chat
            {
                chatId = state.Chats.Count == 0 ? 1 : state.Chats.Max(c => c.chatId) + 1,
                groupId = group.groupId,
                ownerId = owner.playerId,
                chatType = (int)type,
                message = text,
                sentTime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), state.Chats.Select(c => c.sentTime + 1).DefaultIfEmpty(0).Max())
            };
            state.Chats.Add(chat);
            foreach (Connection other in group.members.SelectMany(connectionsOf))
            {
                JObject singleChat = Messages.SingleChat(state, chat);
                singleChat["playerId"] = other.Account.playerId;
                singleChat["sessionId"] = other.SessionId;
                other.Send(singleChat);
            }
        }

        [Handles(Ids.SendChat)]
        private void onSendChat(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, false);
            string text = (string)message["message"] ?? "";
            if (group != null && text.Length > 0)
            {
                addChat(group, account, ChatType.SimpleChat, text);
            }
        }

        [Handles(Ids.InitiateSingleChat)]
        private void onInitiateSingleChat(Connection connection, Account account, JObject message)
        {
            Account recipient = state.FindAccount((long?)message["recepientId"] ?? 0);
            if (recipient == null || recipient == account)
            {
                Console.WriteLine("#" + connection.Number + " no player " + message["recepientId"] + " to chat with");
                return;
            }
            Group group = state.Groups.FirstOrDefault(g => g.isSingleUser && g.members.Contains(account.playerId) && g.members.Contains(recipient.playerId));
            if (group == null)
            {
                group = newGroup((int?)message["institutionId"] ?? 0, account.name + ", " + recipient.name);
                group.isSingleUser = true;
                group.members.Add(account.playerId);
                group.members.Add(recipient.playerId);
            }
            sendChatGroup(group, group.members);
        }

        private Group newGroup(int institutionId, string name)
        {
            Group group = new Group
            {
                groupId = state.Groups.Count == 0 ? 1 : state.Groups.Max(g => g.groupId) + 1,
                institutionId = institutionId,
                groupName = name,
                groupImage = ""
            };
            state.Groups.Add(group);
            return group;
        }

        [Handles(Ids.CreateGroup)]
        private void onCreateGroup(Connection connection, Account account, JObject message)
        {
            int institutionId = (int?)message["institutionId"] ?? 0;
            string name = ((string)message["groupName"] ?? "").Trim();
            if (name.Length == 0 || (institutionId > 0 && !account.institutionIdList.Contains(institutionId)))
            {
                Console.WriteLine("#" + connection.Number + " no chat group '" + name + "' in institution " + institutionId + " for player " + account.playerId);
                return;
            }
            Group group = newGroup(institutionId, name);
            group.groupImage = (string)message["groupImage"] ?? "";
            group.members.Add(account.playerId);
            group.admins.Add(account.playerId);
            sendChatGroup(group, group.members);
            addChat(group, account, ChatType.GroupCreated, account.name + " created the group '" + name + "'");
        }

        [Handles(Ids.AddUserToGroup)]
        private void onAddUserToGroup(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, true);
            Account user = state.FindAccount((long?)message["userId"] ?? 0);
            if (group == null || group.isSingleUser || user == null || group.members.Contains(user.playerId))
            {
                return;
            }
            group.members.Add(user.playerId);
            sendChatGroup(group, group.members);
            addChat(group, account, ChatType.UserAdd, account.name + " added " + user.name);
        }

        [Handles(Ids.RemoveUserFromGroup)]
        private void onRemoveUserFromGroup(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, true);
            Account user = state.FindAccount((long?)message["userId"] ?? 0);
            if (group != null && user != null && user != account && group.members.Contains(user.playerId))
            {
                takeOut(group, user, ChatType.UserRemove, account.name + " removed " + user.name, account);
            }
        }

        [Handles(Ids.ExitGroup)]
        private void onExitGroup(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, false);
            if (group != null)
            {
                takeOut(group, account, ChatType.UserLeft, account.name + " left", account);
            }
        }

        // The group without the player, to its members and to the player taken out
        private void takeOut(Group group, Account user, ChatType type, string text, Account owner)
        {
            group.members.Remove(user.playerId);
            group.admins.Remove(user.playerId);
            sendChatGroup(group, group.members.Append(user.playerId));
            addChat(group, owner, type, text);
        }

        [Handles(Ids.MakeUserAdmin)]
        [Handles(Ids.RemoveUserAdmin)]
        private void onUserAdmin(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, true);
            long userId = (long?)message["userId"] ?? 0;
            if (group == null || !group.members.Contains(userId))
            {
                return;
            }
            group.admins.Remove(userId);
            if ((int)message["messageId"] == Ids.MakeUserAdmin)
            {
                group.admins.Add(userId);
            }
            sendChatGroup(group, group.members);
        }

        [Handles(Ids.DissolveChatGroupReq)]
        private void onDissolveChatGroup(Connection connection, Account account, JObject message)
        {
            Group group = memberGroup(connection, account, message, true);
            if (group == null)
            {
                return;
            }
            state.Groups.Remove(group);
            state.Chats.RemoveAll(c => c.groupId == group.groupId);
            foreach (Connection other in group.members.SelectMany(connectionsOf))
            {
                JObject dissolved = frame(other, Ids.DissolveChatGroupRes);
                dissolved["groupId"] = group.groupId;
                other.Send(dissolved);
            }
        }
    }
}
