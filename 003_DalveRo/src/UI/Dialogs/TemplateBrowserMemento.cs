/*
 * An immutable snapshot of the template browser dialog: the template folder and the repository
 * view memento. MementoProvider stores it and returns it once, so the dialog can restore its view.
 */
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    public sealed class TemplateBrowserMemento
    {
        public TemplateBrowserMemento(RepoFolder templateFolder, RepoViewMemento repoViewMemento)
        {
            this.fTemplateFolder = templateFolder;
            this.fRepoViewMemento = repoViewMemento;
        }

        public RepoViewMemento RepoViewMemento { get { return fRepoViewMemento; } }

        public RepoFolder TemplateFolder { get { return fTemplateFolder; } }


        private RepoFolder fTemplateFolder;
        private RepoViewMemento fRepoViewMemento;
    }
}
