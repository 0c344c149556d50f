namespace DalveRo
{
    /// <summary>
    /// Kind of a repository node; plain folders and files keep the default.
    /// </summary>
    public enum RepositoryNodeType
    {
        Default = 0,
        Subsite,
        Virtual
    }
}
