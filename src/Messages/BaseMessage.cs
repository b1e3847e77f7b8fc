/*
 * Base class for socket messages: the shared header properties plus toJSON. toJSON serializes the
 * runtime type, so subclass properties are included.
 */
using Newtonsoft.Json;

namespace Messages {
	public class BaseMessage {
		/// <summary>
		/// The messageType argument is stored in appNo, not messageId, and messageId defaults to 0.
		/// </summary>
		protected BaseMessage(long playerId = -1, int messageType = 1, string sessionId = "", int messageId = 0) {
			this.playerId = playerId;
			appNo = messageType;
			this.sessionId = sessionId;
			this.messageId = messageId;
		}

		public long playerId { get; set; }

		public int appNo { get; set; }

		public string sessionId { get; set; }

		public int messageId { get; set; }

		public string toJSON() {
			return JsonConvert.SerializeObject(this);
		}
	}
}
