namespace DalveRo.Search.OM
{
    /// <summary>
    /// Comparison of a field with a value. The names are written as they are as CAML element
    /// names, so they keep CAML's spelling.
    /// </summary>
    public enum ComparisonOperator
    {
        Eq,
        Neq,
        Gt,
        Lt,
        IsNull,
        IsNotNull,
        Contains,
        BeginsWith
    }
}
