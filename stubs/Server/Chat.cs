// Stand-in for the chess academy game server: the chat requests (messages, 1:1 chats, groups and their members), relayed to the members online
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int InitiateSingleChat = 1200017;
    }

    public partial class Group
    {
        public bool isSingleUser;
    }

    public partial class GameServer
    {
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
    }
}
