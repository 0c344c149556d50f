/*
 * Prepares a user switch by clearing the current user's checked-out files in one of three ways:
 * check in all files, undo all checkouts, or discard all changes. The check-in and undo paths ask
 * for confirmation, ensure a login, run the bulk operation under a progress dialog, and then show
 * any per-file failures so the user can continue or cancel. The helper run by the operation writes
 * versionOperationReport, and DisplayVersionOpertionReport reads it afterwards. When the switch
 * goes on, the connector cache is emptied and the remembered login name is cleared.
 */
using System;
using System.Windows;
using Access = System.Windows.Controls.Primitives.ToggleButton;

using DalveRo.UI.Services;
using DalveRo.UI.Controls;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DalveRo.UI.Dialogs
{
    internal class SwitchUserController
    {
        /// <summary>
        /// Shared between the operation helpers, which write it, and DisplayVersionOpertionReport,
        /// which reads it after the progress dialog closes.
        /// </summary>
        private VersionOperationReport versionOperationReport;

        // This function assume that versionOperationReport is set before calling
        private void DisplayVersionOpertionReport(out bool allVersionOperationSuccess, out bool continueSwitchUser)
        {
            // This starts as true, so a null report or a report with no entries counts as full
            // success and no dialog is shown.
            allVersionOperationSuccess = true;
            if (versionOperationReport != null)
            {
                foreach (VersionOperationReportEntry entry in versionOperationReport.Entries)
                {
                    allVersionOperationSuccess = allVersionOperationSuccess && entry.Success;
                }
            }

            continueSwitchUser = true;
            // The report dialog appears only on a failure. A true DialogResult continues the
            // switch, while false or null, as when the dialog is closed, cancels it.
            if (!allVersionOperationSuccess) // display report if not all files operation success
            {
                VersionOperationReportDialog dialog = new VersionOperationReportDialog(versionOperationReport,"Continue Switching User","Cancel");
                continueSwitchUser = (dialog.ShowDialog() ?? false);
            }
        }

        /// <summary>
        /// Returns true only when the user confirms, the login check passes and the user chooses to
        /// continue. cancelSwitchUser becomes true only when the report dialog is left without
        /// continuing.
        /// </summary>
        public bool CheckInAllFiles(out bool cancelSwitchUser)
        {
            MessageBoxResult result =  MessageBox.Show(
                                            "Are you sure you want to check in all files?"
                                            , "DalveRo Author Enterprise"
                                            , MessageBoxButton.YesNo
                                            , MessageBoxImage.Warning
                                            , MessageBoxResult.No);

            cancelSwitchUser = false;
            // Answering No leaves cancelSwitchUser false and returns false, so a caller can tell a
            // declined prompt apart from a cancelled report.
            if (result != MessageBoxResult.Yes)
                return false;

            // If the login check fails, the method returns false with cancelSwitchUser false, and
            // no logoff happens.
            if (Module.Instance.DataProvider.ensureLoggedIn(Module.Instance.DataProvider.RepositoryUrl))
            {
                // Cleared so that a report left over from an earlier run cannot be shown for this
                // one.
                versionOperationReport = null;
                var operation = new DalveRo.Operations.ConnectorCacheOperation(CheckInAllFilesHelper);
                var dlg = new ProgressDialog(operation);
                dlg.Height = 80;
                dlg.InitStatus = "Checkin all files ...";
                // An exception from the dialog is only logged. postWPFDialog runs in finally, so
                // the preWPFDialog setup is undone either way, and the report is still checked
                // afterwards.
                try{
                    UIService.Instance.preWPFDialog(dlg);
                    dlg.ShowDialog();
                }catch(System.Exception exc){
                    Module.logException(exc);
                }finally{
                    UIService.Instance.postWPFDialog();
                }

                bool allVersionOperationSuccess, continueSwitchUser;
                // For example, with three entries of which one failed, allVersionOperationSuccess
                // is false, the dialog appears, and choosing to continue empties the cache with
                // the flag set to true.
                DisplayVersionOpertionReport(out allVersionOperationSuccess, out continueSwitchUser);
                cancelSwitchUser = !continueSwitchUser;
                if (continueSwitchUser)
                {
                    // On partial failure, or when the operation itself failed, the cache is emptied
                    // with the flag set, matching the discard path that returns a backup archive
                    // folder.
                    Module.Instance.ConnectorCache.emptyCache(!allVersionOperationSuccess || !operation.Succeeded);
                    this.ClearLastLoginUsername();
                }

                // Logoff happens whether the user continued or cancelled at the report.
                Module.Instance.DataProvider.logoff();
                return continueSwitchUser;
            }
            return false;
        }

        private void CheckInAllFilesHelper(DalveRo.Operations.IOperationMonitor monitor)
        {
            // Runs inside the ConnectorCacheOperation. Its out argument fills the shared field
            // that DisplayVersionOpertionReport reads once the progress dialog closes.
            Module.Instance.ConnectorCache.doCheckInAll(monitor, out versionOperationReport);
        }

        /// <summary>
        /// Follows the same flow, return values and cancel rules as CheckInAllFiles, with undo
        /// checkout as the bulk step.
        /// </summary>
        public bool UndoCheckoutAllFiles(out bool cancelSwitchUser)
        {
            MessageBoxResult result = MessageBox.Show(
                                            "All checked out files will be reverted to Checked In status.\nAll changes made to checked out files will be lost.\n\nAre you sure you want to undo checkout?"
                                            , "DalveRo Author Enterprise"
                                            , MessageBoxButton.YesNo
                                            , MessageBoxImage.Warning
                                            , MessageBoxResult.No);

            cancelSwitchUser = false;
            if (result != MessageBoxResult.Yes)
                return false;

            if (Module.Instance.DataProvider.ensureLoggedIn(Module.Instance.DataProvider.RepositoryUrl))
            {
                versionOperationReport = null;
                var operation = new DalveRo.Operations.ConnectorCacheOperation(UndoCheckoutAllFilesHelper);
                var dlg = new ProgressDialog(operation);
                dlg.Height = 80;
                dlg.InitStatus = "Undo all checkout ...";
                try{
                    UIService.Instance.preWPFDialog(dlg);
                    dlg.ShowDialog();
                }catch(System.Exception exc){
                    Module.logException(exc);
                }finally{
                    UIService.Instance.postWPFDialog();
                }
                
                bool allVersionOperationSuccess, continueSwitchUser;
                DisplayVersionOpertionReport(out allVersionOperationSuccess, out continueSwitchUser);
                cancelSwitchUser = !continueSwitchUser;
                if (continueSwitchUser)
                {
                    // Uses the same rule as the check-in path: the flag is true when any entry
                    // failed or the operation itself failed.
                    Module.Instance.ConnectorCache.emptyCache(!allVersionOperationSuccess || !operation.Succeeded);
                    this.ClearLastLoginUsername();
                }
                
                Module.Instance.DataProvider.logoff();
                return continueSwitchUser;
            }
            return false;
        }

        private void UndoCheckoutAllFilesHelper(DalveRo.Operations.IOperationMonitor monitor)
        {
            Module.Instance.ConnectorCache.doUndoCheckOutAll(monitor, out versionOperationReport);
        }

        /// <summary>
        /// Unlike the other two paths, there is no login check, progress dialog or report. After a
        /// Yes answer it returns true.
        /// </summary>
        public bool DiscardAllCheckoutFiles()
        {
            MessageBoxResult result = MessageBox.Show(
                                            "All changes made to checked out files will be lost.\nThe files (if any) will be backed up to an .zip archive on your computer.\n\nAre you sure you want to discard all changes?"
                                            , "DalveRo Author Enterprise"
                                            , MessageBoxButton.YesNo
                                            , MessageBoxImage.Warning
                                            , MessageBoxResult.No);

            if (result != MessageBoxResult.Yes)
                return false;

            // Passing true yields the backup archive folder. A null or empty result means there is
            // no backup location to report.
            string discardAllChangesDir =Module.Instance.ConnectorCache.emptyCache(true);

            Module.Instance.DataProvider.logoff();
            this.ClearLastLoginUsername();

            if (!string.IsNullOrEmpty(discardAllChangesDir))
            {
                MessageBoxResult result1 = MessageBox.Show(
                    "Changes have been discarded.\n\n" +
                    "The backup files have been archived to \""+ discardAllChangesDir+"\""
                    , "DalveRo Author Enterprise"
                    , MessageBoxButton.OK
                    , MessageBoxImage.Asterisk);
            }
            return true;
        }

        private void ClearLastLoginUsername()
        {
            // Save writes the cleared name to the stored user settings, so the cleared value lasts
            // beyond this session.
            Properties.Settings.Default.LastLoginUsername = "";
            Properties.Settings.Default.Save();
        }
    }
}
