/*
 * Carries a date as a plain string. Its format is not checked here.
 */
namespace Messages {
	public class GetMyHomeworkDetails : BaseMessage {
		public GetMyHomeworkDetails()
				: base(-1, 1, "", 1100062) {
		}

		public string date { get; set; }
	}
}
