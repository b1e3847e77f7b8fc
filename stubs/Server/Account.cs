// Stand-in for the chess academy game server: the account and app shell requests (profile update, preferences, app rating, account deletion, app upgrade)
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class Ids
    {
        public const int AppUpgrade = 1100017;
        public const int UserPreferences = 1100018;
        public const int UpdateProfile = 1100025;
        public const int UpdateProfileResponse = 1100026;
        public const int MyRatingRequest = 1100071;
        public const int MyRatingResponse = 1100072;
        public const int AppRatingUpdateRequest = 1100073;
        public const int DeleteAccountRequest = 1100088;
        public const int DeleteAccountResponse = 1100089;
    }

    // The app's MessageDataConstants.UpdateProfileResponse
    public enum UpdateProfileStatus
    {
        Success,
        EmailExists,
        MobileNumberExists
    }

    public partial class Account
    {
        public string mobile2 = "";
        public string fatherName = "";
        public string motherName = "";
        public string language = "";
        public string countryID = "";
        public string stateID = "";
        public string description = "";
        public bool contactMe;
        public int fideID;
        public bool notification;
        public int appRating;
        // Games played per format (Bullet, Blitz, Rapid, Classic), each as won/lost/drawn with white and black: ww, wb, lw, lb, dw, db
        public List<List<int>> record = new List<List<int>>();

        public List<int> Record(int formatIndex)
        {
            return record.ElementAtOrDefault(formatIndex) ?? new List<int>();
        }
    }

    public partial class GameServer
    {
        [Handles(Ids.UpdateProfile)]
        private void onUpdateProfile(Connection connection, Account account, JObject message)
        {
            JObject profile = (JObject)message["profile"] ?? new JObject();
            Account target = state.FindAccount((long?)profile["playerId"] ?? account.playerId) ?? account;
            if (target != account && !(account.userType > 1 && state.ShareInstitution(account, target)))
            {
                Console.WriteLine("#" + connection.Number + " player " + account.playerId + " may not edit player " + target.playerId);
                return;
            }
            string email = State.CleanLoginId((string)profile["email"]);
            string mobile = State.CleanLoginId((string)profile["mobile1"]);
            JObject response = frame(connection, Ids.UpdateProfileResponse);
            if (email.Length > 0 && state.Accounts.Any(a => a != target && string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase)))
            {
                response["status"] = (int)UpdateProfileStatus.EmailExists;
            }
            else if (mobile.Length > 0 && state.Accounts.Any(a => a != target && a.mobile == mobile))
            {
                response["status"] = (int)UpdateProfileStatus.MobileNumberExists;
            }
            else
            {
                target.name = (string)profile["name"] ?? target.name;
                target.dob = (string)profile["dob"] ?? "";
                target.birthYear = target.dob.Length >= 4 && int.TryParse(target.dob.Substring(0, 4), out int year) ? year : 0;
                target.gender = (string)profile["gender"] ?? "";
                target.fatherName = (string)profile["fatherName"] ?? "";
                target.motherName = (string)profile["motherName"] ?? "";
                target.email = email;
                target.mobile = mobile;
                target.mobile2 = State.CleanLoginId((string)profile["mobile2"]);
                target.country = (string)profile["country"] ?? "";
                target.countryID = (string)profile["countryID"] ?? "";
                target.fideID = (int?)profile["fideID"] ?? 0;
                target.state = (string)profile["state"] ?? "";
                target.stateID = (string)profile["stateID"] ?? "";
                target.language = (string)profile["language"] ?? "";
                target.city = (string)profile["city"] ?? "";
                target.description = (string)profile["description"] ?? "";
                target.contactMe = (bool?)profile["contactMe"] ?? false;
                target.profilePicType = (int?)profile["profileImageType"] ?? target.profilePicType;
                target.isProfileDataFilled = target.name.Length > 0 && target.dob.Length > 0 && target.gender.Length > 0;
                response["status"] = (int)UpdateProfileStatus.Success;
                Console.WriteLine("profile of player " + target.playerId + " updated: " + target.name + ", " + target.city + ", picture type " + target.profilePicType);
            }
            // The stand-in knows no FIDE ratings
            response["fideRating"] = 0;
            response["rapidRating"] = 0;
            response["blitzRating"] = 0;
            response["playerName"] = target.name;
            connection.Send(response);
        }

        [Handles(Ids.UserPreferences)]
        private void onUserPreferences(Connection connection, Account account, JObject message)
        {
            account.notification = (bool?)message["notification"] ?? false;
            Console.WriteLine("preferences of player " + account.playerId + ": notification " + (account.notification ? "on" : "off"));
        }

        [Handles(Ids.MyRatingRequest)]
        private void onMyRatingRequest(Connection connection, Account account, JObject message)
        {
            JObject response = frame(connection, Ids.MyRatingResponse);
            response["myRating"] = account.appRating;
            response["urlToRate"] = "";
            connection.Send(response);
        }

        [Handles(Ids.AppRatingUpdateRequest)]
        private void onAppRatingUpdate(Connection connection, Account account, JObject message)
        {
            account.appRating = (int?)message["myRating"] ?? 0;
            Console.WriteLine("app rating of player " + account.playerId + ": " + account.appRating);
        }

        [Handles(Ids.DeleteAccountRequest)]
        private void onDeleteAccount(Connection connection, Account account, JObject message)
        {
            state.Accounts.Remove(account);
            foreach (Group group in state.Groups)
            {
                group.members.Remove(account.playerId);
                group.admins.Remove(account.playerId);
            }
            JObject response = frame(connection, Ids.DeleteAccountResponse);
            response["success"] = true;
            connection.Send(response);
            foreach (Connection other in connections.Where(c => c.Account == account))
            {
                other.Account = null;
            }
            Console.WriteLine("deleted player " + account.playerId);
        }

        // Sent at login, before CurrentGameInfo, when the seed names a newer version than the app's
        private void sendAppUpgrade(Connection connection, JObject request)
        {
            JObject upgrade = (JObject)state.Seed["appUpgrade"];
            if (upgrade == null || !Version.TryParse((string)upgrade["newVersion"], out Version newVersion)
                || (Version.TryParse((string)request["appVersion"], out Version appVersion) && appVersion >= newVersion))
            {
                return;
            }
            JObject message = frame(connection, Ids.AppUpgrade);
            message.Merge(upgrade);
            connection.Send(message);
        }
    }
}
