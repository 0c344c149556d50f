using System;
using System.Collections.Generic;

namespace DalveRo.FileDirPath
{
    /// <summary>
    /// An absolute directory path: a drive such as "D:" (or "$:" for a path with no drive)
    /// followed by folder names. Both '/' and '\' separate them; "." is dropped and ".." climbs.
    /// </summary>
    public class DirectoryPathAbsolute
    {
        public DirectoryPathAbsolute(string path)
        {
            Segments = resolve(split(path));
        }

        internal List<string> Segments { get; private set; }

        internal static List<string> split(string path)
        {
            List<string> segments = new List<string>();
            foreach (string segment in path.Split('/', '\\'))
            {
                if (segment.Length > 0 && segment != ".")
                {
                    segments.Add(segment);
                }
            }
            return segments;
        }

        /// <summary>
        /// Applies each ".." to the folder before it; returns null when one climbs above the
        /// drive.
        /// </summary>
        internal static List<string> resolve(IEnumerable<string> segments)
        {
            List<string> resolved = new List<string>();
            foreach (string segment in segments)
            {
                if (segment != "..")
                {
                    resolved.Add(segment);
                }
                else if (resolved.Count > 1)
                {
                    resolved.RemoveAt(resolved.Count - 1);
                }
                else
                {
                    return null;
                }
            }
            return resolved;
        }

        internal static string join(List<string> segments)
        {
            return String.Join("\\", segments);
        }
    }
}
