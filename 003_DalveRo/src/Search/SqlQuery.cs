/*
 * A query that carries a raw SQL string instead of built criteria, ordering or recursion settings.
 */
using System;
using DalveRo.Search.OM;

namespace DalveRo.Search
{
    public class SqlQuery : Query
    {
        public string Sql { set; get; }

        /// <summary>
        /// Returns a one-element array that holds Sql unchanged, even when Sql is null.
        /// </summary>
        public string[] toSql()
        {
            return new string[] { Sql };
        }

        #region Not Implemented

        /// <summary>
        /// Each of these members throws NotImplementedException, so callers of this type can rely
        /// only on Sql and toSql.
        /// </summary>
        public ISearchCriterion Criterion
        {
            get
            {
                throw new NotImplementedException("Criteria");
            }
        }

        public SearchOrderByField[] OrderByFields
        {
            get
            {
                throw new NotImplementedException("OrderByFields");
            }
        }

        public bool Recursive
        {
            get
            {
                throw new NotImplementedException("Recursive");
            }
        }

        #endregion
    }
}
