/*
 * Keeps a master list of user rows sorted by userType (highest first), then by name. A filtered
 * copy of that list feeds the dynamic scroll view. SetUsersList builds the master list from
 * profiles plus the institution's chat groups read through SQLConnection. UpdateUserInfo and
 * RemoveUser edit the list and refilter. HandleChatGroup changes batch lists in place and flags
 * rows to redraw. Each method that takes searchString ends in OnSearchUser, which rebuilds the
 * filtered list and resets DataList.
 */
using UnityEngine;
using System.Collections.Generic;
using Messages;
using static SQLiteConstants;

public class UsersScrollPanel : MonoBehaviour
{
    [SerializeField] private GameObject listHolder;
    [SerializeField] private GameObject itemPrototype;
    [SerializeField] private Mosframe.DynamicScrollView userScrollPanelDynamicScrollView;
    
    /// <summary>
    /// Master list of every user row, re-sorted after each add or update.
    /// </summary>
    public List<UserLinkPrefabData> dynamicScrollDataList = new List<UserLinkPrefabData>();
    /// <summary>
    /// Rows that match the last search; these become the scroll view's data.
    /// </summary>
    public List<UserLinkPrefabData> filteredDynamicScrollDataList = new List<UserLinkPrefabData>();

    private void Start()
    {
        // Matches the parent's width at start.
        ViewUtils.SetWidth(transform, ((RectTransform)transform.parent).rect.width);
    }

    public void SetPanelType(MessageDataConstants.PuzzleListType userListType)
    {
        
    }

    public void SetUsersList(List<BasicPlayerProfile> userDataList, string searchString)
    {
        dynamicScrollDataList.Clear();
        // The scroll view is initialized with the row prototype each time the list is rebuilt.
        userScrollPanelDynamicScrollView.Initialize(itemPrototype.transform as RectTransform);

        // Only non-single-user groups of the current institution count as batches.
        List<ChatGroup> userGroupList = SQLConnection.Instance.GetChatGroupList(UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);

        foreach (BasicPlayerProfile bpp in userDataList)
        {
            List<ChatGroup> joinedBatches = new List<ChatGroup>();
            foreach (ChatGroup group in userGroupList)
            {
                // A player counts as joined if they are an admin or a member. The continue stops a
                // group from being added twice for an admin who is also a member.
                if (group.adminList.Contains(bpp.playerId))
                {
                    joinedBatches.Add(group);
                    continue;
                }
                foreach (PlayerChat chat in group.membersList)
                {
                    if (chat.playerId == bpp.playerId)
                    {
                        joinedBatches.Add(group);
                        break;
                    }
                }
            }

            UserLinkPrefabData userListData = new UserLinkPrefabData();
            userListData.basicPlayerProfile = bpp;
            userListData.joinedBatches = joinedBatches;
            userListData.SetItemSize();
            dynamicScrollDataList.Add(userListData);
        }
        // Sorted before filtering so the filtered list keeps the same order.
        dynamicScrollDataList.Sort(sortProfiles);
        OnSearchUser(searchString);
    }

    public void UpdateUserInfo(BasicPlayerProfile profile, bool addNewUser, string searchString)
    {
        if (addNewUser)
        {
            // A new user starts with an empty batch list, so the row shows "Not assigned to any
            // batch." until HandleChatGroup adds groups.
            UserLinkPrefabData data = new UserLinkPrefabData();
            data.basicPlayerProfile = profile;
            data.joinedBatches = new List<ChatGroup>(); //it will be handled later
            data.SetItemSize();
            dynamicScrollDataList.Add(data);
        }
        else
        {
            // An update replaces only the profile and keeps the existing batch list. An unknown ID
            // changes nothing but the order and the filter.
            foreach (UserLinkPrefabData data in dynamicScrollDataList)
            {
                if (data.basicPlayerProfile.playerId == profile.playerId)
                {
                    data.basicPlayerProfile = profile;
                    break;
                }
            }
        }

        dynamicScrollDataList.Sort(sortProfiles);
        OnSearchUser(searchString);
    }

