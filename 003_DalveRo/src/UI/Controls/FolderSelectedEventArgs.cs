/*
 * Event arguments carrying the RepoFolder picked in a folder selection. The folder is fixed at
 * construction and is exposed read-only.
 */
using System;


namespace DalveRo.UI.Controls
{
    internal sealed class FolderSelectedEventArgs : EventArgs
    {
        public FolderSelectedEventArgs(RepoFolder selectedFolder)
        {
            fSelectedFolder = selectedFolder;
        }


        public RepoFolder SelectedFolder { get { return fSelectedFolder; } }


        private RepoFolder fSelectedFolder;
    }
}
