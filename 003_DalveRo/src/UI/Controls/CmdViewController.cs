/*
 * Binds the repository view's menu items and new-folder control to routed commands, and routes
 * each command's can-execute and execute queries to a master RepoViewController. The constructor
 * stores the controller and the view, then binds one command at a time. Most handlers read the
 * view's selected folder or file and either answer themselves or ask the master controller.
 * Several catch NullReferenceException, so a missing view or selection leaves the command
 * disabled. Dispose removes the bindings and clears both references, after which the instance
 * cannot be used again.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Threading;

namespace DalveRo.UI.Controls
{
    internal sealed class CmdViewController : IDisposable
    {

        #region Constructors
        /// <summary>
        /// The master controller is stored before initCommands runs, so the handlers it binds
        /// always have a controller to call.
        /// </summary>
        public CmdViewController(RepoView repoView, RepoViewController masterController)
        {
            fMasterController = masterController;
            initCommands(repoView);
        }
        #endregion
        
        #region non-public methods
        void initCommands(RepoView repoView)
        {
            // This must be set before the initMenuItem calls below, because that helper adds its
            // bindings to fRepoView rather than to a parameter.
            fRepoView = repoView;
            CommandBinding cmdBinding = null;
           // The new-folder control is wired inline with the same three steps initMenuItem
           // performs: set its Command, add the binding to the view, and register the binding for
           // the XMCommands type.
           repoView.cmdNewFolder.Command = XMCommands.CreateFolder;
            cmdBinding = new CommandBinding(XMCommands.CreateFolder, OnCreateFolder, OnCanCreateFolder);
            repoView.CommandBindings.Add(cmdBinding);
            CommandManager.RegisterClassCommandBinding(typeof(XMCommands), cmdBinding);
            initMenuItem(repoView.mnuRefreshAll, XMCommands.RefreshAll, OnRefreshAll, OnCanRefreshAll);
            initMenuItem(repoView.mnuRepairCacheViewOnlyFiles, XMCommands.RepairCacheViewOnlyFiles, OnRepairCacheViewOnlyFiles, OnCanRepairCacheViewOnlyFiles);
            initMenuItem(repoView.mnuUndoCheckoutInFolder, XMCommands.UndoCheckoutInFolder, OnUndoCheckoutInFolder, OnCanUndoCheckoutInFolder);
            initMenuItem(repoView.mnuStartSearch, XMCommands.StartSearch, OnStartSearch, OnCanStartSearch);            
            // No executed handler is bound for Maintenance, so this binding only decides whether
            // the item is enabled.
            initMenuItem(repoView.mnuMaintenance, XMCommands.Maintenance, null, OnCanMaintenance);
            initMenuItem(repoView.mnuCheckInFiles, XMCommands.CheckInFiles, OnCheckInFiles, OnCanCheckInFiles);
            initMenuItem(repoView.mnuUndoCheckoutFiles, XMCommands.UndoCheckoutFiles, OnUndoCheckoutFiles, OnCanUndoCheckoutFiles);
            initMenuItem(repoView.mnuDocumentProperties, XMCommands.DocumentProperties, OnDocumentProperties, OnCanDocumentProperties);
        }
                
        /// <summary>
        /// Points the menu item at the command, then creates one binding that is added to the
        /// view's CommandBindings and also registered as a class binding for XMCommands.
        /// </summary>
        void initMenuItem(MenuItem ctrl, ICommand cmd, ExecutedRoutedEventHandler execEv, CanExecuteRoutedEventHandler canExecEv)
        {
            ctrl.Command = cmd;
            CommandBinding cmdBinding = new CommandBinding(cmd, execEv, canExecEv);
            fRepoView.CommandBindings.Add(cmdBinding);
            CommandManager.RegisterClassCommandBinding(typeof(XMCommands), cmdBinding);
        }
        #endregion
        
        #region CommandHandlers
        /// <summary>
        /// Search is allowed only when the view reports itself searchable and the selected folder
        /// is not a special folder; the master controller makes the final decision for that folder.
        /// </summary>
        private void OnCanStartSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // If the sender is not a RepoView, or no RepoFolder is selected, a dereference
                // below throws; the catch leaves the event unhandled, and CanExecute stays at its
                // default of false.
                RepoView rv = sender as RepoView;
                if (!rv.IsSearchable)
                {
                    e.Handled = true;
                    e.CanExecute = false;
                    return;
                }

                RepoFolder rf = rv.SelectedFolderItem as RepoFolder;
                if (rf.IsSpecialFolder)
                {
                    e.Handled = true;
                    e.CanExecute = false;
                    return;
                }

                e.Handled = true;
                // Handled is set before the controller is asked, so an exception thrown inside the
                // controller call still leaves the query marked handled, with CanExecute false.
                e.CanExecute = this.fMasterController.OnCanStartSearch(rf);
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }

        private void OnStartSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // A null sender returns before Handled is set, so the event keeps routing.
            if (sender == null) return;
            e.Handled = true;
            RepoView source = sender as RepoView;
            RepoFolder rf = source.SelectedFolderItem as RepoFolder;
            this.fMasterController.OnStartSearch(rf);
        }


        void OnCanCreateFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The answer depends only on the controller's state, not on the current selection.
                e.CanExecute = fMasterController.OnCanCreateFolder();
                e.Handled = true;
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }

        void OnCreateFolder(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            fMasterController.OnCreateFolder();
        }

        #region v2
       
        void OnCanRefreshFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = fMasterController.OnCanRefresh();
                e.Handled = true;
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }
        
        void OnCanMaintenance(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                RepoView source = sender as RepoView;
                RepoFolder rf = source.SelectedFolderItem as RepoFolder;
                e.Handled = true;
                // For example, a Subsite folder gives false, and a folder with no Parent (the tree
                // root) gives false. With no folder selected, the exception comes after Handled,
                // so the query is handled and the command stays disabled.
                e.CanExecute = rf.NodeType != RepositoryNodeType.Subsite && rf.Parent != null;
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }

        }
        void OnCanCheckInFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            // There is no guard here, so an exception from the controller propagates to WPF.
            e.CanExecute = fMasterController.OnCanCheckInFiles();
            e.Handled = true;
        }

        void OnCheckInFiles(object sender, ExecutedRoutedEventArgs e)
        {
            // Handled is not set, so the event continues routing after the controller acts.
            fMasterController.OnCheckInFiles();
        }

        void OnCanUndoCheckoutFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = fMasterController.OnCanUndoCheckoutFiles();
            e.Handled = true;
        }

        void OnUndoCheckoutFiles(object sender, ExecutedRoutedEventArgs e)
        {
            fMasterController.OnUndoCheckoutFiles();
        }

        void OnCanDocumentProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                RepoView source = sender as RepoView;
                RepoFile rf = source.SelectedFileItem as RepoFile;

                // Enabled exactly when the selected file item is a RepoFile; any other selection,
                // or none, disables it.
                e.CanExecute = rf != null;
                e.Handled = true;
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }
        void OnDocumentProperties(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RepoView source = sender as RepoView;
                RepoFile rf = source.SelectedFileItem as RepoFile;

                // The adapter is read from the current thread's "Connector" named data slot, so
                // this works only on the thread where that slot was filled. An empty slot causes a
                // NullReferenceException, which is swallowed before Handled is set.
                LocalDataStoreSlot slot = Thread.GetNamedDataSlot("Connector");
                IAdapter ia = (IAdapter)System.Threading.Thread.GetData(slot);
                ia.showDocumentProperties(rf.Id);
                e.Handled = true;
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }
        #endregion

        private void OnCanRefreshAll(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                // Handled is set first, so a controller exception leaves the query handled but
                // disabled.
                e.CanExecute = this.fMasterController.OnCanRefresh();
            }
            catch (NullReferenceException ne)
            {
                //swallow
            }
        }

        private void OnRefreshAll(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            // The true argument is passed straight through to the master controller.
            this.fMasterController.OnRefreshAll(true);
        }

        #region RepairCacheViewOnlyFiles
        private void OnCanRepairCacheViewOnlyFiles(object sender, CanExecuteRoutedEventArgs e)
        {
            RepoView source = sender as RepoView;
            RepoFolder rf = source.SelectedFolderItem as RepoFolder;            
            // Each can-execute query forces the menu item visible, whatever the answer; the rf
            // local is not read afterwards.
            source.mnuRepairCacheViewOnlyFiles.Visibility = Visibility.Visible;
            e.CanExecute = this.fMasterController.OnCanRepairCacheViewOnlyFiles();
            e.Handled = true;
        }

        private void OnRepairCacheViewOnlyFiles(object sender, ExecutedRoutedEventArgs e)
        {
            // As in OnStartSearch, a null sender returns before anything is handled.
            if (sender == null) return;            
            this.fMasterController.OnRepairCacheViewOnlyFiles();
            e.Handled = true;
        }
        #endregion
                
        #region UndoCheckoutInFolder
        private void OnCanUndoCheckoutInFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            RepoView source = sender as RepoView;
            RepoFolder rf = source.SelectedFolderItem as RepoFolder;
            // Like the repair item, this menu item is made visible on every query.
            source.mnuUndoCheckoutInFolder.Visibility = Visibility.Visible;
            e.CanExecute = this.fMasterController.OnCanUndoCheckoutInFolder();
            e.Handled = true;
        }

        private void OnUndoCheckoutInFolder(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender == null) return;
            this.fMasterController.OnUndoCheckoutInFolder();
            e.Handled = true;
        }
        #endregion
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches the handlers, clears every binding in the view's CommandBindings, unhooks each
        /// control's Command, and drops both references. Because the fields are nulled, a second
        /// call throws a NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanCreateFolder);
            CommandManager.RemoveExecutedHandler(fRepoView, OnCreateFolder);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanStartSearch);
            CommandManager.RemoveExecutedHandler(fRepoView, OnStartSearch);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanRefreshAll);
            CommandManager.RemoveExecutedHandler(fRepoView, OnRefreshAll);            
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanMaintenance);            
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanRepairCacheViewOnlyFiles);
            CommandManager.RemoveExecutedHandler(fRepoView, OnRepairCacheViewOnlyFiles);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanUndoCheckoutInFolder);
            CommandManager.RemoveExecutedHandler(fRepoView, OnUndoCheckoutInFolder);
            CommandManager.RemoveExecutedHandler(fRepoView, OnCheckInFiles);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanCheckInFiles);
            CommandManager.RemoveExecutedHandler(fRepoView, OnUndoCheckoutFiles);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanUndoCheckoutFiles);
            CommandManager.RemoveExecutedHandler(fRepoView, OnUndoCheckoutInFolder);
            CommandManager.RemoveCanExecuteHandler(fRepoView, OnCanUndoCheckoutInFolder);
            // Clear removes every binding on the view, including any that this class did not add.
            fRepoView.CommandBindings.Clear();
            fRepoView.cmdNewFolder.Command = null;
            fRepoView.mnuStartSearch.Command = null;
            fRepoView.mnuRefreshAll.Command = null;
            fRepoView.mnuRepairCacheViewOnlyFiles.Command = null;
            fRepoView.mnuMaintenance.Command = null;
            fRepoView.mnuUndoCheckoutInFolder.Command = null;
            fRepoView.mnuCheckInFiles.Command = null;
            fRepoView.mnuUndoCheckoutFiles.Command = null;
            fRepoView.mnuDocumentProperties.Command = null;
            fRepoView = null;
            fMasterController = null;
        }

        #endregion

        #region Private fields
        /// <summary>
        /// The master controller owns every enable decision and action except Maintenance and
        /// DocumentProperties, which are decided here.
        /// </summary>
        private RepoViewController fMasterController;
        private RepoView fRepoView;
        #endregion
    }
}
