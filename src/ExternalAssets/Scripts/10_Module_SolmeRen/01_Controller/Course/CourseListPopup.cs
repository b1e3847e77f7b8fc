/*
 * Shows a server-supplied tree of course folders and files as a browsable grid of cards and sends
 * add, rename, delete and move requests for its nodes. SetData rebuilds the whole tree from a flat
 * list, using each node's path, where every level adds one character. ShowFolders finds a folder
 * by that path, builds the clickable breadcrumb and calls createView. createView draws that
 * level's cards and stores currentPath and displayLevel, which the add, rename, delete and
 * server-response handlers then work on. Changes go to the server first, and the local tree is
 * only patched when the matching response arrives.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseListPopup : BasePopup
{
    /// <summary>
    /// Alphabet of path characters, 64 in all. A child's path is its parent's path plus one of
    /// these, so this popup can create at most 64 children in one folder.
    /// </summary>
    private const string AllowedNodeChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$";

    /// <summary>
    /// Breadcrumb text. Its link IDs are folder paths that ShowFolders can take directly.
    /// </summary>
    [SerializeField] private OpenHyperlinks pathList;
    [SerializeField] protected GameObject backButton;
    /// <summary>
    /// Pooled file cards. createView reuses them and clones the first one when it needs more, so
    /// the list needs at least one entry.
    /// </summary>
    [SerializeField] private List<CourseFile> fileList;
    /// <summary>
    /// Pooled folder cards, reused and grown like fileList, so this list also needs at least one
    /// entry.
    /// </summary>
    [SerializeField] private List<CourseFolder> folderList;
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private GameObject newFolderButton;
    [SerializeField] private GameObject newFileButton;
    [SerializeField] private GameObject newQuestionButton;
    [SerializeField] private GameObject saveHereButton;
    [SerializeField] private GameObject plusButton;
    [SerializeField] private GameObject progressButton;
    [SerializeField] private Text saveButtonText;


    /// <summary>
    /// Root of the tree. A folder key maps to a nested dictionary of the same kind, and a file key
    /// maps to the node itself. Keys are ordered by FolderComparer, which looks only at type and
    /// name, not path.
    /// </summary>
    protected SortedDictionary<FileStructureNode, object> folderStructure = new SortedDictionary<FileStructureNode, object>(new FolderComparer());
    /// <summary>
    /// Set by no code here; it stays null unless code elsewhere assigns it.
    /// </summary>
    protected FileStructureNode movingNode;
    /// <summary>
    /// Folder currently shown, or null at the root. ShowFolders resets it and iterateIntoFolders
    /// sets it.
    /// </summary>
    protected FileStructureNode parentNode;

    /// <summary>
    /// Path of the level last drawn by createView. Adding, going back, live updates and the
    /// progress dashboard all read it.
    /// </summary>
    protected string currentPath = "";
    protected string pathName = "";
    /// <summary>
    /// The dictionary drawn last. It is the same object held inside folderStructure, so adding or
    /// removing here changes the tree itself.
    /// </summary>
    protected SortedDictionary<FileStructureNode, object> displayLevel;
    private MessageDataConstants.DBFileType popupOpenType;


    // Use this for initialization
    private void Start()
    {
        // In landscape the cards line up from the left. In portrait they are centred.
        if (gridLayout != null)
        {
            if (GlobalData.Instance.IsLandscape)
            {
                gridLayout.childAlignment = TextAnchor.UpperLeft;
            }
            else
            {
                gridLayout.childAlignment = TextAnchor.UpperCenter;
            }
        }

        // This is only the first title. Every ShowFolders call replaces it with "My Database" or
        // the open folder's name.
        if (PlayerInfo.Instance.userType > 1)
        {
            HeaderText = "My Database";
        }
        else
        {
            HeaderText = "My Course";
        }
    }

    /// <summary>
    /// Sets the popup's mode and shows or hides the action buttons to match. Set it before the
    /// cards are drawn, because createView reads the mode to decide whether cards show their
    /// settings.
    /// </summary>
    public MessageDataConstants.DBFileType PopupOpenType
    {
        set
        {
            popupOpenType = value;

            // Coaching mode only browses, so every create and save control is hidden.
            if (value == MessageDataConstants.DBFileType.LoadForCoaching)
            {
                saveHereButton.SetActive(false);
                newFolderButton.SetActive(false);
                newFileButton.SetActive(false);
                newQuestionButton.SetActive(false);
                plusButton.SetActive(false);
            }
            else if (PlayerInfo.Instance.userType == 1)
            {
                saveHereButton.SetActive(false);
                newFolderButton.SetActive(false);
                // MoveCourseListNodePopup keeps the file, question and plus buttons that are
                // hidden for every other popup in this branch.
                if (!(this is MoveCourseListNodePopup))
                {
                    newFileButton.SetActive(false);
                    newQuestionButton.SetActive(false);
                    plusButton.SetActive(false);
                }
            }
            else
            {
                // This depends on the enum's numeric order: only types after Folder allow saving
                // here or creating a folder from this popup.
                saveHereButton.SetActive(value > MessageDataConstants.DBFileType.Folder);
                newFolderButton.SetActive(value > MessageDataConstants.DBFileType.Folder);

                // Card settings appear only when this base popup is browsing in Folder mode, never
                // in the move or dashboard subclasses. createView passes the same test to each
                // card.
                var showSettings = popupOpenType == MessageDataConstants.DBFileType.Folder
                                   && !(this is MoveCourseListNodePopup)
                                   && !(this is CourseDashboardPopup);

                if (folderList != null)
                {
                    foreach (var folder in folderList)
                    {
                        folder.ShowSettings(showSettings);
                    }
                }

                if (fileList != null)
                {
                    foreach (var file in fileList)
                    {
                        file.ShowSettings(showSettings);
                    }
                }


                if (!(this is MoveCourseListNodePopup) && !(this is CourseDashboardPopup))
                {
                    plusButton.SetActive(value == MessageDataConstants.DBFileType.Folder);
                    newFileButton.SetActive(false);
                    newQuestionButton.SetActive(false);
                    // The progress button needs Folder mode and an open folder whose path starts
                    // with '0', meaning the folder is inside the top-level node "0". ShowFolders
                    // repeats this test after each navigation.
                    progressButton.SetActive(popupOpenType == MessageDataConstants.DBFileType.Folder
                                             && parentNode != null
                                             && parentNode.path.Length > 0
                                             && parentNode.path[0] == '0');
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the tree from a new server response. setFolderStructure removes entries from
    /// dBStructureResponse.fileList as it places them, so the response cannot be read again
    /// afterwards. A live update keeps the user in the current folder, and any other response goes
    /// back to the root.
    /// </summary>
    public void SetData(MyDBStructureResponse dBStructureResponse)
    {
        folderStructure.Clear();
        setFolderStructure(dBStructureResponse, folderStructure, "");
        if (dBStructureResponse.isLiveUpdate)
        {
            ShowFolders(currentPath);
        }
        else
        {
            ShowFolders("");
        }
    }

    public void OnQuestionSolved(long fileID)
    {
        addOneSolvedQuestion(fileID, folderStructure);
    }

    /// <summary>
    /// Searches the tree depth first for the file with this ID. On a match it adds one to the
    /// file's solved count and redraws the current level. Folder totals update on the redraw
    /// because createView recomputes them.
    /// </summary>
    private bool addOneSolvedQuestion(long fileID, SortedDictionary<FileStructureNode, object> folderLevel)
    {
        if (folderLevel != null)
        {
            foreach (var data in folderLevel)
            {
                var node = data.Key;
                if (node.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    if (addOneSolvedQuestion(fileID, (SortedDictionary<FileStructureNode, object>)data.Value))
                    {
                        break;
                    }
                }
                else
                {
                    if (node.fileID == fileID)
                    {
                        node.questionsSolved++;
                        ShowFolders(currentPath);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Deep-copies the folder dictionaries but shares the node objects. Adding or removing entries
    /// in the copy leaves this tree alone, but changing a node's fields changes it in both.
    /// </summary>
    public SortedDictionary<FileStructureNode, object> FolderStructure => cloneFolderStructure(folderStructure);

    private SortedDictionary<FileStructureNode, object> cloneFolderStructure(SortedDictionary<FileStructureNode, object> originalStructure)
    {
        var ret = new SortedDictionary<FileStructureNode, object>(new FolderComparer());
        if (originalStructure != null)
        {
            foreach (var data in originalStructure)
            {
                if (data.Key.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    ret.Add(data.Key, cloneFolderStructure((SortedDictionary<FileStructureNode, object>)data.Value));
                }
                else
                {
                    ret.Add(data.Key, data.Value);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds one level of the tree. A flat-list entry belongs to parentPath when its path minus
    /// the last character equals parentPath. For example, "0A3" goes under "0A", and one-character
    /// paths go under the root "". A matched entry is removed from the list, so the index stays put
    /// and the size is read again. Folders recurse at once with their own path.
    /// </summary>
    private void setFolderStructure(MyDBStructureResponse dBStructureResponse, SortedDictionary<FileStructureNode, object> structure, string parentPath)
    {
        for (int i = 0; i < AllowedNodeChars.Length; i++)
        {
            int fileCount = 0;
            int size = dBStructureResponse.fileList.Count;
            while (fileCount < size)
            {
                FileStructureNode fileStructureNode = dBStructureResponse.fileList[fileCount];
                if (fileStructureNode.path.Substring(0, fileStructureNode.path.Length - 1).Equals(parentPath))
                {
                    dBStructureResponse.fileList.RemoveAt(fileCount);
                    // If SortedDictionary.Add throws, the error is logged and the node is left
                    // out. This happens when a sibling of the same type already has an equal
                    // leading number and case-insensitively equal name. The build continues with
                    // the remaining entries.
                    try
                    {
                        if (fileStructureNode.fileType == (int)MessageDataConstants.DBFileType.Folder)
                        {
                            var folderList = new SortedDictionary<FileStructureNode, object>(new FolderComparer());
                            structure.Add(fileStructureNode, folderList);
                            setFolderStructure(dBStructureResponse, folderList, fileStructureNode.path);
                        }
                        else
                        {
                            structure.Add(fileStructureNode, fileStructureNode);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex.Message);
                    }

                    size = dBStructureResponse.fileList.Count;
                }
                else
                {
                    fileCount++;
                }
            }
        }
    }

    /// <summary>
    /// Subclasses override this. Opening a folder moves into it. Opening a file does something that
    /// depends on the popup's mode.
    /// </summary>
    protected virtual void onNodeClick(object data)
    {
        FileStructureNode node = (FileStructureNode)data;
        if (node.fileType == (int)MessageDataConstants.DBFileType.Folder)
        {
            ShowFolders(node.path);
        }
        else
        {
            if (popupOpenType == MessageDataConstants.DBFileType.LoadForCoaching)
            {
                BaseController.Instance.SendCourseQuestionListRequest(node.fileID);
            }
            else if (popupOpenType == MessageDataConstants.DBFileType.File)
            {
                PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().StorePGNList(node.fileID, true);
            }
            else if (popupOpenType == MessageDataConstants.DBFileType.CourseQuestion)
            {
                // Appending a question only works when the active controller is the game table.
                // From other controllers the click does nothing.
                if (BaseController.Instance is GameTableController)
                {
                    GameTableController.Instance.AppendCourseQuestion(node.fileID);
                }
            }
            else
            {
                BaseController.Instance.SendCourseQuestionListRequest(node.fileID);
            }
        }
    }

    /// <summary>
    /// A null or empty errorMessage means success. Only the level on screen is searched. It updates
    /// the node's question total and re-binds the one card showing that file, without redrawing the
    /// whole view.
    /// </summary>
    public void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse message)
    {
        if (message.errorMessage == null || message.errorMessage.Length == 0)
        {
            foreach (var node in displayLevel)
            {
                if (node.Key.fileID == message.fileID)
                {
                    node.Key.totalQuestions = message.totalQuestions;
                    foreach (CourseFile file in fileList)
                    {
                        if (file.Data.fileID == message.fileID)
                        {
                            file.SetData(node.Key);
                            break;
                        }
                    }

                    break;
                }
            }
        }
    }


    /// <summary>
    /// Navigates to parentPath. If no folder has that path, for example because it was deleted, it
    /// falls back to the root. When userType is 1, the empty path is treated as "0", so those users
    /// start inside node "0".
    /// </summary>
    public virtual void ShowFolders(string parentPath)
    {
        pathName = "";
        parentNode = null;
        if (PlayerInfo.Instance.userType == 1 && parentPath.Length == 0)
        {
            parentPath = "0";
        }
        if (!iterateIntoFolders(parentPath, folderStructure))
        {
            iterateIntoFolders("", folderStructure);
        }
        HeaderText = parentNode == null ? "My Database" : parentNode.nodeName;
        progressButton.SetActive(popupOpenType == MessageDataConstants.DBFileType.Folder
                                 && parentNode != null
                                 && parentNode.path.Length > 0
                                 && parentNode.path[0] == '0');
    }

    /// <summary>
    /// Walks down the tree one matching prefix at a time, adding a link for each ancestor to
    /// pathName. For "0A3", it links "0", then "0A", then adds "0A3" as plain text and draws that
    /// level. Only folder entries are considered. It returns false if no folder has that exact
    /// path.
    /// </summary>
    private bool iterateIntoFolders(string parentPath, SortedDictionary<FileStructureNode, object> currentLevel)
    {
        if (parentPath == null || parentPath.Length == 0)
        {
            pathName = "/";
            createView(parentPath, currentLevel);

            return true;
        }

        if (currentLevel != null)
        {
            foreach (var data in currentLevel)
            {
                if (data.Value is SortedDictionary<FileStructureNode, object>)
                {
                    var fileStructureNode = data.Key;
                    if (parentPath.Equals(fileStructureNode.path))
                    {
                        parentNode = fileStructureNode;
                        pathName = pathName + "/ " + fileStructureNode.nodeName;
                        createView(parentPath, (SortedDictionary<FileStructureNode, object>)data.Value);
                        return true;
                    }

                    // An ordinal prefix match finds the ancestor folder. Sibling paths differ only
                    // in their last character, so at most one sibling can match.
                    if (parentPath.IndexOf(fileStructureNode.path, System.StringComparison.Ordinal) == 0)
                    {
                        pathName = pathName + "/<link=\"" + fileStructureNode.path + "\"> " + fileStructureNode.nodeName + " </link>";
                        return iterateIntoFolders(parentPath, (SortedDictionary<FileStructureNode, object>)data.Value);
                    }
                }
            }
        }

        return false;
    }

    protected void setPathName()
    {
        // Clicking a breadcrumb link passes its link ID, a folder path, back to ShowFolders.
        pathList.SetData(pathName, (TMP_LinkInfo linkInfo) =>
        {
            ShowFolders(linkInfo.GetLinkID());
        });
    }

    /// <summary>
    /// Hides every card and then binds the ones this level needs, reusing pooled cards before
    /// cloning more. It also updates the breadcrumb and back button and stores currentPath and
    /// displayLevel, which every later action uses.
    /// </summary>
    private void createView(string parentPath, SortedDictionary<FileStructureNode, object> currentLevel)
    {
        clearAllView();
        setPathName();

        // The back button needs a path longer than the user's base level. That base is "0", one
        // character, for userType 1 and the root, zero characters, for everyone else.
        backButton.SetActive(parentPath != null && parentPath.Length > (PlayerInfo.Instance.userType == 1 ? 1 : 0 ));

        currentPath = parentPath;
        displayLevel = currentLevel;

        int folderLimit = folderList.Count;
        int fileLimit = fileList.Count;

        int folderCount = 0;
        int fileCount = 0;
        int nodeCount = 0;

        if (currentLevel != null)
        {
            foreach (var data in currentLevel)
            {
                FileStructureNode fileStructureNode = data.Key;
                CourseBaseFile courseBaseFile;
                if (fileStructureNode.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    if (folderCount < folderLimit)
                    {
                        courseBaseFile = folderList[folderCount];
                    }
                    else
                    {
                        courseBaseFile = Instantiate(folderList[0], folderList[0].transform.parent);
                        folderList.Add((CourseFolder)courseBaseFile);
                    }

                    // Folder totals are recomputed from all descendant files on every draw. The
                    // folder also gets the groups that all of its children share.
                    var nodeData = getNodeQuestionData((SortedDictionary<FileStructureNode, object>)data.Value);
                    fileStructureNode.totalQuestions = (int)nodeData[0][0];
                    fileStructureNode.questionsAssigned = (int)nodeData[0][1];
                    fileStructureNode.questionsSolved = (int)nodeData[0][2];
                    fileStructureNode.sharedGroups = nodeData[1];
                    ++folderCount;
                }
                else
                {
                    if (fileCount < fileLimit)
                    {
                        courseBaseFile = fileList[fileCount];
                    }
                    else
                    {
                        courseBaseFile = Instantiate(fileList[0], fileList[0].transform.parent);
                        fileList.Add((CourseFile)courseBaseFile);
                    }
                    ++fileCount;
                }

                // nodeCount counts folders and files together, so each card gets its position in
                // the shared sort order.
                courseBaseFile.SetData(fileStructureNode,
                    popupOpenType == MessageDataConstants.DBFileType.Folder &&
                    !(this is MoveCourseListNodePopup) && !(this is CourseDashboardPopup),
                    nodeCount++,
                    onNodeClick,
                    renameCallback,
                    deleteCallback);
            }
        }
    }

    /// <summary>
    /// Returns two lists. The first is {total, assigned, solved}, summed over every file under this
    /// folder. The second holds the sharedGroups common to all direct children: the first child
    /// fills it and each later child removes groups it lacks. For children with {1,2,3}, {2,3} and
    /// {3,4}, the result is {3}. An empty folder gives zeros and an empty list.
    /// </summary>
    private List<long>[] getNodeQuestionData(SortedDictionary<FileStructureNode, object> folderLevel)
    {
        var sharedGroups = new List<long>();
        var retData = new[] { new List<long> { 0, 0, 0 }, sharedGroups };
        var firstData = false;
        if (folderLevel != null)
        {
            foreach (var data in folderLevel)
            {
                var node = data.Key;
                if (node.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    var childData = getNodeQuestionData((SortedDictionary<FileStructureNode, object>)data.Value);

                    retData[0][0] += childData[0][0];
                    retData[0][1] += childData[0][1];
                    retData[0][2] += childData[0][2];
                    // As a side effect, each child folder gets its own intersection stored on its
                    // node.
                    node.sharedGroups = childData[1];
                }
                else
                {
                    retData[0][0] += node.totalQuestions;
                    retData[0][1] += node.questionsAssigned;
                    retData[0][2] += node.questionsSolved;
                }

                if (!firstData)
                {
                    if (node.sharedGroups != null)
                    {
                        foreach (var group in node.sharedGroups)
                        {
                            sharedGroups.Add(group);
                        }
                    }
                }
                else
                {
                    // When an item is removed, i and len both go down by one, so the item that
                    // moved into slot i is checked next and the loop never reads past the end.
                    for (int i = 0, len = sharedGroups.Count; i < len; i++)
                    {
                        if (node.sharedGroups == null || !node.sharedGroups.Contains(sharedGroups[i]))
                        {
                            sharedGroups.RemoveAt(i);
                            i--;
                            len--;
                        }
                    }
                }

                firstData = true;
            }
        }

        return retData;
    }

    public void OnPlusButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        var plusPopup = PrefabHandler.Instance.getSingleTonPrefabs<NewFileMenuPopup>(PopupLayer.Instance.Layer2);
        // The flag tells the menu whether the current folder is inside node "0". The menu's folder
        // choice calls back into AddNewNode.
        plusPopup.SetData(currentPath != null && currentPath.Length > 0 && currentPath[0] == '0', 
            () =>
                {
                    AddNewNode(MessageDataConstants.DBFileType.Folder);
                });
        plusPopup.SlidePopup(0);
        plusPopup.showPopup(0);
        
    }

    public void OnNewFolderClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AddNewNode(MessageDataConstants.DBFileType.Folder);
    }

    public void OnProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The dashboard gets a deep copy of the tree and the current path. Its own structure
        // changes cannot alter this popup's dictionaries, but it shares the node objects with this
        // popup.
        var dashboardPopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup>(PopupLayer.Instance.Layer2);
        dashboardPopup.showPopup(0);
        dashboardPopup.PopupOpenType = MessageDataConstants.DBFileType.File;
        dashboardPopup.SetDashboardData(FolderStructure, currentPath);
    }

    public void OnUploadPGNClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnUploadPGNClick(true, true);
    }

    public void OnAddQuestionClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OpenCourseQuestionCreator(null);
    }

    public virtual void OnSaveHereClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AddNewNode(MessageDataConstants.DBFileType.File);
    }

    /// <summary>
    /// Reserves the path character before asking for a name. If none is left, getNewNodePath has
    /// already shown the limit popup and nothing else happens. The tree is not changed here. The
    /// node is only added when OnAddNewNodeResponse arrives.
    /// </summary>
    public void AddNewNode(MessageDataConstants.DBFileType fileType)
    {
        string newNodePath = getNewNodePath();
        if (newNodePath.Length > 0)
        {
            string itemTypeString = fileType == MessageDataConstants.DBFileType.Folder ? "Folder" : "File";
            string saveInsideText = "";
            // If the PGN list is open, its header is shown in the input popup.
            if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            {
                saveInsideText = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().HeaderText;
            }
            var inputPopup = PrefabHandler.Instance.getSingleTonPrefabs<InputPopup>(PopupLayer.Instance.Layer2);
            inputPopup.SetData("New " + itemTypeString, "Enter the New " + itemTypeString + " Name", saveInsideText,"Save");
            inputPopup.SetCallback(() =>
            {
                if (displayLevel != null)
                {
                    foreach (var node in displayLevel)
                    {
                        string nodeName = node.Key.nodeName;
                        // Names are compared case-insensitively against the shown level only. On a
                        // clash the input popup stays open so the user can type a new name.
                        if (inputPopup.InputValue.Equals(nodeName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            var infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                            infoPopup.SetMessage("Name Exists", "'" + nodeName + "' already exists. Please enter a different name.", "Okay");
                            infoPopup.showPopup(0);
                            return;
                        }
                    }
                }
                FileStructureNode fileStructureNode = new FileStructureNode();
                fileStructureNode.childCount = 0;
                fileStructureNode.nodeName = inputPopup.InputValue;
                // currentPath is read when Save is pressed, but newNodePath was chosen when the
                // popup opened. For example, in "0A" with last characters 0, 1 and 2 taken, the
                // new path is "0A3".
                fileStructureNode.path = currentPath + newNodePath;
                fileStructureNode.fileType = (int)fileType;

                var addRequest = new AddNewNodeRequest();
                addRequest.newNode = fileStructureNode;
                MessageHandler.Instance.SendMessage(addRequest);
                
                inputPopup.hidePopup();
            }, inputPopup.hidePopup);
            inputPopup.showPopup(0);
        }
    }

    /// <summary>
    /// Picks the first character of AllowedNodeChars that no node on the shown level uses as its
    /// last path character. When all 64 are taken, it shows "Limit Reached" and returns "", which
    /// callers treat as failure.
    /// </summary>
    protected string getNewNodePath()
    {
        if (displayLevel == null)
        {
            displayLevel = new SortedDictionary<FileStructureNode, object>(new FolderComparer());
        }

        string availableChars = AllowedNodeChars;

        if (displayLevel != null)
        {
            foreach (var node in displayLevel)
            {
                availableChars = availableChars.Replace(node.Key.path[node.Key.path.Length - 1].ToString(), "");
            }
        }

        if (availableChars.Length > 0)
        {
            return availableChars[0].ToString();
        }
        
        var infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        infoPopup.SetMessage("Limit Reached", "You have reached the limit of creating files/folder in this directory. Please make space by deleting a few.", "Okay");
        infoPopup.showPopup(0);

        return "";
    }

    /// <summary>
    /// Opens the new node's parent and adds the node to that level, with an empty dictionary for a
    /// folder or the node itself for a file, then redraws. A new file is also stored in the PGN
    /// list when that list is open.
    /// </summary>
    public void OnAddNewNodeResponse(AddNewNodeResponse newNodeResponse)
    {
        ShowFolders(Utilities.GetParentPath(newNodeResponse.newNode.path));

        if (newNodeResponse.newNode.fileType == (int)MessageDataConstants.DBFileType.Folder)
        {
            displayLevel.Add(newNodeResponse.newNode, new SortedDictionary<FileStructureNode, object>(new FolderComparer()));
        }
        else
        {
            displayLevel.Add(newNodeResponse.newNode, newNodeResponse.newNode);
        }

        createView(currentPath, displayLevel);

        if (newNodeResponse.newNode.fileType == (int)MessageDataConstants.DBFileType.File
            && PrefabHandler.Instance.IsOpen<PGNListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>().StorePGNList(newNodeResponse.newNode.fileID, true);
        }
    }

    /// <summary>
    /// Finds the node by path anywhere in the tree and copies the confirmed name into it.
    /// renameCallback has already re-keyed it under the new name in the shown level.
    /// </summary>
    public void OnUpdateNodeResponse(UpdateNodeResponse updateNodeResponse)
    {
        FileStructureNode existingNode = getNodeFromPath(folderStructure, updateNodeResponse.node.path);
        if (existingNode != null)
        {
            existingNode.nodeName = updateNodeResponse.node.nodeName;
        }

        createView(currentPath, displayLevel);
        
    }

    /// <summary>
    /// The node is found by path anywhere in the tree but removed only from the level on screen.
    /// Remove does nothing if the node is on another level.
    /// </summary>
    public void OnDeleteNodeResponse(DeleteNodeResponse deleteNodeResponse)
    {
        displayLevel.Remove(getNodeFromPath(folderStructure, deleteNodeResponse.node.path));
        createView(currentPath, displayLevel);
    }

    /// <summary>
    /// Moves a node under newPath, giving it the path newPath + nodePath. Moving folder "0A" to "1"
    /// with nodePath "3" makes it "13", and its child "0A5" becomes "135". An empty path means the
    /// root dictionary.
    /// </summary>
    public void MoveNode(FileStructureNode movingNode, string newPath, string nodePath)
    {
        string originalParentPath = Utilities.GetParentPath(movingNode.path);
        var parentFolder = originalParentPath.Length == 0 ? folderStructure :
            (SortedDictionary<FileStructureNode, object>)getFolderLevelToMove(folderStructure, originalParentPath);

        var moveToFolder = newPath.Length == 0 ? folderStructure :
            (SortedDictionary<FileStructureNode, object>)getFolderLevelToMove(folderStructure, newPath);

        if (movingNode.fileType == (int)MessageDataConstants.DBFileType.Folder)
        {
            resetAllChildrenPath((SortedDictionary<FileStructureNode, object>)parentFolder[movingNode],
                movingNode.path, newPath + nodePath);
        }


        // Changing the path does not change the node's sort position, because FolderComparer
        // ignores paths. So parentFolder[movingNode] below still finds it.
        movingNode.path = newPath + nodePath;

        // Add reads the old entry before it is removed. SortedDictionary.Add throws if the
        // destination already has an equal key, meaning the same type and name.
        moveToFolder.Add(movingNode, parentFolder[movingNode]);
        parentFolder.Remove(movingNode);

        ShowFolders(newPath);
    }

    /// <summary>
    /// Replaces the originalPath prefix with newPath on every descendant. File values are normally
    /// the key node itself, so only a value that is a different object gets its own update.
    /// </summary>
    private void resetAllChildrenPath(SortedDictionary<FileStructureNode, object> folderLevel, string originalPath, string newPath)
    {
        if (folderLevel != null)
        {
            foreach (var data in folderLevel)
            {
                data.Key.path = newPath + data.Key.path.Substring(originalPath.Length);
                if (data.Key.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    resetAllChildrenPath((SortedDictionary<FileStructureNode, object>)data.Value, originalPath, newPath);
                }
                else
                {
                    FileStructureNode node = (FileStructureNode)data.Value;
                    if (node != null && node != data.Key)
                    {
                        node.path = newPath + node.path.Substring(originalPath.Length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search for an exact path that returns the entry's value. For a folder, that
    /// value is its child dictionary. It returns null when nothing matches.
    /// </summary>
    private object getFolderLevelToMove(SortedDictionary<FileStructureNode, object> folderLevel, string path)
    {
        if (folderLevel != null)
        {
            foreach (var data in folderLevel)
            {
                if (data.Key.path.Equals(path))
                {
                    return data.Value;
                }

                if (data.Key.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    var childFolderLevel = getFolderLevelToMove((SortedDictionary<FileStructureNode, object>)data.Value, path);
                    if (childFolderLevel != null)
                    {
                        return childFolderLevel;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first search for the node with this exact path. It returns null if there is none.
    /// </summary>
    private FileStructureNode getNodeFromPath(SortedDictionary<FileStructureNode, object> folderLevel, string path)
    {
        if (folderLevel != null)
        {
            foreach (var data in folderLevel)
            {
                if (data.Key.path.Equals(path))
                {
                    return data.Key;
                }

                if (data.Key.fileType == (int)MessageDataConstants.DBFileType.Folder)
                {
                    var childNode = getNodeFromPath((SortedDictionary<FileStructureNode, object>)data.Value, path);
                    if (childNode != null)
                    {
                        return childNode;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts questions assigned but not solved under the top-level node "0". For example, 12
    /// assigned and 5 solved gives 7. With no "0" node it gives 0. Like every call to
    /// getNodeQuestionData, it also rewrites the sharedGroups of folders below.
    /// </summary>
    public int UnsolvedQuestionsCount
    {
        get
        {
            if (folderStructure != null)
            {
                foreach (KeyValuePair<FileStructureNode, object> entry in folderStructure)
                {
                    if (entry.Key.path.Equals("0"))
                    {
                        var nodeData = getNodeQuestionData((SortedDictionary<FileStructureNode, object>)entry.Value);
                        return (int) (nodeData[0][1] - nodeData[0][2]);
                    }
                }
            }

            return 0;
        }
    }

    public void OnBackClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ShowFolders(Utilities.GetParentPath(currentPath));
    }


    /// <summary>
    /// Hides every pooled card without destroying any. Subclasses that add their own views override
    /// this.
    /// </summary>
    protected virtual void clearAllView()
    {
        int i;
        int len;

        len = fileList.Count;
        for (i = 0; i < len; i++)
        {
            fileList[i].gameObject.SetActive(false);
        }

        len = folderList.Count;
        for (i = 0; i < len; i++)
        {
            folderList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The dictionary orders nodes by name, so a renamed key must be removed and added again.
    /// Changing the name in place would leave it in the wrong sorted position, and later lookups
    /// could miss it.
    /// </summary>
    private void renameCallback(CourseBaseFile courseBaseFile, string newName)
    {
        var node = courseBaseFile.Data;
        object value = null;
        bool inLevel = displayLevel != null && displayLevel.TryGetValue(node, out value);
        if (inLevel)
        {
            displayLevel.Remove(node);
        }
        node.nodeName = newName;
        if (inLevel)
        {
            displayLevel.Add(node, value);
        }
        var updateRequest = new UpdateNodeRequest();
        updateRequest.node = node;
        MessageHandler.Instance.SendMessage(updateRequest);
    }

    /// <summary>
    /// Only sends the request. OnDeleteNodeResponse removes the node once the server confirms.
    /// </summary>
    private void deleteCallback(CourseBaseFile courseBaseFile)
    {
        var deleteRequest = new DeleteNodeRequest();
        deleteRequest.node = courseBaseFile.Data;
        MessageHandler.Instance.SendMessage(deleteRequest);
    }

    /// <summary>
    /// Orders nodes by fileType value first. Within a type, names are ordered by leading number,
    /// then case-insensitively by name. "2 Intro" sorts before "10 Basics", and names without
    /// digits count as 0, so they sort before "1 ...". Nodes that compare as equal are the same
    /// key.
    /// </summary>
    private class FolderComparer : IComparer<FileStructureNode>
    {
        public int Compare(FileStructureNode fileNode1, FileStructureNode fileNode2)
        {
            if (fileNode1.fileType == fileNode2.fileType)
            {
                int num1 = getFileNumber(fileNode1.nodeName);
                int num2 = getFileNumber(fileNode2.nodeName);
                if (num1 != num2)
                {
                    return num1.CompareTo(num2);
                }

                return string.Compare(fileNode1.nodeName, fileNode2.nodeName, System.StringComparison.CurrentCultureIgnoreCase);
            }
            return fileNode1.fileType.CompareTo(fileNode2.fileType);
        }

        private int getFileNumber(string fileName)
        {
            // Only digits at the very start of the name count. Text with no leading digits, or
            // digits too large for int.TryParse, gives 0.
            string number = System.Text.RegularExpressions.Regex.Match(fileName, @"^\d+").Value;
            int retValue = 0;
            if (!string.IsNullOrEmpty(number))
            {
                int.TryParse(number, out retValue);
            }

            return retValue;
        }
    }
}
