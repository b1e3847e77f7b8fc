/*
 * Returns a list of Institution objects. The list is null rather than empty until assigned.
 */
using System.Collections.Generic;

namespace Messages
{
	public class MyInstitutionsResponse : BaseMessage
	{
		public MyInstitutionsResponse()
			: base(-1, 1, "", 1100007)
		{
		}

		public List<Institution> institutionList { get; set; }
	}
}
