/*
 * Edits one course-tree node: it shows the node's name in an input field and asks for a rename
 * when editing ends with a changed name. It also confirms a delete before running it and opens the
 * move popup. SetData must run before any handler, because every handler reads nodeData. The
 * owner's callbacks run after each action.
 */
using CommonLib;
using static CommonLib.CommonUtils;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CourseFolderSettings : MonoBehaviour
{
    [SerializeField] private InputField courseName;
    private FileStructureNode nodeData;

    private GenericCallbackWithData renameCallback;
    private GenericCallback moveCallback, deleteCallback;

    public void SetData(FileStructureNode node, GenericCallbackWithData renameCallback, GenericCallback moveCallback, GenericCallback deleteCallback)
    {
        nodeData = node;
        this.renameCallback = renameCallback;
        this.moveCallback = moveCallback;
        this.deleteCallback = deleteCallback;
        courseName.text = nodeData.nodeName;
    }

    public void OnEditEnd()
    {
        // The text is compared with the node's stored name, so finishing an edit without changing
        // it sends no rename.
        if (!courseName.text.Equals(nodeData.nodeName)) renameCallback?.Invoke(courseName.text);
    }

    public void OnDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetMessage("Are you sure", "You will lose the data permanently");
        // Confirming runs the delete callback and then closes the confirmation; cancelling only
        // closes it.
        popup.SetCallback(delegate ()
        {
            deleteCallback?.Invoke();
            popup.hidePopup();
        },
        popup.hidePopup);
        popup.showPopup();
    }

    public void OnMoveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The node's parent path becomes the move popup's current directory.
        string currdir = Utilities.GetParentPath(nodeData.path);
        MoveCourseListNodePopup selectPopup = PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup>(PopupLayer.Instance.Layer2, true);
        selectPopup.showPopup();
        selectPopup.PopupOpenType = MessageDataConstants.DBFileType.File;
        // The folder structure shown for the move comes from the CourseListPopup singleton.
        selectPopup.SetMoveData(PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().FolderStructure, nodeData, currdir);
        // This runs as soon as the move popup opens, not after a move finishes. In
        // CourseFolderSettingsPanel it is hidePopup, which closes the settings panel.
        moveCallback?.Invoke();
    }
}
