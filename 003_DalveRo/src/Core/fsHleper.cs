using System;
using System.Text.RegularExpressions;

using DalveRo.UI.Dialogs;

namespace DalveRo.Core
{
    /// <summary>
    /// Paths between the files of an import or export. A base path names a file, and the path is
    /// taken from that file's folder, as links are; "/" and "\" both separate folders, and results
    /// use the folder separator given.
    /// </summary>
    internal static class fsHleper
    {
        public static string getRelativePath(string basePath, string path, char idSeparator, char folderSeparator, ref EILogText log)
        {
            return FileService.Instance.convertToRelativePath(path, basePath).Replace('/', folderSeparator);
        }

        public static string getAbsolutePath(string basePath, string path, char idSeparator, char folderSeparator, ref EILogText log)
        {
            return FileService.Instance.convertToAbsolutePath(path, basePath).Replace('/', folderSeparator);
        }

        /// <summary>
        /// True when the file name fits one of the filter's wildcard patterns, such as
        /// "*.xml;*.dita"; case is ignored.
        /// </summary>
        public static bool matchesFilter(string fileName, string filter)
        {
            foreach (string pattern in filter.Split(';'))
            {
                string regex = "^" + Regex.Escape(pattern.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                if (pattern.Trim().Length > 0 && Regex.IsMatch(fileName, regex, RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