    /// <summary>
    /// For each user: if the group's membersList contains them, the group is added when its ID is
    /// missing. If not, the group is removed by ID. Only membersList is checked here, while
    /// SetUsersList also counts adminList. Changed rows raise myBatchListChanged for the row's
    /// Update.
    /// </summary>
    public void HandleChatGroup(ChatGroup chatGroup)
    {
        foreach(UserLinkPrefabData data in dynamicScrollDataList)
        {
            bool hasPlayerInGroup = false;
            foreach(PlayerChat pp in chatGroup.membersList)
            {
                if(pp.playerId == data.basicPlayerProfile.playerId)
                {
                    hasPlayerInGroup = true;

                    bool containsGroup = false;
                    foreach(ChatGroup cg in data.joinedBatches)
                    {
                        if(cg.groupId == chatGroup.groupId)
                        {
                            containsGroup = true;
                            break;
                        }
                    }
                    if (containsGroup)
                        break;
                    else
                    {
                        data.joinedBatches.Add(chatGroup);
                        data.myBatchListChanged = true;
                        break;
                    }
                }
            }

            if (!hasPlayerInGroup)
            {
                foreach(ChatGroup cg in data.joinedBatches)
                {
                    if(cg.groupId == chatGroup.groupId)
                    {
                        // The loop exits right after the removal, because changing a list during
                        // foreach would throw on the next step.
                        data.joinedBatches.Remove(cg);
                        data.myBatchListChanged = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Higher userType comes first, because the arguments are swapped in CompareTo. Equal types are
    /// ordered by name, ignoring case: userType 2 comes before 1, and "amy" before "Bob".
    /// </summary>
    private int sortProfiles(UserLinkPrefabData player1, UserLinkPrefabData player2)
    {
        if (player1.basicPlayerProfile.userType == player2.basicPlayerProfile.userType)
        {
            return string.Compare(player1.basicPlayerProfile.name, player2.basicPlayerProfile.name, System.StringComparison.OrdinalIgnoreCase);
        }
        else
        {
            return player2.basicPlayerProfile.userType.CompareTo(player1.basicPlayerProfile.userType);
        }
    }

    public void RemoveUser(long playerID, string searchString)
    {
        // Removes the first row with that ID. If none matches, the list only refilters.
        for (int i = 0; i < dynamicScrollDataList.Count; i++)
        {
            if (playerID == dynamicScrollDataList[i].basicPlayerProfile.playerId)
            {
                dynamicScrollDataList.RemoveAt(i);
                break;
            }
        }
        OnSearchUser(searchString);
    }

    public void OnSearchUser(string searchString)
    {
        filteredDynamicScrollDataList.Clear();
        // A null or blank search shows every row.
        if (searchString == null || searchString.Trim().Length == 0)
        {
            foreach (UserLinkPrefabData data in dynamicScrollDataList)
            {
                filteredDynamicScrollDataList.Add(data);
            }
        }
        else
        {
            foreach (UserLinkPrefabData data in dynamicScrollDataList)
            {
                if (data.HasSearchString(searchString))
                {
                    filteredDynamicScrollDataList.Add(data);
                }
            }
        }
        userScrollPanelDynamicScrollView.DataList = getDataList(filteredDynamicScrollDataList);
    }

    /// <summary>
    /// Copies the rows into a list of the base type that DataList takes. A null input gives an
    /// empty list.
    /// </summary>
    private List<Mosframe.DynamicScrollViewData> getDataList(List<UserLinkPrefabData> usersdynamicScrollViewUserList)
    {
        List<Mosframe.DynamicScrollViewData> datalist = new List<Mosframe.DynamicScrollViewData>();
        if (usersdynamicScrollViewUserList != null)
        {
            foreach (UserLinkPrefabData data in usersdynamicScrollViewUserList)
            {
                datalist.Add(data);
            }
        }

        return datalist;
    }
}
