/*
 * Builds the open chat's message list from pooled row views inside a scroll rect. SetChats hides
 * every pooled row, re-adds each message in order without per-message scrolling, then scrolls to
 * the bottom once; AddChat also serves single new messages. Each add helper reuses the first
 * inactive view of its kind or clones a template, then moves it to the last sibling so on-screen
 * order follows call order. Game-link rows are matched by link id, so a status change updates or
 * shrinks the row already shown instead of adding another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mosframe;
using Messages;
using CommonLib;

public class SingleChatListWindow : MonoBehaviour {
    [SerializeField] private GameObject listHolder;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private InputField chatInput;
    [SerializeField] private MyChatView myChatView;
    [SerializeField] private OpponentsChatView opponentsChatView;
    [SerializeField] private GroupInfoMessageView groupInfoMessageView;

    /// <summary>
    /// Pools of created rows: an inactive entry is free for reuse, and the shown code never removes
    /// entries.
    /// </summary>
    private List<GameLinkPrefab> gameLinkPrefabList = new List<GameLinkPrefab>();
    private List<MyChatView> myChatList = new List<MyChatView>();
    private List<OpponentsChatView> opponentsChatList = new List<OpponentsChatView>();
    private List<GroupInfoMessageView> groupInfoList = new List<GroupInfoMessageView>();
    private List<ChatGroupListWindowData> chatGroupList = new List<ChatGroupListWindowData>();

    public DynamicScrollView dynamicScrollView;

    public void SetChats(List<SingleChat> chatList) {
        clearAllRows();
        int count = chatList.Count;
        for (int i = 0; i < count; i++)
        {
            AddChat(chatList[i], false);
        }

        scrollDown();
        // A group chat with fewer than two members opens the add-participants flow right after
        // loading; single-user chats are exempt.
        ChatGroup chatGroup = ChatController.Instance.CurrentChatGroup;
        if (!chatGroup.isSingleUser && chatGroup.membersList.Count < 2) {
            BaseController.Instance.OnAddParticipantsToChat(chatGroup);
        }
    }

    /// <summary>
    /// Only deactivates rows so the add helpers can recycle them; nothing is destroyed.
    /// </summary>
    private void clearAllRows() {
        int count = gameLinkPrefabList.Count;
        for (int i = 0; i < count; i++) {
            gameLinkPrefabList[i].gameObject.SetActive(false);
        }

        count = myChatList.Count;
        for (int i = 0; i < count; i++) {
            myChatList[i].gameObject.SetActive(false);
        }

        count = opponentsChatList.Count;
        for (int i = 0; i < count; i++) {
            opponentsChatList[i].gameObject.SetActive(false);
        }

        count = groupInfoList.Count;
        for (int i = 0; i < count; i++) {
            groupInfoList[i].gameObject.SetActive(false);
        }
    }

    public void AddChat(SingleChat singleChat,bool scrollDown=true) {
        // Sampled before the new row is added. 0 is the bottom of a ScrollRect, so the list
        // follows new messages only if the user was already near the bottom: 0.005 scrolls, 0.3
        // stays put.
        bool doScrollDown = scroll.verticalNormalizedPosition < 0.01f;
        // Types with no case here add nothing.
        switch ((MessageDataConstants.SingleChatType)singleChat.chatType) {
            case MessageDataConstants.SingleChatType.UserAdd:
            case MessageDataConstants.SingleChatType.UserRemove:
            case MessageDataConstants.SingleChatType.UserLeft:
            case MessageDataConstants.SingleChatType.ChangeGroupName:
            case MessageDataConstants.SingleChatType.ChangeGroupIcon:
            case MessageDataConstants.SingleChatType.GroupCreated:
                addGroupInfoView(singleChat);
                break;

            case MessageDataConstants.SingleChatType.GameLink:
            case MessageDataConstants.SingleChatType.GameLinkStatusChange:
                addGameLink(singleChat);
                break;

            case MessageDataConstants.SingleChatType.SimpleChat:
                if (singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId) {
                    addMyChatView(singleChat);
                } else {
                    addOpponentsChatView(singleChat);
                }
                break;
        }

        if (scrollDown && doScrollDown) {
            this.scrollDown();
        }
    }

    private void scrollDown() {
        // The 0.1 s delay lets the layout grow with the new rows before the position is set to the
        // bottom.
        Scene0Controller.Instance.CallAfterDelay(0.1f, () => scroll.verticalNormalizedPosition = 0);
    }

    private void addGroupInfoView(SingleChat singleChat) {
        GroupInfoMessageView newViewSingleChat = null;
        int count = groupInfoList.Count;
        for (int i = 0; i < count; i++) {
            // Takes the first inactive pooled view; the scan is linear over every view ever
            // created.
            if (!groupInfoList[i].gameObject.activeSelf) {
                newViewSingleChat = groupInfoList[i];
                break;
            }
        }

        if (newViewSingleChat == null) {
            newViewSingleChat = Instantiate(groupInfoMessageView);
            // Passing false keeps the template's local layout values, so the clone sits in the
            // template's container like the template.
            newViewSingleChat.transform.SetParent(groupInfoMessageView.transform.parent, false);
            groupInfoList.Add(newViewSingleChat);
        }
        newViewSingleChat.gameObject.SetActive(true);
        // Reused views may sit anywhere among the siblings, so moving to the end puts each one
        // after all rows already shown.
        newViewSingleChat.transform.SetAsLastSibling();
        newViewSingleChat.SetData(singleChat);
    }

    /// <summary>
    /// Same pooling as addGroupInfoView, for the local player's messages.
    /// </summary>
    private void addMyChatView(SingleChat singleChat) {
        MyChatView newViewSingleChat = null;
        int count = myChatList.Count;
        for (int i = 0; i < count; i++) {
            if (!myChatList[i].gameObject.activeSelf) {
                newViewSingleChat = myChatList[i];
                break;
            }
        }

        if (newViewSingleChat == null) {
            newViewSingleChat = Instantiate(myChatView);
            newViewSingleChat.transform.SetParent(myChatView.transform.parent, false);
            myChatList.Add(newViewSingleChat);
        }
        newViewSingleChat.gameObject.SetActive(true);
        newViewSingleChat.transform.SetAsLastSibling();
        newViewSingleChat.SetData(singleChat);
    }

    /// <summary>
    /// Same pooling again, for other players' messages.
    /// </summary>
    private void addOpponentsChatView(SingleChat singleChat) {
        OpponentsChatView newViewSingleChat = null;
        int count = opponentsChatList.Count;
        for (int i = 0; i < count; i++) {
            if (!opponentsChatList[i].gameObject.activeSelf) {
                newViewSingleChat = opponentsChatList[i];
                break;
            }
        }

        if (newViewSingleChat == null) {
            newViewSingleChat = Instantiate(opponentsChatView);
            newViewSingleChat.transform.SetParent(opponentsChatView.transform.parent, false);
            opponentsChatList.Add(newViewSingleChat);
        }
        newViewSingleChat.gameObject.SetActive(true);
        newViewSingleChat.transform.SetAsLastSibling();
        newViewSingleChat.SetData(singleChat);
    }

    private void addGameLink(SingleChat singleChat) {
        GameLinkPrefab gameLinkPrefab = null;
        GameLinkPrefab availableGameLinkPrefab = null;
        bool isExpandable = true;
        #region get-prefab-going-to-use
        // One pass looks for an active row already showing this link id and remembers the first
        // inactive row as a fallback.
        int count = gameLinkPrefabList.Count;
        for (int i = 0; i < count; i++) {
            if (gameLinkPrefabList[i].gameObject.activeSelf) {
                if (gameLinkPrefabList[i].GameLinkID != singleChat.gameLink?.gameLinkId) {
                    continue;
                } else {
                    gameLinkPrefab = gameLinkPrefabList[i];
                    // An existing row means this message is an update, so it is not expanded
                    // again.
                    isExpandable = false;
                    break;
                }
            } else if (availableGameLinkPrefab == null) {
                availableGameLinkPrefab = gameLinkPrefabList[i];
            }
        }

        // A status change with no link, or a status at or after GameOver, shrinks the matching row
        // if one is shown and adds nothing.
        if (singleChat.chatType == (int)MessageDataConstants.SingleChatType.GameLinkStatusChange && (singleChat.gameLink == null || singleChat.gameLink.linkStatus >= (int)MessageDataConstants.GAME_LINK_STATUS.GameOver)) {
            if (gameLinkPrefab != null) {
                gameLinkPrefab.ShrinkMe(true);
            }
            return;
        }

        if (gameLinkPrefab == null) {
            if (availableGameLinkPrefab == null) {
                // With no free row, a new one comes from PrefabHandler under the own-message
                // template's parent and joins the pool.
                gameLinkPrefab = PrefabHandler.Instance.getNewPrefab<GameLinkPrefab>(myChatView.transform.parent, true);
                gameLinkPrefabList.Add(gameLinkPrefab);
            } else {
                gameLinkPrefab = availableGameLinkPrefab;
            }
        }
        #endregion

        // The row is expanded only when it is reused or new; a row already showing this link gets
        // false.
        gameLinkPrefab.ExpandMe(isExpandable);
        gameLinkPrefab.SetGameLink(singleChat.gameLink, false);
        gameLinkPrefab.transform.SetAsLastSibling();
    }

    public void OnSendChatButtonClick() {
        // Empty input sends nothing. The field is cleared only after the text goes to
        // ChatController.
        if (chatInput.text.Length > 0) {
            ChatController.Instance.OnSendChat(chatInput.text);
            chatInput.text = "";
        }
    }

}
