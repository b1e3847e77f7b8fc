// Stand-in for SimpleFileBrowser: the app uses only its file helpers, which read and write files on disk.
using System.IO;

namespace SimpleFileBrowser
{
    public static class FileBrowserHelpers
    {
        public static string ReadTextFromFile(string sourcePath) { return File.ReadAllText(sourcePath); }
        public static void WriteBytesToFile(string targetPath, byte[] bytes) { File.WriteAllBytes(targetPath, bytes); }
    }
}
