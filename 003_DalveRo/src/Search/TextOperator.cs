namespace DalveRo.Search
{
    /// <summary>
    /// Comparison of a text criterion; None leaves the criterion out. The names are part of the
    /// saved-search file.
    /// </summary>
    public enum TextOperator
    {
        None,
        Equals,
        DoesNotEqual,
        Contains,
        StartsWith
    }
}
