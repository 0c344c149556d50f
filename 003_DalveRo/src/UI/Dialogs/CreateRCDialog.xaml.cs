/*
 * The constructor restores the repository view and the item class choice from the memento held by
 * MementoProvider, if one was saved. OK builds the target folder and a checked file name through
 * the SaveAsDialog helpers and fills the result. Dispose saves a new memento and the folder view
 * model, so the next dialog opens where this one stopped. A loading failure in the view closes the
 * dialog and sets IsLoadingFailed.
 */
using System;
using System.Windows;

using DalveRo.UI.Controls;
using DalveRo.UI.Services;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Chooses the folder, name and object type of a reusable component to create from a
    /// template; the result is the dialog's DataContext.
    /// </summary>
    public partial class CreateRCDialog : Window, IDisposable
    {
        private CreateRCDialogResult fResult = new CreateRCDialogResult();
        private bool fIsLoadingFailed;
        private bool fIsDisposed;

        public CreateRCDialog(CreateRCDialogParams creationParams)
        {
            this.InitializeComponent();
            fResult.init();
            this.DataContext = fResult;
            CreateRCDialogMemento memento = MementoProvider.Instance.CreateRCMemento;
            // On first use there is no memento, so the view starts fresh and the item class
            // defaults to creationParams.DefaultItemClassName.
            this.repoView.initialize(memento == null ? null : memento.RepoViewMemento, MementoProvider.Instance.FolderViewModel, false);
            SaveAsDialog.initItemClassNames(lblItemClassName, cbItemClassName, creationParams.IsShowItemClassNames, String.Empty,
                memento == null ? creationParams.DefaultItemClassName : memento.InitSelectedItemClassName);
            // Empty when the combo box has no string selected.
            fResult.ItemClassName = cbItemClassName.SelectedItem as string ?? String.Empty;
        }

        public bool IsLoadingFailed
        {
            get { return fIsLoadingFailed; }
        }

        public CreateRCDialogResult Result
        {
            get { return fResult; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RepoFolder folder = SaveAsDialog.getTargetFolder(repoView);
            // A null folder, or a null name from getNewFileName, stops OK and leaves the dialog
            // open.
            string fileName = (folder == null) ? null : SaveAsDialog.getNewFileName(repoView, fResult.FileName ?? String.Empty, null);
            if (fileName == null)
            {
                return;
            }
            fResult.FolderId = folder.Id;
            fResult.FileName = fileName;
            // Example: folder path "/Site/Docs" with name "a.xml" gives "/Site/Docs/a.xml".
            fResult.FileRepoPath = repoView.SelectedFolderPath + "/" + fileName;
            this.DialogResult = true;
        }

        private void repoview_LoadingFailed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.fIsLoadingFailed = true;
            // Close without a DialogResult makes ShowDialog return false, so callers check
            // IsLoadingFailed to tell this case from a cancel.
            this.Close();
        }

        public void Dispose()
        {
            if (fIsDisposed)
            {
                return;
            }
            // The memento is taken before repoView.Dispose, while the view still holds its state.
            MementoProvider.Instance.CreateRCMemento = new CreateRCDialogMemento(repoView.createMemento(), fResult.ItemClassName);
            MementoProvider.Instance.FolderViewModel = repoView.FolderViewModel;
            this.repoView.Dispose();
            this.fIsDisposed = true;
        }
    }
}
