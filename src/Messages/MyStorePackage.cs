/*
 * Describes a user's package by its id, name, period text, a long expiry time and a
 * packageItenaries string list.
 */
using System;
using System.Collections.Generic;

namespace Messages
{
	public class MyStorePackage : BaseMessage
	{
		public MyStorePackage()
			: base(-1, 1, "", 1100022)
		{
		}

		public int packageId {get; set;}

		public String packageName { get; set; }

		public String packagePeriod { get; set; }

		public long packageExpiryTime { get; set; }

		public List<String> packageItenaries { get; set; }
	}
}
