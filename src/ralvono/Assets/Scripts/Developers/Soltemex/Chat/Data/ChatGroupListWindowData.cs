/*
 * Holds the row data for one chat group in the group list. It carries the group, its newest chat,
 * the unread count and flags the list uses for selection and redraws. A case-insensitive search
 * test and a fixed row height of 120 are also provided.
 */
using Messages;
using Mosframe;

public class ChatGroupListWindowData : DynamicScrollViewData {
    public ChatGroup chatGroup;
    public SingleChat latestChat;
    public int unreadCount;
    public bool isSelected;
    public bool dataChanged;
    public bool groupIconChanged;

    public long LatestChatTime {
        // A group with no chat counts as time 0, so it sorts after groups that have chats.
        get { return latestChat != null ? latestChat.sentTime : 0; }
    }

    public bool HasSearchString(string searchString) {
        // A match is a case-insensitive substring of the group name or of any member's name. Null
        // names are skipped, and a null member list matches on the name only.
        if (chatGroup.groupName != null && chatGroup.groupName.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1) {
            return true;
        }
        if (chatGroup.membersList != null) {
            foreach (PlayerChat member in chatGroup.membersList) {
                if (member.name != null && member.name.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1) {
                    return true;
                }
            }
        }
        return false;
    }

    public override void SetItemSize() {
        itemSize = 120;
    }
}
