namespace DalveRo
{
    /// <summary>
    /// Turns a link as a document stores it into a repository id and back, and remembers the
    /// repository path of the documents the user picked, for messages.
    /// </summary>
    public interface ILinkValueConverter
    {
        void associateIdWithAbsolutePath(string id, string absolutePath);
        string getAbsolutePathByIdForUI(string id);
        string convertDocResourceIDIntoResourceLocator(string resourceId, string documentResourceId);
        string internalizeResourceId(string resourceId, string documentResourceId);
    }
}
