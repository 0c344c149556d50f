/*
 * Coordinates a RepoView with its folder, file and command sub-controllers. The constructor builds
 * them and binds the folder and file views to their controllers. The public members mostly forward
 * commands and queries to those sub-controllers. Selection changes and data-provider events are
 * turned into routed events raised on the view. The expected sequence is construct, then
 * initialize, which subscribes to events, then Dispose, which unsubscribes and tears everything
 * down. reinitStates and resetStates attach and detach the view's DataContext in between.
 */
using System;
using System.Linq;
using DalveRo.UI.Commons;
using System.Windows;
using System.Windows.Forms;
namespace DalveRo.UI.Controls
{
    sealed class RepoViewController : IDisposable
    {
        /// <summary>
        /// Raised only when a non-null folder becomes selected and no login failure has been
        /// recorded.
        /// </summary>
        internal event EventHandler<FolderSelectedEventArgs> FolderSelected;
        /// <summary>
        /// repoView must be non-null. Each sub-controller gets this controller so it can call back
        /// into the On… methods. The command controller is created after both DataContexts are set.
        /// </summary>
        public RepoViewController(RepoView repoView)
        {
            fRepoView = repoView;
            fFolderViewController = new FolderViewController(fRepoView.FolderView, this);
            fFileViewController = new FileViewController(fRepoView.FileView, this);

            fRepoView.FolderView.DataContext = fFolderViewController;
            fRepoView.FileView.DataContext = fFileViewController;
            fCmdViewController = new CmdViewController(fRepoView, this);
        }

        /// <summary>
        /// The latch is created with true and is checked together with UseLatch whenever the file
        /// selection changes.
        /// </summary>
        public Latch Latch
        {
            get
            {
                return fLatch;
            }
        }

        public bool UseLatch
        {
            get
            {
                return fUseLatch;
            }
            set
            {
                fUseLatch = value;
            }
        }

        /// <summary>
        /// Write-only. The filter is passed to the file controller, and after Dispose it is ignored
        /// because that controller reference is then null.
        /// </summary>
        public Predicate<Object> FileFilter
        {
            set
            {
                if (fFileViewController != null)
                {
                    fFileViewController.FileFilter = value;
                }
            }
        }

        public string SelectedFolderPath
        {
            get
            {
                return fFolderViewController.SelectedFolderPath;
            }
        }

        /// <summary>
        /// Joins the folder path and file name with "/": folder "/docs" and file "a.xml" give
        /// "/docs/a.xml". Returns an empty string if there is no folder path or no selected file.
        /// </summary>
        public string SelectedFilePath
        {
            get
            {
                String folderPath = SelectedFolderPath;
                RepoFile selectedFile = fFileViewController.SelectedFile;

                if (!String.IsNullOrEmpty(folderPath) && selectedFile != null)
                {
                    return folderPath + "/" + selectedFile.Name;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Returns null when there are no root folders, or when the first root item is not a
        /// RepoFolder.
        /// </summary>
        public RepoFolder RootFolder
        {
            get
            {
                RepoDataItemList folders = fFolderViewController.RootFolders;
                if (folders.Count <= 0)
                {
                    return null;
                }
                return folders[0] as RepoFolder;
            }
        }

        public bool IsSearchable {  get; set; }
        
        /// <summary>
        /// Subscribes handlers on each call, so it should run once per controller;
        /// unregisterEventHandlers removes one subscription. A null memento passes a null folder
        /// memento through.
        /// </summary>
        public void initialize(string startFolderPath, RepoFolder startFolder, RepoViewMemento memento, RepoDataItemList folderViewModel,  bool isSearchable)
        {            
            registerEventHandlers();
            IsSearchable = isSearchable;
            FolderViewMemento folderViewMemento = memento == null ? null : memento.FolderViewMemento;
            fFolderViewController.initialize(startFolderPath, startFolder, folderViewMemento, folderViewModel, isSearchable);
        }

        public RepoDataItemList FolderViewModel
        {
            get
            {
                return fFolderViewController.FolderViewModel;
            }
        }

        /// <summary>
        /// Only the folder view's state is captured; the file view keeps no memento.
        /// </summary>
        public RepoViewMemento createMemento()
        {
            RepoViewMemento memento = new RepoViewMemento();
            memento.FolderViewMemento = fFolderViewController.createMemento();

            return memento;
        }
        #region FolderViewController
        /// <summary>
        /// After a login failure, selection changes are ignored entirely.
        /// </summary>
        public void OnFolderViewSelectedItemChanged()
        {            
            if (fLoginFailed)
            {
                return;
            }
            RepoFolder selectedFolder = fFolderViewController.SelectedFolder;
            fRepoView.SelectedFolderItem = selectedFolder;

            if (selectedFolder != null)
            {
                // Clears the file selection of the previous folder before listeners hear about the
                // new folder.
                fRepoView.ClearValue(RepoView.SelectedFileItemProperty);
                if (FolderSelected != null)
                {
                    FolderSelected(this, new FolderSelectedEventArgs(selectedFolder));
                }
            }

            // The file list and the changed event are updated even when the new selection is null.
            fRepoView.CurrentFileList = fFileViewController.RepoFiles;
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.SelectedFolderItemChangedEvent));

        }

        public Boolean OnCanCreateFolder()
        {
            return fFolderViewController.canCreateFolder();
        }

        public void OnCreateFolder()
        {
            fFolderViewController.createFolder();
        }

        public bool OnCanRefresh()
        {
            return fFolderViewController.OnCanRefresh();
        }

        public void OnRefreshAll(Boolean invalidateMementos)
        {
            fFolderViewController.OnRefreshAll(invalidateMementos);
        }

        public void OnFileItemsRefreshed()
        {
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.FileItemsRefreshedEvent));
        }

