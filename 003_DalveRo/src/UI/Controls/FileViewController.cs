/*
 * Drives a file list view for a master RepoViewController. When the master raises FolderSelected,
 * it loads that folder's files into fRepoFiles, rebinds the view's DataContext to itself and
 * reapplies the current filter. Selection and mouse events update fSelectedFile and notify the
 * master, and typed letters move the selection. Check-in and undo checkout act on the current
 * selection and then ask the master to refresh. Dispose detaches the handlers and drops the
 * references, so the instance is unusable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using DalveRo.Operations;

using DalveRo.UI.Commons;
using DalveRo.UI.Dialogs;

using System.ComponentModel;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// Controller of RepoFilesView. 
    /// Handles UI logic for RepoViewController.
    /// </summary>
    internal sealed class FileViewController: IDisposable
    {
        // File view
        private XMListView fFileView;

        // Their master controller
        private RepoViewController fMasterController;

        // Select Folder Item
        private RepoFolder fSelectedFolder;

        // The associated RepoFile data variable
        private RepoDataItemList fRepoFiles = new RepoDataItemList();

        // Selected File Item
        private RepoFile fSelectedFile;

        // Currently applied file filter
        private Predicate<object> fFileFilter = RepoFileType.AllFileType.Filter;

        // Storing report for failed files
        private VersionOperationReport versionOperationReport = null;

        /// <summary>
        /// FilesViewController constructor. Currently the widget supports files
        /// in repository.
        /// </summary>
        public FileViewController(XMListView view, RepoViewController masterController)
        {
            // init must come first, because registerEventHandlers attaches to the view and the
            // master stored there. populateFiles does nothing yet, because no folder has been
            // selected.
            init(view, masterController);
            registerEventHandlers();
            populateFiles();
        }

        #region Public Properties

        /// <summary>
        /// Current file list
        /// </summary>
        public RepoDataItemList RepoFiles
        {
            get { return fRepoFiles; }
        }

        public RepoFile SelectedFile
        {
            get { return fSelectedFile; }
        }

        public Predicate<object> FileFilter
        {
            set
            {
                // Reapplies the filter only on an actual change and only while a view exists.
                if (fFileFilter != value)
                {
                    this.fFileFilter = value;

                    if (fFileView != null)
                    {
                        applyFilter();
                    }
                }
            }
        }
        #endregion Public Properties

        #region Actions

        /// <summary>
        /// Check if the selected files can be undo checkout
        /// </summary>
        /// <returns>true if selections are made and all selected items are first checked out by user</returns>
        public bool OnCanUndoCheckoutFiles()
        {
            // Also returns false with no view or an empty selection. Each selected item is cast to
            // RepoFile, so any other item type throws InvalidCastException.
            if (fFileView == null || fFileView.SelectedItems == null || fFileView.SelectedItems.Count <= 0)
            {
                return false;
            }
            foreach (RepoFile repoFile in fFileView.SelectedItems)
            {
                // Any one of the three lock states allows undo for that item. A single item
                // outside them makes the whole answer false.
                if ((repoFile.LockStatus != LockStatus.MY_LOCK)
                    && (repoFile.LockStatus != LockStatus.CMS_LOCK)
                    && (repoFile.LockStatus != LockStatus.LOCAL_LOCK))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Actual undo checkout operation, done after prompting dialogs.
        /// </summary>
        public void OnUndoCheckoutFiles()
        {
            if (!OnCanUndoCheckoutFiles())
            {
                return;
            }
            MessageBoxResult prompt = MessageBox.Show("The selected checked out file(s) will be reverted to Checked In status.\nAll changes made to checked out files will be lost.\n\nAre you sure you want to undo checkout?", "DalveRo Author Enterprise", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (prompt == MessageBoxResult.Yes)
            {
                List<RepoFile> fFiles = new List<RepoFile>();
                for (int i = 0; i < fFileView.SelectedItems.Count; i++)
                {
                    // Copies the selection into a list before the operation starts, so the
                    // operation works on a fixed set.
                    fFiles.Add(fFileView.SelectedItems[i] as RepoFile);
                }

                // Cleared so that a report left from an earlier run cannot be shown for this one.
                // UndoCheckoutFilesHelper fills it through its out parameter while the progress
                // dialog runs.
                versionOperationReport = null;
                RepoFileListOperationParams param = new RepoFileListOperationParams(fFiles);
                RepoFileListOperation ro = new RepoFileListOperation(this.UndoCheckoutFilesHelper,
                        param);
                ProgressDialog dialog = new ProgressDialog(ro);
                dialog.Height = 80;
                dialog.InitStatus = "Undo Checkout files ...";

                try
                {
                    UIService.Instance.preWPFDialog(dialog);

                    dialog.ShowDialog();
                }
                catch (Exception e)
                {
                    Module.logException(e);
                }
                finally
                {
                    // Runs in finally so that it pairs with preWPFDialog even when ShowDialog
                    // throws.
                    UIService.Instance.postWPFDialog();
                }

                // Show report if any failed
                bool hasfailures = true;
                if (versionOperationReport != null)
                {
                    foreach (VersionOperationReportEntry report in versionOperationReport.Entries)
                    {
                        // hasfailures stays true only while every entry has Success set. The
                        // report dialog therefore opens when at least one entry failed.
                        hasfailures = hasfailures && report.Success;
                    }
                    if (!hasfailures)
                    {
                        VersionOperationReportDialog versionOperationReportDialog = new VersionOperationReportDialog(versionOperationReport, "", "");
                        versionOperationReportDialog.ShowDialog();
                    }
                }
            }
            // The refresh runs whether the prompt was answered Yes or No.
            fMasterController.OnRefreshAll(true);
        }

        /// <summary>
        /// This is the thread method to undo file checkout.
        /// </summary>
        private void UndoCheckoutFilesHelper(List<RepoFile> repoFiles, IOperationMonitor monitor)
        {
            ControllerCommon.UndoCheckout(repoFiles, monitor, out versionOperationReport);
        }

        /// <summary>
        /// Check if the selected files can be checked in
        /// </summary>
        /// <returns>true if selections are made and all selected items are checked out by user</returns>
        public bool OnCanCheckInFiles()
        {
            if (fFileView == null || fFileView.SelectedItems == null || fFileView.SelectedItems.Count <= 0)
            {
                return false;
            }
            foreach (RepoFile repoFile in fFileView.SelectedItems)
            {
                if (repoFile.LockStatus != LockStatus.MY_LOCK)
                {
                    return false;
                }
            }
            return true;  // all selected items are checked out by this user
        }

        /// <summary>
        /// Check in the selected file(s).
        /// </summary>
        public void OnCheckInFiles()
        {
            if (!OnCanCheckInFiles())
            {
                return;
            }

            MessageBoxResult prompt = MessageBox.Show("Are you sure you want to check in?", "DalveRo Author Enterprise", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
            if (prompt == MessageBoxResult.Yes)
            {
                // The connector is read from the calling thread's "Connector" data slot, so that
                // slot must already hold an IAdapter on the UI thread. If it is empty, the cast
                // gives null and the first check-in throws.
                LocalDataStoreSlot slot = Thread.GetNamedDataSlot("Connector");
                IAdapter connector = (IAdapter)Thread.GetData(slot);
                foreach (RepoFile repoFile in fFileView.SelectedItems)
                {
                    // Checks the lock status again for each file and checks each one in with its
                    // own call.
                    if (repoFile.LockStatus == LockStatus.MY_LOCK)
                    {
                        connector.doCheckIn(repoFile.Id, false);
                    }
                }
                // refresh
                fMasterController.OnRefreshAll(true);
            }
        }

        #endregion Actions

        #region Event handlers

        #region fMasterController event handlers

        void masterController_FolderSelected(object sender, FolderSelectedEventArgs e)
        {
            // refresh view - reload items of a folder
            using (UIService.Instance.XMWaitCursor)
            {
                // Order matters: the files are loaded first, then the data is rebound, and then
                // the filter is set on the new items source.
                fSelectedFolder = e.SelectedFolder;
                Module.log("masterController_FolderSelected: " + fSelectedFolder.Name);
                populateFiles();
                populateFileView();
                applyFilter();
            }
        }
        #endregion fMasterController event handlers

        #region fFileView event handlers

        void fileView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void fileview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the routed event handled so that it does not bubble to enclosing selectors.
            e.Handled = true;

            // A single file is tracked only for a one-item selection. Multiple or empty selections
            // set fSelectedFile to null.
            if (fFileView.SelectedItems.Count == 1)
            {
                fSelectedFile = fFileView.SelectedItem as RepoFile;
            }
            else
            {
                fSelectedFile = null;
            }
            fMasterController.OnFileViewSelectedItemChanged();
        }

        void fileView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only when nothing is selected. Then whichever row is under the pointer, for any
            // mouse button, becomes the selection before the master is notified.
            if (fFileView.SelectedIndex == -1)
            {
                // select the item being right-clicked, so the context menu
                // works correctly on which item is to be affected
                DependencyObject dpo = getListViewItem(e);
                if (dpo != null)
                {
                    fFileView.SelectedItem = fFileView.ItemContainerGenerator.ItemFromContainer(dpo);

                    fSelectedFile = fFileView.SelectedItem as RepoFile;
                    fMasterController.OnFileViewSelectedItemChanged();
                }
            }
        }

        void fileview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // Ignores double-clicks that do not land on a row, such as on headers or empty space.
            DependencyObject dpo = getListViewItem(e);
            if (dpo != null)
            {
                fSelectedFile = fFileView.SelectedItem as RepoFile;
                if (fSelectedFile != null)
                {
                    fMasterController.OnDoubleClickFileItem();
                }
            }
        }

        void fileView_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Only single-character input is searched. Marking x handled keeps the list from
                // processing that key.
                if (e.Text.Length == 1)
                {
                    // Don't allow 'x' key input.
                    if (e.Text.Equals("x", StringComparison.OrdinalIgnoreCase))
                    {
                        e.Handled = true;
                    }

                    // Start searching from current selected
                    RepoDataItem fileItem = fFileView.SelectedItem as RepoDataItem;
                    // The search starts after the current selection and is given the current
                    // filter. Setting SelectedItem raises SelectionChanged, which updates
                    // fSelectedFile.
                    RepoDataItem nextItemFound = fRepoFiles.findNextItemStartsWith(
                        fileItem, e.Text, fFileFilter);
                    if (nextItemFound != null)
                    {
                        // Select item
                        fFileView.SelectedItem = nextItemFound;

                        // Scroll into view
                        fFileView.ScrollIntoView(fFileView.SelectedItem);

                        // hack: The searching cause the listbox to loose focus
                        // This is a work around to get the focus back.
                        fFileView.Focus();
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not rethrown, so typing cannot break the UI event
                // chain.
                Module.logException(exc);
            }
        }

        void fileView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // update scroll bar position
            fFileView.refreshScrollBar();
        }
        #endregion fFileView event handlers

        #endregion Event handlers

        public void updateFileViewSelection(RepoFile repoFile)
        {
            // Passing null clears the selection and skips scrolling.
            fFileView.SelectedItem = repoFile;
            if (repoFile != null)
            {
                fFileView.ScrollIntoView(repoFile);
            }
        }

        #region Private Helper Methods

        private void init(XMListView view, RepoViewController masterController)
        {
            fFileView = view;
            fMasterController = masterController;

            showHideLockStatusColumn();
            addSortBindings();
        }

        private void showHideLockStatusColumn()
        {
            // Hides the lock column by setting its width to zero. This requires the view to be a
            // GridView with at least one column.
            if (!Module.Instance.DisplayLockStatus)
            {
                GridView gridView = fFileView.View as GridView;
                gridView.Columns[0].Width = 0;
            }
        }

        /// <summary>
        /// Sets databinding marker (property path) on column headers for for sorting.
        /// Note: Column order is crucial to sorting.
        /// </summary>
        /// <example>
        /// "first" to sort the 1st column and vice versa "last" to sort the last.
        /// </example>
        // Derived from http://www.codeproject.com/Articles/31005/Sortable-WPF-ListView
        private void addSortBindings()
        {
            GridView gridView = fFileView.View as GridView;
            // Requires at least four columns. The sort keys are bound by column index, not by
            // header.
            ListViewSorter.SetSortBindingMember(gridView.Columns[0],
                new System.Windows.Data.Binding("colLock"));
            ListViewSorter.SetSortBindingMember(gridView.Columns[1],
                new System.Windows.Data.Binding("colName"));
            ListViewSorter.SetSortBindingMember(gridView.Columns[2],
                new System.Windows.Data.Binding("colModified"));
            ListViewSorter.SetSortBindingMember(gridView.Columns[3],
                new System.Windows.Data.Binding("colCreated"));

            ListViewSorter.SetCustomSorter(fFileView, new RepoFileSorter());
        }

        private void registerEventHandlers()
        {
            // fFileView
            fFileView.Loaded += fileView_Loaded;
            // Every handler added here has a matching removal in unregisterEventHandlers, and the
            // two lists must stay in step.
            fFileView.SelectionChanged += fileview_SelectionChanged;
            fFileView.PreviewMouseDown += fileView_PreviewMouseDown;
            fFileView.MouseDoubleClick += fileview_MouseDoubleClick;
            fFileView.PreviewTextInput += fileView_PreviewTextInput;
            fFileView.DataContextChanged += fileView_DataContextChanged;

            // The master's event holds a reference to this controller, so it stays reachable until
            // the handler is removed.
            fMasterController.FolderSelected += new EventHandler<FolderSelectedEventArgs>(masterController_FolderSelected);

        }

        public void unregisterEventHandlers()
        {
            // fFileView
            fFileView.Loaded -= new RoutedEventHandler(fileView_Loaded);
            fFileView.SelectionChanged -= new SelectionChangedEventHandler(fileview_SelectionChanged);
            fFileView.PreviewMouseDown -= fileView_PreviewMouseDown;
            fFileView.MouseDoubleClick -= fileview_MouseDoubleClick;
            fFileView.PreviewTextInput -= fileView_PreviewTextInput;
            fFileView.DataContextChanged -= fileView_DataContextChanged;

            // Removing a new delegate for the same method and target detaches the earlier one.
            fMasterController.FolderSelected -= new EventHandler<FolderSelectedEventArgs>(masterController_FolderSelected);
        }

        /// <summary>
        /// Gets the contents of the selected folder and populates the file list
        /// </summary>
        private void populateFiles()
        {
            // With no folder selected, fRepoFiles is left as it is.
            if (fSelectedFolder != null)
            {
                if (!Module.Instance.DataProvider.canReadFolder(fSelectedFolder.Id))
                {
                    // An unreadable folder and a failed load both leave an empty list, not null.
                    // Only the failure is reported through doError.
                    fRepoFiles = new RepoDataItemList();
                    return;
                }

                using (UIService.Instance.XMWaitCursor)
                {
                    try
                    {
                        // load repo files
                        fSelectedFolder.loadRepoFiles();
                        fRepoFiles = fSelectedFolder.RepoFiles;
                    }
                    catch (Exception ex)
                    {
                        fRepoFiles = new RepoDataItemList();
                        ConnectorService.Instance.doError(ex.Message, "populateFiles");
                    }
                }
            }
        }

        /// <summary>
        /// Populates the file view with files for the currently selected folder
        /// </summary>
        private void populateFileView()
        {
            try
            {
                // Clearing DataContext first forces the bindings to refresh, because setting it
                // again to the same object alone would not raise a change.
                fFileView.DataContext = null;
                fSelectedFile = null;

                if (fMasterController.UseLatch)
                {
                    fMasterController.Latch.set();
                }

                // now populate fFileView with fRepoFiles content
                fFileView.DataContext = this;

                // With an empty list, the master is told directly that the selection changed.
                if ((fRepoFiles == null) || (fRepoFiles.Count == 0))
                {
                    fMasterController.OnFileViewSelectedItemChanged();
                }

                if (fMasterController.UseLatch)
                {
                    fFileView.SelectedIndex = -1;
                }
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
        }

        // See http://msdn.microsoft.com/en-us/library/ms743394%28v=VS.85%29.aspx
        private void applyFilter()
        {
            // Does nothing until the view has an items source. The filter is set on that
            // collection's default view, so a new collection needs it set again.
            if (fFileView.ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(fFileView.ItemsSource);
                view.Filter = this.fFileFilter;
            }
        }

        private DependencyObject getListViewItem(RoutedEventArgs e)
        {
            DependencyObject dpo = e.OriginalSource as DependencyObject;
            // Walks up the visual tree from the element that was hit. It returns null when no
            // ListViewItem contains that element.
            while ((dpo != null) && !(dpo is System.Windows.Controls.ListViewItem))
            {
                dpo = VisualTreeHelper.GetParent(dpo);
            }
            return dpo;
        }
        #endregion Private Helper Methods

        #region IDisposable Members

        public void Dispose()
        {
            // Call this only once: after it, fFileView is null and any further use throws.
            unregisterEventHandlers();
            fFileView.DataContext = null;
            fFileView = null;
            fMasterController = null;
            fRepoFiles = null;
        }

        #endregion

        #region Serialization
        public void reinitStates()
        {
            // Sets the filter field to null without calling applyFilter, so the view keeps
            // whatever filter it already had.
            fFileFilter = null;
            fFileView.DataContext = this;
        }

        public void resetStates()
        {
            // Drops the binding, the folder and the selection, and leaves an empty file list.
            fFileView.DataContext = null;
            fSelectedFolder = null;
            fSelectedFile = null;
            fRepoFiles = new RepoDataItemList();
        }
        #endregion Serialization
    }
}
