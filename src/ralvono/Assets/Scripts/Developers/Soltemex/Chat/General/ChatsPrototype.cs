/*
 * Fills one recycled row of a dynamic scroll view with a chat message. Each update first hides all
 * four child views. It then turns on only the one that matches the message type, so a reused row
 * never keeps the view from its previous message.
 */
using Mosframe;
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatsPrototype : UIBehaviour, IDynamicScrollViewItem {
    [SerializeField] private MyChatView mychatView;
    [SerializeField] private OpponentsChatView myOpponentChatView;
    [SerializeField] private GroupInfoMessageView groupChatView;
    [SerializeField] private GameLinkPrefab gameLinkPrefab;

    public void onUpdateItem( int index, DynamicScrollViewData data ) {
        // The data must be a SingleChatListWindowData, since the as cast gives null for any other
        // type and the singleChat access then throws.
        SingleChat singleChat = (data as SingleChatListWindowData).singleChat;
        mychatView.gameObject.SetActive(false);
        myOpponentChatView.gameObject.SetActive(false);
        groupChatView.gameObject.SetActive(false);
        gameLinkPrefab.gameObject.SetActive(false);
        switch ((MessageDataConstants.SingleChatType)singleChat.chatType) {
            case MessageDataConstants.SingleChatType.SimpleChat:
                // Only a message whose owner's player id equals the local player's uses the
                // own-message view; every other sender gets the opponent view.
                if (singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId)
                {
                    mychatView.gameObject.SetActive(true);
                    mychatView.SetData(singleChat);
                }
                else
                {
                    myOpponentChatView.gameObject.SetActive(true);
                    myOpponentChatView.SetData(singleChat);
                }
                break;
            case MessageDataConstants.SingleChatType.GroupCreated:
                groupChatView.gameObject.SetActive(true);
                groupChatView.SetData(singleChat);
                break;
            case MessageDataConstants.SingleChatType.GameLink:
                gameLinkPrefab.gameObject.SetActive(true);
                gameLinkPrefab.SetGameLink(singleChat.gameLink, false);
                break;
            // Other types, such as user add, removal or group renames, leave the row with every
            // child view hidden.
            default:
                break;
        }
    }

}
