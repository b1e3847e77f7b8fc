/*
 * A message carrying a group id and a user id, sent under the ADDUSERTOGROUP id.
 */
namespace Messages
{
	public class AddUserToGroup:BaseMessage{
		public long groupId {get;set;}
		public long userId {get;set;}
		public AddUserToGroup() : base(-1L, 1, "", MessageIDConstants.ADDUSERTOGROUP) {}
	}
}
