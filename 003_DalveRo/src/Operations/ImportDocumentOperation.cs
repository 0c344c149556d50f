using System;

namespace DalveRo.Operations
{
    /// <summary>
    /// paramaters to import document - a container for parameters given to ImportDocumentOperation
    /// </summary>
    sealed public class ImportDocumentOperationParams
    {
        public String FolderId;
        public String TemplatePath;
        public String FileName;
        public String ItemClassName;

        /// <summary>
        /// operation paramaters to import document to container CorrelidId in CMS
        /// </summary>
        /// <param name="folderId">the folder Id to check in document to (not including document name)</param>
        /// <param name="templatePath">the template path to based on import document</param>
        /// <param name="fileName">the original document name</param>
        /// <param name="itemClassName">document class name</param>
        public ImportDocumentOperationParams(String folderId, String templatePath, String fileName, String itemClassName)
        {
            FolderId = folderId;
            TemplatePath = templatePath;
            FileName = fileName;
            ItemClassName = itemClassName;
        }
    }

    /// <summary>
    /// Specialized ProgressOperation that imports document to CMS. The work is done on a background thread.
    /// </summary>
    sealed public class ImportDocumentOperation : ProgressOperation
    {
        ImportDocumentOperationDelegate fOp;
        ImportDocumentOperationParams fOpArgs;


        /// <summary>
        /// Creates a ImportDocumentOperation, a specialized ProgressOperation that imports document to CMS.
        /// </summary>
        public ImportDocumentOperation(ImportDocumentOperationDelegate op, ImportDocumentOperationParams args)
        {
            fOp = op;
            fOpArgs = args;
        }

        /// <summary>
        /// Performs the operation work in a background thread.
        /// </summary>
        /// <param name="monitor">the operation monitor object to monitor the operation progress</param>
        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                Monitor = monitor;
                // Returns at once; the delegate runs on a thread-pool thread and finishOperation
                // is called there when it ends, so Monitor must be set before this call.
                fOp.BeginInvoke(fOpArgs.FolderId, fOpArgs.TemplatePath,
                    fOpArgs.FileName, fOpArgs.ItemClassName, monitor, finishOperation, null);
            }
        }

        /// <summary>
        /// When the operation is done, update its status
        /// </summary>
        /// <param name="ar"></param>
        private void finishOperation(IAsyncResult ar)
        {
            Module.log("ImportDocumentOperation.finishOperation");
            Succeeded = true;
            try
            {
                Result = fOp.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // An exception from the delegate fails the operation and is shown as its error.
                Succeeded = false;
                Monitor.setErrors(new string[] { e.Message });
            }
            // Runs on the worker thread, not the UI thread.
            Monitor.complete();
        }
    }
}
