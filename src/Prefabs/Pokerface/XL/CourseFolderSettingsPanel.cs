/*
 * Popup that wraps CourseFolderSettings. It passes renames through, closes itself once a move is
 * started, and on delete calls the owner's callback and then hides.
 */
using CommonLib;
using static CommonLib.CommonUtils;
using Messages;
using UnityEngine;

public class CourseFolderSettingsPanel : BasePopup
{
    [SerializeField] private CourseFolderSettings settingsPanel;

    private FileStructureNode nodeData;
    private GenericCallback deleteCallback;

    public void SetData(FileStructureNode node, GenericCallbackWithData renameCallback, GenericCallback deleteCallback)
    {
        nodeData = node;
        this.deleteCallback = deleteCallback;
        settingsPanel.SetData(nodeData, renameCallback, hidePopup, onDeleteCallback);
    }

    /// <summary>
    /// The owner's delete callback runs before the popup hides.
    /// </summary>
    private void onDeleteCallback()
    {
        deleteCallback?.Invoke();
        hidePopup();
    }
}
