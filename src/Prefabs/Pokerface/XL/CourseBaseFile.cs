/*
 * Shows one node of a course file tree as a list entry and passes clicks on it to callbacks
 * supplied by the owning list. The six-argument SetData turns the entry on and moves it to a
 * sibling index. It stores the select, rename and delete callbacks before it fills in the visuals;
 * the one-argument SetData only refreshes the visuals. The settings button opens a folder settings
 * panel or an assign popup, chosen by the node's path. Those popups report back through renameNode
 * and deleteNode, which pass this entry to the stored callbacks.
 */
using CommonLib;
using static CommonLib.CommonUtils;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseBaseFile : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Image normalIcon;
    [SerializeField] private Image courseIcon;
    [SerializeField] private GameObject settingsIcon;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private TextMeshProUGUI questionCountText;
    [SerializeField] private Image knightMask;
    [SerializeField] private RectTransform knightSize;

    /// <summary>
    /// Stays null until SetData runs; ShowSettings checks for that.
    /// </summary>
    protected FileStructureNode nodeData;

    private GenericCallbackWithData selectCallback;
    private RenameCallback renameCallback;
    private DeleteCallback deleteCallback;

    public delegate void RenameCallback(CourseBaseFile courseBaseFile, string newName);
    public delegate void DeleteCallback(CourseBaseFile courseBaseFile);

    /// <summary>
    /// The callbacks are stored first, and then SetData(node) fills nodeData, which ShowSettings
    /// reads right after.
    /// </summary>
    public void SetData(FileStructureNode node, bool showSettings, int index, GenericCallbackWithData selectCallback, RenameCallback renameCallback, DeleteCallback deleteCallback)
    {
        gameObject.SetActive(true);
        transform.SetSiblingIndex(index);
        this.selectCallback = selectCallback;
        this.renameCallback = renameCallback;
        this.deleteCallback = deleteCallback;

        SetData(node);
        ShowSettings(showSettings);
    }

    public void SetData(FileStructureNode node)
    {
        nodeData = node;
        nameText.text = node.nodeName;
        // The course icon is used for a folder whose path is exactly "0", or for a non-folder
        // whose path starts with '0'. For example, a folder with path "05" gets the normal icon
        // and a file with path "05" gets the course icon. Non-folder nodes need a non-empty path
        // because path[0] is read.
        if ((node.fileType == (int)MessageDataConstants.DBFileType.Folder && node.path.Equals("0"))
            || (node.fileType != (int)MessageDataConstants.DBFileType.Folder && node.path[0] == '0'))
        {
            normalIcon.gameObject.SetActive(false);
            courseIcon.gameObject.SetActive(true);
        }
        else
        {
            normalIcon.gameObject.SetActive(true);
            courseIcon.gameObject.SetActive(false);
        }
        // Locked nodes tint both icons grey (0.75 on each channel); unlocked nodes use white.
        normalIcon.color = courseIcon.color = node.isLocked ? new Color(0.75f, 0.75f, 0.75f) : new Color(1, 1, 1);
        // The lock icon is reset so a reused entry does not keep its earlier state; only the
        // viewer branch can turn it back on.
        lockIcon.SetActive(false);
        // sizeDelta is a struct copy, so the changes below take effect only when it is assigned to
        // the mask at the end.
        var knightRectSize = knightSize.sizeDelta;
        if (PlayerInfo.Instance.userType == UserType.Viewer)
        {
            questionCountText.text = node.questionsSolved.ToString() + " / " + node.questionsAssigned.ToString();
            // For viewers, having no assigned questions locks files but not folders, and it
            // collapses the knight mask to zero height.
            if (node.questionsAssigned <= 0)
            {
                lockIcon.SetActive(node.fileType == (int)MessageDataConstants.DBFileType.File);
                knightRectSize.y = 0;
            }
            else
            {
                lockIcon.SetActive(false);
                // The mask height is scaled by the solved/assigned fraction, and the 1.0f forces
                // float division. For example, 3 of 4 solved gives 0.75 of the knightSize height.
                knightRectSize.y *= node.questionsSolved / (node.questionsAssigned * 1.0f);
            }
        }
        else
        {
            // Non-viewers keep the full knightSize height for the mask.
            questionCountText.text = "Total : " + node.totalQuestions.ToString();
        }
        knightMask.rectTransform.sizeDelta = knightRectSize;
    }

    public void ShowSettings(bool showSettings)
    {
        // The icon appears only if settings were requested, a node is set, and the node is
        // unlocked and editable. The user type must also be above Viewer.
        settingsIcon.SetActive(showSettings && nodeData != null && !nodeData.isLocked && nodeData.editable && PlayerInfo.Instance.userType > UserType.Viewer);
    }

    public void OnSettingsClick()
    {
        if (PlayerInfo.Instance.userType > UserType.Viewer)
        {
            AudioObject.Instance.PlayButtonClick();
            // A path that does not start with '0' opens the folder settings panel; a path starting
            // with '0' opens the assign popup. Both get renameNode and deleteNode.
            if (nodeData.path[0] != '0')
            {
                CourseFolderSettingsPanel settingsPanel = PrefabHandler.Instance.getSingleTonPrefabs<CourseFolderSettingsPanel>(PopupLayer.Instance.Layer2, true);
                settingsPanel.SetData(nodeData, renameNode, deleteNode);
                settingsPanel.showPopup();
            }
            else
            {
                CourseAssignPopup assignPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup>(PopupLayer.Instance.Layer2, true);
                assignPopup.SetData(nodeData, false, renameNode, deleteNode);
                assignPopup.showPopup();
            }
        }
    }

    /// <summary>
    /// The popups pass the new name as an object, so it is converted with ToString.
    /// </summary>
    private void renameNode(object newName)
    {
        renameCallback?.Invoke(this, newName.ToString());
    }

    private void deleteNode()
    {
        deleteCallback?.Invoke(this);
    }

    public void OnEditClick()
    {
    }

    /// <summary>
    /// A click is ignored when there is no select callback or the lock icon is showing, so locked
    /// viewer files cannot be selected.
    /// </summary>
    public void ClickedOnMe()
    {
        if (selectCallback != null && !lockIcon.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            selectCallback(nodeData);
        }
    }

    public FileStructureNode Data { get { return nodeData; } }
}