        public Boolean OnCanRepairCacheViewOnlyFiles()
        {
            return fFolderViewController.OnCanRepairCacheViewOnlyFiles();
        }

        public void OnRepairCacheViewOnlyFiles()
        {
            fFolderViewController.OnRepairCacheViewOnlyFiles();
        }

        public Boolean OnCanUndoCheckoutInFolder()
        {
            return fFolderViewController.OnCanUndoCheckoutInFolder();
        }

        public void OnUndoCheckoutInFolder()
        {
            fFolderViewController.OnUndoCheckoutInFolder();
        }

        public Boolean OnCanStartSearch(RepoFolder selectedFolder)
        {
            return fFolderViewController.OnCanStartSearch(selectedFolder);
        }

        public void OnStartSearch(RepoFolder selectedFolder)
        {
            fFolderViewController.OnStartSearch(selectedFolder);
        }

        public void OnSearchStarted()
        {
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.SearchStartedEvent));
        }

        #endregion

        #region  FileViewController

        public Boolean OnCanCheckInFiles()
        {
            return fFileViewController.OnCanCheckInFiles();
        }

        public void OnCheckInFiles()
        {

            fFileViewController.OnCheckInFiles();
        }

        public Boolean OnCanUndoCheckoutFiles()
        {
            return fFileViewController.OnCanUndoCheckoutFiles();
        }

        public void OnUndoCheckoutFiles()
        {
            fFileViewController.OnUndoCheckoutFiles();
        }

        /// <summary>
        /// Checks only the files already loaded in the file controller's current list.
        /// </summary>
        public Boolean isFileNameInRepoFileList(String filename)
        {
            return fFileViewController.RepoFiles.containsFileName(filename);
        }

        /// <summary>
        /// While the latch is latched and UseLatch is on, the view's file selection is cleared
        /// instead of copied. The changed event is raised either way.
        /// </summary>
        public void OnFileViewSelectedItemChanged()
        {
            if (fLatch.isLatched() && fUseLatch)
            {
                fRepoView.ClearValue(RepoView.SelectedFileItemProperty);
            }
            else
            {
                fRepoView.SelectedFileItem = fFileViewController.SelectedFile;
            }
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.SelectedFileItemChangedEvent));
        }

        /// <summary>
        /// A double-click copies the selection without checking the latch.
        /// </summary>
        public void OnDoubleClickFileItem()
        {
            fRepoView.SelectedFileItem = fFileViewController.SelectedFile;
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.DoubleClickFileItemEvent));
        }

        public void updateFileViewSelection(RepoFile repoFile)
        {
            fFileViewController.updateFileViewSelection(repoFile);
        }

        #endregion

        /// <summary>
        /// Nothing here clears this flag, so folder selection handling stays off for the rest of
        /// this controller's life, even across resetStates.
        /// </summary>
        private void OnLoginFailed(object sender, EventArgs e)
        {
            fLoginFailed = true;
            fRepoView.RaiseEvent(new RoutedEventArgs(RepoView.LoadingFailedEvent));
        }

        private void repoView_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region handler registration

        private void registerEventHandlers()
        {
            fRepoView.Loaded += new RoutedEventHandler(repoView_Loaded);
            Module.Instance.DataProvider.LoginFailed += new EventHandler(OnLoginFailed);
        }

        /// <summary>
        /// Removing a new delegate instance works because delegate equality compares the target and
        /// the method.
        /// </summary>
        internal void unregisterEventHandlers()
        {
            fFolderViewController.unregisterEventHandlers();
            fFileViewController.unregisterEventHandlers();

            fRepoView.Loaded -= new RoutedEventHandler(repoView_Loaded);
            Module.Instance.DataProvider.LoginFailed -= new EventHandler(OnLoginFailed);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Handlers are removed before the sub-controllers are disposed. Afterwards every
        /// sub-controller and view reference is null, so members that use them must not be called.
        /// </summary>
        public void Dispose()
        {
            unregisterEventHandlers();
            fFolderViewController.Dispose();
            fFileViewController.Dispose();
            fCmdViewController.Dispose();

            fFolderViewController = null;
            fFileViewController = null;
            fCmdViewController = null;

            fRepoView = null;
        }

        #endregion

        /// <summary>
        /// The view's DataContext is set before the sub-controllers restore their own state.
        /// </summary>
        public void reinitStates()
        {

            fRepoView.DataContext = this;
            fFolderViewController.reinitStates();
            fFileViewController.reinitStates();
        }

        /// <summary>
        /// The reverse of reinitStates: the sub-controllers reset first, then the view is detached
        /// from this controller.
        /// </summary>
        public void resetStates()
        {

            fFolderViewController.resetStates();
            fFileViewController.resetStates();
            fRepoView.DataContext = null;
        }

        bool fLoginFailed = false;
        Latch fLatch = new Latch(true);
        bool fUseLatch = true;

        RepoView fRepoView;
        FolderViewController fFolderViewController;
        FileViewController fFileViewController;
        CmdViewController fCmdViewController;
    }
}
