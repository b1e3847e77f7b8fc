/*
 * Describes a store package with three string lists (itinerary names, values and display values)
 * and a list of StoreItem entries.
 */
using System.Collections.Generic;

namespace Messages
{
	public class SingleStorePackage : BaseMessage
	{
		public SingleStorePackage()
			: base(-1, 1, "", 1100034)
		{
		}

		public List<string> packageItenaryNames { get; set; }

		public List<string> packageItenaryValues { get; set; }

		public List<string> packageItenaryValuesDisplay { get; set; }

		public List<StoreItem> packageItems { get; set; }
	}
}
