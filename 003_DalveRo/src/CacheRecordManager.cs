/*
 * Keeps an in-memory store of cache records, loaded from and saved to a single binary-serialised
 * file under a base path. Alongside the records it keeps a map from latest id and checkout mode to
 * a LatestIdInfo holding the current checked-out and viewed record. The constructor loads any
 * existing file. Add, remove and update calls change only memory until save() rewrites the file
 * and keeps the previous copy as ".bak". Map keys are the latest id followed by the bool text, so
 * id "A" checked out is "ATrue" and viewed is "AFalse". The backup methods zip the files of
 * checked-out records, and while zipping they resolve missing assemblies from resources embedded
 * in this assembly.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Reflection;

namespace DalveRo
{
    // Manages a flat file of XMLightConnector.CacheRecord objects. Exposes operations for adding/removing/maintaining records.
    internal sealed class CacheRecordManager
    {
        private string fBasePath; 
        private string fCacheRecordFilePath;
        /// <summary>
        /// Replaced wholesale by the deserialised store when a cache file loads successfully.
        /// </summary>
        private CacheRecordStore fCacheRecordStore;
        private string fCacheRecordFileName = "cache.data";

        public CacheRecordManager(String basePath)
        {
            // Created before loading so that a missing or unreadable file leaves an empty store
            // rather than null.
            fCacheRecordStore = new CacheRecordStore();
            fBasePath = basePath;
            // Built by plain concatenation, so the base path must end with a separator:
            // "C:\Cache\" gives "C:\Cache\cache.data", while "C:\Cache" gives
            // "C:\Cachecache.data".
            fCacheRecordFilePath = fBasePath + fCacheRecordFileName;
            initialiseFromPath(fCacheRecordFilePath);
        }

        /// <summary>
        /// Appends the record to the list and makes it the current record for its latest id and
        /// mode. When a map entry already exists, only the matching slot is replaced, so the older
        /// record stays in Records but is no longer returned by getRecordByLatestId.
        /// </summary>
        public CacheRecord addRecord(bool isCheckedOut, String latestId, String specificId, String filePath, String lastAccessedDate, String version)
        {
            var newRecord = new CacheRecord(isCheckedOut, latestId, specificId, filePath, lastAccessedDate, version);
            fCacheRecordStore.Records.Add(newRecord);
            LatestIdInfo latestIdInfo = null;
            if (fCacheRecordStore.LatestIdMap.Contains(latestId + isCheckedOut.ToString()))
            {
                latestIdInfo = (LatestIdInfo)fCacheRecordStore.LatestIdMap[latestId + isCheckedOut.ToString()];
                if (isCheckedOut)
                    latestIdInfo.CheckedOutRecord = newRecord;
                else
                    latestIdInfo.ViewedRecord = newRecord;
            }
            else
            {
                // A new entry lists its own latest id as its first alias, which updateLatestIdMap
                // later copies across to a newer entry.
                latestIdInfo = new LatestIdInfo(newRecord, newRecord.LatestId, isCheckedOut);
                latestIdInfo.Aliases[latestId] = latestId;
                fCacheRecordStore.LatestIdMap.Add(latestId + isCheckedOut.ToString(), latestIdInfo);
            }
            return newRecord;
        }

        /// <summary>
        /// Removes the first record that matches by specific id (when one is given) or by latest id
        /// in the requested mode. It then empties that mode's slot in the map entry and drops the
        /// entry once both slots are empty.
        /// </summary>
        public void removeRecord(String specificId, String latestId, bool openForEdit)
        {
            var count = fCacheRecordStore.Records.Count;
            for (var i = 0; i < count; i++)
            {
                var record = (CacheRecord)fCacheRecordStore.Records[i];
                if (((specificId != null) && (record.SpecificId == specificId)) || (record.LatestId == latestId))
                {
                    if (record.IsCheckedOut == openForEdit)
                    {
                        fCacheRecordStore.Records.RemoveAt(i);
                        // Stopping after one removal keeps the loop within bounds, since count was
                        // read before the list shrank.
                        break;
                    }
                }
            }
            LatestIdInfo latestIdInfo = null;
            if (fCacheRecordStore.LatestIdMap.Contains(latestId +  openForEdit.ToString()))
            {
                latestIdInfo = (LatestIdInfo)fCacheRecordStore.LatestIdMap[latestId + openForEdit.ToString()];
                if (openForEdit)
                    latestIdInfo.CheckedOutRecord = null;
                else
                    latestIdInfo.ViewedRecord = null;
                if (latestIdInfo.CheckedOutRecord == null && latestIdInfo.ViewedRecord == null)
                    fCacheRecordStore.LatestIdMap.Remove(latestId +  openForEdit.ToString());

            }
        }

        /// <summary>
        /// Builds a timestamped zip path in the configured backup folder, or in the user's
        /// documents folder when none is set.
        /// </summary>
        private string GetZipFilePath()
        {
            var zipFileLocation = Module.Instance.CacheBackupLocation;
    
            // If no location is set, use the documents folder
            if (String.IsNullOrEmpty(zipFileLocation))
            {
                zipFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            var userName = DalveRo.Properties.Settings.Default.LastLoginUsername;
            // Placeholder {1} is the last login name and {0} the current time as yyyyMMddHHmmss,
            // so the argument order differs from the order in the name; a backslash in a
            // domain-qualified login becomes a hyphen so it does not add a folder level.
            var zipFileName = zipFileLocation + "\\" + string.Format("DalveRoCache_{1}_{0:yyyyMMddHHmmss}.zip", DateTime.Now, userName.Replace('\\','-'));

            return zipFileName;
        }

        /// <summary>
        /// Zips the file of one record and returns the zip path, or an empty string when the record
        /// is not checked out and nothing was written.
        /// </summary>
        public String backupCheckoutRecord(CacheRecord record)
        {
            var zipFile = GetZipFilePath();

            var listOfRecords = new ArrayList();
            listOfRecords.Add(record);
            if (BackupCheckoutRecords(listOfRecords, zipFile))
            {
                return zipFile;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Optionally zips the files of all checked-out records, then clears both the list and the
        /// map whatever the backup result. The return value is the zip path only when a zip was
        /// made. The cleared state reaches disk only on the next save().
        /// </summary>
        public String removeAllRecords(bool backupFiles)
        {
            bool filesBackedUp = false;
            string zipFileName = "";
            if (backupFiles)
            {
                zipFileName = GetZipFilePath();
                filesBackedUp = BackupCheckoutRecords(fCacheRecordStore.Records, zipFileName);
            }

            fCacheRecordStore.Records.Clear();
            fCacheRecordStore.LatestIdMap.Clear();

            return filesBackedUp ? zipFileName : "";
        }

        /// <summary>
        /// Collects the distinct file paths of checked-out records, so two records sharing a path
        /// add it once, and zips them. With no such record it returns false without calling
        /// ZipService. Errors from zipping are not caught here and reach the caller.
        /// </summary>
        private bool BackupCheckoutRecords(ArrayList cacheRecords, string zipFilePath)
        {
            var localFileList = new ArrayList();
            foreach (CacheRecord eachRecord in cacheRecords)
            {
                if (eachRecord.IsCheckedOut && !localFileList.Contains(eachRecord.FilePath))
                {
                    localFileList.Add(eachRecord.FilePath);
                }
            }

            if (localFileList.Count > 0)
            {
                
                // The resolver is attached only for the zip call and detached in finally, so it is
                // removed even when zipping throws.
                AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;
                try
                {
                    ZipService.Instance.ZipFiles(localFileList, zipFilePath);
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= MyResolveEventHandler;
                }
                
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads a requested assembly from a resource embedded in this assembly whose name ends
        /// with the simple name plus ".dll". For example, "Name, Version=..., Culture=..." looks
        /// for a resource ending in "Name.dll". Names starting with "system", compared in lower
        /// case, and names with no matching resource return null so normal probing continues.
        /// </summary>
        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            if (args.Name.ToLower().StartsWith("system"))
            {
                return null;
            }

            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            string dllName = args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";

            foreach (string res in executingAssembly.GetManifestResourceNames())
            {
                if (res.EndsWith(dllName))
                {
                    using (Stream s = executingAssembly.GetManifestResourceStream(res))
                    {

                        if (s == null) return null;
                        var block = new byte[s.Length];

                        //Read the contents of this manifest-resouce as a byte-array.
                        s.Read(block, 0, block.Length);

                        //Load this byte-array into the CLR.
                        return Assembly.Load(block);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan returning the first record with this specific id in the given mode, or null
        /// when none matches.
        /// </summary>
        public CacheRecord getRecordBySpecificId(String specificId, bool openForEdit)
        {
            CacheRecord result = null;
            var count = fCacheRecordStore.Records.Count;
            for (var i = 0; i < count; i++)
            {
                var record = (CacheRecord)fCacheRecordStore.Records[i];
                if (record.SpecificId == specificId)
                {
                    if (record.IsCheckedOut == openForEdit)
                    {
                        result = record;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Looks up the map entry for this id and mode. A checked-out record wins over a viewed
        /// one, so a view request still returns the checked-out record when one is set; null comes
        /// back when the key is absent.
        /// </summary>
        public CacheRecord getRecordByLatestId(String latestId, bool openForEdit)
        {
            CacheRecord result = null;
            if (fCacheRecordStore.LatestIdMap.Contains(latestId+ openForEdit.ToString()))
            {
                var latestIdInfo = (LatestIdInfo)fCacheRecordStore.LatestIdMap[latestId + openForEdit.ToString()];
                if (latestIdInfo != null)
                {
                    result = openForEdit || (latestIdInfo.CheckedOutRecord != null) ? latestIdInfo.CheckedOutRecord : latestIdInfo.ViewedRecord;
                }
            }
            return result;
        }

        /// <summary>
        /// Merges an older latest id into a newer one. Both keys must exist in this mode and the
        /// old entry must have aliases, otherwise nothing changes. Each alias of the old entry that
        /// has its own key is re-pointed at the newer entry and added to its aliases. For example,
        /// after adding A and B checked out, updating A to B makes "ATrue" return B's records and
        /// gives B the aliases B and A.
        /// </summary>
        public void updateLatestIdMap(String originalLatestId, String latestSpecificId,
            String latestLatestId, bool openForEdit)
        {
            if (!fCacheRecordStore.LatestIdMap.Contains(originalLatestId + openForEdit.ToString()) || !fCacheRecordStore.LatestIdMap.Contains(latestLatestId + openForEdit.ToString()))
                return;
            var oldLatestIdInfo = (LatestIdInfo)fCacheRecordStore.LatestIdMap[originalLatestId + openForEdit.ToString()];
            var latestLatestIdInfo = (LatestIdInfo)fCacheRecordStore.LatestIdMap[latestLatestId + openForEdit.ToString()];
            if (oldLatestIdInfo != null && oldLatestIdInfo.Aliases.Count == 0)
                return;
            var aliases = oldLatestIdInfo.Aliases.Values;
            foreach (var val in aliases) {
                var latestId = (string)val;
                if (fCacheRecordStore.LatestIdMap.Contains(latestId + openForEdit.ToString()))
                {
                    fCacheRecordStore.LatestIdMap[latestId + openForEdit.ToString()] = latestLatestIdInfo;
                }
                if (!latestLatestIdInfo.Aliases.Contains(latestId))
                {
                    latestLatestIdInfo.Aliases.Add(latestId, latestId);
                }
            }
        }

        /// <summary>
        /// Same matching as removeRecord: a non-null equal specific id or an equal latest id, in
        /// the given mode, with the first match in list order winning.
        /// </summary>
        public CacheRecord getRecordById(String specificId, String latestId, bool openForEdit)
        {
            CacheRecord result = null;
            var count = fCacheRecordStore.Records.Count;
            for (var i = 0; i < count; i++)
            {
                var record = (CacheRecord)fCacheRecordStore.Records[i];
                if (((specificId != null) && (record.SpecificId == specificId)) || (record.LatestId == latestId))
                {
                    if (record.IsCheckedOut == openForEdit)
                    {
                        result = record;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Matches the path by exact, case-sensitive string comparison and ignores checkout mode.
        /// </summary>
        public CacheRecord getRecordByPath(String filePath)
        {
            CacheRecord result = null;
            var count = fCacheRecordStore.Records.Count;
            for (var i = 0; i < count; i++)
            {
                var record = (CacheRecord)fCacheRecordStore.Records[i];
                if (record.FilePath == filePath)
                {
                    result = record;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the whole store and keeps the previous file as a ".bak" copy.
        /// </summary>
        public void save()
        {
            persistToPath(fCacheRecordFilePath, true);
        }

        /// <summary>
        /// Returns a snapshot of the map values. After updateLatestIdMap several keys can point at
        /// one entry, so the same LatestIdInfo can appear more than once.
        /// </summary>
        public LatestIdInfo[] getLatestIdInfos()
        {
            var result = new List<LatestIdInfo>();
            foreach (LatestIdInfo latestIdInfo in fCacheRecordStore.LatestIdMap.Values) {
                result.Add(latestIdInfo);
            }
            return result.ToArray();            
        }

        /// <summary>
        /// Replaces the empty store with the deserialised file contents. A missing file is not an
        /// error, and any load failure is reported through ConnectorService and leaves the empty
        /// store in place.
        /// </summary>
        private void initialiseFromPath(String cacheFilePath)
        {
            if (!File.Exists(cacheFilePath))
            {
                return;
            }
            try
            {
                using (var cacheStream = new FileStream(cacheFilePath, FileMode.Open, FileAccess.Read))
                {

                    if (cacheStream != null)
                    {
                        IFormatter serialiser = new BinaryFormatter();
                        fCacheRecordStore = (CacheRecordStore)serialiser.Deserialize(cacheStream);
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectorService.Instance.doError(ex.Message, "Error initialising from cache file");
            } 
        }

        /// <summary>
        /// When asked, copies the current file to ".bak" (overwriting any earlier copy), then
        /// deletes it and writes a fresh file. Each stage reports errors through ConnectorService
        /// instead of throwing them to the caller.
        /// </summary>
        private void persistToPath(String cacheFilePath, bool backup)
        {
            if (File.Exists(cacheFilePath))
            {
                try
                {
                    if (backup) File.Copy(cacheFilePath, cacheFilePath + ".bak", true);
                    File.Delete(cacheFilePath);
                }
                catch (Exception ex)
                {
                    ConnectorService.Instance.doError(ex.Message, "Error backing up cache file");
                }
            }
            try
            {
                using (var cacheStream = new FileStream(cacheFilePath, FileMode.Create, FileAccess.Write))
                {
                    if (cacheStream != null)
                    {
                        IFormatter serialiser = new BinaryFormatter();
                        serialiser.Serialize(cacheStream, fCacheRecordStore);
                    }                    
                }
            }
            catch (Exception ex)
            {
                ConnectorService.Instance.doError(ex.Message, "Error persisting cache file");
            }
        }
    }
}
