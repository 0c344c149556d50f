using System;
using System.Collections.Generic;

namespace DalveRo.FileDirPath
{
    /// <summary>
    /// A file path relative to a directory, such as "./test/a.xml" or "../b.xml".
    /// </summary>
    public class FilePathRelative
    {
        private string fPath;

        public FilePathRelative(string path)
        {
            fPath = path;
        }

        public string Path
        {
            get { return fPath; }
        }

        /// <summary>
        /// The file this path names from the directory; null when it climbs above the drive, or when
        /// it carries a scheme or drive (a ':') and so is no relative path.
        /// </summary>
        public FilePathAbsolute GetAbsolutePathFrom(DirectoryPathAbsolute directory)
        {
            if (directory.Segments == null || fPath.Contains(":"))
            {
                return null;
            }
            List<string> segments = new List<string>(directory.Segments);
            segments.AddRange(DirectoryPathAbsolute.split(fPath));
            List<string> resolved = DirectoryPathAbsolute.resolve(segments);
            return (resolved == null) ? null : new FilePathAbsolute(DirectoryPathAbsolute.join(resolved));
        }
    }
}
