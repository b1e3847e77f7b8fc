/*
 * Bundles a login: an email or mobile with a password, the app version, device details, and
 * institution, channel and feature settings.
 */
namespace Messages
{
	public class LoginRequest : BaseMessage
	{
		public LoginRequest()
			: base(-1, 1, "", 1100001)
		{
		}

		public string email { get; set; }
		
		public string mobile { get; set; }

		public string password { get; set; }

		public bool isLogin { get; set; }

		public string appVersion { get; set; }

		public DeviceDetails deviceDetails { get; set; }

		/// <summary>
		/// Two institution ids are sent, one for registration and one for login. Both read 0 when
		/// unset.
		/// </summary>
		public int registerInstitutionID { get; set; }

		public int loginInstitutionID { get; set; }

		public int loginChannel { get; set; }

		public int abFeatureVersion { get; set; }

		public bool is64Bit { get; set; }
	}
}
