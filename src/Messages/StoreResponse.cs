/*
 * Returns four named SingleStorePackage tiers and the user's current MyStorePackage. Any tier left
 * unset is null.
 */
namespace Messages
{
	public class StoreResponse : BaseMessage
	{
		public StoreResponse()
			: base(-1, 1, "", 1100036)
		{
		}

		public SingleStorePackage freePackage { get; set; }

		public SingleStorePackage bronzePackage { get; set; }

		public SingleStorePackage silverPackage { get; set; }

		public SingleStorePackage goldPackage { get; set; }

		public MyStorePackage myStorePackage { get; set; }
	}
}
