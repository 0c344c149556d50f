namespace DalveRo.UI.Controls
{
    /// <summary>
    /// The state of a repository view that a dialog keeps between uses.
    /// </summary>
    public sealed class RepoViewMemento
    {
        internal FolderViewMemento FolderViewMemento { get; set; }
    }
}
