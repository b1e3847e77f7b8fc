/*
 * Builds the scrollable list of student groups a coach can pick players from and tracks which
 * players are selected. CreateBatchList loads the institution's groups from the local database,
 * splits them and turns each into a row. Each row holds at least one member who is not excluded
 * and passes the row's eligibility check. Selection changes, search and FillData are forwarded to
 * every row's data, and GetSelectedStudentsList collects the selected ids from all rows.
 */
using Messages;
using Mosframe;
using System.Collections.Generic;
using UnityEngine;

public class StudentsGroupSelectionListView : MonoBehaviour {
    [SerializeField] private DynamicScrollView dynamicScrollView;
    [SerializeField] private GameObject viewPrototype;

    [SerializeField] private List<CoachingSelectedGroupView> addingStudentsList;
    [SerializeField] private CoachingSelectedGroupView attendingStudentsView;
    [SerializeField] private GameObject addingStudentsHolder;

    public List<CoachingSelectedGroupViewPanelData> coachingSelectedGroupViewDataList = new List<CoachingSelectedGroupViewPanelData>();
    public List<CoachingSelectedGroupViewPanelData> filtereddDataList = new List<CoachingSelectedGroupViewPanelData>();

    public void CreateBatchList(bool addingToTheTournament = false, TournamentCategory currentCategory = null, List<long> excludePlayers = null)
    {
        // A null exclusion list becomes empty, and the same list object is shared by every row.
        if (excludePlayers == null) excludePlayers = new List<long>();
        List<ChatGroup> chatGroupList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, 1, addingToTheTournament);
        int chatGroupListCount;
        // For tournaments, the default chat group is replaced by one group per leading character.
        // Names are matched case-sensitively against the first 36 characters of the string, digits
        // then uppercase letters, and buckets with no members are dropped.
        if (addingToTheTournament)
        {
            foreach (ChatGroup chatGroup in chatGroupList)
            {
                if (chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID)
                {
                    // Removing inside the foreach is followed by break, so the enumeration never
                    // continues after the list changes.
                    chatGroupList.Remove(chatGroup);
                    List<ChatGroup> capChatGroupList = new List<ChatGroup>();
                    for (int i = 0; i < 36; i++)
                    {
                        var newChatGroup = new ChatGroup
                        {
                            groupName = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$"[i] + "",
                            groupId = -1,
                            membersList = new List<PlayerChat>()
                        };
                        foreach (PlayerChat playerChat in chatGroup.membersList)
                        {
                            string firstLetter = playerChat.name[0] + "";
                            if (firstLetter.Equals(""+"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$"[i]))
                            {
                                newChatGroup.membersList.Add(playerChat);
                            }
                        }
                        if (newChatGroup.membersList.Count > 0)
                        {
                            capChatGroupList.Add(newChatGroup);
                        }
                    }
                    if (capChatGroupList.Count > 0) { 
                        chatGroupList.AddRange(capChatGroupList);
                    }
                    break;
                }
            }
        }
        chatGroupListCount = chatGroupList.Count;
        // Any group with more than 35 members is replaced in place by numbered chunks named "Name
        // - 1", "Name - 2" and so on, each with groupId -1.
        for(int i = 0; i< chatGroupListCount; i++)
        {
            ChatGroup chatGroup = chatGroupList[i];
            int playerCount = chatGroup.membersList.Count;
            if(playerCount > 35)
            {
                chatGroupList.RemoveAt(i);
                if(i>0) i--;
                chatGroupListCount--;
                int maxPlayerCountPerGroup = 30;
                bool found = false;
                while (!found)
                {
                    // Looks for the largest chunk size, from 30 down, whose remainder is smaller
                    // than the chunk count, so the remainder can go one extra player to the first
                    // chunks. For example, 40 members stop at size 20, giving 20 and 20, and 65
                    // members stop at size 21 with 2 left, giving 22, 22 and 21.
                    int groupCount = playerCount / maxPlayerCountPerGroup;
                    int remaining = playerCount % maxPlayerCountPerGroup;
                    if(remaining < groupCount)
                    {
                        found = true;
                    }
                    else
                    {
                        maxPlayerCountPerGroup--;
                        // If no size above 15 fits, the search settles on chunks of 30 with one
                        // more chunk and no remainder.
                        if (maxPlayerCountPerGroup <= 15)
                        {
                            maxPlayerCountPerGroup = 30;
                            remaining = 0;
                            groupCount += 1;
                            found = true;
                        }
                    }
                    if (found)
                    {
                        int startPosition = 0;
                        for(int j = 0; j < groupCount; j++)
                        {
                            int nextCount = maxPlayerCountPerGroup;
                            if(remaining > 0)
                            {
                                nextCount += 1;
                                remaining -= 1;
                            }
                            ChatGroup newChatGroup = new ChatGroup
                            {
                                groupName = chatGroup.groupName + " - " + (j + 1),
                                groupId = -1,
                                membersList = chatGroup.membersList.GetRange(startPosition, nextCount)
                            };
                            try
                            {
                                // List.Insert throws when the index is past the end, and the catch
                                // then appends the chunk instead.
                                chatGroupList.Insert(i, newChatGroup);
                            }
                            catch (System.Exception)
                            {
                                chatGroupList.Add(newChatGroup);
                            }
                            // i and the count move past each inserted chunk, so the loop does not
                            // re-examine the new chunks.
                            i++;
                            chatGroupListCount++;
                            startPosition += nextCount;
                        }
                    }
                }
            }
        }
        int addingStudentsListCount = addingStudentsList.Count;
        coachingSelectedGroupViewDataList.Clear();
        // The prototype is set on the scroll view before DataList is assigned at the end.
        dynamicScrollView.Initialize(viewPrototype.transform as RectTransform);
        for (int i = 0; i < chatGroupList.Count; i++)
        {
            CoachingSelectedGroupViewPanelData rowData = new CoachingSelectedGroupViewPanelData();
            foreach (PlayerChat playerChat in chatGroupList[i].membersList)
            {
                // The row's fields are set before IsPlayerEligible is asked. A group gets a row at
                // its first non-excluded eligible member, after which the loop stops.
                if (!excludePlayers.Contains(playerChat.playerId))
                {
                    rowData.chatGroup = chatGroupList[i];
                    rowData.excludedPlayerList = excludePlayers;
                    rowData.displayWidth = GameConstants.TOTAL_SCREEN_WIDTH - 105;
                    rowData.selectionCallBack = onPlayerSelectionChange;
                    rowData.addCoach = addingToTheTournament;
                    rowData.currentCategory = currentCategory;
                    if (rowData.IsPlayerEligible(playerChat))
                    {
                        coachingSelectedGroupViewDataList.Add(rowData);
                        break;
                    }
                }
            }
        }
        dynamicScrollView.DataList = getDataList(coachingSelectedGroupViewDataList);
    }

    /// <summary>
    /// Every row gets its own copy of the ids, so a change made by one row reaches all rows,
    /// including other rows holding the same player.
    /// </summary>
    private void onPlayerSelectionChange(bool isSelect, bool callbackAfterSelection, params long[] playersList)
    {
        int addingStudentsListCount = playersList.Length;
        if (coachingSelectedGroupViewDataList != null)
        {
            foreach (CoachingSelectedGroupViewPanelData rowData in coachingSelectedGroupViewDataList)
            {
                rowData.OnPlayerSelectionChange(new List<long>(playersList), isSelect);
            }
        }
    }

    /// <summary>
    /// In view-only state the list is hidden and only the joined players are shown. Otherwise the
    /// joined players are marked selected in every row.
    /// </summary>
    public void FillData(List<long> joinedPlayers, ValueConstants.PopupState popupState)
    {
        if (popupState == ValueConstants.PopupState.OnlyView)
        {
            addingStudentsHolder.SetActive(false);
            attendingStudentsView.gameObject.SetActive(true);
            attendingStudentsView.SetUserData(joinedPlayers, false);
        }
        else
        {
            foreach (CoachingSelectedGroupViewPanelData rowData in coachingSelectedGroupViewDataList)
            {
                rowData.OnPlayerSelectionChange(joinedPlayers, true);
            }
        }
    }

    /// <summary>
    /// Each row's item size is set before the row is handed to the scroll view. A null list gives
    /// an empty result.
    /// </summary>
    private List<DynamicScrollViewData> getDataList(List<CoachingSelectedGroupViewPanelData> coachingSelectedGroupViewDataList)
    {
        List<DynamicScrollViewData> dataList = new List<DynamicScrollViewData>();
        if (coachingSelectedGroupViewDataList != null)
        {
            foreach (CoachingSelectedGroupViewPanelData rowData in coachingSelectedGroupViewDataList)
            {
                rowData.SetItemSize();
                dataList.Add(rowData);
            }
        }
        return dataList;
    }

    public void OnSearch(string searchText)
    {
        // Filtering always starts from the full row list, so a new search is not limited to the
        // previous results.
        filtereddDataList.Clear();
        foreach (CoachingSelectedGroupViewPanelData rowData in coachingSelectedGroupViewDataList)
        {
            // The search text is stored on each row whether it matches or not.
            rowData.searchString = searchText;
            if (rowData.SearchFound(searchText))
            {
                filtereddDataList.Add(rowData);
            }
        }

        dynamicScrollView.DataList = getDataList(filtereddDataList);
    }

    /// <summary>
    /// The same player can sit in several rows, so ids are added only once, in first-seen order.
    /// </summary>
    public List<long> GetSelectedStudentsList()
    {
        List<long> selectedStudentsList = new List<long>();
        foreach (CoachingSelectedGroupViewPanelData rowData in coachingSelectedGroupViewDataList)
        {
            for(int j = 0; j < rowData.selectedIdList.Count; j++)
            {
                if (!selectedStudentsList.Contains(rowData.selectedIdList[j]))
                {
                    selectedStudentsList.Add(rowData.selectedIdList[j]);
                }
            }
        }
        return selectedStudentsList;
    }

    /// <summary>
    /// Restores the adding layout and clears the adding views. The row data and selections held in
    /// the lists are left untouched.
    /// </summary>
    public void ClearAll()
    {
        addingStudentsHolder.gameObject.SetActive(true);
        attendingStudentsView.gameObject.SetActive(false);
        if (addingStudentsList != null)
        {
            foreach (var addingStudentsListView in addingStudentsList)
            {
                addingStudentsListView.ClearAll();
            }
        }
    }
}
