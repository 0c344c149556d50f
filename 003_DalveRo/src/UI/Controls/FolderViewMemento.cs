/*
 * Holds a snapshot of a folder view: a list of RepoFolder lists for the expanded folders, and the
 * selected folder.
 */
using System.Collections.Generic;

namespace DalveRo.UI.Controls
{
    internal sealed class FolderViewMemento
    {
        public IList<IList<RepoFolder>> ExpandedLeafFolders
        {
            get
            {
                // The getter creates an empty list on first read, so callers can add to it without
                // a null check. Setting null makes the next read create a new list.
                if (fExpandedLeafFolders == null)
                {
                    fExpandedLeafFolders = new List<IList<RepoFolder>>();
                }
                return fExpandedLeafFolders;
            }
            set
            {
                fExpandedLeafFolders = value;
            }
        }

        public RepoFolder SelectedFolder
        {
            get { return fSelectedFolder; }
            set { fSelectedFolder = value; }
        }

        private IList<IList<RepoFolder>> fExpandedLeafFolders;
        private RepoFolder fSelectedFolder;
    }

}
