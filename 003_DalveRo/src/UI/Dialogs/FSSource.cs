using System.Collections;
using System.IO;

using DalveRo.Core;
using DalveRo.UI.Dialogs;

namespace xmlspToFileSystem
{
    /// <summary>
    /// The file-system end of an import or export: a folder tree on disk. Files are known by
    /// their full paths, folders by their paths below the root.
    /// </summary>
    public class FSSource : DataSource
    {
        public FSSource(string rootFolder, char folderSeparator, char idSeparator, char relativePathSeparator)
            : base(rootFolder, folderSeparator, idSeparator, relativePathSeparator)
        {
        }

        /// <summary>
        /// Lists every folder below the root and every file whose name the filter accepts.
        /// </summary>
        public override bool getDataStructure(ref Hashtable fFileNameToID, ref Hashtable fFolderNameToID, string filter)
        {
            foreach (string folder in Directory.GetDirectories(fRootFolder, "*", SearchOption.AllDirectories))
            {
                fFolderNameToID[folder.Substring(fRootFolder.Length + 1)] = string.Empty;
            }
            foreach (string file in Directory.GetFiles(fRootFolder, "*", SearchOption.AllDirectories))
            {
                if (fsHleper.matchesFilter(Path.GetFileName(file), filter))
                {
                    fFileNameToID[file] = string.Empty;
                }
            }
            return true;
        }

        public override bool read(string cmsID, ref byte[] fileContent)
        {
            fileContent = File.ReadAllBytes(cmsID);
            return true;
        }

        public override string getFileSystemPath(string cmsID)
        {
            return cmsID;
        }

        public override string getAbsolutePath(string basePath, string path)
        {
            return fsHleper.getAbsolutePath(basePath, path, fIdSeparator, fFolderSeparator, ref dsLog);
        }

        /// <summary>
        /// The root as a base path: a separator ends it, so that paths are taken from inside it.
        /// </summary>
        public override string getRootIDDecorated()
        {
            return fRootFolder + fFolderSeparator;
        }
    }
}
