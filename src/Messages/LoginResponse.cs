/*
 * Returns the login status with the user's name, current Institution, type codes, feature flags
 * and a list of institution ids.
 */
using System.Collections.Generic;

namespace Messages
{
	public class LoginResponse : BaseMessage
	{
		public LoginResponse()
			: base(-1, 1, "", 1100004)
		{
		}

		public int status { get; set; }

		public string name { get; set; }

		public Institution currentInstitution { get; set; }

		/// <summary>
		/// Every bool here starts false. A flag the sender leaves unset therefore reads as off.
		/// </summary>
		public bool isTemporaryPassword { get; set; }

		public int userType { get; set; }

		public long fbID { get; set; }

		public bool tournamentEnabled { get; set; }

		public bool courseEnabled { get; set; }
		
		public bool isProfileDataFilled { get; set; }

		public int profilePicType { get; set; }

		public int packageType { get; set; }

		public List<int> institutionIdList { get; set; }
		
		public bool acceptedTermsConds { get; set; }
	}
}
