/*
 * Bundles a MyProfile, a MyStorePackage and a list of institution ids. The CreateUser and
 * FetchUser messages carry it.
 */
using System.Collections.Generic;

namespace Messages {
	public class SinglePlayerProfile : BaseMessage {
		public SinglePlayerProfile()
				: base(-1, 1, "", 1100040) {
		}

		public MyProfile profile { get; set; }

		public MyStorePackage storePackage { get; set; }

		public List<int> institutions { get; set; }
	}
}
