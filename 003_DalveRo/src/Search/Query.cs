using DalveRo.Search.OM;

namespace DalveRo.Search
{
    /// <summary>
    /// A search the data provider runs: its criteria tree, sort keys and whether it looks into
    /// subfolders.
    /// </summary>
    public interface Query
    {
        string[] toSql();

        ISearchCriterion Criterion { get; }

        SearchOrderByField[] OrderByFields { get; }

        bool Recursive { get; }
    }
}
