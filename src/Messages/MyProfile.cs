/*
 * Holds a full user profile: contacts, birth date, language, ratings and ids, family names,
 * location, description, image type, institutions and user type.
 */
using System;
using System.Collections.Generic;

namespace Messages
{
	public class MyProfile : BaseMessage
	{
		public MyProfile()
			: base(-1, 1, "", 1100019)
		{
		}

		/// <summary>
		/// String is the System.String alias of string, so these fields behave exactly like the
		/// string fields elsewhere.
		/// </summary>
		public String email { get; set; }
		
		public String mobile1 { get; set; }

		public String mobile2 { get; set; }

		public String dob { get; set; }

		public String language { get; set; }

		public int fideRating { get; set; }

		public long fideID { get; set; }

		public String name { get; set; }

		public String gender { get; set; }

		public String fatherName { get; set; }

		public String motherName { get; set; }

		public String country { get; set; }

		/// <summary>
		/// Country and state each appear as a name and as an id string. The name and id are set
		/// independently.
		/// </summary>
		public String countryID { get; set; }

		public String state { get; set; }

		public String stateID { get; set; }

		public String city { get; set; }

		public String description { get; set; }

		public bool contactMe { get; set; }
		
		public int profileImageType { get; set; }

		public long fbID { get; set; }

		public List<int> institutionIdList { get; set; }

		public int rapidRating { get; set; }

		public int blitzRating { get; set; }

		/// <summary>
		/// A temporaryPassword string of the same name also appears on ResetPasswordResponse.
		/// </summary>
		public string temporaryPassword { get; set; }

		public int userType { get; set; }
	}
}
