namespace DalveRo.Search
{
    /// <summary>
    /// How the custom criteria of a built-in query are joined. The names are written, lower-cased,
    /// to the saved-search file.
    /// </summary>
    public enum AndOrOperator
    {
        And,
        Or
    }
}
