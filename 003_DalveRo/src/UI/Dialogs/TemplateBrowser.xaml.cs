/*
 * Shows a repository view rooted at a template location and returns the id, name and item class of
 * the template file picked. The constructor restores the root folder and view state left by the
 * previous template browser, if there was one, along with the folder view model shared through
 * MementoProvider. Dispose saves them back. OK and double-click both go through one selection
 * method. A load failure closes the window with IsLoadingFailed set and Result null.
 */
using System;
using System.Windows;

using DalveRo.UI.Controls;
using DalveRo.UI.Services;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Picks the template a new document starts from, below the configured template location.
    /// </summary>
    public partial class TemplateBrowser : Window, IDisposable
    {
        private TemplateBrowserResult fResult;
        private bool fIsLoadingFailed;
        private bool fIsDisposed;

        public TemplateBrowser(string templateLocation)
        {
            this.InitializeComponent();
            TemplateBrowserMemento memento = MementoProvider.Instance.TemplateDialogMemento;
            // No template browser has been disposed yet, so the shorter initialize overload is
            // called with null and no saved template folder.
            if (memento == null)
            {
                this.repoView.initialize(templateLocation, null, MementoProvider.Instance.FolderViewModel, false);
            }
            else
            {
                // The TemplateFolder here is the RootFolder that the previous browser saved in
                // Dispose.
                this.repoView.initialize(templateLocation, memento.TemplateFolder, memento.RepoViewMemento, MementoProvider.Instance.FolderViewModel, false);
            }
        }

        public bool IsLoadingFailed
        {
            get { return fIsLoadingFailed; }
        }

        public TemplateBrowserResult Result
        {
            get { return fResult; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            selectTemplate();
        }

        private void repoview_DoubleClickFileItem(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            selectTemplate();
        }

        private void selectTemplate()
        {
            RepoFile file = this.repoView.SelectedFileItem as RepoFile;
            // Only a file yields a result. A folder or no selection keeps the dialog open.
            if (file != null)
            {
                this.fResult = new TemplateBrowserResult();
                this.fResult.TemplateId = file.Id;
                this.fResult.TemplateName = file.Name;
                // SaveAsDialog preselects a template item class over the default one when it is
                // not empty.
                this.fResult.TemplateItemClassName = file.ItemClassName;
                this.DialogResult = true;
            }
        }

        private void repoview_LoadingFailed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.fIsLoadingFailed = true;
            this.Close();
        }

        public void Dispose()
        {
            // Makes a second Dispose a no-op, so the saved state stays as it was first written.
            if (fIsDisposed)
            {
                return;
            }
            // The root folder and view state are read before the view is disposed below.
            MementoProvider.Instance.TemplateDialogMemento = new TemplateBrowserMemento(repoView.RootFolder, repoView.createMemento());
            MementoProvider.Instance.FolderViewModel = repoView.FolderViewModel;
            this.repoView.Dispose();
            this.fIsDisposed = true;
        }
    }
}
