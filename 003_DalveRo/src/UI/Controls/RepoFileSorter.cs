/*
 * Compares two rows of the file list by the key and direction that ListViewSorter sets on it.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// Orders the file list by one of its columns: colLock, colName, colModified or colCreated.
    /// </summary>
    internal sealed class RepoFileSorter : IComparer
    {
        public string SortBy { get; set; }

        public ListSortDirection Direction { get; set; }

        public int Compare(object x, object y)
        {
            RepoFile a = x as RepoFile;
            RepoFile b = y as RepoFile;
            if (a == null || b == null)
            {
                // An item that is not a RepoFile counts as smaller: non-file against file gives 0
                // - 1 = -1, and two non-files give 0. This return comes before Direction is
                // applied, so such items stay first in either direction.
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            int result;
            switch (SortBy)
            {
                case "colLock":
                    // Lock states are ordered by their numeric enum values.
                    result = ((int)a.LockStatus).CompareTo((int)b.LockStatus);
                    break;
                case "colModified":
                    result = a.RevisionDateTime.CompareTo(b.RevisionDateTime);
                    break;
                case "colCreated":
                    result = a.CreationDateTime.CompareTo(b.CreationDateTime);
                    break;
                default:
                    // Any other key, including colName and a null SortBy, sorts by name.
                    result = String.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase);
                    break;
            }
            // Negating the result reverses the order for Descending.
            return Direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
