/*
 * Draws one reusable scroll-list row that shows either a single player or a chat group, with a
 * selected look, optional checkbox or online icon, and a member line. The scroll view calls
 * onUpdateItem with a GroupSelectionRowData, and the row keeps that object as shared state. List
 * owners set change flags on it (selection, group icon, group data), and the row's Update polls
 * those flags, applies the change and clears the flag. A click toggles IsSelected on the data and
 * passes the data to the selection callback. GroupSelectionRowData also provides search matching
 * and the row height the scroll view reserves, using the same 90 and 120 heights that
 * setGroupPanel applies.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Mosframe;
using UnityEngine.EventSystems;


/// <summary>
/// NOTE :
/// This script is currently used by 3 panels/popups and ensures that there is a common playerSelection from all levels
///   - Create Chat Group Popup
///   - Course Assignment Popup
///   - Chat Screen
/// </summary>
public class GroupSelectionRow : UIBehaviour, IDynamicScrollViewItem
{
    [SerializeField]
    private GameObject selectedBG;
    [SerializeField]
    private GameObject academyIcon;
    [SerializeField]
    private GameObject globalIcon;
    [SerializeField]
    private Image displayPic;
    [SerializeField]
    private Text groupName;
    [SerializeField]
    private Text selectedGroupName;
    [SerializeField]
    private Text groupMembers;
    [SerializeField]
    private GameObject groupMembersHolder;
    [SerializeField]
    private RectTransform displayPicHolder;
    [SerializeField]
    private GameObject computerIcon;
    [SerializeField]
    private GameObject profilePicMasker;
    [SerializeField]
    private GameObject checkbox;
    [SerializeField]
    private GameObject rightMark;
    [SerializeField]
    private GameObject onlineIcon;
    [SerializeField]
    private GameObject onlineGlow;

    /// <summary>
    /// Selects which of the checkbox and online icon are visible and how far right the picture and
    /// text move; BOTH matches no case in handlePositions, so icon visibility is left as it was and
    /// both offsets become 0.
    /// </summary>
    public enum OnlineCheckboxDisplay
    {
        NONE,
        CHECKBOX,
        ONLINE,
        BOTH
    }

    private GroupSelectionRowData groupSelectionRowData;
    private Messages.ChatGroup chatGroup
    {
        get;
        set;
    }
    private Messages.BasePlayer player
    {
        get;
        set;
    }
    private CommonUtils.GenericCallbackWithData selectCallback;

    /// <summary>
    /// Player data takes precedence over group data; when neither is set, the row keeps whatever it
    /// showed before.
    /// </summary>
    public void onUpdateItem(int index, DynamicScrollViewData data)
    {
        // Any other DynamicScrollViewData type passed here throws InvalidCastException.
        groupSelectionRowData = (GroupSelectionRowData)data;
        if (groupSelectionRowData.basePlayer != null)
        {
            setData(groupSelectionRowData.basePlayer, groupSelectionRowData.selectionCallback);
            selectGroup(groupSelectionRowData.IsSelected);
        }
        else if (groupSelectionRowData.chatGroup != null)
        {
            setData(groupSelectionRowData.chatGroup, groupSelectionRowData.selectionCallback);
            selectGroup(groupSelectionRowData.IsSelected);
        }
    }

    /// <summary>
    /// Clears the row, then lays it out for a chat group: a name containing "Level" shows the
    /// computer icon in the short layout, a single-user group shows its first member's picture, and
    /// other groups show the default group picture in the tall layout.
    /// </summary>
    private void setData(Messages.ChatGroup chatGroup, CommonUtils.GenericCallbackWithData selectionCallback)
    {
        clearAll();
        this.chatGroup = chatGroup;
        selectCallback = selectionCallback;
        // Reads displayType from the stored row data, so groupSelectionRowData must be assigned
        // before this overload runs, as onUpdateItem and Update do.
        OnlineCheckboxDisplay display = groupSelectionRowData.displayType;

        // handle positions:
        handlePositions(display);

        // universal icon
        academyIcon.SetActive(false);
        globalIcon.SetActive(false);

        // group name
        groupName.text = chatGroup.groupName;
        selectedGroupName.text = chatGroup.groupName;

        // profile pic
        computerIcon.SetActive(false);
        profilePicMasker.SetActive(false);

        // String.Contains is case-sensitive here, so a name containing only "level" takes the
        // other branch.
        if (this.chatGroup.groupName.Contains("Level"))
        {
            computerIcon.SetActive(true);
            setGroupPanel(true);
        }
        else
        {
            profilePicMasker.SetActive(true);
            if (this.chatGroup.isSingleUser)
            {
                setGroupPanel(true);
                if (chatGroup.membersList != null)
                {
                    // An empty membersList throws ArgumentOutOfRangeException at this index.
                    Messages.PlayerChat chatMember = chatGroup.membersList[0];
                    ImageHandler.Instance.DownloadProfilePic(chatMember.playerId, chatMember.fbId, chatMember.profilePicType, displayPic, false, true);
                }
            }
            else
            {
                setGroupPanel(false);
                // The default group sprite is shown at once, and DownloadGroupPics is then handed
                // the same Image.
                displayPic.sprite = CommonSprites.Instance.GroupProfilePic;
                ImageHandler.Instance.DownloadGroupPics(this.chatGroup.groupId, displayPic);
            }
        }
    }

    /// <summary>
    /// Polls the flags that list owners set on the shared row data; the else-if chain handles at
    /// most one flag per frame, so several pending changes are applied over consecutive frames.
    /// </summary>
    void Update()
    {
        if (groupSelectionRowData != null)
        {
            if (groupSelectionRowData.selectionChanged)
            {
                selectGroup(groupSelectionRowData.IsSelected);
                groupSelectionRowData.selectionChanged = false;
            }
            else if (groupSelectionRowData.playerselectionChanged)
            {
                // Acts as if the row were clicked, toggling IsSelected and firing the callback;
                // that setter raises selectionChanged, which the first branch handles on a later
                // frame.
                if(groupSelectionRowData.TriggerPlayerSelection)
                {
                    OnRowClick(groupSelectionRowData.iSoundRequiredForPlayer);
                    groupSelectionRowData.TriggerPlayerSelection = false;
                }
                selectGroup(groupSelectionRowData.IsSelected);
                groupSelectionRowData.playerselectionChanged = false;
            }
            else if (groupSelectionRowData.GroupIconChange)
            {
                groupSelectionRowData.GroupIconChange = false;
                displayPic.sprite = CommonSprites.Instance.GroupProfilePic;
                ImageHandler.Instance.DownloadGroupPics(chatGroup.groupId, displayPic);
            }
            else if(groupSelectionRowData.ChatGroupDataChanged)
            {
                groupSelectionRowData.ChatGroupDataChanged = false;
                // Rebuilds the group layout but keeps the row's current selection callback rather
                // than the one stored in the data.
                setData(groupSelectionRowData.chatGroup, selectCallback);
            }
        }
    }

    /// <summary>
    /// The short layout is 90 high with the name centred and the member line hidden; the tall
    /// layout is 120 high with the name raised 25 and a comma-separated member line.
    /// </summary>
    private void setGroupPanel(bool isSingleUserGroup)
    {
        if (isSingleUserGroup)
        {
            ViewUtils.SetHeight(transform, 90);

            ViewUtils.SetYPos(groupName.transform, 0);
            ViewUtils.SetYPos(selectedGroupName.transform, 0);
            groupMembersHolder.SetActive(false);
        }
        else
        {
            ViewUtils.SetHeight(transform, 120);

            ViewUtils.SetYPos(groupName.transform, 25);
            ViewUtils.SetYPos(selectedGroupName.transform, 25);
            groupMembersHolder.SetActive(true);

            string needParticipant = "";
            if(this.chatGroup.membersList != null)
            {
                // Coaches are listed first only when ShowCoachesInTheList is set; non-coaches
                // always follow.
                if (groupSelectionRowData.ShowCoachesInTheList)
                {
                    foreach (var participant in this.chatGroup.membersList)
                    {
                        if (participant.isCoach)
                        {
                            needParticipant = needParticipant + participant.name + ", ";
                        }
                    }
                }

                foreach (var participant in this.chatGroup.membersList)
                {
                    if(!participant.isCoach)
                    {
                        needParticipant = needParticipant + participant.name + ", ";
                    }
                }
            }
            if (needParticipant.Length > 0)
            {
                // Drops the trailing separator, e.g. "A, B, " becomes "A, B".
                needParticipant = needParticipant.Substring(0, needParticipant.Length - 2);
            }
            else
            {
                // Reached when membersList is null, when it is empty, or when it holds only
                // coaches while coach display is off.
                needParticipant = "The Batch is EMPTY";
            }
            groupMembers.text = needParticipant;
        }
    }

    /// <summary>
    /// Lays the row out for one player in the short layout; the online glow follows the data's
    /// isOnline flag.
    /// </summary>
    private void setData(Messages.BasePlayer basePlayer, CommonUtils.GenericCallbackWithData selectionCallback)
    {
        clearAll();
        player = basePlayer;
        selectCallback = selectionCallback;
        setGroupPanel(true);

        // handle positions:
        var display = groupSelectionRowData.displayType;
        handlePositions(display);

        onlineGlow.SetActive(groupSelectionRowData.basePlayer != null && groupSelectionRowData.isOnline);

        // universal icon
        academyIcon.SetActive(false);
        globalIcon.SetActive(false);
        computerIcon.SetActive(false);

        // group name
        groupName.text = player.name;
        selectedGroupName.text = player.name;

        ImageHandler.Instance.DownloadProfilePic(basePlayer.playerId, basePlayer.fbId, basePlayer.profilePicType, displayPic, false, true);
    }

    /// <summary>
    /// Shows the checkbox or online icon and shifts the picture holder's x and the left edge of the
    /// three text rects to make room, e.g. CHECKBOX puts the picture at x 125 and starts the text
    /// at 165.
    /// </summary>
    void handlePositions(OnlineCheckboxDisplay display)
    {
        int workingPosition = 0, listTextPosition = 0;
        switch (display)
        {
            case OnlineCheckboxDisplay.NONE:
                //display
                checkbox.SetActive(false);
                onlineIcon.SetActive(false);
                workingPosition = 52;
                listTextPosition = 90;
                break;

            case OnlineCheckboxDisplay.CHECKBOX:
                //display
                checkbox.SetActive(true);
                onlineIcon.SetActive(false);
                workingPosition = 125;
                listTextPosition = 165;
                break;

            case OnlineCheckboxDisplay.ONLINE:
                //display
                checkbox.SetActive(false);
                onlineIcon.SetActive(true);
                workingPosition = 102;
                listTextPosition = 145;
                break;
        }
        displayPicHolder.anchoredPosition  = CommonMethods.getVector2(workingPosition, displayPicHolder.anchoredPosition.y);
        var groupNameRectangle  = (RectTransform)groupName.transform;
        groupNameRectangle.offsetMin = CommonMethods.getVector2(listTextPosition, groupNameRectangle.offsetMin.y);

        var selectedGroupNameRectangle  = (RectTransform)selectedGroupName.transform;
        selectedGroupNameRectangle.offsetMin = CommonMethods.getVector2(listTextPosition, selectedGroupNameRectangle.offsetMin.y);

        var groupMembersRectangle  = (RectTransform)groupMembersHolder.transform;
        groupMembersRectangle.offsetMin = CommonMethods.getVector2(listTextPosition, groupMembersRectangle.offsetMin.y);

    }
    
    /// <summary>
    /// Toggles the selection on the data rather than on the visuals: the IsSelected setter raises
    /// selectionChanged so Update redraws the row, and the callback receives the whole data object.
    /// </summary>
    public void OnRowClick(bool playSound)
    {
        if(playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        groupSelectionRowData.IsSelected = !groupSelectionRowData.IsSelected;
        if(selectCallback != null)
            selectCallback(groupSelectionRowData);
    }

    /// <summary>
    /// Shows the full member line in a toast, since the row may cut it off.
    /// </summary>
    public void OnGroupMembersClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast(groupMembers.text, 10, Toast.DisplayPosition.Middle);
        
    }

    void selectGroup(bool select)
    {
        if (select)
            selectGroup();
        else
            unselectGroup();
    }

    void selectGroup()
    {
        selectedBG.SetActive(true);
        rightMark.SetActive(true);
        groupName.gameObject.SetActive(false);
        selectedGroupName.gameObject.SetActive(true);
    }

    void unselectGroup()
    {
        selectedBG.SetActive(false);
        rightMark.SetActive(false);
        groupName.gameObject.SetActive(true);
        selectedGroupName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears references, texts, the picture and the selected look left by a previous binding; the
    /// checkbox, online glow and member line are set later by handlePositions, setData and
    /// setGroupPanel.
    /// </summary>
    void clearAll()
    {
        chatGroup = null;
        player = null;
        selectCallback = null;

        selectedBG.SetActive(false);
        rightMark.SetActive(false);
        groupName.gameObject.SetActive(true);
        selectedGroupName.gameObject.SetActive(false);

        academyIcon.SetActive(false);
        globalIcon.SetActive(false);
        displayPic.sprite = null;
        groupName.text = "";
        selectedGroupName.text = "";
    }

    public void OnChatGroupClick(bool playSound)
	{
        if(playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
		// The busy cursor is shown before the switch to the chat panel for this row's group.
		PopupLayer.Instance.ShowBusyCursor();
        ChatController.Instance.ChangeScreenToChatPanel(this.groupSelectionRowData.chatGroup);
    }
}



/// <summary>
/// Holds per-item state that the scroll view binds to rows. A row keeps a reference to this object,
/// so flags set here reach whichever row currently shows it, through that row's Update.
/// </summary>
public class GroupSelectionRowData: DynamicScrollViewData
{
    public bool ShowCoachesInTheList = false;
    public bool ChatGroupDataChanged = false;
    public GroupSelectionRow.OnlineCheckboxDisplay displayType = GroupSelectionRow.OnlineCheckboxDisplay.NONE;
    public bool isSoundRequired = true;
    public bool iSoundRequiredForPlayer = true;
    public bool isItfromCourseAssignPopup = false;

    public Messages.ChatGroup chatGroup
    {
        get;
        set;
    }
    public Messages.BasePlayer basePlayer
    {
        get;
        set;
    }
    public bool selectionChanged
    {
        get;
        set;
    }
    // selecting a row
    public bool TriggerRowSelection
    {
        get;
        set;
    }
    public bool GroupIconChange
    {
        get;
        set;
    }

    public bool playerselectionChanged
    {
        get;
        set;
    }

    public bool TriggerPlayerSelection
    {
        get;
        set;
    }

    private bool isSelected = false;
    /// <summary>
    /// Every assignment, even of the same value, raises selectionChanged so the bound row reapplies
    /// its look.
    /// </summary>
    public bool IsSelected
    {
        get { return isSelected; }
        set 
        { 
            isSelected = value;
            selectionChanged = true;
        }
    }

    public bool isOnline = false;
    public CommonUtils.GenericCallbackWithData selectionCallback;

    /// <summary>
    /// Does a case-insensitive substring match against the group name, then each member's name,
    /// then the player's name, e.g. "ann" matches a group named "Planning". It returns false when
    /// neither a group nor a player is set, and an empty search string matches any entry it checks.
    /// </summary>
    public bool HasSearchString(string searchString)
    {
        if(chatGroup != null)
        {
            if(chatGroup.groupName.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1)
            {
                return true;
            }

            if(chatGroup.membersList != null)
            {
                foreach(var chatUser in chatGroup.membersList)
                {
                    if(chatUser.name.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        return true;
                    }
                }
            }
        }

        if(basePlayer != null)
        {
            return basePlayer.name.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) > -1;
        }

        return false;

    }

    /// <summary>
    /// Mirrors the heights from setGroupPanel: 90 for players, "Level" groups and single-user
    /// groups, and 120 for other groups; without a player, chatGroup must be set.
    /// </summary>
    public override void SetItemSize()
    {
        if (basePlayer != null)
        {
            itemSize = 90;
            return;
        }
        else if (chatGroup.groupName.Contains("Level"))
        {
            itemSize = 90;
        }
        else if (chatGroup.isSingleUser)
        {
            itemSize = 90;
        }
        else
        {
            itemSize = 120;
        }
    }
}

/// <summary>
/// Player-only variant in which every set of SelectPlayer raises playerselectionChanged; its
/// SetItemSize leaves itemSize unchanged.
/// </summary>
public class GroupSelectionRowPlayerData : DynamicScrollViewData
{
    public bool iSoundRequiredForPlayer = true;
    public Messages.BasePlayer basePlayer
    {
        get;
        set;
    }

    public bool playerselectionChanged
    {
        get;
        set;
    }

    public bool TriggerPlayerSelection
    {
        get;
        set;
    }

    bool _selectRow = false;
    public bool SelectPlayer
    {
        get { return _selectRow; }
        set
        {
            _selectRow = value;
            playerselectionChanged = true;
        }
    }

    public bool isOnline = false;
    public CommonUtils.GenericCallbackWithData selectionCallback;

    public override void SetItemSize()
    {
    }
}
