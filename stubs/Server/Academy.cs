// Stand-in for the chess academy game server: an academy's members (list, profiles, add, remove, password reset), the leaderboard and homework statistics
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int LeaderboardRequest = 1100031;
        public const int LeaderboardResponse = 1100032;
        public const int BasicPlayerProfile = 1100038;
        public const int GetSinglePlayerProfile = 1100039;
        public const int SinglePlayerProfile = 1100040;
        public const int FetchUserDetailsRequest = 1100041;
        public const int FetchUserResponse = 1100042;
        public const int PlayerListRequest = 1100043;
        public const int PlayerListResponse = 1100044;
        public const int CreateUserRequest = 1100045;
        public const int CreateUserResponse = 1100046;
        public const int DeleteUserRequest = 1100047;
        public const int DeleteUserResponse = 1100048;
        public const int HomeworkStatisticsItem = 1100057;
        public const int HomeworkDataRange = 1100058;
        public const int HomeworkStatisticsRequest = 1100064;
        public const int HomeworkStatisticsResponse = 1100065;
        public const int ResetPasswordRequest = 1100084;
        public const int ResetPasswordResponse = 1100085;
    }

    public partial class Account
    {
        // The plain temporary password an academy's coach handed out, shown in the member's profile until it is changed
        public string temporaryPassword = "";
    }

    // A day's homework of one item type, as the app's HomeworkStatisticsItem
    public class HomeworkEntry
    {
        public long playerId;
        public int daysAgo;
        public DateTime date;
        public int type;
        public string remarks = "";
        public long timeSpent;
        public int count;
        public int rating;
    }

    public partial class State
    {
        private List<HomeworkEntry> homework;

        // The seed's entries, dated so many days before the start
        public List<HomeworkEntry> Homework
        {
            get
            {
                if (homework == null)
                {
                    homework = (Seed["homework"] ?? new JArray()).ToObject<List<HomeworkEntry>>();
                    homework.ForEach(e => e.date = DateTime.Today.AddDays(-e.daysAgo));
                }
                return homework;
            }
        }

        public IEnumerable<Account> AcademyAccounts(int institutionId)
        {
            return Accounts.Where(a => a.institutionIdList.Contains(institutionId));
        }
    }

    public static partial class Messages
    {
        public static JObject BasicPlayerProfile(Account account)
        {
            JObject profile = Nested(Ids.BasicPlayerProfile, account.playerId);
            profile["userType"] = account.userType;
            profile["name"] = account.name;
            profile["email"] = account.email;
            profile["mobile1"] = account.mobile;
            profile["mobile2"] = account.mobile2;
            profile["packageName"] = "Free";
            profile["fbId"] = account.fbId;
            profile["profilePicType"] = account.profilePicType;
            return profile;
        }

        public static JObject SinglePlayerProfile(Account account, List<string> gameFormats)
        {
            JObject profile = Nested(Ids.SinglePlayerProfile, account.playerId);
            JObject myProfile = MyProfile(account, true, gameFormats);
            myProfile["temporaryPassword"] = account.isTemporaryPassword ? account.temporaryPassword : "";
            profile["profile"] = myProfile;
            profile["storePackage"] = FreePackage(account);
            profile["institutions"] = new JArray(account.institutionIdList);
            return profile;
        }
    }

    public partial class GameServer
    {
        // The academy the requester logged into, if it still belongs to it
        private int academyOf(Connection connection, Account account)
        {
            return account.institutionIdList.Contains(connection.InstitutionId) ? connection.InstitutionId : 0;
        }

        [Handles(Ids.PlayerListRequest)]
        private void onPlayerList(Connection connection, Account account, JObject message)
        {
            int institutionId = (int?)message["institutionId"] ?? 0;
            JObject response = frame(connection, Ids.PlayerListResponse);
            response["institutionId"] = institutionId;
            response["playerList"] = new JArray(account.institutionIdList.Contains(institutionId)
                ? state.AcademyAccounts(institutionId).Select(Messages.BasicPlayerProfile) : Enumerable.Empty<JObject>());
            connection.Send(response);
        }

        [Handles(Ids.GetSinglePlayerProfile)]
        private void onGetSinglePlayerProfile(Connection connection, Account account, JObject message)
        {
            Account selected = state.FindAccount((long?)message["selectedPlayerId"] ?? 0);
            if (selected == null || !state.ShareInstitution(selected, account))
            {
                Console.WriteLine("#" + connection.Number + " no member " + message["selectedPlayerId"] + " in player " + account.playerId + "'s academies");
                return;
            }
            JObject response = Messages.SinglePlayerProfile(selected, state.GameFormats);
            response["playerId"] = account.playerId;
            response["sessionId"] = connection.SessionId;
            connection.Send(response);
        }

        [Handles(Ids.FetchUserDetailsRequest)]
        private void onFetchUserDetails(Connection connection, Account account, JObject message)
        {
            Account found = state.FindByLoginId((string)message["email"], (string)message["mobile"]);
            JObject response = frame(connection, Ids.FetchUserResponse);
            response["playerProfile"] = found == null ? null : Messages.SinglePlayerProfile(found, state.GameFormats);
            connection.Send(response);
        }

        [Handles(Ids.CreateUserRequest)]
        private void onCreateUser(Connection connection, Account account, JObject message)
        {
            int institutionId = academyOf(connection, account);
            JObject profile = (JObject)message["playerProfile"]?["profile"];
            if (institutionId == 0 || account.userType <= 1 || profile == null)
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " may not add users here");
                return;
            }
            Account user = state.FindAccount((long?)profile["playerId"] ?? 0) ?? state.FindByLoginId((string)profile["email"], (string)profile["mobile1"]);
            if (user == null)
            {
                // A new user logs in first with a temporary password that the coach hands over
                string temporary = newTemporaryPassword();
                user = state.CreateAccount((string)profile["email"], (string)profile["mobile1"], State.MD5Hash(temporary), (string)profile["name"], (string)profile["gender"], 0, 0);
                user.isTemporaryPassword = true;
                user.temporaryPassword = temporary;
                user.acceptedTermsConds = false;
                user.dob = (string)profile["dob"] ?? "";
                user.city = (string)profile["city"] ?? "";
                user.state = (string)profile["state"] ?? "";
                user.country = (string)profile["country"] ?? "";
                Console.WriteLine("created player " + user.playerId + ", temporary password " + temporary);
            }
            user.userType = Math.Max(user.userType, (int?)profile["userType"] ?? 1);
            if (!user.institutionIdList.Contains(institutionId))
            {
                user.institutionIdList.Add(institutionId);
            }
            Group defaultGroup = state.Groups.FirstOrDefault(g => g.groupId == (long)state.FindInstitution(institutionId)["defaultGroupId"]);
            if (defaultGroup != null && !defaultGroup.members.Contains(user.playerId))
            {
                defaultGroup.members.Add(user.playerId);
            }
            JObject response = frame(connection, Ids.CreateUserResponse);
            response["playerProfile"] = Messages.SinglePlayerProfile(user, state.GameFormats);
            connection.Send(response);
        }

        [Handles(Ids.DeleteUserRequest)]
        private void onDeleteUser(Connection connection, Account account, JObject message)
        {
            int institutionId = academyOf(connection, account);
            long userId = (long?)message["userId"] ?? 0;
            Account user = state.FindAccount(userId);
            bool success = institutionId > 0 && account.userType > 1 && user != null && user != account && user.institutionIdList.Remove(institutionId);
            if (success)
            {
                state.Groups.Where(g => g.institutionId == institutionId).ToList().ForEach(g => { g.members.Remove(userId); g.admins.Remove(userId); });
            }
            JObject response = frame(connection, Ids.DeleteUserResponse);
            response["userId"] = userId;
            response["success"] = success;
            connection.Send(response);
        }

        [Handles(Ids.ResetPasswordRequest)]
        private void onResetPassword(Connection connection, Account account, JObject message)
        {
            long userId = (long?)message["userID"] ?? 0;
            Account user = state.FindAccount(userId);
            bool success = account.userType > 1 && user != null && user != account && state.ShareInstitution(user, account);
            JObject response = frame(connection, Ids.ResetPasswordResponse);
            response["userID"] = userId;
            response["name"] = user?.name ?? "";
            response["temporaryPassword"] = "";
            if (success)
            {
                user.temporaryPassword = newTemporaryPassword();
                user.password = State.MD5Hash(user.temporaryPassword);
                user.isTemporaryPassword = true;
                response["temporaryPassword"] = user.temporaryPassword;
            }
            response["success"] = success;
            connection.Send(response);
        }

        private static string newTemporaryPassword()
        {
            const string letters = "abcdefghjkmnpqrstuvwxyz23456789";
            return new string(Enumerable.Range(0, 8).Select(i => letters[Random.Shared.Next(letters.Length)]).ToArray());
        }

        // The players of the academy, or the requester alone with no academy; the app ranks and filters them itself
        [Handles(Ids.LeaderboardRequest)]
        private void onLeaderboard(Connection connection, Account account, JObject message)
        {
            int institutionId = (int?)message["institutionId"] ?? 0;
            JObject response = frame(connection, Ids.LeaderboardResponse);
            response["selectedPlayerId"] = message["selectedPlayerId"] ?? account.playerId;
            response["institutionId"] = institutionId;
            response["playerList"] = new JArray((account.institutionIdList.Contains(institutionId) ? state.AcademyAccounts(institutionId) : new[] { account })
                .Select(Messages.LobbyPlayer));
            response["previousSeasonId"] = 0;
            connection.Send(response);
        }

        // One range a day that has entries, from dayStart to dayEnd days ago, each with every homework item type in the ABFeatures' order
        [Handles(Ids.HomeworkStatisticsRequest)]
        private void onHomeworkStatistics(Connection connection, Account account, JObject message)
        {
            long playerId = (long?)message["selectedPlayerId"] ?? account.playerId;
            Account player = state.FindAccount(playerId);
            int dayStart = (int?)message["dayStart"] ?? 7, dayEnd = (int?)message["dayEnd"] ?? 1;
            List<int> types = state.ABFeatures["homeworkItemList"].Select(i => (int)i["type"]).ToList();
            JArray ranges = new JArray();
            if (player != null && (player == account || state.ShareInstitution(player, account)))
            {
                for (int day = dayStart; day >= dayEnd; day--)
                {
                    List<HomeworkEntry> entries = state.Homework.Where(e => e.playerId == playerId && (DateTime.Today - e.date).Days == day).ToList();
                    if (entries.Count == 0)
                    {
                        continue;
                    }
                    string date = DateTime.Today.AddDays(-day).ToString("yyyy-MM-dd") + " 00:00:00.0";
                    JObject range = Messages.Nested(Ids.HomeworkDataRange, playerId);
                    range["dataList"] = new JArray(types.Select(type =>
                    {
                        HomeworkEntry entry = entries.FirstOrDefault(e => e.type == type) ?? new HomeworkEntry { type = type };
                        JObject item = Messages.Nested(Ids.HomeworkStatisticsItem, playerId);
                        item["type"] = type;
                        item["remarks"] = entry.remarks;
                        item["timeSpent"] = entry.timeSpent;
                        item["count"] = entry.count;
                        item["rating"] = entry.rating;
                        return item;
                    }));
                    range["startDate"] = date;
                    range["endDate"] = date;
                    range["startDateDiff"] = day;
                    range["endDateDiff"] = day;
                    ranges.Add(range);
                }
            }
            JObject response = frame(connection, Ids.HomeworkStatisticsResponse);
            response["dataList"] = ranges;
            response["daysDiffType"] = 0;
            connection.Send(response);
        }
    }
}
