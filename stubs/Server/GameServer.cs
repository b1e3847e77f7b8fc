// Stand-in for the chess academy game server: the socket side, one JSON message per line, answered from the state
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class Connection
    {
        public readonly int Number;
        public readonly StreamReader Reader;
        private readonly StreamWriter writer;
        public Account Account;
        public string SessionId = "";
        public string DeviceId = "";
        public int AppNo = 1;
        public int InstitutionId; // the academy it logged into

        public Connection(TcpClient client, int number)
        {
            Number = number;
            NetworkStream stream = client.GetStream();
            Reader = new StreamReader(stream, new UTF8Encoding(false));
            writer = new StreamWriter(stream, new UTF8Encoding(false));
        }

        public void Send(JObject message)
        {
            Console.WriteLine("#" + Number + " -> " + message["messageId"]);
            try
            {
                writer.Write(message.ToString(Formatting.None) + "\n");
                writer.Flush();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Console.WriteLine("#" + Number + " send failed: " + e.Message);
            }
        }
    }

    // A request handler of one area of the app, in its own file of this partial class: [Handles(Ids.X)] void on(Connection, Account, JObject)
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class HandlesAttribute : Attribute
    {
        public readonly int MessageId;

        public HandlesAttribute(int messageId)
        {
            MessageId = messageId;
        }
    }

    public partial class GameServer
    {
        private readonly State state;
        private readonly List<Connection> connections = new List<Connection>();
        private readonly Dictionary<int, Action<Connection, Account, JObject>> handlers = new Dictionary<int, Action<Connection, Account, JObject>>();
        private int connectionCount = 0;

        public GameServer(State state)
        {
            this.state = state;
            foreach (MethodInfo method in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                foreach (HandlesAttribute handles in method.GetCustomAttributes<HandlesAttribute>())
                {
                    handlers.Add(handles.MessageId, (Action<Connection, Account, JObject>)method.CreateDelegate(typeof(Action<Connection, Account, JObject>), this));
                }
            }
        }

        // The logged-in connections of a player (one per device)
        private IEnumerable<Connection> connectionsOf(long playerId)
        {
            return connections.Where(c => c.Account != null && c.Account.playerId == playerId).ToList();
        }

        public void Accept(TcpClient client)
        {
            Connection connection;
            lock (state)
            {
                connection = new Connection(client, ++connectionCount);
                connections.Add(connection);
            }
            Console.WriteLine("#" + connection.Number + " connected");
            new Thread(() => read(connection, client)) { IsBackground = true }.Start();
        }

        private void read(Connection connection, TcpClient client)
        {
            try
            {
                string line;
                while ((line = connection.Reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    JObject message;
                    try
                    {
                        message = JObject.Parse(line);
                    }
                    catch (JsonException)
                    {
                        Console.WriteLine("#" + connection.Number + " ignored, not a JSON object: " + line);
                        continue;
                    }
                    lock (state)
                    {
                        try
                        {
                            handle(connection, message);
                        }
                        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException)
                        {
                            Console.WriteLine("#" + connection.Number + " ignored, malformed message: " + e.Message);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (state)
            {
                connections.Remove(connection);
                Console.WriteLine("#" + connection.Number + " disconnected");
                if (connection.Account != null && !connections.Any(c => c.Account == connection.Account))
                {
                    sendOnlineStatus(connection.Account, false);
                }
            }
            client.Close();
        }

        // A reply frame: the BaseMessage fields, with the logged-in player's id
        private JObject frame(Connection connection, int messageId)
        {
            return new JObject
            {
                ["messageId"] = messageId,
                ["playerId"] = connection.Account?.playerId ?? -1,
                ["appNo"] = connection.AppNo,
                ["sessionId"] = connection.SessionId
            };
        }

        private void handle(Connection connection, JObject message)
        {
            int messageId = (int?)message["messageId"] ?? 0;
            connection.AppNo = (int?)message["appNo"] ?? 1;
            Console.WriteLine("#" + connection.Number + " <- " + messageId);

            switch (messageId)
            {
                case Ids.LoginRequest:
                    onLoginRequest(connection, message);
                    return;
                case Ids.SocialLogin:
                    onSocialLogin(connection, message);
                    return;
                case Ids.SocialRegistrationConfirmResponse:
                    onSocialRegistration(connection, (JObject)message["loginData"]);
                    return;
                case Ids.Heartbeat:
                    JObject heartbeat = frame(connection, Ids.Heartbeat);
                    heartbeat["pingId"] = message["pingId"] ?? 0;
                    connection.Send(heartbeat);
                    return;
            }

            Account account = connection.Account;
            if (account == null)
            {
                Console.WriteLine("#" + connection.Number + " ignored " + messageId + ": not logged in");
                return;
            }

            switch (messageId)
            {
                case Ids.ValidateSession:
                    JObject session = frame(connection, Ids.ValidateSession);
                    string deviceId = (string)message["deviceId"];
                    session["deviceId"] = string.IsNullOrEmpty(deviceId) ? connection.DeviceId : deviceId;
                    connection.Send(session);
                    break;
                case Ids.AcceptedTermsAndConditions:
                    account.acceptedTermsConds = true;
                    break;
                case Ids.UpdatePasswordRequest:
                    onUpdatePassword(connection, account, message);
                    break;
                case Ids.AvailableGameTypesRequest:
                    JObject gameTypes = frame(connection, Ids.AvailableGameTypesResponse);
                    gameTypes["currentVersion"] = state.ABFeatures["availableGameTypeVersion"];
                    gameTypes.Merge(state.AvailableGameTypes);
                    connection.Send(gameTypes);
                    break;
                case Ids.MyInstitutionsRequest:
                    JObject institutions = frame(connection, Ids.MyInstitutionsResponse);
                    institutions["institutionList"] = new JArray(account.institutionIdList.Select(state.FindInstitution).Where(i => i != null).Select(state.InstitutionMessage));
                    connection.Send(institutions);
                    break;
                case Ids.StateListRequest:
                    JObject stateList = frame(connection, Ids.StateListResponse);
                    stateList["countryID"] = message["countryID"];
                    stateList["stateDetailsList"] = state.States[(string)message["countryID"] ?? ""] ?? new JArray();
                    connection.Send(stateList);
                    break;
                case Ids.ProfileInfoRequest:
                    onProfileInfo(connection, account, message);
                    break;
                case Ids.SeasonEndRequest:
                    JObject seasonEnd = frame(connection, Ids.SeasonEndResponse);
                    seasonEnd["seasonId"] = message["seasonId"] ?? 0;
                    seasonEnd["playerList"] = new JArray(state.Accounts.Where(a => a == account || state.ShareInstitution(a, account))
                        .OrderByDescending(a => a.ratings.FirstOrDefault()).Select(Messages.LobbyPlayer));
                    connection.Send(seasonEnd);
                    break;
                case Ids.RequestChatGroup:
                    long groupId = (long?)message["groupId"] ?? 0;
                    Group group = state.Groups.FirstOrDefault(g => g.groupId == groupId && g.members.Contains(account.playerId));
                    if (group == null)
                    {
                        Console.WriteLine("#" + connection.Number + " no chat group " + groupId + " for player " + account.playerId);
                        break;
                    }
                    JObject chatGroup = Messages.ChatGroup(state, group);
                    chatGroup["playerId"] = account.playerId;
                    chatGroup["sessionId"] = connection.SessionId;
                    connection.Send(chatGroup);
                    break;
                case Ids.GetAllMyAcademyGroups:
                    int institutionId = (int?)message["institutionId"] ?? 0;
                    JObject groups = frame(connection, Ids.GotAllMyAcademyGroups);
                    groups["institutionId"] = institutionId;
                    groups["chatGroupList"] = new JArray(state.Groups.Where(g => g.institutionId == institutionId && g.members.Contains(account.playerId))
                        .Select(g => Messages.ChatGroup(state, g)));
                    connection.Send(groups);
                    break;
                case Ids.RequestChats:
                    long latestReceivedTime = (long?)message["latestReceivedTime"] ?? 0;
                    JObject chats = frame(connection, Ids.ChatList);
                    chats["chatList"] = new JArray(state.Chats
                        .Where(c => c.sentTime > latestReceivedTime && state.Groups.Any(g => g.groupId == c.groupId && g.members.Contains(account.playerId)))
                        .OrderBy(c => c.sentTime).Select(c => Messages.SingleChat(state, c)));
                    connection.Send(chats);
                    break;
                case Ids.GetCourseScoreCalculation:
                    JObject score = frame(connection, Ids.CourseScoreCalculation);
                    score.Merge(state.CourseScoreCalculation);
                    connection.Send(score);
                    break;
                default:
                    if (handlers.TryGetValue(messageId, out Action<Connection, Account, JObject> handler))
                    {
                        handler(connection, account, message);
                        break;
                    }
                    Console.WriteLine("#" + connection.Number + " ignored unknown message id " + messageId);
                    break;
            }
        }

        private void sendLoginStatus(Connection connection, LoginStatus status)
        {
            JObject response = frame(connection, Ids.LoginResponse);
            response["status"] = (int)status;
            connection.Send(response);
        }

        private void onLoginRequest(Connection connection, JObject request)
        {
            string email = State.CleanLoginId((string)request["email"]);
            string mobile = State.CleanLoginId((string)request["mobile"]);
            string password = (string)request["password"] ?? "";
            Account account = state.FindByLoginId(email, mobile);

            if (!((bool?)request["isLogin"] ?? true))
            {
                if (account != null)
                {
                    sendLoginStatus(connection, LoginStatus.LoginIdAlreadyExists);
                    return;
                }
                account = state.CreateAccount(email, mobile, password, null, null, 0, (int?)request["registerInstitutionID"] ?? 0);
                Console.WriteLine("registered player " + account.playerId + " (" + email + mobile + ")");
            }
            else if (account == null)
            {
                sendLoginStatus(connection, LoginStatus.LoginIdNotExist);
                return;
            }
            else if (account.password != password)
            {
                sendLoginStatus(connection, LoginStatus.IncorrectPassword);
                return;
            }
            loginSucceeded(connection, account, request);
        }

        private void onSocialLogin(Connection connection, JObject request)
        {
            long fbId = (long?)request["fbId"] ?? 0;
            Account account = (fbId > 0 ? state.Accounts.FirstOrDefault(a => a.fbId == fbId) : null)
                ?? state.FindByLoginId((string)request["email"], (string)request["mobile"]);
            if (account == null)
            {
                // Ask the app to confirm a new account
                JObject confirm = frame(connection, Ids.SocialRegistrationConfirm);
                confirm["email"] = request["email"] ?? "";
                confirm["mobile"] = request["mobile"] ?? "";
                connection.Send(confirm);
                return;
            }
            if (account.fbId == 0)
            {
                account.fbId = fbId;
            }
            loginSucceeded(connection, account, request);
        }

        private void onSocialRegistration(Connection connection, JObject loginData)
        {
            if (loginData == null)
            {
                return;
            }
            Account account = state.FindByLoginId((string)loginData["email"], (string)loginData["mobile"]);
            if (account == null)
            {
                string name = (((string)loginData["firstName"] ?? "") + " " + ((string)loginData["lastName"] ?? "")).Trim();
                account = state.CreateAccount((string)loginData["email"], (string)loginData["mobile"], "", name, (string)loginData["gender"],
                    (long?)loginData["fbId"] ?? 0, (int?)loginData["loginInstitutionID"] ?? 0);
                Console.WriteLine("registered player " + account.playerId + " from social login " + account.fbId);
            }
            loginSucceeded(connection, account, loginData);
        }

        // What the app needs after a login, in the order LoginHandler takes it: LoginResponse, SeasonDetails, ABFeatures, OnlineUserList, CurrentGameInfo
        private void loginSucceeded(Connection connection, Account account, JObject request)
        {
            bool wasOnline = connections.Any(c => c != connection && c.Account == account);
            foreach (Connection older in connections.Where(c => c != connection && c.Account == account).ToList())
            {
                JObject multipleLogin = frame(older, Ids.MultipleLogin);
                multipleLogin["header"] = "Multiple Login";
                multipleLogin["message"] = "You have logged in from another device.";
                older.Send(multipleLogin);
                older.Account = null;
            }

            connection.Account = account;
            connection.SessionId = Guid.NewGuid().ToString("N");
            connection.DeviceId = (string)request["deviceDetails"]?["deviceId"] ?? "";

            JObject institution = state.CurrentInstitution(account, (int?)request["loginInstitutionID"] ?? 0);
            connection.InstitutionId = institution == null ? 0 : (int)institution["institutionId"];
            JObject login = frame(connection, Ids.LoginResponse);
            login["status"] = (int)LoginStatus.Success;
            login["name"] = account.name;
            login["currentInstitution"] = institution == null ? null : state.InstitutionMessage(institution);
            login["isTemporaryPassword"] = account.isTemporaryPassword;
            login["userType"] = account.userType;
            login["fbID"] = account.fbId;
            login["tournamentEnabled"] = institution != null && (bool)institution["tournamentEnabled"];
            login["courseEnabled"] = institution != null && (bool)institution["courseEnabled"];
            login["isProfileDataFilled"] = account.isProfileDataFilled;
            login["profilePicType"] = account.profilePicType;
            login["packageType"] = account.packageType;
            login["institutionIdList"] = new JArray(account.institutionIdList);
            login["acceptedTermsConds"] = account.acceptedTermsConds;
            connection.Send(login);

            JObject season = frame(connection, Ids.SeasonDetails);
            season["seasonId"] = state.Season["seasonId"];
            season["seasonName"] = state.Season["seasonName"];
            season["seasonEndTime"] = Math.Max(0L, (long)((DateTime)state.Season["endDate"] - DateTime.UtcNow).TotalMilliseconds);
            connection.Send(season);

            if (((int?)request["abFeatureVersion"] ?? 0) < state.ABFeatureVersion)
            {
                JObject features = frame(connection, Ids.ABFeatures);
                features.Merge(state.ABFeatures);
                connection.Send(features);
            }

            JObject online = frame(connection, Ids.OnlineUserList);
            online["onlineUserList"] = new JArray(connections.Where(c => c.Account != null && c.Account != account && state.ShareInstitution(c.Account, account))
                .Select(c => c.Account.playerId).Distinct());
            connection.Send(online);

            sendAppUpgrade(connection, request);

            // A running game (a tournament's too: Arbiter.cs) or coaching session of the player to rejoin
            startTournamentBoards();
            JObject currentGame = frame(connection, Ids.CurrentGameInfo);
            currentGame["boardId"] = state.Boards.FirstOrDefault(b => !b.ended && b.Players.Contains(account.playerId))?.boardId ?? 0; // a running game (Play.cs)
            currentGame["coachingID"] = state.RunningCoachingOf(account.playerId); // Coaching.cs
            currentGame["callID"] = 0;
            connection.Send(currentGame);

            if (!wasOnline)
            {
                sendOnlineStatus(account, true);
            }
        }

        private void sendOnlineStatus(Account account, bool online)
        {
            foreach (Connection other in connections.Where(c => c.Account != null && c.Account != account && state.ShareInstitution(c.Account, account)))
            {
                JObject change = frame(other, Ids.OnlineStatusChange);
                change["changedPlayerID"] = account.playerId;
                change["status"] = online;
                other.Send(change);
            }
        }

        private void onUpdatePassword(Connection connection, Account account, JObject request)
        {
            string newPassword = (string)request["newPassword"] ?? "";
            bool success = (string)request["currPassword"] == account.password && newPassword.Length > 0;
            if (success)
            {
                account.password = newPassword;
                account.isTemporaryPassword = false;
            }
            JObject response = frame(connection, Ids.UpdatePasswordResponse);
            response["success"] = success;
            connection.Send(response);
        }

        private void onProfileInfo(Connection connection, Account account, JObject request)
        {
            long selectedPlayerId = (long?)request["selectedPlayerId"] ?? 0;
            Account selected = state.FindAccount(selectedPlayerId);
            if (selected == null)
            {
                Console.WriteLine("#" + connection.Number + " no player " + selectedPlayerId);
                return;
            }
            List<string> formats = state.GameFormats;
            JObject response = frame(connection, Ids.ProfileInfoResponse);
            response["selectedPlayerId"] = selectedPlayerId;
            response["myProfile"] = Messages.MyProfile(selected, selected == account, formats);
            response["myStorePackage"] = Messages.FreePackage(selected);
            response["academyStatistics"] = new JArray(formats.Select((f, i) => Messages.FormatStatistics(i + 1, selected.ratings.ElementAtOrDefault(i), selected.Record(i))));
            response["globalStatistics"] = new JArray(formats.Select((f, i) => Messages.FormatStatistics(i + 1, selected.ratings.ElementAtOrDefault(i), selected.Record(i))));
            response["allTimeRatingList"] = new JArray(selected.ratings);
            response["currentSeasonRatingList"] = new JArray(selected.ratings);
            connection.Send(response);
        }
    }
}
