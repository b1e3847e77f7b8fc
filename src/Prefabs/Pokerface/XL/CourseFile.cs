/// <summary>
/// Course list entry; all behaviour comes from CourseBaseFile.
/// </summary>
public class CourseFile : CourseBaseFile
{
}
