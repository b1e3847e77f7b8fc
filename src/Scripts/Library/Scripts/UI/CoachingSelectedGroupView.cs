/*
 * Shows one chat group as a row in a dynamic scroll view. The row has a header with the count of
 * eligible members, a grid of pooled per-player selection views and a tri-state select-all
 * checkbox. The scroll view passes a panel-data object to onUpdateItem, and the view keeps it.
 * Update polls two flags on that shared object, so outside code can ask for a selection or
 * checkbox resync on the next frame. setGroupData and ShowList both fill the same pool of views:
 * they reuse existing views, clone the first one when more are needed, and clear or hide the rest,
 * so playersList needs at least one view to act as the template.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Mosframe;
using Messages;
using UnityEngine.EventSystems;

public class CoachingSelectedGroupView : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField]
    GridLayoutGroup gridLayout;
    [SerializeField]
    Text headerText;
    [SerializeField]
    RectTransform panelSize;
    [SerializeField]
    List<CoachingSelectingUserView> playersList;
    [SerializeField]
    GameObject halfSelectionMark, selectAllRightMark;

    ChatGroup chatGroup;
    CoachingSelectingUserView.UserSelectCallback playerSelectionChangeCallback;

    CoachingSelectedGroupViewPanelData coachingSelectedGroupViewPanelData;

    /// <summary>
    /// In landscape, sets the grid's side padding to 10 and aligns cells top-left. Nothing changes
    /// when gridLayout is unassigned.
    /// </summary>
    protected override void Awake()
    {
        if (GlobalData.Instance.IsLandscape)
        {
            if(gridLayout != null)
            {
                gridLayout.padding.left = 10;
                gridLayout.padding.right = 10;
                gridLayout.childAlignment = TextAnchor.UpperLeft;
            }
        }
    }

    /// <summary>
    /// The cast throws if the scroll view passes data of another type. The data is stored before
    /// setGroupData runs, because setGroupData reads the eligibility check, category and search
    /// string from it. After the rebuild, every id in selectedIdList is reselected and the checkbox
    /// is refreshed.
    /// </summary>
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        coachingSelectedGroupViewPanelData = (CoachingSelectedGroupViewPanelData)data;
     
        ViewUtils.SetWidth(transform, coachingSelectedGroupViewPanelData.displayWidth);
        setGroupData(coachingSelectedGroupViewPanelData.chatGroup, coachingSelectedGroupViewPanelData.selectionCallBack);

        for(int i =0; i < coachingSelectedGroupViewPanelData.selectedIdList.Count; i++)
        {
            OnPlayerSelectionChange(coachingSelectedGroupViewPanelData.selectedIdList[i],true);
        }

        HandleCheckbox();
    }

    private void Update()
    {
        if (coachingSelectedGroupViewPanelData != null)
        {
            // Each flag is reset after it is handled, so a request set by other code runs exactly
            // once, on the next frame.
            if (coachingSelectedGroupViewPanelData.onPlayerSelectionChange == true)
            {
                OnplayerSelectionChange();
                coachingSelectedGroupViewPanelData.onPlayerSelectionChange = false;
            }
            if (coachingSelectedGroupViewPanelData.handleCheckBox == true)
            {
                HandleCheckbox();
                coachingSelectedGroupViewPanelData.handleCheckBox = false;
            }
        }
    }

    public void callSelectedIds(List<long> list)
    {
        // GetSelectedIDs appends to the list it is given and returns that same list. The stored
        // list is therefore the caller's list, with the currently selected ids merged in.
        coachingSelectedGroupViewPanelData.selectedIdList = GetSelectedIDs(list);
    }

    public void SetCoachList(bool canSelect)
    {
        List<BasePlayer> users = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, false, true, true);

        // selectMe is true, so the current player's view starts selected.
        ShowList(users, true, canSelect,true, null);
    }

    public void SetUserData(List<long> playerIdList, bool canSelect)
    {
        // Keeps only profiles whose playerId is in playerIdList, in profile order. A null profile
        // list gives an empty grid.
        List<BasePlayer> users = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true, true);
        List<BasePlayer> coaches = new List<BasePlayer>();
        if (users != null)
        {
            foreach (BasePlayer player in users)
            {
                if (playerIdList.Contains(player.playerId))
                {
                    coaches.Add(player);
                }
            }
        }
        ShowList(coaches, false, canSelect, true, null);
    }

    /// <summary>
    /// Uses three loops. It reuses the first min(userCount, inUseCount) views, clones extra views
    /// for the surplus users, and hides the leftover views. For example, 5 users and 3 views reuse
    /// views 0–2 and add 2 clones; 2 users and 3 views hide view 2.
    /// </summary>
    public void ShowList(List<BasePlayer> userList, bool selectMe, bool canSelect, bool selectMultiple = true, CoachingSelectingUserView.UserSelectCallback playerSelectionChangeCallback = null)
    {
        int userCount = userList.Count;
        int inUseCount = playersList.Count;

        int activeCount = (userCount < inUseCount) ? userCount : inUseCount;
        CoachingSelectingUserView.UserSelectCallback callback = null;
        // Only in single-select mode do the views get a callback: HandleSingleSelection, which
        // then forwards to the supplied callback. In multi-select mode the views get null.
        if (!selectMultiple)
        {
            callback = HandleSingleSelection;
            this.playerSelectionChangeCallback = playerSelectionChangeCallback;
        }

        for (int i = 0; i < activeCount; i++)
        {
            var bp = userList[i];
            bool isMe = (bp.playerId == PlayerInfo.Instance.playerId);
            playersList[i].SetData(userList[i], isMe && selectMe, canSelect, callback);
            // Moving the current player's view to first sibling makes it appear first in the grid.
            // The order of playersList is unchanged.
            if (isMe)
                playersList[i].transform.SetAsFirstSibling();
        }

        for (int i = inUseCount; i < userCount; i++)
        {
            var bp = userList[i];
            bool isMe = (bp.playerId == PlayerInfo.Instance.playerId);
            // Clones view 0 into the same container. Passing false keeps the clone's local layout
            // values instead of its world position.
            CoachingSelectingUserView panel = Instantiate(playersList[0]);
            panel.transform.SetParent(playersList[0].transform.parent, false);
            panel.SetData(userList[i], isMe && selectMe, canSelect, callback);
            if (isMe)
                panel.transform.SetAsFirstSibling();

            playersList.Add(panel);
        }

        for (int i = userCount; i < inUseCount; i++)
        {
            playersList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The params argument shadows the field, so the field is reached through this.playersList.
    /// Only the active view whose ID equals the first id stays selected, and every other active
    /// view is deselected. Deselect events are ignored.
    /// </summary>
    public void HandleSingleSelection(bool isSelect, bool callbackAfterSelection, params long[] playersList)
    {
        if(isSelect && this.playersList != null)
        {
            foreach(CoachingSelectingUserView view in this.playersList)
            {
                if(view.gameObject.activeSelf)
                    view.SelectView((playersList[0] == view.ID));
            }

            if(callbackAfterSelection)
                playerSelectionChangeCallback?.Invoke(isSelect, true, playersList);
        }
    }

    void setGroupData(ChatGroup chatGroup, CoachingSelectingUserView.UserSelectCallback playerSelectionChangeCallback)
    {
        this.chatGroup = chatGroup;
        this.playerSelectionChangeCallback = playerSelectionChangeCallback;
        List<PlayerChat> membersList = new List<PlayerChat>();
        if (this.chatGroup.membersList != null)
        {
            foreach (PlayerChat guest in this.chatGroup.membersList)
            {
                // Only members that pass the panel data's eligibility check are shown. If none
                // pass, the whole row is hidden.
                if(coachingSelectedGroupViewPanelData.IsPlayerEligible(guest))
                    membersList.Add(guest);
            }
        }

        if (membersList.Count <= 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        int userCount = membersList.Count;
        int inUseCount = playersList.Count;

        int activeCount = (userCount < inUseCount) ? userCount : inUseCount;
        // When the panel data has a current category, the current player's view is not
        // preselected. Otherwise it is.
        bool canSelectMe = coachingSelectedGroupViewPanelData != null && coachingSelectedGroupViewPanelData.currentCategory != null;
        for (int i = 0; i < activeCount; i++)
        {
            playersList[i].SetData(membersList[i], !canSelectMe && membersList[i].playerId == PlayerInfo.Instance.playerId, true, this.playerSelectionChangeCallback);
        }

        for (int i = inUseCount; i < userCount; i++)
        {
            CoachingSelectingUserView panel = Instantiate(playersList[0]);
            panel.transform.SetParent(playersList[0].transform.parent, false);
            panel.SetData(membersList[i], !canSelectMe && membersList[i].playerId == PlayerInfo.Instance.playerId, true, this.playerSelectionChangeCallback);
            playersList.Add(panel);
        }

        for (int i = userCount; i < inUseCount; i++)
        {
            playersList[i].ClearPlayer();
        }

        headerText.text = this.chatGroup.groupName + " (" + membersList.Count + " Members)";

        Scene0Controller.Instance.CallAfterDelay(0.01f, () =>
        {
            // The resize waits 0.01 seconds so that the grid's preferredHeight includes the new
            // children. A fixed 75 is added to that height.
            panelSize.sizeDelta = new Vector2(panelSize.sizeDelta.x, 75 + gridLayout.preferredHeight);
        });
        // Reapplies the current search after a rebuild, so reused or cloned views follow the
        // filter that is already active.
        OnSearchInput(coachingSelectedGroupViewPanelData.searchString);
        HandleCheckbox();
    }

    public void OnSearchInput(string searchText)
    {
        // With an empty or null search, every view with a positive ID is shown and the rest are
        // hidden.
        if (searchText == null || searchText.Length == 0)
        {
            foreach (CoachingSelectingUserView child in playersList)
            {
                if (child.ID > 0)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            foreach (CoachingSelectingUserView child in playersList)
            {
                // The player name is lowercased before the Contains check against searchText.
                if (child.PlayerName.Length > 0 && child.PlayerName.ToLower().Contains(searchText))
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Only adds selections and never deselects. Hidden views are skipped.
    /// </summary>
    public void SelectUsers(List<long> selectedUserList)
    {
        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                if (view.gameObject.activeSelf)
                {
                    if (selectedUserList.Contains(view.ID))
                        view.SelectView(true);
                }
            }
        }
        HandleCheckbox();
    }

    /// <summary>
    /// Sets the selection state of the active view whose ID matches. Hidden views are left
    /// untouched.
    /// </summary>
    public void OnPlayerSelectionChange(long playerId, bool isSelect)
    {
        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                if (view.gameObject.activeSelf)
                {
                    if (playerId == view.ID)
                        view.SelectView(isSelect);
                }
            }
        }
    }

    /// <summary>
    /// Unlike OnPlayerSelectionChange, this also updates hidden views. A view is selected exactly
    /// when its ID belongs to a group member and appears in selectedIdList. This costs views ×
    /// members comparisons.
    /// </summary>
    public void OnplayerSelectionChange()
    {
        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                foreach (PlayerChat member in coachingSelectedGroupViewPanelData.chatGroup.membersList)
                {
                    if (member.playerId == view.ID)
                    {
                        if (coachingSelectedGroupViewPanelData.selectedIdList.Contains(view.ID))
                            view.SelectView(true);
                        else
                            view.SelectView(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans views with positive IDs and stops as soon as both a selected and an unselected view
    /// are found. A mix shows the half mark, all selected shows the full mark, and no selected
    /// views shows neither. For example, 3 selected and 1 unselected shows the half mark.
    /// </summary>
    public void HandleCheckbox()
    {
        bool selection = false;
        bool nonSelection = false;
        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                if (view.ID > 0)
                {
                    if (view.IsSelected)
                    {
                        selection = true;
                    }
                    else
                    {
                        nonSelection = true;
                    }
                }

                if (selection && nonSelection)
                    break;
            }
        }

        // Only halfSelectionMark is null-checked, so selectAllRightMark must be assigned whenever
        // it is.
        if (halfSelectionMark != null)
        {
            halfSelectionMark.SetActive(false);
            selectAllRightMark.SetActive(false);
            if (selection && nonSelection)
            {
                halfSelectionMark.SetActive(true);
            }
            else if (selection)
            {
                selectAllRightMark.SetActive(true);
            }
        }
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // If the row is not fully selected, a click selects all; if it is, the click deselects
        // all.
        var select = !selectAllRightMark.activeSelf;
        long[] selectedPlayerList = new long[playersList.Count];
        int i = 0;

        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                selectedPlayerList[i++] = view.ID;
            }
        }

        // Sends every view's ID to the callback, including hidden views. The views' selection is
        // not changed here, only the marks below.
        playerSelectionChangeCallback?.Invoke(select, true, selectedPlayerList);

        halfSelectionMark.SetActive(false);
        selectAllRightMark.SetActive(select);
    }

    /// <summary>
    /// Appends selected positive IDs to the given list without duplicating any, and returns the
    /// same list.
    /// </summary>
    public List<long> GetSelectedIDs(List<long> selectedIDList)
    {
        if (playersList != null)
        {
            foreach (CoachingSelectingUserView view in playersList)
            {
                if (view.ID > 0 && view.IsSelected)
                {
                    long id = view.ID;
                    if (id > 0 && !selectedIDList.Contains(id))
                    {
                        selectedIDList.Add(view.ID);
                    }
                }
            }
        }
        return selectedIDList;
    }

    /// <summary>
    /// Clears every pooled view and hides the whole row.
    /// </summary>
    public void ClearAll()
    {
        foreach (var player in playersList)
        {
            player.ClearPlayer();
        }
        gameObject.SetActive(false);
    }
}
