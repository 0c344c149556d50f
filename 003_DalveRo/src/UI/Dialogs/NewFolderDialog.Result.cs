/*
 * Holds the folder name entered in the new folder dialog, which is settable after construction.
 */
namespace DalveRo.UI.Dialogs
{
    internal sealed class NewFolderDialogResult
    {
        private string fNewFolderName;

        public string NewFolderName { get { return fNewFolderName; } set { fNewFolderName = value; } }
    }
}
