using System;
using System.Collections.Generic;
using DalveRo.Search;

namespace DalveRo.Tests
{
    /// <summary>
    /// A data provider for tests that keeps its repository in memory.
    /// </summary>
    internal sealed class MemoryDataProvider : IDataProvider
    {
        public MemoryDataProvider(string repositoryUrl)
        {
            RepositoryUrl = repositoryUrl;
        }

        public string UserName { get; set; }
        public Dictionary<string, string> Versions = new Dictionary<string, string>();
        public string RepositoryUrl { get; private set; }

        public string configure(string privateData, string url, object objectFactory) { throw new NotSupportedException(); }
        public void initialize() { throw new NotSupportedException(); }
        public bool reconfigure(string url) { throw new NotSupportedException(); }
        public bool isInitialized() { throw new NotSupportedException(); }
        public void shutdown() { throw new NotSupportedException(); }
        public bool login(string userName, string password, string optional) { throw new NotSupportedException(); }
        public void logoff() { throw new NotSupportedException(); }
        public bool isLoggedIn(string urn) { throw new NotSupportedException(); }
        public bool ensureLoggedIn(string urn) { throw new NotSupportedException(); }
        /// <summary>
        /// An id with "?version=" names one version of a document (type 1); the rest is its latest
        /// id.
        /// </summary>
        public string convertIdToLatest(string versionSpecificId) { return versionSpecificId.Split('?')[0]; }
        public int getIdType(string versionSpecificId) { return versionSpecificId.Contains("?version=") ? 1 : 0; }
        public bool isLatestId(string versionSpecificId) { throw new NotSupportedException(); }
        public string getLatestSpecificId(string latestId) { throw new NotSupportedException(); }
        public bool canReadFolder(string folderId) { throw new NotSupportedException(); }
        public bool canCreateFolder(string containingFolderId) { throw new NotSupportedException(); }
        public bool canCreateFolder(string containingFolderId, string newFolderName) { throw new NotSupportedException(); }
        public RepositoryNode createFolder(string containingFolderId, string newFolderName) { throw new NotSupportedException(); }
        public void setLockStatus(string docId, LockStatus lockStatus) { throw new NotSupportedException(); }
        public int getLockStatus(string id) { throw new NotSupportedException(); }
        public string getLockingAccount(string id) { throw new NotSupportedException(); }
        public void loadNewRepoFileInfo(string folderURN, RepositoryFile repoFile) { throw new NotSupportedException(); }
        public void loadRepoFileInfo(RepositoryFile repoFile) { throw new NotSupportedException(); }
        public bool canModifyFolder(string folderId) { throw new NotSupportedException(); }
        public void modifyFolder(string folderId, string op, params object[] args) { throw new NotSupportedException(); }
        public bool canDeleteFolder(string folderId) { throw new NotSupportedException(); }
        public void deleteFolder(string folderId) { throw new NotSupportedException(); }
        public void doCheckIn(string id, byte[] fileAsStream) { throw new NotSupportedException(); }
        public void doCheckOut(string id) { throw new NotSupportedException(); }
        public void doUndoCheckOut(string id) { throw new NotSupportedException(); }
        public string import(string folderId, string localFileName, string contentName, string itemClassName) { throw new NotSupportedException(); }
        public FetchInfo doFetch(string urn) { throw new NotSupportedException(); }
        public FetchInfo doFetch2(string urn, bool withContent) { return new FetchInfo { VersionId = Versions[convertIdToLatest(urn)] }; }
        public RepositoryNodeList getRepositoryList() { throw new NotSupportedException(); }
        public RepositoryNodeList getFolders(string folderId) { throw new NotSupportedException(); }
        public RepositoryNodeList getFiles(string folderId, object listOfRoles) { throw new NotSupportedException(); }
        public RepositoryNodeList getFilesAndFolders(string folderId, object listOfRoles) { throw new NotSupportedException(); }
        public bool getRepoNodeFromPath(string path, bool isDocument, object listOfRoles, ref RepositoryNode targetRepoNode) { throw new NotSupportedException(); }
        public string[] getItemClassNames(string urn, string contentType) { throw new NotSupportedException(); }
        public void invalidPathResolutionCache(string folderId) { throw new NotSupportedException(); }
        public void insertPathResolutionCacheEntry(string folderId, RepositoryNode repoNode) { throw new NotSupportedException(); }
        public RepositoryNodeList searchFiles(Query query) { throw new NotSupportedException(); }
        public object getCompleteFile(object file) { throw new NotSupportedException(); }
        public object getCustomProperties(string id) { throw new NotSupportedException(); }
        public void work(bool isOnline) { throw new NotSupportedException(); }
        public event EventHandler LoginFailed { add { } remove { } }
    }
}
