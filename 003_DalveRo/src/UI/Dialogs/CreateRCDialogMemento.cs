/*
 * An immutable snapshot of the Create RC dialog's state. It pairs the repository view memento with
 * the item class name to select when the dialog reopens. MementoProvider hands it out once.
 */
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    public sealed class CreateRCDialogMemento
    {
        private RepoViewMemento fRepoViewMemento;
        private string fInitSelectedItemClassName;

        public RepoViewMemento RepoViewMemento { get { return fRepoViewMemento; } }

        public string InitSelectedItemClassName { get { return fInitSelectedItemClassName; } }

        public CreateRCDialogMemento(RepoViewMemento repoViewMemento, string initSelectedItemClassName)
        {
            fRepoViewMemento = repoViewMemento;
            fInitSelectedItemClassName = initSelectedItemClassName;
        }
    }
}
