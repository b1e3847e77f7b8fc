/*
 * Carries one integer rating, which reads 0 until it is set.
 */
namespace Messages {
	public class AppRatingUpdateRequest : BaseMessage {
		public AppRatingUpdateRequest()
				: base(-1, 1, "", 1100073) {
		}

		public int myRating { get; set; }

	}
}
