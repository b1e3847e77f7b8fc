/*
 * Chat messages. Each class is a set of properties built on BaseMessage, or on BasePlayer for
 * PlayerChat. Every parameterless constructor passes the same player, type and session values plus
 * a message id. Within this file the ids run from 1200001 to 1200025 and no two are alike. The
 * types nest: a ChatGroupList holds ChatGroup objects, each ChatGroup holds PlayerChat members,
 * and a ChatList holds SingleChat entries. List properties have no initializer, so they are null
 * until a sender or deserializer assigns them.
 */
using System.Collections.Generic;

namespace Messages
{
	/// <summary>
	/// Members arrive as full PlayerChat records, while adminList holds bare long ids. The two
	/// lists have different shapes and are filled independently.
	/// </summary>
	public class ChatGroup:BaseMessage{
		public long groupId {get;set;}
		public int institutionId {get;set;}
		public string groupName {get;set;}
		public bool isSingleUser {get;set;}
		public List<PlayerChat> membersList {get;set;}
		public List<long> adminList {get;set;}
		public string groupImage {get;set;}
		public ChatGroup() : base(-1L, 1, "", 1200005) {}
	}
	public class ChatGroupList:BaseMessage{
		public List<ChatGroup> chatGroupList {get;set;}
		public ChatGroupList() : base(-1L, 1, "", 1200004) {}
	}
	public class ChatList:BaseMessage{
		public List<SingleChat> chatList {get;set;}
		public ChatList() : base(-1L, 1, "", 1200003) {}
	}
	public class CreateGroup:BaseMessage{
		public int institutionId {get;set;}
		public string groupName {get;set;}
		public string groupImage {get;set;}
		public CreateGroup() : base(-1L, 1, "", 1200018) {}
	}
	/// <summary>
	/// The request and its reply both carry only groupId. The message ids 1200023 and 1200024 and
	/// the class names are the only difference between them.
	/// </summary>
	public class DissolveChatGroupReq:BaseMessage{
		public long groupId {get;set;}
		public DissolveChatGroupReq() : base(-1L, 1, "", 1200023) {}
	}
	public class DissolveChatGroupRes:BaseMessage{
		public long groupId {get;set;}
		public DissolveChatGroupRes() : base(-1L, 1, "", 1200024) {}
	}
	public class ExitGroup:BaseMessage{
		public long groupId {get;set;}
		public ExitGroup() : base(-1L, 1, "", 1200015) {}
	}
	public class GetAllMyAcademyGroups:BaseMessage{
		public int institutionId {get;set;}
		public GetAllMyAcademyGroups() : base(-1L, 1, "", 1200020) {}
	}
	/// <summary>
	/// Repeats institutionId beside the group list, so the reply names the institution it answers
	/// for. Its id 1200021 sits directly after GetAllMyAcademyGroups at 1200020.
	/// </summary>
	public class GotAllMyAcademyGroups:BaseMessage{
		public int institutionId {get;set;}
		public List<ChatGroup> chatGroupList {get;set;}
		public GotAllMyAcademyGroups() : base(-1L, 1, "", 1200021) {}
	}
	public class InitiateSingleChat:BaseMessage{
		public long recepientId {get;set;}
		public int institutionId {get;set;}
		public InitiateSingleChat() : base(-1L, 1, "", 1200017) {}
	}
	public class MakeUserAdmin:BaseMessage{
		public long groupId {get;set;}
		public long userId {get;set;}
		public MakeUserAdmin() : base(-1L, 1, "", 1200013) {}
	}
	/// <summary>
	/// Adds no fields to BasePlayer. It exists to pass message id 1200009 instead of the default id
	/// 0 that BasePlayer's constructor would use.
	/// </summary>
	public class PlayerChat:BasePlayer{
		public PlayerChat() : base(-1L, 1, "", 1200009) {}
	}
	public class RemoveUserAdmin:BaseMessage{
		public long groupId {get;set;}
		public long userId {get;set;}
		public RemoveUserAdmin() : base(-1L, 1, "", 1200014) {}
	}
	public class RemoveUserFromGroup:BaseMessage{
		public long groupId {get;set;}
		public long userId {get;set;}
		public RemoveUserFromGroup() : base(-1L, 1, "", 1200016) {}
	}
	public class RequestChatGroup:BaseMessage{
		public long groupId {get;set;}
		public RequestChatGroup() : base(-1L, 1, "", 1200007) {}
	}
	public class RequestChats:BaseMessage{
		public long latestReceivedTime {get;set;}
		public RequestChats() : base(-1L, 1, "", 1200006) {}
	}
	public class RequestGroupChats:BaseMessage{
		public long recentChatId {get;set;}
		public long groupId {get;set;}
		public RequestGroupChats() : base(-1L, 1, "", 1200008) {}
	}
	/// <summary>
	/// replyChatId is a plain long, so a chat sent without setting it carries 0 there.
	/// </summary>
	public class SendChat:BaseMessage{
		public long groupId {get;set;}
		public string message {get;set;}
		public long replyChatId {get;set;}
		public SendChat() : base(-1L, 1, "", 1200002) {}
	}
	/// <summary>
	/// Holds message, image, voice and gameLink side by side in one record. chatType is a plain int
	/// whose values are not defined in this file.
	/// </summary>
	public class SingleChat:BaseMessage{
		public long chatId {get;set;}
		public long groupId {get;set;}
		public PlayerChat chatOwner {get;set;}
		public int chatType {get;set;}
		public string replyPlayerName {get;set;}
		public string replyText {get;set;}
		public long replyChatId {get;set;}
		public ChatGameLink gameLink {get;set;}
		public string image {get;set;}
		public string voice {get;set;}
		public string message {get;set;}
		public long sentTime {get;set;}
		public SingleChat() : base(-1L, 1, "", 1200001) {}
	}
	/// <summary>
	/// Names one player by selectedPlayerId and carries two separate lists of long ids. Either list
	/// is null unless assigned.
	/// </summary>
	public class UpdateUserBatches:BaseMessage{
		public long selectedPlayerId {get;set;}
		public List<long> removeGroupsFrom {get;set;}
		public List<long> addGroupsTo {get;set;}
		public UpdateUserBatches() : base(-1L, 1, "", 1200025) {}
	}
}
