namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Folder, name and item class chosen in the Save As dialog, with the new file's path in the
    /// repository tree.
    /// </summary>
    public sealed class SaveAsDialogResult
    {
        public string FolderId { get; set; }

        public string FileName { get; set; }

        public string FileRepoPath { get; set; }

        public string ItemClassName { get; set; }
    }
}
