/*
 * Shows a popup listing tournament arbiters in one of two modes. One mode is a read-only list
 * built from a given arbiter list. The other runs during an ongoing arbiter call and lists the
 * tournament's arbiters not yet attending, so the user can select some and invite them. Both modes
 * clear the pooled row views and fill the first inactive view for each arbiter, cloning a new view
 * when none is free. They then size the popup from the row count, capped at a maximum height. In
 * invite mode the rows, the stored call and the tournament item are set only when the asynchronous
 * tournament fetch returns, and the row selection handler and the invite click read those fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArbiterListPopup : BasePopup {
    #region Private Serialized Variables
    [SerializeField]
    private List<CoachingSelectingUserView> arbiterViewList;
    [SerializeField]
    private RectTransform arbitersListTransform;
    [SerializeField]
    private GameObject inviteArbitersButton;
    #endregion

    #region Private Variables
    private Messages.TournamentItem tournamentItem = null;

    private Messages.OnGoingArbiterCall onGoingCall;

    private const int BASE_HEIGHT_WITH_INVITE_BUTTON = 235;
    private const int BASE_HEIGHT_WITHOUT_INVITE_BUTTON = 140;
    private const int ARBITER_VIEW_HEIGHT = 110;
    private const int MAX_POPUP_HEIGHT = 1250;
    #endregion

    #region Public Functions
    public void SetData(List<Messages.TournamentArbiter> arbiterList) {
        // The list is sorted in place, so the caller's list changes order too.
        arbiterList.Sort(Utilities.SortArbiters);

        inviteArbitersButton.SetActive(false);

        // With no invite button the list's bottom edge sits 10 units up, while invite mode raises
        // it by one row height.
        arbitersListTransform.offsetMin = new Vector2(arbitersListTransform.offsetMin.x, 10);

        clearAll();
        foreach (var arbiter in arbiterList) {
            getArbiterView().SetData(arbiter, Messages.MessageDataConstants.ArbiterTypeList[arbiter.arbiterType], false, false, null);
        }

        // For example, 3 arbiters give 140 + 3 * 110 = 470, and 11 arbiters give 1350, which is
        // clamped to 1250.
        int height = BASE_HEIGHT_WITHOUT_INVITE_BUTTON + (arbiterList.Count * ARBITER_VIEW_HEIGHT);
        if (height > MAX_POPUP_HEIGHT) {
            height = MAX_POPUP_HEIGHT;
        }

        popupSize.y = height;
        updateView();
    }

    public void SetData(Messages.OnGoingArbiterCall onGoingCall) {
        inviteArbitersButton.SetActive(true);
        arbitersListTransform.offsetMin = new Vector2(arbitersListTransform.offsetMin.x, (float)ARBITER_VIEW_HEIGHT);

        // Clearing and refilling happen only inside the response callback, once the tournament
        // item arrives.
        BaseController.Instance.SendGetTournamentItem(BaseController.Instance.TournamentID, (Messages.TournamentItemInfo tournamentItemInfo) => {
            int numOfOtherArbitersAttending = 0;
            // clearAll sets onGoingCall to null, so it must run before the field is assigned
            // below.
            clearAll();

            // A null calling list is replaced with an empty one, so the Contains checks in the
            // select handler and the invite click can run.
            if (onGoingCall.callingArbiterList == null) {
                onGoingCall.callingArbiterList = new List<long>();
            }
            
            this.onGoingCall = onGoingCall;
            tournamentItem = tournamentItemInfo.tournamentItem;

            if (tournamentItem.arbiters.Count > 0) {
                for (int i = 0; i < tournamentItem.arbiters.Count; i++) {
                    // Only arbiters not already attending get a row, and the counter counts those
                    // rows for the height.
                    if (!onGoingCall.attendingArbiters.Contains(tournamentItem.arbiters[i].playerId)) {
                        getArbiterView().SetData(tournamentItem.arbiters[i], false, true, onOtherArbiterSelect);
                        numOfOtherArbitersAttending++;
                    }
                }
            }

            // For example, 2 rows give 235 + 2 * 110 = 455.
            int height = BASE_HEIGHT_WITH_INVITE_BUTTON + (numOfOtherArbitersAttending * ARBITER_VIEW_HEIGHT);
            if (height > MAX_POPUP_HEIGHT) {
                height = MAX_POPUP_HEIGHT;
            }
            popupSize.y = height;
            updateView();
        });
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Returns the first inactive pooled view. If every view is active, it clones the first one
    /// under the same parent and adds it to the pool, so the list needs at least one entry.
    /// </summary>
    private CoachingSelectingUserView getArbiterView() {
        foreach (var arbiterView in arbiterViewList) {
            if (!arbiterView.gameObject.activeSelf) {
                return arbiterView;
            }
        }

        var instantiatedArbiterView = Instantiate<CoachingSelectingUserView>(arbiterViewList[0], arbiterViewList[0].transform.parent, false);
        arbiterViewList.Add(instantiatedArbiterView);
        return instantiatedArbiterView;
    }

    /// <summary>
    /// Acts only in invite mode and uses only the first id passed. An attending or already invited
    /// arbiter gets a toast and the row's selection is left unchanged; otherwise the matching row's
    /// selection is set.
    /// </summary>
    private void onOtherArbiterSelect(bool isSelect, bool callbackAfterSelection, params long[] playersList) {
        if (inviteArbitersButton.activeSelf) {
            // The name stays empty if no tournament arbiter has this id.
            string arbiterName = "";
            foreach (var arbiter in tournamentItem.arbiters) {
                if (arbiter.playerId == playersList[0]) {
                    arbiterName = arbiter.name;
                    break;
                }
            }

            if (onGoingCall.attendingArbiters.Contains(playersList[0])) {
                Toast.Instance.ShowToast((arbiterName + " is already there in the call."), 4.0f, Toast.DisplayPosition.Middle);
                return;
            }

            if (onGoingCall.callingArbiterList.Contains(playersList[0])) {
                Toast.Instance.ShowToast(("You have already invited " + arbiterName + "."), 4.0f, Toast.DisplayPosition.Middle);
                return;
            }

            foreach (var arbiterView in arbiterViewList) {
                if (arbiterView.ID == playersList[0]) {
                    arbiterView.SelectView(isSelect);
                    return;
                }
            }
        }
    }
    #endregion

    #region Button Click Functions
    /// <summary>
    /// Collects active, selected rows whose arbiters are neither attending nor already called; if
    /// none qualify, nothing is sent and the popup stays open.
    /// </summary>
    public void OnInviteArbitersClick() {
        List<long> arbiterListToInvite = new List<long>();
        List<string> arbiterNames = new List<string>();

        foreach (var arbiterView in arbiterViewList) {
            if (arbiterView.gameObject.activeSelf && arbiterView.IsSelected && !onGoingCall.attendingArbiters.Contains(arbiterView.ID) && !onGoingCall.callingArbiterList.Contains(arbiterView.ID)) {
                arbiterListToInvite.Add(arbiterView.ID);
                arbiterNames.Add(arbiterView.PlayerName);
            }
        }

        if (arbiterListToInvite.Count > 0) {
            Messages.MessageHandler.Instance.SendMessage(new Messages.ArbiterCallingAnotherArbiter() {
                callingArbiters = arbiterListToInvite,
                tID = onGoingCall.callResponse.tID,
                callID = onGoingCall.callResponse.callID,
			boardId = onGoingCall.callResponse.boardId
            }, false, 1f);

            // For example, names A, B, C become "A, B & C", names A, B become "A & B", and a
            // single name stands alone.
            string arbiterListText = arbiterNames[0];
            if (arbiterNames.Count > 1) {
                for (int i = 1; i < (arbiterNames.Count - 1); i++) {
                    arbiterListText = (arbiterListText + ", " + arbiterNames[i]);
                }
                arbiterListText = (arbiterListText + " & " + arbiterNames[arbiterNames.Count - 1]);
            }

            // The plural suffixes give "arbiters join" for several names and "arbiter joins" for
            // one.
            Toast.Instance.ShowToast(("You have invited " + arbiterListText + ". Please wait till the arbiter" + (arbiterNames.Count > 1 ? "s" : "") + " join" + (arbiterNames.Count > 1 ? "" : "s") + "."), 5.0f, Toast.DisplayPosition.Bottom);

            hidePopup();
        }
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Besides clearing every pooled view, this drops the stored call.
    /// </summary>
    private void clearAll() {
        onGoingCall = null;
        foreach (var arbiterView in arbiterViewList) {
            arbiterView.ClearPlayer();
        }
    }
    #endregion
}
