/*
 * Requests video settings by an int place code and an int institution id.
 */
namespace Messages {
	public class VideoOptionRequest : BaseMessage {
		public VideoOptionRequest()
				: base(-1, 1, "", 1100086) {
		}

		public int videoPlace { get; set; }

		public int institutionId { get; set; }
	}
}
