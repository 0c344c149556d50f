namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Document chosen in a repository browser, with its path in the repository tree.
    /// </summary>
    public sealed class RepositoryBrowserResult
    {
        private string fDocumentId = string.Empty;
        private string fRepoPath = string.Empty;

        public string DocumentId { get { return fDocumentId; } set { fDocumentId = value; } }

        public string RepoPath { get { return fRepoPath; } set { fRepoPath = value; } }
    }
}
