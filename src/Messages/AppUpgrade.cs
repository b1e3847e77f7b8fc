/*
 * Groups the text, flag and URL describing a newer app version. The strings start null and
 * forcedUpdate starts false.
 */
namespace Messages {
	public class AppUpgrade : BaseMessage {
		public AppUpgrade()
				: base(-1, 1, "", 1100017) {
		}

		public string newVersion { get; set; }

		public string header { get; set; }

		public string message { get; set; }

		public string buttonText { get; set; }

		public bool forcedUpdate { get; set; }

		public string appURL { get; set; }
	}
}
