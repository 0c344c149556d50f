/*
 * Holds a repository tree node's name, id, type, attached data and path, with an external id that
 * falls back to the id and a check for special folder ids wrapped in '#'.
 */
using System;

namespace DalveRo
{
    public class RepositoryNode
    {
        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }
        public string Id
        {
            get { return fId; }
            set { fId = value; }
        }
        public RepositoryNodeType NodeType
        {
            get { return fNodetype; }
            set { fNodetype = value; }
        }
        public bool IsSpecialNode
        {
            // True for ids such as "#UNSAVED_SEARCH#"; a saved search id built from the prefix and
            // suffix below, like "#SAVED_SEARCH.x#", also qualifies.
            get { return !string.IsNullOrEmpty(Id) && Id.StartsWith("#") && Id.EndsWith("#"); }
        }
        public object Data { get; set; }
        public string RepoPath { get; set; }
        public string ExternalId
        {
            get { 
                // An empty external id counts as unset, just as null does.
                if (string.IsNullOrEmpty(externalId)) { return Id; }
                return externalId;
            }
            set { externalId = value; }
        }

        private string fName = String.Empty;
        private string fId = String.Empty;
        private RepositoryNodeType fNodetype;
        private string externalId = null;

        public const string UnsavedSearchFolderId = "#UNSAVED_SEARCH#";
        public const string SavedSearchesFolderId = "#SAVED_SEARCHES#";
        public const string CurrentSearchFolderId = "#CURRENT_SEARCH#";

        public const string SavedSearchPrefixFolderId = "#SAVED_SEARCH.";
        public const string SavedSearchSuffixFolderId = "#";

    }
}
