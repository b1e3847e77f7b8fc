/*
 * Carries a social-account login: a long fbId, name, gender, link, token, email, app version,
 * device details, mobile and channel settings.
 */
namespace Messages
{
	public class SocialLogin : BaseMessage
	{
		public SocialLogin()
			: base(-1, 1, "", 1100002)
		{
		}

		public long fbId { get; set; }

		public string firstName { get; set; }

		public string lastName { get; set; }

		public string gender { get; set; }

		public string link { get; set; }

		public string businessToken { get; set; }

		public string email { get; set; }

		public string appVersion { get; set; }

		public DeviceDetails deviceDetails { get; set; }
		
		public string mobile { get; set; }
		
		/// <summary>
		/// These last four fields have the same names as fields on LoginRequest: loginChannel,
		/// loginInstitutionID, abFeatureVersion and is64Bit.
		/// </summary>
		public int loginChannel { get; set; }

		public int loginInstitutionID { get; set; }

		public int abFeatureVersion { get; set; }

		public bool is64Bit { get; set; }
	}
}
