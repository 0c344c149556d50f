/*
 * Base data source that holds a root folder and three separator characters and defines the
 * operations that a copy between two stores calls. Lookups, reads, writes, adds and path
 * conversion throw NotSupportedException, so a subclass must override whichever of these its role
 * uses. Check-out and check-in succeed, isLocked is false and getFileSystemPath is empty unless
 * overridden. Logging is optional: messages are dropped until setLog attaches a log.
 */
using System.Collections;
using DalveRo.Operations;

namespace DalveRo.UI.Dialogs
{
	public class DataSource
	{
		protected char fFolderSeparator;
		protected char fIdSeparator;
		protected char fRelativePathSeparator;
		protected string fRootFolder;

		internal EILogText dsLog;

		/// <summary>
		/// Returns without output while no log is attached, so subclasses may log before setLog or
		/// with no log at all.
		/// </summary>
		protected void logText(string text)
		{
			if (dsLog == null) return;
			dsLog.logText(text, "", false);
		}

		public DataSource(string rootFolder, char folderSeparator, char idSeparator)
		{
			fRootFolder = rootFolder;
			fFolderSeparator = folderSeparator;
			// With this constructor, relative paths use the same separator as folder paths.
			fRelativePathSeparator = fFolderSeparator;
			fIdSeparator = idSeparator;
		}

		public DataSource(string rootFolder, char folderSeparator, char idSeparator, char relativePathSeparator)
		{
			fRootFolder = rootFolder;
			fFolderSeparator = folderSeparator;
			fIdSeparator = idSeparator;
			fRelativePathSeparator = relativePathSeparator;
		}

		internal void setLog(ref EILogText oEILogText)
		{
			dsLog = oEILogText;
		}

		public virtual char getRelativePathSeparator()
		{
			return fRelativePathSeparator;
		}

		public virtual char getFolderSeparator()
		{
			return fFolderSeparator;
		}

		public virtual char getIdSeparator()
		{
			return fIdSeparator;
		}

		/// <summary>
		/// Reports success without doing anything, so a store without locking still goes through
		/// the check-out, update, check-in sequence.
		/// </summary>
		public virtual bool checkOut(string cmsID)
		{
			return true;
		}

		public virtual bool checkIn(string cmsID)
		{
			return true;
		}

		public virtual string getID(string cmsRoot, string id)
		{
			throw new System.NotSupportedException();
		}

		public virtual string getRootID()
		{
			return fRootFolder;
		}

		/// <summary>
		/// Undecorated by default; EIManager builds the decorated destination IDs from this value.
		/// </summary>
		public virtual string getRootIDDecorated()
		{
			return fRootFolder;
		}

		public virtual bool isLocked(string id)
		{
			return false;
		}

		public virtual bool getDataStructure(ref Hashtable fFileNameToID, ref Hashtable fFolderNameToID, string filter)
		{
			throw new System.NotSupportedException();
		}

		public virtual string addFile(string cmsRoot, string fliename, string srcFilePath)
		{
			throw new System.NotSupportedException();
		}

		public virtual string addFolder(string cmsRoot, string foldername)
		{
			throw new System.NotSupportedException();
		}

		public virtual bool update(string cmsID, ref byte[] fileContent, bool isCheckOut)
		{
			throw new System.NotSupportedException();
		}

		public virtual bool read(string cmsID, ref byte[] fileContent)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// An empty result makes EIManager.updateRefference load the document through read()
		/// instead of from disk.
		/// </summary>
		public virtual string getFileSystemPath(string cmsID)
		{
			return "";
		}

		public virtual string getAbsolutePath(string basePath, string path)
		{
			throw new System.NotSupportedException();
		}

		public virtual string getRelativePath(string basePath, string path)
		{
			throw new System.NotSupportedException();
		}
	}
}
