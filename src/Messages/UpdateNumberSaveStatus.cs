/*
 * Carries a list of NumberSaveStatus entries, each holding one int status.
 */
using System.Collections.Generic;

namespace Messages
{
	public class UpdateNumberSaveStatus : BaseMessage
	{
		public UpdateNumberSaveStatus()
				: base(-1, 1, "", 1100082) {
		}

		public List<NumberSaveStatus> statusList { get; set; }
	}
}
