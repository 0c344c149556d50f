using System;
using System.Collections.Generic;

namespace DalveRo.FileDirPath
{
    /// <summary>
    /// An absolute file path, in the form DirectoryPathAbsolute reads.
    /// </summary>
    public class FilePathAbsolute
    {
        private List<string> fSegments;

        public FilePathAbsolute(string path)
        {
            fSegments = DirectoryPathAbsolute.resolve(DirectoryPathAbsolute.split(path));
        }

        public string Path
        {
            get { return DirectoryPathAbsolute.join(fSegments); }
        }

        /// <summary>
        /// The path of this file as seen from the directory, such as ".\test\a.xml" or
        /// "..\b.xml"; names compare ignoring case. Null when the drives differ.
        /// </summary>
        public FilePathRelative GetPathRelativeFrom(DirectoryPathAbsolute directory)
        {
            List<string> dir = directory.Segments;
            if (fSegments == null || dir == null || dir.Count == 0 || fSegments.Count < 2
                || !String.Equals(dir[0], fSegments[0], StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            int common = 1;
            while (common < dir.Count && common < fSegments.Count - 1
                && String.Equals(dir[common], fSegments[common], StringComparison.OrdinalIgnoreCase))
            {
                common++;
            }

            List<string> relative = new List<string>();
            for (int i = common; i < dir.Count; i++)
            {
                relative.Add("..");
            }
            if (relative.Count == 0)
            {
                relative.Add(".");
            }
            relative.AddRange(fSegments.GetRange(common, fSegments.Count - common));
            return new FilePathRelative(DirectoryPathAbsolute.join(relative));
        }
    }
}
