using System;
using System.Collections.Generic;

using DalveRo.UI.Services;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// A repository folder in the folder tree. Its child folders are read from the data provider
    /// when it is first expanded, and its files when the file list first asks for them; until
    /// then the tree shows a placeholder child, so that the folder can be expanded.
    /// </summary>
    public sealed class RepoFolder : RepoDataItem
    {
        public RepoFolder(RepositoryNode node, RepoDataItem parent)
            : base(node, parent)
        {
            reset();
        }

        #region Properties

        public RepositoryNodeType NodeType
        {
            get { return Node.NodeType; }
        }

        public string ExternalId
        {
            get { return Node.ExternalId; }
        }

        public bool IsSpecialFolder
        {
            get { return Node.IsSpecialNode; }
        }

        public RepoDataItemList RepoFiles
        {
            get { return fRepoFiles; }
        }

        /// <summary>
        /// The tree's icon: subsites, the search results and open or closed folders.
        /// </summary>
        public object FolderImage
        {
            get
            {
                if (NodeType == RepositoryNodeType.Subsite)
                {
                    return ImageProvider.Instance.SubsiteImage;
                }
                if (IsSpecialFolder)
                {
                    return ImageProvider.Instance.SearchResults;
                }
                return IsExpanded ? ImageProvider.Instance.FolderOpenImage : ImageProvider.Instance.FolderClosedImage;
            }
        }

        private RepositoryNode Node
        {
            get { return Data as RepositoryNode; }
        }

        #endregion

        #region Loading

        protected override void onExpandedChanged()
        {
            if (IsExpanded && !fChildrenLoaded)
            {
                fChildren.Clear();
                foreach (RepositoryNode node in Module.Instance.DataProvider.getFolders(Id))
                {
                    fChildren.Add(new RepoFolder(node, this));
                }
                fChildrenLoaded = true;
            }
            OnPropertyChanged("FolderImage");
        }

        public void loadRepoFiles()
        {
            if (!fFilesLoaded)
            {
                fRepoFiles.Clear();
                foreach (RepositoryNode node in Module.Instance.DataProvider.getFiles(Id, null))
                {
                    fRepoFiles.Add(new RepoFile(node, this));
                }
                fFilesLoaded = true;
            }
        }

        /// <summary>
        /// Forgets the loaded child folders and files; they are read again on next use.
        /// </summary>
        public void reset()
        {
            fChildren.Clear();
            fChildren.Add(new RepoDataItem(new RepositoryNode(), this));
            fChildrenLoaded = false;
            resetRepoFiles();
        }

        public void resetRepoFiles()
        {
            fRepoFiles.Clear();
            fFilesLoaded = false;
        }

        /// <summary>
        /// Collapses and deselects this folder and all loaded below it, as a new view of a shared
        /// tree starts.
        /// </summary>
        public void resetStates()
        {
            fIsExpanded = false;
            fIsSelected = false;
            foreach (RepoFolder folder in LoadedChildren)
            {
                folder.resetStates();
            }
        }

        #endregion

        #region Searching the loaded tree

        private IEnumerable<RepoFolder> LoadedChildren
        {
            get
            {
                List<RepoFolder> folders = new List<RepoFolder>();
                if (fChildrenLoaded)
                {
                    foreach (RepoDataItem child in fChildren)
                    {
                        folders.Add((RepoFolder)child);
                    }
                }
                return folders;
            }
        }

        public IList<RepoFolder> getSelfAndDescendantFolders()
        {
            List<RepoFolder> folders = new List<RepoFolder> { this };
            foreach (RepoFolder folder in LoadedChildren)
            {
                folders.AddRange(folder.getSelfAndDescendantFolders());
            }
            return folders;
        }

        /// <summary>
        /// The expanded folders at this level or below that have no expanded child: expanding
        /// them again opens the same branches.
        /// </summary>
        public IList<RepoFolder> getAllExpandedLeafFolders()
        {
            List<RepoFolder> leaves = new List<RepoFolder>();
            if (IsExpanded)
            {
                foreach (RepoFolder folder in LoadedChildren)
                {
                    leaves.AddRange(folder.getAllExpandedLeafFolders());
                }
                if (leaves.Count == 0)
                {
                    leaves.Add(this);
                }
            }
            return leaves;
        }

        public RepoFile searchFile(string id)
        {
            RepoDataItem file = fRepoFiles.findItemById(id);
            foreach (RepoFolder folder in LoadedChildren)
            {
                file = file ?? folder.searchFile(id);
            }
            return file as RepoFile;
        }

        public RepoFolder searchFolder(string id)
        {
            RepoFolder found = (Id == id) ? this : null;
            foreach (RepoFolder folder in LoadedChildren)
            {
                found = found ?? folder.searchFolder(id);
            }
            return found;
        }

        /// <summary>
        /// Adds a new file to the loaded file list in name order, replacing one of the same name.
        /// </summary>
        public void insertFile(RepositoryFile file)
        {
            if (!fFilesLoaded)
            {
                return;
            }
            int index = 0;
            while (index < fRepoFiles.Count && String.Compare(fRepoFiles[index].Name, file.Name, StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                index++;
            }
            if (index < fRepoFiles.Count && String.Equals(fRepoFiles[index].Name, file.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                fRepoFiles.RemoveAt(index);
            }
            fRepoFiles.Insert(index, new RepoFile(file, this));
        }

        #endregion

        private RepoDataItemList fRepoFiles = new RepoDataItemList();
        private bool fChildrenLoaded;
        private bool fFilesLoaded;
    }
}
