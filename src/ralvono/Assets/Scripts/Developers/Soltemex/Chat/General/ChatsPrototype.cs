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
        SingleChat singleChat = (data as SingleChatListWindowData).singleChat;
        switch ((MessageDataConstants.SingleChatType)singleChat.chatType) {
            case MessageDataConstants.SingleChatType.SimpleChat:
                if (singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId)
                {
                    mychatView.SetData(singleChat);
                }
                else
                {
                    myOpponentChatView.SetData(singleChat);
                }
                break;
            case MessageDataConstants.SingleChatType.GroupCreated:
                groupChatView.SetData(singleChat);
                break;
            case MessageDataConstants.SingleChatType.GameLink:
                gameLinkPrefab.SetGameLink(singleChat.gameLink, false);
                break;
            default:
                break;
        }
    }

}
