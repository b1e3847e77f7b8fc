/*
 * A message carrying a template id and a list of group ids; groupIds is null until set.
 */
using System.Collections.Generic;

namespace Messages
{
	public class BroadCastNewGameRequest:BaseMessage{
		public long templateId {get;set;}
		public List<long> groupIds {get;set;}
		public BroadCastNewGameRequest() : base(-1L, 1, "", MessageIDConstants.BROADCASTNEWGAMEREQUEST) {}
	}
}
