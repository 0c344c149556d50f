/*
 * Drives a WPF TreeView of repository folders on behalf of a master RepoViewController. initialize
 * builds or reuses the folder model, picks which folders the tree shows at top level (every
 * repository, or one start folder given directly or found by path) and then restores a memento or
 * applies default expansion and selection. Selection changes in the tree are cached in
 * fSelectedFolder and forwarded to the master, and the folder commands (create, refresh, repair
 * view-only files, undo checkout, search) act on that folder. The expected sequence is construct,
 * initialize, reinitStates to bind, resetStates before re-initializing, and Dispose to detach
 * events and drop references.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using DalveRo.Search;
using DalveRo.Operations;
using DalveRo.UI.Commons;
using DalveRo.UI.Dialogs;
using DalveRo.UI.Services;

#endregion Using Directives

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// Holds event subscriptions on the tree view for its whole life, so Dispose has to run to
    /// remove them.
    /// </summary>
    internal sealed class FolderViewController: IDisposable
    {
        #region Constructors

        /// <summary>
        /// The handlers are attached at once, so fSelectedFolder follows the tree from construction
        /// on; searching stays off until initialize passes isSearchable.
        /// </summary>
        public FolderViewController(TreeView folderView, RepoViewController masterController)
        {
            this.fFolderView = folderView;
            this.fMasterController = masterController;

            registerEventHandlers();
            IsSearchable = false;
        }

        #endregion Constructors

        #region Properties

        public RepoFolder SelectedFolder
        {
            get { return fSelectedFolder; }
        }

        /// <summary>
        /// Walks Parent links from the selected folder up to the top, inserting each name at the
        /// front, then writes "/" before every segment. Example: Repo &gt; Docs &gt; Specs gives
        /// "/Repo/Docs/Specs"; with no selection the result is an empty string.
        /// </summary>
        public string SelectedFolderPath
        {
            get
            {
                IList<string> names = new List<string>();

                for (RepoDataItem repoFolder = fSelectedFolder; repoFolder != null; repoFolder = repoFolder.Parent)
                {
                    names.Insert(0, repoFolder.Name);
                }

                StringBuilder repoPath = new StringBuilder();

                foreach (string name in names)
                {
                    repoPath.Append("/").Append(name);
                }

                return repoPath.ToString();
            }
        }

        public RepoDataItemList FolderViewModel
        {
            get { return fViewModel; }
        }

        /// <summary>
        /// Top-level items of the tree: either every repository from the model or just the single
        /// start folder.
        /// </summary>
        public RepoDataItemList RootFolders
        {
            get { return fRootFolders; }
        }

        /// <summary>
        /// Read only by OnCanStartSearch; set by the constructor and by initialize.
        /// </summary>
        public bool IsSearchable
        {
            get;
            set;
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Appends to fRootFolders instead of replacing it, and initViewModel appends to
        /// fViewModel, so a second call without resetStates in between adds the roots again.
        /// </summary>
        public void initialize(string startFolderPath, RepoFolder startFolder, FolderViewMemento memento, RepoDataItemList folderViewModel, bool isSearchable)
        {
            IsSearchable = isSearchable;

            if (folderViewModel != null)
            {
                fViewModel = folderViewModel;
            }
            else
            {
                initViewModel();
            }

            // With no start path, every repository becomes a root.
            if (string.IsNullOrEmpty(startFolderPath))
            {
                foreach (RepoFolder node in fViewModel)
                {
                    fRootFolders.Add(node);
                }
            }
            else
            {
                // A supplied start folder takes precedence, and the path is then not parsed.
                if (startFolder != null)
                {
                    fRootFolders.Add(startFolder);
                }
                else
                {
                    // search start folder in Repo Tree
                    string[] tokens = startFolderPath.Split(new char[] { '\\', '/' });
                    // Both separators are accepted and empty segments dropped, so "\Repo//Docs/"
                    // becomes ["Repo", "Docs"].
                    IList<string> tokenList = new List<string>();
                    foreach (string token in tokens)
                    {
                        if (!string.IsNullOrEmpty(token))
                        {
                            tokenList.Add(token);
                        }
                    }

                    RepoFolder selectedFolder = null;

                    // Each repository is tried in turn and the first one under which the path
                    // resolves supplies the start folder; expandToFolder expands folders as it
                    // walks, so a failed try can leave branches expanded.
                    foreach (RepoFolder node in fViewModel)
                    {
                        selectedFolder = expandToFolder(node, tokenList);
                        if (selectedFolder != null)
                        {
                            break;
                        }
                    }

                    // A path that resolves nowhere falls back to showing all repositories, as when
                    // no path is given.
                    if (selectedFolder == null)
                    {
                        if (fRootFolders == null)
                        {
                            fRootFolders = new RepoDataItemList();
                        }

                        foreach (RepoDataItem node in fViewModel)
                        {
                            fRootFolders.Add(node);
                        }
                    }
                    else
                    {
                        fRootFolders.Add(selectedFolder);
                    }
                }
            }

            initView(memento);
        }

        public bool canCreateFolder()
        {
            // Creation needs a selection, a folder that is not a Subsite, and the data provider's
            // permission for the selected id.
            return this.fSelectedFolder != null && this.fSelectedFolder.NodeType != RepositoryNodeType.Subsite && Module.Instance.DataProvider.canCreateFolder(this.fSelectedFolder.Id); 
        }

        /// <summary>
        /// Linear scan of the direct children with an exact, case-sensitive name match; the foreach
        /// casts each child to RepoFolder. Returns null when no child has the name.
        /// </summary>
        private RepoFolder getSubFolder(RepoFolder folder, string subFolderName)
        {
            RepoDataItemList children = folder.Children;

            foreach (RepoFolder child in children)
            {
                if (child.Name.Equals(subFolderName))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Shows the name dialog; on OK a child with the same name is selected instead of being
        /// created again, otherwise the provider creates the folder and it is inserted in sorted
        /// position. Exceptions are logged, and postWPFDialog always runs in finally to pair with
        /// preWPFDialog.
        /// </summary>
        public void createFolder()
        {
            NewFolderDialog newFolderDialog = new NewFolderDialog();
            try
            {
                UIService.Instance.preWPFDialog(newFolderDialog);
                bool? result = newFolderDialog.ShowDialog();
                if (result == true)
                {
                    using (UIService.Instance.XMWaitCursor)
                    {
                        // The parent is expanded before the duplicate lookup and collapsed again
                        // if the provider returns no node.
                        fSelectedFolder.IsExpanded = true;
                        string newFolderName = newFolderDialog.Result.NewFolderName;
                        RepoFolder existingRepoFolder = getSubFolder(fSelectedFolder, newFolderName);
                        if (existingRepoFolder != null)
                        {
                            existingRepoFolder.IsSelected = true;
                        }
                        else
                        {
                            RepositoryNode createdFolder = createFolder(fSelectedFolder, newFolderName);
                            if (createdFolder != null)
                            {
                                insertFolder(fSelectedFolder, createdFolder);
                                // Adds the new node to the provider's path-resolution cache under
                                // the parent's id, alongside the in-memory insert.
                                Module.Instance.DataProvider.insertPathResolutionCacheEntry(fSelectedFolder.Id, createdFolder);
                            }
                            else
                            {
                                fSelectedFolder.IsExpanded = false;
                            }
                        }

                        // Returns keyboard focus to the tree once the dialog work is done.
                        fFolderView.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Module.logException(ex);
            }
            finally
            {
                UIService.Instance.postWPFDialog();
            }
        }

        public bool OnCanRefresh()
        {
            // Refresh is offered only while repository caching is enabled.
            return Module.Instance.EnableRepoCache;
        }

        public void OnRefreshAll(bool invalidateMementos)
        {
            using (UIService.Instance.XMWaitCursor)
            {
                // Refreshes the tree widget's current SelectedItem; nothing happens if it is not a
                // RepoFolder.
                refreshAll(fFolderView.SelectedItem as RepoFolder, invalidateMementos);
            }
        }

        /// <summary>
        /// Clears the provider's path-resolution entries for the folder and each descendant,
        /// logging every name.
        /// </summary>
        private void invalidPathResolutionCache(RepoFolder repoFolder)
        {
            IList<RepoFolder> descendants = repoFolder.getSelfAndDescendantFolders();
            foreach (RepoFolder descendant in descendants)
            {
                Module.log("invalidPathResolutionCache: " + descendant.Name);
                Module.Instance.DataProvider.invalidPathResolutionCache(descendant.Id);
            }
        }

        // use this method when already within buzy cursor
        private void refreshAll(RepoFolder repoFolder, bool invalidateMementos)
        {
            // A null folder makes the whole refresh a no-op, including the master notifications.
            if (repoFolder != null)
            {
                // The cache entries are cleared before reset so that reloading the folder does not
                // resolve from stale entries.
                invalidPathResolutionCache(repoFolder);

                bool isExpanded = repoFolder.IsExpanded;
                bool isSelected = repoFolder.IsSelected;
                repoFolder.reset();
                // Setting IsExpanded to false and then back to the saved value makes the property
                // pass through a real change instead of being assigned the value it already holds.
                repoFolder.IsExpanded = false;
                repoFolder.IsExpanded = isExpanded;

                // Mementos are invalidated only on request; OnStartSearch passes false,
                // OnUndoCheckoutInFolder goes through the master with true.
                if (invalidateMementos)
                {
                    MementoProvider.Instance.invalidateAfterRefreshFolders();
                }
                // Same false/true toggle as for IsExpanded, so the selection is re-applied before
                // the master reloads its folder and file views.
                repoFolder.IsSelected = false;
                repoFolder.IsSelected = true;
                fMasterController.OnFolderViewSelectedItemChanged();
                fMasterController.OnFileItemsRefreshed();
            }
        }

        public bool OnCanRepairCacheViewOnlyFiles()
        {
            // Special folders need at least one listed file; any other folder qualifies when it is
            // selected, has a parent (so it is not a top-level repository) and is not a Subsite.
            RepoFolder repoFolder = fSelectedFolder;
            if (repoFolder != null && repoFolder.IsSpecialFolder)
            {
                return repoFolder.RepoFiles.Count > 0;
            }
            else
            {
                return fSelectedFolder != null && fSelectedFolder.Parent != null && fSelectedFolder.NodeType != RepositoryNodeType.Subsite;
            }
        }

        public void OnRepairCacheViewOnlyFiles()
        {
            // Runs ForceGetLatest on the selected folder inside a modal ProgressDialog; errors are
            // logged and the dialog teardown runs in finally.
            RepoFolderOperationParams repoParams = new RepoFolderOperationParams(fSelectedFolder);
            RepoFolderOperation getlastOper = new RepoFolderOperation(new RepoFolderOperationDelegate(ForceGetLatest), repoParams);

            ProgressDialog progressDialog = new ProgressDialog(getlastOper);
            progressDialog.Height = 80;
            progressDialog.InitStatus = "Refresh view-only files ...";

            try
            {
                UIService.Instance.preWPFDialog(progressDialog);
                progressDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Module.logException(ex);
            }
            finally
            {
                UIService.Instance.postWPFDialog();
            }
        }

        private void ForceGetLatest(RepoFolder repoFolder, IOperationMonitor monitor)
        {
            // refreshMode stays on for the whole operation and is cleared in finally, which also
            // covers the early return and any exception.
            Module.Instance.ConnectorCache.refreshMode = true;
            try
            {
                if (repoFolder.IsSpecialFolder)
                {
                    foreach (RepoDataItem repoDataItem in repoFolder.RepoFiles)
                    {
                        // Items that are not RepoFile, and files under the current user's own
                        // lock, are skipped; each remaining file is fetched again by id on its
                        // own.
                        if (repoDataItem is RepoFile && (repoDataItem as RepoFile).LockStatus != LockStatus.MY_LOCK)
                        {
                            if (monitor != null)
                            {
                                monitor.setStatus(String.Format("Refresh \"{0}\" ...", repoDataItem.Id));
                            }

                            Module.Instance.ConnectorCache.getFileByIdFromCache(repoDataItem.Id, false);
                        }
                    }
                    return;
                }

                // For ordinary folders the connector cache handles the whole folder, addressed by
                // ExternalId and reporting through the same monitor.
                Module.Instance.ConnectorCache.refreshLatestViewOnlyFilesInFolder(repoFolder.ExternalId, monitor);
            }
            finally
            {
                Module.Instance.ConnectorCache.refreshMode = false;
            }
        }

        // undo checkout in special folder
        public bool OnCanUndoCheckoutInFolder()
        {
            // A special folder qualifies only if a listed file is MY_LOCK or CMS_LOCK, stopping at
            // the first hit; other folders use the same rule as repair.
            RepoFolder repoFolder = fSelectedFolder;
            if (repoFolder != null && repoFolder.IsSpecialFolder)
            {
                bool result = false;
                foreach (RepoDataItem repoDataItem in repoFolder.RepoFiles)
                {
                    if (repoDataItem is RepoFile)
                    {
                        if ((repoDataItem as RepoFile).LockStatus == LockStatus.MY_LOCK || (repoDataItem as RepoFile).LockStatus == LockStatus.CMS_LOCK)
                        {
                            result = true;
                            break;
                        }
                     }
                }

                return result;
            }
            else
            {
                return fSelectedFolder != null && fSelectedFolder.Parent != null && fSelectedFolder.NodeType != RepositoryNodeType.Subsite;
            }
        }

        public void OnUndoCheckoutInFolder()
        {
            // The enable rule is checked again here, so a direct call on an unsuitable folder does
            // nothing.
            if (!OnCanUndoCheckoutInFolder())
            {
                return;
            }

            MessageBoxResult result = MessageBox.Show("All checked out files will be reverted to Checked In status.\nAll changes made to checked out files will be lost.\n\nAre you sure you want to undo checkout?",
                                          "DalveRo Author Enterprise", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                // Cleared before the run so that a report left over from an earlier call is never
                // shown for this one.
                versionOperationReport = null;
                RepoFolderOperationParams repoParams = new RepoFolderOperationParams(fSelectedFolder);
                RepoFolderOperation undoCheckoutOper = new RepoFolderOperation(new RepoFolderOperationDelegate(UndoCheckoutInFolderHelper), repoParams);
                ProgressDialog progressDialog = new ProgressDialog(undoCheckoutOper);
                progressDialog.Height = 80;
                progressDialog.InitStatus = "Undo Checkout files in folder ...";

                try
                {
                    UIService.Instance.preWPFDialog(progressDialog);
                    progressDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    Module.logException(ex);
                }
                finally
                {
                    UIService.Instance.postWPFDialog();
                }

                // success is the AND of all entries: an empty report counts as success, and a null
                // report shows nothing. The master refresh runs after every confirmed run,
                // whatever the outcome.
                bool success = true;
                if (versionOperationReport != null)
                {
                    foreach (VersionOperationReportEntry entry in versionOperationReport.Entries)
                    {
                        success = success && entry.Success;
                    }

                    if (!success)
                    {
                        VersionOperationReportDialog repot = new VersionOperationReportDialog(versionOperationReport, "", "");
                        repot.ShowDialog();
                    }
                }

                fMasterController.OnRefreshAll(true);
            }
        }

        /// <summary>
        /// Shared between OnUndoCheckoutInFolder and UndoCheckoutInFolderHelper: the helper writes
        /// it through an out parameter while the progress dialog runs, and the caller reads it once
        /// the dialog closes.
        /// </summary>
        VersionOperationReport versionOperationReport = null;
        /// <summary>
        /// Special folders undo checkout on their listed files directly. Other folders search
        /// recursively for files checked out by the current user, wrap each as a parentless
        /// RepoFile, undo them, and only if that succeeds ask the connector cache to undo checkout
        /// in the folder as well.
        /// </summary>
        private void UndoCheckoutInFolderHelper(RepoFolder repoFolder, IOperationMonitor monitor)
        {
            List<RepoFile> files = new List<RepoFile>();
            if (repoFolder.IsSpecialFolder)
            {
                for (int i = 0; i < repoFolder.RepoFiles.Count; i++)
                {
                    files.Add(repoFolder.RepoFiles[i] as RepoFile);
                }

                ControllerCommon.UndoCheckout(files, monitor, out versionOperationReport);
            }
            else
            {
                // search files by attribute check-out-me and then do Undo-Check-out
                BuiltinQuery QBE = new BuiltinQuery();
                QBE.StartFolder = repoFolder.Id;
                QBE.Recursive = true;
                QBE.CheckedOutByMe = true; // check-out in myself
                RepositoryNodeList repoFiles = Module.Instance.DataProvider.searchFiles(QBE);
                for (int i = 0; i < repoFiles.Count; i++)
                {
                    RepoFile repoFile = new RepoFile(repoFiles[i], null);
                    files.Add(repoFile);
                }

                bool success = ControllerCommon.UndoCheckout(files, monitor, out versionOperationReport);
                if (success )
                {
                    VersionOperationReport versionOperationReport2;
                    Module.Instance.ConnectorCache.doUndoCheckOutInFolder(repoFolder.ExternalId, monitor, out versionOperationReport2);
                    
                    #region Update XMReportEntries

                    // Entries from the connector step are appended to the first report, so the
                    // single report dialog covers both steps.
                    if (versionOperationReport != null)
                    {
                        foreach (VersionOperationReportEntry entry in versionOperationReport2.Entries)
                        {
                            versionOperationReport.AddEntry(entry);
                        }
                    }

                    #endregion Update XMReportEntries
                }
            }
        }

        public bool OnCanStartSearch(RepoFolder selectedFolder)
        {
            // selectedFolder must be non-null; besides IsSearchable, the provider must allow
            // creating the "#UNSAVED_SEARCH#" folder under it.
            return IsSearchable && selectedFolder.NodeType != RepositoryNodeType.Subsite && Module.Instance.DataProvider.canCreateFolder(selectedFolder.Id, "#UNSAVED_SEARCH#");
        }

        public void OnStartSearch(RepoFolder selectedFolder)
        {
            using (UIService.Instance.XMWaitCursor)
            {
                // The provider node's Data is handed to the dialog as a SearchInfo, so the dialog
                // edits the same object that is saved on OK.
                RepositoryNode newFolderNode = Module.Instance.DataProvider.createFolder(selectedFolder.Id, "#UNSAVED_SEARCH#");
                SearchDialog searchDialog = new SearchDialog(newFolderNode.Data as SearchInfo);
                try
                {
                    UIService.Instance.preWPFDialog(searchDialog);
                    bool? result = searchDialog.ShowDialog();
                    if (result == true)
                    {
                        Module.Instance.DataProvider.modifyFolder(newFolderNode.Id, "save", newFolderNode);
                        // The search result is looked up under the first root by the id
                        // "#CURRENT_SEARCH#", after expanding that root.
                        RepoDataItem repoRoot = RootFolders[0];
                        repoRoot.IsExpanded = true;
                        RepoDataItem repoResult = repoRoot.Children.findItemById("#CURRENT_SEARCH#");
                        if (repoResult == null)
                        {
                            // This return still runs the finally block, so postWPFDialog and
                            // Dispose happen either way.
                            return;
                        }
                        // The result folder is refreshed before it is expanded and selected, so
                        // its children and files come from the new search.
                        refreshAll(repoResult as RepoFolder, false);
                        repoResult.IsExpanded = true;
                        repoResult.IsSelected = true;
                        TreeViewItem treeNode = GetTreeNode(fFolderView, repoResult as RepoFolder);
                        if (treeNode != null)
                        {
                            treeNode.Focus();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Module.logException(ex);
                }
                finally
                {
                    UIService.Instance.postWPFDialog();
                    searchDialog.Dispose();
                }
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Depth-first walk of the visual tree below depObj, returning the first TreeViewItem whose
        /// DataContext is the same object as repoFolder, or null. Only items whose containers
        /// currently exist in the visual tree can be found.
        /// </summary>
        private TreeViewItem GetTreeNode(DependencyObject depObj, RepoFolder repoFolder)
        {
            int count = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                TreeViewItem treeViewItem = child as TreeViewItem;
                if (treeViewItem != null && treeViewItem.DataContext == repoFolder)
                {
                    return treeViewItem;
                }
                TreeViewItem result = GetTreeNode(child, repoFolder);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Phase one skips leading tokens until one equals this folder's name; phase two descends
        /// one child per remaining token. Example: ["x", "Repo", "Docs"] against "Repo" matches at
        /// index 1, expands Repo and returns its child "Docs". ["Repo"] returns the folder itself,
        /// an empty list returns null.
        /// </summary>
        private RepoFolder expandToFolder(RepoFolder repoFolder, IList<string> tokens)
        {
            if (tokens.Count == 0)
            {
                return null;
            }

            /*
             * 1) Search start folder in repository tree
             */

            RepoFolder found = null;
            RepoFolder result = null;

            int i = 0;
            for (; i < tokens.Count; i++)
            {
                string name = tokens[i];
                if (!string.IsNullOrEmpty(name) && repoFolder.Name.Equals(name))
                {
                    found = repoFolder;
                    result = repoFolder;
                    break;
                }
            }

            // This folder's name is not in the path at all, so the caller tries the next
            // repository.
            if (found == null)
            {
                return null;
            }

            /*
             * 2) Expand branch in repository tree
             */

            i++;

            for (; i < tokens.Count; i++)
            {
                string name = tokens[i];
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // Each folder on the path is expanded before its children are searched, leaving
                // every ancestor of the result expanded.
                found.IsExpanded = true;

                bool matchName = false;
                if (found.Children != null)
                {
                    foreach (RepoDataItem child in found.Children)
                    {
                        if (child.Name.Equals(name))
                        {
                            found = child as RepoFolder;
                            result = found;
                            matchName = true;
                            if (i == tokens.Count - 1)
                            {
                                return result;
                            }
                            else 
                            {
                                break;
                            }
                        }
                    }
                }

                // A missing segment fails the whole lookup with null, even if earlier segments
                // matched.
                if (!matchName)
                {
                    return null;
                }
            }

            return result;
        }

        private void folderView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void folderview_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            // Handled stops the event from bubbling further; a selected item that is not a
            // RepoFolder caches null.
            e.Handled = true;
            fSelectedFolder = fFolderView.SelectedItem as RepoFolder;
            fMasterController.OnFolderViewSelectedItemChanged();
        }

        private void registerEventHandlers()
        {
            fFolderView.Loaded += new RoutedEventHandler(folderView_Loaded);
            fFolderView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(folderview_SelectedItemChanged);
        }

        public void unregisterEventHandlers()
        {
            // Removing with new delegate instances works because delegates compare equal when
            // target and method match.
            fFolderView.Loaded -= new RoutedEventHandler(folderView_Loaded);
            fFolderView.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(folderview_SelectedItemChanged);
        }

        private void initViewModel()
        {
            // Repositories are sorted by name and wrapped as parentless RepoFolders appended to
            // the model.
            RepositoryNodeList repositoryList = Module.Instance.DataProvider.getRepositoryList();
            repositoryList.sortByName();
            for (int i = 0; i < repositoryList.Count; i++)
            {
                fViewModel.Add(new RepoFolder(repositoryList[i], null));
            }
        }

        private void initView(FolderViewMemento memento)
        {
            // A memento takes precedence; otherwise a single root is expanded and the first root
            // selected, and with no roots nothing is selected.
            if (!setMemento(memento))
            {
                if (fRootFolders.Count == 1)
                {
                    fRootFolders[0].IsExpanded = true;
                }

                if (fRootFolders.Count > 0)
                {
                    fRootFolders[0].IsSelected = true;
                }
            }
        }

        private RepositoryNode createFolder(RepoFolder parentFolder, string newFolderName)
        {
            return Module.Instance.DataProvider.createFolder(parentFolder.Id, newFolderName);
        }

        /// <summary>
        /// Inserts before the first child whose name compares greater (culture-sensitive
        /// CompareTo), or at the end when none does. Example: [A, C] plus B gives index 1 and [A,
        /// B, C].
        /// </summary>
        private void insertFolder(RepoFolder parentFolder, RepositoryNode newFolder)
        {
            int idx = 0;
            RepoDataItemList children = parentFolder.Children;
            for (; idx < children.Count; idx++)
            {
                RepoDataItem child = children[idx];

                if (child.Name.CompareTo(newFolder.Name) > 0)
                {
                    break;
                }
            }

            children.Insert(idx, new RepoFolder(newFolder, parentFolder));
        }

        /// <summary>
        /// Stores one list of expanded leaf folders per root plus the selected folder, as the
        /// folder objects themselves rather than paths, so restoring acts on those same objects.
        /// </summary>
        public FolderViewMemento createMemento()
        {
            FolderViewMemento memento = new FolderViewMemento();
            foreach (RepoDataItem repoFolder in fRootFolders)
            {
                memento.ExpandedLeafFolders.Add((repoFolder as RepoFolder).getAllExpandedLeafFolders());
            }

            memento.SelectedFolder = SelectedFolder;

            return memento;
        }

        private bool setMemento(FolderViewMemento memento)
        {
            // Returning false tells initView to apply the default expansion and selection.
            if (memento == null)
            {
                return false;
            }
            else
            {
                foreach (IList<RepoFolder> nl in memento.ExpandedLeafFolders)
                {
                    foreach (RepoFolder node in nl)
                    {
                        node.IsExpanded = true;
                    }
                }

                if (memento.SelectedFolder != null)
                {
                    // Without the repository cache, the selected folder's file list is reset so
                    // that reselecting it loads files again.
                    if (!Module.Instance.EnableRepoCache)
                    {
                        memento.SelectedFolder.resetRepoFiles();
                    }

                    memento.SelectedFolder.IsSelected = false;
                    memento.SelectedFolder.IsSelected = true;
                }

                // Returns true for any non-null memento, even an empty one, which suppresses the
                // defaults.
                return true;
            }
        }

        #endregion Private methods

        #region IDisposable implementation

        /// <summary>
        /// Leaves fFolderView, fMasterController and fRootFolders null, so no member that uses them
        /// may be called afterwards.
        /// </summary>
        public void Dispose()
        {
            unregisterEventHandlers();

            fFolderView.DataContext = null;

            fFolderView = null;
            fMasterController = null;

            fRootFolders.Clear();
            fRootFolders = null;
        }

        #endregion IDisposable implementation

        #region Protected & Public methods for saving/restoring current state

        public void reinitStates()
        {
            // Binds the tree to this controller, so the tree's bindings resolve against its
            // properties.
            fFolderView.DataContext = this;
        }

        public void resetStates()
        {
            // Unbinds first, then drops the selection and replaces both lists with empty ones;
            // initialize expects that state before it runs again.
            fFolderView.DataContext = null;

            fSelectedFolder = null;

            fViewModel = new RepoDataItemList();
            fRootFolders = new RepoDataItemList();
        }

        #endregion Protected & Public methods for saving/restoring current state

        #region Attributes

        private TreeView fFolderView = null;
        private RepoViewController fMasterController = null;

        private RepoFolder fSelectedFolder = null;
        /// <summary>
        /// Starts empty; initViewModel appends to it unless initialize receives a model to reuse.
        /// </summary>
        private RepoDataItemList fViewModel = new RepoDataItemList();

        private RepoDataItemList fRootFolders = new RepoDataItemList();

        #endregion Attributes
    }
}
