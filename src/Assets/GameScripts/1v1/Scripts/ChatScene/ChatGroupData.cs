/*
 * Holds one row's state for a dynamic scroll view of chat groups: the group, its single chat,
 * selection and search flags, and a fixed row size. Setters on singleChat and SelectRow raise
 * change flags, and nothing here resets them.
 */
using UnityEngine;
using Messages;
using System;

public class ChatGroupData : Mosframe.DynamicScrollViewData
{
    public ChatGroup chatGroup{get;set;}

    public bool isSingleChatChnaged{private set; get;}

    private SingleChat _singleChat{set;get;}
    /// <summary>
    /// Any assignment, even of the same value, sets isSingleChatChnaged, whose setter is private to
    /// this class.
    /// </summary>
    public SingleChat singleChat
    {
        set{
            _singleChat = value;
            isSingleChatChnaged = true;
        }
        get{
            return _singleChat;
        }
    }

    public bool isRowSelected{ get; set; }

    // Team search
    public bool isSearchDataFound { get; set; }

    public bool isIconChnageRequired { get; set; }

    // Selection
    public bool selectionChanged { get; set; }
    public bool TriggerRowSelection { get; set; }
    private bool _selectRow;
    /// <summary>
    /// Every assignment sets selectionChanged, whether or not the value differs.
    /// </summary>
    public bool SelectRow{
        set{
            _selectRow = value;
            selectionChanged = true;
        }
        get{
            return _selectRow;
        }
    }

    /// <summary>
    /// Checks the group name, then each member name, lowercasing only the name before a substring
    /// test, so "Alpha" matches "alp" but not "Alp".
    /// </summary>
    public bool HasSearchData(String searchString)
    {
        if(this != null)
        {
            // Team search
            if (chatGroup.groupName.ToLower().Contains(searchString))
                return true;

            foreach (Messages.PlayerChat chat in chatGroup.membersList)
            {
                if (chat.name.ToLower().Contains(searchString))
                    return true;
            }
        }
        return false;
    }

    internal object gameObject;

    public override void SetItemSize()
    {
        itemSize = 100;
    }
}
