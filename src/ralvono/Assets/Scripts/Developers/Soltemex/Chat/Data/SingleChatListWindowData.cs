/*
 * Holds a single chat message for one row of a dynamic scroll list.
 */
using Messages;
using Mosframe;
using UnityEngine.EventSystems;

public class SingleChatListWindowData : DynamicScrollViewData {
    public SingleChat singleChat;

    public override void SetItemSize(){}
}
