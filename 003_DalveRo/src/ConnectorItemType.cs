namespace DalveRo
{
    /// <summary>
    /// Which children a folder listing returns.
    /// </summary>
    public enum ConnectorItemType
    {
        File,
        Folder,
        All
    }
}
