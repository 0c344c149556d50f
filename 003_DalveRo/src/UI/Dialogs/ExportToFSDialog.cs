/*
 * Lets the user choose a file-system folder and a repository folder, then runs an EIManager export
 * between the two sources inside a progress dialog and shows its log file afterwards. Selecting a
 * repository folder stores its id and displays its slash-joined path. checkImportBt re-evaluates
 * both choices and enables Continue only when both are usable. Dispose releases the repository
 * view at most once.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections.Generic;

using xmlspToFileSystem;
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for ExportToFSDialog.xaml
	/// </summary>
	public partial class ExportToFSDialog : Window, IDisposable
	{
		IDataProvider fDataProvider;
		/// <summary>
		/// Name of the top-level child folder seen on the last selection, updated whenever a folder
		/// under a different top-level child is picked.
		/// </summary>
		string fCmsLastRootFirstChild;
		string fCmsDestFolder;
		RepositoryBrowserResult fResult;
	
		bool fIsDisposed = false;
		
        internal RepositoryBrowserResult Result { get { return fResult; } }

		public ExportToFSDialog(IDataProvider dataProvider, IList<string> resourceRoles)
		{
			this.InitializeComponent();
			this.fCmsLastRootFirstChild = "";
			this.fDataProvider = dataProvider;
			this.fCmsDestFolder = "";
			this.repoView.initialize(null, null, false);
			this.repoView.TreeContextMenu.Visibility = System.Windows.Visibility.Collapsed;
		}

		private void btSourceFolder_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Shows the shell folder browser rooted at the desktop (CSIDL 0); the 1024-byte
			// display-name buffer is freed right after the call, and the returned item list and
			// root are freed after the path is read.
			Win32API.Shell32.BROWSEINFO brInfo =new Win32API.Shell32.BROWSEINFO();
			IntPtr bufferPtr = Marshal.AllocHGlobal(1024);
			IntPtr pathPtr=IntPtr.Zero;
			IntPtr pidlroot;
			System.Windows.Forms.Application.OleRequired();
			brInfo.hwndOwner=Win32API.GetActiveWindow();
			Win32API.Shell32.SHGetSpecialFolderLocation(brInfo.hwndOwner,0,out pidlroot);
			brInfo.pidlRoot=pidlroot;
			brInfo.pszDisplayName=bufferPtr;
			brInfo.lpszTitle="Select File System folder:";
			// return only FS dirs, FS ancestors, validate, new dialog style, include URLs, include files
			brInfo.ulFlags=0x4169;
			pathPtr=Win32API.Shell32.SHBrowseForFolder(ref brInfo);
			Marshal.FreeHGlobal(bufferPtr);
			if(pathPtr!=IntPtr.Zero) 
			{
				StringBuilder sb =new StringBuilder(1024);
				if(Win32API.Shell32.SHGetPathFromIDList(pathPtr,sb)!=0) 
				{
					String sPath=sb.ToString();
					// Because the flags allow files to be picked, a chosen file is reduced to its
					// containing folder.
					if (File.Exists(sPath)){
						sPath = System.IO.Path.GetDirectoryName(sPath);
					}
					this.fsRootFolder.Text = sPath;
				}
			}
			Marshal.FreeCoTaskMem(pathPtr);
			Marshal.FreeCoTaskMem(pidlroot);
		}

		private void btOpenFile_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// A fresh result is built on each click; setting DialogResult closes the dialog, false
			// when the selection is not a file.
			this.fResult = new RepositoryBrowserResult();
			RepoFile file = this.repoView.SelectedFileItem as RepoFile;
			if (file != null)
			{
				this.fResult.DocumentId = file.Id;
				this.DialogResult = true;
			}
			else
				this.DialogResult = false;
		}

		private void btContinue_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DataSource fsSource = new FSSource(fsRootFolder.Text,'\\','#','/');
			string cmsRootFolder = "";
			// Walks from the selected folder up through its parents, prepending names: Root > A >
			// B gives "/Root/A/B"; with no folder selected it stays empty.
			for (RepoFolder drf = repoView.SelectedFolderItem as RepoFolder; drf != null;
				drf = (RepoFolder)drf.Parent)
				cmsRootFolder = "/" + drf.Name + cmsRootFolder;
			DataSource cmsDestSource = new ICCESource(fCmsDestFolder, '\\', '#', '/', ref fDataProvider, "", cmsRootFolder);
			// The last argument is true only when a repository folder is selected, i.e. when the
			// path built above is non-empty.
			EIManager eiManager = new EIManager(ref cmsDestSource, ref fsSource, fsFilter.Text, fsHrefSrcExt.Text, fsHrefAttrName.Text, cmsRootFolder.Length > 0);
			EIOperation operation = new EIOperation(eiManager.doStartExport);
			// ShowDialog blocks until the operation finishes, so the status report opens only
			// after the export completes.
			new ProgressDialog(operation){ Owner = this }.ShowDialog();
			Debug.Assert(operation.Succeeded);
			new EIStatusDlg(eiManager.getLogFilePath()){ Owner = this, Title = "Export Status Report"}.ShowDialog();
			RepoDataItem item = repoView.SelectedFolderItem as RepoDataItem;			
			this.repoView.setFocusToFolderView();
		}

		private void initView(RepositoryBrowserMemento mememto)
		{
			if (mememto != null)
				this.setMememto(mememto);
			// Clears any file selection so no file starts out selected.
			this.repoView.FileView.SelectedIndex = -1;
		}

		private void setMememto(RepositoryBrowserMemento mememto)
		{
			if (mememto != null)
			{
				this.repoView.FileFilter = mememto.SelectedRepoFileType.Filter;
				this.Title = mememto.DialogTitle;
			}
		}

		private void ExportToFS_RepoView_SelectedFolderItemChanged(object sender, RoutedEventArgs e)
		{
			// Marks the event handled so it does not bubble to parent elements.
			e.Handled = true;
			checkImportBt(sender, null);
			RepoFolder repoFolder = repoView.SelectedFolderItem as RepoFolder;
			if (repoFolder == null)
			{
				cmsDestFolder.Text = "";
				this.fCmsDestFolder = "";
				return;
			}
			String rootName = repoFolder.Name;
			// Climbs until the folder whose parent is the top root: for Root > A > B > C selected,
			// drf moves C to B to A and rootName becomes "A"; if the top root itself is selected
			// the loop never runs and rootName is its own name.
			for (RepoFolder drf = repoFolder; drf.Parent != null; )
			{
				if (drf.Parent.Parent != null)
					drf = (RepoFolder)drf.Parent;
				else
				{
					rootName = drf.Name;
					break;
				}
			}
			// The folder id, not the displayed path, is what btContinue passes to the repository
			// source.
			this.fCmsDestFolder = repoFolder.Id;

			String cmsLastRootFirstChild = "";
			if (!this.fCmsLastRootFirstChild.Equals(rootName))
			{
				this.fCmsLastRootFirstChild = rootName;
				cmsLastRootFirstChild = this.fCmsLastRootFirstChild;
			}

			if (repoFolder.Parent != null &&
				cmsLastRootFirstChild.Length == 0 && repoFolder.Parent.Parent == null)
				cmsLastRootFirstChild = repoFolder.Name;

			string cmsDestPath = "";
			// Same parent walk as in btContinue, here only for display in the destination text
			// box.
			for (RepoFolder drf = repoFolder; drf != null; drf = (RepoFolder)drf.Parent)
				cmsDestPath = "/" + drf.Name + cmsDestPath;
			cmsDestFolder.Text = cmsDestPath;
		}

		private void checkImportBt(object sender, TextChangedEventArgs args)
		{
			bool isOK = false;
			
			// Guards against the handler running before every named control has been assigned.
			if (repoView != null && fsRootFolder != null && fsFilter != null)
			{
				RepoFolder repoFolder = repoView.SelectedFolderItem as RepoFolder;
				// The folder must exist, must not be the top root (it needs a parent), and the
				// filter must be non-empty.
				String rootFolder = fsRootFolder.Text;
				// cannot use folder name with path like "." or similiar as starts with "." and ends with "/"
				// cannot use folder name with path like "/folder" too as path starts with "/" (empty in split)
				// cannot use folder name with path like "folder/" too as path ends with "/"
				// need to check that no root drag was done either, cannot use root name for folder name
				// cannot use file name with path like "file.xml/" which is a file and also ends with "/"
				if (!(rootFolder.EndsWith(".") || rootFolder.EndsWith("/") || rootFolder.EndsWith("\\") || repoFolder == null || repoFolder.Parent == null || rootFolder.Length <= 0 || fsFilter.Text.Length <= 0 || !Directory.Exists(rootFolder)))
					isOK = true;
			}
			// Continue is disabled whenever any check above fails or a control is still missing.
			if (btContinue != null)
				btContinue.IsEnabled = isOK;
		}
		
		#region IDisposable Members

		public void Dispose()
		{
			try{
				// The flag is set only after the view disposes without throwing, so a failed
				// dispose is logged and retried on the next call, while a successful one makes
				// later calls no-ops.
				if (!fIsDisposed)
				{
					this.repoView.Dispose();
					this.fIsDisposed = true;
				}
			}
			catch (Exception e)
			{
				Module.logException(e);
			}
		}

		#endregion
	}
}
