/*
 * Shows a repository view in a modal window and returns the id and repository path of the file the
 * user opens, limited to images when built for an image role. The constructor restores the view
 * from the saved memento of its role and from the folder view model that MementoProvider shares
 * between dialogs. Dispose writes both back, so the caller must dispose the window after it closes
 * for the next browser of that role to reopen there. The Open button and a double-click on a file
 * go through one method that fills Result and closes the window. A failed load closes the window
 * with IsLoadingFailed set and Result left null.
 */
using System;
using System.Windows;

using DalveRo.UI.Controls;
using DalveRo.UI.Services;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Browses the repository to pick a document, only images for an image role. The view opens
    /// where the last browser of the same role left it.
    /// </summary>
    public partial class RepositoryBrowser : Window, IDisposable
    {
        /// <summary>
        /// True only for RepoFile items whose IsImage is set, so any other item fails this
        /// predicate.
        /// </summary>
        private static readonly RepoFileType sImageFileType = new RepoFileType(item => item is RepoFile && ((RepoFile)item).IsImage);

        /// <summary>
        /// Chooses which of the two memento slots is read in the constructor and written in
        /// Dispose.
        /// </summary>
        private bool fImageRole;
        private RepoFileType fFileType;
        private RepositoryBrowserResult fResult;
        private bool fIsLoadingFailed;
        private bool fIsDisposed;

        public RepositoryBrowser(bool imageRole, string title)
        {
            this.InitializeComponent();
            this.Title = title;
            this.fImageRole = imageRole;
            this.fFileType = imageRole ? sImageFileType : RepoFileType.AllFileType;
            // Null on the first browser of a role, and initialize then gets null in place of view
            // state.
            RepositoryBrowserMemento memento = imageRole
                ? MementoProvider.Instance.ImageFileChooserMemento : MementoProvider.Instance.XMLFileChooserMemento;
            this.repoView.IsSearchable = true;
            this.repoView.initialize(memento == null ? null : memento.RepoViewMemento, MementoProvider.Instance.FolderViewModel, true);
            this.repoView.FileFilter = fFileType.Filter;
            // Starts with no file selected, so Open does nothing until the user picks one.
            this.repoView.FileView.SelectedIndex = -1;
        }

        public bool IsLoadingFailed
        {
            get { return fIsLoadingFailed; }
        }

        internal RepositoryBrowserResult Result
        {
            get { return fResult; }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            openSelectedFile();
        }

        private void repoview_DoubleClickFileItem(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            openSelectedFile();
        }

        private void openSelectedFile()
        {
            RepoFile file = this.repoView.SelectedFileItem as RepoFile;
            // A folder or an empty selection leaves the dialog open and Result unchanged.
            if (file != null)
            {
                this.fResult = new RepositoryBrowserResult();
                this.fResult.DocumentId = file.Id;
                this.fResult.RepoPath = this.repoView.SelectedFilePath;
                // Setting DialogResult closes the modal window.
                this.DialogResult = true;
            }
        }

        private void repoview_LoadingFailed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.fIsLoadingFailed = true;
            // DialogResult is not set, so ShowDialog reports false just as on cancel.
            // IsLoadingFailed is what tells a failed load apart from a cancel.
            this.Close();
        }

        /// <summary>
        /// Keeps the view's state for the next browser of the same role.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing, so the saved state is not overwritten from a view that
            // was already disposed.
            if (fIsDisposed)
            {
                return;
            }
            RepositoryBrowserMemento memento = new RepositoryBrowserMemento(repoView.createMemento(), fFileType, Title);
            if (fImageRole)
            {
                MementoProvider.Instance.ImageFileChooserMemento = memento;
            }
            else
            {
                MementoProvider.Instance.XMLFileChooserMemento = memento;
            }
            MementoProvider.Instance.FolderViewModel = repoView.FolderViewModel;
            // The view is disposed only after its memento and folder model have been taken from
            // it.
            this.repoView.Dispose();
            this.fIsDisposed = true;
        }
    }
}
