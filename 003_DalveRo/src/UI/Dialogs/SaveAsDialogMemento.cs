/*
 * Holds the RepoViewMemento that was given at construction and exposes it through a read-only
 * property.
 */
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Stores the UI state of the SaveAsDialog
    /// </summary>
    public sealed class SaveAsDialogMemento
    {
        private RepoViewMemento fRepoViewMemento;

        public SaveAsDialogMemento(RepoViewMemento repoViewMemento)
        {
            this.fRepoViewMemento = repoViewMemento;
        }

        public RepoViewMemento RepoViewMemento
        {
            get { return this.fRepoViewMemento; }
        }
    }
}
