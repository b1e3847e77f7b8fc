/// <summary>
/// Folder list entry; all behaviour comes from CourseBaseFile.
/// </summary>
public class CourseFolder : CourseBaseFile
{
}
