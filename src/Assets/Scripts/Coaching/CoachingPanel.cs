/*
 * Drives the coaching-session toolbar on the game table. Which buttons appear depends on whether
 * the local player is viewing history, is an online coach, or is the controlling coach, and
 * shortcuts are registered only while controlling. Click handlers play a click sound and then act
 * at once or ask first through the shared confirmation popup. TakeControl and RaiseHand are sent
 * as messages and also applied locally through GameTableController. The open states of the
 * members, coaches and task panels live in local storage: the toggles flip the stored flag, mirror
 * it on a selected marker and invoke a callback for the owner. SetLiveIcon, SetFreeMovement and
 * SetEnlargeIcons only repaint from state that others change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using CommonLib;
using Messages;

public class CoachingPanel : MonoBehaviour
{
    [SerializeField] private GameObject controlButton;
    [SerializeField] private GameObject liveButton;
    [SerializeField] private GameObject coachButton;
    [SerializeField] private GameObject membersButton;
    [SerializeField] private GameObject flipButton;
    [SerializeField] private GameObject uploadButton;
    [SerializeField] private GameObject taskButton;
    [SerializeField] private GameObject freeMoveButton;
    [SerializeField] private GameObject raiseHandButton;
    [SerializeField] private GameObject enlargeButton;

    [SerializeField] private GameObject playIcon;
    [SerializeField] private GameObject stopIcon;

    [SerializeField] private TextMeshProUGUI liveText;
    [SerializeField] private GameObject coachesSelected;
    [SerializeField] private GameObject membersSelected;
    [SerializeField] private GameObject assignTaskSelected;
    [SerializeField] private GameObject freeMoveRightMark;
    [SerializeField] private GameObject raiseHandSelected;

    [SerializeField] private GameObject handRaiseNotifIcon;
    [SerializeField] private TextMeshProUGUI handRaiseNotifText;

    [SerializeField] private TextMeshProUGUI enlargeText;
    [SerializeField] private Image enlargeArrow1;
    [SerializeField] private Image enlargeArrow2;

    [SerializeField] private RectTransform myTransform;

    /// <summary>
    /// Invoked after the matching stored panel flag is written. An unset callback is skipped
    /// through the null-conditional call.
    /// </summary>
    public CommonUtils.GenericCallback MembersPanelToggleCallback { get; set; }
    public CommonUtils.GenericCallback CoachesPanelToggleCallback { get; set; }
    public CommonUtils.GenericCallback AssignTaskPanelToggleCallback { get; set; }

    // Use this for initialization
    void Awake()
    {
        // Outside a game table the panel switches itself off and skips all setup. The rest of the
        // class reads GameTableController.Instance directly.
        if (!(BaseController.Instance is GameTableController))
        {
            gameObject.SetActive(false);
            return;
        }

        setPanelLayout();

        // Free move starts marked on. Later changes arrive through SetFreeMovement.
        freeMoveRightMark.SetActive(true);

        handRaiseNotifIcon.SetActive(false);
        // The counter is kept as text and parsed back in OnRaiseHandRequest, so it must always
        // hold an integer.
        handRaiseNotifText.text = "0";

        SetPanelButtons();
        SetLiveIcon();

        bool isLandscape = GlobalData.Instance.IsLandscape;

        // In landscape the coach and members toggles are hidden.
        coachButton.SetActive(!isLandscape);
        membersButton.SetActive(!isLandscape);

        // Restores the persisted open state of the side panels on the selected markers.
        membersSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenMembersPanel"));
        coachesSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenCoachesPanel"));

        SetAssignButton();
    }

    private void setPanelLayout()
    {
        if (GlobalData.Instance.IsLandscape)
        {
            // Landscape turns the bar into a 115 by 650 column placed at x 425. Portrait only
            // stretches it to the full screen width.
            ViewUtils.SetSize(myTransform, 115, 650);
            ViewUtils.SetPosition(myTransform, 425, 0);
                        
            // Destroy takes effect only later in the frame, so the vertical layout is added after
            // a 0.1 second delay instead of next to the still-present horizontal one.
            Destroy(GetComponent<HorizontalLayoutGroup>());
            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                VerticalLayoutGroup verticalLayout = gameObject.AddComponent(typeof(VerticalLayoutGroup)) as VerticalLayoutGroup;
                verticalLayout.childForceExpandHeight = true;
                verticalLayout.childForceExpandWidth = true;
                verticalLayout.childAlignment = TextAnchor.MiddleCenter;
                // Children keep their own sizes; the layout only positions and centres them.
                verticalLayout.childControlWidth = false;
                verticalLayout.childControlHeight = false;
            });
        }
        else
        {
            ViewUtils.SetWidth(myTransform, GameConstants.TOTAL_SCREEN_WIDTH);
        }
    }

    public void SetPanelButtons()
    {
        // The flags default to false when the controller is not a game table, which hides every
        // coach-only button.
        bool isCoachingHistory = false, coachingControl = false, onlineCoach = false;
        if ((BaseController.Instance is GameTableController))
        {
            isCoachingHistory = GameTableController.Instance.IsCoachingHistory;
            coachingControl = GameTableController.Instance.AmIControllingCoach;
            onlineCoach = GameTableController.Instance.AmIOnlineCoach;
        }

        // Live shows for an online coach, and Take Control shows for an online coach not in
        // control. Flip, upload, free move and enlarge need control, and enlarge also needs
        // landscape. Task shows in history or when controlling, and raise hand shows for
        // non-coaches. None of these except Task appears in history. Upload and free move also
        // hide during a coaching task, matching SetAssignButton.
        liveButton.SetActive(!isCoachingHistory & onlineCoach);
        controlButton.SetActive(!isCoachingHistory & onlineCoach & !coachingControl);
        flipButton.SetActive(!isCoachingHistory & coachingControl);
        uploadButton.SetActive(!isCoachingHistory & coachingControl & !GameTableController.Instance.IsCoachingTask);
        taskButton.SetActive(isCoachingHistory | coachingControl);
        freeMoveButton.SetActive(!isCoachingHistory & coachingControl & !GameTableController.Instance.IsCoachingTask);
        raiseHandButton.SetActive(!isCoachingHistory & !onlineCoach);
        enlargeButton.SetActive(!isCoachingHistory & coachingControl & GlobalData.Instance.IsLandscape);

        // Shortcuts follow control, so each call registers or unregisters them to match the
        // current state.
        if (coachingControl)
        {
            addShortcuts();
        }
        else
        {
            removeShortcuts();
        }
    }

    private void addShortcuts()
    {
        // Each entry binds a key combination to an action and a description. removeShortcuts lists
        // the same combinations.
        List<ShortcutsLayer.ShortcutCallback> shortcutCallbackList = new List<ShortcutsLayer.ShortcutCallback>() {
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnLiveClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.L },
                description = "Go Live / Offline"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnFlipClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.F },
                description = "Flip Board"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnUploadClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.O },
                description = "Upload Options"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnFreeMoveClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.F },
                description = "Enable / Disable Free Move"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = OnEnlargeClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.E },
                description = "Enlarge / Shrink the Board"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => GameTableController.Instance.OnUploadPGNClick(false, false),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.UpArrow },
                description = "Upload an external PGN File"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => GameTableController.Instance.OnUploadFENClick(false),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.DownArrow },
                description = "Enter a FEN Setup"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.LoadForCoaching),
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.LeftArrow },
                description = "Upload from My Database"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = GameTableController.Instance.OnMyWarsClick,
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.RightArrow },
                description = "Open My Wars"
            },
            new ShortcutsLayer.ShortcutCallback()
            {
                callback = () => {
                    // The chat may not exist; when it does, its move list is cleared before the
                    // board reset.
                    if (TeamGameChat.Instance != null)
                    {
                        TeamGameChat.Instance.DeleteAllMoves();
                    }
                    // Resets to the standard starting position and turns free movement off.
                    Board.Instance.SetupInitialBoard("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -", true, 0, true);
                    Board.Instance.FreeMovement = false;
                 },
                keyCombinations = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.N },
                description = "Clear Everything and set Initial Board"
            }
        };

        ShortcutsLayer.Instance.AddShortcutCallback(shortcutCallbackList);
    }

    private void removeShortcuts()
    {
        // The same key combinations, in the same order, that addShortcuts registers.
        List<List<KeyCode>> shortcutCallbackList = new List<List<KeyCode>>() {
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.L },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.F },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.O },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.F },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.E },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.UpArrow },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.DownArrow },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftArrow},
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.RightArrow },
            new List<KeyCode> { KeyCode.LeftControl, KeyCode.N }
        };

        ShortcutsLayer.Instance.RemoveShortcutCallback(shortcutCallbackList);
    }

    public void OnLiveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Only the controlling coach flips live mode. An online coach without control gets a hint
        // toast, and anyone else gets no response beyond the click sound.
        if (GameTableController.Instance.AmIControllingCoach)
        {
            GameTableController.Instance.SetLiveCoaching(!GameTableController.Instance.IsLiveCoaching, true);
        } else if(GameTableController.Instance.AmIOnlineCoach)
        {
            Toast.Instance.ShowToast("Take Control to change Live option.");
        }
    }

    public void OnTakeControlClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A positive controlling ID means another coach is recorded as holding control, so
        // confirmation is asked first. The name is left blank if the player lookup returns null.
        if(GameTableController.Instance.ControllingCoachID > 0)
        {
            //Confirm that you want to steal the control from the coach
            BasePlayer coach = SQLConnection.Instance.GetPlayer(GameTableController.Instance.ControllingCoachID);

            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmation.SetMessage("Are you Sure?", "Do you want to take control from " + (coach != null ? coach.name : "") + "?");
            confirmation.SetYesNoButtonText("Take Control", "Cancel");
            confirmation.SetCallback(() =>
            {
                onTakeControlConfirm();
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup(0);
        } else
        {
            onTakeControlConfirm();
        }
    }

    private void onTakeControlConfirm()
    {
        // The field name coachindID is used as it stands.
        TakeControl coachReq = new TakeControl();
        coachReq.coachindID = GameTableController.Instance.CoachingID;
        coachReq.controllingCoachID = PlayerInfo.Instance.playerId;
        // The request is sent and then applied locally at once through OnTakeControl.
        MessageHandler.Instance.SendMessage(coachReq, false, 1);

        GameTableController.Instance.OnTakeControl(coachReq);
    }

    public void SetLiveIcon()
    {
        // Shows LIVE while live. Otherwise the label reads "Go Live" for the controlling coach and
        // "OFFLINE" for everyone else.
        if (GameTableController.Instance.IsLiveCoaching)
        {
            playIcon.SetActive(false);
            stopIcon.SetActive(true);
            liveText.text = "LIVE";
        }
        else
        {
            playIcon.SetActive(true);
            stopIcon.SetActive(false);
            liveText.text = GameTableController.Instance.AmIControllingCoach ? "Go Live" : "OFFLINE";
        }
    }

    public void OnFlipClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnFlipBoardClick();
    }

    public void OnMembersClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Flips the stored flag first; toggleMembersPanel then mirrors it and notifies the owner.
        LocalStorageUtils.storeLocally("OpenMembersPanel", !LocalStorageUtils.getBooleanValue("OpenMembersPanel"));
        toggleMembersPanel();
    }

    public void HideMembersPanel()
    {
        // Writes false even if it is already false, and the callback still fires.
        LocalStorageUtils.storeLocally("OpenMembersPanel", false);
        toggleMembersPanel();
    }

    private void toggleMembersPanel()
    {
        membersSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenMembersPanel"));
        MembersPanelToggleCallback?.Invoke();
    }

    public void OnRaiseHandClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Lowering a raised hand needs no confirmation; raising one asks first.
        if (raiseHandSelected.activeSelf)
        {
            continueRaiseHand();
        } else
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmation.SetMessage("Have a doubt?", "Do you want to ask a question with the Coach?");
            confirmation.SetCallback(() =>
            {
                continueRaiseHand();
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup(0);
        }
    }

    public void CancelRaiseHand()
    {
        raiseHandSelected.SetActive(false);
    }

    private void continueRaiseHand()
    {
        // The marker flips before the message is built, so raiseStatus carries the new state.
        raiseHandSelected.SetActive(!raiseHandSelected.activeSelf);

        RaiseHand raiseHand = new RaiseHand();
        raiseHand.coachingID = GameTableController.Instance.CoachingID;
        raiseHand.raiseStatus = raiseHandSelected.activeSelf;
        raiseHand.raisedHandUser = PlayerInfo.Instance.playerId;
        MessageHandler.Instance.SendMessage(raiseHand, false, 1);

        GameTableController.Instance.OnRaiseHand(raiseHand);
    }

    public void OnRaiseHandRequest(int count)
    {
        if(GameTableController.Instance.AmIOnlineCoach)
        {
            // count is a delta and may be negative. For example, text "2" with count -1 gives "1"
            // and the icon stays; count -2 gives "0" and the icon hides. Only online coaches track
            // the count.
            int newCount = int.Parse(handRaiseNotifText.text) + count;
            handRaiseNotifText.text = newCount + "";
            handRaiseNotifIcon.SetActive(newCount > 0);
        }
    }

    public void OnCoachesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Same stored-flag toggle as the members panel, with its own key and callback.
        LocalStorageUtils.storeLocally("OpenCoachesPanel", !LocalStorageUtils.getBooleanValue("OpenCoachesPanel"));
        toggleCoachesPanel();
    }

    public void HideCoachPanel()
    {
        LocalStorageUtils.storeLocally("OpenCoachesPanel", false);
        toggleCoachesPanel();
    }

    private void toggleCoachesPanel()
    {
        coachesSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenCoachesPanel"));
        CoachesPanelToggleCallback?.Invoke();
    }

    public void OnUploadClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowUploadGamesMenuPopup(true);
    }

    public void OnAssignClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // First case: a task is active and running, so ask before ending all tasks. Second case:
        // opening tasks outside free move while analysis moves exist, so ask before clearing
        // moves. Otherwise the task window toggles directly.
        if (assignTaskSelected.activeSelf && GameTableController.Instance.IsTaskRunning)
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmation.SetMessage("End all Tasks?", "This will end all the tasks assigned in this coaching session, both, running and completed");
            confirmation.SetYesNoButtonText("Clear Tasks", "Cancel");
            confirmation.SetCallback(() =>
            {
                GameTableController.Instance.SendExitCoachingTask();
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup(0);
        }
        else if (!assignTaskSelected.activeSelf && !freeMoveRightMark.activeSelf && TeamGameChat.Instance.HasAnalysisMove)
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmation.SetMessage("Clear Moves Data?", "Choosing Task Assign will clear all the moves you have made so far.\nDo you want to continue?");
            confirmation.SetYesNoButtonText("Clear Moves", "Cancel");
            confirmation.SetCallback(() =>
            {
                showTaskWindow();
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup(0);
        }
        else
        {
            showTaskWindow();
        }
    }

    public void SetAssignButton()
    {
        // The selected marker follows IsCoachingTask, not the stored AssigningTaskPanel flag.
        bool isTaskRunning = GameTableController.Instance.IsCoachingTask;
        assignTaskSelected.SetActive(isTaskRunning);

        // Same visibility rule as SetPanelButtons applies to these two buttons, so it is re-run
        // whenever the task state changes.
        bool freeMoveAndUploadVisibility = !GameTableController.Instance.IsCoachingHistory && !isTaskRunning && GameTableController.Instance.AmIControllingCoach;
        freeMoveButton.gameObject.SetActive(freeMoveAndUploadVisibility);
        uploadButton.gameObject.SetActive(freeMoveAndUploadVisibility);
    }

    private void showTaskWindow()
    {
        // Flips the stored panel flag; the owner reacts through AssignTaskPanelToggleCallback.
        LocalStorageUtils.storeLocally("AssigningTaskPanel", !LocalStorageUtils.getBooleanValue("AssigningTaskPanel"));
        SetAssignButton();
        AssignTaskPanelToggleCallback?.Invoke();
    }

    public void OnFreeMoveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Turning free move off happens at once, and so does turning it on when there are no
        // analysis moves. Turning it on with moves made asks first because those moves get
        // cleared. The tick mark itself is updated elsewhere through SetFreeMovement.
        if (freeMoveRightMark.activeSelf || !TeamGameChat.Instance.HasAnalysisMove)
        {
            Board.Instance.FreeMovement = !freeMoveRightMark.activeSelf;
        } else
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
            confirmation.SetMessage("Clear Moves Data?", "Choosing Board Edit mode will clear all the moves you have made so far.\nDo you want to continue?");
            confirmation.SetYesNoButtonText("Clear Moves", "Cancel");
            confirmation.SetCallback(() =>
            {
                Board.Instance.FreeMovement = true;
                confirmation.hidePopup();
            }, confirmation.hidePopup);
            confirmation.showPopup(0);
        }
    }

    public void OnEnlargeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Toggles the board's current enlarged state. The icons are repainted separately by
        // SetEnlargeIcons.
        EnlargeBoard(!Board.Instance.EnlargedView);
    }

    public void EnlargeBoard(bool enlarge)
    {
        Board.Instance.EnlargedView = enlarge;
        // Recomputes the landscape board size for the new flag.
        Board.Instance.SetLandscapeBoardDimension();
    }

    public void SetEnlargeIcons()
    {
        if (Board.Instance.EnlargedView)
        {
            enlargeText.text = "Shrink";
            // The two arrows are rotated opposite ways and swap angles between states: -135 and 45
            // when enlarged, 45 and -135 otherwise.
            enlargeArrow1.transform.localRotation = Quaternion.Euler(0, 0, -135);
            enlargeArrow2.transform.localRotation = Quaternion.Euler(0, 0, 45);
        } else
        {
            enlargeText.text = "Enlarge";
            enlargeArrow1.transform.localRotation = Quaternion.Euler(0, 0, 45);
            enlargeArrow2.transform.localRotation = Quaternion.Euler(0, 0, -135);
        }
    }

    public void SetFreeMovement(bool freeMove)
    {
        freeMoveRightMark.SetActive(freeMove);
    }

    public void OnCoachingSessionEnd()
    {
        // In landscape with no coaching task running, the stored task-panel flag is toggled, which
        // flips it whichever way it was.
        if (GlobalData.Instance.IsLandscape && !GameTableController.Instance.IsCoachingTask)
        {
            showTaskWindow();
        }
    }
}
