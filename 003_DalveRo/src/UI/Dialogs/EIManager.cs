/*
 * Copies a tree of documents from a source DataSource to a destination and rewrites link
 * attributes inside XML files so the links still resolve after the move. Both directions start
 * with fSrc.getDataStructure, which fills the file and folder tables. Import then creates the
 * folders and files in the destination and replaces the table values with destination IDs. It
 * writes rewritten copies of matching files to temp files and pushes them to the destination.
 * Export writes each file under the destination root through a shell move, then rewrites the links
 * in place. The shared Hashtables carry state between these steps, so the steps must run in that
 * order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;

using DalveRo.Core;

using iom = DalveRo.Operations.IOperationMonitor;

using DalveRo.Operations;

namespace DalveRo.UI.Dialogs
{
	class EIManager
	{
		public DataSource fSrc;
		public DataSource fDest;
		/// <summary>
		/// Filled by getDataStructure. Import looks keys up as folder paths relative to the source
		/// root and replaces each value with a destination ID; export treats each value as a path
		/// under the destination root.
		/// </summary>
		private Hashtable fSrcFolderToDestID;
		private Hashtable fSrcFileToDestID;
		/// <summary>
		/// Maps a source file to the destination decorated root, plus the relative separator, plus
		/// the file's path relative to the source decorated root; updateRefference uses it when
		/// fDecoration is set.
		/// </summary>
		private Hashtable fSrcFileToDestID_Decorated;
		/// <summary>
		/// In import, maps a source file to the temp file that holds its rewritten XML. In export,
		/// maps a rewritten destination path to its source ID.
		/// </summary>
		private Hashtable fUpdateSrcFileToDestID;

		/// <summary>
		/// Caches each repaired link target, mapped to the repository node Id, so a given target is
		/// looked up only once per manager.
		/// </summary>
		private Hashtable fFixedLinks;

		private string fFilter;
		private string fHrefSrcExt;
		private string fHrefAttrName;
		private bool fDecoration;

		private iom fMonitor;
		public EILogText flog;

		/// <summary>
		/// The two constructors differ only in how the log is created; both share the one log with
		/// the source and the destination.
		/// </summary>
		public EIManager(ref DataSource src, ref DataSource dest, string filter, string hrefSrcExt, string hrefAttrName, bool bDecoration)
		{
			fSrc = src;
			fDest = dest;
			fFilter = filter;
			fHrefSrcExt = hrefSrcExt;
			fHrefAttrName = hrefAttrName;

			fSrcFolderToDestID = new Hashtable();
			fSrcFileToDestID = new Hashtable();
			fSrcFileToDestID_Decorated = new Hashtable();
			fUpdateSrcFileToDestID = new Hashtable();

			fDecoration = bDecoration;
			fFixedLinks = new Hashtable();

			flog = new EILogText();
			fSrc.setLog(ref flog);
			fDest.setLog(ref flog);
		}

		public EIManager(ref DataSource src, ref DataSource dest, string filter, string hrefSrcExt, string hrefAttrName, bool bDecoration, string logPath)
		{
			fSrc = src;
			fDest = dest;
			fFilter = filter;
			fHrefSrcExt = hrefSrcExt;
			fHrefAttrName = hrefAttrName;

			fSrcFolderToDestID = new Hashtable();
			fSrcFileToDestID = new Hashtable();
			fSrcFileToDestID_Decorated = new Hashtable();
			fDecoration = bDecoration;
			fUpdateSrcFileToDestID = new Hashtable();
			fFixedLinks = new Hashtable();

			flog = new EILogText(logPath);
			fSrc.setLog(ref flog);
			fDest.setLog(ref flog);
		}

		/// <summary>
		/// Removes the temp copies left by import when the manager is collected, so they remain on
		/// disk until then; the File.Exists check skips values that are not existing files.
		/// </summary>
		~EIManager()
		{
			ArrayList sortedList = new ArrayList(fUpdateSrcFileToDestID.Keys);
			foreach (string key in sortedList)
			{
				if (File.Exists((string)fUpdateSrcFileToDestID[key]))
				{
					File.Delete((string)fUpdateSrcFileToDestID[key]);
				}
			}
		}

		/// <summary>
		/// startImport and startExport catch their own exceptions and return false, so this catch
		/// only sees failures from the monitor or log calls. When the monitor is null the error is
		/// not reported or logged and false is returned.
		/// </summary>
		private bool doStartOp(ref iom monitor, bool bImport)
		{
			fMonitor = monitor;

			if (fMonitor != null)
				fMonitor.setStatus("Starting ...");

			bool success = false;

			try
			{
				if (fMonitor != null)
					fMonitor.setStatus("Processing documents...");

				flog.setProgressMonitor(ref fMonitor);

				if (bImport)
					success = startImport();
				else
					success = startExport();
			}
			catch (Exception e)
			{
				// If an exception was thrown 
				// report it to the monitor.
				if (fMonitor != null)
				{
					fMonitor.setErrors(new string[1] { e.Message });
					flog.logText(e.Message, string.Empty, false);
				}
			}

			return success;
		}

		public bool doStartImport(iom monitor)
		{
			return doStartOp(ref monitor, true);
		}

		public bool doStartExport(iom monitor)
		{
			return doStartOp(ref monitor, false);
		}

		public bool startImport()
		{
			try
			{
				// Cleared so a second run on the same manager does not mix in entries from the
				// first; the update table is cleared later by adjustRefferences.
				fSrcFileToDestID.Clear();
				fSrcFolderToDestID.Clear();

				flog.logText("Start Import from '" + fSrc.getRootID() + "' to '" + fDest.getRootID() + "'", "", false);
				flog.logText("Filter: '" + fFilter + "'", "", false);

				flog.logText("Retrieving source files...", "", true);
				fSrc.getDataStructure(ref fSrcFileToDestID, ref fSrcFolderToDestID, fFilter);

				flog.logText("Adding files to destination...", "", true);
				// Order matters: adjustRefferences reads the destination IDs and decorated paths
				// that addRange stores, and updateRange uploads the temp files that
				// adjustRefferences writes.
				addRange();

				flog.logText("Updating refferences...", "", true);
				flog.logText("Refference attributes (" + fHrefAttrName + ") in files (" + fHrefSrcExt + ")...", "", false);
				adjustRefferences();

				flog.logText("Updating destination...", "", true);
				updateRange();

				flog.logText("Generating log file...", "", true);

				flog.logText("", "", false);
				flog.logText("Imported Files:", "", false);
				ArrayList sortedList = new ArrayList(fSrcFileToDestID.Keys);
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					flog.logText("'" + item + "' -> '" + fSrcFileToDestID[item] + "'", "", false);
				}

				flog.logText("", "", false);
				flog.logText("Imported Folders:", "", false);
				sortedList = new ArrayList(fSrcFolderToDestID.Keys);
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					flog.logText(item + " -> " + fSrcFolderToDestID[item], "", false);
				}

				flog.logText("", "", false);
				flog.logText("Updated Imported Files:", "", false);
				sortedList = new ArrayList(fUpdateSrcFileToDestID.Keys);
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					// Shows the destination ID; the temp file path is not logged.
					flog.logText("'" + item + "' -> '" + fSrcFileToDestID[item] + "'", "", false);
				}
			}
			catch (Exception e)
			{
                System.Console.WriteLine(e.Message);
				flog.logText(e.Message, "", false);
				return false;
			}

			return true;
		}

		public bool startExport()
		{
			try
			{
				fSrcFileToDestID.Clear();
				fSrcFolderToDestID.Clear();

				flog.logText("Start Export from '" + fSrc.getRootID() + "' to '" + fDest.getRootID() + "'", "", false);
				flog.logText("Filter: '" + fFilter + "'", "", false);

				flog.logText("Retrieving source files...", "", true);
				fSrc.getDataStructure(ref fSrcFileToDestID, ref fSrcFolderToDestID, fFilter);

				flog.logText("Adding files to destination...", "", true);

				ArrayList sortedList = new ArrayList(fSrcFileToDestID.Keys);
				// One temp path is reused for every file: each write creates it again and the move
				// takes it away before the next file.
				string filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				Win32API.SHFILEOPSTRUCT fileop = new Win32API.SHFILEOPSTRUCT();
				fileop.hwnd = Win32API.GetActiveWindow();
				fileop.wFunc = (uint)Win32API.FO_Func.FO_MOVE;
				// Shell file operation path lists end in a double null; StringToHGlobalUni adds
				// one terminator and the appended '\0' adds the second.
				fileop.pFrom = Marshal.StringToHGlobalUni(filePath + '\0');
				// Suppresses confirmation prompts, so existing targets are overwritten and missing
				// folders are created without asking.
				fileop.fFlags = (ushort)(Win32API.FILEOP_FLAGS.FOF_NOCONFIRMATION | Win32API.FILEOP_FLAGS.FOF_NOCONFIRMMKDIR); // silent overwrite all
				fileop.lpszProgressTitle = "";
				fileop.fAnyOperationsAborted = 0;
				fileop.hNameMappings = System.IntPtr.Zero;
				foreach (string item in sortedList)
				{
					byte[] arr = null;
					if (fSrc.read(item, ref arr))
					{
						File.WriteAllBytes(filePath, arr);

						string destPath = Path.Combine(fDest.getRootID(), (string)fSrcFileToDestID[item]);
						flog.logText("Adding file: ", (string)fSrcFileToDestID[item], true);

						// pTo is allocated and freed for each file; pFrom is freed once, after the
						// loop.
						fileop.pTo = Marshal.StringToHGlobalUni(destPath + '\0');
						Win32API.SHFileOperation(ref fileop);
						Marshal.FreeHGlobal(fileop.pTo);
					}
				}

				Marshal.FreeHGlobal(fileop.pFrom);
				// Removes the temp file if a move left it behind.
				if (File.Exists(filePath))
					File.Delete(filePath);

				// Refilled by updateRefferenceInPlace with written destination paths as keys,
				// which the summary below logs in reverse.
				fUpdateSrcFileToDestID.Clear();

				// fHrefSrcExt is a semicolon list of extensions without dots, and both sides are
				// lower-cased. For example, "XML;Htm" gives {"xml","htm"}, and "a.HTM" yields
				// "htm" and matches. An extension of just "." is skipped.
				if (fHrefSrcExt.Length > 0)
				{
					string ext = fHrefSrcExt.ToLower();
					string[] arr = ext.Split(';');

					foreach (string item in sortedList)
					{
						string tmp = Path.Combine(fDest.getRootID(), (string)fSrcFileToDestID[item]);
						string extSrc = Path.GetExtension(tmp);
						if (extSrc.Length > 1)
						{
							extSrc = extSrc.ToLower().Substring(1);
							foreach (string itemExt in arr)
							{
								if (extSrc.Equals(itemExt))
								{
									updateRefferenceInPlace(tmp, item);
									break;
								}
							}
						}
					}
				}

				flog.logText("Generating log file...", "", true);

				flog.logText("", "", false);
				flog.logText("Exported Files:", "", false);
				// Sorting happens only here, so files were written and rewritten in table order.
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					flog.logText("'" + item + "' -> '" + Path.Combine(fDest.getRootID(), (string)fSrcFileToDestID[item]) + "'", "", false);
				}

				flog.logText("", "", false);
				flog.logText("Exported Folders:", "", false);
				sortedList = new ArrayList(fSrcFolderToDestID.Keys);
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					flog.logText(item + " -> " + Path.Combine(fDest.getRootID(), (string)fSrcFolderToDestID[item]), "", false);
				}

				flog.logText("", "", false);
				flog.logText("Updated Exported Files:", "", false);
				sortedList = new ArrayList(fUpdateSrcFileToDestID.Keys);
				sortedList.Sort();
				foreach (string item in sortedList)
				{
					flog.logText("'" + fUpdateSrcFileToDestID[item] + "' -> '" + item + "'", "", false);
				}

			}
			catch (Exception e)
			{
                System.Console.WriteLine(e.Message);
				flog.logText(e.Message, "", false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// These getters hand out the live tables, so a caller's changes affect the manager.
		/// </summary>
		public void getHashSrcFileToDestID_Decorated(ref Hashtable ht)
		{
			ht = fSrcFileToDestID_Decorated;
		}

		public void getHashSrcFileToDestID(ref Hashtable ht)
		{
			ht = fSrcFileToDestID;
		}

		public void getHashSrcFolderToDestID(ref Hashtable ht)
		{
			ht = fSrcFolderToDestID;
		}

		public void getHashUpdateSrcFileToDestID(ref Hashtable ht)
		{
			ht = fUpdateSrcFileToDestID;
		}

		public void addRange()
		{
			//add to dest folders

			if (fSrcFolderToDestID != null && fSrcFolderToDestID.Count > 0)
			{
				ArrayList sortedList = new ArrayList(fSrcFolderToDestID.Keys);
				// Sorting puts a parent path before its children, because a prefix sorts first;
				// addFolder also creates any missing intermediate folders.
				sortedList.Sort();

				foreach (string item in sortedList)
				{
					flog.logText("Adding folder: ", item, true);
					string cmsid = this.addFolder(item);
					if (cmsid.Length > 0)
						fSrcFolderToDestID[item] = cmsid;
					else
						flog.logText("Failed to create folder : " + item + "    in " + fDest.getRootID(), "", false);
				}
			}

			//add to dest files
			if (fSrcFileToDestID != null && fSrcFileToDestID.Count > 0)
			{
				ArrayList sortedList = new ArrayList(fSrcFileToDestID.Keys);
				sortedList.Sort();

				foreach (string item in sortedList)
				{
					string actualFolderId = string.Empty;
					string dirName = Path.GetDirectoryName(item);
					string srcRoot = fSrc.getRootID();
					// A directory as long as the source root is the root itself, so the file goes
					// into the destination root. Otherwise the root and one separator are stripped
					// to form the folder key. For example, root "C:\src" and file "C:\src\a\b.xml"
					// give directory "C:\src\a" and key "a".
					if (dirName.Length == srcRoot.Length)
					{
						actualFolderId = fDest.getRootID();
					}
					else
					{
						dirName = dirName.Remove(0, srcRoot.Length + 1);
						if (fSrcFolderToDestID.ContainsKey(dirName))
							actualFolderId = (string)fSrcFolderToDestID[dirName];
					}
					if (actualFolderId.Length > 0)
					{
						flog.logText("Adding file: ", item, true);
						string cmsid = this.addFile(item, actualFolderId);
						if (cmsid.Length > 0)
						{
							fSrcFileToDestID[item] = cmsid;
							string tmp = fsHleper.getRelativePath(fSrc.getRootIDDecorated(), item, fSrc.getIdSeparator(), fSrc.getFolderSeparator(), ref fSrc.dsLog);
							// If tmp is "a\b.xml", the destination decorated root is "R", the
							// folder separator is '\' and the relative separator is '/', the
							// stored value is "R/a/b.xml".
							string tmp2 = fDest.getRootIDDecorated() + fDest.getRelativePathSeparator() + tmp;
							fSrcFileToDestID_Decorated[item] = tmp2.Replace(fDest.getFolderSeparator(), fDest.getRelativePathSeparator());
						}
						else
							flog.logText("Failed to add source file = " + item + "    to " + actualFolderId, "", false);
					}
					else
						flog.logText("Failed to find destination dir = " + dirName, "", false);
				}
			}
		}

		public string addFolder(string fsDir)
		{
			return this.addFolder(fsDir, fDest.getRootID());
		}

		/// <summary>
		/// Returns empty if the destination root cannot be resolved. If the whole path is not
		/// found, it walks the segments and creates each missing one under the previous. For "a\b"
		/// when only "a" exists, getID finds "a", then getID(a,"b") is empty, so addFolder(a,"b")
		/// runs. A failed create stops the walk and returns empty.
		/// </summary>
		public string addFolder(string fsDir, string cmsRootFolder)
		{
			string strRootId = fDest.getID(cmsRootFolder, "");
			if (strRootId.Length == 0) return strRootId;

			string cmsid = fDest.getID(strRootId, fsDir);
			try
			{
				if (cmsid.Length == 0)
				{
					cmsid = strRootId;
					string[] arr = fsDir.Split(fDest.getFolderSeparator());
					for (int i = 0; i < arr.Length; i++)
					{
						string tmp = cmsid;

						cmsid = fDest.getID(cmsid, arr[i]);
						if (cmsid.Length == 0)
						{
							cmsid = fDest.addFolder(tmp, arr[i]);
							if (cmsid.Length == 0) break;
						}
					}
				}
			}
			catch (Exception e)
			{
                System.Console.WriteLine(e.Message);
				flog.logText(e.Message, "", false);
			}
			return cmsid;
		}

		/// <summary>
		/// A new name is added from the local file. An existing file is overwritten with the bytes
		/// at fsFilePath between check-out and check-in, so fsFilePath must be a readable file
		/// system path. A locked file's ID is returned as if added, without its content being
		/// written.
		/// </summary>
		private string addFile(string fsFilePath, string cmsRoot)
		{
			string cmsid = string.Empty;
			try
			{
				string fileName = Path.GetFileName(fsFilePath);

				string id = fDest.getID(cmsRoot, fileName);

				if (id.Length == 0)
				{
					id = fDest.addFile(cmsRoot, fileName, fsFilePath);
				}
				else if (id.Length > 0)
				{
					if (fDest.isLocked(id))
					{
						return id;
					}
					fDest.checkOut(id);
					byte[] arr = File.ReadAllBytes(fsFilePath);
					fDest.update(id, ref arr, true);
					fDest.checkIn(id);
				}
				cmsid = id;
			}
			catch (Exception e)
			{
                System.Console.WriteLine(e.Message);
				flog.logText(e.Message, "", false);
			}
			return cmsid;
		}

		/// <summary>
		/// Each temp path is read back through fSrc.read, so the source must accept a file system
		/// path as an ID. Each file has its own try, so one failure does not stop the rest.
		/// </summary>
		public void updateRange()
		{
			ArrayList sortedList = new ArrayList(fUpdateSrcFileToDestID.Keys);
			foreach (string item in sortedList)
			{
				try
				{
					string destCMSID = (string)fSrcFileToDestID[item];
					flog.logText("Updating: ", destCMSID, true);
					byte[] arr = null;
					if (fSrc.read((string)fUpdateSrcFileToDestID[item], ref arr))
					{
						fDest.update(destCMSID, ref arr, false);
					}
				}
				catch (Exception e)
				{
                    System.Console.WriteLine(e.Message);
					flog.logText(e.Message, "", false);
				}
			}
		}

		/// <summary>
		/// Files are chosen by the extension of their source ID, using the same semicolon-list
		/// match as in export; with no extensions configured, nothing is rewritten.
		/// </summary>
		public void adjustRefferences()
		{
			fUpdateSrcFileToDestID.Clear();

			if (fHrefSrcExt.Length == 0) return;

			//Update file for refference change
			ArrayList sortedList = new ArrayList(fSrcFileToDestID.Keys);

			string ext = fHrefSrcExt.ToLower();
			string[] arr = ext.Split(';');

			foreach (string item in sortedList)
			{
				string extSrc = Path.GetExtension(item);
				if (extSrc.Length > 1)
				{
					extSrc = extSrc.ToLower().Substring(1);
					foreach (string itemExt in arr)
					{
						if (extSrc.Equals(itemExt))
						{
							updateRefference(item);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an existing path, "BROKEN", or empty when the ID is neither a known source file
		/// nor rooted with "/". For a rooted ID it keeps dropping the leading segment: "\x\y\z.xml"
		/// tries root+"\x\y\z.xml", then root+"\y\z.xml", then root+"\z.xml". If the folder
		/// separator is not '\', IndexOf finds nothing and only one attempt is made.
		/// </summary>
		private string getPathFromCMSID(string cmsID)
		{
			if (fSrcFileToDestID.ContainsKey(cmsID))
			{
				string fsWrkFilePath = Path.Combine(fDest.getRootID(), (string)fSrcFileToDestID[cmsID]);
				if (File.Exists(fsWrkFilePath))
				{
					return fsWrkFilePath;
				}
				else
				{
					return "BROKEN";
				}
			}
			else if (cmsID.StartsWith("/"))
			{
				string basePath = fDest.getRootID().Replace('/', fDest.getFolderSeparator());
				string path = cmsID;
				path = path.Replace('/', fDest.getFolderSeparator()).Replace('\\', fDest.getFolderSeparator());
				int index = 0;
				while (index != -1)
				{
					string fsWrkFilePath = basePath + path;
					if (File.Exists(fsWrkFilePath))
					{
						return fsWrkFilePath;
					}

					index = path.IndexOf('\\', 1);
					if (index > 0)
						path = path.Substring(index);
				}
				return "BROKEN";
			}
			return string.Empty;
		}

		//Update reffernce in place
		public void updateRefferenceInPlace(string fsPath, string cmsID)
		{
			try
			{
				if (fHrefAttrName.Length == 0)
				{
					return;
				}

				flog.logText("", string.Empty, false);
				flog.logText("Checking file: ", fsPath, true);

				if (fUpdateSrcFileToDestID.ContainsKey(fsPath)) return;

				XmlDocument doc = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities.
				doc.XmlResolver = null;

				doc.Load(fsPath);

				bool modifyDoc = false;
				string[] arrAttrs = fHrefAttrName.Split(';');
				string strXPath = "//*[@" + arrAttrs[0];
				for (int i = 1; i < arrAttrs.Length; i++)
				{
					if (arrAttrs[i].Length > 0)
					{
						strXPath = strXPath + " | @" + arrAttrs[i];
					}
				}
				strXPath += "]";

				XmlNodeList nodes = doc.SelectNodes(strXPath);
				foreach (XmlNode node in nodes)
				{
					foreach (XmlAttribute attr in node.Attributes)
					{
						// XPath matched elements rather than attributes, so each attribute is
						// compared with the listed names.
						foreach (string item in arrAttrs)
						{
						if (item == attr.Name)
						{
							string tail = string.Empty;
							string cmsIdWorking = attr.Value;
							// Text from the ID separator onward, such as a fragment, is kept as
							// tail and appended again; pos > 0 leaves a value that starts with the
							// separator whole.
							int pos = cmsIdWorking.IndexOf(fSrc.getIdSeparator());
							if (pos > 0)
							{
								tail = cmsIdWorking.Substring(pos);
								cmsIdWorking = cmsIdWorking.Substring(0, pos);
							}

							string oldHrefValue = attr.Value;
							string fsWrkFilePath = getPathFromCMSID(cmsIdWorking);
							if (fsWrkFilePath.Length > 0)
							{
								if (String.Compare(fsWrkFilePath, "BROKEN", true) == 0)
								{
									flog.logText("Unresolved link: ", string.Empty, false);
								}
								else
								{
									fsWrkFilePath = fsHleper.getRelativePath(fsPath, fsWrkFilePath, fDest.getIdSeparator(), fDest.getFolderSeparator(), ref flog) + tail;
									fsWrkFilePath = fsWrkFilePath.Replace(fDest.getFolderSeparator(), fDest.getRelativePathSeparator());
									if (!fsWrkFilePath.Equals(attr.Value))
									{
										attr.Value = fsWrkFilePath;
										modifyDoc = true;
									}
								}
							}
							else
							{
								// No mapping applies, so the value is taken as relative to this
								// file and is left unchanged; it is logged as unresolved only when
								// the resolved file is missing or resolution throws.
								bool bError = true;
								try
								{
									string absolutePath = fsHleper.getAbsolutePath(fsPath, cmsIdWorking, fDest.getIdSeparator(), fDest.getFolderSeparator(), ref flog);

									if (File.Exists(absolutePath))
									{
										bError = false;
									}
								}
								catch (Exception)
								{
								}
								if (bError)
								{
									flog.logText("Unresolved link:", string.Empty, false);
								}
							}

							if (!oldHrefValue.Equals(attr.Value))
							{
								flog.logText("Original: " + attr.Name + " : " + oldHrefValue, string.Empty, false);
							}

							flog.logText(attr.Name + " : " + attr.Value, "", false);
						}
						}
					}
				}
				if (modifyDoc)
				{
					doc.Save(fsPath);
					fUpdateSrcFileToDestID[fsPath] = cmsID;
				}

			}
			catch (XmlException dex)
			{
                System.Console.WriteLine("{0}", dex.Message);
				flog.logText(dex.Message, "", false);
			}
			catch (Exception e)
			{
                System.Console.WriteLine("{0}", e.Message);
				flog.logText(e.Message, "", false);
			}
		}

		//Update reffernce in refferenced documents 
		public void updateRefference(string path)
		{
			try
			{
				if (fHrefAttrName.Length == 0)
				{
					return;
				}

                flog.logText("", string.Empty, false);
                flog.logText("Checking file: ", path, true);
				
				if (fUpdateSrcFileToDestID.ContainsKey(path)) return;

				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;

				string fsSrcPath = fSrc.getFileSystemPath(path);
				if (fsSrcPath.Length > 0)
				{
					doc.Load(fsSrcPath);
				}
				else
				{
					byte[] arr = null;
					fSrc.read(path, ref arr);
					MemoryStream ms = new MemoryStream(arr);
					// If read leaves arr null, the MemoryStream constructor throws and the file is
					// skipped with the message logged.
					doc.Load(ms);
					ms.Close();
				}

				bool modifyDoc = false;
				string[] arrAttrs = fHrefAttrName.Split(';');
				string strXPath = "//*[@" + arrAttrs[0];
				for (int i = 1; i < arrAttrs.Length; i++)
				{
					if (arrAttrs[i].Length > 0)
					{
						strXPath = strXPath + " | @" + arrAttrs[i];
					}
				}
				strXPath += "]";

				XmlNodeList nodes = doc.SelectNodes(strXPath);
				foreach (XmlNode node in nodes)
				{
					foreach (XmlAttribute attr in node.Attributes)
					{
						foreach (string item in arrAttrs)
						{
						if (item == attr.Name)
						{
							string tail = string.Empty;
							string cmsIdWorking = fSrc.getAbsolutePath(path, Uri.UnescapeDataString(attr.Value));
							int pos = cmsIdWorking.IndexOf(fSrc.getIdSeparator());
							if (pos > 0)
							{
								tail = cmsIdWorking.Substring(pos);
								cmsIdWorking = cmsIdWorking.Substring(0, pos);
							}

							string oldHrefValue = attr.Value;
							string newHrefValue = string.Empty;
							if (fSrcFileToDestID.ContainsKey(cmsIdWorking))
							{
								if (fDecoration && fSrcFileToDestID_Decorated.ContainsKey(cmsIdWorking))
								{
									newHrefValue = (string)fSrcFileToDestID_Decorated[cmsIdWorking] + tail;
								}
								else
								{
									newHrefValue = fDest.getRelativePath((string)fSrcFileToDestID[path], (string)fSrcFileToDestID[cmsIdWorking]) + tail;
								}
							}
							else
							{
								// Rebuilds the link against this file's decorated destination path
								// to form the key for the repository lookup.
								string rel = fsHleper.getRelativePath(path, cmsIdWorking, fDest.getIdSeparator(), fDest.getRelativePathSeparator(), ref flog);
								rel = fsHleper.getAbsolutePath((string)fSrcFileToDestID_Decorated[path], rel, fDest.getIdSeparator(), fDest.getRelativePathSeparator(), ref flog);

								if (fFixedLinks.ContainsKey(rel))
								{
									flog.logText("Fixing broken link:", string.Empty, false);
									if (fDecoration)
										newHrefValue = rel + tail;
									else
										newHrefValue = fFixedLinks[rel] + tail;
								}
								else
								{
									RepositoryNode outNode = null;
									if (Module.Instance.DataProvider.getRepoNodeFromPath(rel, true, null, ref outNode))
									{
										if (outNode != null)
										{
											flog.logText("Fixing broken link:", string.Empty, false);
											if (fDecoration)
												newHrefValue = rel + tail;
											else
												newHrefValue = outNode.Id + tail;

											// The node Id is cached so later links to the same
											// target skip the lookup.
											fFixedLinks[rel] = outNode.Id;
										}
									}
								}

							}

							// An unresolved link keeps its original value.
							if (newHrefValue.Length == 0)
							{
								flog.logText("Unresolved link:", string.Empty, false);
							}
							else
							{
								newHrefValue = newHrefValue.Replace(fDest.getFolderSeparator(), fDest.getRelativePathSeparator());
								if (!newHrefValue.Equals(attr.Value))
								{
									attr.Value = newHrefValue;
									modifyDoc = true;
								}
							}
							if (!oldHrefValue.Equals(attr.Value))
							{
								flog.logText("Original: " + attr.Name + " : " + oldHrefValue, string.Empty, false);
							}

							flog.logText(attr.Name + " : " + attr.Value, "", false);
						}
						}
					}
				}
				if (modifyDoc)
				{
					// The rewritten document goes to a new temp file, so the source is untouched;
					// updateRange uploads it and the finalizer deletes it.
					string filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
					doc.Save(filePath);
					fUpdateSrcFileToDestID[path] = filePath;
				}
			}
			catch (XmlException dex)
			{
                System.Console.WriteLine("{0}", dex.Message);
				flog.logText(dex.Message, "", false);
			}
			catch (Exception e)
			{
                System.Console.WriteLine("{0}", e.Message);
				flog.logText(e.Message, "", false);
			}
		}

		public string getLogFilePath()
		{
			return flog.getLogPath();
		}
	}
}
