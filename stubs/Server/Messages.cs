// Stand-in for the chess academy game server: message ids and the app's message shapes, built as JSON objects
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    // The values of the app's Messages.MessageIDConstants (each area's file adds its own)
    public static partial class Ids
    {
        public const int Heartbeat = 1000001;
        public const int ValidateSession = 1000002;
        public const int MultipleLogin = 1000004;
        public const int LoginRequest = 1100001;
        public const int SocialLogin = 1100002;
        public const int LoginResponse = 1100004;
        public const int Institution = 1100005;
        public const int MyInstitutionsRequest = 1100006;
        public const int MyInstitutionsResponse = 1100007;
        public const int UpdatePasswordRequest = 1100008;
        public const int UpdatePasswordResponse = 1100009;
        public const int CurrentGameInfo = 1100011;
        public const int ABFeatures = 1100012;
        public const int AvailableGameTypesRequest = 1100013;
        public const int AvailableGameTypesResponse = 1100014;
        public const int MyProfile = 1100019;
        public const int ProfileInfoRequest = 1100020;
        public const int ProfileInfoResponse = 1100021;
        public const int StateListRequest = 1100069;
        public const int StateListResponse = 1100070;
        public const int MyStorePackage = 1100022;
        public const int SeasonDetails = 1100023;
        public const int WinRatioStatistics = 1100024;
        public const int GameFormatStatistics = 1100027;
        public const int LobbyPlayer = 1100030;
        public const int SocialRegistrationConfirm = 1100051;
        public const int SocialRegistrationConfirmResponse = 1100052;
        public const int SeasonEndRequest = 1100053;
        public const int SeasonEndResponse = 1100054;
        public const int OnlineUserList = 1100066;
        public const int OnlineStatusChange = 1100067;
        public const int AcceptedTermsAndConditions = 1100083;
        public const int SingleChat = 1200001;
        public const int ChatList = 1200003;
        public const int ChatGroup = 1200005;
        public const int RequestChats = 1200006;
        public const int RequestChatGroup = 1200007;
        public const int PlayerChat = 1200009;
        public const int GetAllMyAcademyGroups = 1200020;
        public const int GotAllMyAcademyGroups = 1200021;
        public const int PuzzleListRequest = 1300004;
        public const int PuzzleListResponse = 1300005;
        public const int GetCourseScoreCalculation = 1700035;
        public const int CourseScoreCalculation = 1700036;
    }

    // The app's MessageDataConstants.LoginStatus
    public enum LoginStatus
    {
        Success,
        LoginIdNotExist,
        IncorrectPassword,
        LoginIdAlreadyExists
    }

    public static partial class Messages
    {
        // The BaseMessage fields that every object of the app carries
        public static JObject Nested(int messageId, long playerId)
        {
            return new JObject
            {
                ["messageId"] = messageId,
                ["playerId"] = playerId,
                ["appNo"] = 1,
                ["sessionId"] = ""
            };
        }

        public static JObject PlayerChat(Account account)
        {
            return BasePlayer(Nested(Ids.PlayerChat, account.playerId), account);
        }

        public static JObject LobbyPlayer(Account account)
        {
            JObject player = BasePlayer(Nested(Ids.LobbyPlayer, account.playerId), account);
            player["allTimeRatingList"] = new JArray(account.ratings);
            player["currentSeasonRatingList"] = new JArray(account.ratings);
            return player;
        }

        private static JObject BasePlayer(JObject player, Account account)
        {
            player["name"] = account.name;
            player["rating"] = account.ratings.FirstOrDefault();
            player["fbId"] = account.fbId;
            player["isCoach"] = account.userType > 1;
            player["profilePicType"] = account.profilePicType;
            player["institutionIdList"] = new JArray(account.institutionIdList);
            player["packageType"] = account.packageType;
            player["fide"] = new JArray();
            player["birthYear"] = account.birthYear;
            player["gender"] = account.gender;
            return player;
        }

        public static JObject ChatGroup(State state, Group group)
        {
            JObject message = Nested(Ids.ChatGroup, -1);
            message["groupId"] = group.groupId;
            message["institutionId"] = group.institutionId;
            message["groupName"] = group.groupName;
            message["isSingleUser"] = group.isSingleUser;
            message["membersList"] = new JArray(group.members.Select(state.FindAccount).Where(a => a != null).Select(PlayerChat));
            message["adminList"] = new JArray(group.admins);
            message["groupImage"] = group.groupImage;
            return message;
        }

        public static JObject SingleChat(State state, Chat chat)
        {
            JObject message = Nested(Ids.SingleChat, -1);
            Account owner = state.FindAccount(chat.ownerId);
            message["chatId"] = chat.chatId;
            message["groupId"] = chat.groupId;
            message["chatOwner"] = owner == null ? null : PlayerChat(owner);
            message["chatType"] = chat.chatType;
            message["replyPlayerName"] = "";
            message["replyText"] = "";
            message["replyChatId"] = 0;
            message["gameLink"] = state.GameLinkOf(chat);
            message["image"] = "";
            message["voice"] = "";
            message["message"] = chat.message;
            message["sentTime"] = chat.sentTime;
            return message;
        }

        public static JObject MyProfile(Account account, bool withContacts, List<string> gameFormats)
        {
            JObject profile = Nested(Ids.MyProfile, account.playerId);
            profile["email"] = withContacts ? account.email : "";
            profile["mobile1"] = withContacts ? account.mobile : "";
            profile["mobile2"] = withContacts ? account.mobile2 : "";
            profile["dob"] = account.dob;
            profile["language"] = account.language;
            profile["fideRating"] = 0;
            profile["fideID"] = account.fideID;
            profile["name"] = account.name;
            profile["gender"] = account.gender;
            profile["fatherName"] = account.fatherName;
            profile["motherName"] = account.motherName;
            profile["country"] = account.country;
            profile["countryID"] = account.countryID;
            profile["state"] = account.state;
            profile["stateID"] = account.stateID;
            profile["city"] = account.city;
            profile["description"] = account.description;
            profile["contactMe"] = account.contactMe;
            profile["profileImageType"] = account.profilePicType;
            profile["fbID"] = account.fbId;
            profile["institutionIdList"] = new JArray(account.institutionIdList);
            profile["rapidRating"] = account.ratings.ElementAtOrDefault(gameFormats.IndexOf("Rapid"));
            profile["blitzRating"] = account.ratings.ElementAtOrDefault(gameFormats.IndexOf("Blitz"));
            profile["temporaryPassword"] = "";
            profile["userType"] = account.userType;
            return profile;
        }

        // record: the games won, lost and drawn with white and with black (ww, wb, lw, lb, dw, db)
        public static JObject FormatStatistics(int format, int rating, List<int> record)
        {
            JObject winRatio = Nested(Ids.WinRatioStatistics, -1);
            winRatio["gameFormat"] = format;
            string[] results = { "ww", "wb", "lw", "lb", "dw", "db" };
            for (int i = 0; i < results.Length; i++)
            {
                winRatio[results[i]] = record.ElementAtOrDefault(i);
            }
            JObject statistics = Nested(Ids.GameFormatStatistics, -1);
            statistics["highestRating"] = rating;
            statistics["currentRating"] = rating;
            statistics["winRatio"] = winRatio;
            return statistics;
        }

        // Every account is on the free plan: no paid package
        public static JObject FreePackage(Account account)
        {
            JObject package = Nested(Ids.MyStorePackage, account.playerId);
            package["packageId"] = account.packageType;
            package["packageName"] = "Free";
            package["packagePeriod"] = "";
            package["packageExpiryTime"] = 0;
            package["packageItenaries"] = new JArray();
            return package;
        }
    }
}
