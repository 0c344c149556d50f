using System;

namespace DalveRo.Operations
{
    /// <summary>
    /// The template to create a document from, its class, and the folder and name of the new
    /// document.
    /// </summary>
    public sealed class CreateDocumentOperationParams
    {
        public string TemplateId;
        public string ItemClassName;
        public string FolderId;
        public string NewFileName;

        public CreateDocumentOperationParams(string templateId, string itemClassName, string folderId, string newFileName)
        {
            this.TemplateId = templateId;
            this.ItemClassName = itemClassName;
            this.FolderId = folderId;
            this.NewFileName = newFileName;
        }
    }

    /// <summary>
    /// Creates a document from a template asynchronously; Result holds the new document's id.
    /// </summary>
    public sealed class CreateDocumentOperation : ProgressOperation
    {
        private CreateDocumentOperationDelegate fOp;
        private CreateDocumentOperationParams fOpArgs;

        public CreateDocumentOperation(CreateDocumentOperationDelegate op, CreateDocumentOperationParams args)
        {
            this.fOp = op;
            this.fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                this.fOp.BeginInvoke(fOpArgs.TemplateId, fOpArgs.ItemClassName, fOpArgs.FolderId,
                    fOpArgs.NewFileName, monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log("CreateDocumentOperation.finishOperation");
            this.Succeeded = true;
            try
            {
                this.Result = fOp.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // An exception from the delegate fails the operation and is shown as its error.
                this.Succeeded = false;
                this.Monitor.setErrors(new string[] { e.Message });
            }
            this.Monitor.complete();
        }
    }
}
