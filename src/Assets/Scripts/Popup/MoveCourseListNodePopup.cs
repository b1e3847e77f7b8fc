/*
 * Lets the user choose a destination folder for an existing course-list node and then moves the
 * node there. SetMoveData must run first: it stores the node, removes it from the folder tree so
 * that it and any folder contents are not listed as destinations, and opens the starting folder.
 * OnSaveHereClick then rejects a name clash, moves the node in the list and sends an
 * UpdateNodeRequest carrying both old and new paths.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

public class MoveCourseListNodePopup : CourseListPopup
{
    public override void OnSaveHereClick()
    {
        AudioObject.Instance.PlayButtonClick();

        string newPath = getNewNodePath();
        // Nothing happens when the new path is empty or no folder level is displayed.
        if (newPath.Length > 0 && null != displayLevel)
        {
            foreach (KeyValuePair<FileStructureNode, object> file in displayLevel)
            {
                string fileName = file.Key.nodeName;
                // Names are compared case-insensitively, so "Openings" clashes with "openings". A
                // clash shows a message and returns before anything is moved.
                if(movingNode.nodeName.Equals(fileName, System.StringComparison.OrdinalIgnoreCase))
                {
                    InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                    popup.SetMessage("Name Exists", "'" + fileName + "' already exists. Please enter a different name.", "Okay");
                    popup.showPopup(0f);
                    return;
                }
            }

            CourseListPopup courseListPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>();
            string oldPath = movingNode.path;
            courseListPopup.MoveNode(movingNode, currentPath, newPath);
            // The two strings are joined as they are, with no separator added between them.
            movingNode.path = currentPath + newPath;

            UpdateNodeRequest request = new UpdateNodeRequest();
            request.oldPath = oldPath;
            request.node = movingNode;
            MessageHandler.Instance.SendMessage(request);
        }
    }

    //Below area for folder moving 
    //--------------------------------------------------------
    public void SetMoveData(SortedDictionary<FileStructureNode, object> folderStructure, FileStructureNode movingNode, string initialFolderPath)
    {
        this.movingNode = movingNode;
        this.folderStructure = folderStructure;
        // movingNode must already be assigned because removeMovingNode reads its path. The passed
        // dictionary itself is pruned, not a copy.
        removeMovingNode(this.folderStructure);
        ShowFolders(initialFolderPath);
    }

    /// <summary>
    /// Searches the tree depth-first and returns true as soon as the node is found and removed.
    /// </summary>
    private bool removeMovingNode(SortedDictionary<FileStructureNode, object> structure)
    {
        if(null != structure)
        {
            foreach (KeyValuePair<FileStructureNode, object> folder in structure)
            {
                if(movingNode.path.Equals(folder.Key.path))
                {
                    // Returning right after the removal means the loop never advances over the
                    // changed dictionary.
                    structure.Remove(folder.Key);
                    return true;
                }
                else if(folder.Key.fileType == (int)DirectoryConstants.Type.DIRECTORY)
                {
                    // A directory's value is cast to a nested dictionary, and the search recurses
                    // into it.
                    if (removeMovingNode((SortedDictionary<FileStructureNode, object>)folder.Value))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    //--------------------------------------------------------
}
