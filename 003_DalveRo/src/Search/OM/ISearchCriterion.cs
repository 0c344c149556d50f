namespace DalveRo.Search.OM
{
    /// <summary>
    /// A node of a search's criteria tree: a comparison or a logical join of other nodes.
    /// </summary>
    public interface ISearchCriterion
    {
    }
}
