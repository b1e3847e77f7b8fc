// Stand-in for the chess academy game server: its state in memory, read from the seed file
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class Account
    {
        public long playerId;
        public string name;
        public string email;
        public string mobile;
        public string password;
        public int userType;
        public List<int> institutionIdList = new List<int>();
        public bool isTemporaryPassword;
        public bool acceptedTermsConds;
        public bool isProfileDataFilled;
        public string gender;
        public string dob;
        public int birthYear;
        public string city;
        public string state;
        public string country;
        public long fbId;
        public int profilePicType;
        public int packageType;
        public List<int> ratings = new List<int>();
    }

    public partial class Group
    {
        public long groupId;
        public int institutionId;
        public string groupName;
        public string groupImage;
        public List<long> members = new List<long>();
        public List<long> admins = new List<long>();
    }

    public class Chat
    {
        public long chatId;
        public long groupId;
        public long ownerId;
        public int chatType;
        public string message;
        public long sentTime;
    }

    public partial class State
    {
        // The fields of the app's Institution message; the seed's other institution keys are login flags
        private static readonly string[] institutionFields = { "institutionId", "institutionName", "joinedDate", "defaultGroupId", "isDarkBG",
            "tournamentUpdatesOption", "city", "state", "country", "pincode", "headName", "headDesignation" };

        public List<JObject> Institutions;
        public List<Account> Accounts;
        public List<Group> Groups;
        public List<Chat> Chats;
        public JObject Season;
        public JObject ABFeatures;
        public JObject AvailableGameTypes;
        public JObject CourseScoreCalculation;
        public JObject States;
        public int NewPlayerRating;
        // The whole seed, for the sections that an area's file reads
        public JObject Seed;

        public static State Load(string seedFile)
        {
            JObject seed = JObject.Parse(File.ReadAllText(seedFile));
            return new State
            {
                Institutions = seed["institutions"].ToObject<List<JObject>>(),
                Accounts = seed["accounts"].ToObject<List<Account>>(),
                Groups = seed["groups"].ToObject<List<Group>>(),
                Chats = seed["chats"].ToObject<List<Chat>>(),
                Season = (JObject)seed["season"],
                ABFeatures = (JObject)seed["abFeatures"],
                AvailableGameTypes = (JObject)seed["availableGameTypes"],
                CourseScoreCalculation = (JObject)seed["courseScoreCalculation"],
                States = (JObject)seed["states"],
                NewPlayerRating = (int)seed["newPlayerRating"],
                Seed = seed
            };
        }

        public static string MD5Hash(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        public static string CleanLoginId(string loginId)
        {
            return (loginId ?? "").Replace(" ", "").Trim();
        }

        public int ABFeatureVersion
        {
            get { return (int)ABFeatures["abFeatureVersion"]; }
        }

        public List<string> GameFormats
        {
            get { return ABFeatures["gameFormatList"].ToObject<List<string>>(); }
        }

        public Account FindAccount(long playerId)
        {
            return Accounts.FirstOrDefault(a => a.playerId == playerId);
        }

        // The app sends the login id as email or as mobile number, the other one empty
        public Account FindByLoginId(string email, string mobile)
        {
            email = CleanLoginId(email);
            mobile = CleanLoginId(mobile);
            if (email.Length > 0)
            {
                return Accounts.FirstOrDefault(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
            }
            if (mobile.Length > 0)
            {
                return Accounts.FirstOrDefault(a => a.mobile == mobile);
            }
            return null;
        }

        public Account CreateAccount(string email, string mobile, string password, string name, string gender, long fbId, int institutionId)
        {
            email = CleanLoginId(email);
            mobile = CleanLoginId(mobile);
            Account account = new Account
            {
                playerId = Accounts.Count == 0 ? 1001 : Accounts.Max(a => a.playerId) + 1,
                email = email,
                mobile = mobile,
                password = password,
                // The app's SupportPopup takes these two forms for a name never set by the user
                name = name ?? (email.Length > 0 ? email.Substring(0, email.IndexOf('@')) : mobile.Substring(0, Math.Min(5, mobile.Length))),
                gender = gender ?? "",
                fbId = fbId,
                userType = 1,
                acceptedTermsConds = password.Length > 0, // the registration view makes the user accept them first
                dob = "",
                city = "",
                state = "",
                country = ""
            };
            JObject institution = FindInstitution(institutionId);
            if (institution != null)
            {
                account.institutionIdList.Add(institutionId);
                Groups.FirstOrDefault(g => g.groupId == (long)institution["defaultGroupId"])?.members.Add(account.playerId);
            }
            foreach (string format in GameFormats)
            {
                account.ratings.Add(NewPlayerRating);
            }
            Accounts.Add(account);
            return account;
        }

        public JObject FindInstitution(int institutionId)
        {
            return Institutions.FirstOrDefault(i => (int)i["institutionId"] == institutionId);
        }

        // The academy the player logs into: the one the app asks for if the player belongs to it, else the player's first
        public JObject CurrentInstitution(Account account, int requestedId)
        {
            int id = account.institutionIdList.Contains(requestedId) ? requestedId : account.institutionIdList.FirstOrDefault();
            return FindInstitution(id);
        }

        public JObject InstitutionMessage(JObject institution)
        {
            JObject message = Messages.Nested(Ids.Institution, -1);
            foreach (string field in institutionFields)
            {
                message[field] = institution[field];
            }
            return message;
        }

        public bool ShareInstitution(Account a, Account b)
        {
            return a.institutionIdList.Intersect(b.institutionIdList).Any();
        }
    }
}
