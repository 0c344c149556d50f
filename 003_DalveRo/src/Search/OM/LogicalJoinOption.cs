namespace DalveRo.Search.OM
{
    /// <summary>
    /// Logical join of criteria; the names are written as CAML element names.
    /// </summary>
    public enum LogicalJoinOption
    {
        And,
        Or
    }
}
