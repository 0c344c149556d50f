/*
 * Declares the COM-visible contract of the repository behind the connector. It covers setup and
 * shutdown, login, conversion between version-specific and latest ids, folder and lock queries,
 * check-in and check-out, fetches and listings. Listings come back as a RepositoryNodeList,
 * fetches as a FetchInfo, and a failed login is announced through the LoginFailed event.
 */
using System;
using System.Runtime.InteropServices;
using DalveRo.Search;

namespace DalveRo
{
    /// <summary>
    /// The repository behind the connector: login, folders and files, versions, locks and search.
    /// The connector creates the provider through its ProgId and works only through this interface.
    /// </summary>
    // GUID newly generated; no interface id for it is in the files.
    [ComVisible(true)]
    [Guid("C265E8AF-03F3-461B-83F9-1DE13E93A46E")]
    public interface IDataProvider
    {
        string UserName { get; }
        string RepositoryUrl { get; }

        string configure(string privateData, string url, object objectFactory);
        void initialize();
        bool reconfigure(string url);
        bool isInitialized();
        void shutdown();

        void logoff();
        bool ensureLoggedIn(string urn);

        /// <summary>
        /// A version-specific id names one version and a latest id follows the newest one; these
        /// three methods convert between the two forms.
        /// </summary>
        string convertIdToLatest(string versionSpecificId);
        int getIdType(string versionSpecificId);
        string getLatestSpecificId(string latestId);

        bool canReadFolder(string folderId);
        bool canCreateFolder(string containingFolderId);
        /// <summary>
        /// This overload also takes the name of the folder to create.
        /// </summary>
        bool canCreateFolder(string containingFolderId, string newFolderName);
        RepositoryNode createFolder(string containingFolderId, string newFolderName);
        /// <summary>
        /// Takes a LockStatus while getLockStatus returns an int, where -1 means locked by the
        /// current user, 1 by another user and 0 not locked.
        /// </summary>
        void setLockStatus(string docId, LockStatus lockStatus);
        int getLockStatus(string id);
        string getLockingAccount(string id);
        void loadNewRepoFileInfo(string folderURN, RepositoryFile repoFile);
        void loadRepoFileInfo(RepositoryFile repoFile);
        void modifyFolder(string folderId, string op, params object[] args);

        void doCheckIn(string id, Byte[] fileAsStream);
        void doCheckOut(string id);
        void doUndoCheckOut(string id);
        string import(string folderId, string localFileName, string contentName, string itemClassName);
        FetchInfo doFetch(string urn);
        /// <summary>
        /// doFetch2 adds a flag for whether the content is fetched along with the information.
        /// </summary>
        FetchInfo doFetch2(string urn, bool withContent);

        RepositoryNodeList getRepositoryList();
        RepositoryNodeList getFolders(string folderId);
        RepositoryNodeList getFiles(string folderId, object listOfRoles);
        RepositoryNodeList getFilesAndFolders(string folderId, object listOfRoles);
        /// <summary>
        /// The node found comes back through the ref argument, and the bool says whether the path
        /// resolved.
        /// </summary>
        bool getRepoNodeFromPath(string path, bool isDocument, object listOfRoles, ref RepositoryNode targetRepoNode);
        string[] getItemClassNames(string urn, string contentType);
        void invalidPathResolutionCache(string folderId);
        void insertPathResolutionCacheEntry(string folderId, RepositoryNode repoNode);
        RepositoryNodeList searchFiles(Query query);

        event EventHandler LoginFailed;
    }
}
