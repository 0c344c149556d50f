/*
 * Undoes the checkout of a list of repository files, first asking the user to confirm when the
 * module's warning setting is on and any file holds a CMS lock. Each file in one of three lock
 * states is passed to the connector cache, and every attempt adds an entry to the report with its
 * success flag and any exception message. A false return means the user declined and no file was
 * touched.
 */
using System.Collections.Generic;
using System.Windows;
using DalveRo.Operations;
using DalveRo.UI.Dialogs;

namespace DalveRo.UI.Controls
{
    internal class ControllerCommon
    {
        /// <summary>
        /// Undo checkout the selected document
        /// </summary>
        /// <param name="repoFiles">the repository documents to undo checkout</param>
        /// <param name="monitor">the monitor object to monitor the operation progress</param>
        /// <param name="versionOperationReport">version operation report to return</param>
		/// <returns>true if the operation has been completed</returns>		
        public static bool UndoCheckout(List<RepoFile> repoFiles, IOperationMonitor monitor, out VersionOperationReport versionOperationReport)
        {
            versionOperationReport = new VersionOperationReport();
			// Defaults to Yes, so when the warning setting is off, or no file needs a warning, the
			// loop below runs without asking.
			MessageBoxResult messageBoxResult = MessageBoxResult.Yes;
            if (Module.Instance.UnusualUndoCheckoutWarning)
			{
				bool foundWarningCondition = false;
				foreach (RepoFile repoFile in repoFiles)
				{
					if (repoFile.LockStatus == LockStatus.CMS_LOCK)
					{
						foundWarningCondition = true;
						break;
					}
				}
				if (foundWarningCondition)
				{
					// The default button is No, so dismissing the box with Enter cancels the whole
					// operation.
					messageBoxResult = System.Windows.MessageBox.Show(
						"Some files are not checked out by the current DalveRo user.\nAre you sure you want to undo checkout?",
						"DalveRo Author Enterprise", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
				}
			}
			if (messageBoxResult == MessageBoxResult.No)
			{
				return false;
			}

			foreach (RepoFile repoFile in repoFiles)
            {
                // Files in any other lock state are skipped silently and get no report entry.
                if (repoFile.LockStatus == LockStatus.MY_LOCK || repoFile.LockStatus == LockStatus.CMS_LOCK
                    || repoFile.LockStatus == LockStatus.LOCAL_LOCK)
                {
                    if (monitor != null)
                        monitor.setStatus(string.Format("Undo Checkout \"{0}\" ...", repoFile.Id));

                    string resultLastMessage = "";
                    bool resultSucceeded = true;
                    string documentId = repoFile.Id;
                    // Only ConnectorException is caught, per file, so one failed file does not
                    // stop the rest; other exception types leave the loop and the report stays
                    // partial.
                    try
                    {
                        Module.Instance.ConnectorCache.doUndoCheckOut(documentId);
                    }
                    catch (ConnectorException dataCachException)
                    {
                        resultLastMessage = dataCachException.Message;
                        resultSucceeded = false;
                    }
                    VersionOperationReportEntry entry = new VersionOperationReportEntry(documentId, resultSucceeded, resultLastMessage);
                    versionOperationReport.AddEntry(entry);
                }
            }
			// True even when some entries failed; callers must read the report to see per-file
			// results.
			return true;
        }
    }
}
