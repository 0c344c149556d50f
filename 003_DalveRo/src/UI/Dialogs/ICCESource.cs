using System;
using System.Collections;
using System.Collections.Generic;

using DalveRo;
using DalveRo.Core;
using DalveRo.UI.Dialogs;

namespace xmlspToFileSystem
{
    /// <summary>
    /// The repository end of an import or export, below one repository folder; it does its work
    /// through the data provider. Documents are known by their ids.
    /// </summary>
    public class ICCESource : DataSource
    {
        private IDataProvider fDataProvider;
        private string fItemClassName;
        private string fCmsRootPath;
        private Dictionary<string, byte[]> fPendingContent = new Dictionary<string, byte[]>();

        /// <summary>
        /// cmsRootPath is the root folder's path in the repository tree, such as "/SharePoint/Docs".
        /// </summary>
        public ICCESource(string rootFolderId, char folderSeparator, char idSeparator, char relativePathSeparator,
            ref IDataProvider dataProvider, string itemClassName, string cmsRootPath)
            : base(rootFolderId, folderSeparator, idSeparator, relativePathSeparator)
        {
            fDataProvider = dataProvider;
            fItemClassName = itemClassName;
            fCmsRootPath = cmsRootPath;
        }

        /// <summary>
        /// The id of the item at a path below the folder cmsRoot, or "" when there is none; an
        /// empty path gives cmsRoot itself. Names compare ignoring case.
        /// </summary>
        public override string getID(string cmsRoot, string id)
        {
            string current = cmsRoot;
            foreach (string name in id.Split(new char[] { fFolderSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                RepositoryNode child = null;
                foreach (RepositoryNode node in fDataProvider.getFilesAndFolders(current, null))
                {
                    if (child == null && String.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        child = node;
                    }
                }
                if (child == null)
                {
                    return string.Empty;
                }
                current = child.Id;
            }
            return current;
        }

        public override string addFolder(string cmsRoot, string foldername)
        {
            RepositoryNode folder = fDataProvider.createFolder(cmsRoot, foldername);
            return (folder == null) ? string.Empty : folder.Id;
        }

        public override string addFile(string cmsRoot, string fliename, string srcFilePath)
        {
            return fDataProvider.import(cmsRoot, srcFilePath, fliename, fItemClassName);
        }

        /// <summary>
        /// Locked means checked out by another user.
        /// </summary>
        public override bool isLocked(string id)
        {
            return fDataProvider.getLockStatus(id) == (int)LockStatus.Locked;
        }

        public override bool checkOut(string cmsID)
        {
            fDataProvider.doCheckOut(cmsID);
            return true;
        }

        /// <summary>
        /// For a document already checked out (isCheckOut) the content waits for checkIn;
        /// otherwise the document is checked out and back in with it at once.
        /// </summary>
        public override bool update(string cmsID, ref byte[] fileContent, bool isCheckOut)
        {
            if (isCheckOut)
            {
                fPendingContent[cmsID] = fileContent;
                return true;
            }
            checkOut(cmsID);
            fDataProvider.doCheckIn(cmsID, fileContent);
            return true;
        }

        public override bool checkIn(string cmsID)
        {
            byte[] content;
            fPendingContent.TryGetValue(cmsID, out content);
            fPendingContent.Remove(cmsID);
            fDataProvider.doCheckIn(cmsID, content);
            return true;
        }

        /// <summary>
        /// The link from one document to another, in the form the connector stores links in
        /// documents.
        /// </summary>
        public override string getRelativePath(string basePath, string path)
        {
            return Module.Instance.LinkValueConverter.internalizeResourceId(path, basePath);
        }

        public override string getRootIDDecorated()
        {
            return fCmsRootPath;
        }

        /// <summary>
        /// Lists the documents below the root that the filter accepts, and the folders, each with
        /// its path below the root.
        /// </summary>
        public override bool getDataStructure(ref Hashtable fFileNameToID, ref Hashtable fFolderNameToID, string filter)
        {
            addFolderContent(fRootFolder, string.Empty, fFileNameToID, fFolderNameToID, filter);
            return true;
        }

        private void addFolderContent(string folderId, string folderPath, Hashtable files, Hashtable folders, string filter)
        {
            foreach (RepositoryNode node in fDataProvider.getFilesAndFolders(folderId, null))
            {
                if (node is RepositoryFile)
                {
                    if (fsHleper.matchesFilter(node.Name, filter))
                    {
                        files[node.Id] = folderPath + node.Name;
                    }
                }
                else if (!node.IsSpecialNode)
                {
                    folders[node.Id] = folderPath + node.Name;
                    addFolderContent(node.Id, folderPath + node.Name + fFolderSeparator, files, folders, filter);
                }
            }
        }

        public override bool read(string cmsID, ref byte[] fileContent)
        {
            FetchInfo fetchInfo = fDataProvider.doFetch(cmsID);
            fileContent = (fetchInfo == null) ? null : fetchInfo.Data;
            return fileContent != null;
        }
    }
}
