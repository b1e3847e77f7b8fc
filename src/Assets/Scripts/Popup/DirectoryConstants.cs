using Messages;

// A course node's fileType under the name MoveCourseListNodePopup uses: the numbers of MessageDataConstants.DBFileType.
public class DirectoryConstants
{
    public enum Type
    {
        DIRECTORY = (int)MessageDataConstants.DBFileType.Folder
    }
}
