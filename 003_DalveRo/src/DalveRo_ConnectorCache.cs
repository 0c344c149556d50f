/*
 * Keeps local copies of back-end documents in a per-user folder on disk, with a CacheManager
 * tracking the records and an IDataProvider handling locks, fetches and check-ins. The constructor
 * picks the base folder. After that, registerUser must run to create the user folder and the
 * CacheManager, and configure must run to supply the data provider, before any lookup or version
 * operation. getFileById chooses between returning a cached record, keeping or archiving a
 * checked-out working copy, or fetching through addFileToCache, which builds the file name and
 * stores the bytes. Check-in and undo-checkout drop the working copy and re-fetch a view copy with
 * refreshMode set, and the bulk operations walk the LatestIdInfo entries and report each
 * document's outcome. CacheRecordStore, LatestIdInfo and CacheRecord are serializable data holders
 * for those records.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using DalveRo.Operations;
using System.Reflection;
using DalveRo.Commons;

namespace DalveRo
{
    public sealed class ConnectorCache : IConnectorCache
    {
        #region Static fields
        /// <summary>
        /// Static, so every ConnectorCache instance shares it; it holds the last ResourceInfo
        /// returned by getFileByIdFromCache or getFileById, except that the empty result for an
        /// uncached id in getFileByIdFromCache is returned without being stored here.
        /// </summary>
        public static ResourceInfo sResourceInfo;
        #endregion

        #region Constants

        /// <summary>
        /// Lock codes compared with fDataProvider.getLockStatus; LOCK_STATUS_ME marks a lock held
        /// by the current user, and getLockStatus below returns only this value or
        /// LOCK_STATUS_UNKNOWN.
        /// </summary>
        private const Int32 LOCK_STATUS_UNKNOWN = 0;
        private const Int32 LOCK_STATUS_ME = -1;
        /// <summary>
        /// Compared with fDataProvider.getIdType to tell a specific-version id from a latest id, in
        /// parseId and in getFileById.
        /// </summary>
        private const Int32 SPECIFIC = 1;
        /// <summary>
        /// addFileToCache cuts longer names to this many characters; the cut tail is fed into the
        /// name hash, so two names that share their first 75 characters still end up with different
        /// hashes.
        /// </summary>
        private const Int32 cMaxFileNameLengthToUse = 75;
        /// <summary>
        /// Appended after the user name so fBasePath keeps ending in a separator.
        /// </summary>
        private const String cPathSeparator = "\\";
        private const String cUnderScore = "_";
        private const Char cDot = '.';
        private const Char cDash = '-';
        /// <summary>
        /// Appended as "_v" to view-only copies, so the view copy and the edit copy of one version
        /// get different file names.
        /// </summary>
        private const String cViewOnlyFlag = "v";
        /// <summary>
        /// Caption of the warning boxes shown when a working copy is archived.
        /// </summary>
        private const String cPRODUCT = "DalveRo Author Enterprise";

        #endregion

        #region Member fields
        
        /// <summary>
        /// Set by configure; every back-end call goes through it, so configure must have run before
        /// any of them.
        /// </summary>
        private IDataProvider fDataProvider;
        /// <summary>
        /// Starts as the shared cache root and becomes the user's subfolder after registerUser; it
        /// ends in a separator because folder and file names are appended to it directly.
        /// </summary>
        private String fBasePath;
        /// <summary>
        /// Null until registerUser creates it; all record lookups go through it.
        /// </summary>
        private CacheManager fCacheManager;

        #endregion

        /**
         * Constructor.
         */
        public ConnectorCache()
        {
            // Off by default, so getFileById may return a cached copy whose version matches the
            // server; doCheckIn and doUndoCheckOut switch it on briefly to force a re-fetch.
            this.refreshMode = false;
            this.initaliseBasePath();
        }

        /// <summary>
        /// Only when refreshing files in cache set this property to true.
        /// </summary>
        public Boolean refreshMode
        {
            get;
            set;
        }

        private void initaliseBasePath()
        {
            fBasePath = Module.Instance.CachePath;
            // An empty CachePath from Module selects the default location under the machine-wide
            // application data folder, giving "<CommonApplicationData>\DalveRo\XMConector_Cache\".
            if (fBasePath.Equals(""))
            {
                String appData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                fBasePath = appData + "\\DalveRo\\XMConector_Cache\\";
            }
            // The folder is created up front so registerUser can add the user subfolder beneath
            // it.
            DirectoryInfo localConnectorCacheFolder = new DirectoryInfo(fBasePath);
            if (!localConnectorCacheFolder.Exists)
            {
                localConnectorCacheFolder.Create();
            }
        }

        #region IConnectorCache Members

        /// <summary>
        /// Should be called in plug-in configure method.
        /// </summary>
        /// <param name="userName"></param>
        public void registerUser(String userName)
        {
            // The base folder is checked again because it may have been removed since the
            // constructor created it.
            DirectoryInfo localConnectorCacheFolder = new DirectoryInfo(fBasePath);
            if (!localConnectorCacheFolder.Exists)
            {
                localConnectorCacheFolder.Create();
            }
            //Log - this path should be checked outside of this class.
            fBasePath = fBasePath + userName.ToLower() + cPathSeparator;
            // For user "Alice" the path becomes base + "alice\"; lower-casing keeps one folder per
            // user however the name is typed.
            localConnectorCacheFolder = new DirectoryInfo(fBasePath);
            if (!localConnectorCacheFolder.Exists)
            {
                localConnectorCacheFolder.Create();
            }
            // The CacheManager is rooted at the user folder, so each user's records and files are
            // kept apart.
            fCacheManager = new CacheManager(fBasePath);
        }

        public String configure(String xmlConfiguration,
                IDataProvider dataProvider, ILogger logger)
        {
            // Only the data provider is stored; the method returns an empty string.
            fDataProvider = dataProvider;
            return "";
        }

        /// <summary>
        /// Returns the cached file for the id, fetching it again when the
        /// cached version differs from the back-end version.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="openForEdit"></param>
        /// <returns></returns>
        public ResourceInfo getFileByIdFromCache(String id, Boolean openForEdit)
        {
            String specificId;
            String latestId;
            Boolean isSpecificId;

            // parseId yields a null specificId for a latest id, so the branch below must pick the
            // lookup that matches the id type.
            parseId(id, out isSpecificId, out specificId, out latestId);
            CacheRecord cacheRecord;
            if (isSpecificId)
            {
                cacheRecord = fCacheManager.getRecordBySpecificId(specificId, openForEdit);
            }
            else
            {
                cacheRecord = fCacheManager.getRecordByLatestId(latestId, openForEdit);
            }

            // When there is no record in the requested mode, the view record is tried instead;
            // setting openForEdit to false also makes the re-fetch further down produce a view
            // copy without checking the document out.
            if (cacheRecord == null)
            {
                openForEdit = false;
                if (isSpecificId)
                {
                    cacheRecord = fCacheManager.getRecordBySpecificId(specificId, openForEdit);
                }
                else
                {
                    cacheRecord = fCacheManager.getRecordByLatestId(latestId, openForEdit);
                }

            }

            if (cacheRecord != null)
            {
                // either it's checked out and regardless of the version
                // just give the file back which we have since it's checked
                // out by me
                if (cacheRecord.IsCheckedOut)
                {
                    sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                    return sResourceInfo;
                }
                // or it's not checked out and is the latest version
                // so give back that

                FetchInfo fetchInfo = this.fDataProvider.doFetch2(id, false);
                // The server's version of the id is compared with the cached one. A match outside
                // refreshMode returns the cached file without a download. An empty server version,
                // a mismatch or refreshMode falls through to a fresh fetch.
                if (!this.refreshMode && !string.IsNullOrEmpty(fetchInfo.VersionId) && cacheRecord != null && fetchInfo.VersionId.Equals(cacheRecord.Version))
                {
                    Module.log("latestSpecificId: " + id + " : " + cacheRecord.FilePath);
                    sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                    return sResourceInfo;
                }

                // addFileToCache stores a new copy under a name that contains the server version;
                // for example, cached "1.2" against server "1.3" gives a new file with "_1-3" in
                // its name.
                cacheRecord = addFileToCache(id, openForEdit, true);
                Module.log("opening for edit: " + openForEdit +
                    ", file path: " + cacheRecord.FilePath);
                sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                return sResourceInfo;
            }

            // ok, we didn't find it it's either not checked out and there is a newer version
            // or there is no corresponding cache record

            return new ResourceInfo(String.Empty, String.Empty, String.Empty);
        }

        /// <summary>
        /// Compares "major.minor" version strings numerically by their first two dot-separated
        /// parts and returns -1, 0 or 1. A null or empty version sorts below any other, and a part
        /// that fails to parse counts as 0 because double.TryParse sets its out value to 0 on
        /// failure. Example: "1.10" against "1.9" has equal majors 1 and 1, then minors 10 and 9,
        /// so the result is 1; "2" against "1.5" gives 1 on the major alone; "1.2.3" against
        /// "1.2.7" gives 0 because third parts are ignored.
        /// </summary>
        private static Int32 CompareVersion(String version1, String version2)
        {
            if(string.IsNullOrEmpty(version1) && string.IsNullOrEmpty(version2))
                return 0;
            if(string.IsNullOrEmpty(version1))
                return -1;
            if(string.IsNullOrEmpty(version2))
                return 1;

            var m1 = string.Empty;
            var n1 = string.Empty;
            var m2 = string.Empty;
            var n2 = string.Empty;

            Double d1, dd1, d2, dd2;
            var parts = version1.Split(new[] {'.'});
            if(parts.Length >= 1)
            {
                m1 = parts[0];
            }

            if(parts.Length >= 2)
            {
                n1 = parts[1];
            }

            var parts2 = version2.Split(new []{'.'});
            if(parts2.Length >= 1)
            {
                m2 = parts2[0];
            }

            if(parts2.Length >= 2)
            {
                n2 = parts2[1];
            }

            // d1 and dd1 hold the two major parts and d2 and dd2 the two minor parts; the minors
            // are compared only when the majors are equal.
            double.TryParse(m1, out d1);
            double.TryParse(m2, out dd1);
            if(d1 < dd1)
            {
                return -1;
            }

            if(d1 > dd1)
            {
                return 1;
            }

            double.TryParse(n1, out d2);
            double.TryParse(n2, out dd2);
            if(d2 < dd2)
            {
                return -1;
            }
            
            if(d2 > dd2)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Fetches a file into the cache.  If the file is already in the cache
        /// returns the cache version unless the 'id' is not the last version,
        /// in this case a new version is fetched.
        /// This is opened in view mode unless 'openForEdit' is true AND
        /// the current user is the user that has checked out that document.
        /// 
        /// If another user has checked the document out then it is opened in 
        /// view mode.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="openForEdit"></param>
        public ResourceInfo getFileById(String id, Boolean openForEdit, Boolean getLatest)
        {
            Module.log("ConnectorCache.getFileById - start");
            try
            {
                String specificId;
                String latestId;
                Boolean isSpecificId;

                CacheRecord cacheRecord;

                parseId(id, out isSpecificId, out specificId, out latestId);
                Module.log(new Logger.LogTuple("isSpecificId", isSpecificId.ToString(), true).ToString() +
                    new Logger.LogTuple("specificId", specificId, true).ToString() +
                    new Logger.LogTuple("latestId", latestId, true).ToString());
                // The server lock state is read once at the start and reused for every decision
                // below, so it reflects the server before any checkout or undo that this call
                // makes.
                Int32 lockStatus = this.fDataProvider.getLockStatus(id);
                // A view request for a document the user has checked out returns the edit record
                // (looked up with true) as long as the server still reports the lock as the
                // user's, so the user sees the working copy instead of the server version.
                if(!openForEdit)
                {
                    var viewOnlyRecord = fCacheManager.getRecordByLatestId(latestId, true);
                    if(viewOnlyRecord != null && viewOnlyRecord.IsCheckedOut && lockStatus == LOCK_STATUS_ME)
                    {
                        sResourceInfo = new ResourceInfo(viewOnlyRecord.SpecificId, viewOnlyRecord.LatestId, viewOnlyRecord.FilePath);
                        return sResourceInfo;
                    }
                }

                // openForEdit selects whether the edit record or the view record is looked up.
                if (isSpecificId)
                {
                    cacheRecord = fCacheManager.getRecordBySpecificId(specificId, openForEdit);
                }
                else
                {
                    cacheRecord = fCacheManager.getRecordByLatestId(latestId, openForEdit);
                }
                String latestSpecificId = null;
                // When nothing is cached under the given id and the latest version is wanted, the
                // server's newest specific id is converted to its latest form through
                // ConnectorIdFactory and looked up again, so a record kept under that derived
                // latest id is still found.
                if (cacheRecord == null)
                {
                    if (getLatest)
                    {
                        latestSpecificId = fDataProvider.getLatestSpecificId(latestId);
                        String latestSpecificId2L = Module.Instance.ConnectorIdFactory(latestSpecificId).toLatest();
                        cacheRecord = fCacheManager.getRecordByLatestId(latestSpecificId2L, openForEdit);
                    }
                }

                // I have checked the file out so open it
                if (cacheRecord != null && cacheRecord.IsCheckedOut)
                {
                    // A checked-out working copy is compared with the server's newest version; a
                    // compareResult below 0 means the cached copy is older.
                    Module.log("id is checked out: " + cacheRecord.FilePath);
                    sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                    latestSpecificId = this.fDataProvider.getLatestSpecificId(latestId);
                    FetchInfo fetchInfo = this.fDataProvider.doFetch2(latestSpecificId, false);
                    Int32 compareResult = CompareVersion(cacheRecord.Version, fetchInfo.VersionId);
                    // With getLatest, the working copy is kept only while the server lock is still
                    // the user's and its version is not older. Otherwise it is archived, the
                    // checkout is undone and a warning names the archive path, and the code then
                    // falls through to fetch again. Example: cached "1.2", server "1.3" and a lock
                    // held by the user give compareResult -1, so the copy is archived. Without
                    // getLatest the working copy is returned as it is.
                    if (getLatest)
                    {
                        //CHECKOUT_ON_OLDER_VERSION
                        if (lockStatus != LOCK_STATUS_ME || (lockStatus == LOCK_STATUS_ME && compareResult < 0))
                        {
                            // The backup must come before doUndoCheckOut, which removes the record
                            // from the cache and re-fetches the document, so the user's edits
                            // survive at the returned backup path.
                            String backupFilePath = this.fCacheManager.backupCheckoutRecord(cacheRecord);
                            this.doUndoCheckOut(id);
                            if (lockStatus != LOCK_STATUS_ME)
                            {
                                System.Windows.MessageBox.Show(string.Format("The document was unlocked in server.\nThe server version will be used.\n\nThe current working version has been archived in \"{0}\"", backupFilePath),
                                    cPRODUCT, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(string.Format("The current working version of this file is older than the server version.\nThe server version will be used.\n\nThe current working version has been archived in \"{0}\"", backupFilePath),
                                    cPRODUCT, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            return sResourceInfo;
                        }
                    }
                    else
                    {
                        return sResourceInfo;
                    }
                }

                // An edit request that reaches this point goes to the server: addFileToCache
                // checks the document out and fetches a new working copy.
                if (openForEdit)
                {
                    cacheRecord = addFileToCache(id, openForEdit, getLatest);
                    if (cacheRecord == null)
                    {
                        // The failed fetch gives back the lock it took; a lock held before stays.
                        if (lockStatus != LOCK_STATUS_ME)
                            this.fDataProvider.doUndoCheckOut(id);
                        throw new ConnectorException("Cannot fetch '" + id + "'");
                    }
                    Module.log("opening for edit: " + cacheRecord.FilePath);
                    sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                    return sResourceInfo;
                }

                // With getLatest, the server's newest specific id and its version are looked up; a
                // version equal to the cached record's, outside refreshMode, returns the cached
                // file without a download.
                if (getLatest)
                {
                    latestSpecificId = this.fDataProvider.getLatestSpecificId(latestId);

                    FetchInfo fetchInfo = this.fDataProvider.doFetch2(latestSpecificId, false);
                    if (!this.refreshMode && !string.IsNullOrEmpty(fetchInfo.VersionId) && cacheRecord != null && fetchInfo.VersionId.Equals(cacheRecord.Version))
                    {
                        Module.log("latestSpecificId: " + latestSpecificId + " : " + cacheRecord.FilePath);
                        sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                        return sResourceInfo;
                    }

                    // When the provider's answer for the newest version is not a specific id, it
                    // is fetched as given and the latest-id map is updated.
                    if (this.fDataProvider.getIdType(latestSpecificId) != SPECIFIC)
                    {
                        // watch out for recursion here! - remind me why again this is dangerous? 
                        // it's because of the likelihood of making server calls from within here - dec/2/2010
                        String filePath = fetchAndUpdateMaps(latestSpecificId, openForEdit, getLatest, latestId);
                        sResourceInfo = new ResourceInfo(latestSpecificId, latestId, filePath);
                        return sResourceInfo;
                    }
                    else
                    {
                        // The cached record already is the newest specific version, so it is
                        // returned unchanged.
                        if (null != cacheRecord && latestSpecificId == cacheRecord.SpecificId)
                        {
                            Module.log("latestSpecificId: " + latestSpecificId + " : " + cacheRecord.FilePath);
                            sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                            return sResourceInfo;
                        }
                        else
                        {
                            // check whether the actual latest specific version is already in the cache
                            CacheRecord latestSpecificRecord = fCacheManager.getRecordBySpecificId(latestSpecificId, openForEdit);

                            // The newest version is cached but may be filed under a different
                            // latest id; updateLatestIdMap links the requested latestId to it, so
                            // the next lookup by that id finds it.
                            if (latestSpecificRecord != null)
                            {
                                if (latestSpecificRecord.LatestId != latestId)
                                {
                                    fCacheManager.updateLatestIdMap(latestId, latestSpecificId, latestSpecificRecord.LatestId, openForEdit);
                                }

                                Module.log(2,
                                    "we have a record of the actual latest version: " + latestSpecificRecord.FilePath);
                                sResourceInfo = new ResourceInfo(latestSpecificRecord.SpecificId, latestSpecificRecord.LatestId, latestSpecificRecord.FilePath);
                                return sResourceInfo;
                            }
                            else
                            {
                                // The newest version is not cached at all, so it is fetched and
                                // mapped; after a failed fetch, fetchAndUpdateMaps returns an
                                // empty path, and that empty path is returned as the file path.
                                String filePath = fetchAndUpdateMaps(latestSpecificId, openForEdit, getLatest, latestId);
                                sResourceInfo = new ResourceInfo(latestSpecificId, latestId, filePath);
                                return sResourceInfo;
                            }
                        }

                    }
                }
                else
                {
                    // Without getLatest, any cached record is accepted. An uncached specific id
                    // fetches that exact version, an uncached latest id fetches whatever the
                    // server serves for it, and a failed fetch throws ConnectorException.
                    if (isSpecificId)
                    {
                        if (null == cacheRecord)
                        {
                            cacheRecord = addFileToCache(specificId, openForEdit, getLatest);
                        }
                        if (cacheRecord == null)
                        {
                            throw new ConnectorException("Cannot fetch '" + id + "'");
                        }
                        Module.log("we don't care about the latest and are passed a specific id: " +
                            cacheRecord.FilePath);
                        sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                        return sResourceInfo;
                    }
                    else
                    {
                        if (null == cacheRecord)
                        {
                            cacheRecord = addFileToCache(latestId, openForEdit, getLatest);
                        }
                        if (cacheRecord == null)
                        {
                            throw new ConnectorException("Cannot fetch '" + id + "'");
                        }
                        Module.log("we don't care about the latest and are passed a latest id: " + cacheRecord.FilePath);
                        sResourceInfo = new ResourceInfo(cacheRecord.SpecificId, cacheRecord.LatestId, cacheRecord.FilePath);
                        return sResourceInfo;

                    }
                }
            }
            finally
            {
                // The end marker is logged in finally so it appears even when the method throws.
                Module.log("ConnectorCache.getFileById - end");
            }
        }

        /// <summary>
        /// Determines whether or not it can associate this file with an existing item.
        /// If this file is in the cache, it can, otherwise it is unknown.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Boolean canRecoverFromFilePath(String filePath)
        {
            // True only when the cache manager maps the path back to an id.
            return (this.fCacheManager.getIdFromFilePath(filePath) != null);
        }

        public String getIdFromFilePath(String filePath)
        {
            return this.fCacheManager.getIdFromFilePath(filePath);
        }

        public void work(Boolean isOnline)
        {
        }

        /// <summary>
        /// Answered from the local cache alone, with no server call; a lock held by another user
        /// shows as LOCK_STATUS_UNKNOWN.
        /// </summary>
        public Int32 getLockStatus(String id)
        {
            int returnValue = LOCK_STATUS_UNKNOWN;

            if (this.fCacheManager.isCheckedOut(id))
            {
                returnValue = LOCK_STATUS_ME;
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the cached file to the back-end.
        /// </summary>
        /// <param name="id"></param>
        public void doCheckIn(String id)
        {
            Boolean isSpecificId;
            String specificId;
            String latestId;

            parseId(id, out isSpecificId, out specificId, out latestId);
            String filePath = fCacheManager.getFilePathFromId(specificId, latestId, true, false);
            // The working copy must exist on disk; a missing file throws before anything is sent
            // to the server.
            if (!File.Exists(filePath))
            {
                String exMessage = string.Format("doCheckIn: Cannot checkin for id: {0}.  Working copy {1} does not exist in cache", id, filePath);
                throw new ConnectorException(exMessage);
            }

            // The whole file is read into memory and sent as one byte array; FileShare.Read lets
            // other readers keep the file open meanwhile.
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            Byte[] data = new Byte[fileStream.Length];
            fileStream.Read(data, 0, (int)fileStream.Length);
            fileStream.Close();
            // The record is dropped only after the server call returns, so a check-in that throws
            // leaves the working copy and its record in place.
            fDataProvider.doCheckIn(id, data);
            fCacheManager.remove(specificId, latestId, true, false);
            // refreshMode forces getFileById past its version-match shortcut, so a fresh view copy
            // of the checked-in version is fetched; the finally clause switches it off even when
            // that fetch throws.
            this.refreshMode = true;
            try
            {
                getFileById(id, false, true);
            }
            finally
            {
                this.refreshMode = false;
            }
        }

        public void doCheckOut(String id)
        {
            fDataProvider.doCheckOut(id);
        }

        public void doUndoCheckOut(String id)
        {
            Boolean isSpecificId;
            String specificId;
            String latestId;

            parseId(id, out isSpecificId, out specificId, out latestId);

            // A failed server undo is tolerated when the document turns out not to be locked by
            // the user any more: the id is fetched again, and the exception is rethrown only if
            // the lock is still the user's.
            try
            {
                fDataProvider.doUndoCheckOut(id);
            }
            catch (ConnectorException ex)
            {
                this.fDataProvider.doFetch2(id, false);
                if (this.fDataProvider.getLockStatus(id) == LOCK_STATUS_ME)
                {
                    throw ex;
                }
            }

            // The working copy record is dropped and a view copy is re-fetched with refreshMode
            // on, as in doCheckIn.
            this.fCacheManager.remove(specificId, latestId, true, false);
            this.refreshMode = true;
            try
            {
                this.getFileById(id, false, true);
            }
            finally
            {
                this.refreshMode = false;
            }
        }
        /// <summary>
        /// Folder membership is a prefix test on id text: a cached document counts as in the folder
        /// when any of its alias ids starts with folderId. Only documents with a view copy are
        /// refreshed, through getFileById with getLatest and without refreshMode, so copies whose
        /// version matches the server are kept.
        /// </summary>
        public void refreshLatestViewOnlyFilesInFolder(String folderId, IOperationMonitor monitor)
        {
            LatestIdInfo [] latestIdInfos = fCacheManager.getLatestIdInfos();
            Boolean isFileFromTargetFolder;
            foreach (LatestIdInfo latestInfo in latestIdInfos)
            {
                isFileFromTargetFolder = false;
                foreach (String idInAlias in latestInfo.Aliases.Values)
                {
                    if (idInAlias.StartsWith(folderId))
                    {
                        isFileFromTargetFolder = true;
                        break;
                    }
                }
                if (isFileFromTargetFolder)
                {
                    if (latestInfo.ViewedRecord != null)
                    {
                        if (monitor != null)
                        {
                            monitor.setStatus(string.Format("Refresh \"{0}\" ...", latestInfo.ViewedRecord.LatestId));
                        }
                        getFileById(latestInfo.ViewedRecord.LatestId, false, true);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same folder filter as refreshLatestViewOnlyFilesInFolder, applied to
        /// checked-out records. Each undo is attempted separately, and a ConnectorException becomes
        /// a failed report entry instead of stopping the loop, while any other exception ends the
        /// whole run.
        /// </summary>
        public void doUndoCheckOutInFolder(String folderId, IOperationMonitor monitor, out VersionOperationReport versionOperationReport)
        {
            versionOperationReport = new VersionOperationReport();

            LatestIdInfo[] latestIdInfos = fCacheManager.getLatestIdInfos();
            Boolean isFileFromTargetFolder;
            foreach (LatestIdInfo latestInfo in latestIdInfos)
            {
                isFileFromTargetFolder = false;
                foreach (String idInAlias in latestInfo.Aliases.Values)
                {
                    if (idInAlias.StartsWith(folderId))
                    {
                        isFileFromTargetFolder = true;
                        break;
                    }
                }
                if (isFileFromTargetFolder)
                {
                    if (latestInfo.CheckedOutRecord != null)
                    {
                        if (monitor != null)
                        {
                            monitor.setStatus(string.Format("Undo Checkout \"{0}\" ...", latestInfo.CheckedOutRecord.LatestId));
                        }
                        String message = "";
                        Boolean success = true;
                        // The latest id serves both as the undo argument and as the report entry's
                        // id.
                        String curId = latestInfo.CheckedOutRecord.LatestId;
                        try
                        {
                            this.doUndoCheckOut(latestInfo.CheckedOutRecord.LatestId);
                        }
                        catch (ConnectorException ex)
                        {
                            message = ex.Message;
                            success = false;
                        }
                        VersionOperationReportEntry versionOperationReportEntry = new VersionOperationReportEntry(curId, success, message);
                        versionOperationReport.AddEntry(versionOperationReportEntry);
                    }
                }
            }
        }
        /// <summary>
        /// Checks in every checked-out record in the cache, with no folder filter; failures are
        /// collected as in doUndoCheckOutInFolder, and each successful check-in also re-fetches a
        /// view copy through doCheckIn.
        /// </summary>
        public void doCheckInAll(IOperationMonitor monitor, out VersionOperationReport versionOperationReport)
        {
            versionOperationReport = new VersionOperationReport();

            LatestIdInfo [] latestIdInfos = fCacheManager.getLatestIdInfos();
            foreach (LatestIdInfo latestInfo in latestIdInfos)
            {
                if (latestInfo.CheckedOutRecord != null)
                {
                    if (monitor != null)
                    {
                        monitor.setStatus(string.Format("Check in \"{0}\" ...", latestInfo.CheckedOutRecord.LatestId));
                    }
                    String message = "";
                    Boolean success = true;
                    String curId = latestInfo.CheckedOutRecord.LatestId;
                    try
                    {
                        this.doCheckIn(curId);
                    }
                    catch (ConnectorException ex)
                    {
                        message = ex.Message;
                        success = false;
                    }
                    VersionOperationReportEntry versionOperationReportEntry = new VersionOperationReportEntry(curId, success, message);
                    versionOperationReport.AddEntry(versionOperationReportEntry);
                }
            }
        }

        /// <summary>
        /// Undoes every checkout in the cache and reports each outcome the same way as
        /// doCheckInAll.
        /// </summary>
        public void doUndoCheckOutAll(IOperationMonitor monitor, out VersionOperationReport versionOperationReport)
        {
            versionOperationReport = new VersionOperationReport();
            
            LatestIdInfo [] latestIdInfos = fCacheManager.getLatestIdInfos();
            foreach (LatestIdInfo latestInfo in latestIdInfos)
            {
                if (latestInfo.CheckedOutRecord != null)
                {
                    if (monitor != null)
                    {
                        monitor.setStatus(string.Format("Undo check out \"{0}\" ...", latestInfo.CheckedOutRecord.LatestId));
                    }
                    String message = "";
                    Boolean success = true;
                    String curId = latestInfo.CheckedOutRecord.LatestId;
                    try
                    {
                        this.doUndoCheckOut(curId);
                    }
                    catch (ConnectorException ex)
                    {
                        message = ex.Message;
                        success = false;
                    }
                    VersionOperationReportEntry versionOperationReportEntry = new VersionOperationReportEntry(curId, success, message);
                    versionOperationReport.AddEntry(versionOperationReportEntry);
                }
            }
        }
      
        /// <summary>
        /// Delegates to the cache manager and passes its string result through unchanged.
        /// </summary>
        public String emptyCache(Boolean backupFiles)
        {
            return fCacheManager.removeAll(backupFiles);
        }

        #endregion

        /**
         * Helper methods
         */
        #region Helper_Methods

        private CacheRecord addFileToCache(String id, Boolean openForEdit, Boolean getLatest)
        {
            Module.log("ConnectorCache.addFileToCache - start");
            Module.log(new Logger.LogTuple("id", id, true).ToString() +
                new Logger.LogTuple("openForEdit", openForEdit.ToString(), true).ToString() +
                new Logger.LogTuple("getLatest", getLatest.ToString()).ToString());

            // The checkout comes before the fetch, so the fetched content is the version now
            // locked; if the checkout throws, nothing is fetched or stored.
            if (openForEdit)
            {
                this.fDataProvider.doCheckOut(id);
            }

            // A null fetch returns null and leaves any checkout taken above in place; getFileById
            // gives that lock back when the user did not hold it before.
            FetchInfo fetchInfo = this.fDataProvider.doFetch(id);
            if (fetchInfo == null)
                return null;

            Byte[] data = fetchInfo.Data;
            String fileName = fetchInfo.FileName;
            String extraFileNameInfo = string.Empty;

            // Example: an 80-character name keeps its first 75 characters, and the last 5 move
            // into the hash input below.
            if (fileName.Length > cMaxFileNameLengthToUse)
            {
                extraFileNameInfo = fileName.Substring(cMaxFileNameLengthToUse);
                fileName = fileName.Substring(0, cMaxFileNameLengthToUse);
            }

            String version = string.Empty;
            // Dots in the version become dashes, so "1.3" adds "_1-3" and the version adds no dot
            // before the extension.
            if (fetchInfo.VersionId != "")
            {
                fileName = fileName + cUnderScore + fetchInfo.VersionId.Replace(cDot, cDash);
                version = fetchInfo.VersionId;
            }

            if (fetchInfo.ItemId != "")
            {
                // The MD5 of the cut-off tail, the alphanumeric item id and the user name gives a
                // 32-character hex suffix that keeps names distinct per item and per user while
                // bounding their length.
                fileName = fileName + cUnderScore + getMD5Hash(extraFileNameInfo +
                    ConnectorService.Instance.convertToAlphaNumericString(fetchInfo.ItemId)+
                    cUnderScore + Module.Instance.DataProvider.UserName);
            }

            // A view copy ends up named like name + "_1-3_" + hash + "_v" + extension.
            if (!openForEdit)
            {
                fileName += cUnderScore + cViewOnlyFlag;
            }

            if (fetchInfo.FileExtension != "")
            {
                fileName = fileName + fetchInfo.FileExtension;
            }

            Module.log(new Logger.LogTuple("fileName", fileName).ToString());
            Module.log("ConnectorCache.addFileToCache - end");
            
            // The record is stored with an empty last-accessed date and the server version, which
            // later version checks compare against.
            return this.fCacheManager.add(data, fileName, openForEdit, fetchInfo.LatestId, fetchInfo.SpecificId, "", version);
        }

        private String fetchAndUpdateMaps(String latestSpecificId, Boolean openForEdit, Boolean getLatest, String oldLatestId)
        {
            // After a failed fetch an empty path comes back and the maps stay untouched; otherwise
            // oldLatestId is linked to the new specific id and to the record's latest id.
            CacheRecord cacheRecord = this.addFileToCache(latestSpecificId, openForEdit, getLatest);
            if (cacheRecord == null)
            {
                return String.Empty;
            }
            this.fCacheManager.updateLatestIdMap(oldLatestId, latestSpecificId, cacheRecord.LatestId, openForEdit);

            return cacheRecord.FilePath;
        }

        /**
         * Parses an id used to access connector, this id could be either specific or latest.
         * This is because data providers may choose to distinguish the two with different
         * formats or identify one specifically.
         */
        private void parseId(String id, out Boolean isSpecificId, out String specificId, out String latestId)
        {
            // A specific id yields itself and its latest form from the provider; a latest id
            // yields itself with a null specificId, so callers must branch on isSpecificId before
            // using specificId.
            isSpecificId = fDataProvider.getIdType(id) == SPECIFIC;
            specificId = isSpecificId ? id : null;
            latestId = isSpecificId ? fDataProvider.convertIdToLatest(id) : id;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/system.security.cryptography.md5.aspx
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string getMD5Hash(string input)
        { 
            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Each of the 16 digest bytes becomes two lowercase hex digits, giving 32
                // characters.
                sBuilder.Append(data[i].ToString("x2").ToLower());
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        #endregion
    }

    /// <summary>
    /// [Serializable] lets the whole store be serialized as one object graph; Records holds
    /// CacheRecord items, and LatestIdMap maps a latest id to its LatestIdInfo.
    /// </summary>
    [Serializable]
    sealed class CacheRecordStore
    {
        ArrayList fCacheRecords; //Holds an ArrayList of CacheRecord
        Hashtable fLatestIdMap; //Holds a hashtable of {latestId, LatestIdInfo}
        
        
        public CacheRecordStore()
        {
            fCacheRecords = new ArrayList();
            fLatestIdMap = new Hashtable();
        }

        public ArrayList Records
        {
            get { return this.fCacheRecords; }
        }

        public Hashtable LatestIdMap
        {
            get { return this.fLatestIdMap; }
        }
    }

    /// <summary>
    /// One entry per latest id, holding at most one view record and one checked-out record; the
    /// constructor fills only the slot chosen by isCheckedOut and starts with no aliases. The
    /// folder operations in ConnectorCache read the Aliases values to decide folder membership.
    /// </summary>
    [Serializable]
    sealed class LatestIdInfo
    {
        String fLatestId;
        Hashtable fAliases; //Holds a hashtable of {specificId, specificId}
        CacheRecord fViewedCacheRecord;
        CacheRecord fCheckedOutCacheRecord;

        public LatestIdInfo(CacheRecord cacheRecord, String latestId, Boolean isCheckedOut)
        {
            if (isCheckedOut)
            {
                fCheckedOutCacheRecord = cacheRecord;
            }
            else
            {
                fViewedCacheRecord = cacheRecord;
            }
            fLatestId = latestId;
            fAliases = new Hashtable();
        }

        public Hashtable Aliases
        {
            get { return fAliases; }
        }

        public CacheRecord CheckedOutRecord
        {
            get { return this.fCheckedOutCacheRecord; }
            set { this.fCheckedOutCacheRecord = value; }
        }

        public CacheRecord ViewedRecord
        {
            get { return this.fViewedCacheRecord; }
            set { this.fViewedCacheRecord = value; }
        }
    }

    /// <summary>
    /// One cached file: its id pair, its path, whether it is the checked-out working copy, and its
    /// Version string, which is compared with the server's VersionId directly and through
    /// CompareVersion.
    /// </summary>
    [Serializable]
    sealed class CacheRecord
    {
        Boolean fIsCheckedOut;
        String fLatestId;
        String fSpecificId;
        String fFilePath;
        /// <summary>
        /// Kept as a string; addFileToCache stores an empty one.
        /// </summary>
        String fLastAccessedDate;

        public String Version { get; set; }

        public CacheRecord(Boolean isCheckedOut, String latestId, String specificId, String filePath, String lastAccessedDate, String version)
        {
            fIsCheckedOut = isCheckedOut;
            fLatestId = latestId;
            fSpecificId = specificId;
            fFilePath = filePath;
            fLastAccessedDate = lastAccessedDate;
            this.Version = version;
        }

        public Boolean IsCheckedOut
        {
            get { return fIsCheckedOut; }
            set { fIsCheckedOut = value; }
        }

        public String LatestId
        {
            get { return fLatestId; }
            set { fLatestId = value; }
        }

        public String SpecificId
        {
            get { return fSpecificId; }
            set { fSpecificId = value; }
        }

        public String FilePath
        {
            get { return fFilePath; }
            set { fFilePath = value; }
        }

        public String LastAccessedDate
        {
            get { return fLastAccessedDate; }
            set { fLastAccessedDate = value; }
        }
    }

}
