/*
 * Holds the signed-in player's profile as one shared, mutable object reached through Instance, and
 * converts it to and from JSON with Json.NET. FromJSON swaps in a new object, while ClearData
 * resets the current one in place. Code that kept an old reference therefore sees a reset but not
 * a reload.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib
{
    public class PlayerInfo
    {
        /// <summary>
        /// The aliases share numbers: BY_EVTEFEN is 1 like Mobile and BY_REGISTRATION is 2 like
        /// MobileRegistration, so Enum.ToString may return either name.
        /// </summary>
        public enum LoginType
        {
            None,
            Mobile,
            MobileRegistration,
            BY_EVTEFEN = Mobile,
            BY_REGISTRATION = MobileRegistration
        }

        public enum Privilege
        {
            Player = 1
        }

        private static PlayerInfo instance = new PlayerInfo();

        public static PlayerInfo Instance
        {
            get { return instance; }
        }

        public long playerId;
        public string name = "";
        public string firstName = "";
        public string lastName = "";
        public string gender = "";
        public string email = "";
        public string mobile = "";
        public string mobile2 = "";
        public string password = "";
        public LoginType loginType = LoginType.None;
        public int loginChannel;
        public long fbID;
        public string fbBusinessToken = "";
        public int userType;
        public int profileImageType;
        public int packageType;
        public List<int> myInstitutionList = new List<int>();

        // The same number as mobile (the other variant's name for it)
        [JsonIgnore]
        public string mobile1
        {
            // [JsonIgnore] keeps mobile1 out of toJSON output and makes FromJSON skip a mobile1
            // key, so the number is carried only as mobile.
            get { return mobile; }
            set { mobile = value; }
        }

        public static void FromJSON(string json)
        {
            // The JSON text null makes Json.NET return null, which is replaced by a blank object.
            // Fields missing from the JSON keep their initializer values.
            instance = JsonConvert.DeserializeObject<PlayerInfo>(json) ?? new PlayerInfo();
        }

        public string toJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void ClearData()
        {
            playerId = 0;
            name = "";
            firstName = "";
            lastName = "";
            gender = "";
            email = "";
            mobile = "";
            mobile2 = "";
            password = "";
            loginType = LoginType.None;
            loginChannel = 0;
            fbID = 0;
            fbBusinessToken = "";
            userType = 0;
            profileImageType = 0;
            packageType = 0;
            // A new list rather than Clear, so a list handed out earlier keeps its contents.
            myInstitutionList = new List<int>();
        }
    }
}
