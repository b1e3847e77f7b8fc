/*
 * Carries an int availability code and a long duration.
 */
namespace Messages
{
	public class SendAvailabilityType : BaseMessage
	{
		public SendAvailabilityType()
			: base(-1, 1, "", 1100037)
		{
		}

		public int availabilityType { get; set; }

		public long duration { get; set; }
	}
}
