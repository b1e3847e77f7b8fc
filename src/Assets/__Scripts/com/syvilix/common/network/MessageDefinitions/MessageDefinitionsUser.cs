/*
 * Session-level messages with ids 1000001 to 1000004, each passing fixed player, type and session
 * values to BaseMessage.
 */
namespace Messages
{
	public class Downtime:BaseMessage{
		public string header {get;set;}
		public string message {get;set;}
		public long duration {get;set;}
		public Downtime() : base(-1L, 1, "", 1000003) {}
	}
	/// <summary>
	/// Carries only pingId, which reads 0 when not assigned.
	/// </summary>
	public class Heartbeat:BaseMessage{
		public int pingId {get;set;}
		public Heartbeat() : base(-1L, 1, "", 1000001) {}
	}
	public class MultipleLogin:BaseMessage{
		public string header {get;set;}
		public string message {get;set;}
		public MultipleLogin() : base(-1L, 1, "", 1000004) {}
	}
	public class ValidateSession:BaseMessage{
		public string deviceId {get;set;}
		public ValidateSession() : base(-1L, 1, "", 1000002) {}
	}
}
