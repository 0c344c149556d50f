using System;

namespace DalveRo.Search.OM
{
    /// <summary>
    /// A criterion whose value has a type the query language can't express.
    /// </summary>
    public class UnsupportedSearchFieldException : Exception
    {
        public UnsupportedSearchFieldException(string fieldName, object fieldValue)
            : base("Unsupported value for search field '" + fieldName + "': "
                + (fieldValue == null ? "null" : fieldValue.GetType().Name))
        {
        }
    }
}
