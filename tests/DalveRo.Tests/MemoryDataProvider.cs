/*
 * An IDataProvider kept in memory for tests. Folder ids are folder names joined by '/', starting
 * at a root folder that has no parent; files take a URL under the repository as their id. Content,
 * Locks and Versions are public dictionaries that tests seed and read directly. CreatedFolders
 * records each createFolder call in order. Members not implemented throw NotSupportedException, so
 * an unexpected call fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalveRo.Search;

namespace DalveRo.Tests
{
    /// <summary>
    /// A data provider for tests that keeps its repository in memory: folders by id ("Docs/sub"),
    /// documents by URL, with their content and lock status (1 another user's, -1 mine).
    /// </summary>
    internal sealed class MemoryDataProvider : IDataProvider
    {
        public MemoryDataProvider(string repositoryUrl)
        {
            RepositoryUrl = repositoryUrl;
        }

        public Dictionary<string, RepositoryNodeList> Children = new Dictionary<string, RepositoryNodeList>();
        public Dictionary<string, byte[]> Content = new Dictionary<string, byte[]>();
        public Dictionary<string, int> Locks = new Dictionary<string, int>();
        public List<string> CreatedFolders = new List<string>();

        public RepositoryNode addFolder(string parentId, string name)
        {
            // A root folder's id is its name; a child's id is the parent id, "/" and its name,
            // e.g. "Docs/specs". The parent must already be in Children, or the lookup throws
            // KeyNotFoundException.
            RepositoryNode folder = new RepositoryNode { Id = parentId == null ? name : parentId + "/" + name, Name = name };
            if (parentId != null)
            {
                Children[parentId].add(folder);
            }
            // Each folder starts with an empty list, so it can be listed before anything is added.
            // Adding the same id again replaces its list.
            Children[folder.Id] = new RepositoryNodeList();
            return folder;
        }

        public string addFile(string folderId, string name, byte[] content)
        {
            RepositoryFile file = new RepositoryFile { Id = RepositoryUrl + "/" + folderId + "/" + name, Name = name };
            Children[folderId].add(file);
            Content[file.Id] = content;
            return file.Id;
        }

        public string UserName { get; set; }
        public Dictionary<string, string> Versions = new Dictionary<string, string>();
        public string RepositoryUrl { get; private set; }

        public string configure(string privateData, string url, object objectFactory) { throw new NotSupportedException(); }
        public void initialize() { throw new NotSupportedException(); }
        public bool reconfigure(string url) { throw new NotSupportedException(); }
        public bool isInitialized() { throw new NotSupportedException(); }
        public void shutdown() { throw new NotSupportedException(); }
        public void logoff() { throw new NotSupportedException(); }
        public bool ensureLoggedIn(string urn) { throw new NotSupportedException(); }
        /// <summary>
        /// An id with "?version=" names one version of a document (type 1); the rest is its latest
        /// id.
        /// </summary>
        public string convertIdToLatest(string versionSpecificId) { return versionSpecificId.Split('?')[0]; }
        public int getIdType(string versionSpecificId) { return versionSpecificId.Contains("?version=") ? 1 : 0; }
        public string getLatestSpecificId(string latestId) { throw new NotSupportedException(); }
        public bool canReadFolder(string folderId) { throw new NotSupportedException(); }
        public bool canCreateFolder(string containingFolderId) { throw new NotSupportedException(); }
        public bool canCreateFolder(string containingFolderId, string newFolderName) { throw new NotSupportedException(); }
        public RepositoryNode createFolder(string containingFolderId, string newFolderName)
        {
            // Recorded as "parent + name" before the folder is made; the import tests compare
            // these strings.
            CreatedFolders.Add(containingFolderId + " + " + newFolderName);
            return addFolder(containingFolderId, newFolderName);
        }
        public void setLockStatus(string docId, LockStatus lockStatus) { throw new NotSupportedException(); }
        /// <summary>
        /// An id missing from Locks gives the default 0, unlocked.
        /// </summary>
        public int getLockStatus(string id) { int status; Locks.TryGetValue(id, out status); return status; }
        public string getLockingAccount(string id) { throw new NotSupportedException(); }
        public void loadNewRepoFileInfo(string folderURN, RepositoryFile repoFile) { throw new NotSupportedException(); }
        public void loadRepoFileInfo(RepositoryFile repoFile) { throw new NotSupportedException(); }
        public void modifyFolder(string folderId, string op, params object[] args) { throw new NotSupportedException(); }
        public void doCheckIn(string id, byte[] fileAsStream)
        {
            // Check-in needs my own lock (-1). It then stores the content and clears the lock to
            // 0.
            if (getLockStatus(id) != -1) throw new ConnectorException("not checked out by me: " + id);
            Content[id] = fileAsStream;
            Locks[id] = 0;
        }
        public void doCheckOut(string id)
        {
            // Only another user's lock blocks a checkout, so checking out a document that is
            // already mine succeeds.
            if (getLockStatus(id) == 1) throw new ConnectorException("checked out by another user: " + id);
            Locks[id] = -1;
        }
        public void doUndoCheckOut(string id) { throw new NotSupportedException(); }
        /// <summary>
        /// The item class is ignored; the local file's bytes become a new document named
        /// contentName.
        /// </summary>
        public string import(string folderId, string localFileName, string contentName, string itemClassName) { return addFile(folderId, contentName, File.ReadAllBytes(localFileName)); }
        /// <summary>
        /// An unknown id throws KeyNotFoundException from the dictionary.
        /// </summary>
        public FetchInfo doFetch(string urn) { return new FetchInfo { Data = Content[urn] }; }
        /// <summary>
        /// Only the version is filled in. It is looked up by the latest id, so a version-specific
        /// id gives the document's current version. withContent is ignored.
        /// </summary>
        public FetchInfo doFetch2(string urn, bool withContent) { return new FetchInfo { VersionId = Versions[convertIdToLatest(urn)] }; }
        public RepositoryNodeList getRepositoryList() { throw new NotSupportedException(); }
        public RepositoryNodeList getFolders(string folderId) { return select(folderId, false); }
        public RepositoryNodeList getFiles(string folderId, object listOfRoles) { return select(folderId, true); }

        private RepositoryNodeList select(string folderId, bool files)
        {
            RepositoryNodeList selected = new RepositoryNodeList();
            foreach (RepositoryNode node in Children[folderId])
            {
                // Keeps files when files is true and folders otherwise, in the order they were
                // added.
                if ((node is RepositoryFile) == files) selected.add(node);
            }
            return selected;
        }
        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes the provider's tree.
        /// </summary>
        public RepositoryNodeList getFilesAndFolders(string folderId, object listOfRoles) { return Children[folderId]; }
        public bool getRepoNodeFromPath(string path, bool isDocument, object listOfRoles, ref RepositoryNode targetRepoNode) { throw new NotSupportedException(); }
        public string[] getItemClassNames(string urn, string contentType) { throw new NotSupportedException(); }
        public void invalidPathResolutionCache(string folderId) { throw new NotSupportedException(); }
        public void insertPathResolutionCacheEntry(string folderId, RepositoryNode repoNode) { throw new NotSupportedException(); }
        public RepositoryNodeList searchFiles(Query query) { throw new NotSupportedException(); }
        /// <summary>
        /// Subscriptions are ignored, and the event is never raised.
        /// </summary>
        public event EventHandler LoginFailed { add { } remove { } }
    }
}
