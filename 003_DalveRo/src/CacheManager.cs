using System;
using System.Collections.Generic;
using System.IO;

namespace DalveRo
{
    /// <summary>
    /// The user's cache folder: writes fetched documents into it as files and keeps their records
    /// through CacheRecordManager, which saves them to the folder after every change so that they
    /// are there again on the next run.
    /// </summary>
    internal sealed class CacheManager
    {
        private String fBasePath;
        private CacheRecordManager fRecordManager;

        public CacheManager(String basePath)
        {
            fBasePath = basePath;
            fRecordManager = new CacheRecordManager(basePath);
        }

        /// <summary>
        /// Writes the document as fileName in the cache folder and records it, in place of an
        /// earlier record of the same document in the same mode.
        /// </summary>
        public CacheRecord add(Byte[] data, String fileName, Boolean isCheckedOut, String latestId, String specificId, String lastAccessedDate, String version)
        {
            String filePath = fBasePath + fileName;
            File.WriteAllBytes(filePath, data ?? new Byte[0]);
            fRecordManager.removeRecord(specificId, latestId, isCheckedOut);
            CacheRecord record = fRecordManager.addRecord(isCheckedOut, latestId, specificId, filePath, lastAccessedDate, version);
            fRecordManager.save();
            return record;
        }

        public CacheRecord getRecordBySpecificId(String specificId, Boolean openForEdit)
        {
            return fRecordManager.getRecordBySpecificId(specificId, openForEdit);
        }

        public CacheRecord getRecordByLatestId(String latestId, Boolean openForEdit)
        {
            return fRecordManager.getRecordByLatestId(latestId, openForEdit);
        }

        /// <summary>
        /// The local copy of a document, or null; byLatestIdOnly ignores the specific id.
        /// </summary>
        public String getFilePathFromId(String specificId, String latestId, Boolean openForEdit, Boolean byLatestIdOnly)
        {
            CacheRecord record = fRecordManager.getRecordById(byLatestIdOnly ? null : specificId, latestId, openForEdit);
            return (record == null) ? null : record.FilePath;
        }

        /// <summary>
        /// The latest id of the document whose local copy is at filePath, or null.
        /// </summary>
        public String getIdFromFilePath(String filePath)
        {
            CacheRecord record = fRecordManager.getRecordByPath(filePath);
            return (record == null) ? null : record.LatestId;
        }

        public Boolean isCheckedOut(String id)
        {
            return fRecordManager.getRecordById(id, id, true) != null;
        }

        /// <summary>
        /// Drops the record of a document in one mode and deletes its local copy; byLatestIdOnly
        /// ignores the specific id.
        /// </summary>
        public void remove(String specificId, String latestId, Boolean openForEdit, Boolean byLatestIdOnly)
        {
            String filePath = getFilePathFromId(specificId, latestId, openForEdit, byLatestIdOnly);
            fRecordManager.removeRecord(byLatestIdOnly ? null : specificId, latestId, openForEdit);
            fRecordManager.save();
            deleteFile(filePath);
        }

        /// <summary>
        /// Empties the cache; with backupFiles the checked-out copies are zipped first. Returns
        /// the zip file's path, or "" when nothing was zipped.
        /// </summary>
        public String removeAll(Boolean backupFiles)
        {
            List<String> filePaths = new List<String>();
            foreach (LatestIdInfo latestIdInfo in fRecordManager.getLatestIdInfos())
            {
                foreach (CacheRecord record in new[] { latestIdInfo.CheckedOutRecord, latestIdInfo.ViewedRecord })
                {
                    if (record != null)
                    {
                        filePaths.Add(record.FilePath);
                    }
                }
            }
            String zipFilePath = fRecordManager.removeAllRecords(backupFiles);
            fRecordManager.save();
            foreach (String filePath in filePaths)
            {
                deleteFile(filePath);
            }
            return zipFilePath;
        }

        public String backupCheckoutRecord(CacheRecord cacheRecord)
        {
            return fRecordManager.backupCheckoutRecord(cacheRecord);
        }

        public void updateLatestIdMap(String originalLatestId, String latestSpecificId, String latestLatestId, Boolean openForEdit)
        {
            fRecordManager.updateLatestIdMap(originalLatestId, latestSpecificId, latestLatestId, openForEdit);
            fRecordManager.save();
        }

        public LatestIdInfo[] getLatestIdInfos()
        {
            return fRecordManager.getLatestIdInfos();
        }

        /// <summary>
        /// A copy the editor still holds open stays; it is only logged.
        /// </summary>
        private static void deleteFile(String filePath)
        {
            try
            {
                if (filePath != null && File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (IOException e)
            {
                Module.logException(e);
            }
        }
    }
}
