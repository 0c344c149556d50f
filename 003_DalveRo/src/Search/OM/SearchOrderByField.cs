/*
 * Holds one sort key for a search: the field to order by and whether the order is ascending. Both
 * values can be changed after construction.
 */
namespace DalveRo.Search.OM
{
    public class SearchOrderByField
    {
        public SearchOrderByField(string fieldName, bool ascending)
        {
            FieldName = fieldName;
            Ascending = ascending;
        }

        #region public properties
        public string FieldName
        {
            get;
            set;
        }

        public bool Ascending
        {
            get;
            set;
        }
        #endregion
    }
}
