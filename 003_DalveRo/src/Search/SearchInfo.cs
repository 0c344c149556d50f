using System;

namespace DalveRo.Search
{
    /// <summary>
    /// A named search as the search dialog and the saved-search file keep it.
    /// </summary>
    public class SearchInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public int MaxResults { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        public Query Query { get; set; }
    }
}
