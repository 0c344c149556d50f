/*
 * The dialog keeps the chosen repository folder's id, and shows its path, as the selection
 * changes. The StartImport command is enabled only while a valid source folder, filter and
 * destination are given. Running it pairs an FSSource for the disk folder with an ICCESource for
 * the destination and runs EIManager.doStartImport inside a modal ProgressDialog. It then shows
 * the import log and refreshes the repository view. Double-clicking a file or the Open command
 * ends the dialog with that file as Result. Dispose releases the repository view once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

using xmlspToFileSystem;
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Imports a folder of the file system into a repository folder: the files the filter
    /// accepts are added below it with their subfolders, and their links are rewritten to the
    /// imported documents. A document can then be opened from the repository view.
    /// </summary>
    public partial class AddToCMSDialog : Window, IDisposable
    {
        /// <summary>
        /// The repository access that the destination source of an import works through.
        /// </summary>
        IDataProvider fDataProvider;
        /// <summary>
        /// Id of the selected repository folder, or empty when the selection is not a RepoFolder.
        /// </summary>
        string fCmsDestFolder = string.Empty;
        /// <summary>
        /// Null until a file is opened. Read Result only after the dialog returned true.
        /// </summary>
        RepositoryBrowserResult fResult;
        bool fIsDisposed = false;

        internal RepositoryBrowserResult Result { get { return fResult; } }

        public AddToCMSDialog(IDataProvider dataProvider, IList<string> resourceRoles)
        {
            this.InitializeComponent();
            this.fDataProvider = dataProvider;
            this.repoView.initialize(null, null, false);
            // The tree's context menu is hidden in this dialog.
            this.repoView.TreeContextMenu.Visibility = Visibility.Collapsed;
        }

        private void btSourceFolder_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select File System folder:";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.fsRootFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void repoView_SelectedFolderItemChanged(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops it from routing further.
            e.Handled = true;
            RepoFolder repoFolder = repoView.SelectedFolderItem as RepoFolder;
            this.fCmsDestFolder = (repoFolder == null) ? string.Empty : repoFolder.Id;
            this.cmsDestFolder.Text = repoView.SelectedFolderPath;
        }

        private void repoView_DoubleClickFileItem(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            openSelectedFile();
        }

        /// <summary>
        /// Open works while a file of the list has the focus.
        /// </summary>
        private void OpenSelectedFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = repoView.SelectedFileItem is RepoFile
                && (bool)new ExportDialogOpenFileConverter().Convert(this, typeof(bool), null, CultureInfo.CurrentCulture);
        }

        private void OpenSelectedFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            openSelectedFile();
        }

        private void openSelectedFile()
        {
            RepoFile file = this.repoView.SelectedFileItem as RepoFile;
            if (file != null)
            {
                this.fResult = new RepositoryBrowserResult();
                this.fResult.DocumentId = file.Id;
                this.fResult.RepoPath = repoView.SelectedFilePath;
                // Setting DialogResult closes the modal dialog, and ShowDialog returns true.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Import needs an existing source folder given without a trailing separator or dot, a
        /// filter, and a destination below the repository root.
        /// </summary>
        private void StartImport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RepoFolder repoFolder = repoView.SelectedFolderItem as RepoFolder;
            string rootFolder = fsRootFolder.Text;
            // The repository root, whose Parent is null, cannot be the destination. The source
            // path must not end in a separator because FSSource cuts folder paths with
            // Substring(root.Length + 1). For root "C:\Docs", the folder "C:\Docs\a" becomes "a";
            // with "C:\Docs\" the first letter of each name would be lost.
            e.CanExecute = repoFolder != null && repoFolder.Parent != null && fsFilter.Text.Length > 0
                && !(rootFolder.EndsWith(".") || rootFolder.EndsWith("/") || rootFolder.EndsWith("\\"))
                && Directory.Exists(rootFolder);
        }

        private void StartImport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            char separator = Path.DirectorySeparatorChar;
            // The separators are passed as FSSource's folder, id and relative-path separators.
            DataSource fsSource = new FSSource(fsRootFolder.Text, separator, '#', '/');
            // The destination is given by folder id, with an empty item class name. Its repository
            // path becomes the root that getRootIDDecorated returns.
            DataSource cmsDestSource = new ICCESource(fCmsDestFolder, separator, '#', '/', ref fDataProvider, "", repoView.SelectedFolderPath);
            EIManager eiManager = new EIManager(ref fsSource, ref cmsDestSource, fsFilter.Text, fsHrefSrcExt.Text, fsHrefAttrName.Text, false);
            EIOperation operation = new EIOperation(eiManager.doStartImport);
            // ShowDialog blocks until the import's progress dialog closes, so the log is read only
            // after the operation ends. EIStatusDlg shows an empty text if the log file does not
            // exist.
            new ProgressDialog(operation) { Owner = this }.ShowDialog();
            new EIStatusDlg(eiManager.getLogFilePath()) { Owner = this, Title = "Import Status Report" }.ShowDialog();
            // The view is refreshed after the import has finished.
            this.repoView.refreshWithoutInvalidatingMementos();
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                // The flag makes a second call a no-op. If repoView.Dispose throws, the flag stays
                // false and the exception is logged instead of thrown, so a later call tries
                // again.
                if (!fIsDisposed)
                {
                    this.repoView.Dispose();
                    this.fIsDisposed = true;
                }
            }
            catch (Exception e)
            {
                Module.logException(e);
            }
        }

        #endregion
    }
}
