/*
 * A process-wide store for UI state reused across dialogs: the cached folder view model and one
 * memento for each dialog. Each dialog memento can be read once, because its getter returns the
 * value and clears the field, so a dialog restores only the state saved after its last read. When
 * the repo cache is enabled, resetRepoFile and addRepoFile patch the cached folder tree in place.
 * invalidateAfterRefreshFolders drops the mementos, and reset replaces the whole instance.
 */
using System;

using DalveRo.UI.Controls;
using DalveRo.UI.Dialogs;

namespace DalveRo.UI.Services
{
    public sealed class MementoProvider
    {
        /// <summary>
        /// Created eagerly. reset swaps in a new object, so a reference held from Instance keeps
        /// seeing the old state.
        /// </summary>
        private static MementoProvider sInstance = new MementoProvider();


        private MementoProvider()
        {
        }

        public static MementoProvider Instance { get { return sInstance; } }

        // reset the memento provider to initial state
        public static void reset()
        {
            sInstance = new MementoProvider();
        }


        // reset RepoFile data environment
        public void resetRepoFile(string repoFileId)
        {
            // With the repo cache disabled, the cached tree is left untouched.
            if (!Module.Instance.EnableRepoCache)
            {
                return;
            }

            // Reading through Instance and the FolderViewModel getter also calls resetStates on
            // every root folder before the search starts.
            RepoDataItemList folderViewModel = MementoProvider.Instance.FolderViewModel;
            if ((folderViewModel == null) || string.IsNullOrEmpty(repoFileId))
            {
                return;
            }

            // The root items are searched in turn, and the loop stops at the first one whose tree
            // holds the file, so only that match is reset. An exception for one root item is
            // logged, and the next item is tried.
            foreach (RepoDataItem item in folderViewModel)
            {
                try
                {
                    RepoFile file = (item as RepoFolder).searchFile(repoFileId);
                    if (file != null)
                    {
                        file.resetContent();
                        break;
                    }
                }
                catch (System.Exception exc)
                {
                    Module.logException(exc);
                }
            }
        }

        public void addRepoFile(string repoFolderId, RepositoryFile newFileItem)
        {
            if (!Module.Instance.EnableRepoCache)
            {
                return;
            }

            RepoDataItemList folderViewModel = MementoProvider.Instance.FolderViewModel;
            if ((folderViewModel == null) || string.IsNullOrEmpty(repoFolderId))
            {
                return;
            }

            foreach (RepoDataItem item in folderViewModel)
            {
                try
                {
                    // Uses the same search as resetRepoFile but looks for a folder, and the new
                    // file is inserted only into the first matching folder.
                    RepoFolder folder = (item as RepoFolder).searchFolder(repoFolderId);
                    if (folder != null)
                    {
                        folder.insertFile(newFileItem);
                        break;
                    }
                }
                catch (System.Exception exc)
                {
                    Module.logException(exc);
                }
            }
        }

        public RepoDataItemList FolderViewModel
        {
            get
            {
                // Every read of this property calls resetStates on each root folder before
                // returning the list, including the reads made by resetRepoFile and addRepoFile. A
                // null list is returned as it is.
                if (this.fFolderViewModel != null)
                {
                    foreach (RepoDataItem item in this.fFolderViewModel)
                    {
                        (item as RepoFolder).resetStates();
                    }
                }
                return this.fFolderViewModel;
            }
            set
            {
                this.fFolderViewModel = value;
            }
        }

        public RepositoryBrowserMemento XMLFileChooserMemento
        {
            // For example, setting a memento and then reading this property twice returns the
            // memento and then null.
            get { RepositoryBrowserMemento ret = this.fXMLFileChooserMemento; this.fXMLFileChooserMemento = null; return ret; }
            set { this.fXMLFileChooserMemento = value; }
        }

        public RepositoryBrowserMemento ImageFileChooserMemento
        {
            get { RepositoryBrowserMemento ret = this.fImageFileChooserMemento; this.fImageFileChooserMemento = null; return ret; }
            set { this.fImageFileChooserMemento = value; }
        }

        public TemplateBrowserMemento TemplateDialogMemento
        {
            get { TemplateBrowserMemento ret = fTemplateDialogMemento; fTemplateDialogMemento = null; return ret; }
            set { this.fTemplateDialogMemento = value; }
        }

        public SaveAsDialogMemento SaveAsMemento
        {
            get { SaveAsDialogMemento ret = fSaveAsMemento; fSaveAsMemento = null; return ret; }
            set { this.fSaveAsMemento = value; }
        }

        public CreateRCDialogMemento CreateRCMemento
        {
            get { CreateRCDialogMemento ret = fCreateRCtMemento; fCreateRCtMemento = null; return ret; }
            set { this.fCreateRCtMemento = value; }
        }
        /// <summary>
        ///  The FolderViewModel(RepoDataItemList) would be re-created when refreshFolders happen.
        ///  To add some other entries that may be effected refreshFolders functionn.
        /// </summary>
        public void invalidateAfterRefreshFolders()
        {
            // The folder view model itself is kept. Only the dialog mementos are dropped, so no
            // dialog restores state built on the folder tree from before the refresh.
            fXMLFileChooserMemento = null;
            fImageFileChooserMemento = null;
            fTemplateDialogMemento = null;
            fSaveAsMemento = null;
            fCreateRCtMemento = null;
        }


        /// <summary>
        /// Unlike the mementos below, this can be read more than once. It stays until it is set
        /// again or reset replaces the instance.
        /// </summary>
        private RepoDataItemList fFolderViewModel;
        private RepositoryBrowserMemento fXMLFileChooserMemento; // memento of the XML file chooser dialog
        private RepositoryBrowserMemento fImageFileChooserMemento; // memento of the image file chooser dialog
        private TemplateBrowserMemento fTemplateDialogMemento; // memento of the template chooser dialog
        private SaveAsDialogMemento fSaveAsMemento; // memento of the Save As dialog
        private CreateRCDialogMemento fCreateRCtMemento; // memento of the Create RC dialog
    }
}
