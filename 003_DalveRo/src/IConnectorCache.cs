/*
 * Declares the local cache of repository documents: configure takes XML settings with the data
 * provider and logger, files are fetched by id into a ResourceInfo, and check-in, check-out and
 * undo act on one id, a folder or the whole cache. The folder-wide and cache-wide forms report to
 * a monitor and return a VersionOperationReport.
 */
using System;
using DalveRo.Operations;

namespace DalveRo
{
    /// <summary>
    /// The local cache of fetched and checked-out documents that the connector opens files from.
    /// </summary>
    public interface IConnectorCache
    {
        Boolean refreshMode { get; set; }

        void registerUser(String userName);
        String configure(String xmlConfiguration, IDataProvider dataProvider, ILogger logger);
        /// <summary>
        /// Unlike getFileById, this call takes no getLatest flag; a ResourceInfo with all three
        /// parts empty means the file was not found.
        /// </summary>
        ResourceInfo getFileByIdFromCache(String id, Boolean openForEdit);
        ResourceInfo getFileById(String id, Boolean openForEdit, Boolean getLatest);
        Boolean canRecoverFromFilePath(String filePath);
        String getIdFromFilePath(String filePath);
        Int32 getLockStatus(String id);
        void doCheckIn(String id);
        void doCheckOut(String id);
        void doUndoCheckOut(String id);
        void refreshLatestViewOnlyFilesInFolder(String folderId, IOperationMonitor monitor);
        void doUndoCheckOutInFolder(String folderId, IOperationMonitor monitor, out VersionOperationReport versionOperationReport);
        void doCheckInAll(IOperationMonitor monitor, out VersionOperationReport versionOperationReport);
        void doUndoCheckOutAll(IOperationMonitor monitor, out VersionOperationReport versionOperationReport);
        String emptyCache(Boolean backupFiles);
    }
}
