// Stand-in for SFB (StandaloneFileBrowser): there is no dialog here; each panel answers with the path in the environment variable CHESS_FILE_DIALOG_PATH (several paths for a multi-select, separated by the system's path separator), or is cancelled when it is unset.
using System;
using System.IO;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Extensions = filterExtensions; }
    }

    public static class StandaloneFileBrowser
    {
        const string PathSetting = "CHESS_FILE_DIALOG_PATH";

        static string[] Chosen(bool multiselect)
        {
            string value = Environment.GetEnvironmentVariable(PathSetting);
            if (string.IsNullOrEmpty(value)) return new string[0];
            string[] paths = value.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        /// <summary>The chosen files that exist and match one of the filters.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return Chosen(multiselect).Where(p => File.Exists(p) && Matches(p, extensions)).ToArray();
        }

        /// <summary>The chosen folders; a chosen file stands for the folder it is in.</summary>
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return Chosen(multiselect).Select(p => Directory.Exists(p) ? p : Path.GetDirectoryName(p)).Where(Directory.Exists).ToArray();
        }

        /// <summary>The chosen file path; a chosen folder gets the default name and the first filter's extension; "" when cancelled.</summary>
        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            string path = Chosen(false).FirstOrDefault();
            if (path == null) return "";
            if (Directory.Exists(path))
            {
                string ext = extensions != null && extensions.Length > 0 && extensions[0].Extensions.Length > 0 && extensions[0].Extensions[0] != "*" ? "." + extensions[0].Extensions[0] : "";
                path = Path.Combine(path, (string.IsNullOrEmpty(defaultName) ? "file" : defaultName) + ext);
            }
            return path;
        }

        static bool Matches(string path, ExtensionFilter[] filters)
        {
            if (filters == null || filters.Length == 0) return true;
            string ext = Path.GetExtension(path).TrimStart('.');
            return filters.Any(f => f.Extensions == null || f.Extensions.Any(e => e == "*" || string.Equals(e.TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
