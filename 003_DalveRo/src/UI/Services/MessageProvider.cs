namespace DalveRo.UI.Services
{
    /// <summary>
    /// Texts of the messages the connector shows.
    /// </summary>
    internal static class MessageProvider
    {
        public const string ErrFileExists = "A file or folder with this name already exists in the selected folder.";
        public const string ErrCaption = "DalveRo Author Enterprise";
    }
}
