/*
 * Shows the in-game chat as a popup. Each message clones one of two hidden prototype views, one
 * for the local player's messages and one for everyone else's, under the prototype's parent. The
 * highest chat id seen is kept as the read marker and stored locally under the board id. If the
 * panel is open when a message arrives, it is marked read and the view scrolls to the bottom.
 * Otherwise, GameTableController is told so it can update the unread badge.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GameChattingPanel : BasePopup
{
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private InputField chatInput;
    [SerializeField] private MyChatView myChatView;
    [SerializeField] private OpponentsChatView opponentsChatView;

    private List<GameObject> chatViewList = new List<GameObject>();
    private int latestChatId;

    protected override void Awake()
    {
        base.Awake();
        // The prototypes stay hidden and serve only as templates for AddChat.
        myChatView.gameObject.SetActive(false);
        opponentsChatView.gameObject.SetActive(false);
    }

    public override void showPopup(float autoCloseInSeconds = 0)
    {
        base.showPopup(autoCloseInSeconds);
        markAllRead();
    }

    public void AddChat(GameChat gameChat)
    {
        // A message with no owner is shown as an opponent's message.
        if (gameChat.chatOwner != null && gameChat.chatOwner.playerId == PlayerInfo.Instance.playerId)
        {
            MyChatView chatView = Instantiate(myChatView);
            chatView.transform.SetParent(myChatView.transform.parent, false);
            chatView.gameObject.SetActive(true);
            chatView.SetData(gameChat);
            chatViewList.Add(chatView.gameObject);
        }
        else
        {
            OpponentsChatView chatView = Instantiate(opponentsChatView);
            chatView.transform.SetParent(opponentsChatView.transform.parent, false);
            chatView.gameObject.SetActive(true);
            chatView.SetData(gameChat);
            chatViewList.Add(chatView.gameObject);
        }
        // Moving the newest view to the last sibling places it after all earlier messages in the
        // layout.
        chatViewList[chatViewList.Count - 1].transform.SetAsLastSibling();

        // The id only grows, so a late-arriving older message does not lower the read marker.
        if (gameChat.chatId > latestChatId)
        {
            latestChatId = gameChat.chatId;
        }
        if (IsOpen)
        {
            markAllRead();
            // The scroll is deferred by 0.1 s. A vertical normalized position of 0 is the bottom
            // of the ScrollRect.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => scroll.verticalNormalizedPosition = 0);
        }
        else
        {
            GameTableController.Instance.UpdateGameChatNotification(latestChatId);
        }
    }

    private void markAllRead()
    {
        // The board id is the storage key and the highest chat id is the value.
        LocalStorageUtils.storeLocally(GameTableController.Instance.BoardID.ToString(), latestChatId);
        GameTableController.Instance.UpdateGameChatNotification(latestChatId);
    }

    public void OnSendChatClick()
    {
        string message = chatInput.text.Trim();
        // Whitespace-only input is ignored, and the field is cleared only after a send.
        if (message.Length > 0)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.OnSendGameChat(message, 0);
            chatInput.text = "";
        }
    }
}
