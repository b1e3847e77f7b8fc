/*
 * Lets the user pick one chat group (batch) from an assigned list and reports each pick through a
 * callback. SetBatchList stores the list and callback, then makes an initial selection through the
 * SelectedBatch setter. The setter updates the label and notifies the callback, while
 * SetSelectedBatch only updates the label. A tap opens a list popup only when more than one batch
 * exists.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;

public class QuestionBatchesView : MonoBehaviour {
    [SerializeField]
    bool showBatchText = true;
    [SerializeField]
    GameObject batchDropdownHide;
    [SerializeField]
    TextMeshProUGUI batchText;

    ChatGroup selectedBatch;

    List<ChatGroup> assignedChatGroupList;

    CommonUtils.GenericCallbackWithData onGroupChangeCallback;

    public void SetBatchList(List<ChatGroup> assignedBatches, CommonUtils.GenericCallbackWithData onGroupChangeCallback, ChatGroup initialBatchSelection = null) {
        assignedChatGroupList = assignedBatches;
        // Stored before the initial selection so that the first selection also fires the callback.
        this.onGroupChangeCallback = onGroupChangeCallback;
        if (initialBatchSelection == null) {
            // With no initial choice, the first batch is taken, so the list needs at least one
            // entry.
            SelectedBatch = assignedChatGroupList[0];
        } else {
            SelectedBatch = initialBatchSelection;
        }

        // The hide overlay is active for zero or one batch, and that state also blocks the tap
        // handler below.
        batchDropdownHide.SetActive(assignedChatGroupList.Count <= 1);
    }

    public ChatGroup SelectedBatch {
        get {
            return selectedBatch;
        }
        set {

            SetSelectedBatch(value);
            if (onGroupChangeCallback != null) {
                onGroupChangeCallback(value);
            }
        }
    }

    /// <summary>
    /// Updates the stored batch and label without firing the callback, so outside code can sync the
    /// view silently.
    /// </summary>
    public void SetSelectedBatch(ChatGroup selectedBatch) {
        this.selectedBatch = selectedBatch;
        // With showBatchText off, only the group name is shown.
        batchText.text = (showBatchText ? "Batch : " : "") + this.selectedBatch.groupName;
    }

    public void OnQuestionBatchClick() {
        if (!batchDropdownHide.activeSelf) {
            AudioObject.Instance.PlayButtonClick();
            ListSelectionPopup sel = PrefabHandler.Instance.getSingleTonPrefabs<ListSelectionPopup>(PopupLayer.Instance.Layer2);
            sel.SetData(assignedChatGroupList, SelectedBatch, delegate (object selected) {
                // Going through the setter makes a popup pick notify the callback too.
                SelectedBatch = (ChatGroup)selected;
            }, "Select the Batch");
            sel.showPopup();
        }
    }
}
