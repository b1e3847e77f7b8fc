/*
 * Keeps the chat group list. chatGroupList holds one row per group. refreshList sorts it, newest
 * chat first then by name, copies the rows matching the search into filteredList and gives them to
 * the scroll view. Methods that add, remove or update rows call refreshList. The selection and
 * icon methods only set flags on the rows and do not re-sort or re-filter.
 */
using System.Collections.Generic;
using UnityEngine;
using Mosframe;
using Messages;

public class ChatGroupListWindow : MonoBehaviour {
    [SerializeField] private DynamicScrollView dynamicScrollView;
    [SerializeField] private ChatGroupRow rowPrototype;

    /// <summary>
    /// This is every known group. filteredList mirrors what is currently shown.
    /// </summary>
    private List<ChatGroupListWindowData> chatGroupList = new List<ChatGroupListWindowData>();
    private List<ChatGroupListWindowData> filteredList = new List<ChatGroupListWindowData>();
    private string searchString = "";

    private void Awake() {
        dynamicScrollView.Initialize((RectTransform)rowPrototype.transform);
    }

    /// <summary>
    /// All rows are replaced. Each group takes the chat with the greatest sentTime for its id from
    /// latestChatList, and equal times keep the first one found.
    /// </summary>
    public void SetChatGroups(List<ChatGroup> chatGroups, List<SingleChat> latestChatList) {
        chatGroupList.Clear();
        foreach (ChatGroup chatGroup in chatGroups) {
            ChatGroupListWindowData data = new ChatGroupListWindowData();
            data.chatGroup = chatGroup;
            data.unreadCount = SQLConnection.Instance.GetUnreadChatCount(chatGroup.groupId);
            foreach (SingleChat singleChat in latestChatList) {
                if (singleChat.groupId == chatGroup.groupId && (data.latestChat == null || singleChat.sentTime > data.latestChat.sentTime)) {
                    data.latestChat = singleChat;
                }
            }
            chatGroupList.Add(data);
        }
        refreshList();
    }

    /// <summary>
    /// A known group is updated in place and an unknown one is appended. Its latest chat and unread
    /// count are left as they were.
    /// </summary>
    public void AddNewChatGroup(ChatGroup chatGroup) {
        ChatGroupListWindowData data = getData(chatGroup.groupId);
        if (data == null) {
            data = new ChatGroupListWindowData();
            chatGroupList.Add(data);
        }
        data.chatGroup = chatGroup;
        data.dataChanged = true;
        refreshList();
    }

    /// <summary>
    /// An unknown id is ignored and nothing is refreshed.
    /// </summary>
    public void DeleteGroup(long groupId) {
        ChatGroupListWindowData data = getData(groupId);
        if (data != null) {
            chatGroupList.Remove(data);
            refreshList();
        }
    }

    public void SetLatestChat(SingleChat singleChat) {
        ChatGroupListWindowData data = getData(singleChat.groupId);
        // A chat for a group not yet listed loads the group from SQLConnection. If that fails, the
        // chat is dropped.
        if (data == null) {
            ChatGroup chatGroup = SQLConnection.Instance.GetChatGroup(singleChat.groupId);
            if (chatGroup == null) {
                return;
            }
            data = new ChatGroupListWindowData();
            data.chatGroup = chatGroup;
            chatGroupList.Add(data);
        }
        data.latestChat = singleChat;
        // The selected group keeps zero unread. Others re-read the count from SQLConnection.
        data.unreadCount = data.isSelected ? 0 : SQLConnection.Instance.GetUnreadChatCount(singleChat.groupId);
        data.dataChanged = true;
        refreshList();
    }

    /// <summary>
    /// This uses the filtered list, so with a search active it opens the newest matching group. It
    /// does nothing when no row is shown.
    /// </summary>
    public void SelectFirstChatGroup() {
        if (filteredList.Count > 0) {
            ChatController.Instance.ChangeScreenToChatPanel(filteredList[0].chatGroup, false);
        }
    }

    /// <summary>
    /// Every row is marked changed. Only the matching group is selected and has its unread count
    /// zeroed.
    /// </summary>
    public void SelectChatRow(ChatGroup chatGroup) {
        foreach (ChatGroupListWindowData data in chatGroupList) {
            bool isSelected = data.chatGroup.groupId == chatGroup.groupId;
            if (isSelected) {
                data.unreadCount = 0;
            }
            data.isSelected = isSelected;
            data.dataChanged = true;
        }
    }

    public void ClearAllSelection() {
        // Only rows that were selected are marked changed.
        foreach (ChatGroupListWindowData data in chatGroupList) {
            if (data.isSelected) {
                data.isSelected = false;
                data.dataChanged = true;
            }
        }
    }

    public void OnSearchInput(string searchString) {
        // Null becomes empty and the text is trimmed before filtering.
        this.searchString = searchString == null ? "" : searchString.Trim();
        refreshList();
    }

    public void UpdateNewChatGroupIcon(long groupId) {
        ChatGroupListWindowData data = getData(groupId);
        if (data != null) {
            // The flag is set without a refresh. Unknown ids are ignored.
            data.groupIconChanged = true;
        }
    }

    /// <summary>
    /// This is a linear search that returns the first row with the id, or null.
    /// </summary>
    private ChatGroupListWindowData getData(long groupId) {
        foreach (ChatGroupListWindowData data in chatGroupList) {
            if (data.chatGroup.groupId == groupId) {
                return data;
            }
        }
        return null;
    }

    private void refreshList() {
        // Example: times 500, 300, 0 sort as 500, 300, 0. Two groups at time 0, such as groups
        // with no chat, fall back to a case-insensitive name order.
        chatGroupList.Sort((data1, data2) => {
            if (data1.LatestChatTime != data2.LatestChatTime) {
                return data2.LatestChatTime.CompareTo(data1.LatestChatTime);
            }
            return string.Compare(data1.chatGroup.groupName, data2.chatGroup.groupName, System.StringComparison.OrdinalIgnoreCase);
        });
        filteredList.Clear();
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        foreach (ChatGroupListWindowData data in chatGroupList) {
            // Item sizes are set only for rows that pass the filter.
            if (searchString.Length == 0 || data.HasSearchString(searchString)) {
                data.SetItemSize();
                filteredList.Add(data);
                dataList.Add(data);
            }
        }
        dynamicScrollView.DataList = dataList;
    }
}
