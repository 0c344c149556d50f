/*
 * Declares the delegate signatures that the ProgressOperation subclasses start on a worker thread
 * with BeginInvoke. Each takes an IOperationMonitor as its last argument, so the work can report
 * status and errors while it runs.
 */
using System.Collections.Generic;
using DalveRo.UI.Controls;

namespace DalveRo.Operations
{
    public delegate ResourceInfo GetFileFromCacheOperationDelegate(string id, bool openForEdit, bool getLatest, IOperationMonitor monitor);

    public delegate string ImportDocumentOperationDelegate(string folderId, string templatePath, string fileName, string itemClassName, IOperationMonitor monitor);

    public delegate void VersionOpOperationDelegate(string resourceId, IOperationMonitor monitor);

    /// <summary>
    /// Returns the new document's id, which CreateDocumentOperation stores in Result.
    /// </summary>
    public delegate string CreateDocumentOperationDelegate(string templateId, string itemClassName, string folderId, string newFileName, IOperationMonitor monitor);

    public delegate void ConnectorCacheOperationDelegate(IOperationMonitor monitor);

    public delegate void RepoFolderOperationDelegate(RepoFolder repoFolder, IOperationMonitor monitor);

    public delegate void RepoFileListOperationDelegate(List<RepoFile> repoFiles, IOperationMonitor monitor);

    public delegate bool EIStartImportDelegate(IOperationMonitor monitor);
}
