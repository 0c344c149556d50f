using System;
using System.Windows;

using DalveRo.UI.Controls;
using DalveRo.UI.Services;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Chooses the folder and name, and the object type where the repository has them, of a
    /// document to create; in folder-only mode just a folder.
    /// </summary>
    public partial class SaveAsDialog : Window, IDisposable
    {
        private SaveAsDialogParams fParams;
        private SaveAsDialogResult fResult;
        private bool fIsDisposed;

        public SaveAsDialog(SaveAsDialogParams creationParams)
        {
            this.InitializeComponent();
            this.fParams = creationParams;
            SaveAsDialogMemento memento = MementoProvider.Instance.SaveAsMemento;
            this.repoView.initialize(memento == null ? null : memento.RepoViewMemento, MementoProvider.Instance.FolderViewModel, false);
            if (creationParams.IsSelectFolderOnly)
            {
                this.Title = "Select Folder";
                this.pnlFile.Visibility = Visibility.Collapsed;
            }
            initItemClassNames(lblItemClassName, cbItemClassName, creationParams.IsShowItemClassNames, creationParams.Extension,
                String.IsNullOrEmpty(creationParams.TemplateItemClassName) ? creationParams.DefaultItemClassName : creationParams.TemplateItemClassName);
        }

        public SaveAsDialogResult Result
        {
            get { return fResult; }
        }

        /// <summary>
        /// Offers the repository's object types for a new document, with one preselected, or hides
        /// the choice.
        /// </summary>
        internal static void initItemClassNames(UIElement label, System.Windows.Controls.ComboBox itemClassNames, bool show, string extension, string selected)
        {
            label.Visibility = itemClassNames.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                itemClassNames.ItemsSource = Module.Instance.DataProvider.getItemClassNames(String.Empty, extension);
                itemClassNames.SelectedItem = selected;
            }
        }

        /// <summary>
        /// The selected folder, when a document can be created in it: a folder below the
        /// repository root that is neither a subsite nor the search results.
        /// </summary>
        internal static RepoFolder getTargetFolder(RepoView repoView)
        {
            RepoFolder folder = repoView.SelectedFolderItem as RepoFolder;
            if (folder == null || folder.Parent == null || folder.NodeType == RepositoryNodeType.Subsite || folder.IsSpecialFolder)
            {
                return null;
            }
            return folder;
        }

        /// <summary>
        /// The new document's name with the extension added when it lacks it, or null when the
        /// name breaks the naming rules or is taken in the selected folder (both are reported).
        /// </summary>
        internal static string getNewFileName(RepoView repoView, string name, string extension)
        {
            name = name.Trim();
            if (!String.IsNullOrEmpty(extension) && !name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                name += extension;
            }
            if (!ConnectorService.Instance.isFileNameValid(name) || ConnectorService.Instance.isFileNameExist(repoView, name))
            {
                return null;
            }
            return name;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RepoFolder folder = getTargetFolder(repoView);
            if (folder == null)
            {
                return;
            }
            string fileName = fParams.IsSelectFolderOnly ? null : getNewFileName(repoView, txtFileName.Text, fParams.Extension);
            if (!fParams.IsSelectFolderOnly && fileName == null)
            {
                return;
            }
            this.fResult = new SaveAsDialogResult();
            this.fResult.FolderId = folder.Id;
            this.fResult.FileName = fileName;
            this.fResult.FileRepoPath = repoView.SelectedFolderPath + "/" + fileName;
            this.fResult.ItemClassName = cbItemClassName.SelectedItem as string ?? String.Empty;
            this.DialogResult = true;
        }

        public void Dispose()
        {
            if (fIsDisposed)
            {
                return;
            }
            MementoProvider.Instance.SaveAsMemento = new SaveAsDialogMemento(repoView.createMemento());
            MementoProvider.Instance.FolderViewModel = repoView.FolderViewModel;
            this.repoView.Dispose();
            this.fIsDisposed = true;
        }
    }
}
