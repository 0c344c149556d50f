namespace DalveRo
{
    /// <summary>
    /// Which children a folder listing returns.
    /// </summary>
    internal enum ConnectorItemType
    {
        File,
        Folder,
        All
    }
}
