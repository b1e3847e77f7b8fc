/*
 * Game-session and arbiter-call messages. Each parameterless constructor passes fixed player, type
 * and session values to BaseMessage along with its own id, from 1400026 to 1400049.
 * ArbiterCallHistoryResponse holds a list of ArbiterCallHistory records, and each of those wraps
 * an ArbiterCallResponse.
 */
using System.Collections.Generic;

namespace Messages
{
	public class AppSwitch:BaseMessage{
		public long boardId {get;set;}
		public bool isPause {get;set;}
		public bool isMyMove {get;set;}
		public int moveNumber {get;set;}
		public long myTimeRemaining {get;set;}
		public List<string> openedApps {get;set;}
		public AppSwitch() : base(-1L, 1, "", 1400026) {}
	}
	public class ArbiterCallBoardHistory:BaseMessage{
		public long tID {get;set;}
		public long boardId {get;set;}
		public int whiteCallCount {get;set;}
		public int blackCallCount {get;set;}
		public int arbiterCallCount {get;set;}
		public ArbiterCallBoardHistory() : base(-1L, 1, "", 1400032) {}
	}
	/// <summary>
	/// Keeps separate int time changes for white and black, each reading 0 when unset.
	/// attendedArbiterCalls is a list of long ids, null until assigned.
	/// </summary>
	public class ArbiterCallHistory:BaseMessage{
		public ArbiterCallResponse callResponse {get;set;}
		public List<long> attendedArbiterCalls {get;set;}
		public int timeTakenInSecs {get;set;}
		public string resolution {get;set;}
		public int winType {get;set;}
		public int whiteTimeChangeInSecs {get;set;}
		public int blackTimeChangeInSecs {get;set;}
		public ArbiterCallHistory() : base(-1L, 1, "", 1400031) {}
	}
	public class ArbiterCallHistoryResponse:BaseMessage{
		public List<ArbiterCallHistory> completedCalls {get;set;}
		public ArbiterCallHistoryResponse() : base(-1L, 1, "", 1400049) {}
	}
	public class ArbiterCallingAnotherArbiter:BaseMessage{
		public long tID {get;set;}
		public int callID {get;set;}
		public long boardId {get;set;}
		public List<long> callingArbiters {get;set;}
		public ArbiterCallingAnotherArbiter() : base(-1L, 1, "", 1400033) {}
	}
}
