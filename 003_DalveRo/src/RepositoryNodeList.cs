using System;
using System.Collections.Generic;

namespace DalveRo
{
    /// <summary>
    /// The folders and files of one listing, as the data provider returns them.
    /// </summary>
    public class RepositoryNodeList : List<RepositoryNode>
    {
        public RepositoryNodeList()
        {
        }

        public RepositoryNodeList(int capacity) : base(capacity)
        {
        }

        public void add(RepositoryNode node)
        {
            Add(node);
        }

        /// <summary>
        /// Orders the nodes by name, ignoring case, as a folder tree shows them.
        /// </summary>
        public void sortByName()
        {
            Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
