/*
 * Describes one purchasable option by package id, name, a long duration, a long price and a float
 * discount.
 */
namespace Messages
{
	public class StoreItem : BaseMessage
	{
		public StoreItem()
			: base(-1, 1, "", 1100033)
		{
		}

		public int packageId { get; set; }

		public string packageName { get; set; }

		public long duration { get; set; }

		public long packagePrice { get; set; }

		public float discount { get; set; }
	}
}
