/*
 * Context popup for one member of a chat group. SetSelectedPlayer must be called first: it stores
 * the group and player, hides every option, turns on only those that apply to the viewer and the
 * selected player, and sizes the popup from how many are visible. Each option handler then acts on
 * that stored state, either directly or after a ConfirmationPopup. It does so by sending a server
 * message or by routing through the active controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;

public class ChatUserMenuPopup : BasePopup {
    [SerializeField] private GameObject viewProfile;
    [SerializeField] private GameObject messageUser;
    [SerializeField] private GameObject removeUser;
    [SerializeField] private GameObject adminHandler;
    [SerializeField] private GameObject exitGroup;
    [SerializeField] private Text adminHandlerText;
    [SerializeField] private Image profilePic;
    [SerializeField] private Text userName;

    /// <summary>
    /// The popup height is POPUP_HEIGHT plus INCREMENT for each visible option.
    /// </summary>
    private const int POPUP_HEIGHT = 156;
    private const int INCREMENT = 90;
    private PlayerChat selectedPlayer;
    private bool isPlayerAdmin;
    private ChatGroup chatGroup;

    public void SetSelectedPlayer(ChatGroup chatGroup, PlayerChat player, bool isPlayerAdmin) {
        // All options are hidden first; without this, options turned on by an earlier call would
        // stay active.
        clearAll();
        this.chatGroup = chatGroup;
        ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, profilePic, false, true);

        selectedPlayer = player;
        this.isPlayerAdmin = isPlayerAdmin;
        // Counts the visible options so the popup can be sized to fit them.
        int varCount = 0;
        bool isPlayerMe = (selectedPlayer.playerId == PlayerInfo.Instance.playerId);
        bool amIAdmin = (this.chatGroup.adminList != null && this.chatGroup.adminList.Contains(PlayerInfo.Instance.playerId));
        // In the institution's default group, neither exit nor the admin controls are offered.
        bool isInstitutionDefaultGroup = GlobalData.Instance.CurrentInstitution != null && GlobalData.Instance.CurrentInstitution.defaultGroupId == this.chatGroup.groupId;
        #region toggling-of-options
        // view profile - always true
        viewProfile.SetActive(true);
        varCount++;
        // exit group if me
        if (isPlayerMe) {
            if (!isInstitutionDefaultGroup) {
                exitGroup.SetActive(true);
                varCount++;
            }
        }
        else {
            // toggle other's option
            messageUser.SetActive(true);
            varCount++;

            // toggle admin's control
            if (amIAdmin && !isInstitutionDefaultGroup) {
                adminHandler.SetActive(true);
                varCount++;
                // toggle removeUser if player isnt admin 
                if (!isPlayerAdmin) {
                    removeUser.SetActive(true);
                    varCount++;
                }
            }
        }
        #endregion

        adminHandlerText.text = this.isPlayerAdmin ? "Demote from Admin" : "Make Group Admin";
        userName.text = selectedPlayer.name;
        // Example: an admin viewing a non-admin member of an ordinary group sees four options, so
        // 156 + 4 × 90 = 516. A member viewing themself in the default group sees only view
        // profile, which gives 246.
        resizePopup = new Vector2(popupSize.x, POPUP_HEIGHT + varCount * INCREMENT);
    }

    private void clearAll() {
        viewProfile.SetActive(false);
        messageUser.SetActive(false);
        removeUser.SetActive(false);
        adminHandler.SetActive(false);
        exitGroup.SetActive(false);
    }

    public void OnViewProfile() {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendViewProfileRequest(selectedPlayer.playerId, false);
        hidePopup();
    }

    public void OnMessageUser() {
        AudioObject.Instance.PlayButtonClick();
        // An existing local one-to-one group is opened directly; otherwise a new single chat is
        // requested.
        ChatGroup sedonaChatGroup = SQLConnection.Instance.GetSingleUserChatGroup(selectedPlayer.playerId);
        if (sedonaChatGroup != null) {
            // Inside the chat controller, the screen switches in place. Elsewhere, the chat scene
            // is loaded with the group id under "ChatGroupID".
            if (BaseController.Instance is ChatController) {
                ChatController.Instance.ChangeScreenToChatPanel(sedonaChatGroup, true);
            } else {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("ChatGroupID", sedonaChatGroup.groupId);

                Scene0Controller.SwitchScene(SceneUtils.SceneId.Chat, data);
            }
            hidePopup();
        } else {
            // In this branch the popup stays open.
            BaseController.Instance.InitiateSingleChat(selectedPlayer.playerId, chatGroup.institutionId);
        }
    }

    public void OnRemoveUser() {
        AudioObject.Instance.PlayButtonClick();

        string groupName = chatGroup.groupName;
        string title = "Confirm?";
        // The two placeholders are filled with the selected player's name and the group name.
        string message = "Remove '<0>' from '<1>'?".Replace("<0>", selectedPlayer.name);
        message = message.Replace("<1>", groupName);
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmation.SetMessage(title, message);
        // Confirm sends RemoveUserFromGroup and closes both popups; cancel closes only the
        // confirmation.
        confirmation.SetCallback(
          () =>
              {
                  RemoveUserFromGroup rUser = new RemoveUserFromGroup();
                  rUser.groupId = chatGroup.groupId;
                  rUser.userId = selectedPlayer.playerId;
                  MessageHandler.Instance.SendMessage(rUser, true, 1f);
                  confirmation.hidePopup();
                  hidePopup();
              },
          confirmation.hidePopup);
        confirmation.showPopup(0f);
    }

    public void OnAdminHandler() {
        AudioObject.Instance.PlayButtonClick();

        string title = "Confirm?";
        // The label comes from isPlayerAdmin as set in SetSelectedPlayer, so it matches the option
        // text.
        string message = (isPlayerAdmin ? "Demote from Admin" : "Make Group Admin") + "?";
        message = message.Replace("<0>", selectedPlayer.name);
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmation.SetMessage(title, message);
        confirmation.SetCallback(
          () =>
              {
                  // An admin target is demoted with RemoveUserAdmin and any other target is
                  // promoted with MakeUserAdmin, both for the stored group and player.
                  if (isPlayerAdmin)
                  {
                      RemoveUserAdmin cmd = new RemoveUserAdmin();
                      cmd.groupId = chatGroup.groupId;
                      cmd.userId = selectedPlayer.playerId;
                      MessageHandler.Instance.SendMessage(cmd, true, 1f);
                  }
                  else
                  {
                      MakeUserAdmin cmd = new MakeUserAdmin();
                      cmd.groupId = chatGroup.groupId;
                      cmd.userId = selectedPlayer.playerId;
                      MessageHandler.Instance.SendMessage(cmd, true, 1f);
                  }
                  hidePopup();
                  confirmation.hidePopup();
              },
          confirmation.hidePopup);
        confirmation.showPopup(0f);
    }

    public void OnExitGroup() {
        AudioObject.Instance.PlayButtonClick();
        // Exit is handed to the controller with the stored group, and this popup is not hidden
        // here.
        BaseController.Instance.OnExitChatGroupSelect(chatGroup);
    }
}
