/*
 * Holds a short player record: a type code, name, contact strings, package name and picture type.
 */
namespace Messages
{
	public class BasicPlayerProfile : BaseMessage
	{
		public BasicPlayerProfile()
			: base(-1, 1, "", 1100038)
		{
		}

		public int userType { get; set; }

		public string name { get; set; }

		public string email { get; set; }

		public string mobile1 { get; set; }

		public string mobile2 { get; set; }
		
		public string packageName { get; set; }

		/// <summary>
		/// This is a long, so it reads 0 rather than null when unset.
		/// </summary>
		public long fbId { get; set; }

		public int profilePicType { get; set; }
	}
}
