using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Holds the folder-view state, file type and title so a repository browser can reopen where
    /// it was left; the values are fixed at construction.
    /// </summary>
    public sealed class RepositoryBrowserMemento
    {
        public RepositoryBrowserMemento(RepoViewMemento repoViewMemento, RepoFileType selectedRepoFileType, string dialogTitle)
        {
            this.fRepoViewMemento = repoViewMemento;
            this.fSelectedRepoFileType = selectedRepoFileType;
            this.fDialogTitle = dialogTitle;
        }

        public RepoViewMemento RepoViewMemento { get { return fRepoViewMemento; } }

        public RepoFileType SelectedRepoFileType { get { return fSelectedRepoFileType; } }

        public string DialogTitle { get { return fDialogTitle; } }

        private RepoViewMemento fRepoViewMemento;
        private RepoFileType fSelectedRepoFileType;
        private string fDialogTitle;
    }
}
