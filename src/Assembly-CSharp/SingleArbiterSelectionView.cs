/*
 * Shows one tournament arbiter as an editable row with picture, name, an arbiter type selector, an
 * optional monitored-tables summary and a set of permission toggles. SetData stores the arbiter
 * and two callbacks, sizes the row and wires the type selector. It then fills the name, applies
 * the type rules, writes the tables text and sets the checkboxes, in that order. The toggle
 * handlers and the type selector write straight into the held TournamentArbiter, so the caller
 * reads edits back through Arbiter. Type changes and delete requests reach the caller through the
 * stored callbacks, each of which is passed this view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Messages;
using System;
using CommonLib;

public class SingleArbiterSelectionView : MonoBehaviour
{
    [SerializeField]
    private Image profilePic;
    [SerializeField]
    private TMP_Text arbiterName;
    [SerializeField]
    private GameObject deleteButton;
    [SerializeField]
    private HorizontalButtonScroller arbiterTypeSelectionPanel;
    [SerializeField]
    private GameObject monitoringTablesPanel;
    [SerializeField]
    private TMP_Text monitoringTablesText;
    [SerializeField]
    private GameObject joinArbiterCallButton;
    [SerializeField]
    private GameObject joinArbiterCallSelected;
    [SerializeField]
    private GameObject respondToUserButton;
    [SerializeField]
    private GameObject respondToUserSelected;
    [SerializeField]
    private GameObject passwordResetSelected;
    [SerializeField]
    private GameObject playerDetailsAccessSelected;
    [SerializeField]
    private GameObject addRemovePlayersSelected;
    [SerializeField]
    private GameObject addRemoveArbitersSelected;
    [SerializeField]
    private GameObject canDoPairingSelcted;
    [SerializeField]
    private GameObject gameRescheduleSelected;
    [SerializeField]
    private GameObject checkboxBlocker;

    /// <summary>
    /// The arbiter being edited; the handlers change this object in place, and Arbiter returns this
    /// same object.
    /// </summary>
    private TournamentArbiter arbiter;
    private CommonUtils.GenericCallbackWithData arbiterTypeChangeCallback;
    private CommonUtils.GenericCallbackWithData deleteArbiterCallback;

    /// <summary>
    /// Row heights passed to ViewUtils.SetHeight; the 60-unit difference makes room for the
    /// monitoring tables panel.
    /// </summary>
    private const int PANEL_HEIGHT_WITH_TABLES_TO_MONITOR = 520;
    private const int PANEL_HEIGHT_WITHOUT_TABLES_TO_MONITOR = 460;
    public void SetData(TournamentArbiter arbiter, bool showTablesToMonitor, CommonUtils.GenericCallbackWithData arbiterTypeChangeCallback, CommonUtils.GenericCallbackWithData deleteArbiterCallback)
    {
        if (showTablesToMonitor)
        {
            monitoringTablesPanel.SetActive(true);
            ViewUtils.SetHeight(transform, PANEL_HEIGHT_WITH_TABLES_TO_MONITOR);
        }
        else
        {
            monitoringTablesPanel.SetActive(false);
            ViewUtils.SetHeight(transform, PANEL_HEIGHT_WITHOUT_TABLES_TO_MONITOR);
        }
        this.arbiter = arbiter;
        this.deleteArbiterCallback = deleteArbiterCallback;
        this.arbiterTypeChangeCallback = arbiterTypeChangeCallback;

        arbiterTypeSelectionPanel.SnapToMyPosition = false;

        // Maps the chosen label back to its position in ArbiterTypeList, which is what arbiterType
        // stores, then reapplies the type rules and notifies the caller; a null selection is
        // looked up as an empty string.
        arbiterTypeSelectionPanel.SetupButtonList(MessageDataConstants.ArbiterTypeList, delegate (object selected) {
            this.arbiter.arbiterType = MessageDataConstants.ArbiterTypeList.IndexOf(selected?.ToString() ?? "");
            OnArbiterTypeChanged(true);
        });

        ImageHandler.Instance.DownloadProfilePic(arbiter.playerId, arbiter.fbId, arbiter.profilePicType, profilePic, isPlayerPic: true, toRoundOff: true);

        arbiterName.text = arbiter.name;
        // Passing false applies the type rules without firing arbiterTypeChangeCallback during
        // setup.
        OnArbiterTypeChanged(false);

        setMonitoringTablesText();

        // Runs after OnArbiterTypeChanged, so for type 0 the checkboxes show the flags that were
        // already forced true.
        setupSelectedCheckboxes();
    }

    /// <summary>
    /// Builds "name: from-to" entries joined by ", ", matching each monitored categoryId against
    /// the categories of GetTournamentInfo(0); a range whose category is not found adds nothing.
    /// Example: category A with 1-5 and category B with 6-9 give "A: 1-5, B: 6-9" once the trailing
    /// separator is trimmed.
    /// </summary>
    private void setMonitoringTablesText()
    {
        if (arbiter.tablesToMonitor != null && arbiter.tablesToMonitor.Count > 0)
        {
            TournamentInfo tournamentInfo = BaseController.Instance.GetTournamentInfo(0);
            string tableText = "";
            foreach (TablesToMonitor category in arbiter.tablesToMonitor)
            {
                foreach(TournamentCategory cat in tournamentInfo.categoryList)
                {
                    if(cat.categoryID == category.categoryId)
                    {
                        tableText += cat.categoryName+": "+category.tablesFrom.ToString()+"-"+category.tablesTo.ToString() + ", "; 
                    }
                }
                
            }
            // Trims the trailing ", "; if no category matched, the text is still empty and the
            // not-assigned message is shown instead.
            monitoringTablesText.text = tableText.Length >= 2 ? tableText.Substring(0, tableText.Length - 2) : "Tables are NOT Assigned";
        }
        else
        {
            monitoringTablesText.text = "Tables are NOT Assigned";
        }
    }

    /// <summary>
    /// Copies the arbiter's eight permission flags onto the checkmark objects; a checkmark's active
    /// state is the toggle's state.
    /// </summary>
    private void setupSelectedCheckboxes()
    {
        joinArbiterCallSelected.SetActive(arbiter.joinArbiterCall);
        respondToUserSelected.SetActive(arbiter.respondToUsers);
        passwordResetSelected.SetActive(arbiter.passwordReset);
        gameRescheduleSelected.SetActive(arbiter.gameReschedule);
        addRemovePlayersSelected.SetActive(arbiter.managePlayers);
        addRemoveArbitersSelected.SetActive(arbiter.manageArbiters);
        canDoPairingSelcted.SetActive(arbiter.pairing);
        playerDetailsAccessSelected.SetActive(arbiter.playerDetailsAccess);
    }

    /// <summary>
    /// Applies the rules of the current arbiterType to the view; sendCallback is true only when the
    /// user picked a type.
    /// </summary>
    public void OnArbiterTypeChanged(bool sendCallback = false)
    {
        arbiterTypeSelectionPanel.SelectButton(MessageDataConstants.ArbiterTypeList[arbiter.arbiterType], false);
        // Type 0 gets every permission: all flags are forced true before the checkboxes are
        // redrawn, the blocker covers them and answers clicks with a toast, and the delete button
        // is hidden.
        if (arbiter.arbiterType == 0)
        {
            arbiter.joinArbiterCall = arbiter.respondToUsers = arbiter.passwordReset = arbiter.gameReschedule = arbiter.managePlayers = arbiter.manageArbiters = arbiter.pairing = arbiter.playerDetailsAccess = true;
            checkboxBlocker.SetActive(true);
            deleteButton.SetActive(false);
            setupSelectedCheckboxes();
            // GetRange(1, 2) takes the two entries at positions 1 and 2 of the type list.
            arbiterTypeSelectionPanel.DisableButtons(MessageDataConstants.ArbiterTypeList.GetRange(1, 2), true);
        }
        else 
        {
            checkboxBlocker.SetActive(false);
            deleteButton.SetActive(true);
            // GetRange(0, 3) needs ArbiterTypeList to hold at least three entries and throws
            // otherwise.
            arbiterTypeSelectionPanel.DisableButtons(MessageDataConstants.ArbiterTypeList.GetRange(0, 3), false);
        }

        if (sendCallback && arbiterTypeChangeCallback != null)
        {
            arbiterTypeChangeCallback(this);
        }
    }

    /// <summary>
    /// Opens the shared table-selection popup on the arbiter's current ranges; the delegate passed
    /// fourth copies the popup's TablesToMonitorList back onto the arbiter and refreshes the
    /// summary.
    /// </summary>
    public void OnMonitoringTablesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentWatchAllTableSelectionPopup tableSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllTableSelectionPopup>(PopupLayer.Instance.Layer2, true);
        tableSelectionPopup.SetData(
            BaseController.Instance.GetTournamentInfo(0), 
            arbiter.tablesToMonitor, 
            null, 
            delegate {
                arbiter.tablesToMonitor = tableSelectionPopup.TablesToMonitorList;
                setMonitoringTablesText();
            },
            null, 
            "Assign"
        );
        tableSelectionPopup.showPopup(0);
    }


    /// <summary>
    /// Each toggle handler flips its checkmark and then copies the checkmark's new state into the
    /// matching arbiter flag, so the view and the data stay in step.
    /// </summary>
    public void OnJoinArbiterCallButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        joinArbiterCallSelected.SetActive(!joinArbiterCallSelected.activeSelf);
        arbiter.joinArbiterCall = joinArbiterCallSelected.activeSelf;
    }

    public void OnRespondToUserButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        respondToUserSelected.SetActive(!respondToUserSelected.activeSelf);
        arbiter.respondToUsers = respondToUserSelected.activeSelf;
    }

    public void OnPasswordResetButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        passwordResetSelected.SetActive(!passwordResetSelected.activeSelf);
        arbiter.passwordReset = passwordResetSelected.activeSelf;
    }

    public void OnPlayerDetailsAccessButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        playerDetailsAccessSelected.SetActive(!playerDetailsAccessSelected.activeSelf);
        arbiter.playerDetailsAccess = playerDetailsAccessSelected.activeSelf;
    }

    public void OnAddRemovePlayersButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        addRemovePlayersSelected.SetActive(!addRemovePlayersSelected.activeSelf);
        arbiter.managePlayers = addRemovePlayersSelected.activeSelf;
    }

    public void OnAddRemoveArbitersButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        addRemoveArbitersSelected.SetActive(!addRemoveArbitersSelected.activeSelf);
        arbiter.manageArbiters = addRemoveArbitersSelected.activeSelf;
    }

    public void OnPairingButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        canDoPairingSelcted.SetActive(!canDoPairingSelcted.activeSelf);
        arbiter.pairing = canDoPairingSelcted.activeSelf;
    }

    public void OnGameRescheduleButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        gameRescheduleSelected.SetActive(!gameRescheduleSelected.activeSelf);
        arbiter.gameReschedule = gameRescheduleSelected.activeSelf;
    }

    /// <summary>
    /// Reached only while the blocker is active, which OnArbiterTypeChanged sets for type 0.
    /// </summary>
    public void OnCheckboxBlockerClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast("Chief Arbiter should have all the access.", 3f, Toast.DisplayPosition.Middle);
    }

    /// <summary>
    /// The view only passes itself; what deleting means is left to the caller's callback.
    /// </summary>
    public void OnDeleteArbiterClick()
    {
        AudioObject.Instance.PlayButtonClick();
        deleteArbiterCallback?.Invoke(this);
    }

    public TournamentArbiter Arbiter{  get { return arbiter; } }

}
