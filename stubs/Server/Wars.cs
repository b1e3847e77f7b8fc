// Stand-in for the chess academy game server: wars (game templates, game links broadcast to chat groups, joins, cancels, withdrawals, my wars, completed games)
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int AllInstitutionRequest = 1100049;
        public const int AllInstitutionResponse = 1100050;
        public const int BroadCastNewGameRequest = 1200019;
        public const int MyWarsRequest = 1500001;
        public const int MyWarsResponse = 1500002;
        public const int GameLink = 1500003;
        public const int GameTemplate = 1500004;
        public const int NewGameCreationRequest = 1500005;
        public const int NewGameCreationResponse = 1500006;
        public const int AcceptGame = 1500007;
        public const int AcceptGameResponse = 1500008;
        public const int PlayerGameLobby = 1500009;
        public const int CancelNewGameRequest = 1500010;
        public const int CancelNewGameResponse = 1500011;
        public const int WithdrawGameJoinRequest = 1500012;
        public const int WithdrawGameJoinResponse = 1500013;
        public const int CompletedGameInfoRequest = 1500014;
        public const int CompletedGameInfoResponse = 1500015;
    }

    // The app's MessageDataConstants.GameLinkStatus, and the two ends a link has after it (above 5 the app calls it expired)
    public enum LinkStatus
    {
        Open = 1,
        Registering,
        RegClosed,
        GameStarted,
        Completed,
        Cancelled,
        Expired
    }

    // A war: a game link sent to chat groups, joined by their members till both teams are full
    public class War
    {
        public long gameLinkId;
        public long ownerId;
        public JObject creation; // the NewGameCreationRequest: gameTemplate, institutionId, isRated, colorPreference, initialFen
        public List<long> groupIds = new List<long>();
        public List<long> teamA = new List<long>();
        public List<long> teamB = new List<long>();
        public LinkStatus linkStatus = LinkStatus.Open;
        public long expiryTime;
        public long runningBoardId;
        public int winTeam;
        public int winType;
        public long completedTime;

        public JObject Template { get { return (JObject)creation["gameTemplate"]; } }
        public int GameType { get { return (int?)Template["gameType"] ?? 1; } }
        public int ComputerLevel { get { return (int?)Template["computerLevel"] ?? 0; } }
    }

    public partial class State
    {
        public readonly List<JObject> GameTemplates = new List<JObject>();
        public readonly List<War> Wars = new List<War>();
        // The chat line that carries each war's link to a group: chatId -> gameLinkId
        public readonly Dictionary<long, long> LinkChats = new Dictionary<long, long>();

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

        public JObject GameLinkOf(Chat chat)
        {
            return LinkChats.TryGetValue(chat.chatId, out long gameLinkId) ? Messages.GameLink(this, FindWar(gameLinkId)) : null;
        }

        // A war whose expiry time passed while it was open ends as expired (the stand-in looks when the war is next asked about)
        public War FindWar(long gameLinkId)
        {
            War war = Wars.FirstOrDefault(w => w.gameLinkId == gameLinkId);
            if (war != null && war.linkStatus < LinkStatus.RegClosed && war.expiryTime < Now)
            {
                war.linkStatus = LinkStatus.Expired;
            }
            return war;
        }
    }

    public static partial class Messages
    {
        public static JObject GameLink(State state, War war)
        {
            JObject link = Nested(Ids.GameLink, -1);
            link["gameLinkId"] = war.gameLinkId;
            link["description"] = "";
            link["teamAPlayers"] = new JArray(war.teamA.Select(state.FindAccount).Select(PlayerGameLobby));
            link["teamBPlayers"] = new JArray(war.teamB.Select(state.FindAccount).Select(PlayerGameLobby));
            link["currentFen"] = war.creation["initialFen"] ?? "";
            link["linkStatus"] = (int)war.linkStatus;
            link["joinStatus"] = 0;
            link["gameTemplate"] = war.Template;
            link["institutionId"] = war.creation["institutionId"] ?? 0;
            link["isRated"] = war.creation["isRated"] ?? false;
            link["expiryTime"] = war.expiryTime;
            link["runningBoardId"] = war.runningBoardId;
            link["winTeam"] = war.winTeam;
            link["winType"] = war.winType;
            link["completedTime"] = war.completedTime;
            link["selectedGroupList"] = new JArray(war.groupIds);
            link["selectedGroupNames"] = new JArray(war.groupIds.Select(id => state.Groups.FirstOrDefault(g => g.groupId == id)?.groupName ?? ""));
            link["computerLevel"] = war.ComputerLevel;
            return link;
        }

        public static JObject PlayerGameLobby(Account account)
        {
            return BasePlayer(Nested(Ids.PlayerGameLobby, account.playerId), account);
        }
    }

    public partial class GameServer
    {
        // How long a war waits for its opponents: the seed's warExpiryMinutes
        private long warExpiry { get { return (long)(((double?)state.Seed["warExpiryMinutes"] ?? 15) * 60 * 1000); } }

        [Handles(Ids.NewGameCreationRequest)]
        private void onNewGameCreation(Connection connection, Account account, JObject message)
        {
            JObject template = (JObject)message["gameTemplate"];
            if (template == null)
            {
                Console.WriteLine("#" + connection.Number + " no game template");
                return;
            }
            long templateId = state.GameTemplates.Count + 1;
            template["messageId"] = Ids.GameTemplate;
            message["templateId"] = templateId;
            message["ownerId"] = account.playerId;
            state.GameTemplates.Add(message);

            JObject response = frame(connection, Ids.NewGameCreationResponse);
            response["templateId"] = templateId;
            response["errorMessage"] = "";
            connection.Send(response);
        }

        [Handles(Ids.BroadCastNewGameRequest)]
        private void onBroadCastNewGame(Connection connection, Account account, JObject message)
        {
            long templateId = (long?)message["templateId"] ?? 0;
            JObject creation = state.GameTemplates.FirstOrDefault(t => (long)t["templateId"] == templateId && (long)t["ownerId"] == account.playerId);
            List<long> groupIds = message["groupIds"]?.ToObject<List<long>>() ?? new List<long>();
            List<Group> groups = groupIds.Select(id => state.Groups.FirstOrDefault(g => g.groupId == id && g.members.Contains(account.playerId))).ToList();
            if (creation == null || groups.Contains(null))
            {
                Console.WriteLine("#" + connection.Number + " no template " + templateId + " or group of the player in " + string.Join(",", groupIds));
                return;
            }
            War war = new War
            {
                gameLinkId = state.Wars.Count + 1,
                ownerId = account.playerId,
                creation = creation,
                groupIds = groupIds,
                expiryTime = State.Now + warExpiry
            };
            war.teamA.Add(account.playerId);
            state.Wars.Add(war);

            if (war.ComputerLevel > 0)
            {
                war.linkStatus = LinkStatus.RegClosed;
                startWar(war);
                sendGameLink(war, new[] { account.playerId });
                return;
            }
            foreach (Group group in groups)
            {
                Chat chat = new Chat
                {
                    chatId = state.Chats.Count == 0 ? 1 : state.Chats.Max(c => c.chatId) + 1,
                    groupId = group.groupId,
                    ownerId = account.playerId,
                    chatType = 9, // GameLink
                    message = "",
                    sentTime = Math.Max(State.Now, state.Chats.Select(c => c.sentTime + 1).DefaultIfEmpty(0).Max())
                };
                state.Chats.Add(chat);
                state.LinkChats[chat.chatId] = war.gameLinkId;
            }
            sendGameLink(war, warMembers(war));
        }

        // Everyone the war's link went to: the members of its groups, and the players of a war against the computer
        private IEnumerable<long> warMembers(War war)
        {
            return war.groupIds.SelectMany(id => state.Groups.First(g => g.groupId == id).members).Concat(war.teamA).Concat(war.teamB).Distinct();
        }

        // Sends the war's link as it stands, in each of its chat lines, to the players online among these
        private void sendGameLink(War war, IEnumerable<long> playerIds)
        {
            List<Chat> chats = state.Chats.Where(c => state.LinkChats.TryGetValue(c.chatId, out long id) && id == war.gameLinkId).ToList();
            if (chats.Count == 0)
            {
                // A war against the computer goes to no group: the link comes as a chat line of none
                chats.Add(new Chat { chatId = 0, groupId = 0, ownerId = war.ownerId, chatType = 9, message = "", sentTime = State.Now });
            }
            foreach (Chat chat in chats)
            {
                Group group = state.Groups.FirstOrDefault(g => g.groupId == chat.groupId);
                foreach (Connection other in playerIds.Where(p => group == null || group.members.Contains(p)).SelectMany(connectionsOf))
                {
                    JObject singleChat = Messages.SingleChat(state, chat);
                    singleChat["gameLink"] = Messages.GameLink(state, war);
                    singleChat["playerId"] = other.Account.playerId;
                    singleChat["sessionId"] = other.SessionId;
                    other.Send(singleChat);
                }
            }
        }

        private static int teamSize(int gameType, bool teamA)
        {
            switch (gameType)
            {
                case 2: return teamA ? 1 : 4; // One vs Team
                case 3: return teamA ? 4 : 1; // Team vs One
                case 4: return 4; // Team vs Team
                default: return 1; // One vs One
            }
        }

        // The players who may join a team: my team's group for team A of a team war, the opponents' group (the last) for team B
        private List<long> candidates(War war, bool teamA)
        {
            bool myTeamGroup = war.GameType == 3 || war.GameType == 4;
            if (teamA && !myTeamGroup || war.groupIds.Count == 0)
            {
                return new List<long>();
            }
            long groupId = teamA ? war.groupIds[0] : war.groupIds[war.groupIds.Count - 1];
            return state.Groups.First(g => g.groupId == groupId).members.Where(p => !war.teamA.Contains(p) && !war.teamB.Contains(p)).ToList();
        }

        // A team is full at its size, or when no one else may join it
        private bool isFull(War war, bool teamA)
        {
            List<long> team = teamA ? war.teamA : war.teamB;
            return team.Count >= Math.Min(teamSize(war.GameType, teamA), team.Count + candidates(war, teamA).Count);
        }

        [Handles(Ids.AcceptGame)]
        private void onAcceptGame(Connection connection, Account account, JObject message)
        {
            War war = state.FindWar((long?)message["gameLinkId"] ?? 0);
            if (war == null)
            {
                Console.WriteLine("#" + connection.Number + " no war " + message["gameLinkId"]);
                return;
            }
            bool joinTeamA = (bool?)message["joinTeamA"] ?? false;
            List<long> team = joinTeamA ? war.teamA : war.teamB;
            bool open = war.linkStatus < LinkStatus.RegClosed && !isFull(war, joinTeamA) && candidates(war, joinTeamA).Contains(account.playerId);
            if (open)
            {
                team.Add(account.playerId);
                war.linkStatus = isFull(war, true) && isFull(war, false) ? LinkStatus.RegClosed : LinkStatus.Registering;
            }

            JObject response = frame(connection, Ids.AcceptGameResponse);
            response["gameLinkId"] = war.gameLinkId;
            response["teamAPlayers"] = new JArray(war.teamA.Select(state.FindAccount).Select(Messages.PlayerGameLobby));
            response["teamBPlayers"] = new JArray(war.teamB.Select(state.FindAccount).Select(Messages.PlayerGameLobby));
            response["linkStatus"] = (int)war.linkStatus;
            response["acceptTime"] = State.Now;
            connection.Send(response);
            if (!open)
            {
                return;
            }
            if (war.linkStatus == LinkStatus.RegClosed)
            {
                startWar(war);
            }
            sendGameLink(war, warMembers(war));
        }

        [Handles(Ids.CancelNewGameRequest)]
        private void onCancelNewGame(Connection connection, Account account, JObject message)
        {
            War war = state.FindWar((long?)message["gameLinkId"] ?? 0);
            bool success = war != null && war.ownerId == account.playerId && war.linkStatus < LinkStatus.RegClosed;
            if (success)
            {
                war.linkStatus = LinkStatus.Cancelled;
            }
            JObject response = frame(connection, Ids.CancelNewGameResponse);
            response["gameLinkId"] = message["gameLinkId"] ?? 0;
            response["success"] = success;
            connection.Send(response);
            if (success)
            {
                sendGameLink(war, warMembers(war));
            }
        }

        [Handles(Ids.WithdrawGameJoinRequest)]
        private void onWithdrawGameJoin(Connection connection, Account account, JObject message)
        {
            War war = state.FindWar((long?)message["gameLinkId"] ?? 0);
            bool success = war != null && war.ownerId != account.playerId && war.linkStatus < LinkStatus.RegClosed
                && (war.teamA.Remove(account.playerId) || war.teamB.Remove(account.playerId));
            if (success)
            {
                war.linkStatus = war.teamA.Count + war.teamB.Count > 1 ? LinkStatus.Registering : LinkStatus.Open;
            }
            JObject response = frame(connection, Ids.WithdrawGameJoinResponse);
            response["gameLinkId"] = message["gameLinkId"] ?? 0;
            response["success"] = success;
            connection.Send(response);
            if (success)
            {
                sendGameLink(war, warMembers(war));
            }
        }

        [Handles(Ids.MyWarsRequest)]
        private void onMyWars(Connection connection, Account account, JObject message)
        {
            JObject response = frame(connection, Ids.MyWarsResponse);
            response["warsList"] = new JArray(state.Wars.Where(w => (w.linkStatus == LinkStatus.RegClosed || w.linkStatus == LinkStatus.GameStarted)
                && (w.teamA.Contains(account.playerId) || w.teamB.Contains(account.playerId))).Select(w => Messages.GameLink(state, w)));
            connection.Send(response);
        }

        [Handles(Ids.AllInstitutionRequest)]
        private void onAllInstitution(Connection connection, Account account, JObject message)
        {
            JObject response = frame(connection, Ids.AllInstitutionResponse);
            response["institutionList"] = new JArray(state.Institutions.Select(state.InstitutionMessage));
            connection.Send(response);
        }

        // The war's game: its teams play the template (team A has white unless the owner asked for black)
        private void startWar(War war)
        {
            bool ownerWhite = ((int?)war.creation["colorPreference"] ?? 0) != 2;
            Board board = StartGame(ownerWhite ? war.teamA : war.teamB, ownerWhite ? war.teamB : war.teamA, war.Template,
                (string)war.creation["initialFen"], (bool?)war.creation["isRated"] ?? false, war);
            war.runningBoardId = board.boardId;
        }

        // At the game's end its link goes out completed, with the winning team
        private void endWar(War war, Board board)
        {
            war.linkStatus = LinkStatus.Completed;
            war.winTeam = board.winnerWhite == null ? 0 : (board.winnerWhite.Value == board.white.SequenceEqual(war.teamA)) ? 1 : 2;
            war.winType = board.winType;
            war.completedTime = State.Now;
            sendGameLink(war, warMembers(war));
        }
    }
}
