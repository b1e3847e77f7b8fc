/*
 * Holds an institution's id, name, join date and default group, its display and update flags, its
 * location and the details of its head.
 */
namespace Messages
{
	public class Institution : BaseMessage
	{
		public Institution()
			: base(-1, 1, "", 1100005)
		{
		}

		public int institutionId { get; set; }

		public string institutionName { get; set; }

		public string joinedDate { get; set; }

		public long defaultGroupId { get; set; }

		public bool isDarkBG { get; set; }

		public bool tournamentUpdatesOption { get; set; }

		public string city { get; set; }

		public string state { get; set; }

		public string country { get; set; }

		/// <summary>
		/// pincode is an int, so leading zeros are not kept.
		/// </summary>
		public int pincode { get; set; }

		public string headName { get; set; }

		public string headDesignation { get; set; }
	}
}
